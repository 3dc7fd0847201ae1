using UnityEngine;

namespace Meldator.Interaction
{
    /// <summary>
    /// Reads the mouse: the left button is trigger and submit, the wheel scrolls, and the buttons
    /// set the pointer button flags; the mouse has no joystick, UI axes, cancel or touches.
    /// </summary>
    public class MouseInputDataSource : IPointerInputDataSource
    {
        public float Trigger => Input.GetMouseButton(0) ? 1f : 0f;
        public Vector2 Joystick => Vector2.zero;
        public float UIHorizontal => 0f;
        public float UIVertical => 0f;
        public float UISubmit => Trigger;
        public Vector2 UIScroll => Input.mouseScrollDelta;
        public bool UICancel => false;
        public Vector2 Touches => Vector2.zero;

        public PointerDeviceButtonFlags PointerButtons =>
            (Input.GetMouseButton(0) ? PointerDeviceButtonFlags.One : PointerDeviceButtonFlags.None)
            | (Input.GetMouseButton(1) ? PointerDeviceButtonFlags.Two : PointerDeviceButtonFlags.None)
            | (Input.GetMouseButton(2) ? PointerDeviceButtonFlags.Three : PointerDeviceButtonFlags.None);
    }
}
