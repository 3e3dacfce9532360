// Stand-in for the Unity engine (UnityEngine): colliders, rigidbodies and physics queries answered from
// collider shapes and bounds. No simulation. Not the engine's code.
using System;
using System.Collections.Generic;

namespace UnityEngine
{
    public enum RigidbodyType2D
    {
        Dynamic = 0,
        Kinematic = 1,
        Static = 2
    }

    public enum ForceMode2D
    {
        Force = 0,
        Impulse = 1
    }

    public class Collider : Component
    {
        public bool enabled { get; set; } = true;
        public bool isTrigger { get; set; }
        /// <summary>
        /// A collider type with no bounds override here has zero-size bounds at its transform's
        /// position, so the queries below treat it as a point. Unity gives the world-space box
        /// around the collider's actual shape.
        /// </summary>
        public virtual Bounds bounds => new Bounds(transform.position, Vector3.zero);
    }

    public class BoxCollider : Collider
    {
        public Vector3 center { get; set; }
        public Vector3 size { get; set; } = Vector3.one;

        public override Bounds bounds
        {
            get
            {
                Vector3 mn = center - size * 0.5f, mx = center + size * 0.5f;
                var b = new Bounds(transform.TransformPoint(mn), Vector3.zero);
                for (int i = 1; i < 8; i++)
                {
                    b.Encapsulate(transform.TransformPoint(new Vector3((i & 1) != 0 ? mx.x : mn.x, (i & 2) != 0 ? mx.y : mn.y, (i & 4) != 0 ? mx.z : mn.z)));
                }
                return b;
            }
        }
    }

    public struct RaycastHit
    {
        public Collider collider { get; set; }
        public Vector3 point { get; set; }
        public float distance { get; set; }
        public Transform transform => collider != null ? collider.transform : null;
    }

    public static class Physics
    {
        public const int DefaultRaycastLayers = -5;

        private static List<RaycastHit> Hits(Ray ray, float maxDistance, int layerMask)
        {
            var hits = new List<RaycastHit>();
            foreach (var c in Object.FindObjectsOfType<Collider>())
            {
                if (!c.enabled || (layerMask & (1 << c.gameObject.layer)) == 0)
                {
                    continue;
                }
                // In this stub, hits are tested against this axis-aligned bounds box. A rotated
                // BoxCollider can therefore be hit in corners of its bounds that lie outside the
                // box, and the distance is measured to the bounds. Unity tests the collider's real
                // shape.
                Bounds b = c.bounds;
                // As in the engine, a collider holding the ray's origin is not hit.
                if (!b.Contains(ray.origin) && b.IntersectRay(ray, out float d) && d <= maxDistance)
                {
                    hits.Add(new RaycastHit { collider = c, point = ray.GetPoint(d), distance = d });
                }
            }
            hits.Sort((a, b) => a.distance.CompareTo(b.distance));
            return hits;
        }

        public static bool Raycast(Ray ray, out RaycastHit hitInfo, float maxDistance = Mathf.Infinity, int layerMask = DefaultRaycastLayers)
        {
            var hits = Hits(ray, maxDistance, layerMask);
            hitInfo = hits.Count > 0 ? hits[0] : default;
            return hits.Count > 0;
        }

        public static int RaycastNonAlloc(Ray ray, RaycastHit[] results, float maxDistance = Mathf.Infinity, int layerMask = DefaultRaycastLayers)
        {
            var hits = Hits(ray, maxDistance, layerMask);
            int n = Math.Min(hits.Count, results.Length);
            // The results come out nearest first, because Hits sorts them. Unity leaves the order
            // of RaycastNonAlloc results undefined.
            hits.CopyTo(0, results, 0, n);
            return n;
        }
    }

    public struct ContactFilter2D
    {
        public bool useTriggers;
        public bool useLayerMask;
        public LayerMask layerMask;

        public void SetLayerMask(LayerMask mask)
        {
            layerMask = mask;
            useLayerMask = true;
        }

        // Without useTriggers, contacts involving a trigger (either collider) are left out.
        internal bool Accepts(Collider2D self, Collider2D c)
        {
            return (useTriggers || !(self.isTrigger || c.isTrigger)) && (!useLayerMask || (layerMask & (1 << c.gameObject.layer)) != 0);
        }
    }

    public class Collider2D : Behaviour
    {
        public bool isTrigger { get; set; }
        public Vector2 offset { get; set; }

        public virtual Bounds bounds => new Bounds(transform.TransformPoint(offset), Vector3.zero);

        public virtual bool OverlapPoint(Vector2 point)
        {
            Bounds b = bounds;
            return point.x >= b.min.x && point.x <= b.max.x && point.y >= b.min.y && point.y <= b.max.y;
        }

        internal virtual bool Overlaps(Collider2D other)
        {
            Bounds a = bounds, b = other.bounds;
            // Here, overlap is only a test of axis-aligned bounds. Rotated boxes, or a circle
            // against a box, can count as touching when their shapes do not. Unity tests the
            // shapes themselves.
            return a.min.x <= b.max.x && a.max.x >= b.min.x && a.min.y <= b.max.y && a.max.y >= b.min.y;
        }

        // Other enabled colliders on active objects that overlap this one and pass the filter.
        public int OverlapCollider(ContactFilter2D contactFilter, Collider2D[] results)
        {
            int n = 0;
            if (!isActiveAndEnabled)
            {
                return 0;
            }
            foreach (var c in FindObjectsOfType<Collider2D>())
            {
                if (n < results.Length && c != this && c.enabled && contactFilter.Accepts(this, c) && Overlaps(c))
                {
                    results[n++] = c;
                }
            }
            return n;
        }
    }

    public class BoxCollider2D : Collider2D
    {
        public Vector2 size { get; set; } = Vector2.one;

        public override Bounds bounds
        {
            get
            {
                var b = new Bounds(transform.TransformPoint(offset - size * 0.5f), Vector3.zero);
                b.Encapsulate(transform.TransformPoint(offset + size * 0.5f));
                b.Encapsulate(transform.TransformPoint(offset + new Vector2(size.x, -size.y) * 0.5f));
                b.Encapsulate(transform.TransformPoint(offset + new Vector2(-size.x, size.y) * 0.5f));
                return b;
            }
        }

        public override bool OverlapPoint(Vector2 point)
        {
            Vector2 l = (Vector2)transform.InverseTransformPoint(new Vector3(point.x, point.y, transform.position.z)) - offset;
            return Math.Abs(l.x) <= Math.Abs(size.x) * 0.5f && Math.Abs(l.y) <= Math.Abs(size.y) * 0.5f;
        }
    }

    public class CircleCollider2D : Collider2D
    {
        public float radius { get; set; } = 0.5f;

        private float WorldRadius
        {
            get
            {
                Vector3 s = transform.lossyScale;
                return radius * Math.Max(Math.Abs(s.x), Math.Abs(s.y));
            }
        }

        public override Bounds bounds
        {
            get
            {
                float r = WorldRadius;
                return new Bounds(transform.TransformPoint(offset), new Vector3(2f * r, 2f * r, 0f));
            }
        }

        public override bool OverlapPoint(Vector2 point)
        {
            return ((Vector2)bounds.center - point).magnitude <= WorldRadius;
        }

        internal override bool Overlaps(Collider2D other)
        {
            if (other is CircleCollider2D c)
            {
                return ((Vector2)bounds.center - (Vector2)c.bounds.center).magnitude <= WorldRadius + c.WorldRadius;
            }
            return base.Overlaps(other);
        }
    }

    public static class Physics2D
    {
        public const int DefaultRaycastLayers = -5;

        // Enabled colliders (triggers too) on active objects holding the point, lowest z first.
        private static List<Collider2D> At(Vector2 point, int layerMask)
        {
            var l = new List<Collider2D>();
            foreach (var c in Object.FindObjectsOfType<Collider2D>())
            {
                if (c.enabled && (layerMask & (1 << c.gameObject.layer)) != 0 && c.OverlapPoint(point))
                {
                    l.Add(c);
                }
            }
            l.Sort((a, b) => a.transform.position.z.CompareTo(b.transform.position.z));
            return l;
        }

        public static Collider2D OverlapPoint(Vector2 point, int layerMask = DefaultRaycastLayers)
        {
            var l = At(point, layerMask);
            return l.Count > 0 ? l[0] : null;
        }

        public static int OverlapPointNonAlloc(Vector2 point, Collider2D[] results, int layerMask = DefaultRaycastLayers)
        {
            var l = At(point, layerMask);
            int n = Math.Min(l.Count, results.Length);
            l.CopyTo(0, results, 0, n);
            return n;
        }
    }

    // Keeps what it is given; MovePosition and the rotation move the transform at once.
    public class Rigidbody2D : Component
    {
        public RigidbodyType2D bodyType { get; set; }
        public Vector2 velocity { get; set; }
        public float mass { get; set; } = 1f;

        public bool isKinematic
        {
            get { return bodyType == RigidbodyType2D.Kinematic; }
            set { bodyType = value ? RigidbodyType2D.Kinematic : RigidbodyType2D.Dynamic; }
        }

        public Vector2 position
        {
            get { return transform.position; }
            set { transform.position = new Vector3(value.x, value.y, transform.position.z); }
        }

        public float rotation
        {
            get { return transform.eulerAngles.z; }
            set { transform.rotation = Quaternion.Euler(0f, 0f, value); }
        }

        public void MovePosition(Vector2 position)
        {
            this.position = position;
        }

        public void AddForce(Vector2 force, ForceMode2D mode = ForceMode2D.Force)
        {
            if (bodyType == RigidbodyType2D.Dynamic)
            {
                // Velocity changes at once here, and nothing later moves the body by it. In Unity
                // the force is applied in the next physics step, so velocity read right after
                // AddForce does not yet show it.
                velocity += force / mass * (mode == ForceMode2D.Impulse ? 1f : Time.fixedDeltaTime);
            }
        }
    }

    public class SpringJoint2D : Behaviour
    {
        public Rigidbody2D connectedBody { get; set; }
    }

    // Built by the host (or a test) and sent with SendMessage("OnCollisionEnter2D", collision).
    public class Collision2D
    {
        public Collider2D collider { get; set; }
        public Vector2 relativeVelocity { get; set; }
        public GameObject gameObject => collider != null ? collider.gameObject : null;
        public Transform transform => collider != null ? collider.transform : null;
    }
}
