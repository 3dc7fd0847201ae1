using UnityEngine;
using UnityEngine.XR;

namespace Meldator.Interaction
{
    /// <summary>
    /// Reads the XR controller at one node: the trigger, and the primary 2D axis as joystick, UI
    /// axes and scroll; the primary button submits and the secondary one cancels.
    /// </summary>
    public class XRControllerInputDataSource : IPointerInputDataSource
    {
        private readonly XRNode node;

        public XRControllerInputDataSource(XRNode node)
        {
            this.node = node;
        }

        private InputDevice Device => InputDevices.GetDeviceAtXRNode(node);

        public float Trigger => Device.TryGetFeatureValue(CommonUsages.trigger, out float value) ? value : 0f;
        public Vector2 Joystick => Device.TryGetFeatureValue(CommonUsages.primary2DAxis, out Vector2 value) ? value : Vector2.zero;
        public float UIHorizontal => Joystick.x;
        public float UIVertical => Joystick.y;
        public float UISubmit => IsPressed(CommonUsages.primaryButton) ? 1f : 0f;
        public Vector2 UIScroll => Joystick;
        public bool UICancel => IsPressed(CommonUsages.secondaryButton);
        public PointerDeviceButtonFlags PointerButtons => PointerDeviceButtonFlags.None;
        public Vector2 Touches => Vector2.zero;

        private bool IsPressed(InputFeatureUsage<bool> usage)
        {
            return Device.TryGetFeatureValue(usage, out var pressed) && pressed;
        }
    }
}
