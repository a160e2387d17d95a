using UnityEngine;

/// <summary>
/// Base class for skinnable UI elements.
/// </summary>
/// NOTE :
/// This behaviour inherits from MonoBehaviour, meaning that it should be attached to a GameObject to work.
/// Please read Unity documentation on MonoBehaviour for more information.
[ExecuteInEditMode]
public class VulcanUI : MonoBehaviour
{
    /// <summary>
    /// Empty method. This method will be filled in each inheriting button with the button skin code.
    /// This is the recommended way to handle button skin, because most of the time, you won't need to
    /// call this method externally.
    /// </summary>
    protected virtual void OnSkinUI() { }

    /// <summary>
    /// Skin data used to style the UI element.
    /// </summary>
    public VulcanUIData skinData;

    /// <summary>
    /// Called when the component instance is awakened (before any Start() method is executed).
    /// This method holds basic initialization code and the only call (for now) to the OnSkinUI Button skinning script.
    /// </summary>
    public virtual void Awake()
    {
        OnSkinUI();
    }

    /// <summary>
    /// If the application is running in the editor, skin the button.
    /// This enables you to improvise a lot with your UI, as it will be recolored at each frame instead of
    /// once on Awake().
    /// </summary>
    public virtual void Update() {

        if (Application.isEditor)
        {
            OnSkinUI();
        }
    }
}
