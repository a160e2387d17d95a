// Stand-in for UnityEngine.UI.Image: a sprite on the UI, with its fill amount and how it is laid.
namespace UnityEngine.UI
{
    public class Image : Graphic
    {
        public enum Type
        {
            Simple,
            Sliced,
            Tiled,
            Filled
        }

        public Type type { get; set; }

        public bool fillCenter { get; set; } = true;

        [SerializeField]
        Sprite m_Sprite;

        [SerializeField]
        float m_FillAmount = 1f;

        public Sprite sprite
        {
            get => m_Sprite;
            set => m_Sprite = value;
        }

        public float fillAmount
        {
            get => m_FillAmount;
            set => m_FillAmount = Mathf.Clamp01(value);
        }
    }
}
