/*
 * Event payload sent when a pointer stops targeting an interactable. It carries only the
 * interactable left and the pointer, with no hit.
 */
using UnityEngine;

namespace Meldator.Interaction
{
    public struct HoverExitEventArgs : IEventArgs
    {
        public Selectable3D interactable;
        public PointerData  pointer;
         
        public HoverExitEventArgs( Selectable3D interactable, PointerData pointer)
        {
            this.interactable = interactable;
            this.pointer      = pointer;
        }
    }
}
