// Stand-in for UnityEngine.UI.Selectable: the base of the UI controls, interactable or not; its transitions draw nothing.
using System;
using UnityEngine.EventSystems;

namespace UnityEngine.UI
{
    public class Selectable : UIBehaviour
    {
        public enum Transition
        {
            None,
            ColorTint,
            SpriteSwap,
            Animation
        }

        public Transition transition { get; set; } = Transition.ColorTint;

        public SpriteState spriteState { get; set; }

        public Graphic targetGraphic { get; set; }

        public bool interactable { get; set; } = true;

        public ColorBlock colors { get; set; } = new ColorBlock { normalColor = Color.white };
    }

    // The tint of each state; nothing is drawn.
    [Serializable]
    public struct ColorBlock
    {
        public Color normalColor { get; set; }
    }

    // The sprites of the highlighted, pressed and disabled states: nothing is drawn, so none is read.
    [Serializable]
    public struct SpriteState
    {
    }
}
