/*
 * Awake must run after pointerCollection and mouseCamera are set. It builds the result processor
 * before the interaction handler that takes it. It then gives each slot a fixed pointer id, 0 for
 * left, 1 for right and 2 for the mouse, and registers it with the interaction and input handlers,
 * with the visual handler when it has visual data, and with the resolver when it has a hand. The
 * mouse handler and blocker exist only when the mouse slot holds PointerData. OnDestroy ends
 * everything in the reverse of the order Awake started it.
 */
using UnityEngine;
using UnityEngine.XR;

namespace Meldator.Interaction
{
    /// <summary>
    /// Starts the pointer handlers, sets up the pointers of the collection, and ticks them from
    /// Unity's messages: input then interaction each physics step, the mouse each frame, visuals
    /// last.
    /// </summary>
    public class PointerSystem : MonoBehaviour
    {
        public PointerCollectionData pointerCollection;
        public Camera                mouseCamera;

        private ClosestToPointerRaycastResultProcessor resultProcessor;
        private PointerInteractionHandler              interactionHandler;
        private PointerInputHandler                    inputHandler;
        private PointerVisualHandler                   visualHandler;
        /// <summary>
        /// Both stay null when the mouse slot is empty, which is why Update and OnDestroy reach
        /// them through ?.
        /// </summary>
        private MousePointerHandler                    mousePointerHandler;
        private MousePointerBlocker                    mousePointerBlocker;

        /// <summary>
        /// Tells game code which hand a controller pointer id belongs to.
        /// </summary>
        public BasicPointerResolver PointerResolver { get; private set; }

        private void Awake()
        {
            resultProcessor    = new ClosestToPointerRaycastResultProcessor().Start();
            interactionHandler = new PointerInteractionHandler(resultProcessor).Start();
            inputHandler       = new PointerInputHandler().Start();
            visualHandler      = new PointerVisualHandler().Start();
            PointerResolver    = new BasicPointerResolver().Start();

            // The XR sources look up their node's device on each read, so no device needs to exist
            // yet.
            SetupPointer(pointerCollection.leftController, 0, PointerDeviceType.XRController,
                         new XRControllerInputDataSource(XRNode.LeftHand), Handedness.Left);
            SetupPointer(pointerCollection.rightController, 1, PointerDeviceType.XRController,
                         new XRControllerInputDataSource(XRNode.RightHand), Handedness.Right);
            var mouse = pointerCollection.editorOnlyMouse;
            // The mouse is given no hand, so the resolver has no entry for id 2.
            if (SetupPointer(mouse, 2, PointerDeviceType.Mouse, new MouseInputDataSource(), null))
            {
                mousePointerHandler = new MousePointerHandler(mouse.pointerData, mouseCamera).Start();
                mousePointerBlocker = new MousePointerBlocker().Start();
                // The blocker is added to the mouse pointer only.
                mouse.pointerData.AddPointerBlocker(mousePointerBlocker);
            }
        }

        /// <summary>
        /// Returns false and registers nothing when the slot's PointerData is missing;
        /// Setup(pointerId) runs before any handler sees the pointer.
        /// </summary>
        private bool SetupPointer(PointerComponentsInfo slot, int pointerId, PointerDeviceType deviceType,
                                  IPointerInputDataSource inputDataSource, Handedness? handedness)
        {
            var pointer = slot.pointerData;
            if (!pointer)
            {
                return false;
            }

            pointer.Setup(pointerId);
            pointer.pointerDeviceType = deviceType;
            interactionHandler.Register(pointer);
            inputHandler.RegisterPointerAndInput(pointer, inputDataSource);
            if (slot.pointerVisualData)
            {
                visualHandler.RegisterVisual(slot.pointerVisualData);
            }
            if (handedness.HasValue)
            {
                PointerResolver.AddPointerInfo(new BasicPointerInfo(pointerId, handedness.Value));
            }
            return true;
        }

        private void FixedUpdate()
        {
            // Input comes first, so interaction acts on the input read in this same step.
            inputHandler.FixedTick();
            interactionHandler.FixedTick();
        }

        private void Update()
        {
            mousePointerHandler?.Tick();
        }

        private void LateUpdate()
        {
            visualHandler.LateTick();
        }

        private void OnDestroy()
        {
            mousePointerBlocker?.End();
            mousePointerHandler?.End();
            PointerResolver.End();
            visualHandler.End();
            inputHandler.End();
            interactionHandler.End();
            resultProcessor.End();
        }
    }
}
