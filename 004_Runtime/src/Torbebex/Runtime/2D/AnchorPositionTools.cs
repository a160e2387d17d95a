/*
 * Sixteen anchor presets, each pairing a vertical choice (Top, Middle, Bottom, Stretch) with a
 * horizontal one (Left, Center, Right, Stretch).
 */
using UnityEngine;

namespace Torbebex.Falcon.RUNTIME
{
    public enum eAnchorPresets
    {
        TopLeft,
        TopCenter,
        TopRight,
        TopStretch,

        MiddleLeft,
        MiddleCenter,
        MiddleRight,
        MiddleStretch,

        BottomLeft,
        BottomCenter,
        BottomRight,
        BottomStretch,

        StretchLeft,
        StretchCenter,
        StretchRight,
        StretchStretch
    }
}
