/*
 * Renders a VideoPlayer into a RenderTexture sized to its clip and shows it on a RawImage. Once
 * the player reports it is prepared, the image color fades from a start color to an end color. It
 * also records the playback time every frame and restores it when the component is enabled again.
 * The texture it creates is destroyed along with the component.
 */
using System.Collections;
using UnityEngine;
using UnityEngine.UI;
using UnityEngine.Video;

public class FadeInMovieOnLoad : MonoBehaviour
{
    [SerializeField] float m_FadeDuration = 1f;

    [NotEditable(NotEditableIn.PlayMode)]
    [SerializeField] Color m_FromColor = new Color(1f, 1f, 1f, 0f);

    [SerializeField] Color m_ToColor = Color.white;

    [SerializeField] VideoPlayer m_VideoPlayer;

    [SerializeField] bool m_ContinueFromWhereStoped = true;

    [SerializeField] RawImage m_Image;

    RenderTexture renderTexture;

    void Awake()
    {
        // A clip must be assigned before Awake, because its size sets the texture size.
        var videoClip = m_VideoPlayer.clip;

        renderTexture = new RenderTexture((int) videoClip.width, (int) videoClip.height, 24);

        m_VideoPlayer.renderMode = VideoRenderMode.RenderTexture;
        m_VideoPlayer.targetTexture = renderTexture;

        m_VideoPlayer.prepareCompleted += OnPrepareCompleted;

        // The image starts at the start color, transparent white by default, so nothing shows
        // until the fade begins.
        m_Image.color = m_FromColor;

        m_Image.texture = renderTexture;
    }

    void OnPrepareCompleted(VideoPlayer source)
    {
        StartCoroutine(FadeIn());
    }

    IEnumerator FadeIn()
    {
        var color = m_Image.color;
        // Converts seconds into a fraction per second. For a 2-second fade, delta is 0.5; at 60
        // fps, lapsed grows about 0.0083 per frame and passes 1 after about 120 frames. Lerp
        // clamps t, so the last frame lands exactly on m_ToColor.
        var delta = 1f / m_FadeDuration;

        var lapsed = 0f;
        while (lapsed <= 1f)
        {
            lapsed += Time.deltaTime * delta;
            color = Color.Lerp(m_FromColor, m_ToColor, lapsed);
            m_Image.color = color;
            yield return null;
        }
    }

    void OnEnable()
    {
        if (m_ContinueFromWhereStoped)
            if (m_VideoPlayer.canSetTime)
                m_VideoPlayer.time = time;
    }

    double time;

    void Update()
    {
        time = m_VideoPlayer.time;
    }

    void OnDestroy()
    {
        if (renderTexture)
            Destroy(renderTexture);
    }

    void Reset()
    {
        m_VideoPlayer = GetComponent<VideoPlayer>();
    }
}
