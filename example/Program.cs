// Plays Unity's part for the pointer scripts: builds a scene in code, adds PointerSystem, sends
// Awake, then runs one frame per line of standard input (see README.md for the line format).
using System;
using System.Collections.Generic;
using System.Globalization;
using System.Linq;
using Meldator.Interaction;
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.XR;

const int InteractableLayer = 8;

var cameraObject = new GameObject("Main Camera");
cameraObject.transform.position = new Vector3(0f, 1f, 0f);
var camera = cameraObject.AddComponent<Camera>();

var systemObject = new GameObject("Pointer System");
var system = systemObject.AddComponent<PointerSystem>();
var panel = new GameObject("Panel");
var interactables = new[]
{
    AddSelectable("Cube", new Vector3(0f, 1f, 3f), null),
    AddSelectable("Lamp", new Vector3(2f, 1f, 6f), null),
    AddSelectable("Door", new Vector3(-1.5f, 1f, 3f), "Handle"),
};
foreach (var interactable in interactables)
{
    var name = interactable.gameObject.name;
    interactable.HoverEntered += args => Report(args.pointer, "hover enter " + name);
    interactable.HoverExited  += args => Report(args.pointer, "hover exit " + name);
    interactable.Clicked      += args => Report(args.pointer, "click " + name);
}

var collection = new GameObject("Pointers").AddComponent<PointerCollectionData>();
collection.leftController  = AddPointer("left", new Vector3(-0.3f, 1f, 0f), Quaternion.LookRotation(new Vector3(0f, -1f, 0.2f)), true);
collection.rightController = AddPointer("right", new Vector3(0.3f, 1f, 0f), Quaternion.identity, false);
collection.editorOnlyMouse = AddPointer("mouse", Vector3.zero, Quaternion.identity, false);
var pointers = new[] { collection.leftController.pointerData, collection.rightController.pointerData, collection.editorOnlyMouse.pointerData };
var visuals  = new[] { collection.leftController.pointerVisualData, collection.rightController.pointerVisualData, collection.editorOnlyMouse.pointerVisualData };

system.pointerCollection = collection;
system.mouseCamera = camera;
systemObject.SendMessage("Awake");

var rightHand = InputDevices.GetDeviceAtXRNode(XRNode.RightHand);
var eventSystem = new GameObject("EventSystem").AddComponent<EventSystem>();
var eventData = pointers.Select(pointer => new MeldatorInteractionPointerEventData(eventSystem)).ToArray();
var uiPointer = "none";
var lineNumber = 0;
string line;
while ((line = Console.ReadLine()) != null)
{
    lineNumber++;
    if (line.StartsWith("#"))
    {
        Console.WriteLine(line);
        continue;
    }
    try
    {
        Apply(line);
    }
    catch (Exception exception) when (exception is FormatException || exception is IndexOutOfRangeException)
    {
        Console.WriteLine($"line {lineNumber} skipped: {exception.Message} in '{line}'");
        continue;
    }

    Console.WriteLine($"line {lineNumber}: {line}");
    systemObject.SendMessage("FixedUpdate");
    systemObject.SendMessage("Update");
    for (var index = 0; index < pointers.Length; index++)
    {
        UIPass(pointers[index], eventData[index]);
    }
    systemObject.SendMessage("LateUpdate");
    for (var index = 0; index < pointers.Length; index++)
    {
        PrintPointer(pointers[index], visuals[index]);
        pointers[index].OnFrameFinished();
    }
}

// Reads "key=value" tokens; each value stays until a later line changes it.
void Apply(string frame)
{
    var settings = new List<Action>();
    foreach (var token in frame.Split(' ', StringSplitOptions.RemoveEmptyEntries))
    {
        var pair = token.Split('=');
        var numbers = pair.Length == 2 ? pair[1].Split(',') : new string[0];
        switch (pair[0])
        {
            case "mouse":
                var position = new Vector3(Number(numbers[0]), Number(numbers[1]), 0f);
                settings.Add(() => Input.mousePosition = position);
                break;
            case "button":
                var held = pair[1] == "1";
                settings.Add(() => Input.SetMouseButton(0, held));
                break;
            case "cursor":
                var visible = pair[1] != "hidden";
                var lockMode = pair[1] == "locked" ? CursorLockMode.Locked : pair[1] == "confined" ? CursorLockMode.Confined
                             : pair[1] == "visible" || pair[1] == "hidden" ? CursorLockMode.None : throw new FormatException("unknown cursor state");
                settings.Add(() => { Cursor.visible = visible; Cursor.lockState = lockMode; });
                break;
            case "aim":
                var rotation = Quaternion.LookRotation(new Vector3(Number(numbers[0]), Number(numbers[1]), Number(numbers[2])));
                settings.Add(() => collection.rightController.pointerData.transform.rotation = rotation);
                break;
            case "trigger":
                var trigger = Number(pair[1]);
                settings.Add(() => rightHand.SetFeatureValue(CommonUsages.trigger, trigger));
                break;
            case "ui":
                var target = pair[1];
                if (!pointers.Any(pointer => pointer.gameObject.name == target) && target != "none")
                {
                    throw new FormatException("unknown pointer");
                }
                settings.Add(() => uiPointer = target);
                break;
            default:
                throw new FormatException($"unknown key '{pair[0]}'");
        }
    }
    settings.ForEach(setting => setting());
}

float Number(string text) => float.Parse(text, NumberStyles.Float, CultureInfo.InvariantCulture);

// The host's UI pass: hands the pointer to the UI, which reports the panel 1.5 m along the ray
// under the pointer that the input names, and hands the result back.
void UIPass(PointerData pointer, MeldatorInteractionPointerEventData data)
{
    pointer.CopyTo(data);
    var overPanel = pointer.gameObject.name == uiPointer;
    var direction = (data.rayPoints[1] - data.rayPoints[0]).normalized;
    data.pointerEnter = overPanel ? panel : null;
    data.pointerCurrentRaycast.worldPosition = overPanel ? data.rayPoints[0] + direction * 1.5f : Vector3.zero;
    data.pointerCurrentRaycast.worldNormal = overPanel ? -direction : Vector3.zero;
    pointer.CopyFrom(data);
}

Selectable3D AddSelectable(string name, Vector3 position, string childColliderName)
{
    var root = new GameObject(name) { layer = InteractableLayer };
    root.transform.position = position;
    var colliderObject = root;
    if (childColliderName != null)
    {
        colliderObject = new GameObject(childColliderName) { layer = InteractableLayer };
        colliderObject.transform.position = position;
        colliderObject.transform.SetParent(root.transform);
    }
    colliderObject.AddComponent<SphereCollider>();
    return root.AddComponent<Selectable3D>();
}

PointerComponentsInfo AddPointer(string name, Vector3 position, Quaternion rotation, bool displayLineIfNoHit)
{
    var pointerObject = new GameObject(name);
    pointerObject.transform.SetPositionAndRotation(position, rotation);
    var pointer = pointerObject.AddComponent<PointerData>();
    pointer.pointerOrigin = pointerObject.transform;
    pointer.layerMask = 1 | (1 << InteractableLayer);
    pointer.interactablesLayerMask = 1 << InteractableLayer;
    var visual = pointerObject.AddComponent<PointerVisualData>();
    visual.pointerData = pointer;
    visual.lineRenderer = pointerObject.AddComponent<LineRenderer>();
    visual.reticuleContainer = new GameObject("Reticule");
    visual.reticuleContainer.transform.SetParent(pointerObject.transform);
    visual.displayLineIfNoHit = displayLineIfNoHit;
    visual.scaleReticuleWithDistance = true;
    return new PointerComponentsInfo { pointerData = pointer, pointerVisualData = visual };
}

string Hand(PointerData pointer) =>
    system.PointerResolver.TryGetPointerInfo(pointer.pointerId, out var info) ? info.handedness + " hand" : "no hand";

void Report(PointerData pointer, string what)
{
    Console.WriteLine($"  {pointer.gameObject.name} ({Hand(pointer)}): {what}");
}

void PrintPointer(PointerData pointer, PointerVisualData visual)
{
    var reticule = visual.reticuleContainer;
    var text = pointer.IsPointerBlocked(PointerInteractionType.Triggers) ? "blocked, " : "";
    text += pointer.MeaningfullyChangedThisFrame ? "changed" : "unchanged";
    text += visual.lineRenderer.enabled ? $", line ends {visual.lineRenderer.GetPosition(1)}" : ", line hidden";
    text += reticule.activeSelf ? $", reticule at {reticule.transform.position} scale {reticule.transform.localScale.x:F2}" : ", reticule hidden";
    Console.WriteLine($"  {pointer.gameObject.name} ({Hand(pointer)}): {text}");
}
