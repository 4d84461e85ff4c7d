// Stands in for Unity's 2D physics, the smallest that lets the ball play: bodies move by their velocity,
// box and circle overlaps send enter messages once per contact, triggers, and a bounce for a moving body.
using System;
using System.Collections.Generic;
using System.Linq;

namespace UnityEngine
{
    public enum RigidbodyInterpolation2D
    {
        None,
        Interpolate
    }

    public class Rigidbody2D : Component
    {
        public Vector2 velocity { get; set; }
        public bool isKinematic { get; set; }
        public RigidbodyInterpolation2D interpolation { get; set; }
    }

    public abstract class Collider2D : Behaviour
    {
        public bool isTrigger { get; set; }
        internal Vector2 Center => transform.position;
        internal Vector2 Scale => new Vector2(Math.Abs(transform.lossyScale.x), Math.Abs(transform.lossyScale.y));
    }

    public class BoxCollider2D : Collider2D
    {
        public Vector2 size { get; set; } = new Vector2(1, 1);
        internal Vector2 Half => new Vector2(size.x * Scale.x / 2, size.y * Scale.y / 2);
    }

    public class CircleCollider2D : Collider2D
    {
        public float radius { get; set; } = 0.5f;
        internal float Radius => radius * Math.Max(Scale.x, Scale.y);
    }

    public class Collision2D
    {
        public Collider2D collider { get; internal set; }
        public GameObject gameObject => collider.gameObject;
        public Transform transform => collider.transform;
    }

    internal static class Physics2D
    {
        internal static readonly HashSet<(Collider2D, Collider2D)> _contacts = new HashSet<(Collider2D, Collider2D)>();

        internal static void Step(float dt)
        {
            // Bodies move only by their velocity here, so nothing falls; Unity also applies
            // gravity (gravityScale defaults to 1), and the interpolation setting is never read in
            // this stub.
            foreach (GameObject go in Engine._objects.ToArray())
                if (go.activeInHierarchy && go.GetComponent<Rigidbody2D>() is Rigidbody2D body)
                    go.transform.position += (Vector3)(body.velocity * dt);
            var colliders = Engine._objects.Where(go => go.activeInHierarchy).SelectMany(go => go._components.OfType<Collider2D>()).Where(c => c.enabled).ToList();
            var now = new HashSet<(Collider2D, Collider2D)>();
            var entered = new List<(Collider2D, Collider2D)>();
            for (int i = 0; i < colliders.Count; i++)
                for (int j = i + 1; j < colliders.Count; j++)
                {
                    Collider2D a = colliders[i], b = colliders[j];
                    // Only a Rigidbody2D on the collider's own object counts in this stub, whereas
                    // Unity also attaches a collider on a child object to a Rigidbody2D on its
                    // parent.
                    Rigidbody2D bodyA = a.GetComponent<Rigidbody2D>(), bodyB = b.GetComponent<Rigidbody2D>();
                    bool trigger = a.isTrigger || b.isTrigger;
                    bool dynamicA = bodyA != null && !bodyA.isKinematic, dynamicB = bodyB != null && !bodyB.isKinematic;
                    if (a.gameObject == b.gameObject || (trigger ? bodyA == null && bodyB == null : !dynamicA && !dynamicB))
                        continue;
                    if (!Overlap(a, b, out Vector2 normal, out float depth))
                        continue;
                    if (!trigger)
                    {
                        if (dynamicA)
                            Bounce(bodyA, normal, dynamicB ? depth / 2 : depth);
                        if (dynamicB)
                            Bounce(bodyB, -normal, dynamicA ? depth / 2 : depth);
                    }
                    now.Add((a, b));
                    if (!_contacts.Contains((a, b)))
                        entered.Add((a, b));
                }
            // Only enter messages come from this stub; Unity also sends OnCollisionStay2D,
            // OnCollisionExit2D, OnTriggerStay2D and OnTriggerExit2D.
            _contacts.Clear();
            _contacts.UnionWith(now);
            foreach ((Collider2D a, Collider2D b) in entered)
            {
                if (a.isTrigger || b.isTrigger)
                {
                    Engine.SendToObject(a.gameObject, "OnTriggerEnter2D", b);
                    Engine.SendToObject(b.gameObject, "OnTriggerEnter2D", a);
                }
                else
                {
                    Engine.SendToObject(a.gameObject, "OnCollisionEnter2D", new Collision2D { collider = b });
                    Engine.SendToObject(b.gameObject, "OnCollisionEnter2D", new Collision2D { collider = a });
                }
            }
        }

        /// <summary>
        /// The velocity is mirrored in full, as a bounciness of 1 would do, and mass and friction
        /// play no part; in Unity a default material has bounciness 0, so a body would not bounce
        /// back.
        /// </summary>
        static void Bounce(Rigidbody2D body, Vector2 normal, float depth)
        {
            body.transform.position += (Vector3)(normal * depth);
            float along = Vector2.Dot(body.velocity, normal);
            if (along < 0)
                body.velocity -= normal * (2 * along);
        }

        // normal points from b towards a; depth is how far a must move along it to leave b
        static bool Overlap(Collider2D a, Collider2D b, out Vector2 normal, out float depth)
        {
            normal = Vector2.zero;
            depth = 0;
            if (a is CircleCollider2D ca && b is CircleCollider2D cb)
            {
                Vector2 d = ca.Center - cb.Center;
                depth = ca.Radius + cb.Radius - d.magnitude;
                normal = d.magnitude > 1e-5f ? d.normalized : new Vector2(0, 1);
                return depth > 0;
            }
            if (a is BoxCollider2D && b is CircleCollider2D)
            {
                bool hit = Overlap(b, a, out normal, out depth);
                normal = -normal;
                return hit;
            }
            var box = (BoxCollider2D)b;
            Vector2 half = box.Half, offset = a.Center - box.Center;
            if (a is CircleCollider2D circle)
            {
                var closest = new Vector2(Mathf.Clamp(offset.x, -half.x, half.x), Mathf.Clamp(offset.y, -half.y, half.y));
                Vector2 d = offset - closest;
                if (d.magnitude > 1e-5f)
                {
                    depth = circle.Radius - d.magnitude;
                    normal = d.normalized;
                    return depth > 0;
                }
                return Separate(offset, half, new Vector2(circle.Radius, circle.Radius), out normal, out depth);
            }
            return Separate(offset, half, ((BoxCollider2D)a).Half, out normal, out depth);
        }

        static bool Separate(Vector2 offset, Vector2 halfB, Vector2 halfA, out Vector2 normal, out float depth)
        {
            float x = halfA.x + halfB.x - Math.Abs(offset.x), y = halfA.y + halfB.y - Math.Abs(offset.y);
            normal = x < y ? new Vector2(Math.Sign(offset.x) >= 0 ? 1 : -1, 0) : new Vector2(0, Math.Sign(offset.y) >= 0 ? 1 : -1);
            depth = Math.Min(x, y);
            return x > 0 && y > 0;
        }
    }
}
