/*
 * Per-tick snapshot of one pointer: the cast ray, the raw hit buffer, input, and the chosen target
 * with its hit point and normal. PointerData keeps two instances, current and last, which
 * PointerInteractionHandler fills and copies each tick. BasicPointerInfo is also defined here as a
 * small id and handedness record.
 */
using System;
using InspectorToolkit;
using UnityEngine;

namespace Meldator.Interaction
{
    /// <summary>
    /// Identifies a pointer by its id together with its handedness; the id is readonly, while
    /// handedness can be changed.
    /// </summary>
    public struct BasicPointerInfo
    {
        public readonly int             pointerId;
        public          Handedness      handedness;

        public BasicPointerInfo(int pointerId, Handedness handedness)
        {
            this.pointerId  = pointerId;
            this.handedness = handedness;
        }
    }

    [Serializable]
    public class PointerStateInfo : IDataSetupLifecycle<PointerStateInfo>, IDataLifecycle
    {
        [NonSerialized, ShowInInspector]
        public int          raycastHitCount;

        [NonSerialized]
        public RaycastHit[] raycastHits;

        public PointerInputInfo input;
        
        [NonSerialized, ShowInInspector]
        public bool isHittingTarget;
        [NonSerialized, ShowInInspector]
        public Vector3 rayOrigin;
        [NonSerialized]
        public Vector3 rayDirection;
        [NonSerialized]
        public Matrix4x4 rayEmitMatrix;
        [NonSerialized]
        public Vector3 rayEnd;
        
        [NonSerialized, ShowInInspector]
        public Vector3 hitWorldPosition;
        [NonSerialized, ShowInInspector]
        public Vector3 hitWorldNormal;
        [NonSerialized, ShowInInspector]
        public GameObject targetGameObject;
        public Selectable3D targetInteractable;
        public Collider targetCollider;

        /// <summary>
        /// Capacity of the hit buffer, fixed at construction and applied by Setup.
        /// </summary>
        private readonly int maxRaycastCount;

        public PointerStateInfo(int maxRaycastCount)
        {
            this.maxRaycastCount = maxRaycastCount;
        }
        
        /// <summary>
        /// Initialization has two steps: the constructor only records the capacity, and Setup
        /// allocates the buffer and a set-up input object.
        /// </summary>
        public PointerStateInfo Setup()
        {
            raycastHits = new RaycastHit[maxRaycastCount];
            input = new PointerInputInfo().Setup();
            return this;
        }

        /// <summary>
        /// After Clear the buffer has length zero, so casts report no hits, and input stays null
        /// until Setup runs again.
        /// </summary>
        public void Clear()
        {
            raycastHits = Array.Empty<RaycastHit>();
            input.Clear();
            input = null;
            Reset();
        }

        /// <summary>
        /// Drops only the target and hit data. The ray pose, input and buffer contents are kept,
        /// and setting raycastHitCount to 0 makes the old entries unreachable.
        /// </summary>
        public void Reset()
        {
            targetGameObject     = null;
            targetInteractable = null;
            targetCollider       = null;
            isHittingTarget          = false;
            hitWorldNormal           = Vector3.zero;
            hitWorldPosition         = Vector3.zero;
            raycastHitCount          = 0;
        }
        
        /// <summary>
        /// Expects a hit that has a collider, as returned by the raycast result processor.
        /// </summary>
        public void FillInHit(RaycastHit hit, Selectable3D interactable)
        {
            targetGameObject   = hit.collider.gameObject;
            targetInteractable = interactable;
            targetCollider     = hit.collider;
            isHittingTarget        = true;
            hitWorldNormal         = hit.normal;
            hitWorldPosition       = hit.point;
        }
        
        /// <summary>
        /// Reference fields are shared rather than cloned, so afterwards both states point at the
        /// same target objects.
        /// </summary>
        public void CopyFrom(PointerStateInfo stateInfo)
        {
            rayOrigin        = stateInfo.rayOrigin;
            rayDirection     = stateInfo.rayDirection;
            rayEnd           = stateInfo.rayEnd;
            raycastHitCount  = stateInfo.raycastHitCount;
            targetGameObject     = stateInfo.targetGameObject;
            targetInteractable = stateInfo.targetInteractable;
            targetCollider       = stateInfo.targetCollider;
            isHittingTarget          = stateInfo.isHittingTarget;
            hitWorldNormal           = stateInfo.hitWorldNormal;
            hitWorldPosition         = stateInfo.hitWorldPosition;
        }
    }
}
