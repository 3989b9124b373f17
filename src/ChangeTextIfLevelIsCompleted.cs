/*
 * Writes a localized string into whichever text component sits on this object, trying the legacy
 * UI Text first and TextMeshPro second.
 */
using Locate;
using UnityEngine;

public class ChangeTextIfLevelIsCompleted : MonoBehaviour
{
    public LocalizedString normal, completed;

    public void Apply(LocalizedString text)
    {
        var uguiText = GetComponent<UnityEngine.UI.Text>();
        if (uguiText)
            uguiText.text = text;
        else
        {
            var tmpText = GetComponent<TMPro.TMP_Text>();
            if (tmpText)
                tmpText.SetText(text);
        }
    }
}
