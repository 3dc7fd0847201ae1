/*
 * Drives a pointer from the mouse by placing the pointer's transform on the camera ray through the
 * cursor on each Tick.
 */
using UnityEngine;
using UnityEngine.Serialization;

namespace Meldator.Interaction
{
    public class MousePointerHandler : ILogicLifecycle<MousePointerHandler>
    {
        private readonly PointerData pointerData;
        private readonly Camera      camera;

        public MousePointerHandler(PointerData pointerData, Camera camera)
        {
            this.pointerData = pointerData;
            this.camera      = camera;
        }
        
        public MousePointerHandler Start()
        {
            return this;
        }

        public void End()
        {
        }

        public void Tick()
        {
            // Input.mousePosition is in screen pixels, and ScreenPointToRay turns it into a world
            // ray that starts on the camera's near plane.
            var ray = camera.ScreenPointToRay(Input.mousePosition);
            // LookRotation makes the transform's forward equal the ray direction. TickPointer
            // reads that forward as rayDirection when pointerOrigin is this transform.
            pointerData.transform.SetPositionAndRotation(ray.origin, Quaternion.LookRotation(ray.direction));
        }
    }
}
