using System;
using System.Collections.Generic;
using Meldator.Interaction;
using UnityEngine;
using UnityEngine.XR;
using Xunit;

// The stand-in's scene, input and cursor are static, so tests run one at a time.
[assembly: CollectionBehavior(DisableTestParallelization = true)]

namespace Meldator.Interaction.Tests
{
    /// <summary>
    /// A scene as a host builds it: a camera looking along +z from (0, 1, 0), three pointers with
    /// visuals (the controllers aiming down), and on layer 8 a Cube at (0, 1, 3) and a Door whose collider is a child. Dispose
    /// takes it out of the casts and resets the input.
    /// </summary>
    public sealed class TestScene : IDisposable
    {
        public const int InteractableLayer = 8;

        private readonly List<GameObject> created = new List<GameObject>();

        public readonly Camera                camera;
        public readonly PointerCollectionData collection;
        public readonly PointerSystem         system;
        public readonly Selectable3D          cube;
        public readonly Selectable3D          door;
        public readonly SphereCollider        cubeCollider;
        public readonly SphereCollider        doorCollider;
        public readonly List<string>          events = new List<string>();

        public TestScene()
        {
            camera = Create("Camera", new Vector3(0f, 1f, 0f)).AddComponent<Camera>();
            cube = AddSelectable("Cube", new Vector3(0f, 1f, 3f), false, out cubeCollider);
            door = AddSelectable("Door", new Vector3(-1.5f, 1f, 3f), true, out doorCollider);
            collection = Create("Pointers", Vector3.zero).AddComponent<PointerCollectionData>();
            collection.leftController  = AddPointer("left", new Vector3(-0.3f, 1f, 0f));
            collection.rightController = AddPointer("right", new Vector3(0.3f, 1f, 0f));
            collection.editorOnlyMouse = AddPointer("mouse", Vector3.zero);
            Aim(Left, new Vector3(0f, -1f, 0f));
            Aim(Right, new Vector3(0f, -1f, 0f));
            system = Create("System", Vector3.zero).AddComponent<PointerSystem>();
            system.pointerCollection = collection;
            system.mouseCamera = camera;
            system.gameObject.SendMessage("Awake");
        }

        public PointerData Left  => collection.leftController.pointerData;
        public PointerData Right => collection.rightController.pointerData;
        public PointerData Mouse => collection.editorOnlyMouse.pointerData;

        public static InputDevice RightHand => InputDevices.GetDeviceAtXRNode(XRNode.RightHand);

        public GameObject Create(string name, Vector3 position)
        {
            var gameObject = new GameObject(name);
            gameObject.transform.position = position;
            created.Add(gameObject);
            return gameObject;
        }

        public Selectable3D AddSelectable(string name, Vector3 position, bool childCollider, out SphereCollider collider)
        {
            var root = Create(name, position);
            var colliderObject = childCollider ? Create(name + " collider", position) : root;
            colliderObject.transform.SetParent(root.transform);
            root.layer = colliderObject.layer = InteractableLayer;
            collider = colliderObject.AddComponent<SphereCollider>();
            var selectable = root.AddComponent<Selectable3D>();
            selectable.HoverEntered += args => events.Add($"{args.pointer.gameObject.name} enter {name}");
            selectable.HoverExited  += args => events.Add($"{args.pointer.gameObject.name} exit {name}");
            selectable.Clicked      += args => events.Add($"{args.pointer.gameObject.name} click {name}");
            return selectable;
        }

        public PointerComponentsInfo AddPointer(string name, Vector3 position)
        {
            var pointerObject = Create(name, position);
            var pointer = pointerObject.AddComponent<PointerData>();
            pointer.pointerOrigin = pointerObject.transform;
            pointer.layerMask = 1 | (1 << InteractableLayer);
            pointer.interactablesLayerMask = 1 << InteractableLayer;
            var visual = pointerObject.AddComponent<PointerVisualData>();
            visual.pointerData = pointer;
            visual.lineRenderer = pointerObject.AddComponent<LineRenderer>();
            visual.reticuleContainer = Create(name + " reticule", Vector3.zero);
            return new PointerComponentsInfo { pointerData = pointer, pointerVisualData = visual };
        }

        public static void Aim(PointerData pointer, Vector3 direction)
        {
            pointer.transform.rotation = Quaternion.LookRotation(direction);
        }

        /// <summary>
        /// One frame in the order of Unity's player loop.
        /// </summary>
        public void Frame()
        {
            system.gameObject.SendMessage("FixedUpdate");
            system.gameObject.SendMessage("Update");
            system.gameObject.SendMessage("LateUpdate");
        }

        public void Dispose()
        {
            system.gameObject.SendMessage("OnDestroy");
            created.ForEach(gameObject => gameObject.SetActive(false));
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
