// Stand-in for UnityEngine.Bounds: a renderer's box, copied as a value; nothing is tested against it.
namespace UnityEngine
{
    public struct Bounds
    {
    }
}
