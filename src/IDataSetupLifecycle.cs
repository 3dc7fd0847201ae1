namespace Meldator.Interaction
{
    /// <summary>
    /// Data that creates what it holds in Setup, returning itself.
    /// </summary>
    public interface IDataSetupLifecycle<T>
    {
        T Setup();
    }
}
