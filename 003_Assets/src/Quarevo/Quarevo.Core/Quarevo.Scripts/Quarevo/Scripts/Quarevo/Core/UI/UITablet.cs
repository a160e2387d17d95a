using Quarevo.SDK;
using UnityEngine;
using UnityEngine.UI;

namespace Quarevo.SDK
{
    /// <summary>
    /// Used to determine the display mode of the UITablet.
    /// </summary>
    public enum UITabletDisplayMode
    {
        Default, // no tablet
        HelpButton // used when the tablet is used with a help button, usually used for exercise tutorials
    }

}
