/*
 * Fades a full-screen black image in or out over a given time, advanced once per frame in Update.
 * The canvas holding the image is switched off whenever the image is fully transparent. FadeIn and
 * FadeOut only set the duration and direction, and IsFading reports true until alpha reaches its
 * end value.
 */
using UnityEngine;
using UnityEngine.UI;

public class FadeManager : Singleton<FadeManager>
{
    private enum FadeState 
    {
        None,
        FadeIn,
        FadeOut
    };

    [SerializeField]
    private Image m_screenFader;
    [SerializeField]
    private Canvas m_canvas;

    /// <summary>
    /// Starts opaque with m_updateScreen true, so the first Update paints the screen black before
    /// any fade is requested.
    /// </summary>
    private float m_currentAlpha = 1.0f;
    private FadeState m_state;
    private float m_timeToFade;
    private bool m_updateScreen = true;

    public void FadeOut(float timeToFade = 0.5f)
    {
        m_timeToFade = timeToFade;

        m_state = FadeState.FadeOut;
    }

    public void FadeIn(float timeToFade = 0.5f)
    {
        m_timeToFade = timeToFade;

        m_state = FadeState.FadeIn;
    }

    public bool IsFading()
    {
        return m_state != FadeState.None;
    }

    private void Update()
    {
        switch(m_state)
        {
            case FadeState.FadeIn:  
            {
                m_updateScreen = true;
                // Alpha changes by deltaTime / m_timeToFade each frame; with 0.5 s at 60 frames
                // per second, that is about 0.033 per frame, reaching 0 in about 30 frames.
                m_currentAlpha -= (Time.deltaTime / m_timeToFade);

                if(m_currentAlpha < 0.0f)
                {
                    m_currentAlpha = 0.0f;
                    m_state = FadeState.None;
                }     

                break;
            }

            case FadeState.FadeOut:
            {
                m_updateScreen = true;
                m_currentAlpha += (Time.deltaTime / m_timeToFade);

                if(m_currentAlpha > 1.0f)
                {
                    m_currentAlpha = 1.0f;
                    m_state = FadeState.None;
                }

                break;
            }

            default:
                break;
        }

        if(m_updateScreen)
        {
            m_screenFader.color = new Color(0.0f, 0.0f, 0.0f, m_currentAlpha);

            if(m_canvas.gameObject.activeSelf != (m_currentAlpha > 0.0f))
                m_canvas.gameObject.SetActive(m_currentAlpha > 0.0f);

            m_updateScreen = false;
        }
    }
}
