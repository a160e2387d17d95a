/*
 * Draws a ring-shaped busy indicator: on start it clones the child "Item0" into 14 evenly rotated
 * copies, then every frame recolours each one by its phase around the ring, so a gradient from src
 * to dst appears to rotate at turnPerSecond.
 */
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;

namespace Torbebex.Falcon.RUNTIME
{
    public class Busy : MonoBehaviour
    {
        public Color src = Color.white;

        public Color dst = Color.black;

        public float turnPerSecond = 1f;

        private const int elementCount = 14;

        private List<GameObject> mItems = new List<GameObject>();

        private float elapsedTime = 0f;

        private GameObject mImage;

        public void Start()
        {
            mImage = transform.Find("Image").gameObject;
            // Needs a child "Image" holding "Item0"; Transform.Find returning null here would make
            // .gameObject throw.
            Build(elementCount, 1f);
        }

        public void Update()
        {
            for (int i = 0; i < mItems.Count; i++)
            {
                // Each item's phase is its fraction of the ring plus elapsed turns, wrapped to
                // [0,1). For example, item 7 at 0.25 s with turnPerSecond 1 gives 0.5 + 0.25 =
                // 0.75, three quarters of the way from src to dst.
                float val = (float)i / (float)elementCount;
                val += elapsedTime * turnPerSecond;
                val %= 1f;
                mItems[i].GetComponent<Image>().color = Color.Lerp(src, dst, val);
            }
            elapsedTime += Time.deltaTime;
        }

        private void Build(int nbStep, float speed)
        {
            GameObject gameObject = mImage.transform.Find("Item0").gameObject;
            mItems.Add(gameObject);
            for (int i = 1; i < nbStep; i++)
            {
                // Item 1 sits at 360/14 ≈ 25.7°. Item 0 keeps its own rotation, so the ring is
                // evenly spaced only if Item0 starts at 0°.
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
        }
    }
}
