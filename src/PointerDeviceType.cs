namespace Meldator.Interaction
{
    /// <summary>
    /// The kind of device that drives a pointer.
    /// </summary>
    public enum PointerDeviceType
    {
        XRController,
        Mouse,
    }
}
