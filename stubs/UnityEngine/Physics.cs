// Stands in for Unity's engine: box colliders and the raycasts that pick them.
using System;

namespace UnityEngine
{
    public class Collider2D : Behaviour { }

    public sealed class BoxCollider2D : Collider2D
    {
        [SerializeField] Vector2 m_Offset;
        [SerializeField] Vector2 m_Size = new Vector2(1f, 1f);

        public Vector2 offset { get => m_Offset; set => m_Offset = value; }
        public Vector2 size { get => m_Size; set => m_Size = value; }
    }

    public class Collider : Component
    {
        [SerializeField] bool m_Enabled = true;

        public bool enabled { get => m_Enabled; set => m_Enabled = value; }
    }

    public sealed class BoxCollider : Collider
    {
        [SerializeField] Vector3 m_Center;
        [SerializeField] Vector3 m_Size = new Vector3(1f, 1f, 1f);

        public Vector3 center { get => m_Center; set => m_Center = value; }
        public Vector3 size { get => m_Size; set => m_Size = value; }
    }

    public struct RaycastHit2D
    {
        public Collider2D collider { get; internal set; }
    }

    public struct RaycastHit
    {
        public Collider collider { get; internal set; }
        public float distance { get; internal set; }
    }

    public static class Physics2D
    {
        // The enabled box on an active object that the ray meets first; of those that hold its origin, the nearest to the camera (smallest z).
        public static RaycastHit2D Raycast(Vector2 origin, Vector2 direction)
        {
            var hit = new RaycastHit2D();
            float best = float.PositiveInfinity, bestZ = 0f;
            foreach (BoxCollider2D box in Object.FindObjectsOfType<BoxCollider2D>())
            {
                Vector3 p = box.transform.position;
                float x = p.x + box.offset.x, y = p.y + box.offset.y, w = box.size.x / 2f, h = box.size.y / 2f;
                // Only the transform's position moves the box in this stub, while Unity also
                // scales and rotates a box collider with its transform.
                if (box.enabled && Physics.Cast(new Vector3(origin.x, origin.y), direction, new Vector3(x - w, y - h), new Vector3(x + w, y + h), float.PositiveInfinity, out float t)
                    && (t < best || t == best && p.z < bestZ))
                {
                    hit.collider = box;
                    best = t;
                    bestZ = p.z;
                }
            }
            return hit;
        }
    }

    public static class Physics
    {
        // The nearest enabled box on an active object along the ray, within maxDistance.
        public static bool Raycast(Vector3 origin, Vector3 direction, out RaycastHit hitInfo, float maxDistance)
        {
            hitInfo = new RaycastHit { distance = float.PositiveInfinity };
            float length = direction.magnitude;
            var unit = new Vector3(direction.x / length, direction.y / length, direction.z / length);
            foreach (BoxCollider box in Object.FindObjectsOfType<BoxCollider>())
            {
                Vector3 p = box.transform.position, c = box.center, s = box.size;
                var min = new Vector3(p.x + c.x - s.x / 2f, p.y + c.y - s.y / 2f, p.z + c.z - s.z / 2f);
                var max = new Vector3(p.x + c.x + s.x / 2f, p.y + c.y + s.y / 2f, p.z + c.z + s.z / 2f);
                // A ray that starts inside a box hits it here at distance 0, whereas Unity's
                // Physics.Raycast does not detect a collider that holds the ray's origin; the
                // transform's rotation and scale are also ignored here, unlike Unity.
                if (box.enabled && Cast(origin, unit, min, max, maxDistance, out float t) && t < hitInfo.distance)
                {
                    hitInfo.collider = box;
                    hitInfo.distance = t;
                }
            }
            return hitInfo.collider;
        }

        // Slab test of a ray against an axis-aligned box: t is where the ray enters it (0 when it starts inside).
        internal static bool Cast(Vector3 origin, Vector3 direction, Vector3 min, Vector3 max, float maxDistance, out float t)
        {
            float[] o = { origin.x, origin.y, origin.z }, d = { direction.x, direction.y, direction.z };
            float[] lo = { min.x, min.y, min.z }, hi = { max.x, max.y, max.z };
            float near = 0f, far = maxDistance;
            for (int i = 0; i < 3; i++)
            {
                if (d[i] == 0f)
                {
                    if (o[i] < lo[i] || o[i] > hi[i]) far = -1f;
                    continue;
                }
                float a = (lo[i] - o[i]) / d[i], b = (hi[i] - o[i]) / d[i];
                near = Math.Max(near, Math.Min(a, b));
                far = Math.Min(far, Math.Max(a, b));
            }
            t = near;
            return near <= far;
        }
    }
}
