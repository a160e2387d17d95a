/*
 * Turns a Button into one of a group of exclusive choices under the same parent. Selecting a
 * button sets its normal color to SelectedColor and resets every other CustomButton under that
 * parent to NormalColor. Every public entry point first calls InitIfNecessary, which caches the
 * Button and adds the click listener, so the methods work even when called before Start.
 */
using UnityEngine;
using UnityEngine.UI;
namespace SeldeTro
{
    [RequireComponent(typeof(Button))]
    public class CustomButton : MonoBehaviour
    {
        [SerializeField]
        bool m_Default = false;
        public Color SelectedColor = Color.white;
        public bool AutomaticGetNormalColorFromButton = true;
        public Color NormalColor;
        public Button button = null;
        public bool isSelected { get; private set; }
        public void Start()
        {
            InitIfNecessary();
        }
        public void InitIfNecessary()
        {
            // The cached button doubles as the "initialized" flag. If a Button is assigned in the
            // Inspector, this returns at once, so no NormalColor is captured and no click listener
            // is added.
            if (button != null)
                return;

            button = GetComponent<Button>();
            if (AutomaticGetNormalColorFromButton)
                NormalColor = button.colors.normalColor;
            // The default button selects itself and fires onClick before its own listener is
            // added, so the invoke does not run SelectAndUnselectOthers a second time.
            if (m_Default)
            {
                SelectAndUnselectOthers();
                button.onClick.Invoke();
            }
            button.onClick.AddListener(SelectAndUnselectOthers);
        }
        void Update()
        {
        }

        public void Select(bool select)
        {
            InitIfNecessary();
            // ColorBlock is a struct, so it must be copied, changed and assigned back for the
            // change to reach the Button.
            ColorBlock c = button.colors;
            c.normalColor = select ? SelectedColor : NormalColor;
            button.colors = c;
            isSelected = select;
        }
        public void SelectAndUnselectOthers()
        {
            InitIfNecessary();
            Select(true);
            UnSelectAllInSameParent();
        }
        public void UnSelectAllInSameParent()
        {
            InitIfNecessary();
            Transform parent = transform.parent;
            if (parent == null)
                return;
            // GetComponentsInChildren searches every active descendant of the parent, not just
            // direct siblings, and the result includes this button, hence the check below.
            CustomButton[] buttons = parent.GetComponentsInChildren<CustomButton>();
            foreach (CustomButton b in buttons)
            {
                if (b != this)
                {
                    b.Select(false);
                }
            }
        }
        public bool IsSelected() { return isSelected; }
        public void Lock(bool val)
        {
            InitIfNecessary();
            // Needs a CanvasGroup on this object and a child named "Lock". When locked, alpha
            // drops to 0.08 and clicks are disabled.
            GetComponent<CanvasGroup>().alpha = val ? 0.08f : 1;
            transform.Find("Lock").gameObject.SetActive(val);
            button.interactable = !val;
        }
    }
}
