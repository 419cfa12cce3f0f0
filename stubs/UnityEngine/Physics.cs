// Stand-in for the Unity engine: physics with sphere colliders only, for trigger messages and
// raycasts; rigidbodies have no dynamics.
using System.Collections.Generic;
using System.Linq;

namespace UnityEngine
{
    public class Collider : Component
    {
        public bool isTrigger;

        /// <summary>The Rigidbody on this object or on a parent.</summary>
        public Rigidbody attachedRigidbody
        {
            get
            {
                for (Transform t = transform; t; t = t.parent)
                    if (t.GetComponent<Rigidbody>() is Rigidbody body) return body;
                return null;
            }
        }
    }

    /// <summary>A sphere centred on its transform.</summary>
    public sealed class SphereCollider : Collider
    {
        public float radius = 0.5f;
    }

    public sealed class Rigidbody : Component { }

    public struct Ray
    {
        public Vector3 origin, direction;

        public Ray(Vector3 origin, Vector3 direction)
        {
            this.origin = origin;
            this.direction = direction.normalized;
        }
    }

    public struct RaycastHit
    {
        public Vector3 point { get; internal set; }
    }

    public struct LayerMask
    {
        static readonly string[] names = new[] { "Default", "TransparentFX", "Ignore Raycast", null, "Water", "UI" }
            .Concat(new string[26]).ToArray();

        /// <summary>Stand-in member, not Unity's: names a user layer, as the project's Tags and Layers
        /// setting does.</summary>
        public static void NameLayer(int layer, string name) => names[layer] = name;

        public static int GetMask(params string[] layerNames) =>
            layerNames.Select(n => System.Array.IndexOf(names, n)).Where(i => i >= 0).Aggregate(0, (mask, i) => mask | 1 << i);
    }

    public static class Physics
    {
        internal static HashSet<(SphereCollider, SphereCollider)> touching = new HashSet<(SphereCollider, SphereCollider)>();

        static IEnumerable<SphereCollider> Spheres() => Object.FindObjectsOfType(typeof(SphereCollider)).Cast<SphereCollider>();

        /// <summary>The fixed step's trigger messages, sent to both objects: a trigger sphere and another
        /// sphere, one of the two with a rigidbody, start or stop overlapping.</summary>
        internal static void Step()
        {
            var spheres = Spheres().ToList();
            var now = new HashSet<(SphereCollider, SphereCollider)>(
                from a in spheres
                from b in spheres
                where a != b && a.isTrigger && (a.attachedRigidbody || b.attachedRigidbody)
                      && Vector3.Distance(a.transform.position, b.transform.position) < a.radius + b.radius
                select (a, b));
            foreach (var (a, b) in now.Except(touching).ToList()) Send(a, b, "OnTriggerEnter");
            foreach (var (a, b) in touching.Except(now).Where(p => p.Item1 && p.Item2).ToList()) Send(a, b, "OnTriggerExit");
            touching = now;
        }

        static void Send(SphereCollider a, SphereCollider b, string message)
        {
            a.gameObject.SendMessage(message, b);
            b.gameObject.SendMessage(message, a);
        }

        /// <summary>The nearest sphere on the mask's layers that the ray enters within maxDistance; as
        /// in Unity, one that holds the origin is not hit.</summary>
        public static bool Raycast(Ray ray, out RaycastHit hitInfo, float maxDistance, int layerMask)
        {
            hitInfo = default;
            bool hit = false;
            foreach (var s in Spheres().Where(s => (layerMask & 1 << s.gameObject.layer) != 0))
            {
                Vector3 o = ray.origin - s.transform.position;
                float b = Vector3.Dot(o, ray.direction), c = o.sqrMagnitude - s.radius * s.radius, d = b * b - c;
                if (c <= 0 || d < 0) continue;
                float t = -b - Mathf.Sqrt(d);
                if (t < 0 || t > maxDistance) continue;
                maxDistance = t;
                hit = true;
                hitInfo.point = ray.origin + ray.direction * t;
            }
            return hit;
        }
    }
}
