/*
 * Event payload naming only the interactable whose state changed.
 */
namespace Meldator.Interaction
{
    public struct InteractableStateChangedEventArgs : IEventArgs
    {
        public Selectable3D interactable;

        public InteractableStateChangedEventArgs(Selectable3D interactable)
        {
            this.interactable = interactable;
        }
    }
}
