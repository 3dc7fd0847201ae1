namespace Meldator.Interaction
{
    /// <summary>
    /// What a blocker is asked about: None for any use, such as drawing, Triggers for casting and
    /// clicking.
    /// </summary>
    public enum PointerInteractionType
    {
        None,
        Triggers,
    }
}
