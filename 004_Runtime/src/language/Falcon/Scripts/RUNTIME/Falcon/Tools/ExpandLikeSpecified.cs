/*
 * Sizes this UI object from another RectTransform, the model, plus padding on each chosen axis.
 * The result is written either to this object's own rect size or to a LayoutElement's minimum or
 * preferred size. Compute runs from Update and from the layout system's SetLayoutHorizontal and
 * SetLayoutVertical calls. It does any work only when the model's size differs from the last size
 * it handled.
 */
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.UI;

namespace Torbebex.Falcon.RUNTIME
{
[ExecuteInEditMode]
public class ExpandLikeSpecified : UIBehaviour, ILayoutSelfController
{
    public RectTransform model;
    /// <summary>
    /// Chooses where Compute writes the computed width and height.
    /// </summary>
    public eExpandtarget expandTarget;
    
    public enum eExpandtarget
    {
        RectTransform_Size,
        LayoutElement_Min,
        LayoutElement_Prefered
    }

    
    public bool expandHorizontaly;
    public bool expandVerticaly;
    public int addHorizontaly;
    public int addVerticaly;
    [ShowOnly]
    public float width;
    [ShowOnly]
    public float height;

    #region ILayoutSelfController implementation   

    /// <summary>
    /// MinValue is a sentinel that a real size does not match, so the first Compute with a model
    /// assigned applies the size.
    /// </summary>
    float lastWidth = float.MinValue;
    float lastHeight = float.MinValue;

    /// <summary>
    /// A layout rebuild calls both SetLayoutHorizontal and SetLayoutVertical. The size check in
    /// Compute makes the second call a no-op while the model is unchanged.
    /// </summary>
    public void SetLayoutHorizontal()
	{
        Compute();
	}

	/// <summary>
	/// See ILayoutSelfController.SetLayoutVertical.
	/// </summary>
	public void SetLayoutVertical()
	{
        Compute();
	}
    #endregion

    /// <summary>
    /// Called by Unity UI when the RectTransform properties have been changed.
    /// </summary>
    protected override void OnRectTransformDimensionsChange()
    {
    }

    void Update()
    {
        Compute();
    }

    void Compute()
    {
        if (model != null)
        {
            Vector2 modelSize = UITools.GetSize(model.gameObject);
            // Only a change in the model's size triggers work. Edits to padding, flags or the
            // target are not applied until the model resizes.
            if (lastWidth != modelSize.x || lastHeight != modelSize.y)
            {
                Vector2 parentSize = UITools.GetSize(gameObject);
                // An axis that is not expanded takes this object's current size, so the
                // RectTransform_Size target leaves it as it is.
                width = expandHorizontaly ? modelSize.x+addHorizontaly : parentSize.x;
                height = expandVerticaly ? modelSize.y+addVerticaly : parentSize.y;


                switch (expandTarget)
                {
                    case eExpandtarget.RectTransform_Size:
                        UITools.SetSize(gameObject, new Vector2(width, height));
                        break;
                    case eExpandtarget.LayoutElement_Min:
                        LayoutElement ltmin = transform.GetComponent<LayoutElement>();
                        if (ltmin != null)
                        {
                            // For LayoutElement targets, only expanded axes are written. Without a
                            // LayoutElement this case writes nothing.
                            if (expandHorizontaly) ltmin.minWidth = width;
                            if (expandVerticaly) ltmin.minHeight = height;
                        }
                        break;
                    case eExpandtarget.LayoutElement_Prefered:
                        LayoutElement ltprf = transform.GetComponent<LayoutElement>();
                        if (ltprf != null)
                        {
                            if (expandHorizontaly) ltprf.preferredWidth = width;
                            if (expandVerticaly) ltprf.preferredHeight = height;
                        }
                        break;
                }


                // Recorded even when nothing was written, so a LayoutElement added later is filled
                // only after the model's size changes again.
                lastWidth = modelSize.x;
                lastHeight = modelSize.y;
            }
        }
    }
}
}
