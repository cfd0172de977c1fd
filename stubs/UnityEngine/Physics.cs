// Stand-in for the game engine's physics, kept plain: box, sphere and capsule colliders with world bounds,
// raycasts against them, rigidbodies that fall under gravity and stop on a collider below them, and
// OnTriggerEnter/OnCollisionEnter sent once when two colliders begin to overlap.
using System.Collections.Generic;
using System.Linq;

namespace UnityEngine
{
    public struct Bounds
    {
        public Vector3 center;
        public Vector3 extents;
        public Bounds(Vector3 center, Vector3 size) { this.center = center; extents = size * 0.5f; }
        public Vector3 size { get { return extents * 2f; } set { extents = value * 0.5f; } }
        public Vector3 min { get { return center - extents; } }
        public Vector3 max { get { return center + extents; } }
        public bool Intersects(Bounds b)
        {
            return min.x <= b.max.x && max.x >= b.min.x && min.y <= b.max.y && max.y >= b.min.y && min.z <= b.max.z && max.z >= b.min.z;
        }
        public Vector3 ClosestPoint(Vector3 p)
        {
            return new Vector3(Mathf.Clamp(p.x, min.x, max.x), Mathf.Clamp(p.y, min.y, max.y), Mathf.Clamp(p.z, min.z, max.z));
        }
    }

    public struct Ray
    {
        public Vector3 origin;
        Vector3 mDirection;
        public Ray(Vector3 origin, Vector3 direction) { this.origin = origin; mDirection = direction.normalized; }
        public Vector3 direction { get { return mDirection; } set { mDirection = value.normalized; } }
        public Vector3 GetPoint(float distance) { return origin + mDirection * distance; }
    }

    public struct RaycastHit
    {
        public Vector3 point;
        public float distance;
        public Collider collider;
        public Transform transform { get { return collider.transform; } }
        public Rigidbody rigidbody { get { return collider.attachedRigidbody; } }
    }

    public sealed class Collision
    {
        public Collider collider;
        public GameObject gameObject { get { return collider.gameObject; } }
        public Transform transform { get { return collider.transform; } }
        public Rigidbody rigidbody { get { return collider.attachedRigidbody; } }
    }

    public abstract class Collider : Component
    {
        public bool enabled = true;
        public bool isTrigger;

        public Rigidbody attachedRigidbody
        {
            get
            {
                for (Transform t = transform; t != null; t = t.parent)
                {
                    Rigidbody lBody = t.GetComponent<Rigidbody>();
                    if (lBody != null) return lBody;
                }
                return null;
            }
        }

        /// <summary>The local box the collider fills, before the transform.</summary>
        internal abstract Bounds LocalBox { get; }

        public Bounds bounds
        {
            get
            {
                Bounds lLocal = LocalBox;
                Vector3 lMin = Vector3.one * float.MaxValue, lMax = Vector3.one * float.MinValue;
                for (int i = 0; i < 8; i++)
                {
                    Vector3 lCorner = lLocal.center + Vector3.Scale(lLocal.extents, new Vector3((i & 1) == 0 ? -1 : 1, (i & 2) == 0 ? -1 : 1, (i & 4) == 0 ? -1 : 1));
                    Vector3 lWorld = transform.TransformPoint(lCorner);
                    lMin = new Vector3(Mathf.Min(lMin.x, lWorld.x), Mathf.Min(lMin.y, lWorld.y), Mathf.Min(lMin.z, lWorld.z));
                    lMax = new Vector3(Mathf.Max(lMax.x, lWorld.x), Mathf.Max(lMax.y, lWorld.y), Mathf.Max(lMax.z, lWorld.z));
                }
                return new Bounds((lMin + lMax) * 0.5f, lMax - lMin);
            }
        }

        /// <summary>Ray against the collider's local box, in its own space.</summary>
        internal virtual bool Raycast(Ray ray, out float distance)
        {
            Vector3 lOrigin = transform.InverseTransformPoint(ray.origin);
            Vector3 lDirection = transform.InverseTransformPoint(ray.origin + ray.direction) - lOrigin;
            Bounds lBox = LocalBox;
            // With the near bound starting at 0, a ray whose origin lies inside the box hits at
            // distance 0 in this stub, whereas Unity's raycasts do not detect a collider that
            // contains the ray origin.
            float lNear = 0f, lFar = float.MaxValue;
            distance = 0f;
            for (int i = 0; i < 3; i++)
            {
                if (Mathf.Abs(lDirection[i]) < 1e-8f)
                {
                    if (lOrigin[i] < lBox.min[i] || lOrigin[i] > lBox.max[i]) return false;
                    continue;
                }
                float t1 = (lBox.min[i] - lOrigin[i]) / lDirection[i], t2 = (lBox.max[i] - lOrigin[i]) / lDirection[i];
                lNear = Mathf.Max(lNear, Mathf.Min(t1, t2));
                lFar = Mathf.Min(lFar, Mathf.Max(t1, t2));
                if (lNear > lFar) return false;
            }
            distance = Vector3.Distance(ray.origin, transform.TransformPoint(lOrigin + lDirection * lNear));
            return true;
        }
    }

    public sealed class BoxCollider : Collider
    {
        public Vector3 center = Vector3.zero;
        public Vector3 size = Vector3.one;
        internal override Bounds LocalBox { get { return new Bounds(center, size); } }
    }

    public sealed class SphereCollider : Collider
    {
        public Vector3 center = Vector3.zero;
        public float radius = 0.5f;
        internal override Bounds LocalBox { get { return new Bounds(center, Vector3.one * radius * 2f); } }
        internal Vector3 WorldCenter { get { return transform.TransformPoint(center); } }
        internal float WorldRadius { get { Vector3 s = transform.lossyScale; return radius * Mathf.Max(Mathf.Abs(s.x), Mathf.Max(Mathf.Abs(s.y), Mathf.Abs(s.z))); } }

        internal override bool Raycast(Ray ray, out float distance)
        {
            Vector3 lOffset = ray.origin - WorldCenter;
            float b = Vector3.Dot(lOffset, ray.direction), c = lOffset.sqrMagnitude - WorldRadius * WorldRadius;
            float lDiscriminant = b * b - c;
            // Likewise an origin inside the sphere gives a hit at distance 0 here, which Unity
            // would not report.
            distance = Mathf.Max(0f, -b - Mathf.Sqrt(Mathf.Max(lDiscriminant, 0f)));
            return lDiscriminant >= 0f && -b + Mathf.Sqrt(lDiscriminant) >= 0f;
        }
    }

    /// <summary>Taken as the box around it; direction 0, 1, 2 is the X, Y or Z axis.</summary>
    public sealed class CapsuleCollider : Collider
    {
        public Vector3 center = Vector3.zero;
        public float radius = 0.5f;
        public float height = 2f;
        public int direction = 1;
        internal override Bounds LocalBox
        {
            get
            {
                Vector3 lSize = Vector3.one * radius * 2f;
                lSize[direction] = Mathf.Max(height, radius * 2f);
                return new Bounds(center, lSize);
            }
        }
    }

    public sealed class Rigidbody : Component
    {
        public Vector3 velocity;
        public bool useGravity = true;
        public bool isKinematic;

        public Vector3 position { get { return transform.position; } set { transform.position = value; } }
    }

    public static class Physics
    {
        public static Vector3 gravity = new Vector3(0f, -9.81f, 0f);
        static HashSet<(Collider, Collider)> sContacts = new HashSet<(Collider, Collider)>();

        static Collider[] Colliders(int layerMask)
        {
            return Object.FindObjectsOfType(typeof(Collider)).Cast<Collider>()
                .Where(c => c.enabled && (layerMask & (1 << c.gameObject.layer)) != 0).ToArray();
        }

        public static bool Raycast(Ray ray, out RaycastHit hitInfo, float distance, int layerMask)
        {
            hitInfo = new RaycastHit { distance = float.MaxValue };
            foreach (Collider lCollider in Colliders(layerMask))
            {
                float lDistance;
                if (lCollider.Raycast(ray, out lDistance) && lDistance <= distance && lDistance < hitInfo.distance)
                    hitInfo = new RaycastHit { collider = lCollider, distance = lDistance, point = ray.GetPoint(lDistance) };
            }
            return hitInfo.collider != null;
        }
        public static bool Raycast(Ray ray, out RaycastHit hitInfo, float distance) { return Raycast(ray, out hitInfo, distance, -5); }
        public static bool Raycast(Ray ray, float distance, int layerMask) { RaycastHit lHit; return Raycast(ray, out lHit, distance, layerMask); }

        static bool Overlap(Collider a, Collider b)
        {
            var lSphereA = a as SphereCollider;
            var lSphereB = b as SphereCollider;
            if (lSphereA != null && lSphereB != null)
                return Vector3.Distance(lSphereA.WorldCenter, lSphereB.WorldCenter) <= lSphereA.WorldRadius + lSphereB.WorldRadius;
            if (lSphereB != null) { lSphereA = lSphereB; b = a; }
            if (lSphereA != null)
                return Vector3.Distance(b.bounds.ClosestPoint(lSphereA.WorldCenter), lSphereA.WorldCenter) <= lSphereA.WorldRadius;
            return a.bounds.Intersects(b.bounds);
        }

        /// <summary>
        /// Moves the rigidbodies (gravity; a body coming down onto a solid collider below it rests on its top and
        /// stops), then sends the enter messages of the pairs that began to overlap.
        /// </summary>
        internal static void Step()
        {
            Collider[] lColliders = Colliders(-1);
            foreach (Rigidbody lBody in Object.FindObjectsOfType(typeof(Rigidbody)).Cast<Rigidbody>().ToArray())
            {
                if (lBody.isKinematic) continue;
                if (lBody.useGravity) lBody.velocity += gravity * Time.deltaTime;
                lBody.position += lBody.velocity * Time.deltaTime;
                Collider lOwn = lBody.GetComponent<Collider>();
                if (lOwn == null || lOwn.isTrigger || lBody.velocity.y > 0f) continue;
                foreach (Collider lOther in lColliders)
                {
                    if (lOther.isTrigger || lOther.attachedRigidbody != null || !lOwn.bounds.Intersects(lOther.bounds)) continue;
                    float lTop = lOther.bounds.max.y, lBottom = lOwn.bounds.min.y;
                    if (lBottom < lTop && lBottom > lTop - 1f)
                    {
                        lBody.position += Vector3.up * (lTop - lBottom);
                        lBody.velocity = Vector3.zero;
                    }
                }
            }
            var lContacts = new HashSet<(Collider, Collider)>();
            for (int i = 0; i < lColliders.Length; i++)
            {
                Collider a = lColliders[i];
                for (int j = i + 1; j < lColliders.Length; j++)
                {
                    Collider b = lColliders[j];
                    Rigidbody lBodyA = a.attachedRigidbody, lBodyB = b.attachedRigidbody;
                    // Only pairs where neither side has a rigidbody and neither is a trigger are
                    // skipped, so two static triggers, or a trigger and a static collider, still
                    // get OnTriggerEnter here; Unity sends trigger messages only when at least one
                    // of the two has a rigidbody.
                    if (lBodyA == null && lBodyB == null && !a.isTrigger && !b.isTrigger) continue;
                    if (lBodyA != null && lBodyA == lBodyB) continue;
                    if (!Overlap(a, b)) continue;
                    lContacts.Add((a, b));
                    if (!sContacts.Contains((a, b))) Enter(a, b);
                }
            }
            sContacts = lContacts;
        }

        static void Enter(Collider a, Collider b)
        {
            if (a.isTrigger || b.isTrigger)
            {
                Engine.Send(a.gameObject, "OnTriggerEnter", b);
                Engine.Send(b.gameObject, "OnTriggerEnter", a);
                return;
            }
            Engine.Send(a.gameObject, "OnCollisionEnter", new Collision { collider = b });
            Engine.Send(b.gameObject, "OnCollisionEnter", new Collision { collider = a });
        }
    }
}
