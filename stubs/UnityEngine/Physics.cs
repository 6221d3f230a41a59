// Plain stand-in for Unity's physics (UnityEngine): axis-aligned collider bounds taken from the
// transform, trigger and collision messages on overlap, ray casts, rigidbodies and the character
// controller.
using System;
using System.Collections.Generic;
using System.Linq;

namespace UnityEngine
{
    public struct Bounds
    {
        public Vector3 center, extents;
        public Bounds(Vector3 center, Vector3 size) { this.center = center; extents = size * 0.5f; }
        public Vector3 size => extents * 2;
        public Vector3 min => center - extents;
        public Vector3 max => center + extents;
        public void Encapsulate(Bounds b)
        {
            Vector3 lo = Vector3.Min(min, b.min), hi = Vector3.Max(max, b.max);
            center = (lo + hi) * 0.5f; extents = (hi - lo) * 0.5f;
        }
        public bool Intersects(Bounds b) =>
            min.x <= b.max.x && max.x >= b.min.x && min.y <= b.max.y && max.y >= b.min.y && min.z <= b.max.z && max.z >= b.min.z;
        public bool Contains(Vector3 p) =>
            p.x >= min.x && p.x <= max.x && p.y >= min.y && p.y <= max.y && p.z >= min.z && p.z <= max.z;
        /// <summary>Distance along the ray to the box (slab test), or false.</summary>
        public bool IntersectRay(Vector3 origin, Vector3 dir, out float distance)
        {
            float tmin = 0, tmax = float.MaxValue;
            distance = 0;
            for (int i = 0; i < 3; i++)
            {
                if (Math.Abs(dir[i]) < 1e-8f) { if (origin[i] < min[i] || origin[i] > max[i]) return false; continue; }
                float t1 = (min[i] - origin[i]) / dir[i], t2 = (max[i] - origin[i]) / dir[i];
                tmin = Math.Max(tmin, Math.Min(t1, t2)); tmax = Math.Min(tmax, Math.Max(t1, t2));
                if (tmin > tmax) return false;
            }
            distance = tmin;
            return true;
        }
    }

    public struct LayerMask
    {
        public int value;
        public static implicit operator int(LayerMask m) => m.value;
        public static implicit operator LayerMask(int v) => new LayerMask { value = v };
    }

    public class Collider : Component
    {
        public bool enabled = true;
        public bool isTrigger;
        public Vector3 center = Vector3.zero;
        /// <summary>Local size before the transform's scale.</summary>
        internal virtual Vector3 LocalSize => Vector3.one;
        /// <summary>
        /// An axis-aligned box from the center and the scaled local size that ignores rotation,
        /// whereas Unity's bounds enclose the rotated collider's true shape.
        /// </summary>
        public Bounds bounds
        {
            get
            {
                Vector3 s = transform.lossyScale;
                return new Bounds(transform.TransformPoint(center), Vector3.Scale(LocalSize, new Vector3(Math.Abs(s.x), Math.Abs(s.y), Math.Abs(s.z))));
            }
        }
        internal bool Live => !destroyed && enabled && gameObject.activeInHierarchy;
    }

    public class BoxCollider : Collider { public Vector3 size = Vector3.one; internal override Vector3 LocalSize => size; }
    public class SphereCollider : Collider { public float radius = 0.5f; internal override Vector3 LocalSize => Vector3.one * radius * 2; }
    public class CapsuleCollider : Collider
    {
        public float radius = 0.5f, height = 2;
        internal override Vector3 LocalSize => new Vector3(radius * 2, Math.Max(height, radius * 2), radius * 2);
    }
    /// <summary>
    /// No mesh is read: bounds come from the unit local size, unlike Unity, which uses the assigned
    /// mesh.
    /// </summary>
    public class MeshCollider : Collider { }

    public enum CollisionFlags { None = 0, Sides = 1, Above = 2, Below = 4 }

    public class CharacterController : Collider
    {
        public float radius = 0.5f, height = 2;
        public CollisionFlags collisionFlags { get; private set; }
        internal override Vector3 LocalSize => new Vector3(radius * 2, Math.Max(height, radius * 2), radius * 2);

        /// <summary>Moves by motion one axis at a time, stopping at solid colliders.</summary>
        public CollisionFlags Move(Vector3 motion)
        {
            // Boxes are pushed apart with no step offset, slope limit or sliding, unlike Unity's
            // capsule sweep.
            collisionFlags = CollisionFlags.None;
            for (int axis = 0; axis < 3; axis++)
            {
                if (motion[axis] == 0) continue;
                Vector3 p = transform.position; p[axis] += motion[axis];
                transform.position = p;
                foreach (var other in Physics.Solids(this))
                {
                    Bounds me = bounds, it = other.bounds;
                    if (!Physics.Penetrates(me, it)) continue;
                    p = transform.position;
                    p[axis] += motion[axis] > 0 ? it.min[axis] - me.max[axis] : it.max[axis] - me.min[axis];
                    transform.position = p;
                    collisionFlags |= axis == 1 ? (motion.y < 0 ? CollisionFlags.Below : CollisionFlags.Above) : CollisionFlags.Sides;
                }
            }
            return collisionFlags;
        }
    }

    public class Rigidbody : Component
    {
        public Vector3 velocity;
        public bool isKinematic;
        /// <summary>
        /// Moves the transform at once, whereas Unity applies MovePosition during the next physics
        /// step.
        /// </summary>
        public void MovePosition(Vector3 p) => transform.position = p;
    }

    public class Collision
    {
        public Collider collider { get; internal set; }
        public GameObject gameObject => collider.gameObject;
        public Transform transform => collider.transform;
    }

    public struct RaycastHit
    {
        public Collider collider { get; internal set; }
        public float distance { get; internal set; }
        public Transform transform => collider?.transform;
    }

    public static class Physics
    {
        /// <summary>
        /// Every layer is included here, whereas Unity's default mask leaves out the Ignore Raycast
        /// layer.
        /// </summary>
        public const int DefaultRaycastLayers = ~0;
        /// <summary>Pairs that touched in the last step.</summary>
        internal static readonly HashSet<(Collider, Collider)> contacts = new HashSet<(Collider, Collider)>();
        const float Skin = 0.01f;

        static IEnumerable<Collider> All() => Engine.Components().OfType<Collider>().Where(c => c.Live);
        internal static IEnumerable<Collider> Solids(Collider self) =>
            All().Where(c => !c.isTrigger && c.gameObject != self.gameObject && !(c is CharacterController));

        /// <summary>Overlap deeper than a hair on every axis, not just touching faces.</summary>
        internal static bool Penetrates(Bounds a, Bounds b)
        {
            for (int i = 0; i < 3; i++)
                if (Math.Min(a.max[i] - b.min[i], b.max[i] - a.min[i]) <= 1e-4f) return false;
            return true;
        }

        static bool Touch(Collider a, Collider b)
        {
            Bounds x = a.bounds; x.extents += Vector3.one * Skin;
            return x.Intersects(b.bounds);
        }

        /// <summary>Moves rigidbodies, then sends OnTriggerEnter/Exit or OnCollisionEnter/Exit to
        /// both sides of each pair that began or stopped touching.</summary>
        internal static void Simulate(float dt)
        {
            // No gravity and no collision response are applied, whereas Unity pulls non-kinematic
            // bodies down with gravity by default and stops them at solid colliders.
            foreach (var rb in Engine.Components().OfType<Rigidbody>().Where(r => r.gameObject.activeInHierarchy && !r.isKinematic).ToList())
            {
                rb.transform.position += rb.velocity * dt;
            }
            var colliders = All().ToList();
            var now = new HashSet<(Collider, Collider)>();
            for (int i = 0; i < colliders.Count; i++)
                for (int j = i + 1; j < colliders.Count; j++)
                {
                    Collider a = colliders[i], b = colliders[j];
                    // Pairs are reported even when neither side has a Rigidbody, which Unity
                    // requires for trigger and collision messages, and no Stay message is ever
                    // sent.
                    if (a.gameObject == b.gameObject || a.isTrigger && b.isTrigger || !Touch(a, b)) continue;
                    now.Add((a, b));
                    if (!contacts.Contains((a, b))) Message(a, b, "Enter");
                }
            foreach (var pair in contacts.Where(p => !now.Contains(p)).ToList())
                if (!pair.Item1.destroyed && !pair.Item2.destroyed) Message(pair.Item1, pair.Item2, "Exit");
            contacts.Clear();
            contacts.UnionWith(now);
        }

        static void Message(Collider a, Collider b, string phase)
        {
            if (a.isTrigger || b.isTrigger)
            {
                Engine.Send(a.gameObject, "OnTrigger" + phase, new object[] { b });
                Engine.Send(b.gameObject, "OnTrigger" + phase, new object[] { a });
            }
            else
            {
                Engine.Send(a.gameObject, "OnCollision" + phase, new object[] { new Collision { collider = b } });
                Engine.Send(b.gameObject, "OnCollision" + phase, new object[] { new Collision { collider = a } });
            }
        }

        /// <summary>Colliders the ray starts inside are not hit, as in Unity.</summary>
        public static RaycastHit[] RaycastAll(Vector3 origin, Vector3 direction, float maxDistance = float.MaxValue, int layerMask = DefaultRaycastLayers)
        {
            var hits = new List<RaycastHit>();
            Vector3 dir = direction.normalized;
            foreach (var c in All())
                if ((layerMask & (1 << c.gameObject.layer)) != 0 && !c.bounds.Contains(origin) && c.bounds.IntersectRay(origin, dir, out float d) && d <= maxDistance)
                    hits.Add(new RaycastHit { collider = c, distance = d });
            return hits.OrderBy(h => h.distance).ToArray();
        }
        public static bool Raycast(Vector3 origin, Vector3 direction, out RaycastHit hit, float maxDistance = float.MaxValue, int layerMask = DefaultRaycastLayers)
        {
            var hits = RaycastAll(origin, direction, maxDistance, layerMask);
            hit = hits.FirstOrDefault();
            return hits.Length > 0;
        }
    }
}
