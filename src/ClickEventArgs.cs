/*
 * Event payload for a click, built by PointerInteractionHandler when the trigger goes down while a
 * pointer targets an interactable.
 */
namespace Meldator.Interaction
{
    public struct ClickEventArgs : IEventArgs
    {
        public Selectable3D interactable;
        public PointerData  pointer;
        
        public ClickEventArgs(Selectable3D interactable, PointerData pointer)
        {
            this.interactable = interactable;
            this.pointer      = pointer;
        }
    }
}
