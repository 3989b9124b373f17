/*
 * Opens a single shared instance of the "Options" prefab, loaded from Resources on first use, when
 * the assigned button is clicked or Open is called.
 */
using UnityEngine;
using UnityEngine.UI;

public class OptionsScript : MonoBehaviour
{
    [SerializeField] Button m_Button;

    static GameObject optionsPrefab;
    static GameObject optionsInstance;

    void Start()
    {
        if (m_Button)
            m_Button.onClick.AddListener(Open);
    }

    void Reset()
    {
        m_Button = GetComponent<Button>();
    }

    public static void Open()
    {
        if (!optionsPrefab)
            optionsPrefab = Resources.Load<GameObject>("Options");
        // While an instance still exists, further calls return without creating another copy.
        if (optionsInstance)
            return;
        optionsInstance = Instantiate(optionsPrefab);
    }
}
