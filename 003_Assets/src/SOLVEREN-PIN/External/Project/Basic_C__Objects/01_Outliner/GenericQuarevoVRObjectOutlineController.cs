namespace Quarevo.SDK
{
    /// <summary>
    /// Colours a Quarevo VR object's outline by what a hand can do with it: grab it, use it, or nothing.
    /// </summary>
    public class GenericQuarevoVRObjectOutlineController : OutlinerDefaultController
    {
        public GenericTellaNexObject genericObject;

        public override void UpdateOutline()
        {
            if (outliner == null)
            {
                return;
            }
            if (genericObject.grabbable)
            {
                outliner.OutlineColor = Constants.C_XR_CAN_GRAB_COLOR;
            }
            else if (genericObject.usable)
            {
                outliner.OutlineColor = Constants.C_XR_CAN_INTERACT_COLOR;
            }
            else
            {
                outliner.OutlineColor = Constants.C_XR_CAN_NOT_GRAB_COLOR;
            }
        }
    }
}
