// Stand-in for TMPro.TMP_Text and TextMeshProUGUI: a TextMesh Pro text on the UI; the console's tree shows it.
using UnityEngine.UI;

namespace TMPro
{
    public abstract class TMP_Text : Graphic
    {
        [UnityEngine.SerializeField]
        string m_text;

        public string text
        {
            get => m_text;
            set => m_text = value;
        }

        public void SetText(string sourceText) => text = sourceText;
    }

    public class TextMeshProUGUI : TMP_Text
    {
    }
}
