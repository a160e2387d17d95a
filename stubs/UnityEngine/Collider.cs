// Stand-in for UnityEngine.Collider and BoxCollider: shapes that keep their state; there is no physics simulation.
namespace UnityEngine
{
    public class Collider : Component
    {
        public bool enabled { get; set; } = true;
    }

    public class BoxCollider : Collider
    {
    }
}
