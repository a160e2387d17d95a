/*
 * HandAnimator passes FingerType names to the animator as parameter names.
 */
namespace Quarevo.SDK
{
    public enum FingerType
    {
        None,
        Thumb,
        Index,
        Middle,
        Ring,
        Pinky,
    }

    public enum Laterality
    {
        Left,
        Right,
    }
}
