// Stand-in for the Unity engine (UnityEngine): plain physics. Rigidbodies move by their velocity,
// colliders are upright segments with a radius (a sphere's segment has no length), and a new
// overlap sends OnTriggerEnter or OnCollisionEnter. Not the engine's physics.
using System;
using System.Collections.Generic;

namespace UnityEngine
{
    /// <summary>
    /// Collider
    /// </summary>
    public class Collider : Component
    {
        public Vector3 center;
        public bool isTrigger;

        internal virtual float Radius => 0f;
        internal virtual float HalfLength => 0f;

        // Shortest distance between the two upright segments, less both radii.
        internal float Gap(Vector3 otherCenter, float otherHalfLength, float otherRadius)
        {
            Vector3 mine = transform.TransformPoint(center);
            float dx = mine.x - otherCenter.x, dz = mine.z - otherCenter.z;
            float dy = Math.Max(0f, Math.Abs(mine.y - otherCenter.y) - HalfLength - otherHalfLength);
            return MathF.Sqrt(dx * dx + dy * dy + dz * dz) - Radius - otherRadius;
        }

        internal bool Overlaps(Collider other) =>
            Gap(other.transform.TransformPoint(other.center), other.HalfLength, other.Radius) < 0f;
    }

    public class SphereCollider : Collider
    {
        public float radius = 0.5f;
        internal override float Radius => radius;
    }

    // Always upright: tested as a vertical segment.
    public class CapsuleCollider : Collider
    {
        public float radius = 0.5f;
        public float height = 2f;
        internal override float Radius => radius;
        internal override float HalfLength => Math.Max(0f, height / 2f - radius);
    }

    public class Rigidbody : Component
    {
        public float mass = 1f;
        public Vector3 velocity;
        public Vector3 angularVelocity;

        /// <summary>
        /// The velocity changes at once by force × 0.02 / mass, whereas Unity's default force mode
        /// adds force × fixedDeltaTime / mass during the next physics step.
        /// </summary>
        public void AddForce(Vector3 force) => velocity += force * (0.02f / mass);
    }

    public class Collision
    {
        public readonly Collider collider;
        internal Collision(Collider collider) { this.collider = collider; }
    }

    public static class LayerMask
    {
        public static int NameToLayer(string layerName) => Array.IndexOf(Engine.LayerNames, layerName);
    }

    public static class Physics
    {
        static HashSet<(int, int)> touching = new HashSet<(int, int)>();

        public static Collider[] OverlapSphere(Vector3 position, float radius, int layerMask)
        {
            var found = new List<Collider>();
            foreach (Collider c in LiveColliders())
            {
                if ((layerMask & (1 << c.gameObject.layer)) != 0 && c.Gap(position, 0f, radius) < 0f)
                {
                    found.Add(c);
                }
            }
            return found.ToArray();
        }

        static List<Collider> LiveColliders()
        {
            var live = new List<Collider>();
            foreach (Component c in Engine.Components)
            {
                if (c is Collider collider && !c.destroyed && c.gameObject.activeInHierarchy)
                {
                    live.Add(collider);
                }
            }
            return live;
        }

        internal static void Reset() => touching.Clear();

        internal static void Simulate(float deltaTime)
        {
            foreach (Component c in Engine.Components.ToArray())
            {
                if (c is Rigidbody body && !c.destroyed && c.gameObject.activeInHierarchy)
                {
                    // Only velocity moves a body here, with no gravity and no angularVelocity
                    // applied, while Unity rigidbodies fall under gravity by default and turn by
                    // their angular velocity.
                    body.transform.position += body.velocity * deltaTime;
                }
            }

            List<Collider> colliders = LiveColliders();
            bool[] moving = colliders.ConvertAll(c => c.GetComponent<Rigidbody>() != null).ToArray();
            var now = new HashSet<(int, int)>();
            var started = new List<(Collider, Collider)>();
            for (int i = 0; i < colliders.Count; i++)
            {
                for (int j = i + 1; j < colliders.Count; j++)
                {
                    Collider a = colliders[i], b = colliders[j];
                    if ((moving[i] || moving[j]) && a.gameObject != b.gameObject && a.Overlaps(b))
                    {
                        var pair = (a.GetInstanceID(), b.GetInstanceID());
                        now.Add(pair);
                        if (!touching.Contains(pair))
                        {
                            started.Add((a, b));
                        }
                    }
                }
            }
            touching = now;

            // Only entering is reported, and solid colliders pass through each other, whereas
            // Unity also sends Stay and Exit messages and pushes non-trigger bodies apart.
            foreach (var (a, b) in started)
            {
                if (a.destroyed || b.destroyed)
                {
                    continue;
                }
                if (a.isTrigger || b.isTrigger)
                {
                    Engine.SendMessage(a.gameObject, "OnTriggerEnter", b);
                    Engine.SendMessage(b.gameObject, "OnTriggerEnter", a);
                }
                else
                {
                    Engine.SendMessage(a.gameObject, "OnCollisionEnter", new Collision(b));
                    Engine.SendMessage(b.gameObject, "OnCollisionEnter", new Collision(a));
                }
            }
        }
    }
}
