// Stands in for Unity here: ray and swept-sphere casts against the scene's sphere colliders.
using System;
using System.Collections.Generic;

namespace UnityEngine
{
    public struct RaycastHit
    {
        public Collider collider;
        public Vector3  point;
        public Vector3  normal;
        public float    distance;
    }

    public static class Physics
    {
        /// <summary>
        /// Only sphere colliders are cast against here; Unity tests every collider shape.
        /// </summary>
        internal static readonly List<SphereCollider> sceneColliders = new List<SphereCollider>();

        public static int RaycastNonAlloc(Ray ray, RaycastHit[] results, float maxDistance, int layerMask, QueryTriggerInteraction queryTriggerInteraction)
        {
            return SphereCastNonAlloc(ray, 0f, results, maxDistance, layerMask, queryTriggerInteraction);
        }

        /// <summary>
        /// Fills results in scene order, not by distance, and stops when it is full. Colliders on
        /// inactive objects, outside layerMask, or triggers that are ignored are skipped, and so is
        /// a collider that the sweep starts inside.
        /// </summary>
        public static int SphereCastNonAlloc(Ray ray, float radius, RaycastHit[] results, float maxDistance, int layerMask, QueryTriggerInteraction queryTriggerInteraction)
        {
            var count = 0;
            foreach (var collider in sceneColliders)
            {
                if (count == results.Length)
                {
                    break;
                }
                var gameObject = collider.gameObject;
                // Only the collider's own activeSelf is checked here, so a collider under an
                // inactive parent is still hit; Unity skips colliders that are not active in the
                // hierarchy.
                if (!gameObject.activeSelf
                    || (layerMask & (1 << gameObject.layer)) == 0
                    || (collider.isTrigger && queryTriggerInteraction == QueryTriggerInteraction.Ignore))
                {
                    continue;
                }

                var scale = collider.transform.localScale;
                var colliderRadius = collider.radius * MathF.Max(MathF.Abs(scale.x), MathF.Max(MathF.Abs(scale.y), MathF.Abs(scale.z)));
                var reach = colliderRadius + radius;
                var center = collider.transform.TransformPoint(collider.center);
                var toCenter = center - ray.origin;
                var along = Vector3.Dot(toCenter, ray.direction);
                var missSquared = toCenter.sqrMagnitude - along * along;
                if (toCenter.sqrMagnitude <= reach * reach || missSquared > reach * reach)
                {
                    continue;
                }
                var distance = along - MathF.Sqrt(reach * reach - missSquared);
                if (distance < 0f || distance > maxDistance)
                {
                    continue;
                }

                var normal = (ray.origin + ray.direction * distance - center).normalized;
                results[count++] = new RaycastHit
                {
                    collider = collider,
                    point    = center + normal * colliderRadius,
                    normal   = normal,
                    distance = distance,
                };
            }
            return count;
        }
    }
}
