// Stand-in for UnityEngine.LayerMask: a set of layers, kept as its bits.
namespace UnityEngine
{
    public struct LayerMask
    {
        public int value { get; set; }

        public static implicit operator LayerMask(int intVal) => new LayerMask { value = intVal };
    }
}
