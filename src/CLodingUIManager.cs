/*
 * Persistent loading-screen controller that also holds shared static settings. Awake keeps the
 * object across scenes, builds the country-code table, loads XML data and copies the saved BGM and
 * sound flags to SoundManager. It then stops screen sleep, raises loading priority, starts loading
 * TitleScene through LodingProcess and starts a garbage-collection loop. The static LodingProcess
 * tracks one AsyncOperation at a time, stops BGM and enables ads. FixedUpdate shows and animates
 * the loading images while an operation is tracked and hides them when none is. CADMobManager
 * reads m_isEnglish and m_isNoAD to choose its activity class.
 */
using UnityEngine;
using System.Collections;

class CLodingUIManager : MonoBehaviour
{
    /// <summary>
    /// Defaults to false; together with m_isEnglish it selects one of four activity paths in
    /// CADMobManager.
    /// </summary>
    public static bool m_isNoAD;
    /// <summary>
    /// Defaults to true, which selects the English paths.
    /// </summary>
    public static bool m_isEnglish = true;

    public GameObject m_LodingImage;
    public GameObject m_LodingBG;

    public Texture2D[] m_texLoding;

    /// <summary>
    /// Null when no load is tracked; a non-null value makes LodingProcess ignore new operations.
    /// </summary>
    public static AsyncOperation m_LodingProcess;

    /// <summary>
    /// Maps two-letter country codes to Define constants; filled by CreateNationCode.
    /// </summary>
    public static Hashtable m_mapNationCode;

    /// <summary>
    /// Static so the static LodingProcess can reach it; it is null until Awake sets it.
    /// </summary>
    private static GameObject m_SoundManager;


    private int m_nIndex;
    private float m_fTime;

    void Awake()
    {
        // Keeps this object and the loading image alive across scene loads, so the animation
        // continues while TitleScene replaces the current scene.
        DontDestroyOnLoad(this);
        DontDestroyOnLoad(m_LodingImage);
		
        m_LodingProcess = null;
        m_nIndex = 0;
        m_fTime = 0; 
        // XML data is initialised and loaded before GetBGM and GetSound are read below.
        CreateNationCode();
        CXMLManager.Init();
        CXMLManager.LoadData();

        m_SoundManager = GameObject.Find("SoundManager");
        // A stored value of 1 means on; any other value turns the setting off.
        m_SoundManager.GetComponent<CSoundManager>().m_isBGM_On = ( CXMLManager.GetBGM() == 1 ) ? true : false;
        m_SoundManager.GetComponent<CSoundManager>().m_isSound_On = ( CXMLManager.GetSound() == 1 ) ? true : false;

        Screen.sleepTimeout = 0f;

        // High priority lets asynchronous loading take more time per frame, at the cost of frame
        // rate.
        Application.backgroundLoadingPriority = ThreadPriority.High;        

        // Routed through LodingProcess so the loading screen shows, BGM stops and ads are enabled
        // for the first load too.
        LodingProcess( Application.LoadLevelAsync( "TitleScene" ) );

        // Forces a collection every 10 seconds for the lifetime of this component.
        StartCoroutine( CallGC() );
    }    

    void Start()
    {
    }

    void Update()
    {        
    }

	void FixedUpdate()
	{
		if ( m_LodingProcess != null )
		{
            // Activated on every fixed step while a load is tracked.
            m_LodingImage.SetActiveRecursively( true );
            m_LodingBG.SetActiveRecursively( true );

            // The texture is set before the index advances; with 4 textures it cycles 0, 1, 2, 3,
            // 0.
            m_LodingImage.guiTexture.texture = m_texLoding[ m_nIndex ];
		    m_fTime += Time.fixedDeltaTime;

            // Zeroing instead of subtracting drops the overshoot, so each frame lasts at least 0.2
            // s of fixed time.
            if (m_fTime > 0.2f)
			{
                m_fTime = 0;

                ++m_nIndex;

                if ( m_nIndex >= m_texLoding.Length )
                {
                    m_nIndex = 0;
                }
			}

            // Tracking ends when progress reaches exactly 1, and the next fixed step hides the
            // images.
            if ( m_LodingProcess.progress == 1f )
			{
				m_LodingProcess = null;
			}
		}
        else
        {
            // The time resets, but m_nIndex does not, so the next load resumes the animation where
            // it stopped.
            m_fTime = 0f;
            m_LodingImage.SetActiveRecursively( false );
            m_LodingBG.SetActiveRecursively( false );
        }
	}

    /// <summary>
    /// A call while another load is tracked is ignored, though the caller's operation has already
    /// started and keeps running untracked.
    /// </summary>
    public static void LodingProcess( AsyncOperation async )
    {
        if( m_LodingProcess != null )
        {
            return;
        }

        m_LodingProcess = async;

        if( m_SoundManager != null )
        {
            // The null check covers calls made before Awake has set the field.
            m_SoundManager.GetComponent<CSoundManager>().StopBGM();
        }

        // Ads are enabled on every accepted load.
        CADMobManager.EnableAds();
    }

    static void CreateNationCode()
    {
        // Starts a fresh table on each call, so the Add calls below never meet a duplicate key
        // from an earlier call.
        m_mapNationCode = new Hashtable();

        m_mapNationCode.Add( "AR", Define.NATION_CODE_AR );
        m_mapNationCode.Add( "AT", Define.NATION_CODE_AT );
        m_mapNationCode.Add( "AU", Define.NATION_CODE_AU );
        m_mapNationCode.Add( "BE", Define.NATION_CODE_BE );
        m_mapNationCode.Add( "BG", Define.NATION_CODE_BG );
        m_mapNationCode.Add( "BR", Define.NATION_CODE_BR );
        m_mapNationCode.Add( "CA", Define.NATION_CODE_CA );
        m_mapNationCode.Add( "CH", Define.NATION_CODE_CH );
        m_mapNationCode.Add( "CI", Define.NATION_CODE_CI );
        m_mapNationCode.Add( "CM", Define.NATION_CODE_CM );
        m_mapNationCode.Add( "CY", Define.NATION_CODE_CY );
        m_mapNationCode.Add( "CZ", Define.NATION_CODE_CZ );
        m_mapNationCode.Add( "DE", Define.NATION_CODE_DE );
        m_mapNationCode.Add( "DK", Define.NATION_CODE_DK );
        m_mapNationCode.Add( "EE", Define.NATION_CODE_EE );
        m_mapNationCode.Add( "ES", Define.NATION_CODE_ES );
        m_mapNationCode.Add( "FI", Define.NATION_CODE_FI );
        m_mapNationCode.Add( "FR", Define.NATION_CODE_FR );
        m_mapNationCode.Add( "GB", Define.NATION_CODE_GB );
        m_mapNationCode.Add( "GH", Define.NATION_CODE_GH );
        m_mapNationCode.Add( "GR", Define.NATION_CODE_GR );
        m_mapNationCode.Add( "HK", Define.NATION_CODE_HK );
        m_mapNationCode.Add( "HU", Define.NATION_CODE_HU );
        m_mapNationCode.Add( "IE", Define.NATION_CODE_IE );
        m_mapNationCode.Add( "IL", Define.NATION_CODE_IL );
        m_mapNationCode.Add( "IN", Define.NATION_CODE_IN );
        m_mapNationCode.Add( "IS", Define.NATION_CODE_IS );
        m_mapNationCode.Add( "IT", Define.NATION_CODE_IT );
        m_mapNationCode.Add( "JP", Define.NATION_CODE_JP );
        m_mapNationCode.Add( "KE", Define.NATION_CODE_KE );
        m_mapNationCode.Add( "KR", Define.NATION_CODE_KR );
        m_mapNationCode.Add( "LT", Define.NATION_CODE_LT );
        m_mapNationCode.Add( "LU", Define.NATION_CODE_LU );
        m_mapNationCode.Add( "LV", Define.NATION_CODE_LV );
        m_mapNationCode.Add( "MT", Define.NATION_CODE_MT );
        m_mapNationCode.Add( "MX", Define.NATION_CODE_MX );
        m_mapNationCode.Add( "NI", Define.NATION_CODE_NI );
        m_mapNationCode.Add( "NL", Define.NATION_CODE_NL );
        m_mapNationCode.Add( "NO", Define.NATION_CODE_NO );
        m_mapNationCode.Add( "NZ", Define.NATION_CODE_NZ );
        m_mapNationCode.Add( "PH", Define.NATION_CODE_PH );
        m_mapNationCode.Add( "PL", Define.NATION_CODE_PL );
        m_mapNationCode.Add( "PT", Define.NATION_CODE_PT );
        m_mapNationCode.Add( "RO", Define.NATION_CODE_RO );
        m_mapNationCode.Add( "RU", Define.NATION_CODE_RU );
        m_mapNationCode.Add( "SE", Define.NATION_CODE_SE );
        m_mapNationCode.Add( "SG", Define.NATION_CODE_SG );
        m_mapNationCode.Add( "SI", Define.NATION_CODE_SI );
        m_mapNationCode.Add( "SK", Define.NATION_CODE_SK );
        m_mapNationCode.Add( "SN", Define.NATION_CODE_SN );
        m_mapNationCode.Add( "TH", Define.NATION_CODE_TH );
        m_mapNationCode.Add( "TW", Define.NATION_CODE_TW );
        m_mapNationCode.Add( "UA", Define.NATION_CODE_UA );
        m_mapNationCode.Add( "US", Define.NATION_CODE_US );
        m_mapNationCode.Add( "ZA", Define.NATION_CODE_ZA );
    }

    /// <summary>
    /// The loop never ends on its own and runs until the component's coroutines stop.
    /// </summary>
    IEnumerator CallGC()
    {
        while ( true )
        {
            yield return new WaitForSeconds( 10f );
            System.GC.Collect();
        }
    }
}
