// Stand-in for UnityEngine.UI.Text: a text on the UI; the console's tree shows it.
namespace UnityEngine.UI
{
    public class Text : Graphic
    {
        [SerializeField]
        string m_Text = "";

        public string text
        {
            get => m_Text;
            set => m_Text = value ?? "";
        }
    }
}
