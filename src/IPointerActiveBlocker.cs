namespace Meldator.Interaction
{
    /// <summary>
    /// Tells whether a pointer may act for an interaction type; one inactive answer blocks it.
    /// </summary>
    public interface IPointerActiveBlocker
    {
        bool IsPointerActive(PointerData pointerData, PointerInteractionType interactionType);
    }
}
