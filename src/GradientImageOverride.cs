/*
 * Bakes a Gradient into a texture one pixel tall and assigns it, with a new material built from
 * the chosen shader, to the RawImage on this object, in edit mode as well as play mode. Rebuild
 * runs on Start and on every inspector change, and it frees the previous texture and material
 * first.
 */
using UnityEngine;
using UnityEngine.Serialization;
using UnityEngine.UI;

[ExecuteInEditMode]
[RequireComponent(typeof(RawImage))]
public class GradientImageOverride : MonoBehaviour
{
    Material m_Material;
    Texture2D m_Texture;

    [SerializeField] Shader m_Shader;

    [SerializeField] Gradient m_Gradient;

    [DelayedAttribute]
    [SerializeField] int m_Steps = 256;

    void Reset()
    {
        Clear();

        m_Gradient = new Gradient();
        m_Gradient.colorKeys = new[] {new GradientColorKey(Color.red, 0.0f), new GradientColorKey(Color.green, 1f)};
        // A single alpha key at time 0 keeps alpha at 1 across the whole gradient.
        m_Gradient.alphaKeys = new[] {new GradientAlphaKey(1.0f, 0.0f)};

        m_Steps = 256;
    }

    void Start()
    {
        Rebuild();
    }

    void OnValidate()
    {
        Rebuild();
    }

    void OnDestroy()
    {
        Clear();
    }

    public void Rebuild()
    {
        Clear();

        m_Texture = new Texture2D(m_Steps, 1, TextureFormat.ARGB32, false) {
            wrapMode = TextureWrapMode.Clamp, hideFlags = HideFlags.HideAndDontSave
        };
        var colors = new Color32[m_Steps];
        for (var i = 0; i < m_Steps; i++)
            colors[i] = m_Gradient.Evaluate(i / (float) m_Steps);
        m_Texture.SetPixels32(colors);
        m_Texture.Apply();

        var renderer = GetComponent<RawImage>();
        m_Material = new Material(m_Shader);
        renderer.material = m_Material;

        renderer.texture = m_Texture;
    }

    public void Clear()
    {
        // DestroyImmediate is used because this also runs in edit mode, where Destroy cannot be
        // called.
        if (m_Material)
            DestroyImmediate(m_Material);
        if (m_Texture)
            DestroyImmediate(m_Texture);
    }
}
