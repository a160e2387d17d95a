/*
 * Declares Falcon, an empty class with no members.
 */
namespace Torbebex.Falcon.RUNTIME
{
    public class Falcon
    {
    }
}
