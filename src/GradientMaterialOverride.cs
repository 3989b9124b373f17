/*
 * Bakes a Gradient into a texture one pixel tall and binds it as _MainTex on a new material from
 * the chosen shader, which is assigned to this object's Renderer. It works in edit and play mode.
 * Rebuild runs on Start and on every inspector change, and it frees the previous texture and
 * material first.
 */
using UnityEngine;
using UnityEngine.Serialization;

[ExecuteInEditMode]
[RequireComponent(typeof(Renderer))]
public class GradientMaterialOverride : MonoBehaviour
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
        // One alpha key at time 0 makes the default gradient fully opaque from start to end.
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

        var material = new Material(m_Shader);
        // The field keeps this material so that Clear can destroy it on the next Rebuild or on
        // destroy.
        GetComponent<Renderer>().material = m_Material = material;

        // The shader must expose a _MainTex property for the gradient to show.
        m_Material.SetTexture("_MainTex", m_Texture);
    }

    public void Clear()
    {
        if (m_Material)
            DestroyImmediate(m_Material);
        if (m_Texture)
            DestroyImmediate(m_Texture);
    }
}
