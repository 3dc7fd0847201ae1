namespace Meldator.Interaction
{
    /// <summary>
    /// Logic that is started before use, returning itself, and ended when its owner goes away.
    /// </summary>
    public interface ILogicLifecycle<T>
    {
        T Start();
        void End();
    }
}
