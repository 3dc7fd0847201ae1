using UnityEngine;
using UnityEngine.EventSystems;

namespace Meldator.Interaction
{
    /// <summary>
    /// UI pointer event data that also carries the pointer's ray and the layers it hits.
    /// </summary>
    public class MeldatorInteractionPointerEventData : PointerEventData
    {
        /// <summary>
        /// The ray's origin and end.
        /// </summary>
        public Vector3[] rayPoints = new Vector3[2];
        public LayerMask layerMask;

        public MeldatorInteractionPointerEventData(EventSystem eventSystem) : base(eventSystem)
        {
        }
    }
}
