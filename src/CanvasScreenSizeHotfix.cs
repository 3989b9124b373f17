/*
 * Switches a CanvasScaler each frame between constant pixel size and scaling with screen size,
 * depending on whether the screen falls below a threshold resolution.
 */
using UnityEngine;
using UnityEngine.UI;

public class CanvasScreenSizeHotfix : MonoBehaviour
{
    [SerializeField] CanvasScaler m_CanvasScaler;

    [SerializeField] int m_Width = 1280, m_Height = 720;

    [SerializeField] bool m_SetValues = true;

    void Reset()
    {
        m_CanvasScaler = GetComponent<CanvasScaler>();
    }

    void Awake()
    {
        UpdateScaling();
    }

    void Update()
    {
        UpdateScaling();
    }

    void UpdateScaling()
    {
        // Either dimension being short is enough: with 1280x720, a 1920x600 screen still switches
        // to scaling because its height is under 720.
        if (Screen.height < m_Height || Screen.width < m_Width)
        {
            if (m_SetValues)
            {
                // A value of 0.5 weighs width and height equally when fitting the reference
                // resolution.
                m_CanvasScaler.matchWidthOrHeight = 0.5f;
                m_CanvasScaler.referenceResolution = new Vector2(m_Width, m_Height);
            }
            m_CanvasScaler.uiScaleMode = CanvasScaler.ScaleMode.ScaleWithScreenSize;
        }
        else
        {
            m_CanvasScaler.uiScaleMode = CanvasScaler.ScaleMode.ConstantPixelSize;
        }
    }
}
