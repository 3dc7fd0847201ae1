/*
 * Chooses which raycast hit a pointer is aiming at. It takes the current hit on an interactable
 * layer that is nearest the pointer origin, then looks for a Selectable3D on that collider or its
 * parents. Only that single nearest qualifying hit is examined, so the result is false when it has
 * no Selectable3D, even if a farther hit has one.
 */
using System.Collections.Generic;
using UnityEngine;

namespace Meldator.Interaction
{
    public class ClosestToPointerRaycastResultProcessor : ILogicLifecycle<ClosestToPointerRaycastResultProcessor>, IRaycastResultProcessor
    {
        private Dictionary<int, Selectable3D> colliderInstanceIdToInteractableData;

        public ClosestToPointerRaycastResultProcessor Start()
        {
            colliderInstanceIdToInteractableData = new Dictionary<int, Selectable3D>(128);
            return this;
        }

        public void End()
        {
            colliderInstanceIdToInteractableData.Clear();
        }

        public bool TryGetBestInteractable(PointerData pointerData, out Selectable3D interactable, out RaycastHit outHit)
        {
            var nearestIndex = -1;
            var nearest = float.PositiveInfinity;
            var origin = pointerData.pointerOrigin.position;
            // Only the first raycastHitCount entries are read, because later entries in the reused
            // array still hold results from earlier casts.
            for (var index = 0; index < pointerData.currentState.raycastHitCount; index++)
            {
                var hit = pointerData.currentState.raycastHits[index];
                // The layer's bit is in the mask when OR-ing it in changes nothing. With mask
                // 0b0100, layer 2 gives 4|4 = 4 and is kept, while layer 3 gives 4|8 = 12 and is
                // skipped.
                if (pointerData.interactablesLayerMask == (pointerData.interactablesLayerMask | (1 << hit.collider.gameObject.layer)))
                {
                    // Squared distance orders hits the same way as distance but needs no square
                    // root. The strict comparison keeps the earliest of equally near hits.
                    var distance = (origin - hit.point).sqrMagnitude;
                    if (nearest > distance)
                    {
                        nearestIndex = index;
                        nearest = distance;
                    }
                }
            }

            if (nearestIndex == -1)
            {
                interactable = null;
                outHit = default;
                return false;
            }

            outHit = pointerData.currentState.raycastHits[nearestIndex];
            interactable = outHit.collider.gameObject.GetComponentInParent<Selectable3D>();
            return interactable != null;
        }
    }
}
