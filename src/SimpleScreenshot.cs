/*
 * Renders a camera into an off-screen texture and copies the pixels into a Texture2D, optionally
 * showing the result on a UI Image as a sprite. The component version waits for the end of the
 * frame and keeps its latest shot and sprite, destroying the old ones when they are replaced. The
 * static version renders the first camera found at screen size times a scale and returns the new
 * texture.
 */
using System.Collections;
using UnityEngine;
using UnityEngine.UI;

public class SimpleScreenshot : MonoBehaviour
{
    public Texture2D Shot { get; private set; }



    public bool m_UseScreenSize;
    public int m_Width = 256;
    public int m_Height = 256;
    public float m_ResolutionScale = 1;
    public Camera m_Camera;
    public Image m_SetImage;

    /// <summary>
    /// Sprite made for m_SetImage from the latest Shot; it is destroyed before a new one is
    /// created.
    /// </summary>
    private Sprite m_Sprite;
    private bool m_TakeShot;



    private void Start()
    {
        if(!m_Camera)
        {
            m_Camera = Camera.main;
        }

        if (m_SetImage)
        {
            m_SetImage.enabled = false;
        }
    }

    public IEnumerator TakeShotCoroutine()
    {
        // Start is called again so the camera fallback and the hidden image are reapplied on every
        // capture, not only at startup.
        Start();

        yield return new WaitForEndOfFrame();

        m_TakeShot = true;

        if (m_TakeShot)
        {
            if (m_UseScreenSize)
            {
                // With m_UseScreenSize the stored width and height are overwritten, so later shots
                // keep these values even if the flag is cleared.
                m_Width = Screen.width;
                m_Height = Screen.height;
            }

            // Size is truncated after scaling: 256 at scale 1.5 gives 384, and 100 at 0.333 gives
            // 33.
            int height = (int)(m_Height * m_ResolutionScale);
            int width = (int)(m_Width * m_ResolutionScale);

            RenderTexture rt = new RenderTexture(width, height, 24);

            m_Camera.targetTexture = rt;
            // The previous shot belongs to this component, so it is destroyed before it is replaced.
            if (Shot)
                Destroy(Shot);
            Shot = new Texture2D(width, height, TextureFormat.RGB24, false);
            // Render draws into rt because targetTexture was set; ReadPixels then copies from the
            // active RenderTexture, so both assignments must come before it.
            m_Camera.Render();

            RenderTexture.active = rt;
            Shot.ReadPixels(new Rect(0, 0, width, height), 0, 0);

            // Apply uploads the copied pixels to the GPU so the texture can be drawn.
            Shot.Apply();
            m_Camera.targetTexture = null;

            RenderTexture.active = null;
            Destroy(rt);

            if (m_SetImage)
            {
                if(m_Sprite)
                {
                    Destroy(m_Sprite);
                }

                // Pivot Vector2.zero puts the sprite's origin at its bottom-left corner, at 100
                // pixels per unit.
                m_Sprite = Sprite.Create(Shot, new Rect(0, 0, width, height), Vector2.zero, 100);
                m_SetImage.sprite = m_Sprite;
            }

            m_TakeShot = false;

            if (m_SetImage)
            {
                m_SetImage.enabled = true;
            }
        }
    }

    [ContextMenu("Take Shot")]
    public void TakeShot()
    {
        StartCoroutine(TakeShotCoroutine());
    }

    public static Texture2D TakeSimpleShot(float resScale = 2)
    {
        Camera cam = GameObject.FindObjectOfType<Camera>();

        int height = (int)(Screen.height * resScale);
        int width = (int)(Screen.width * resScale);

        RenderTexture rt = new RenderTexture(width, height, 24);

        cam.targetTexture = rt;
        // Nothing here destroys the returned texture; the caller owns it.
        Texture2D sShot = new Texture2D(width, height, TextureFormat.RGB24, false);
        cam.Render();

        RenderTexture.active = rt;
        sShot.ReadPixels(new Rect(0, 0, width, height), 0, 0);

        sShot.Apply();
        cam.targetTexture = null;

        RenderTexture.active = null;
        // DestroyImmediate frees the render texture at once instead of at the end of the frame.
        GameObject.DestroyImmediate(rt);

        return sShot;
    }
}
