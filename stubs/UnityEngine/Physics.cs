// Stands in for the Unity engine: box colliders, raycasts, trigger contacts and the orthographic camera.
using System;
using System.Collections.Generic;
using System.Linq;

namespace UnityEngine
{
    public class Collider : Component
    {
        public bool enabled = true;
        public bool isTrigger;

        internal virtual (Vector3 min, Vector3 max) Bounds => (transform.position, transform.position);
        internal virtual bool Raycast(Ray ray, out float distance)
        {
            distance = 0f;
            return false;
        }
    }

    public class BoxCollider : Collider
    {
        public Vector3 center;
        public Vector3 size = Vector3.one;

        private IEnumerable<Vector3> Corners()
        {
            Vector3 h = size * 0.5f;
            for (int i = 0; i < 8; i++)
                yield return transform.TransformPoint(center + new Vector3((i & 1) == 0 ? -h.x : h.x, (i & 2) == 0 ? -h.y : h.y, (i & 4) == 0 ? -h.z : h.z));
        }

        internal override (Vector3 min, Vector3 max) Bounds
        {
            get
            {
                var c = Corners().ToList();
                return (new Vector3(c.Min(v => v.x), c.Min(v => v.y), c.Min(v => v.z)),
                    new Vector3(c.Max(v => v.x), c.Max(v => v.y), c.Max(v => v.z)));
            }
        }

        /// <summary>Slab test in the box's own space; the ray's parameter is the same in both spaces.</summary>
        internal override bool Raycast(Ray ray, out float distance)
        {
            Vector3 o = transform.InverseTransformPoint(ray.origin) - center;
            Vector3 d = transform.InverseTransformPoint(ray.origin + ray.direction) - center - o;
            float near = float.NegativeInfinity, far = float.PositiveInfinity;
            distance = 0f;
            for (int axis = 0; axis < 3; axis++)
            {
                float oa = axis == 0 ? o.x : axis == 1 ? o.y : o.z;
                float da = axis == 0 ? d.x : axis == 1 ? d.y : d.z;
                float h = Math.Max((axis == 0 ? size.x : axis == 1 ? size.y : size.z) * 0.5f, 1e-4f);
                if (Math.Abs(da) < 1e-9f)
                {
                    if (Math.Abs(oa) > h) return false;
                    continue;
                }
                float t1 = (-h - oa) / da, t2 = (h - oa) / da;
                near = Math.Max(near, Math.Min(t1, t2));
                far = Math.Min(far, Math.Max(t1, t2));
            }
            if (near > far || far < 0f) return false;
            // A ray that starts inside the box hits it at distance zero here; Unity's raycast
            // ignores colliders that contain the origin.
            distance = Math.Max(near, 0f);
            return true;
        }
    }

    public struct RaycastHit
    {
        public Collider collider;
        public Vector3 point;
        public float distance;
    }

    public static class Physics
    {
        private static HashSet<(Collider, Collider)> contacts = new HashSet<(Collider, Collider)>();

        private static IEnumerable<Collider> Colliders() => Engine.Live<Collider>().Where(c => c.enabled);

        /// <summary>The nearest solid (non-trigger) collider along the ray.</summary>
        public static bool Raycast(Ray ray, out RaycastHit hit)
        {
            // Triggers are always skipped and there is no length or layer limit, whereas Unity's
            // default query also hits triggers.
            hit = new RaycastHit { distance = float.PositiveInfinity };
            foreach (var c in Colliders())
                if (!c.isTrigger && c.Raycast(ray, out float distance) && distance < hit.distance)
                    hit = new RaycastHit { collider = c, distance = distance, point = ray.origin + ray.direction * distance };
            return hit.collider != null;
        }

        /// <summary>A solid collider that starts to overlap a trigger tells its own object's scripts once.</summary>
        internal static void CheckTriggers()
        {
            // Unlike Unity, no Rigidbody is needed, the trigger's own scripts get no call, and
            // there is no OnTriggerStay or OnTriggerExit.
            var all = Colliders().ToList();
            var triggers = all.Where(c => c.isTrigger).Select(c => (c, c.Bounds)).ToList();
            var now = new HashSet<(Collider, Collider)>();
            if (triggers.Count > 0)
                foreach (var solid in all.Where(c => !c.isTrigger))
                {
                    var a = solid.Bounds;
                    foreach (var (trigger, b) in triggers)
                        if (trigger.gameObject != solid.gameObject && a.min.x < b.max.x && b.min.x < a.max.x
                            && a.min.y < b.max.y && b.min.y < a.max.y && a.min.z < b.max.z && b.min.z < a.max.z)
                            now.Add((solid, trigger));
                }
            var entered = now.Where(pair => !contacts.Contains(pair)).ToList();
            contacts = now;
            foreach (var (solid, trigger) in entered)
                foreach (var mb in solid.GetComponents<MonoBehaviour>())
                    if (!solid.destroyed && !trigger.destroyed) Engine.Send(mb, "OnTriggerEnter", trigger);
        }
    }

    /// <summary>An orthographic camera; the screen is Screen.width by Screen.height pixels.</summary>
    public class Camera : Behaviour
    {
        /// <summary>
        /// Never read: the camera always maps the screen orthographically, even when this is false.
        /// </summary>
        public bool orthographic = true;
        public float orthographicSize = 5f;

        /// <summary>
        /// A fixed identity, unlike Unity's projection built from the camera's settings.
        /// </summary>
        public Matrix4x4 projectionMatrix => Matrix4x4.identity;

        private float PixelsPerUnit => Screen.height / (2f * orthographicSize);

        public Ray ScreenPointToRay(Vector3 point)
        {
            Vector3 origin = transform.position
                + transform.right * ((point.x - Screen.width / 2f) / PixelsPerUnit)
                + transform.up * ((point.y - Screen.height / 2f) / PixelsPerUnit);
            return new Ray(origin, transform.forward);
        }

        public Vector3 WorldToScreenPoint(Vector3 point)
        {
            Vector3 d = point - transform.position;
            return new Vector3(Screen.width / 2f + Vector3.Dot(d, transform.right) * PixelsPerUnit,
                Screen.height / 2f + Vector3.Dot(d, transform.up) * PixelsPerUnit, Vector3.Dot(d, transform.forward));
        }
    }
}
