/*
 * Bakes a Gradient into a texture one pixel tall and m_Steps pixels wide, wraps it in a centred
 * sprite, and gives the result to any SpriteRenderer, Image or RawImage on the same object. Start
 * calls Rebuild in play mode and, through ExecuteInEditMode, in the editor. Rebuild always calls
 * Clear first, so the old texture and sprite are destroyed before new ones replace them. OnDestroy
 * clears as well.
 */
using UnityEngine;
using UnityEngine.UI;

[ExecuteInEditMode]
public class GradientSprite : MonoBehaviour
{
    private Sprite m_Sprite;

    private Texture2D m_Texture;

    [SerializeField]
    private Gradient m_Gradient;

    private bool isDirty;

    [DelayedAttribute, SerializeField]
    private int m_Steps = 256;

    /// <summary>
    /// Gives a default red-to-green gradient at full opacity. A single alpha key is enough because
    /// it holds across the whole range.
    /// </summary>
    void Reset()
    {
        Clear();

        m_Gradient = new Gradient();
        var colorKeys = new GradientColorKey[2];
        colorKeys[0].color = Color.red;
        colorKeys[0].time = 0f;
        colorKeys[1].color = Color.green;
        colorKeys[1].time = 1f;

        var alphaKeys = new GradientAlphaKey[1];
        alphaKeys[0].alpha = 1f;
        alphaKeys[0].time = 0f;

        m_Gradient.colorKeys = colorKeys;
        m_Gradient.alphaKeys = alphaKeys;
        m_Steps = 256;
    }

    private void Start()
    {
        Rebuild();
    }

    private void OnDestroy()
    {
        Clear();
    }

    public void Rebuild()
    {
        Clear();

        m_Texture = new Texture2D(m_Steps, 1, TextureFormat.ARGB32, false);
        m_Texture.wrapMode = TextureWrapMode.Clamp;
        // HideAndDontSave keeps the texture out of the scene file and out of automatic unloading,
        // which is why Clear has to destroy it explicitly.
        m_Texture.hideFlags = HideFlags.HideAndDontSave;

        var colors = new Color32[m_Steps];
        for (var i = 0; i < m_Steps; i++)
        {
            // Samples at i/m_Steps, so the last pixel is never exactly at time 1. With 256 steps,
            // pixel 255 reads the gradient at 255/256 ≈ 0.996.
            colors[i] = m_Gradient.Evaluate((float) i / m_Steps);
        }

        m_Texture.SetPixels32(colors);
        m_Texture.Apply();
        
        // The rect spans the whole texture, and the pivot sits at its centre.
        m_Sprite = Sprite.Create(m_Texture, new Rect(0f, 0f, m_Steps, 1f), Vector2.one * 0.5f);
        m_Sprite.hideFlags = HideFlags.HideAndDontSave;

        var renderer = GetComponent<SpriteRenderer>();
        if (renderer)
        {
            renderer.sprite = m_Sprite;
        }

        var image = GetComponent<Image>();
        if (image)
        {
            image.sprite = m_Sprite;
        }

        var raw = GetComponent<RawImage>();
        if (raw)
        {
            raw.texture = m_Texture;
        }
    }

    public void Clear()
    {
        if (m_Sprite)
        {
            // The sprite goes first because it refers to the texture.
            DestroyImmediate(m_Sprite);
        }

        if (m_Texture)
        {
            DestroyImmediate(m_Texture);
        }
    }
}
