/*
 * Device input that drives a pointer. PointerInputHandler polls Trigger, Joystick, UISubmit and
 * UIScroll from it on every FixedTick.
 */
using UnityEngine;

namespace Meldator.Interaction
{
    public interface IPointerInputDataSource
    {
        float Trigger { get; }
        Vector2 Joystick { get; }
        float UIHorizontal { get; }
        float UIVertical { get; }
        float UISubmit { get; }
        Vector2 UIScroll { get; }
        bool UICancel { get; }
        PointerDeviceButtonFlags PointerButtons { get; }
        Vector2 Touches { get; }
    }
}
