// Stand-in for the physics engine's contacts: two objects touch when the console or a test says so; no shape is tested.
using System;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;

namespace StandIn
{
    public static class Contacts
    {
        static readonly List<(Collider a, Collider b)> s_Touching = new List<(Collider, Collider)>();

        /// <summary>A's and B's colliders start to touch: OnTriggerEnter if either is a trigger, else OnCollisionEnter, to both sides.
        /// False if nothing happens because a collider is disabled or its object inactive.</summary>
        public static bool Touch(GameObject a, GameObject b)
        {
            Collider ca = ColliderOf(a), cb = ColliderOf(b);
            if (!Live((ca, cb)))
                return false;
            if (Index(ca, cb) >= 0)
                throw new ArgumentException(a.name + " and " + b.name + " already touch");
            s_Touching.Add((ca, cb));
            Send((ca, cb), "Enter");
            return true;
        }

        /// <summary>They stop touching: OnTriggerExit or OnCollisionExit. False if they did not touch (any more).</summary>
        public static bool Untouch(GameObject a, GameObject b)
        {
            Prune();
            int i = Index(ColliderOf(a), ColliderOf(b));
            if (i < 0)
                return false;
            (Collider, Collider) pair = s_Touching[i];
            s_Touching.RemoveAt(i);
            Send(pair, "Exit");
            return true;
        }

        // After each FixedUpdate: OnTriggerStay or OnCollisionStay for each pair that still touches.
        internal static void Stay()
        {
            Prune();
            foreach ((Collider, Collider) pair in s_Touching.ToArray())
                Send(pair, "Stay");
        }

        static Collider ColliderOf(GameObject go)
        {
            Collider[] colliders = go.GetComponents<Collider>();
            return colliders.FirstOrDefault(c => c.enabled) ?? colliders.FirstOrDefault() ?? throw new ArgumentException("no Collider on " + go.name);
        }

        static int Index(Collider a, Collider b) => s_Touching.FindIndex(p => p.a == a && p.b == b || p.a == b && p.b == a);

        // A contact ends without a message when a collider is destroyed or disabled or its object deactivated.
        static bool Live((Collider a, Collider b) pair)
            => pair.a && pair.b && pair.a.enabled && pair.b.enabled && pair.a.gameObject.activeInHierarchy && pair.b.gameObject.activeInHierarchy;

        static void Prune() => s_Touching.RemoveAll(p => !Live(p));

        static void Send((Collider a, Collider b) pair, string phase)
        {
            bool trigger = pair.a.isTrigger || pair.b.isTrigger;
            Vector3 point = (pair.a.transform.position + pair.b.transform.position) * 0.5f;
            Vector3 normal = (pair.a.transform.position - pair.b.transform.position).normalized;
            Send(pair.a, trigger ? "OnTrigger" + phase : "OnCollision" + phase, trigger ? (object)pair.b : new Collision(pair.b, point, normal));
            Send(pair.b, trigger ? "OnTrigger" + phase : "OnCollision" + phase, trigger ? (object)pair.a : new Collision(pair.a, point, -normal));
        }

        // To the behaviours of the collider's object and of its Rigidbody's object, disabled ones too, as Unity does.
        static void Send(Collider self, string message, object other)
        {
            Rigidbody body = self.attachedRigidbody;
            foreach (GameObject go in new[] { self.gameObject, body ? body.gameObject : null }.Where(g => g != null).Distinct())
                foreach (MonoBehaviour mb in go.GetComponents<MonoBehaviour>())
                    if (go.activeInHierarchy && !mb.m_Destroyed)
                        Engine.Send(mb, message, other);
        }
    }
}
