/*
 * Inspector settings and runtime buffers for drawing one pointer: a line from the ray origin and a
 * reticule at the target, optionally grown with distance. PointerVisualHandler reads these
 * settings and fills positions and defaultReticuleScale when the visual is registered.
 */
using System;
using InspectorToolkit;
using UnityEngine;
using UnityEngine.Serialization;

namespace Meldator.Interaction
{
    public class PointerVisualData : MonoBehaviour
    {
        [AutoFind]
        public PointerData    pointerData;
        
        [Header("Line")]
        [AutoFind]
        public LineRenderer   lineRenderer;
        
        public bool           displayLineIfNoHit;

        /// <summary>
        /// Used only when nothing is hit and displayLineIfNoHit is set, as the line's length along
        /// the ray.
        /// </summary>
        [ConditionalField(nameof(displayLineIfNoHit), false)]
        public float          lineNoHitLength  = 0.13f;
        
        [Header("Reticule")]
        [FormerlySerializedAs("hitReticule"), AutoFind("Reticule")]
        public GameObject     reticuleContainer;
        public bool           scaleReticuleWithDistance;
        public float          scaleBeyondDistance = 3f;
        [Tooltip("Will be multiplied with the squared distance so keep the value small (helps with performance!)")]
        public float          scaleFactor         = 0.001f;
        
        [NonSerialized]
        public Vector3[]      positions;
        
        [NonSerialized]
        public Vector3       defaultReticuleScale = Vector3.one;
    }
}
