// Plays Unity's part for the pointer scripts: builds the scene in code (HostScene), which adds
// PointerSystem and sends Awake, then runs one frame per line of standard input (see README.md
// for the line format).
using System;
using System.Collections.Generic;
using System.Globalization;
using System.Linq;
using Meldator.Interaction;
using Meldator.Interaction.Example;
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.XR;

// using var disposes the scene when the program ends, which sends OnDestroy and resets the static
// input.
using var scene = new HostScene();
var collection = scene.collection;
// pointers, visuals and eventData are parallel arrays: index 0 is left, 1 is right and 2 is the
// mouse.
var pointers = new[] { scene.Left, scene.Right, scene.Mouse };
var visuals  = new[] { collection.leftController.pointerVisualData, collection.rightController.pointerVisualData, collection.editorOnlyMouse.pointerVisualData };
// Panel is a bare object standing for a UI element; UIPass reports it as what the named pointer is
// over.
var panel = scene.Create("Panel", Vector3.zero);
var eventSystem = scene.Create("EventSystem", Vector3.zero).AddComponent<EventSystem>();
// One event data object per pointer, created once and reused every frame, so whatever the UI pass
// leaves in it carries into the next frame.
var eventData = pointers.Select(pointer => new MeldatorInteractionPointerEventData(eventSystem)).ToArray();
// Name of the pointer the UI reports over the panel; "none" matches no pointer's object name.
var uiPointer = "none";
var lineNumber = 0;
string line;
while ((line = Console.ReadLine()) != null)
{
    lineNumber++;
    // Comment lines are echoed and run no frame.
    if (line.StartsWith("#"))
    {
        Console.WriteLine(line);
        continue;
    }
    // Apply throws FormatException for an unknown key, cursor state or pointer name, and
    // float.Parse throws it for a bad number; a token with too few values, such as "mouse=5",
    // throws IndexOutOfRangeException. Either way nothing from the line has been applied and no
    // frame runs.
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
    // Each pointer gets its UI pass in array order.
    scene.Frame(() =>
    {
        for (var index = 0; index < pointers.Length; index++)
        {
            UIPass(pointers[index], eventData[index]);
        }
    });
    scene.events.ForEach(raised => Console.WriteLine("  " + raised));
    // The list is cleared after printing, so each frame lists only the events it raised.
    scene.events.Clear();
    for (var index = 0; index < pointers.Length; index++)
    {
        PrintPointer(pointers[index], visuals[index]);
        // PrintPointer reads MeaningfullyChangedThisFrame before OnFrameFinished is called for
        // that pointer.
        pointers[index].OnFrameFinished();
    }
}

// Reads "key=value" tokens; each value stays until a later line changes it.
void Apply(string frame)
{
    // Settings are collected and run only after every token has parsed, so one bad token leaves
    // all values as they were: "mouse=10,20 cursor=odd" throws on cursor, and the mouse does not
    // move.
    var settings = new List<Action>();
    foreach (var token in frame.Split(' ', StringSplitOptions.RemoveEmptyEntries))
    {
        var pair = token.Split('=');
        // A token with no '=' or with more than one gives no numbers, so keys that index numbers
        // then throw IndexOutOfRangeException.
        var numbers = pair.Length == 2 ? pair[1].Split(',') : new string[0];
        switch (pair[0])
        {
            case "mouse":
                var position = new Vector3(Number(numbers[0]), Number(numbers[1]), 0f);
                settings.Add(() => Input.mousePosition = position);
                break;
            case "button":
                // Any value other than "1" releases the button.
                var held = pair[1] == "1";
                settings.Add(() => Input.SetMouseButton(0, held));
                break;
            case "cursor":
                // hidden hides the cursor and unlocks it; locked and confined keep it visible.
                var visible = pair[1] != "hidden";
                var lockMode = pair[1] == "locked" ? CursorLockMode.Locked : pair[1] == "confined" ? CursorLockMode.Confined
                             : pair[1] == "visible" || pair[1] == "hidden" ? CursorLockMode.None : throw new FormatException("unknown cursor state");
                settings.Add(() => { Cursor.visible = visible; Cursor.lockState = lockMode; });
                break;
            case "aim":
                var direction = new Vector3(Number(numbers[0]), Number(numbers[1]), Number(numbers[2]));
                // Only the right controller can be aimed from input.
                settings.Add(() => HostScene.Aim(scene.Right, direction));
                break;
            case "trigger":
                var trigger = Number(pair[1]);
                settings.Add(() => HostScene.RightHand.SetFeatureValue(CommonUsages.trigger, trigger));
                break;
            case "ui":
                var target = pair[1];
                // Valid targets are left, right, mouse or none.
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

// The invariant culture makes "0.5" parse the same under any locale, and exponents are accepted.
float Number(string text) => float.Parse(text, NumberStyles.Float, CultureInfo.InvariantCulture);

// The host's UI pass: hands the pointer to the UI, which reports the panel 1.5 m along the ray
// under the pointer that the input names, and hands the result back.
void UIPass(PointerData pointer, MeldatorInteractionPointerEventData data)
{
    pointer.CopyTo(data);
    var overPanel = pointer.gameObject.name == uiPointer;
    // With rayPoints (0.3, 1, 0) and (0.3, 1, 10) the direction is (0, 0, 1), so the panel is
    // reported at (0.3, 1, 1.5) facing (0, 0, -1). Equal points give a zero direction and a hit at
    // the origin itself.
    var direction = (data.rayPoints[1] - data.rayPoints[0]).normalized;
    // A pointer that uiPointer does not name is reported as over nothing, with a zero position and
    // normal.
    data.pointerEnter = overPanel ? panel : null;
    data.pointerCurrentRaycast.worldPosition = overPanel ? data.rayPoints[0] + direction * 1.5f : Vector3.zero;
    data.pointerCurrentRaycast.worldNormal = overPanel ? -direction : Vector3.zero;
    // CopyFrom comes last so the pointer takes back what this pass wrote.
    pointer.CopyFrom(data);
}

void PrintPointer(PointerData pointer, PointerVisualData visual)
{
    var reticule = visual.reticuleContainer;
    // Triggers is the type asked about for casting and clicking; line position 1 is the line's end
    // point.
    var text = pointer.IsPointerBlocked(PointerInteractionType.Triggers) ? "blocked, " : "";
    text += pointer.MeaningfullyChangedThisFrame ? "changed" : "unchanged";
    text += visual.lineRenderer.enabled ? $", line ends {visual.lineRenderer.GetPosition(1)}" : ", line hidden";
    text += reticule.activeSelf ? $", reticule at {reticule.transform.position} scale {reticule.transform.localScale.x:F2}" : ", reticule hidden";
    Console.WriteLine($"  {scene.Describe(pointer)}: {text}");
}
