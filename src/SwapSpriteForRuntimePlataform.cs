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
    /// Returns the mobile sprite on mobile platforms and the other one elsewhere.
    /// </summary>
    public Sprite sprite { get { return Application.isMobilePlatform ? m_SpriteMobile : m_Sprite; } }

    private void Awake()
    {
        GetComponent<SpriteRenderer> ().sprite = sprite;
    }
}
