/*
 * Reads touch, mouse and keyboard each frame into shared fields (m_eInputState and the current and
 * previous positions) and hit-tests a static, sorted list of CUIBase widgets. Update runs the
 * touch, mouse and keyboard checks in that order and then calls UIProcess. Touches are hit-tested
 * inside CheckPhoneInput, once per touch. CheckMouseInput then overwrites the state and position
 * every frame, so the final UIProcess uses the mouse state. Arrow keys become a ±100 direction
 * sent to the controller UI. The D key sends ReadyShoot and StartShoot to the game manager. A
 * coroutine shows the frame rate in an object named FPSText.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;


class CInputManager : MonoBehaviour 
{
	public GameObject m_ControllerUI;
    public GameObject m_GameManager;

	/// <summary>
	/// Position before the latest update; each check method moves the current position into it
	/// before writing a new one.
	/// </summary>
	private Vector2 m_v2PrevTouchPosition;
	private Vector2 m_v2TouchPostion;
    private Vector2 m_v2KeyInputDirection;

    private INPUT_STATE m_eInputState;
    /// <summary>
    /// Static, so it is shared by every instance; SetUIList clears it before refilling, so repeated
    /// calls do not duplicate widgets.
    /// </summary>
    private static ArrayList m_vecUIList = new ArrayList();
    
	void Awake() 
    {
        m_v2PrevTouchPosition = new Vector2();
        m_v2TouchPostion = new Vector2();
        m_v2KeyInputDirection = new Vector2();

        // Built in Awake, so UISet must already be in the scene at that point or the list is left
        // as it was.
        SetUIList();
	}

	void Start() 
    {
        StartCoroutine( DrawFrameRate() );
	}

	void Update()
    {
        CheckPhoneInput();
        CheckMouseInput();
        CheckKeyboardInput();

        UIProcess();
	}

    public static void SetUIList()
    {
        // GameObject.Find only finds active objects.
        GameObject pUI = GameObject.Find( "UISet" );

        if ( !pUI )
        {
            return;
        }

        // Cleared only after UISet is found, so without UISet the old entries stay.
        m_vecUIList.Clear();

        // Passing true includes inactive widgets; UIProcess skips those whose active flag is
        // false.
        CUIBase[] uiArray = pUI.GetComponentsInChildren<CUIBase>(true);

        foreach (CUIBase ui in uiArray)
        {
            m_vecUIList.Add(ui);
        }
        
        pUI = GameObject.Find("LodingUI");
        
        if (!pUI)
        {
            // Sort uses CUIBase's own ordering, and UIProcess gives a hit only to the first match
            // in that order.
            m_vecUIList.Sort();
            return;
        }
        
        uiArray = pUI.GetComponentsInChildren<CUIBase>(true);

        foreach (CUIBase ui in uiArray)
        {
            m_vecUIList.Add(ui);
        }
        m_vecUIList.Sort();
    }

    void CheckPhoneInput()
    {
        // With no touches the position resets to the origin, though CheckMouseInput overwrites
        // both fields later in the same frame.
        if ( Input.touchCount == 0 )
        {
            m_eInputState = INPUT_STATE.NO_TOUCH;
            m_v2TouchPostion = new Vector2( 0, 0 );
            return;
        }

        // Each touch updates the shared state and is hit-tested at once, so two touches can hit
        // two widgets in one frame.
        for ( int i = 0; i < Input.touchCount; i++ )
        {
            Touch tTouch = Input.GetTouch( i );

            if ( tTouch.phase == TouchPhase.Began )
            {
                m_eInputState = INPUT_STATE.DOWN;
            }
            else if ( tTouch.phase == TouchPhase.Ended )
            {
                m_eInputState = INPUT_STATE.UP;
            }
            else if ( tTouch.phase == TouchPhase.Moved || tTouch.phase == TouchPhase.Stationary )
            {
                m_eInputState = INPUT_STATE.DOWNED;
            }
            else
            {
                // Phases not listed above, such as Canceled, fall here.
                m_eInputState = INPUT_STATE.NO_TOUCH;
            }

            // Across several touches, the previous position becomes the position of the touch
            // handled just before.
            m_v2PrevTouchPosition = m_v2TouchPostion;
            m_v2TouchPostion = new Vector2( tTouch.position.x, tTouch.position.y );

            UIProcess();
        }
    }

    void CheckMouseInput()
    {
        if ( Input.GetMouseButtonDown( 0 ) )
        {
            m_eInputState = INPUT_STATE.DOWN;
        }
        else if ( Input.GetMouseButtonUp( 0 ) )
        {
            m_eInputState = INPUT_STATE.UP;
        }
        else if( Input.GetMouseButton( 0 ) )
        {
            m_eInputState = INPUT_STATE.DOWNED;
        }
        else
        {
            m_eInputState = INPUT_STATE.NO_TOUCH;
        }

        // Runs every frame even with no button pressed, so a touch state left by CheckPhoneInput
        // becomes NO_TOUCH when button 0 is up.
        m_v2PrevTouchPosition = m_v2TouchPostion;
        m_v2TouchPostion = new Vector2( Input.mousePosition.x, Input.mousePosition.y );
    }

    void CheckKeyboardInput()
    {
        bool bUpArrow = false;
        bool bDownArrow = false;
        bool bLeftArrow = false;
        bool bRightArrow = false;

        if ( Input.GetKey( KeyCode.LeftArrow ) )
        {
            bLeftArrow = true;
        }

        if ( Input.GetKey( KeyCode.RightArrow ) )
        {
            bRightArrow = true;
        }

        if ( Input.GetKey( KeyCode.UpArrow ) )
        {
            bUpArrow = true;
        }

        if ( Input.GetKey( KeyCode.DownArrow ) )
        {
            bDownArrow = true;
        }

        Vector2 v2Input;
        v2Input = new Vector2();

        // Opposite keys cancel, so left plus right leaves x at 0. Up gives y -100, which matches
        // the top-down y that the controller UI uses.
        v2Input.x = ( bLeftArrow && !bRightArrow ) ? -100 : v2Input.x;
        v2Input.x = ( !bLeftArrow && bRightArrow ) ? 100 : v2Input.x;
        v2Input.y = ( !bUpArrow && bDownArrow ) ? 100 : v2Input.y;
        v2Input.y = ( bUpArrow && !bDownArrow ) ? -100 : v2Input.y;

        if (m_ControllerUI != null)
        {
            // Sent every frame, including the zero vector, which tells the controller to leave
            // keyboard mode.
            m_ControllerUI.SendMessage("KeyboardControllProcess", v2Input, SendMessageOptions.DontRequireReceiver);
        }

        // GetKey is true on every frame the key is held, so ReadyShoot repeats each frame; on the
        // release frame only GetKeyUp is true, so StartShoot is sent once.
        if ( Input.GetKey( KeyCode.D ) && m_GameManager != null )
        {
            // 파워 창 on
            m_GameManager.SendMessage( "ReadyShoot" );
        }
        else if ( Input.GetKeyUp( KeyCode.D ) && m_GameManager != null )
        {
            // 샷~
            m_GameManager.SendMessage( "StartShoot" );
        }
    }

    bool UIProcess()
    {
        // NO_TOUCH or an empty list means nothing can be hit.
        if ( m_eInputState == INPUT_STATE.NO_TOUCH || m_vecUIList == null || m_vecUIList.Count <= 0 )
        {
            return false;
        }

        foreach ( CUIBase ui in m_vecUIList )
        {
            // Flags are only set here, never cleared, so the widgets themselves must reset them.
            if ( ui.active && ui.HitTest( m_v2TouchPostion ) )
            {
                ui.m_isHit = true;

                if ( m_eInputState == INPUT_STATE.DOWN || m_eInputState == INPUT_STATE.DOWNED )
                {
                    ui.m_isDown = true;
                }
                else if ( m_eInputState == INPUT_STATE.UP )
                {
                    ui.m_isUp = true;
                }

                // Returning on the first hit leaves widgets later in the sort order under the same
                // point unflagged.
                return true;
            }
        }

        return false;
    }

    /// <summary>
    /// Counts frames per one-second window and writes the count to the FPSText GUIText.
    /// </summary>
    IEnumerator DrawFrameRate()
    {
        GameObject FPSText = GameObject.Find( "FPSText" );
        float fTime = 0;
        int nFrame = 0;
        while ( true )
        {
            ++nFrame;

            fTime += Time.deltaTime;

            // If FPSText was missing when the coroutine started, it stops after its first step.
            if ( FPSText == null )
            {
                break;
            }

            // Subtracting one second instead of zeroing keeps the leftover time, so 1.03 s becomes
            // 0.03 s for the next window.
            if ( fTime > 1 )
            {
                FPSText.guiText.text = "FPS : " + nFrame.ToString();

                nFrame = 0;
                --fTime;
            }

            // Resumes once per frame, so nFrame counts rendered frames.
            yield return new WaitForEndOfFrame();
        }
    }
}
