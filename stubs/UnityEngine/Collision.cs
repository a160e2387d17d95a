// Stand-in for UnityEngine.Collision and ContactPoint: what a receiver of OnCollision* learns about the other collider.
namespace UnityEngine
{
    public class Collision
    {
        readonly ContactPoint[] m_Contacts;

        internal Collision(Collider collider, Vector3 point, Vector3 normal)
        {
            this.collider = collider;
            m_Contacts = new[] { new ContactPoint { point = point, normal = normal } };
        }

        public Collider collider { get; }
        public Rigidbody rigidbody => collider.attachedRigidbody;

        public ContactPoint GetContact(int index) => m_Contacts[index];
    }

    public struct ContactPoint
    {
        public Vector3 point { get; internal set; }
        public Vector3 normal { get; internal set; }
    }
}
