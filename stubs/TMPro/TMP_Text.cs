// Plain stand-in of the TextMesh Pro package's text components (TMPro), for running the game's scripts without Unity.
using UnityEngine;
using UnityEngine.UI;

namespace TMPro
{
    public abstract class TMP_Text : MaskableGraphic
    {
        [SerializeField] protected string m_text = "";
        public string text { get => m_text; set => m_text = value; }
        // The only overload, so a value converting to string binds to it alone.
        public void SetText(string text) => m_text = text;
    }

    public class TextMeshProUGUI : TMP_Text { }
}
