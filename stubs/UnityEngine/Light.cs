// Stand-in for UnityEngine.Light: a light that is on or off; nothing is lit.
namespace UnityEngine
{
    public sealed class Light : Behaviour
    {
    }
}
