// Stand-in for Unity's 2D physics queries: box colliders (size and offset, scaled by the
// transform) and Physics2D.RaycastAll sorted by distance, a ray starting inside a box hitting it
// at distance 0.
using System;
using System.Linq;

namespace UnityEngine
{
    public class Collider2D : Behaviour
    {
        internal virtual bool bounds(out Vector2 min, out Vector2 max)
        {
            min = max = Vector2.zero;
            return false;
        }

        internal bool contains(Vector2 p) =>
            bounds(out var min, out var max) && p.x >= min.x && p.x <= max.x && p.y >= min.y && p.y <= max.y;
    }

    public class BoxCollider2D : Collider2D
    {
        public Vector2 size = Vector2.one;
        public Vector2 offset = Vector2.zero;

        internal override bool bounds(out Vector2 min, out Vector2 max)
        {
            Vector2 center = transform.TransformPoint(offset);
            var scale = transform.lossyScale;
            // The box stays axis-aligned and ignores the transform's rotation; Unity turns a box
            // collider with its object.
            var half = new Vector2(Math.Abs(size.x * scale.x) / 2, Math.Abs(size.y * scale.y) / 2);
            min = center - half;
            max = center + half;
            return true;
        }
    }

    public struct RaycastHit2D
    {
        /// <summary>
        /// Only point, distance and collider exist; Unity's hit also gives a normal and a fraction.
        /// </summary>
        public Vector2 point;
        public float distance;
        public Collider2D collider;
        public Transform transform => collider.transform;
    }

    public static class Physics2D
    {
        public static RaycastHit2D[] RaycastAll(Vector2 origin, Vector2 direction, float distance = Mathf.Infinity)
        {
            direction = direction.normalized;
            return Object.FindObjectsOfType<Collider2D>().Where(c => c.enabled)
                .Select(c => (hit: entry(c, origin, direction, out var d), collider: c, d))
                .Where(h => h.hit && h.d <= distance)
                .OrderBy(h => h.d)
                .Select(h => new RaycastHit2D { collider = h.collider, distance = h.d, point = origin + direction * h.d })
                .ToArray();
        }

        // The slab test: the distance along the ray at which it enters the box.
        static bool entry(Collider2D c, Vector2 origin, Vector2 direction, out float distance)
        {
            distance = 0;
            if (!c.bounds(out var min, out var max))
                return false;
            float near = 0, far = float.PositiveInfinity;
            float[] o = { origin.x, origin.y }, d = { direction.x, direction.y }, lo = { min.x, min.y }, hi = { max.x, max.y };
            for (int axis = 0; axis < 2; axis++)
            {
                if (Math.Abs(d[axis]) < 1e-9f)
                {
                    if (o[axis] < lo[axis] || o[axis] > hi[axis])
                        return false;
                    continue;
                }
                float t1 = (lo[axis] - o[axis]) / d[axis], t2 = (hi[axis] - o[axis]) / d[axis];
                near = Math.Max(near, Math.Min(t1, t2));
                far = Math.Min(far, Math.Max(t1, t2));
            }
            distance = near;
            return near <= far;
        }
    }
}
