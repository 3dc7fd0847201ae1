/*
 * Per-pointer component holding cast settings, the current and previous tick's state, UI state and
 * a list of blockers. PointerInteractionHandler fills currentState each FixedTick and then copies
 * it into lastState. CopyTo and CopyFrom move UI state into and out of a
 * MeldatorInteractionPointerEventData. Setup must run before any of this, since it allocates the
 * state objects and the blocker list.
 */
using System;
using System.Collections.Generic;
using InspectorToolkit;
using UnityEngine;
using UnityEngine.EventSystems;

namespace Meldator.Interaction
{
    public class PointerData : MonoBehaviour, IDataLifecycle
    {
        public enum Shape
        {
            Ray,
            Sphere,
        }

        [AutoFind]
        public Transform                pointerOrigin;
        public float                    maxDistance                 = 10f;

        public Shape                    shape                       = Shape.Ray;
        
        /// <summary>
        /// Used only when shape is Sphere, as the radius of the sphere cast.
        /// </summary>
        [ConditionalField(nameof(shape), inverse: false, Shape.Sphere)]
        public float                    castRadius                  = 1f;
        /// <summary>
        /// Sets the length of the hit arrays that Setup allocates, so a cast reports at most this
        /// many hits per tick.
        /// </summary>
        public int                      maxRaycastResults           = 10;

        [Tooltip("All layers hit by this pointer. Add blocking layers here.")]
        public LayerMask                layerMask                   = 1;
        
        [Tooltip("Interactables must be in this layer mask. Should be a subset of 'layerMask'")]
        public LayerMask                interactablesLayerMask      = 0;
        public QueryTriggerInteraction  triggerInteraction          = QueryTriggerInteraction.Ignore;

        [NonSerialized, ShowInInspector]
        public PointerDeviceType        pointerDeviceType;
        [NonSerialized, ShowInInspector]
        public int                      pointerId;

        [ShowInInspector]
        public PointerStateInfo         lastState;
        [ShowInInspector]
        public PointerStateInfo         currentState;
        public PointerUIInfo            uiInfo;

        /// <summary>
        /// UI takes priority: while this is true, PointerInteractionHandler chooses no 3D
        /// interactable and PointerVisualHandler draws to the UI point.
        /// </summary>
        public bool IsPointingAtUI => uiInfo.pointerTarget;

        /// <summary>
        /// Ray pose stored by the most recent OnFrameFinished call; it is the baseline for
        /// MeaningfullyChangedThisFrame.
        /// </summary>
        [ShowInInspector]
        private Vector3                 lastMeaningfulRayOrigin;
        [ShowInInspector]
        private Vector3                 lastMeaningfulRayForward;

        /// <summary>
        /// True when any of these changed: an input edge, the hit count, the ray origin (moved more
        /// than 0.001 units, squared 0.000001), the ray direction (dot below 0.999999, a turn of
        /// roughly 0.08 degrees or more), or scroll (longer than 0.1, squared 0.01).
        /// </summary>
        public bool MeaningfullyChangedThisFrame
        {
            get
            {
                var hasHitCountChanged = lastState.raycastHitCount != currentState.raycastHitCount;
                var rayOriginDelta = Vector3.SqrMagnitude(lastMeaningfulRayOrigin - currentState.rayOrigin);
                var rayDirectionDelta = Vector3.Dot(lastMeaningfulRayForward, currentState.rayDirection);
                var uiScrollDelta = Vector2.SqrMagnitude(currentState.input.uiScroll);

                return currentState.input.didMeaningfullyChangeThisFrame 
                       || hasHitCountChanged
                       || rayOriginDelta > 0.000001f
                       || rayDirectionDelta < 0.999999f
                       || uiScrollDelta > 0.01f;
            }
        }
        
        [NonSerialized, ShowInInspector]
        public List<IPointerActiveBlocker> pointerActiveBlockers;

        /// <summary>
        /// Allocates fresh state objects sized by maxRaycastResults and an empty blocker list,
        /// which drops any blockers added before. Returns this so calls can be chained.
        /// </summary>
        public PointerData Setup(int newPointerId)
        {
            pointerId = newPointerId;
            pointerActiveBlockers = new List<IPointerActiveBlocker>();
            lastState = new PointerStateInfo(maxRaycastResults).Setup();
            currentState = new PointerStateInfo(maxRaycastResults).Setup();
            uiInfo = new PointerUIInfo().Setup();
            return this;
        }

        /// <summary>
        /// Clear empties the hit arrays and drops the input objects of both states, so Setup has to
        /// run again before the pointer is ticked.
        /// </summary>
        public void Clear()
        {
            lastState.Clear();
            currentState.Clear();
            uiInfo.Clear();
        }
        
        public void CopyTo(MeldatorInteractionPointerEventData eventData)
        {
            // Writes the first two entries of rayPoints: the ray start and the ray end.
            eventData.rayPoints[0] = currentState.rayOrigin;
            eventData.rayPoints[1] = currentState.rayEnd;
            eventData.layerMask        = layerMask;
            eventData.pointerId        = pointerId;

            eventData.scrollDelta          = currentState.input.uiScroll;
            eventData.pointerEnter         = uiInfo.pointerTarget;
            eventData.dragging             = uiInfo.isDragging;
            eventData.clickTime            = uiInfo.pressedTime;
            eventData.position             = uiInfo.position;
            eventData.pressPosition        = uiInfo.pressedPosition;
            eventData.pointerPressRaycast  = uiInfo.pressedRaycast;
            eventData.pointerPress         = uiInfo.pressedGameObject;
            eventData.rawPointerPress      = uiInfo.pressedGameObjectRaw;
            eventData.pointerDrag          = uiInfo.draggedGameObject;

            // The hovered list is refilled rather than replaced, so the event data keeps its own
            // list instance.
            eventData.hovered.Clear();
            eventData.hovered.AddRange(uiInfo.hoverTargets);
        }

        public void CopyFrom(MeldatorInteractionPointerEventData eventData)
        {
            // Marks that UI results have been copied back into uiInfo.
            uiInfo.hasProcessed = true;
            
            uiInfo.pointerTarget    = eventData.pointerEnter;
            uiInfo.isDragging       = eventData.dragging;
            uiInfo.pressedTime      = eventData.clickTime;
            uiInfo.position         = eventData.position; 
            uiInfo.pressedPosition  = eventData.pressPosition;
            uiInfo.pressedRaycast   = eventData.pointerPressRaycast;
            uiInfo.pressedGameObject= eventData.pointerPress;
            uiInfo.pressedGameObjectRaw = eventData.rawPointerPress;
            uiInfo.draggedGameObject    = eventData.pointerDrag;

            uiInfo.hoverTargets.Clear();
            uiInfo.hoverTargets.AddRange(eventData.hovered);

            // The world position and normal of the current UI raycast are used by
            // PointerVisualHandler to place the line end and reticule on UI.
            uiInfo.worldPosition    = eventData.pointerCurrentRaycast.worldPosition;
            uiInfo.worldNormal      = eventData.pointerCurrentRaycast.worldNormal;
        }

        /// <summary>
        /// Call this after anything reads MeaningfullyChangedThisFrame. Calling it earlier makes
        /// that frame's origin and direction deltas zero.
        /// </summary>
        public void OnFrameFinished()
        {
            lastMeaningfulRayOrigin = currentState.rayOrigin;
            
            lastMeaningfulRayForward = currentState.rayDirection;
        }

        public void AddPointerBlocker(IPointerActiveBlocker pointerActiveBlocker)
        {
            pointerActiveBlockers.Add(pointerActiveBlocker);
        }
        
        public void RemovePointerBlocker(IPointerActiveBlocker pointerActiveBlocker)
        {
            pointerActiveBlockers.Remove(pointerActiveBlocker);
        }

        /// <summary>
        /// The pointer is blocked as soon as any blocker reports it inactive for this interaction
        /// type. With no blockers, or before Setup has created the list, it is never blocked.
        /// </summary>
        public bool IsPointerBlocked(PointerInteractionType interactionType)
        {
            if (pointerActiveBlockers is not null)
            {
                foreach (var blocker in pointerActiveBlockers)
                {
                    if (!blocker.IsPointerActive(this, interactionType))
                    {
                        return true;
                    }
                }
            }


            return false;
        }
    }
}
