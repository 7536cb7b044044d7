/*
 * Sizes a GUITexture from pixel dimensions: m_v3Scale is divided by the screen size into
 * localScale every frame. ScaleChange animates the size between two values with a coroutine and
 * keeps z unchanged.
 */
using UnityEngine;
using System.Collections;

internal class CUIScale : MonoBehaviour
{
    public Vector3 m_v3Scale = new Vector3();

    Vector3 m_v3PrevScale;
    Vector3 m_v3TargetScale;

    Vector3 m_v3BaseScale;

    float m_fTime;

    void Awake()
    {
        m_v3PrevScale = new Vector3();
        m_v3TargetScale = new Vector3();

        // Captures the inspector size before any change, so GetBaseScale can hand it back after
        // animations.
        m_v3BaseScale = m_v3Scale;

        m_fTime = 0.0f;
    }

    void Start()
    {
        // m_v3Scale과 실제 위치는 화면 해상도에 대한 비율이므로 변환해줘야한다.
        transform.localScale = new Vector3(m_v3Scale.x / Define.SCREEN_WIDTH, m_v3Scale.y / Define.SCREEN_HEIGHT, m_v3Scale.z);
    }

    void Update()
    {
        // Unlike position, y is not flipped: 100 by 50 pixels on an 800 by 480 screen gives 0.125
        // by about 0.104.
        transform.localScale = new Vector3(m_v3Scale.x / Define.SCREEN_WIDTH, m_v3Scale.y / Define.SCREEN_HEIGHT, m_v3Scale.z);
    }

    public void SetScale(Vector2 v2Scale)
    {
        m_v3Scale.x = v2Scale.x;
        m_v3Scale.y = v2Scale.y;
    }

    public void SetScale(Vector3 v3Scale)
    {
        m_v3Scale = v3Scale;
    }

    public Vector3 GetBaseScale()
    {
        return m_v3BaseScale;
    }

    public void ScaleChange(Vector2 v2PrevScale, Vector2 v2TargetScale, float fTime)
    {
        m_v3PrevScale = new Vector3(v2PrevScale.x, v2PrevScale.y, m_v3Scale.z);
        m_v3TargetScale = new Vector3(v2TargetScale.x, v2TargetScale.y, m_v3Scale.z);
        m_fTime = fTime;

        // A new call cancels the running animation and restarts from v2PrevScale, not from the
        // current size; a time of zero or less jumps to the target.
        StopCoroutine("ScaleProcess");
        StartCoroutine("ScaleProcess");
    }

    IEnumerator ScaleProcess()
    {
        m_v3Scale = m_v3PrevScale;

        float v_fTime = 0.0f;
        while (m_fTime > v_fTime)
        {
            v_fTime += Time.deltaTime;

            m_v3Scale = Vector3.Lerp(m_v3PrevScale, m_v3TargetScale, v_fTime / m_fTime);

            yield return new WaitForEndOfFrame();
        }

        m_v3Scale = m_v3TargetScale;
    }
}
