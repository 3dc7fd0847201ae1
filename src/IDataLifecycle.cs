namespace Meldator.Interaction
{
    /// <summary>
    /// Data whose values can be cleared.
    /// </summary>
    public interface IDataLifecycle
    {
        void Clear();
    }
}
