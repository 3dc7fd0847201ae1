namespace Meldator.Interaction
{
    /// <summary>
    /// Marks the arguments of the interaction events.
    /// </summary>
    public interface IEventArgs
    {
    }
}
