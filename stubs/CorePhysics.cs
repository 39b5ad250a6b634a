// Stand-in for Unity (2D physics, kept plain): bodies move by velocity and gravity, box overlaps send trigger and
// collision messages, raycasts hit the nearest box. No collision response.
using System.Collections.Generic;
using System.Linq;
using UnityStandIn;

namespace UnityEngine
{
    public enum ForceMode2D { Force, Impulse }
    public enum RigidbodyType2D { Dynamic, Kinematic, Static }

    public class Rigidbody2D : Component
    {
        public Vector2 velocity;
        public float gravityScale = 1, mass = 1;
        public bool simulated = true;
        public RigidbodyType2D bodyType = RigidbodyType2D.Dynamic;
        internal Vector2 force;

        public void AddForce(Vector2 f) => AddForce(f, ForceMode2D.Force);
        public void AddForce(Vector2 f, ForceMode2D mode)
        {
            if (bodyType != RigidbodyType2D.Dynamic) return;
            if (mode == ForceMode2D.Impulse) velocity += f / mass;
            else force += f;
        }
        public void SetRotation(Quaternion rotation) => transform.rotation = rotation;
        public void SetRotation(float angle) => transform.rotation = Quaternion.Euler(0, 0, angle);

        internal void Step(float dt)
        {
            if (!simulated || bodyType == RigidbodyType2D.Static) return;
            if (bodyType == RigidbodyType2D.Dynamic)
                velocity += (Physics2D.gravity * gravityScale + force / mass) * dt;
            force = Vector2.zero;
            transform.position += (Vector3)(velocity * dt);
        }
    }

    public class Collider2D : Behaviour
    {
        public bool isTrigger;
        public Vector2 offset;
        public Rigidbody2D attachedRigidbody => GetComponentInParent<Rigidbody2D>();
        internal virtual Vector2 LocalSize => Vector2.zero;
        internal virtual Vector2 LocalCenter => offset;

        /// <summary>
        /// The result is always an axis-aligned box around the transformed center, so object
        /// rotation moves the center but never turns the box, and a polygon is reduced to the box
        /// of its points, unlike Unity, which tests the real rotated shape.
        /// </summary>
        internal (Vector2 min, Vector2 max) Box()
        {
            Vector3 s = transform.lossyScale;
            Vector2 c = transform.TransformPoint(LocalCenter);
            Vector2 half = new Vector2(Mathf.Abs(LocalSize.x * s.x), Mathf.Abs(LocalSize.y * s.y)) * 0.5f;
            return (c - half, c + half);
        }
    }

    public class BoxCollider2D : Collider2D
    {
        public Vector2 size = new Vector2(1, 1);
        internal override Vector2 LocalSize => size;
    }

    public class PolygonCollider2D : Collider2D
    {
        public Vector2[] points = { new Vector2(-0.5f, -0.5f), new Vector2(0.5f, -0.5f), new Vector2(0.5f, 0.5f), new Vector2(-0.5f, 0.5f) };
        Vector2 Min => new Vector2(points.Min(p => p.x), points.Min(p => p.y));
        Vector2 Max => new Vector2(points.Max(p => p.x), points.Max(p => p.y));
        internal override Vector2 LocalSize => Max - Min;
        internal override Vector2 LocalCenter => offset + (Min + Max) * 0.5f;
    }

    public class Collision2D
    {
        public Collider2D collider { get; internal set; }
        public GameObject gameObject => collider.gameObject;
    }

    public struct RaycastHit2D
    {
        public Collider2D collider { get; internal set; }
    }

    public static class Physics2D
    {
        public static Vector2 gravity = new Vector2(0, -9.81f);
        static HashSet<(Collider2D, Collider2D)> touching = new HashSet<(Collider2D, Collider2D)>();

        static List<Collider2D> Colliders() =>
            World.Live().Where(g => g.activeInHierarchy).SelectMany(g => g.GetComponents<Collider2D>())
                .Where(c => c.enabled && (c.attachedRigidbody == null || c.attachedRigidbody.simulated)).ToList();

        internal static void Reset() => touching.Clear();

        internal static void Step(float dt)
        {
            foreach (var go in World.Live().Where(g => g.activeInHierarchy).ToList())
                foreach (var rb in go.GetComponents<Rigidbody2D>()) rb.Step(dt);

            var colliders = Colliders();
            var now = new HashSet<(Collider2D, Collider2D)>();
            for (int i = 0; i < colliders.Count; i++)
                for (int j = i + 1; j < colliders.Count; j++)
                {
                    Collider2D a = colliders[i], b = colliders[j];
                    // Any pair with two different bodies is tested, so two Kinematic bodies still
                    // get collision messages, unlike Unity, which by default gives no contacts
                    // between Kinematic and Kinematic or Static bodies.
                    if (a.attachedRigidbody == null && b.attachedRigidbody == null || a.attachedRigidbody == b.attachedRigidbody) continue;
                    var (amin, amax) = a.Box();
                    var (bmin, bmax) = b.Box();
                    if (amin.x <= bmax.x && bmin.x <= amax.x && amin.y <= bmax.y && bmin.y <= amax.y) now.Add((a, b));
                }
            foreach (var pair in now)
            {
                bool trigger = pair.Item1.isTrigger || pair.Item2.isTrigger;
                bool isNew = !touching.Contains(pair);
                // A trigger pair only gets Enter and, later, Exit, unlike Unity, which also sends
                // OnTriggerStay2D on each physics step the overlap lasts.
                if (trigger) { if (isNew) Send(pair, "OnTriggerEnter2D", true); }
                else Send(pair, isNew ? "OnCollisionEnter2D" : "OnCollisionStay2D", false);
            }
            foreach (var pair in touching.Where(p => !now.Contains(p)).ToList())
            {
                bool alive = pair.Item1 != null && pair.Item2 != null;
                if (alive) Send(pair, pair.Item1.isTrigger || pair.Item2.isTrigger ? "OnTriggerExit2D" : "OnCollisionExit2D", pair.Item1.isTrigger || pair.Item2.isTrigger);
            }
            touching = now;
        }

        static void Send((Collider2D a, Collider2D b) pair, string message, bool trigger)
        {
            Deliver(pair.a, pair.b, message, trigger);
            Deliver(pair.b, pair.a, message, trigger);
        }

        static void Deliver(Collider2D self, Collider2D other, string message, bool trigger)
        {
            if (self == null || other == null || !self.gameObject.activeInHierarchy) return;
            object arg = trigger ? other : (object)new Collision2D { collider = other };
            foreach (var mb in self.GetComponents<MonoBehaviour>().ToList())
                if (mb.enabled && !mb.destroyed) Messages.Call(mb, message, arg);
        }

        public static RaycastHit2D Raycast(Vector2 origin, Vector2 direction, float distance, int layerMask)
        {
            Vector2 d = direction.normalized;
            var best = new RaycastHit2D();
            float bestT = float.MaxValue;
            foreach (var c in Colliders())
            {
                if ((layerMask & 1 << c.gameObject.layer) == 0) continue;
                var (min, max) = c.Box();
                float t0 = 0, t1 = distance;
                if (!Slab(origin.x, d.x, min.x, max.x, ref t0, ref t1) || !Slab(origin.y, d.y, min.y, max.y, ref t0, ref t1)) continue;
                if (t0 < bestT)
                {
                    bestT = t0;
                    best = new RaycastHit2D { collider = c };
                }
            }
            return best;
        }

        static bool Slab(float o, float d, float min, float max, ref float t0, ref float t1)
        {
            if (Mathf.Abs(d) < 1e-8f) return o >= min && o <= max;
            float a = (min - o) / d, b = (max - o) / d;
            if (a > b) (a, b) = (b, a);
            t0 = a > t0 ? a : t0;
            t1 = b < t1 ? b : t1;
            return t0 <= t1;
        }
    }
}
