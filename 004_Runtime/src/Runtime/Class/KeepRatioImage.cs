/*
 * Each frame, sizes this object's Image to the largest rectangle that fits inside container while
 * keeping the sprite texture's width-to-height ratio. Nothing happens while there is no container,
 * sprite or texture.
 */
using UnityEngine;

namespace Torbebex.Falcon.RUNTIME
{
    public class KeepRatioImage : MonoBehaviour
    {
        public RectTransform container;

        void Start()
        {

        }


        void Update()
        {
            if (container == null)
            {
                return;
            }
            GameObject srcObj = gameObject;
            GameObject destObj = container.gameObject;
            if (srcObj.GetComponent<UnityEngine.UI.Image>().sprite == null ||
                srcObj.GetComponent<UnityEngine.UI.Image>().sprite.texture == null)
            {
                return;
            }

            // The ratio comes from the whole texture's pixel size.
            float ratio = (float)srcObj.GetComponent<UnityEngine.UI.Image>().sprite.texture.width /
              (float)srcObj.GetComponent<UnityEngine.UI.Image>().sprite.texture.height;

            Vector2 s = UITools.GetSizeRect(destObj);
            Vector2 s2 = UITools.GetSizeRect(srcObj);
            // If the container is wider than the image, height is the limit: a 400x200 container
            // with a 100x100 texture gives 200x200. A 200x400 container takes the else branch and
            // gives width 200, height 200.
            if (s.x / s.y > ratio)
            {
                s2.y = s.y;
                s2.x = s2.y * ratio;
                UITools.SetSize(gameObject, s2);
            }
            else
            {
                s2.x = s.x;
                s2.y = s2.x / ratio;
                UITools.SetSize(gameObject, s2);
            }
        }
    }
}
