/*
 * Keeps a GUITexture tinted with m_v4Color, which Update reapplies every frame. Fades change only
 * the alpha field through a coroutine, and Update then applies it.
 */
using UnityEngine;
using System.Collections;

internal class CUIColor : MonoBehaviour
{
    public Color m_v4Color = new Color(0.5f, 0.5f, 0.5f, 0.5f);

    float m_fPrevAlpha;
    float m_fTargetAlpha;
    float m_fTime;
    
    void Awake()
    {
        m_fPrevAlpha = 0.0f;
        m_fTargetAlpha = 0.0f;
        m_fTime = 0.0f;
    }

    void Start()
    {
        guiTexture.color = m_v4Color;
    }

    void Update()
    {
        guiTexture.color = m_v4Color;
    }

    public void SetColor(Color v4Color)
    {
        m_v4Color = v4Color;
        guiTexture.color = m_v4Color;
    }

    public void SetAlpha(float fAlpha)
    {
        m_v4Color.a = fAlpha;
        guiTexture.color = m_v4Color;
    }

    /// <summary>
    /// Stopping by name first cancels any running fade, so the latest FadeIn or FadeOut wins.
    /// </summary>
    public void FadeIn(float fTime)
    {
        m_fPrevAlpha = 0.0f;
        m_fTargetAlpha = 0.5f;
        m_fTime = fTime;

        StopCoroutine("FadeProcess");
        StartCoroutine("FadeProcess");
    }

    public void FadeOut(float fTime)
    {
        m_fPrevAlpha = 0.5f;
        m_fTargetAlpha = 0.0f;
        m_fTime = fTime;

        StopCoroutine("FadeProcess");
        StartCoroutine("FadeProcess");
    }

    IEnumerator FadeProcess()
    {
        // Alpha change per second: FadeIn(2) gives 0.5 / 2 = 0.25, added as 0.25 times each
        // frame's time. The last step can overshoot, so the alpha is set to the target after the
        // loop.
        float fOffSet = m_fTargetAlpha - m_fPrevAlpha;
        fOffSet /= m_fTime;

        m_v4Color.a = m_fPrevAlpha;

        while (m_fTime > 0f)
        {
            float fTime = Time.deltaTime;

            m_v4Color.a += fOffSet * fTime;   
            m_fTime -= fTime; 

            yield return new WaitForEndOfFrame();
        }

        m_v4Color.a = m_fTargetAlpha;
    }
}
