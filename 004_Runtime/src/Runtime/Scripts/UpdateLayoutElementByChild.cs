using UnityEngine;
using UnityEngine.UI;

namespace Torbebex.Falcon.RUNTIME
{
	/// <summary>
	/// Checks on each frame the size of the first child and updates the layout element 
	/// so that it best size itself to display the child content
	/// </summary>
	[ExecuteInEditMode]
	public class UpdateLayoutElementByChild : MonoBehaviour
	{
        public bool takeInCountInactiveChild = true; // A désactiver si activation/désactivation intenment des enfants
        public bool updateMinWidth;
		public bool updateMinHeight;
		public bool updatePreferredWidth;
		public bool updatePreferredHeight;

		public int addHorizontaly;
		public int addVerticaly;
		public bool executeInEditMode;

		[ShowOnly] public float width;
		[ShowOnly] public float height;

		// Start is called before the first frame update
		void Start()
		{
		}

		// Update is called once per frame
		void Update()
		{
			if (!Application.isPlaying && !executeInEditMode)
				return;

			if (transform.childCount == 0)
				return;

			GameObject child = transform.GetChild(0).gameObject;

            if ( (child.activeInHierarchy == true) || takeInCountInactiveChild)
            {
				Vector2 size = UITools.GetSize(child);
				width = size.x;
				height = size.y;
            }
            else
            {
				width = 0;
				height = 0;
            }



			LayoutElement layout = GetComponent<LayoutElement>();
			if (layout == null)
				return;

			if (updateMinWidth)
				layout.minWidth = width + addHorizontaly;

			if (updateMinHeight)
				layout.minHeight = height + addVerticaly;

			if (updatePreferredWidth)
				layout.preferredWidth = width + addHorizontaly;

			if (updatePreferredHeight)
				layout.preferredHeight = height + addVerticaly;
		}
	}

}
