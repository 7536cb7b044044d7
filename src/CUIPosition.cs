/*
 * Places a GUITexture from pixel coordinates. m_v3Position uses a top-left origin and is converted
 * every frame into viewport fractions, with y flipped. Move animates it between two points with a
 * coroutine and keeps z unchanged.
 */
using UnityEngine;
using System.Collections;

internal class CUIPosition : MonoBehaviour
{        
    public Vector3 m_v3Position = new Vector3();

    Vector3 m_v3PrevPosition;
    Vector3 m_v3TargetPosition;

    Vector3 m_v3BasePosition;

    float m_fTime;

    void Awake()
    {
        m_v3PrevPosition = new Vector3();
        m_v3TargetPosition = new Vector3();

        // Captured before any SetPosition or Move, so GetBasePosition returns the inspector layout
        // position.
        m_v3BasePosition = m_v3Position;

        m_fTime = 0.0f;
    }

    void Start()
    {
        // On an 800 by 480 screen, pixel (400, 120) maps to (0.5, 0.75); z passes through
        // unchanged for layering.
        transform.position = new Vector3(m_v3Position.x / Define.SCREEN_WIDTH, 1.0f - m_v3Position.y / Define.SCREEN_HEIGHT, m_v3Position.z);
    }

    void Update()
    {
        transform.position = new Vector3(m_v3Position.x / Define.SCREEN_WIDTH, 1.0f - m_v3Position.y / Define.SCREEN_HEIGHT, m_v3Position.z);
    }

    public void SetPosition(Vector2 v2Pos)
    {
        m_v3Position.x = v2Pos.x;
        m_v3Position.y = v2Pos.y;
    }

    public void SetPosition(Vector3 v3Pos)
    {
        m_v3Position = v3Pos;
    }

    public Vector3 GetBasePosition()
    {
        return m_v3BasePosition;
    }

    public void Move(Vector2 v2PrevPos, Vector2 v2TargetPos, float fTime)
    {
        m_v3PrevPosition = new Vector3(v2PrevPos.x, v2PrevPos.y, m_v3Position.z);
        m_v3TargetPosition = new Vector3(v2TargetPos.x, v2TargetPos.y, m_v3Position.z);
        m_fTime = fTime;

        StopCoroutine("MoveProcess");
        StartCoroutine("MoveProcess");
    }

    IEnumerator MoveProcess()
    {
        m_v3Position = m_v3PrevPosition;

        float v_fTime = 0.0f;
        // The Lerp factor is elapsed time over total time, and Lerp clamps it at 1. A time of zero
        // or less skips the loop and jumps straight to the target.
        while (m_fTime > v_fTime)
        {
            v_fTime += Time.deltaTime;

            m_v3Position = Vector3.Lerp(m_v3PrevPosition, m_v3TargetPosition, v_fTime / m_fTime);

            yield return new WaitForEndOfFrame();
        }

        m_v3Position = m_v3TargetPosition;
    }
}
