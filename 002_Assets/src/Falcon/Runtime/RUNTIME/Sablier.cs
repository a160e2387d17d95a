/*
 * Shows one shared hourglass-style spinner over a canvas, controlled through static methods.
 * StartSablier instantiates the "Sablier/Sablier" resource prefab on the first call only, builds
 * the 14-item ring under it and parents it to the given canvas. Later calls reuse that instance,
 * pushing colours, speed, background visibility and text to it. The prefab's own Sablier component
 * animates the ring in Update, much as Busy does. StopSablier only hides the spinner, and SetText,
 * SetTextColor and SetPosition rely on StartSablier having run first.
 */
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;

namespace Torbebex.Falcon.RUNTIME
{
    public class Sablier : MonoBehaviour
    {
        public Color src = Color.white;

        public Color dst = Color.black;

        public float turnPerSecond = 1f;

        private const int elementCount = 14;

        /// <summary>
        /// Static, so every Sablier instance's Update recolours this same item list.
        /// </summary>
        private static List<GameObject> mItems = new List<GameObject>();

        private float elapsedTime = 0f;

        private static GameObject mRoot;

        private static GameObject mImage;

        private static GameObject mText;

        private static GameObject mCanvas;

        public void Start() { }

        public void Update()
        {
            for (int i = 0; i < mItems.Count; i++)
            {
                float val = (float)i / (float)elementCount;
                val += elapsedTime * turnPerSecond;
                val %= 1f;
                mItems[i].GetComponent<Image>().color = Color.Lerp(src, dst, val);
            }
            elapsedTime += Time.deltaTime;
        }

        public static void StartSablier(
            Canvas cv,
            string texte,
            float turnPerSecond,
            Color src,
            Color dst,
            bool dispBackground = true
        )
        {
            // The canvas is captured only on this first build. Passing a different canvas in later
            // calls does not move the existing spinner.
            if (mRoot == null)
            {
                mCanvas = cv.gameObject;
                mRoot = Object.Instantiate(
                    Resources.Load<GameObject>("Sablier/Sablier")
                );
                mRoot.name = "MySablier";
                mImage = mRoot.transform.Find("Sablier/Image").gameObject;
                mText = mRoot.transform.Find("Sablier/Text").gameObject;
                Build(elementCount, 1f);
            }
            // Settings go to the component on the prefab instance, not a static field, because
            // that instance's Update is what reads them.
            mRoot.GetComponent<Sablier>().turnPerSecond = turnPerSecond;
            mRoot.GetComponent<Sablier>().src = src;
            mRoot.GetComponent<Sablier>().dst = dst;
            // Expects a "Back" child directly under the root; dispBackground toggles it on every
            // call.
            mRoot.transform.Find("Back").gameObject.SetActive(dispBackground);
            SetText(texte);
            mRoot.SetActive(true);
        }

        public static void SetPosition(Vector2 pos)
        {
            UITools.SetPosition(mRoot, pos);
        }

        public static void StopSablier()
        {
            if (mRoot == null)
                return;
            mRoot.SetActive(false);
        }

        public static void SetText(string texte)
        {
            // mText is set only inside StartSablier's first call, so calling this earlier throws.
            mText.GetComponent<Text>().text = texte;
        }

        public static void SetTextColor(Color col)
        {
            mText.GetComponent<Text>().color = col;
        }

        private static void Build(int nbStep, float speed)
        {
            // Clears the list so the ring starts empty even if the list already holds items.
            mItems.Clear();
            GameObject gameObject = mImage.transform.Find("Item0").gameObject;
            mItems.Add(gameObject);
            for (int i = 1; i < nbStep; i++)
            {
                // Item i is rotated i × 360 / 14 degrees, so item 1 sits at about 25.7°.
                float z = (float)(i * 360) / (float)nbStep;
                GameObject gameObject2 = Object.Instantiate(gameObject);
                gameObject2.transform.SetParent(gameObject.transform.parent);
                UITools.ResetRectTransform(gameObject2);
                gameObject2.GetComponent<RectTransform>().offsetMin = Vector2.zero;
                gameObject2.GetComponent<RectTransform>().offsetMax = Vector2.zero;
                gameObject2.GetComponent<RectTransform>().rotation = Quaternion.Euler(0f, 0f, z);
                gameObject2.name = "Item" + i;
                mItems.Add(gameObject2);
            }

            // Parenting happens after the clones exist, then the root's RectTransform is reset to
            // fit the canvas.
            mRoot.transform.SetParent(mCanvas.transform);
            UITools.ResetRectTransform(mRoot);
        }
    }
}
