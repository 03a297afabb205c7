// Stand-in for Unity's colliders and raycasts: hits are found against the colliders' world
// bounds (boxes and circles), with no physics simulation.
using System;
using System.Collections.Generic;
using System.Linq;
using UnityEngine.StandIn;

namespace UnityEngine
{
    public class Collider : Component
    {
        public bool enabled { get; set; } = true;

        public virtual Bounds bounds => new Bounds(transform.position, Vector3.zero);

        /// <summary>
        /// A hit is found against the axis-aligned bounds, so a rotated box is tested as an
        /// unrotated box. Unity tests the collider's real shape.
        /// </summary>
        public bool Raycast(Ray ray, out RaycastHit hitInfo, float maxDistance)
        {
            hitInfo = default;
            if (!bounds.IntersectRay(ray, out var d) || d > maxDistance) return false;
            hitInfo = new RaycastHit { collider = this, distance = d, point = ray.GetPoint(d) };
            return true;
        }
    }

    public sealed class BoxCollider : Collider
    {
        public Vector3 center { get; set; }
        public Vector3 size { get; set; } = Vector3.one;

        /// <summary>
        /// Rotation is ignored, so the bounds are the scaled size at the transformed center.
        /// Unity's bounds for a rotated box is the larger box that encloses it.
        /// </summary>
        public override Bounds bounds => new Bounds(transform.TransformPoint(center), Abs(Vector3.Scale(size, transform.lossyScale)));

        static Vector3 Abs(Vector3 v) => new Vector3(Math.Abs(v.x), Math.Abs(v.y), Math.Abs(v.z));
    }

    public struct RaycastHit
    {
        public Collider collider { get; set; }
        public Vector3 point { get; set; }
        public float distance { get; set; }
    }

    public static class Physics
    {
        public const int DefaultRaycastLayers = -5;

        static IEnumerable<Collider> Colliders(int layerMask)
            => Player.SceneObjects.Where(go => go.activeInHierarchy && (layerMask & (1 << go.layer)) != 0)
                .SelectMany(go => go.components.OfType<Collider>()).Where(c => c.enabled).ToList();

        public static RaycastHit[] RaycastAll(Vector3 origin, Vector3 direction, float maxDistance = float.PositiveInfinity, int layerMask = DefaultRaycastLayers)
        {
            var ray = new Ray(origin, direction);
            var hits = new List<RaycastHit>();
            foreach (var c in Colliders(layerMask))
                if (c.Raycast(ray, out var hit, maxDistance)) hits.Add(hit);
            // Hits are always sorted nearest first, whereas Unity's RaycastAll gives them in no
            // set order.
            return hits.OrderBy(h => h.distance).ToArray();
        }
    }

    public class Collider2D : Behaviour
    {
        public Vector2 offset { get; set; }

        /// <summary>The collider's world rectangle.</summary>
        public virtual Bounds bounds => new Bounds(transform.TransformPoint(offset), Vector3.zero);

        public virtual bool OverlapPoint(Vector2 point)
        {
            var b = bounds;
            return point.x >= b.min.x && point.x <= b.max.x && point.y >= b.min.y && point.y <= b.max.y;
        }
    }

    public sealed class BoxCollider2D : Collider2D
    {
        public Vector2 size { get; set; } = Vector2.one;

        public override Bounds bounds
        {
            get
            {
                var s = transform.lossyScale;
                // As with BoxCollider, rotation is ignored, so a rotated box is hit-tested as an
                // unrotated rectangle.
                return new Bounds(transform.TransformPoint(offset), new Vector3(Math.Abs(size.x * s.x), Math.Abs(size.y * s.y), 0));
            }
        }
    }

    public struct RaycastHit2D
    {
        public Collider2D collider { get; set; }
        public Vector2 point { get; set; }
        public float distance { get; set; }
        public float fraction { get; set; }
        public Transform transform => collider?.transform;
    }

    public static class Physics2D
    {
        public const int DefaultRaycastLayers = -5;

        /// <summary>Colliders crossed by the ray, nearest first; a zero direction tests the origin point.</summary>
        static List<RaycastHit2D> Cast(Vector2 origin, Vector2 direction, float distance, int layerMask)
        {
            var hits = new List<RaycastHit2D>();
            var colliders = Player.SceneObjects.Where(go => go.activeInHierarchy && (layerMask & (1 << go.layer)) != 0)
                .SelectMany(go => go.components.OfType<Collider2D>()).Where(c => c.enabled).ToList();
            foreach (var c in colliders)
            {
                if (direction == Vector2.zero)
                {
                    if (c.OverlapPoint(origin)) hits.Add(new RaycastHit2D { collider = c, point = origin });
                    continue;
                }
                var b = c.bounds;
                var flat = new Bounds(new Vector3(b.center.x, b.center.y, 0), new Vector3(b.size.x, b.size.y, 1));
                var ray = new Ray(new Vector3(origin.x, origin.y, 0), new Vector3(direction.x, direction.y, 0));
                if (flat.IntersectRay(ray, out var d) && d <= distance)
                    hits.Add(new RaycastHit2D { collider = c, distance = d, point = ray.GetPoint(d), fraction = float.IsInfinity(distance) ? 0 : d / distance });
            }
            return hits.OrderBy(h => h.distance).ToList();
        }

        public static int RaycastNonAlloc(Vector2 origin, Vector2 direction, RaycastHit2D[] results, float distance = float.PositiveInfinity, int layerMask = DefaultRaycastLayers)
        {
            var hits = Cast(origin, direction, distance, layerMask);
            var n = Math.Min(hits.Count, results.Length);
            for (var i = 0; i < n; i++) results[i] = hits[i];
            return n;
        }
    }
}
