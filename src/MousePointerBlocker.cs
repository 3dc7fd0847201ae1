/*
 * Pointer blocker tied to the system cursor. The pointer counts as active only while the cursor is
 * visible and not locked, whatever the pointer or interaction type.
 */
using UnityEngine;

namespace Meldator.Interaction
{
    public class MousePointerBlocker : ILogicLifecycle<MousePointerBlocker>,
                                     IPointerActiveBlocker
    {
        public MousePointerBlocker Start()
        {
            return this;
        }

        public void End()
        {
        }

        public bool IsPointerActive(PointerData pointerData, PointerInteractionType interactionType)
        {
            return Cursor.visible && Cursor.lockState != CursorLockMode.Locked;
        }
    }
}
