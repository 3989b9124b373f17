/*
 * Sizes an orthographic camera every frame so that the visible world scales with screen width.
 * Awake picks the camera, falling back to Camera.main when the flag is set or no camera is
 * assigned. Update then calls Handle, which passes control to the method for the selected mode.
 */
using UnityEngine;
public class CameraScaler : MonoBehaviour
{
    public enum ScaleMode {
        ConstantPixelSize = 0
    }

    [SerializeField] private Camera m_Camera;
    [SerializeField] private bool m_UseMainCamera;

    [SerializeField] private ScaleMode m_ScaleMode;

    [Tooltip("Scales all UI elements in the Canvas by this factor.")]
    [SerializeField] protected float m_ScaleFactor = 100.0f;

    public Camera camera { get { return m_Camera; } set { m_Camera = value; } }
    public ScaleMode scaleMode { get { return m_ScaleMode; } set { m_ScaleMode = value; } }

    public float scaleFactor
    {
        get { return m_ScaleFactor; }
        // The setter clamps to at least 0.01, which keeps the division in HandleConstantPixelSize
        // positive and non-zero; a value typed into the serialized field directly is not clamped.
        set { m_ScaleFactor = Mathf.Max(0.01f, value); }
    }

    private void Awake()
    {
        if (m_UseMainCamera || !m_Camera)
            m_Camera = Camera.main;
    }

    private void Reset()
    {
        m_Camera = GetComponent<Camera>();
    }

    private void Update()
    {
        Handle();
    }

    public void Handle()
    {
        switch (m_ScaleMode)
        {
            case ScaleMode.ConstantPixelSize: HandleConstantPixelSize(); break;
        }
    }

    private void HandleConstantPixelSize()
    {
        // orthographicSize is half the vertical extent in world units; a 1920-pixel-wide screen
        // with factor 100 gives 1920 / 200 = 9.6, so the view is 19.2 units tall.
        m_Camera.orthographicSize = Screen.width / (2f * m_ScaleFactor);
    }
}
