using System; // used for Enum
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.Events;
using UnityEngine.UI; // required for UI
using Vulcan; // necessary to inherit from VulcanUI

/// <summary>
/// Controller script for VulcanUI button.
/// This script is meant to behave in singularities, to handle special events.
/// </summary>
/// If looking for a generic button controller, see VulcanUIManager's BindButton method.
/// Attach this script as a component of a button prefab. A Sprite and a Color have to be assigned.
/// </summary>
[RequireComponent(typeof(Button))]
[RequireComponent(typeof(Image))]
public class VulcanUIButton : VulcanUI, IPointerDownHandler, IPointerUpHandler, IPointerEnterHandler, IPointerExitHandler
{
    /// <summary>
    /// This button's Image component.
    /// </summary>
    private Image image;

    /// <summary>
    /// This button's main component.
    /// </summary>
    private Button button;

    /// <summary>
    /// This button's text component.
    /// Note :
    /// This property may be null if the button does not display any text on its own.
    /// </summary>
    private Text buttonText;

    public override void Awake()
    {
        image = GetComponent<Image>();
        button = GetComponent<Button>();
        base.Awake();
    }

    /// <summary>
    /// List of possible button types.
    /// </summary>
    public enum ButtonType
    {
        Default,
        Confirm,
        Decline,
        Warning,
        Custom
    }

    /// <summary>
    /// Defines the required hold time to trigger the secondary action of the button.
    /// </summary>
    public float requiredHoldTime;

    /// <summary>
    /// Defines the button type.
    /// Use this property to set the button look using one of the available button types of ButtonType.
    /// </summary>
    public ButtonType buttonType;

    /// <summary>
    /// Icon Image.
    /// </summary>
    [SerializeField]
    private Image icon;

    /// <summary>
    /// Gauge Image.
    /// </summary>
    [SerializeField]
    private Image gaugeImage;

    /// <summary>
    /// Does the button use a circle template instead ?
    /// </summary>
    public bool circleButton;

    /// <summary>
    /// Method called when the button is being skinned.
    /// </summary>
    protected override void OnSkinUI()
    {
        if (gaugeImage != null)
        {
            gaugeImage.raycastTarget = false;
            gaugeImage.rectTransform.anchorMin = new Vector2(0f, 0f);
            gaugeImage.rectTransform.anchorMax = new Vector2(1, 1);
            gaugeImage.rectTransform.pivot = new Vector2(1, 1);
            gaugeImage.rectTransform.offsetMin = new Vector2(0f, 0f);
            gaugeImage.rectTransform.offsetMax = new Vector2(0f, 0f);
        }

        button.transition = Selectable.Transition.SpriteSwap;

        button.targetGraphic = image;
        image.sprite = circleButton ? skinData.buttonCircleSprite : skinData.buttonSprite;
        button.spriteState = circleButton ? skinData.buttonCircleSpriteState : skinData.buttonSpriteState;

        if (buttonType != ButtonType.Custom)
        {
            switch (buttonType)
            {
                case ButtonType.Default:
                    image.color = skinData.defaultColor;
                    break;
                case ButtonType.Confirm:
                    image.color = skinData.confirmColor;
                    break;
                case ButtonType.Decline:
                    image.color = skinData.declineColor;
                    break;
                case ButtonType.Warning:
                    image.color = skinData.warningColor;
                    break;
            }
        }
        if (icon != null)
        {
            switch (buttonType)
            {
                case ButtonType.Default:
                    icon.sprite = skinData.defaultIcon;
                    break;
                case ButtonType.Confirm:
                    icon.sprite = skinData.confirmIcon;
                    break;
                case ButtonType.Decline:
                    icon.sprite = skinData.declineIcon;
                    break;
                case ButtonType.Warning:
                    icon.sprite = skinData.warningIcon;
                    break;
            }
        }
        if (gaugeImage != null)
        {
            switch (buttonType)
            {
                case ButtonType.Default:
                    gaugeImage.color = skinData.defaultGaugeColor;
                    break;
                case ButtonType.Confirm:
                    gaugeImage.color = skinData.confirmGaugeColor;
                    break;
                case ButtonType.Decline:
                    gaugeImage.color = skinData.declineGaugeColor;
                    break;
                case ButtonType.Warning:
                    gaugeImage.color = skinData.warningGaugeColor;
                    break;
            }
        }
        base.OnSkinUI();
    }

    // Hold Check
    private bool pointerDown;

    private float pointerDownTimer;

    /// <summary>
    /// Defines if the action trigger has to be taken into account.
    /// This ensures that the user is holding the press on the button, and does not release keeps
    /// the button pressed and release his finger out of the button before the required time has passed.
    /// </summary>
    private bool pointerOnUI;

    /// <summary>
    /// Action event called when the button is long pressed.
    ///
    /// Will be fired on release if pointerDownTimer has reached requiredHoldTime while the pointer is on the button.
    /// </summary>
    public UnityEvent onLongClick;

    /// <summary>
    /// Called when the user presses the button.
    /// This is a part of the interface handlers implementation.
    /// </summary>
    /// <param name="eventData">Button events data automatically provided by the system</param>
    public void OnPointerDown(PointerEventData eventData)
    {
        pointerDown = true;
    }

    /// <summary>
    /// Called when the user releases the button.
    /// This is a part of the interface handlers implementation.
    /// </summary>
    /// <param name="eventData">Button events data automatically provided by the system</param>
    public void OnPointerUp(PointerEventData eventData)
    {
        if (pointerDownTimer >= requiredHoldTime && pointerOnUI)
        {
            if (onLongClick != null)
                onLongClick.Invoke();
        }
        Reset();
    }

    public void OnPointerEnter(PointerEventData eventData)
    {
        pointerOnUI = true;
    }

    public void OnPointerExit(PointerEventData eventData)
    {
        pointerOnUI = false;
    }

    /// <summary>
    /// Perform the hold check while the button is pressed.
    /// </summary>
    public override void Update() {
        base.Update();

        if (pointerDown)
        {
            pointerDownTimer += Time.deltaTime;

            if (gaugeImage != null)
            {
                gaugeImage.fillAmount = pointerDownTimer / requiredHoldTime;
            }
        }
    }

    /// <summary>
    /// Discard the current button state to turn it back to default.
    /// </summary>
    private void Reset()
    {
        pointerDown = false;
        pointerDownTimer = 0;

        if (gaugeImage != null)
        {
            gaugeImage.fillAmount = pointerDownTimer / requiredHoldTime;
        }
    }
}
