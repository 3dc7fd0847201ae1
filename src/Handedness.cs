namespace Meldator.Interaction
{
    /// <summary>
    /// The hand a pointer belongs to.
    /// </summary>
    public enum Handedness
    {
        Left,
        Right,
    }
}
