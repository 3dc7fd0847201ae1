/*
 * Draws each registered pointer's line and reticule once per frame from the state left by the
 * interaction tick. LateTick picks the first case that applies: a blocked pointer is hidden, a UI
 * target wins over a 3D hit, a 3D hit wins over a short line along the ray, and otherwise the
 * visual is hidden. Points are re-projected through the pointer's current transform so the visual
 * follows any motion since the last FixedTick.
 */
using System.Collections.Generic;
using UnityEngine;

namespace Meldator.Interaction
{
    public class PointerVisualHandler : ILogicLifecycle<PointerVisualHandler>
    {
        private HashSet<PointerVisualData> pointerVisuals;

        public PointerVisualHandler Start()
        {
            pointerVisuals = new HashSet<PointerVisualData>(2);
            return this;
        }

        public void End()
        {
            pointerVisuals.Clear();
        }

        [System.Obsolete("Use LateTick instead.")]
        public void Tick()
        {
            LateTick();
        }

        public void LateTick()
        {
            foreach (var visual in pointerVisuals)
            {
                var pointerData = visual.pointerData;
                // A blocked pointer is hidden entirely, even if an earlier tick left a target in
                // currentState.
                if (pointerData.IsPointerBlocked(PointerInteractionType.None))
                {
                    DisableVisual(visual);
                }
                else if (pointerData.uiInfo.pointerTarget)
                {
                    var uiInfo = pointerData.uiInfo;
                    var state = pointerData.currentState;
                    UpdateVisual(visual, 
                                 UpdatePositionWithPointerChanges(pointerData, state.rayOrigin), 
                                 UpdatePositionWithPointerChanges(pointerData, uiInfo.worldPosition),
                                 uiInfo.worldNormal);
                }
                else if (pointerData.currentState.isHittingTarget)
                {
                    var state = pointerData.currentState;
                    // The normal passed here points from the hit back toward the ray origin, so
                    // the reticule faces along the ray rather than matching the surface.
                    UpdateVisual(visual, 
                                 UpdatePositionWithPointerChanges(pointerData, state.rayOrigin), 
                                 UpdatePositionWithPointerChanges(pointerData, state.hitWorldPosition),
                                 (state.rayOrigin - state.hitWorldPosition).normalized);
                }
                else if (visual.displayLineIfNoHit)
                {
                    var state = pointerData.currentState;
                    // showReticule is false here, which hides the reticule because there is no
                    // surface to place it on.
                    UpdateVisual(visual, 
                                 UpdatePositionWithPointerChanges(pointerData, state.rayOrigin), 
                                 UpdatePositionWithPointerChanges(pointerData, state.rayOrigin + state.rayDirection * visual.lineNoHitLength),
                                 state.rayDirection, false);
                }
                else
                {
                    DisableVisual(visual);
                }
            }
        }
        
        /// <summary>
        /// rayEmitMatrix is the origin's world-to-local matrix from the last FixedTick. Mapping a
        /// point into that local space and back out with the current transform moves the point
        /// rigidly with the pointer. For example, if the controller slid 0.1 units right since the
        /// tick, the hit point is drawn 0.1 units right as well.
        /// </summary>
        private Vector3 UpdatePositionWithPointerChanges(PointerData pointerData, Vector3 position)
        {
            return pointerData.pointerOrigin.TransformPoint( pointerData.currentState.rayEmitMatrix.MultiplyPoint3x4(position));
        }

        private void UpdateVisual(PointerVisualData visual, Vector3 start, Vector3 surfacePosition, Vector3 surfaceNormal, bool showReticule = true)
        {
            visual.positions[0] = start;
            visual.positions[1] = surfacePosition;
            visual.lineRenderer.SetPositions(visual.positions);
            visual.lineRenderer.enabled = true;

            visual.reticuleContainer.SetActive(showReticule);
            if (showReticule)
            {
                visual.reticuleContainer.transform.SetPositionAndRotation(surfacePosition, Quaternion.LookRotation(-surfaceNormal));
                if (visual.scaleReticuleWithDistance)
                {
                    // Squared distance, compared with the squared threshold below so no square
                    // root is needed.
                    var delta = (start - surfacePosition).sqrMagnitude;
                    // Example: with scaleBeyondDistance 3 and a 5 unit line, 25 > 9, so each axis
                    // grows by 25 × 0.001 = 0.025 over the default scale. At exactly 3 units the
                    // default scale is kept.
                    if (delta > visual.scaleBeyondDistance * visual.scaleBeyondDistance)
                    {
                        // We ease the shrink issue because we are scaling 1 to infinity
                        // is an exagerate scale. 
                        visual.reticuleContainer.transform.localScale = visual.defaultReticuleScale + (Vector3.one * delta * visual.scaleFactor);
                    }
                    else
                    {
                        visual.reticuleContainer.transform.localScale = visual.defaultReticuleScale;
                    }
                }
            }
        }

        private void DisableVisual(PointerVisualData visual)
        {
            visual.lineRenderer.enabled = false;
            visual.reticuleContainer.SetActive(false);
        }

        /// <summary>
        /// Allocates the two-point buffer that UpdateVisual writes and captures the reticule's
        /// current scale as its base. Call this after Start, while the reticule is at its normal
        /// size.
        /// </summary>
        public void RegisterVisual(PointerVisualData visualData)
        {
            visualData.positions = new Vector3[2];
            visualData.defaultReticuleScale = visualData.reticuleContainer.transform.localScale;
            pointerVisuals.Add(visualData);
        }
    }
}
