/*
 * Strategy that picks the targeted interactable from a pointer's current raycast hits.
 */
using UnityEngine;

namespace Meldator.Interaction
{
    public interface IRaycastResultProcessor
    {
        bool TryGetBestInteractable(PointerData pointerData, out Selectable3D interactable, out RaycastHit outHit);
    }
}
