using UnityEngine;
using UnityEngine.UI;
using Vulcan; // default namespace for any Vulcan script

/// <summary>
/// Serves as a template for a custom button skin.
/// </summary>
/// Create buttons from this asset menu to avoid creating a HUGE switch statement in your VulcanUIButton instance.
[CreateAssetMenu(menuName = "Vulcan UI Data")]
public class VulcanUIData : ScriptableObject
{
    public Sprite buttonSprite;
    public SpriteState buttonSpriteState;

    public Sprite buttonCircleSprite;
    public SpriteState buttonCircleSpriteState;

    public Color defaultColor;
    public Color defaultGaugeColor;
    public Sprite defaultIcon;

    public Color confirmColor;
    public Color confirmGaugeColor;
    public Sprite confirmIcon;

    public Color declineColor;
    public Color declineGaugeColor;
    public Sprite declineIcon;

    public Color warningColor;
    public Color warningGaugeColor;
    public Sprite warningIcon;
}
