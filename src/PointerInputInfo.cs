/*
 * Per-pointer input state that turns analogue axes into button states with one-frame down and up
 * edges. PointerInputHandler updates it each FixedTick from a data source, and
 * PointerInteractionHandler reads trigger.down to fire clicks.
 */
using InspectorToolkit;
using UnityEngine;
using UnityEngine.XR;

namespace Meldator.Interaction
{
    public class PointerInputInfo : IDataSetupLifecycle<PointerInputInfo>, IDataLifecycle
    {
        public InputAxisToButton trigger;
        public InputAxisToButton grip;
        public Vector2 joystick;
        public InputAxisToButton uiSubmit;
        public Vector2 uiScroll;
        
        public bool didMeaningfullyChangeThisFrame;
        
        /// <summary>
        /// Creates the three axis buttons with the default 0.5 threshold. They must exist before
        /// Reset or any UpdateState call.
        /// </summary>
        public PointerInputInfo Setup()
        {
            trigger = new InputAxisToButton();
            grip = new InputAxisToButton();
            uiSubmit = new InputAxisToButton();
            
            return this;
        }

        public void Clear()
        {
        }

        public void Reset()
        {
            trigger.Reset();
            grip.Reset();
            joystick = Vector2.zero;
            
            uiSubmit.Reset();
            uiScroll = Vector2.zero;
        }

        public override string ToString()
        {
            return $"[Input trigger={trigger}, joystick={joystick}]";
        }

    }

    /// <summary>
    /// Converts a float axis into held, down and up flags, where down and up each stay true for
    /// exactly one UpdateState call.
    /// </summary>
    public class InputAxisToButton
    {
        public float raw;
        public bool held;
        public bool down;
        public bool up;
        private readonly float downThreshold;

        public InputAxisToButton(float downThreshold = 0.5f)
        {
            this.downThreshold = downThreshold;
            raw = 0f;
            held = false;
            down = false;
            up = false;
        }

        /// <returns>Whether state changed</returns>
        public bool UpdateState(float input)
        {
            raw = input;
            // The comparison is strictly greater, so with the default threshold an input of 0.5
            // counts as released and 0.51 as pressed.
            var newState = input > downThreshold;
            
            // Handle exactly 1 frame change processing
            var changedThisFrame = false;
            // Clearing an edge left by the previous call also counts as a change, so the call
            // after a press returns true too. For example, inputs 0.7, 0.7, 0.7 starting from
            // released return true (down set), true (down cleared), then false.
            if (up || down)
            {
                changedThisFrame = true;
            }

            up = false;
            down = false;
            
            // We are still held, or still up.
            if (held == newState)
            {
                return changedThisFrame;
            }
            
            // We changed held/up state.
            if (newState)
            {
                down = true;
            }
            else
            {
                up = true;
            }

            held = newState;
            return true;
        }

        public void CopyFrom(InputAxisToButton source)
        {
            raw = source.raw;
            held = source.held;
            down = source.down;
            up = source.up;
        }

        public void Reset()
        {
            raw = 0f;
            held = false;
            down = false;
            up = false;
        }

        public override string ToString() => $"[R={raw:n2},H={held},U={up},D={down}]";
    }
}
