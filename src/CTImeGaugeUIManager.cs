/*
 * Runs the round's time gauge, a bar that drains from 1 to 0 over m_fTimeLimite seconds of play
 * and shrinks toward its left edge. CalcGauge, started in Start, lowers the target value each
 * frame, eases the drawn value toward it, plays a low-time warning and, on reaching zero, tells
 * the game manager and slides in the time-over banners. ChangeTexture runs alongside and makes the
 * time-over icon blink once the gauge is low. TimeBonus and ResetTime change the target from
 * outside.
 */
using UnityEngine;
using System.Collections;

class CTImeGaugeUIManager : MonoBehaviour
{
	//-------------------------------------------------------------------------
	// Value
	//-------------------------------------------------------------------------
    public GameObject m_GameManager;
    public GameObject m_TimeOverUI;
    public GameObject m_GaugeUI;
    public GameObject m_TimeOver_Up;
    public GameObject m_TimeOver_Down;
    /// <summary>
    /// Value currently drawn, from 0 to 1, that eases toward m_fTargetGauge.
    /// </summary>
    public float m_fCurGauge;
    /// <summary>
    /// Remaining time as a fraction of the limit, clamped to 0 to 1 on each frame of CalcGauge.
    /// </summary>
    public float m_fTargetGauge;
    public Texture2D m_texTimeOver01;
    public Texture2D m_texTimeOver02;

    /// <summary>
    /// Lerp factor for easing the drawn gauge; it grows with play time and is reset on large jumps.
    /// </summary>
    private float m_fTime;
	private float m_fTimeLimite;
    private bool m_isWarning;




	//=========================================================================
	// Default Function
	//=========================================================================
    private void Awake()
    {
        m_fCurGauge = 1.0f;
        m_fTargetGauge = 1.0f;
        m_fTime = 0.0f;
        m_fTimeLimite = Define.TIME_LIMITE;
        m_isWarning = false;
    }

    private void Start()
    {
        StartCoroutine(CalcGauge());
        StartCoroutine(ChangeTexture());
    }

    private void Update()
    {
    }


	//=========================================================================
	// Function used by Other Class
	//=========================================================================
    private void TimeBonus(float fTime)
    {
        // Adds a fraction of a full gauge, not seconds. Any overflow above 1 is clipped on the
        // next frame.
        m_fTargetGauge += fTime;
    }

	private void ResetTime(float fTimeLimite)
	{
		m_fTimeLimite = fTimeLimite;
		m_fTargetGauge = 1.0f;
		m_fCurGauge = 1.0f;

		CUIPosition uiPos = m_GaugeUI.GetComponent<CUIPosition>();
		CUIScale uiScale = m_GaugeUI.GetComponent<CUIScale>();
		uiPos.SetPosition(uiPos.GetBasePosition());
		uiScale.SetScale(uiScale.GetBaseScale());
	}


    private void TimeOver()
    {
        m_TimeOver_Up.SetActiveRecursively(true);
        m_TimeOver_Down.SetActiveRecursively(true);

		// Both banners slide vertically into view over 0.5 s, one from above and one from below.
		m_TimeOver_Up.GetComponent<CUIPosition>().Move(new Vector2(400.0f, -120.0f), new Vector2(400.0f, 120.0f), 0.5f);
		m_TimeOver_Down.GetComponent<CUIPosition>().Move(new Vector2(400.0f, 600.0f), new Vector2(400.0f, 360.0f), 0.5f);
    }




    //=========================================================================
    // Private Function
    //=========================================================================
    private IEnumerator CalcGauge()
    {
        CUIPosition uiPos = m_GaugeUI.GetComponent<CUIPosition>();
        CUIScale uiScale = m_GaugeUI.GetComponent<CUIScale>();

        while (true)
        {
            // 플레이 시간 경과 측정
			float fDeltaTime = Time.deltaTime * CGameManager.m_fGameSpeed * (CGameManager.m_eGameState == eGAME_STATE.PLAY ? 1 : 0);
			// Time counts only while the game state is PLAY and scales with game speed. For
			// example, with a 60 s limit, one second of play at speed 1 removes 1/60 of the gauge.
			m_fTargetGauge -= fDeltaTime / m_fTimeLimite;
            m_fTargetGauge = (1.0f < m_fTargetGauge) ? 1.0f : m_fTargetGauge;
            m_fTargetGauge = (0.0f > m_fTargetGauge) ? 0.0f : m_fTargetGauge;




            // 남은 시간 게이지
            if (m_fTargetGauge != m_fCurGauge)
            {
                if (Mathf.Abs(m_fTargetGauge - m_fCurGauge) >= 0.1f)
                {
                    // A gap of 0.1 or more, such as after a time bonus, restarts the easing from
                    // zero so that the bar moves smoothly to the new value.
                    m_fTime = 0;
                }


				m_fTime += fDeltaTime * 5;
                // Lerp clamps its factor at 1, so once m_fTime reaches 1 the drawn value equals
                // the target exactly, which lets the zero check below succeed.
                m_fCurGauge = Mathf.Lerp(m_fCurGauge, m_fTargetGauge, m_fTime);

                Vector3 v3Pos = uiPos.GetBasePosition();
                Vector3 v3Scale = uiScale.GetBaseScale();
                // Moving the centre left by half of the lost width keeps the left edge in place.
                // For example, a base scale of 0.8 at gauge 0.5 becomes 0.4 wide and shifts 0.2
                // left.
                v3Pos.x -= (1.0f - m_fCurGauge) / 2 * v3Scale.x;
                v3Scale.x *= m_fCurGauge;
                uiPos.SetPosition(v3Pos);
                uiScale.SetScale(v3Scale);
            }

            if (0.0f == m_fCurGauge)
            {
                break;
            }
			// 시간 얼마 안남음 경고 멘트
            else if (0.3f > m_fCurGauge && false == m_isWarning)
			{
                m_isWarning = true;
				GameObject soundManager = GameObject.Find("SoundManager");
				if (null != soundManager)
				{
					soundManager.GetComponent<CSoundManager>().PlaySound(Define.MENT_TIMELEFT);
				}
			}
            // 히스테리시스 문제 해결
            else if (0.4f < m_fCurGauge)
			{
                m_isWarning = false;
			}

            yield return new WaitForEndOfFrame();
        }

        // 타임 오버 멘트
        m_GameManager.SendMessage("TimeOver");

        // 타임 오버 UI 끼어드는 이펙트
        TimeOver();
    }

    private IEnumerator ChangeTexture()
    {
        int nCount = 0;
        
        while (true)
        {
            // Flips between the two textures every 0.5 s, but the second one is shown only while
            // the gauge is at 0.3 or below, which makes it blink.
            nCount = (0 == nCount) ? 1 : 0;
            Texture2D tex = (0 == nCount) ? m_texTimeOver01 : m_texTimeOver02;
            m_TimeOverUI.guiTexture.texture = (0.3f < m_fCurGauge) ? m_texTimeOver01 : tex;

            yield return new WaitForSeconds(0.5f);
        }
    }
}
