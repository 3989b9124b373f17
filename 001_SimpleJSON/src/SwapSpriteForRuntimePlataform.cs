using UnityEngine;

/// <summary>
/// Sets the SpriteRenderer's sprite when the object wakes.
/// </summary>
[RequireComponent(typeof(SpriteRenderer))]
public class SwapSpriteForRuntimePlataform : MonoBehaviour 
{
    [SerializeField] private Sprite m_Sprite;
    [SerializeField] private Sprite m_SpriteMobile;

    private const bool m_TakeOther = false;

    /// <summary>
    /// Always returns the mobile sprite, on every platform.
    /// </summary>
    public Sprite sprite { get { return m_SpriteMobile; } }

    private void Awake()
    {
        GetComponent<SpriteRenderer> ().sprite = sprite;
    }
}
