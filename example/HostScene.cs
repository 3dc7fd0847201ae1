/*
 * The constructor creates every object through Create, which records it so Dispose can later
 * deactivate all of them. It fills the pointer collection and PointerSystem's fields before
 * sending Awake, because Awake reads them to register the pointers. Selectable events pass through
 * Report and Describe, which ask the PointerResolver that Awake creates for the pointer's hand, so
 * they work only after Awake. Dispose restores the static Input, Cursor and XR values, which would
 * otherwise carry into the next scene.
 */
using System;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.XR;

namespace Meldator.Interaction.Example
{
    /// <summary>
    /// The scene as the host builds it in place of Unity: a camera looking along +z from (0, 1, 0);
    /// the left, right and mouse pointers, each with a line and a reticule, the controllers aiming
    /// down; on layer 8 a Cube at (0, 1, 3), a far Lamp at (2, 1, 6), and a Door at (-1.5, 1, 3)
    /// whose collider is a child; and a PointerSystem that has been sent Awake. Events land in
    /// events. Dispose sends OnDestroy, takes the scene out of the casts and resets the input.
    /// </summary>
    public sealed class HostScene : IDisposable
    {
        /// <summary>
        /// Both pointer masks below are built from this layer, and AddSelectable puts each
        /// selectable's root and collider object on it.
        /// </summary>
        public const int InteractableLayer = 8;

        /// <summary>
        /// Every object Create makes, including reticule containers and collider handles. Dispose
        /// deactivates each one, and the Physics stub skips colliders whose object is not
        /// activeSelf, which is what takes the scene out of the casts.
        /// </summary>
        private readonly List<GameObject> created = new List<GameObject>();

        public readonly Camera                camera;
        public readonly PointerCollectionData collection;
        public readonly PointerSystem         system;
        public readonly Selectable3D          cube;
        public readonly Selectable3D          door;
        public readonly SphereCollider        cubeCollider;
        public readonly SphereCollider        doorCollider;
        public readonly List<string>          events = new List<string>();

        public HostScene()
        {
            camera = Create("Camera", new Vector3(0f, 1f, 0f)).AddComponent<Camera>();
            system = Create("Pointer System", Vector3.zero).AddComponent<PointerSystem>();
            // Only Cube and Door are kept in fields; the Lamp still takes casts and reports its
            // events into events.
            cube = AddSelectable("Cube", new Vector3(0f, 1f, 3f), false, out cubeCollider);
            AddSelectable("Lamp", new Vector3(2f, 1f, 6f), false, out _);
            // The Door's SphereCollider sits on a separate "Door handle" child at the same
            // position, while its Selectable3D stays on the root.
            door = AddSelectable("Door", new Vector3(-1.5f, 1f, 3f), true, out doorCollider);
            collection = Create("Pointers", Vector3.zero).AddComponent<PointerCollectionData>();
            collection.leftController  = AddPointer("left", new Vector3(-0.3f, 1f, 0f));
            collection.rightController = AddPointer("right", new Vector3(0.3f, 1f, 0f));
            collection.editorOnlyMouse = AddPointer("mouse", Vector3.zero);
            // Only the left controller is set to keep its line drawn when its ray hits nothing.
            collection.leftController.pointerVisualData.displayLineIfNoHit = true;
            // Both controllers start aimed straight down (0, -1, 0) from height 1, away from the
            // targets ahead along +z; Program's aim token turns only the right one.
            Aim(Left, new Vector3(0f, -1f, 0f));
            Aim(Right, new Vector3(0f, -1f, 0f));
            system.pointerCollection = collection;
            system.mouseCamera = camera;
            // Awake must come after pointerCollection and mouseCamera are set, because it reads
            // both to set up the pointers; no player loop sends it, so it is sent here by hand.
            system.gameObject.SendMessage("Awake");
        }

        public PointerData Left  => collection.leftController.pointerData;
        public PointerData Right => collection.rightController.pointerData;
        public PointerData Mouse => collection.editorOnlyMouse.pointerData;

        /// <summary>
        /// Each read makes a new InputDevice, but the stub keys feature values by node in one
        /// static table, so a value set through one handle is seen by every other right-hand
        /// handle, including the pointer's XRControllerInputDataSource.
        /// </summary>
        public static InputDevice RightHand => InputDevices.GetDeviceAtXRNode(XRNode.RightHand);

        public GameObject Create(string name, Vector3 position)
        {
            var gameObject = new GameObject(name);
            gameObject.transform.position = position;
            created.Add(gameObject);
            return gameObject;
        }

        /// <summary>
        /// When childCollider is false, the collider goes on the root itself; the out collider is
        /// the SphereCollider added here.
        /// </summary>
        private Selectable3D AddSelectable(string name, Vector3 position, bool childCollider, out SphereCollider collider)
        {
            var root = Create(name, position);
            var colliderObject = childCollider ? Create(name + " handle", position) : root;
            colliderObject.transform.SetParent(root.transform);
            root.layer = colliderObject.layer = InteractableLayer;
            collider = colliderObject.AddComponent<SphereCollider>();
            var selectable = root.AddComponent<Selectable3D>();
            // Each handler captures name, so the event text names the root, such as "click Door".
            selectable.HoverEntered += args => Report(args.pointer, "hover enter " + name);
            selectable.HoverExited  += args => Report(args.pointer, "hover exit " + name);
            selectable.Clicked      += args => Report(args.pointer, "click " + name);
            return selectable;
        }

        private PointerComponentsInfo AddPointer(string name, Vector3 position)
        {
            var pointerObject = Create(name, position);
            var pointer = pointerObject.AddComponent<PointerData>();
            pointer.pointerOrigin = pointerObject.transform;
            // Bit 0 is the default layer and bit 8 is InteractableLayer, so layerMask is 257 and
            // covers both, while interactablesLayerMask is 256, layer 8 only.
            pointer.layerMask = 1 | (1 << InteractableLayer);
            pointer.interactablesLayerMask = 1 << InteractableLayer;
            var visual = pointerObject.AddComponent<PointerVisualData>();
            visual.pointerData = pointer;
            visual.lineRenderer = pointerObject.AddComponent<LineRenderer>();
            // The reticule lives on its own child object, whose activeSelf PrintPointer reports as
            // shown or hidden.
            visual.reticuleContainer = Create(name + " reticule", Vector3.zero);
            visual.reticuleContainer.transform.SetParent(pointerObject.transform);
            visual.scaleReticuleWithDistance = true;
            return new PointerComponentsInfo { pointerData = pointer, pointerVisualData = visual };
        }

        /// <summary>
        /// LookRotation turns the object's local +z along direction; a direction too short to
        /// normalize gives the identity rotation, which faces +z.
        /// </summary>
        public static void Aim(PointerData pointer, Vector3 direction)
        {
            pointer.transform.rotation = Quaternion.LookRotation(direction);
        }

        /// <summary>
        /// Only left and right were given a hand in PointerSystem.Awake, so the mouse reads as
        /// "mouse (no hand)" and the right controller as "right (Right hand)".
        /// </summary>
        public string Describe(PointerData pointer) =>
            system.PointerResolver.TryGetPointerInfo(pointer.pointerId, out var info)
                ? $"{pointer.gameObject.name} ({info.handedness} hand)"
                : $"{pointer.gameObject.name} (no hand)";

        private void Report(PointerData pointer, string what)
        {
            events.Add($"{Describe(pointer)}: {what}");
        }

        /// <summary>
        /// Sends one frame's messages in the order of Unity's player loop; the UI pass, when given,
        /// runs after Update.
        /// </summary>
        public void Frame(Action uiPass = null)
        {
            // FixedUpdate ticks input and then interaction, so this frame's input is read before
            // the UI pass; one fixed step runs per frame here.
            system.gameObject.SendMessage("FixedUpdate");
            system.gameObject.SendMessage("Update");
            // The UI pass runs after Update, which ticks the mouse handler, and before LateUpdate,
            // which ticks the visual handler, so the visuals can use what the UI reported this
            // frame.
            uiPass?.Invoke();
            system.gameObject.SendMessage("LateUpdate");
        }

        public void Dispose()
        {
            // OnDestroy ends the handlers while the objects are still active.
            system.gameObject.SendMessage("OnDestroy");
            created.ForEach(gameObject => gameObject.SetActive(false));
            // Input, Cursor and the XR feature values are static, so they go back to their
            // starting values here; otherwise a second HostScene would start with this one's
            // mouse, cursor and right-hand input.
            Input.mousePosition = Vector3.zero;
            Input.SetMouseButton(0, false);
            Cursor.visible = true;
            Cursor.lockState = CursorLockMode.None;
            RightHand.SetFeatureValue(CommonUsages.trigger, 0f);
            RightHand.SetFeatureValue(CommonUsages.primaryButton, false);
            RightHand.SetFeatureValue(CommonUsages.primary2DAxis, Vector2.zero);
        }
    }
}
