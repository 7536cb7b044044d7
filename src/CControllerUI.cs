/*
 * Virtual joystick for the game character. During PLAY, Update places the knob, through
 * CUIPosition.m_v3Position, toward the pointer within m_fMaxDistance of m_v3CenterPosition and
 * calls StartMove on the character's CCharacterController. Outside PLAY it drops any touch,
 * recenters the knob and stops the character. Touch mode is flagged by ControllerTouch and
 * ControllerTouchEnd. KeyboardControllProcess takes arrow-key directions and, while they are
 * nonzero, suppresses the touch path. HideController and ShowController toggle every GUITexture
 * under the parent.
 */
using UnityEngine;

class CControllerUI : MonoBehaviour 
{
    public GameObject m_Character;
    public Vector3 m_v3CenterPosition;
    /// <summary>
    /// Radius in 800x480 layout units that the knob may move from the center, and the fixed knob
    /// offset used for keyboard input.
    /// </summary>
    public float m_fMaxDistance;

    /// <summary>
    /// Set true by ControllerTouch; cleared by ControllerTouchEnd, including when the device
    /// reports no remaining touches.
    /// </summary>
    private bool m_isTouch;
    /// <summary>
    /// True while KeyboardControllProcess receives a nonzero direction during PLAY.
    /// </summary>
    private bool m_isKeyboardControll;

	void Awake() 
    {
        m_isTouch = false;
        m_isKeyboardControll = false;
	}

	void Start()
	{
	}

	void Update() 
    {
        if ( CGameManager.m_eGameState == eGAME_STATE.PLAY )
        {
            ControllProcess();
        }
        else
        {
            // Clearing the touch here means a touch held across a state change does not resume
            // when PLAY returns.
            ControllerTouchEnd();

            GetComponent<CUIPosition>().m_v3Position = m_v3CenterPosition;
            m_Character.GetComponent<CCharacterController>().StopMove();            
        }
	}

    void ControllerTouch()
    {
        m_isTouch = true;
    }

    void ControllerTouchEnd()
    {
        m_isTouch = false;
    }

    void ControllProcess()
    {
        if ( m_isKeyboardControll )
        {
            // The keyboard owns the knob this frame, and the touch path would otherwise overwrite
            // its position.
            return;
        }

        if ( !m_isTouch )
        {
            GetComponent<CUIPosition>().m_v3Position = m_v3CenterPosition;
            m_Character.GetComponent<CCharacterController>().StopMove();
        }
        else
        {
            // Mouse y counts up from the bottom, so it is flipped to top-down. The center is in
            // 800x480 layout units scaled to the screen: x 100 on a 1600-wide screen becomes 200.
            // The pixel offset is then scaled back to layout units, the knob's own units.
            Vector3 v3Temp = new Vector3(Input.mousePosition.x, (Screen.height - Input.mousePosition.y), m_v3CenterPosition.z);
            Vector3 v3CenterT = new Vector3( ( m_v3CenterPosition.x * Screen.width / 800f ), ( m_v3CenterPosition.y * Screen.height / 480f ), m_v3CenterPosition.z );

            Vector3 v3Dir = v3Temp - v3CenterT;
            v3Dir = new Vector3( v3Dir.x * 800f / Screen.width, v3Dir.y * 480f / Screen.height, 0f );

            float fMag = v3Dir.magnitude;

            // Clamps the knob to the radius: with m_fMaxDistance 50 and an offset of (60, 80),
            // magnitude 100, the knob lands at center + (30, 40).
            GetComponent<CUIPosition>().m_v3Position = ( fMag <= m_fMaxDistance ) ? m_v3CenterPosition + v3Dir.normalized * fMag : m_v3CenterPosition + v3Dir.normalized * m_fMaxDistance;

            // Offsets of 10 layout units or less move the knob but do not call StartMove, which
            // acts as a dead zone.
            if ( fMag > 10f )
            {
                m_Character.GetComponent<CCharacterController>().StartMove( v3Dir );
            }

            // Ends touch mode once the device reports no active touches.
            if ( Input.touchCount == 0 )
            {
                ControllerTouchEnd();
            }
        }
    }

    void KeyboardControllProcess( Vector2 v2Dir )
    {
        // A zero direction or a state other than PLAY hands control back to the touch path.
        if ( v2Dir == Vector2.zero || CGameManager.m_eGameState != eGAME_STATE.PLAY )
        {
            m_isKeyboardControll = false;
            return;
        }

        m_isKeyboardControll = true;

        // Directions arrive in CInputManager's ±100 units, for example right plus up gives (100,
        // -100), and the knob is always placed at full radius.
        Vector3 v3Dir = new Vector3( v2Dir.x, v2Dir.y, 0f );

        float fMag = v3Dir.magnitude;

        GetComponent<CUIPosition>().m_v3Position = m_v3CenterPosition + v3Dir.normalized * m_fMaxDistance;

        // With arrow keys the magnitude is 100 or about 141, so any nonzero key input passes this
        // check.
        if( fMag > 10f )
        {
            m_Character.GetComponent<CCharacterController>().StartMove( v3Dir );
        }
    }

    void HideController()
    {
        // Passing true includes inactive children, so textures hidden here are found again by
        // ShowController.
        GUITexture[] textures = transform.parent.gameObject.GetComponentsInChildren< GUITexture >( true );

        foreach ( GUITexture texture in textures )
        {
            texture.active = false;
        }
    }

    void ShowController()
    {
        GUITexture[] textures = transform.parent.gameObject.GetComponentsInChildren<GUITexture>(true);

        foreach (GUITexture texture in textures)
        {
            texture.active = true;
        }
    }
}
