using Locate;
using UnityEngine;

public class ChangeTextIfLevelIsCompleted : MonoBehaviour
{
    public LocalizedString normal, completed;

    /// <summary>
    /// Prefers a legacy Text and falls back to TMP_Text; with neither present nothing changes.
    /// </summary>
    public void Apply(LocalizedString text)
    {
        var t = GetComponent<UnityEngine.UI.Text>();
        if (t)
            t.text = text;
        else
        {
            var t2 = GetComponent<TMPro.TMP_Text>();
            if (t2)
                t2.SetText(text);
        }
    }
}
