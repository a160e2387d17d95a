/*
 * Makes a UI element movable and resizable with the mouse. Init adds a stretched child frame with
 * a dashed border and four 20×20 corner handles, each wired through a GenericEventsController.
 * Dragging the frame moves the object. Left-dragging a handle resizes it about its pivot, and
 * right-dragging a handle moves it. Every change is cached as position and size values converted
 * by UITools relative to the parent, and the UnityEvents are raised during each drag and at its
 * end. The frame texture and sprite are static, so they are built once and shared by every
 * instance.
 */
using System;
using UnityEngine;
using UnityEngine.UI;
using UnityEngine.Events;
using UnityEngine.EventSystems;

namespace Torbebex.Falcon.RUNTIME
{
/// <summary>
/// Ce composant permet de :
/// - rendre un GameObject déplçable grâce à un système de QuickDrag.
/// - le redimensionner grâce à quatre poignées placées aux coins du cadre.
/// </summary>
public class UIResizable : MonoBehaviour
{


    /// <summary>
    /// Frame child created by Init. Being non-null is also what marks the component as initialised,
    /// in Init, Start and ShowBorders.
    /// </summary>
    private GameObject mCadre = null;
    private GameObject mHandUpLeft = null;
    private GameObject mHandDownLeft = null;
    private GameObject mHandUpRight = null;
    private GameObject mHandDownRight = null;
    /// <summary>
    /// Drag-start snapshots. The frame and handle callbacks both overwrite them at BeginDrag, and
    /// Drag always computes from them, so each step is absolute and rounding does not accumulate.
    /// </summary>
    private Vector2 mMousePosAtDragStart;
    private Vector2 mObjPosAtDragStart;
    private Vector2 mObjSizeAtDragStart;
    /// <summary>
    /// Passed to OnEndPositionChange and OnEndSizeChange, so listeners receive the value from
    /// before the drag rather than the final one.
    /// </summary>
    private Vector2 mPosHomAtStart;
    private Vector2 mSizeHomAtStart;

    public Texture2D textureCadre;

    //Permet de partagé la même texture (meme instance) pour toutes les instances créés
    private static Texture2D mTexCadre = null;
    //Permet de partagé la même texture (meme instance) pour toutes les instances créés
    private static Sprite mSpriteCadre = null;

    //Rapport taille_UI / taille_screen
    private Vector2 mSizeHom;
    //Rapport position/taille_screen
    private Vector2 mPosHom;


    /// <summary>
    /// appellé lorsque l'on "QuickDrag" le plane cliqué (cad le gameobject où est attaché ce script)
    /// </summary>
    public UnityEvent OnPositionChange = new UnityEvent();
    /// <summary>
    /// appellé lorsque l'on  arrete de "QuickDrag" le plane cliqué (cad le gameobject où est attaché ce script)
    /// </summary>
    public EndPositionChange OnEndPositionChange = new EndPositionChange();


    /// <summary>
    /// Raised on every left-drag step of a handle, after the new size has been applied and the
    /// cached values recomputed.
    /// </summary>
    public UnityEvent OnSizeChange = new UnityEvent();
    public EndSizeChange OnEndSizeChange = new EndSizeChange();

    /// <summary>
    /// Raised on pointer down over the frame for any button except right; the right button raises
    /// onRightClic instead.
    /// </summary>
    public UnityEvent OnClic = new UnityEvent();
    public event EventHandler onRightClic;

    /// <summary>
    /// Init returns early when mCadre is already set, so calling Init from outside before Start is
    /// harmless.
    /// </summary>
    void Start()
    {
        if (mCadre == null) Init();
    }

    /// <summary>
    /// IMGUI debug dump, so it must be called from an OnGUI pass. It prints cached values, which
    /// are stale if the RectTransform changed without a Compute call.
    /// </summary>
    public void DoGUI(string prevTab = "", bool onlyImportant = false)
    {
        var tab = prevTab + "   ";
        GUILayout.Label(tab + "UI RESIZABLE");
        GUILayout.Label(tab + "GetSizeHom: " + GetSizeHom().ToString());
        GUILayout.Label(tab + "GetPositionHom: " + GetPositionHom().ToString());
        GUILayout.Label(tab + "GetScreenRectHom: " + GetScreenRectHom().ToString());
        GUILayout.Label(tab + "GetDownLeftPositionHom: " + GetDownLeftPositionHom().ToString());
        GUI.color = Color.white;
    }

    public Rect GetScreenRectHom()
    {
        var pos = GetDownLeftPositionHom();
        return new Rect(pos, mSizeHom);
    }

    public Vector2 GetDownLeftPositionHom()
    {
        // Subtracts half the size and adds 0.5 on each axis. Example: mPosHom (0,0) and mSizeHom
        // (0.2,0.1) give (0−0.1+0.5, 0−0.05+0.5) = (0.4,0.45).
        return mPosHom - new Vector2(mSizeHom.x / 2f, mSizeHom.y / 2f) + new Vector2(0.5f, 0.5f);
    }

    /// <summary>
    /// Construction des formes du Draggable (plane + 4 main)
    /// </summary>
    public void Init()
    {
        if (mCadre != null)
            return;

        // The frame stretches over the whole object with zero offsets, so it follows every resize.
        // Its Image receives the raycasts that OnEventsCallback_Plane handles.
        mCadre = new GameObject("Cadre");
        var cadreRect = mCadre.AddComponent<RectTransform>();
        mCadre.transform.SetParent(transform);
        UITools.ResetScale(mCadre);
        UITools.SetAnchorPreset(mCadre, eAnchorPresets.StretchStretch);
        cadreRect.offsetMin = Vector2.zero;
        cadreRect.offsetMax = Vector2.zero;
        mCadre.AddComponent<Image>();
        mCadre.AddComponent<GenericEventsController>().AddEventCallback(OnEventsCallback_Plane);

        // Each handle is anchored to one corner of the frame with a centred pivot at position 0,0,
        // so it straddles that corner. Because the handles are parented to the frame, deactivating
        // the frame in ShowBorders hides them too.
        mHandUpLeft = new GameObject("HandUpLeft");
        mHandUpLeft.AddComponent<RectTransform>();
        mHandUpLeft.transform.SetParent(mCadre.transform);
        UITools.ResetScale(mHandUpLeft);
        UITools.SetAnchorPreset(mHandUpLeft, eAnchorPresets.TopLeft);
        UITools.SetPosition(mHandUpLeft, 0, 0);
        UITools.SetSize(mHandUpLeft, 20, 20);
        UITools.SetPivotPosition(mHandUpLeft, eAnchorPivotPosition.MiddleCenter);
        mHandUpLeft.AddComponent<Image>().color = Color.blue;

        mHandDownLeft = new GameObject("HandDownLeft");
        mHandDownLeft.AddComponent<RectTransform>();
        mHandDownLeft.transform.SetParent(mCadre.transform);
        UITools.ResetScale(mHandDownLeft);
        UITools.SetAnchorPreset(mHandDownLeft, eAnchorPresets.BottomLeft);
        UITools.SetPosition(mHandDownLeft, 0, 0);
        UITools.SetSize(mHandDownLeft, 20, 20);
        UITools.SetPivotPosition(mHandDownLeft, eAnchorPivotPosition.MiddleCenter);
        mHandDownLeft.AddComponent<Image>().color = Color.blue;

        mHandUpRight = new GameObject("HandUpRight");
        mHandUpRight.AddComponent<RectTransform>();
        mHandUpRight.transform.SetParent(mCadre.transform);
        UITools.ResetScale(mHandUpRight);
        UITools.SetAnchorPreset(mHandUpRight, eAnchorPresets.TopRight);
        UITools.SetPosition(mHandUpRight, 0, 0);
        UITools.SetSize(mHandUpRight, 20, 20);
        UITools.SetPivotPosition(mHandUpRight, eAnchorPivotPosition.MiddleCenter);
        mHandUpRight.AddComponent<Image>().color = Color.blue;

        mHandDownRight = new GameObject("HandDownRight");
        mHandDownRight.AddComponent<RectTransform>();
        mHandDownRight.transform.SetParent(mCadre.transform);
        UITools.ResetScale(mHandDownRight);
        UITools.SetAnchorPreset(mHandDownRight, eAnchorPresets.BottomRight);
        UITools.SetPosition(mHandDownRight, 0, 0);
        UITools.SetSize(mHandDownRight, 20, 20);
        UITools.SetPivotPosition(mHandDownRight, eAnchorPivotPosition.MiddleCenter);
        mHandDownRight.AddComponent<Image>().color = Color.blue;

        // Each delegate passes its own handle, so OnEventsCallback_Hand can tell which corner is
        // being dragged.
        mHandUpLeft.AddComponent<GenericEventsController>().AddEventCallback(
            delegate (GenericEventsController.eEventType type, BaseEventData eventData)
            {
                OnEventsCallback_Hand(mHandUpLeft, type, eventData);
                return;
            }
        );
        mHandDownLeft.AddComponent<GenericEventsController>().AddEventCallback(
            delegate (GenericEventsController.eEventType type, BaseEventData eventData)
            {
                OnEventsCallback_Hand(mHandDownLeft, type, eventData);
                return;
            }
        );
        mHandUpRight.AddComponent<GenericEventsController>().AddEventCallback(
            delegate (GenericEventsController.eEventType type, BaseEventData eventData)
            {
                OnEventsCallback_Hand(mHandUpRight, type, eventData);
                return;
            }
        );
        mHandDownRight.AddComponent<GenericEventsController>().AddEventCallback(
            delegate (GenericEventsController.eEventType type, BaseEventData eventData)
            {
                OnEventsCallback_Hand(mHandDownRight, type, eventData);
                return;
            }
        );


        //Construit la texture du cadre et ne l'instancie qu'une seule fois pour toutes les instances
        if (mTexCadre == null)
        {
            // The 3-pixel borders on every side, together with Tiled mode and fillCenter off
            // below, draw only the dashed edge, repeated along the frame instead of stretched.
            mTexCadre = BuildTextureCadre();
            mSpriteCadre = Sprite.Create(mTexCadre,
            new Rect(0.0f, 0.0f, mTexCadre.width, mTexCadre.height),
            new Vector2(0.5f, 0.5f),
            100.00f,
            1,
            SpriteMeshType.FullRect,
            new Vector4(3, 3, 3, 3));
        }
        var imgCadre = mCadre.GetComponent<Image>();
        imgCadre.sprite = mSpriteCadre;
        imgCadre.type = Image.Type.Tiled;
        imgCadre.fillCenter = false;

        //Initialisation de l'aspect Ratio du UIResizable en fonction de la texture du cadre
        if (GetComponent<Image>().sprite != null)
        {
            // This needs an Image component on the object. The ratio comes from the texture
            // dimensions, for example 200×100 gives 2.
            Vector2 sizeText = new Vector2(GetComponent<Image>().sprite.texture.width, GetComponent<Image>().sprite.texture.height);
            //Utilisé pour garder l'aspect ratio de l'image qui peut être redimensionnée
            mOriginalRatio = sizeText.x / sizeText.y;
        }
        else
        {
            // With no sprite, the ratio starts square and is then updated by each free resize.
            mOriginalRatio = 1;
        }

        // Seeds the cached values so the getters are valid right after Init.
        ComputeSizeHom();
        ComputePositionHom();
        textureCadre = mTexCadre;
    }


    private void Update()
    {

    }

    /// <summary>
    /// Width divided by height. While LeftShift is held, a resize sets height to width /
    /// mOriginalRatio.
    /// </summary>
    private float mOriginalRatio = 1.0f; //Utilisé pour garder l'aspect ratio de l'image qui peut être redimensionnée

    /// <summary>
    /// Builds a 100×100 white texture with 10-pixel-wide border bands made of alternating 10-pixel
    /// black and white dashes. index walks rows bottom to top, matching the row-major order
    /// GetPixels uses.
    /// </summary>
    private Texture2D BuildTextureCadre()
    {
        var tex = new Texture2D(100, 100);
        var cp = tex.GetPixels();
        for (int i = 0; i < cp.Length; i++)
            cp[i] = new Color(1.0f, 1.0f, 1.0f, 1.0f);

        int index = 0;
        for (int y = 0; y < tex.height; y++)
        {
            for (int x = 0; x < tex.width; x++)
            {
                bool draw = false;

                // Left and right bands (x<10 or x≥90). Example: at x=3, y 0–9 is black, 10–19
                // white, 20–29 black.
                if (x < 10 || x >= tex.width - 10)
                {
                    if (Mathf.FloorToInt(y / 10f) % 2 == 0)
                        draw = true;
                }
                // Top and bottom bands, dashed along x. A corner pixel is black if either test
                // sets draw.
                if (y < 10 || y >= tex.height - 10)
                {
                    if (Mathf.FloorToInt(x / 10f) % 2 == 0)
                        draw = true;
                }
                if (draw)
                    cp[index] = new Color(0.0f, 0.0f, 0.0f, 1.0f);
                index++;
            }
        }
        // Apply uploads the edited pixels. Without it the sprite would still show the old texture
        // content.
        tex.SetPixels(cp);
        tex.Apply();

        return tex;
    }

    public Vector2 GetPositionHom()
    {
        return mPosHom;
    }

    /// <summary>
    /// Needs a parent, because the conversion is relative to transform.parent.
    /// </summary>
    public void ComputePositionHom()
    {
        var pos = UITools.GetPosition(gameObject);
        var posHom = UITools.Ui_to_HomogeneCoord(gameObject.transform.parent.gameObject, pos, false);
        mPosHom = posHom;
    }

    /// <summary>
    /// Recomputes from the applied UI position, so the cache holds what was actually set after the
    /// round-trip conversion.
    /// </summary>
    public void SetPositionHom(Vector2 pHom)
    {
        var pos = UITools.HomogeneCoord_to_ui(gameObject.transform.parent.gameObject, pHom, false);
        UITools.SetPosition(gameObject, pos);
        ComputePositionHom();
    }

    public Vector2 GetSizeHom()
    {
        return mSizeHom;
    }

    public void ComputeSizeHom()
    {
        var size = UITools.GetSize(gameObject);
        var sizeHom = UITools.Ui_to_HomogeneCoord(gameObject.transform.parent.gameObject, size, false);
        mSizeHom = sizeHom;
    }

    /// <summary>
    /// Same round trip as SetPositionHom, but for size.
    /// </summary>
    public void SetSizeHom(Vector2 pHom)
    {
        var size = UITools.HomogeneCoord_to_ui(gameObject.transform.parent.gameObject, pHom, false);
        UITools.SetSize(gameObject, size);
        ComputeSizeHom();
    }


    /// <summary>
    /// Affiche le cadre autour de l'image
    /// </summary>
    public void ShowBorders(bool show)
    {
        // Can run before Init. It then looks for a child named Cadre, and if there is none it only
        // logs a warning; the show state is not kept for later.
        if (mCadre == null)
        {
            var obj = transform.Find("Cadre");
            if (obj != null)
                mCadre = obj.gameObject;
            else
                Debug.LogWarning("Attention ShowBorders ne trouve pas le Cadre..(pas encore crée) ?");
        }
        if (mCadre != null)
            mCadre.SetActive(show);
    }

    private void OnEventsCallback_Plane(GenericEventsController.eEventType type, BaseEventData eventData)
    {
        switch (type)
        {
            case GenericEventsController.eEventType.BeginDrag:
                // The mouse position is taken in the parent rectangle's UI space, the same space
                // Drag uses, so their difference is a displacement.
                mMousePosAtDragStart = UITools.ScreenPosition_to_UiInRectangle(gameObject.transform.parent.gameObject, Input.mousePosition);
                mObjPosAtDragStart = UITools.GetPosition(gameObject);
                mObjSizeAtDragStart = UITools.GetSizeRect(gameObject);
                ComputePositionHom();
                mPosHomAtStart = mPosHom;
                break;
            case GenericEventsController.eEventType.Down:
                // Casts to PointerEventData, so the controller must deliver pointer events here.
                if (((UnityEngine.EventSystems.PointerEventData)eventData).button == UnityEngine.EventSystems.PointerEventData.InputButton.Right)
                    onRightClic?.Invoke(this, EventArgs.Empty);
                else
                    OnClic?.Invoke();
                break;
            case GenericEventsController.eEventType.Drag:
                // Example: start position (100,50) with the mouse moving from (10,10) to (40,5)
                // gives (130,45).
                var dragForce = UITools.ScreenPosition_to_UiInRectangle(gameObject.transform.parent.gameObject, Input.mousePosition) - mMousePosAtDragStart;
                UITools.SetPosition(gameObject, mObjPosAtDragStart + dragForce);
                ComputePositionHom();
                OnPositionChange?.Invoke();
                break;
            case GenericEventsController.eEventType.EndDrag:
                // Reports the position from the start of the drag; the final one is available from
                // GetPositionHom.
                OnEndPositionChange?.Invoke(mPosHomAtStart);
                break;
            // Enter, Exit and Up are deliberately ignored.
            case GenericEventsController.eEventType.Enter:
                break;
            case GenericEventsController.eEventType.Exit:
                break;
            case GenericEventsController.eEventType.Up:
                break;
        }
    }

    private void OnEventsCallback_Hand(GameObject obj, GenericEventsController.eEventType type, BaseEventData eventData)
    {
        switch (type)
        {
            case GenericEventsController.eEventType.BeginDrag:
                mMousePosAtDragStart = UITools.ScreenPosition_to_UiInRectangle(gameObject.transform.parent.gameObject, Input.mousePosition);
                mObjPosAtDragStart = UITools.GetPosition(gameObject);
                // Both the position and size snapshots are taken, because a handle drag may either
                // move or resize depending on the button.
                mObjSizeAtDragStart = UITools.GetSizeRect(gameObject);
                ComputePositionHom();
                ComputeSizeHom();
                mPosHomAtStart = mPosHom;
                mSizeHomAtStart = mSizeHom;
                break;
            case GenericEventsController.eEventType.Drag:
                var dragForce = UITools.ScreenPosition_to_UiInRectangle(gameObject.transform.parent.gameObject, Input.mousePosition) - mMousePosAtDragStart;
                // A right-drag on a handle moves the object exactly like dragging the frame.
                if (((UnityEngine.EventSystems.PointerEventData)eventData).button == UnityEngine.EventSystems.PointerEventData.InputButton.Right)//click droit
                {
                    UITools.SetPosition(gameObject, mObjPosAtDragStart + dragForce);
                    ComputePositionHom();
                    ComputeSizeHom();
                    OnPositionChange?.Invoke();
                }
                if (((UnityEngine.EventSystems.PointerEventData)eventData).button == UnityEngine.EventSystems.PointerEventData.InputButton.Left)//click gauche
                {
                    // The pivot is the point that stays fixed when the size changes, so it decides
                    // which axes this corner can affect and by how much.
                    var pivotPos = GetComponent<RectTransform>().pivot;

                    // The top-left corner grows width when moving left, so x is negated. If the
                    // pivot lies on the top or left edge, that edge cannot move, so that axis is
                    // zeroed. If the pivot is on this very corner, the method returns and
                    // OnSizeChange is not raised.
                    if (obj == mHandUpLeft)
                    {
                        if (pivotPos.x == 0 && pivotPos.y == 1)//image dont le pivotPoint est le coin supérieur gauche
                            return;
                        if (pivotPos.y == 1) dragForce.y = 0;
                        if (pivotPos.x == 0) dragForce.x = 0;
                        dragForce.x *= -1;
                    }
                    // The bottom-left corner grows when moving left and down, so both axes are
                    // negated.
                    if (obj == mHandDownLeft)
                    {
                        if (pivotPos.x == 0 && pivotPos.y == 0)//image dont le pivotPoint est le coin inférieur gauche
                            return;
                        if (pivotPos.y == 0) dragForce.y = 0;
                        if (pivotPos.x == 0) dragForce.x = 0;
                        dragForce.x *= -1;
                        dragForce.y *= -1;
                    }
                    // The top-right corner grows when moving right and up, so neither axis is
                    // negated.
                    if (obj == mHandUpRight)
                    {
                        if (pivotPos.x == 1 && pivotPos.y == 1)//image dont le pivotPoint est le coin supérieur droit
                            return;
                        if (pivotPos.y == 1) dragForce.y = 0;
                        if (pivotPos.x == 1) dragForce.x = 0;
                    }
                    // The bottom-right corner grows when moving down, so only y is negated.
                    if (obj == mHandDownRight)
                    {
                        if (pivotPos.x == 1 && pivotPos.y == 0)//image dont le pivotPoint est le coin inférieur droit
                            return;
                        if (pivotPos.y == 0) dragForce.y = 0;
                        if (pivotPos.x == 1) dragForce.x = 0;
                        dragForce.y *= -1;
                    }
                    //Multiplie par 2 si le pivot est au milieu en x ou y
                    if (pivotPos.x == 0.5f) dragForce.x *= 2;
                    // With a centred pivot both sides move. Example: top-left drag (−10,+5)
                    // becomes (10,5) after negation, then (20,10) after doubling.
                    if (pivotPos.y == 0.5f) dragForce.y *= 2;

                    // The new size is the absolute start size plus the adjusted delta, for example
                    // 200×100 + (20,10) = 220×110.
                    var finalSize = mObjSizeAtDragStart + dragForce;
                    //Dégueu mais c'est pour le probleme d'un rectangle qui se retourne lorsque l'on passe en dessous d'une certaine taille
                    if (finalSize.x < 10) finalSize.x = 10;
                    if (finalSize.y < 10) finalSize.y = 10;
                    // Runs after the clamp to 10. Example: width 300 with ratio 1.5 gives height
                    // 200, but width 10 with ratio 2 gives height 5.
                    if (Input.GetKey(KeyCode.LeftShift)) finalSize.y = finalSize.x / mOriginalRatio;
                    // Both cached values are recomputed from the applied rect before OnSizeChange
                    // is raised.
                    UITools.SetSizeRect(gameObject, finalSize);
                    ComputePositionHom();
                    ComputeSizeHom();

                    OnSizeChange?.Invoke();
                    // Without a sprite, the ratio follows the last free size, so a later
                    // Shift-drag keeps that shape.
                    if (GetComponent<Image>().sprite == null)
                        mOriginalRatio = finalSize.x / finalSize.y;
                }
                break;
            // A right-drag reports the start position and a left-drag the start size; other
            // buttons raise neither event.
            case GenericEventsController.eEventType.EndDrag:
                if (((UnityEngine.EventSystems.PointerEventData)eventData).button == UnityEngine.EventSystems.PointerEventData.InputButton.Right)
                    OnEndPositionChange?.Invoke(mPosHomAtStart);
                if (((UnityEngine.EventSystems.PointerEventData)eventData).button == UnityEngine.EventSystems.PointerEventData.InputButton.Left)
                    OnEndSizeChange?.Invoke(mSizeHomAtStart);
                break;
        }
    }


    //declaration des messages personnalisé
    public class EndPositionChange : UnityEvent<Vector3> { }
    /// <summary>
    /// Like EndPositionChange, this carries a Vector3. The Vector2 snapshots convert to it
    /// implicitly with z set to 0.
    /// </summary>
    public class EndSizeChange : UnityEvent<Vector3> { }
}
}
