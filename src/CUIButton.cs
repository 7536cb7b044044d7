/*
 * Drives an on-screen button from per-frame touch flags. Something outside sets m_isHit, m_isDown
 * and m_isUp, then each Update does three steps: UIProcess advances a touch state, the GUITexture
 * image is swapped to match that state, and EventProcess sends the configured messages to
 * m_szMessageTarget. CompareTo lets buttons be sorted by the z of their CUIPosition.
 */
using UnityEngine;

/// <summary>
/// max is not a state but the count of states, used to size the texture array to five slots.
/// </summary>
enum TEXTURE_STATE
{
    normal,
    hover,
    armed,
    selected,
    disabled,
    max
}

internal class CButton_Textures
{
    /// <summary>
    /// One slot per TEXTURE_STATE value, all null at first; a null slot leaves the button's current
    /// image in place.
    /// </summary>
    Texture[] remap;

    public Texture normal
    {
        get { return this.remap[(int)TEXTURE_STATE.normal]; }
        set { this.remap[(int)TEXTURE_STATE.normal] = value; }
    }
    public Texture hover
    {
        get { return this.remap[(int)TEXTURE_STATE.hover]; }
        set { this.remap[(int)TEXTURE_STATE.hover] = value; }
    }
    public Texture armed
    {
        get { return this.remap[(int)TEXTURE_STATE.armed]; }
        set { this.remap[(int)TEXTURE_STATE.armed] = value; }
    }
    public Texture selected
    {
        get { return this.remap[(int)TEXTURE_STATE.selected]; }
        set { this.remap[(int)TEXTURE_STATE.selected] = value; }
    }
    public Texture disabled
    {
        get { return this.remap[(int)TEXTURE_STATE.disabled]; }
        set { this.remap[(int)TEXTURE_STATE.disabled] = value; }
    }

    public CButton_Textures()
    {
        remap = new Texture[(int)TEXTURE_STATE.max];

        for (int n = 0; n < (int)TEXTURE_STATE.max; ++n)
        {
            remap[n] = null;
        }
    }

    public Texture this[TEXTURE_STATE state]
    {
        get { return remap[(int)state]; }
    }
}

internal class CUIBase : MonoBehaviour, System.IComparable
{
    /// <summary>
    /// Method names passed to SendMessage on m_szMessageTarget: m_szMessage on release,
    /// m_szMessageClicked while held, and m_szMessageCancle when the hit is lost while held; an
    /// empty name sends nothing.
    /// </summary>
    public string m_szMessage = string.Empty;
    public string m_szMessageClicked = string.Empty;
    public string m_szMessageCancle = string.Empty;
    public GameObject m_szMessageTarget;

    public CButton_Textures m_Textures = new CButton_Textures();
    /// <summary>
    /// Input for the current frame only: UIProcess clears all three at its end, so the caller must
    /// set them again before every Update.
    /// </summary>
    public bool m_isHit;
    public bool m_isDown;
    public bool m_isUp;

    private GUITexture m_GUITexture;

    private TOUCH_STATE m_eState;
    private float m_fDownTime;

    /// <summary>
    /// Compares the other z against this one, so sorting puts higher z first: with this z at 1 and
    /// the other at 3, the result is 1 and this button sorts after. Both objects need a
    /// CUIPosition.
    /// </summary>
    public int CompareTo(object obj)
    {
        CUIBase pCompObj = obj as CUIBase;

        CUIPosition myPos = gameObject.GetComponent<CUIPosition>();
        CUIPosition pCompPos = pCompObj.gameObject.GetComponent<CUIPosition>();

        return pCompPos.m_v3Position.z.CompareTo(myPos.m_v3Position.z);
    }

    void Awake()
    {
        m_fDownTime = 0.0f;
        m_eState = TOUCH_STATE.TS_NONE;

        m_GUITexture = GetComponent(typeof(GUITexture)) as GUITexture;

        SetButtonTexture(TEXTURE_STATE.normal);
    }

    void Start()
    {
    }

    void Update()
    {
        // 버튼은 습성상 터치상태를 유지하지못한다.
        UIProcess();

        if (m_eState == TOUCH_STATE.TS_ON)
        {
            SetButtonTexture(TEXTURE_STATE.hover);
        }
        else if (m_eState == TOUCH_STATE.TS_NONE)
        {
            SetButtonTexture(TEXTURE_STATE.normal);
        }
        else if (m_eState == TOUCH_STATE.TS_DOWN)
        {
            SetButtonTexture(TEXTURE_STATE.armed);
        }

        // Runs after the texture step, so a TS_UP frame keeps its previous image while the message
        // goes out.
        EventProcess();
    }

    public bool HitTest(Vector2 v2Pos)
    {
        if (m_GUITexture != null)
        {
            return m_GUITexture.HitTest(new Vector3(v2Pos.x, v2Pos.y, 0.0f));
        }

        return false;
    }

    void SetButtonTexture(TEXTURE_STATE state)
    {
        if (m_Textures[state] != null)
        {
            m_GUITexture.texture = m_Textures[state];
        }
    }

    /// <summary>
    /// A press from rest takes three frames: hit alone turns TS_NONE into TS_ON, hit plus down
    /// gives TS_DOWN, and hit plus up gives TS_UP. If down and up arrive in the same frame as the
    /// hit, this one call runs NONE, ON, DOWN, UP, so a tap still clicks.
    /// </summary>
    void UIProcess()
    {
        if (m_isHit)
        {
            if (m_eState == TOUCH_STATE.TS_NONE)
            {
                m_eState = TOUCH_STATE.TS_ON;
            }
            if (m_isDown)
            {
                if (m_eState == TOUCH_STATE.TS_ON || m_eState == TOUCH_STATE.TS_DOWN)
                {
                    m_fDownTime += Time.deltaTime;
                    m_eState = TOUCH_STATE.TS_DOWN;
                }
                else
                {
                    // Reached from a state other than TS_ON or TS_DOWN; the press restarts at
                    // TS_ON with the timer cleared.
                    m_fDownTime = 0.0f;
                    m_eState = TOUCH_STATE.TS_ON;
                }
            }
            if (m_isUp)
            {
                m_eState = m_eState == TOUCH_STATE.TS_DOWN || m_eState == TOUCH_STATE.TS_DOWNED ? TOUCH_STATE.TS_UP : TOUCH_STATE.TS_ON;
            }
        }
        else           
        {
            if (m_eState == TOUCH_STATE.TS_DOWN || m_eState == TOUCH_STATE.TS_DOWNED)
            {
                // DOWN에서 HIT OUT시 CANCLE메시지 전송
                if (m_szMessageTarget != null && m_szMessageCancle != string.Empty)
                {
                    m_szMessageTarget.SendMessage(m_szMessageCancle, this);
                }
            }

            m_fDownTime = 0.0f;
            m_eState = TOUCH_STATE.TS_NONE;
        }

        m_isHit = false;
        m_isDown = false;
        m_isUp = false;
    }

    void EventProcess()
    {
        switch (m_eState)
        {
        case TOUCH_STATE.TS_NONE:
            break;
        case TOUCH_STATE.TS_ON:
            break;
        case TOUCH_STATE.TS_DOWN:
        case TOUCH_STATE.TS_DOWNED:
            // Sent on every frame the state stays TS_DOWN or TS_DOWNED, not once per press.
            if (m_szMessageTarget != null && m_szMessageClicked != string.Empty)
            {
                m_szMessageTarget.SendMessage(m_szMessageClicked, this);
            }
            break;
        case TOUCH_STATE.TS_UP:
            if (m_szMessageTarget != null && m_szMessage != string.Empty)
            {
                m_szMessageTarget.SendMessage(m_szMessage, this);
            }

            // TS_UP lasts one frame: after the click message the button is back at rest.
            m_eState = TOUCH_STATE.TS_NONE;
            break;
        }
    }
}
