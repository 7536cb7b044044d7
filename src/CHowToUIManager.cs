/*
 * Runs the how-to screen as a row of pages that the player swipes through horizontally. Awake
 * counts the pages, starts the music and, in English mode, drops the fourth page. Update turns a
 * short, fast horizontal drag into a one-page slide of every background, and lights the page
 * marker for the new page. m_isMove blocks further swipes until MoveEnd clears it. Escape leads to
 * AcceptButton, which hands an async load of the title scene to CLodingUIManager.
 */
using UnityEngine;

class CHowToUIManager : MonoBehaviour
{
	//-------------------------------------------------------------------------
	// Value
	//-------------------------------------------------------------------------
    public GameObject[] m_BackGround;
    /// <summary>
    /// Page markers, one per background slot, so that marker i is lit while page i is shown.
    /// </summary>
    public GameObject[] m_Page;
    public Texture2D m_texPage;
    public Texture2D m_texPageNull;

    /// <summary>
    /// Zero-based index of the page now on screen, kept between 0 and m_nMaxIndex.
    /// </summary>
    private int m_nIndex;
    private int m_nMaxIndex;
    private float m_fDownTime;
    private Vector3 m_v3DownPos;
    /// <summary>
    /// True while a slide is running; set by a swipe and cleared by MoveEnd.
    /// </summary>
    private bool m_isMove;


	//=========================================================================
	// Default Function
	//=========================================================================
    private void Awake()
    {
        m_nIndex = 0;
        // With four backgrounds this gives 3 here, or 2 once the English branch below subtracts
        // one.
        m_nMaxIndex = m_BackGround.Length - 1;
        m_fDownTime = 0.0f;
        m_v3DownPos = new Vector3();
        m_isMove = false;

        // BGM 재생
        GameObject soundManager = GameObject.Find("SoundManager");
        if (null != soundManager)
        {
            soundManager.GetComponent<CSoundManager>().PlayBGM(Define.BGM_RESULT);
        }


		// 영어일 경우
        if (CLodingUIManager.m_isEnglish)
        {
            // The swipe loops stop at m_nMaxIndex, so with four backgrounds the hidden fourth page
            // is never moved or lit.
            m_nMaxIndex -= 1;
            m_BackGround[3].SetActiveRecursively(false);
            m_Page[3].SetActiveRecursively(false);
        }
    }

    private void Start()
    {
		// Ads shown here are turned off again in AcceptButton before the scene changes.
		CADMobManager.EnableAds();
    }

    private void Update()
    {
        if (Input.GetKeyUp(KeyCode.Escape))
        {
            // Back/Escape leaves the screen by the same route as the accept button.
            AcceptButton();
        }

		if (Input.GetMouseButtonDown(0))
        {
            m_v3DownPos = Input.mousePosition;
            m_fDownTime = Time.time;
        }
        else if (Input.GetMouseButtonUp(0))
        {
            Vector3 v3Gap = Input.mousePosition - m_v3DownPos;
            float fSec = Time.time - m_fDownTime;

            // A swipe counts only if the release comes within 0.5 s of the press, it covers more
            // than 50 pixels horizontally, and no slide is running. Vertical travel is ignored.
            if (0.5f > fSec
                && 50.0f < Mathf.Abs(v3Gap.x) // 절대값
                && false == m_isMove)
            {
                // A drag to the left moves to the next page, so the content shifts left by 800.
                if (0.0f > v3Gap.x) // Left (-)
                {
                    if (m_nMaxIndex > m_nIndex)
                    {
                        for (int i = 0; i <= m_nMaxIndex; ++i)
                        {
                            CUIPosition uiPos = m_BackGround[i].GetComponent<CUIPosition>();
                            // Start point is the base position minus 800 per page already passed.
                            // For example, with base x 400 and m_nIndex 1 it starts at -400 and
                            // ends at -1200.
                            Vector2 v2Prev = new Vector2(uiPos.GetBasePosition().x, uiPos.GetBasePosition().y) - new Vector2(m_nIndex * 800, 0);
                            Vector2 v2Next = v2Prev - new Vector2(800.0f, 0);
                            uiPos.Move(v2Prev, v2Next, 0.6f);
                            // Lights only the marker of the page about to be shown (the old index
                            // + 1) and blanks every other one.
                            m_Page[i].guiTexture.texture = (m_nIndex + 1 == i) ? m_texPage : m_texPageNull;
                        }

                        ++m_nIndex;
                        m_isMove = true;
                        // 0.7 s is longer than the 0.6 s slide, so no new swipe can start
                        // mid-slide.
                        Invoke("MoveEnd", 0.7f);
                    }
                }
                else // Right (+)
                {
                    if (0 < m_nIndex)
                    {
                        for (int i = 0; i <= m_nMaxIndex; ++i)
                        {
                            CUIPosition uiPos = m_BackGround[i].GetComponent<CUIPosition>();
                            Vector2 v2Prev = new Vector2(uiPos.GetBasePosition().x, uiPos.GetBasePosition().y) - new Vector2(m_nIndex * 800, 0);
                            Vector2 v2Next = v2Prev + new Vector2(800.0f, 0);
                            uiPos.Move(v2Prev, v2Next, 0.6f);
                            // Lights the marker of the previous page, which becomes current after
                            // the decrement below.
                            m_Page[i].guiTexture.texture = (m_nIndex - 1 == i) ? m_texPage : m_texPageNull;
                        }

                        --m_nIndex;
                        m_isMove = true;
                        Invoke("MoveEnd", 0.7f);
                    }
                }
            }
        }
    }

    private void MoveEnd()
    {
        m_isMove = false;
    }

    private void AcceptButton()
    {
        // A load already in progress makes repeated presses do nothing, so only one scene load is
        // started.
        if (null != CLodingUIManager.m_LodingProcess)
        {
            return;
        }

		GameObject soundManager = GameObject.Find("SoundManager");
        if (null != soundManager)
        {
            soundManager.GetComponent<CSoundManager>().PlaySound(Define.SOUND_CLICK_01);
        }

		CADMobManager.DisableAds();
        // The async operation is passed to CLodingUIManager, which then tracks the load.
        CLodingUIManager.LodingProcess(Application.LoadLevelAsync("TitleScene"));
    }
}
