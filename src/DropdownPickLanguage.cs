/*
 * Keeps a UI Dropdown in step with the localization system's preferred language. Rebuild fills the
 * options from the serialized language list, selects the entry matching the preferred language and
 * subscribes ChangeToLanguage. Picking an entry stores and loads that language, then rebuilds the
 * dropdown.
 */
using UnityEngine;
using UnityEngine.UI;

using System.Collections.Generic;

public class DropdownPickLanguage : MonoBehaviour
{
    [SerializeField] private Dropdown m_Dropdown;
    [SerializeField] private LanguageItem[] m_SupportedLanguages = default;

    private static string checkpoint;
    private static bool gameEnded = false;

    [System.Serializable] private struct LanguageItem
    {
        public Locate.LocalizedString text;
        public Sprite image;
        public string value;
    }


    private void Awake()
    {
        Rebuild();
    }

    public void ChangeToLanguage(int index)
    {
        if (m_SupportedLanguages == null)
        {
            return;
        }

        // An index at or past the end of the list is ignored and leaves the language unchanged.
        if (m_SupportedLanguages.Length <= index)
        {
            return;
        }

        // The assignment expression stores the preferred language and passes that same value to
        // Load.
        Locate.Localized.Load(Locate.Localized.PreferredLanguage = m_SupportedLanguages[index].value);
        Rebuild();
    }

    private void Rebuild()
    {
        if (!m_Dropdown)
        {
            m_Dropdown = GetComponent<Dropdown>();
        }

        string selectedLanguage = Locate.Localized.PreferredLanguage;
        // Stays -1 when no entry's value equals the preferred language, and is assigned to the
        // dropdown as it is.
        int selectedValue = -1;
        List<Dropdown.OptionData> options = new List<Dropdown.OptionData>(m_SupportedLanguages.Length);
        
        for (int i = 0, n = m_SupportedLanguages.Length; i < n; i++)
        {
            var lang = m_SupportedLanguages[i];
            options.Add(new Dropdown.OptionData(lang.text, lang.image));

            if (lang.value.Equals(selectedLanguage))
            {
                selectedValue = i;
            }
        }

        m_Dropdown.options = options;
        m_Dropdown.value = selectedValue;
        // Removing the listener before adding it keeps exactly one subscription, because Rebuild
        // runs in Awake and again after every language change.
        m_Dropdown.onValueChanged.RemoveListener(ChangeToLanguage);
        m_Dropdown.onValueChanged.AddListener(ChangeToLanguage);
    }
}
