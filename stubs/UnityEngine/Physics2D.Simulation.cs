// Stand-in for UnityEngine.Physics2D's script stepping (simulationMode, Simulate) and its ray query
// (Raycast against the colliders' shapes, the nearest hit first).
using System.Linq;

namespace UnityEngine
{
    public enum SimulationMode2D
    {
        FixedUpdate = 0,
        Update = 1,
        Script = 2,
    }

    public static partial class Physics2D
    {
        /// <summary>Script: only Simulate moves the bodies.</summary>
        public static SimulationMode2D simulationMode { get; set; } = SimulationMode2D.FixedUpdate;

        /// <summary>One step of the given length, as the automatic one.</summary>
        public static bool Simulate(float step)
        {
            Step(step);
            return true;
        }

        /// <summary>
        /// The first enabled, non-trigger collider of an active object on a layer of the mask that the
        /// ray meets within distance (a collider holding the origin is met at the origin).
        /// </summary>
        public static RaycastHit2D Raycast(Vector2 origin, Vector2 direction, float distance = float.PositiveInfinity, int layerMask = -1)
        {
            direction = direction.normalized;
            var best = new RaycastHit2D();
            var bestDistance = float.PositiveInfinity;
            foreach (var collider in GameObject.All.Where(go => go.activeInHierarchy && (layerMask & (1 << go.layer)) != 0)
                .SelectMany(go => go.GetComponents<Collider2D>()).Where(c => c.enabled && !c.isTrigger).ToArray())
            {
                var (a, b, radius) = collider.Shape();
                // Marches along the ray by the distance to the shape until it touches it.
                var travelled = 0f;
                for (var i = 0; i < 64 && travelled <= distance && travelled < bestDistance; i++)
                {
                    var point = origin + direction * travelled;
                    var ab = b - a;
                    var t = ab.sqrMagnitude > 0f ? Mathf.Clamp01(Vector2.Dot(point - a, ab) / ab.sqrMagnitude) : 0f;
                    var away = point - (a + ab * t);
                    var gap = away.magnitude - radius;
                    if (gap <= 1e-4f)
                    {
                        bestDistance = travelled;
                        best = new RaycastHit2D { collider = collider, point = point, normal = away.magnitude > 0f ? away / away.magnitude : direction * -1f };
                        break;
                    }
                    travelled += gap;
                }
            }
            return best;
        }
    }
}
