/*
 * Event payload sent when a pointer starts targeting an interactable. Besides the interactable and
 * pointer it carries the RaycastHit that selected it, so handlers can use the hit point and
 * normal.
 */
using UnityEngine;

namespace Meldator.Interaction
{
    public struct HoverEnterEventArgs : IEventArgs
    {
        public Selectable3D      interactable;
        public PointerData       pointer;
        public RaycastHit        hit;
        
        public HoverEnterEventArgs( Selectable3D interactable,
                                    PointerData pointer,
                                    RaycastHit hit)
        {
            this.interactable = interactable;
            this.pointer      = pointer;
            this.hit          = hit;
        }
    }
}
