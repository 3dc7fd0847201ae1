/*
 * Core pointer loop. Each FixedTick it casts every registered pointer into the scene, asks the
 * raycast result processor for the best interactable, and fires hover exit, hover enter and click
 * events on the Selectable3D. All pointers are ticked first, then each pointer's currentState is
 * copied into lastState, so change detection compares against the previous tick. Start must run
 * before Register.
 */
using System;
using System.Collections.Generic;
using UnityEngine;

namespace Meldator.Interaction
{
    public class PointerInteractionHandler : ILogicLifecycle<PointerInteractionHandler>
    {
        private readonly IRaycastResultProcessor resultProcessor;
        private HashSet<PointerData>              pointers;

        public PointerInteractionHandler(IRaycastResultProcessor resultProcessor)
        {
            this.resultProcessor = resultProcessor;
        }
        
        public PointerInteractionHandler Start()
        {
            pointers = new HashSet<PointerData>(2);
            return this;
        }

        public void End()
        {
            pointers.Clear();
        }
        
        [Obsolete("Tick & LateTick has been combined to FixedTick as they where supposed to be called together from FixedTick")]
        public void Tick()
        {
            FixedTick();
        }

        [Obsolete("Tick & LateTick has been combined to FixedTick as they where supposed to be called together from FixedTick")]
        public void LateTick()
        {
        }

        public void FixedTick()
        {
            foreach (var pointer in pointers)
            {
                TickPointer(pointer);
            }

            foreach (var pointer in pointers)
            {
                LateTickPointer(pointer);
            }
        }

        private void TickPointer(PointerData pointer)
        {
            var state = pointer.currentState;
            var lastState = pointer.lastState;
            // A blocked pointer keeps the ray pose and hits from its last unblocked tick, and
            // below it is treated as targeting nothing.
            var blocked = pointer.IsPointerBlocked(PointerInteractionType.Triggers);
            if (!blocked)
            {
                // Stored so PointerVisualHandler can re-project hit points if the pointer moves
                // between this tick and rendering.
                state.rayEmitMatrix = pointer.pointerOrigin.worldToLocalMatrix;
                state.rayOrigin     = pointer.pointerOrigin.position;
                state.rayDirection  = pointer.pointerOrigin.forward;
                state.rayEnd        = state.rayOrigin + (state.rayDirection * pointer.maxDistance);
                var pointerRay      = new Ray(state.rayOrigin, state.rayDirection);
                switch (pointer.shape)
                {
                    case PointerData.Shape.Ray:
                        // NonAlloc casts fill the preallocated array and return the hit count,
                        // which is capped at the array length (maxRaycastResults).
                        state.raycastHitCount = Physics.RaycastNonAlloc(pointerRay, state.raycastHits,
                                                                             pointer.maxDistance, pointer.layerMask.value,
                                                                             pointer.triggerInteraction);
                        break;
                    case PointerData.Shape.Sphere:
                        state.raycastHitCount  = Physics.SphereCastNonAlloc(pointerRay, pointer.castRadius, state.raycastHits,
                                                                         pointer.maxDistance, pointer.layerMask.value,
                                                                         pointer.triggerInteraction);
                        break;
                    
                    default:
                        throw new ArgumentOutOfRangeException();
                }

                
            }
            // UI wins over 3D: while the pointer is over UI, no interactable is chosen and any
            // previously hovered one gets a hover exit.
            if (!blocked 
                && !pointer.IsPointingAtUI 
                && resultProcessor.TryGetBestInteractable(pointer, out var bestInteractable, out var bestHit))
                {
                    // The new target is compared by reference with the previous tick's target, so
                    // staying on the same interactable raises no events.
                    var didChange = bestInteractable != lastState.targetInteractable;
                    if (didChange && lastState.targetInteractable != null)
                    {
                        // The exit goes to the old target before the new hit is stored and before
                        // enter is raised, so handlers see exit before enter.
                        lastState.targetInteractable.TriggerHoverExit(new HoverExitEventArgs(lastState.targetInteractable, pointer));
                    }
                    
                    state.FillInHit(bestHit, bestInteractable);
                    
                    if (didChange)
                    {
                        // Raised after FillInHit, so currentState.targetInteractable already
                        // equals bestInteractable here.
                        bestInteractable.TriggerHoverEnter(new HoverEnterEventArgs(pointer.currentState.targetInteractable, pointer, bestHit));
                    }
                }
                else
                {
                    // Invalid Selectable
                    if (lastState.targetInteractable)
                    {
                        // Fires only once per lost target, because Reset clears the current target
                        // and LateTickPointer then copies that into lastState.
                        lastState.targetInteractable.TriggerHoverExit(new HoverExitEventArgs(lastState.targetInteractable, pointer));
                    }
                    
                    // Clears the target and hit count but keeps the ray pose computed above.
                    state.Reset();
                }

                
            
            // trigger.down is true for a single input update, so one press gives one click while a
            // target is present.
            if (state.targetInteractable
                && state.input.trigger.down 
                )
            {
                state.targetInteractable.TriggerClick(new ClickEventArgs(pointer.currentState.targetInteractable, pointer));
            }
        }

        private void LateTickPointer(PointerData pointerData)
        {
            // Copies the ray and hit fields; the input, the hit array contents and rayEmitMatrix
            // stay with each state object.
            pointerData.lastState.CopyFrom(pointerData.currentState);
        }


        public void Register(PointerData pointer)
        {
            pointers.Add(pointer);
        }
        
        /// <summary>
        /// Pointers already registered are ignored, since they are kept in a HashSet.
        /// </summary>
        public void Register(IEnumerable<PointerData> pointerSet)
        {
            foreach (var pointer in pointerSet)
            {
                Register(pointer);
            }
        }
    }
}
