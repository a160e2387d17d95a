/*
 * Holds the enumeration describing a user's handedness.
 */
namespace Vulcan.Objects.User
{
    public enum UserLateralityEnum
    {
        RIGHT_HANDED,
        LEFT_HANDED
    }
}
