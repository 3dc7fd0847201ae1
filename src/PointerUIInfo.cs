/*
 * Setup has to run before Clear, since Clear empties hoverTargets, which stays null until Setup
 * creates it. The fields hold one pointer's UI state between frames, and Clear returns each one to
 * its empty value: null, false, zero or a default RaycastResult.
 */
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.EventSystems;

namespace Meldator.Interaction
{
    /// <summary>
    /// What the UI event system last reported for a pointer; PointerData hands it over with CopyTo
    /// and CopyFrom.
    /// </summary>
    public class PointerUIInfo : IDataSetupLifecycle<PointerUIInfo>, IDataLifecycle
    {
        public GameObject       pointerTarget;
        public GameObject       pressedGameObject;
        public GameObject       pressedGameObjectRaw;
        public GameObject       draggedGameObject;
        public bool             isDragging;
        public bool             hasProcessed;
        public float            pressedTime;
        public Vector2          position;
        public Vector2          pressedPosition;
        public RaycastResult    pressedRaycast;
        public List<GameObject> hoverTargets;
        public Vector3          worldPosition;
        public Vector3          worldNormal;

        public PointerUIInfo Setup()
        {
            // Created once; Clear empties this same list rather than replacing it, so anything
            // holding the list sees it emptied.
            hoverTargets = new List<GameObject>();
            return this;
        }

        public void Clear()
        {
            pointerTarget        = null;
            pressedGameObject    = null;
            pressedGameObjectRaw = null;
            draggedGameObject    = null;
            isDragging           = false;
            hasProcessed         = false;
            pressedTime          = 0f;
            position             = Vector2.zero;
            pressedPosition      = Vector2.zero;
            pressedRaycast       = default;
            hoverTargets.Clear();
            worldPosition        = Vector3.zero;
            worldNormal          = Vector3.zero;
        }
    }
}
