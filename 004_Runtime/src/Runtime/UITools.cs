using UnityEngine;

namespace Torbebex.Falcon.RUNTIME
{
/// <summary>
/// Outils pour placer et dimensionner les objets UI (RectTransform).
/// - Position UI : anchoredPosition, Taille UI : sizeDelta, Taille rect : taille réelle du rectangle.
/// - Coordonnées homogènes ("Hom") : rapport à la taille du rectangle parent, l'origine au centre du parent.
/// </summary>
public static class UITools
{
    public static void ResetScale(GameObject pObj)
    {
        pObj.transform.localScale = Vector3.one;
    }

    /// <summary>
    /// Remet à zéro la position, la rotation et l'échelle locales (après un changement de parent par exemple)
    /// </summary>
    public static void ResetRectTransform(GameObject pObj)
    {
        pObj.transform.localPosition = Vector3.zero;
        pObj.transform.localRotation = Quaternion.identity;
        pObj.transform.localScale = Vector3.one;
    }

    public static void SetAnchorPreset(GameObject pObj, eAnchorPresets pPreset)
    {
        // Les presets vont de haut en bas puis de gauche à droite : (Left, Center, Right, Stretch) x (Top, Middle, Bottom, Stretch)
        int column = (int)pPreset % 4;
        int row = (int)pPreset / 4;
        float[] minX = { 0f, 0.5f, 1f, 0f };
        float[] maxX = { 0f, 0.5f, 1f, 1f };
        float[] minY = { 1f, 0.5f, 0f, 0f };
        float[] maxY = { 1f, 0.5f, 0f, 1f };

        RectTransform rt = pObj.GetComponent<RectTransform>();
        rt.anchorMin = new Vector2(minX[column], minY[row]);
        rt.anchorMax = new Vector2(maxX[column], maxY[row]);
    }

    public static void SetPivotPosition(GameObject pObj, eAnchorPivotPosition pPivot)
    {
        int column = (int)pPivot % 3;
        int row = (int)pPivot / 3;
        pObj.GetComponent<RectTransform>().pivot = new Vector2(column * 0.5f, 1f - row * 0.5f);
    }

    public static Vector2 GetPosition(GameObject pObj)
    {
        return pObj.GetComponent<RectTransform>().anchoredPosition;
    }

    public static void SetPosition(GameObject pObj, Vector2 pPos)
    {
        pObj.GetComponent<RectTransform>().anchoredPosition = pPos;
    }

    public static void SetPosition(GameObject pObj, float pX, float pY)
    {
        SetPosition(pObj, new Vector2(pX, pY));
    }

    public static Vector2 GetSize(GameObject pObj)
    {
        return pObj.GetComponent<RectTransform>().sizeDelta;
    }

    public static void SetSize(GameObject pObj, Vector2 pSize)
    {
        pObj.GetComponent<RectTransform>().sizeDelta = pSize;
    }

    public static void SetSize(GameObject pObj, float pWidth, float pHeight)
    {
        SetSize(pObj, new Vector2(pWidth, pHeight));
    }

    public static Vector2 GetSizeRect(GameObject pObj)
    {
        return pObj.GetComponent<RectTransform>().rect.size;
    }

    public static void SetSizeRect(GameObject pObj, Vector2 pSize)
    {
        RectTransform rt = pObj.GetComponent<RectTransform>();
        rt.SetSizeWithCurrentAnchors(RectTransform.Axis.Horizontal, pSize.x);
        rt.SetSizeWithCurrentAnchors(RectTransform.Axis.Vertical, pSize.y);
    }

    /// <summary>
    /// Coordonnées UI -> coordonnées homogènes du parent
    /// </summary>
    /// <param name="pFromDownLeft">l'origine est le coin inférieur gauche du parent (0->1) au lieu de son centre</param>
    public static Vector2 Ui_to_HomogeneCoord(GameObject pParent, Vector2 pUi, bool pFromDownLeft)
    {
        Vector2 size = GetSizeRect(pParent);
        Vector2 hom = new Vector2(pUi.x / size.x, pUi.y / size.y);
        return pFromDownLeft ? hom + new Vector2(0.5f, 0.5f) : hom;
    }

    /// <summary>
    /// Coordonnées homogènes du parent -> coordonnées UI
    /// </summary>
    public static Vector2 HomogeneCoord_to_ui(GameObject pParent, Vector2 pHom, bool pFromDownLeft)
    {
        Vector2 size = GetSizeRect(pParent);
        if (pFromDownLeft)
            pHom = pHom - new Vector2(0.5f, 0.5f);
        return new Vector2(pHom.x * size.x, pHom.y * size.y);
    }

    /// <summary>
    /// Position écran (en pixels, ex: Input.mousePosition) -> position dans le rectangle, par rapport à son pivot
    /// </summary>
    public static Vector2 ScreenPosition_to_UiInRectangle(GameObject pRect, Vector2 pScreenPos)
    {
        Vector2 local;
        RectTransformUtility.ScreenPointToLocalPointInRectangle(pRect.GetComponent<RectTransform>(), pScreenPos, null, out local);
        return local;
    }

    public static Vector2 ScreenPosition_to_HomogeneCoordInRectangle(GameObject pRect, Vector2 pScreenPos)
    {
        return Ui_to_HomogeneCoord(pRect, ScreenPosition_to_UiInRectangle(pRect, pScreenPos), false);
    }

    public static bool ScreenPointIsInRect(GameObject pRect, Vector2 pScreenPos)
    {
        return RectTransformUtility.RectangleContainsScreenPoint(pRect.GetComponent<RectTransform>(), pScreenPos);
    }
}
}
