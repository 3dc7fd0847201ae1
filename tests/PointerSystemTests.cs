/*
 * Tests PointerSystem end to end through a HostScene. Each test aims a controller pointer with
 * HostScene.Aim, sets controller features or the mouse and cursor, and advances with Frame. It
 * then checks the recorded event strings, the pointer's current state, or its line and reticule.
 * The order in the events list shows the hover rules: one exit comes before the next enter, and
 * further frames on the same target add nothing.
 */
using Meldator.Interaction.Example;
using UnityEngine;
using UnityEngine.XR;
using Xunit;

// The stand-in's scene, input and cursor are static, so tests run one at a time.
[assembly: CollectionBehavior(DisableTestParallelization = true)]

namespace Meldator.Interaction.Tests
{
    /// <summary>
    /// Pointing, clicking, input, the mouse, visuals, handedness and the UI hand-off, each through
    /// PointerSystem as Awake wires it.
    /// </summary>
    public class PointerSystemTests
    {
        /// <summary>
        /// Two frames on the cube give a single enter. Aiming at (-1.8, 0, 3) moves the hit to the
        /// door, so exit Cube must come before enter Door. Aiming up at (0, 1, 0) hits nothing, so
        /// the last two frames add only one exit Door.
        /// </summary>
        [Fact]
        public void PointingRaisesHoverEnterAndExitOncePerChange()
        {
            using var scene = new HostScene();
            HostScene.Aim(scene.Right, new Vector3(0f, 0f, 1f));
            scene.Frame();
            scene.Frame();
            Assert.Same(scene.cube, scene.Right.currentState.targetInteractable);
            HostScene.Aim(scene.Right, new Vector3(-1.8f, 0f, 3f));
            scene.Frame();
            HostScene.Aim(scene.Right, new Vector3(0f, 1f, 0f));
            scene.Frame();
            scene.Frame();
            Assert.Equal(new[]
            {
                "right (Right hand): hover enter Cube", "right (Right hand): hover exit Cube",
                "right (Right hand): hover enter Door", "right (Right hand): hover exit Door",
            }, scene.events);
        }

        /// <summary>
        /// The trigger stays at 0.9 across two frames, yet only one click appears. A click
        /// therefore fires on the press edge, and holding does not repeat it.
        /// </summary>
        [Fact]
        public void ClickOnlyOnTheTriggersDownEdge()
        {
            using var scene = new HostScene();
            HostScene.Aim(scene.Right, new Vector3(0f, 0f, 1f));
            scene.Frame();
            HostScene.RightHand.SetFeatureValue(CommonUsages.trigger, 0.9f);
            scene.Frame();
            scene.Frame();
            Assert.Equal(new[] { "right (Right hand): hover enter Cube", "right (Right hand): click Cube" }, scene.events);
        }

        /// <summary>
        /// One frame turns the right hand's trigger, button and stick into input. The stick value
        /// appears as both joystick and uiScroll, and the left hand's input stays idle, so each
        /// pointer reads only its own device. The input is fetched once and checked again after the
        /// second frame, so the test relies on the same object being updated in place. That frame
        /// shows down lasting one step while held stays true.
        /// </summary>
        [Fact]
        public void ControllerValuesArePolledIntoTheInputEachPhysicsStep()
        {
            using var scene = new HostScene();
            HostScene.RightHand.SetFeatureValue(CommonUsages.trigger, 0.9f);
            HostScene.RightHand.SetFeatureValue(CommonUsages.primaryButton, true);
            HostScene.RightHand.SetFeatureValue(CommonUsages.primary2DAxis, new Vector2(0.5f, -0.25f));
            scene.Frame();
            var input = scene.Right.currentState.input;
            Assert.True(input.trigger.down && input.uiSubmit.down && input.didMeaningfullyChangeThisFrame);
            Assert.Equal("(0.50, -0.25)", input.joystick.ToString());
            Assert.Equal("(0.50, -0.25)", input.uiScroll.ToString());
            Assert.False(scene.Left.currentState.input.trigger.held);
            scene.Frame();
            Assert.True(input.trigger.held && !input.trigger.down);
        }

        /// <summary>
        /// At (320, 240), the stub camera's 640 by 480 screen gives x and y of zero on the near
        /// plane, so the ray runs straight along the camera's forward. Hidden or Locked blocks the
        /// pointer, but Confined does not. When the pointer is blocked it loses the cube and its
        /// line is disabled, and one hover exit takes the count from one to two.
        /// </summary>
        [Theory]
        [InlineData(true, CursorLockMode.None, true)]
        [InlineData(true, CursorLockMode.Confined, true)]
        [InlineData(false, CursorLockMode.None, false)]
        [InlineData(true, CursorLockMode.Locked, false)]
        public void MouseDrivesAPointerThatAHiddenOrLockedCursorBlocks(bool visible, CursorLockMode lockMode, bool active)
        {
            using var scene = new HostScene();
            Input.mousePosition = new Vector3(320f, 240f, 0f);
            scene.Frame();
            scene.Frame();
            Assert.Equal(new[] { "mouse (no hand): hover enter Cube" }, scene.events);
            Cursor.visible = visible;
            Cursor.lockState = lockMode;
            scene.Frame();
            Assert.Equal(active, scene.Mouse.currentState.targetInteractable == scene.cube);
            Assert.Equal(active, scene.collection.editorOnlyMouse.pointerVisualData.lineRenderer.enabled);
            Assert.Equal(active ? 1 : 2, scene.events.Count);
        }

        /// <summary>
        /// With a hit, the line's second point and the reticule both sit at the hit point (0.3, 1,
        /// 2.6). The left pointer hits nothing, so its line still gets an end point while its
        /// reticule is hidden.
        /// </summary>
        [Fact]
        public void VisualsEndAtTheHitOrAShortNoHitLine()
        {
            using var scene = new HostScene();
            HostScene.Aim(scene.Right, new Vector3(0f, 0f, 1f));
            scene.Frame();
            var right = scene.collection.rightController.pointerVisualData;
            var left = scene.collection.leftController.pointerVisualData;
            Assert.Equal("(0.30, 1.00, 2.60)", right.lineRenderer.GetPosition(1).ToString());
            Assert.Equal("(0.30, 1.00, 2.60)", right.reticuleContainer.transform.position.ToString());
            Assert.Equal("(-0.30, 0.87, 0.00)", left.lineRenderer.GetPosition(1).ToString());
            Assert.False(left.reticuleContainer.activeSelf);
        }

        /// <summary>
        /// The mouse pointer has no hand, so the resolver returns false for it instead of giving a
        /// default handedness.
        /// </summary>
        [Fact]
        public void ResolverTellsTheHandOfEachControllerPointer()
        {
            using var scene = new HostScene();
            Assert.True(scene.system.PointerResolver.TryGetPointerInfo(scene.Left.pointerId, out var left));
            Assert.True(scene.system.PointerResolver.TryGetPointerInfo(scene.Right.pointerId, out var right));
            Assert.Equal((Handedness.Left, Handedness.Right), (left.handedness, right.handedness));
            Assert.False(scene.system.PointerResolver.TryGetPointerInfo(scene.Mouse.pointerId, out _));
        }

        /// <summary>
        /// OnFrameFinished straight after a frame makes that state the baseline, so nothing counts
        /// as changed yet. CopyFrom then brings back a UI target (pointerEnter) with its hit
        /// position. On the next frame this clears the 3D target and raises hover exit Cube, and
        /// the line ends at the UI hit (0.3, 1, 1.5) instead of the cube.
        /// </summary>
        [Fact]
        public void UITakesThePointerFromA3DTarget()
        {
            using var scene = new HostScene();
            HostScene.Aim(scene.Right, new Vector3(0f, 0f, 1f));
            scene.Frame();
            scene.Right.OnFrameFinished();
            Assert.False(scene.Right.MeaningfullyChangedThisFrame);

            var eventData = new MeldatorInteractionPointerEventData(null);
            scene.Right.CopyTo(eventData);
            Assert.Equal("(0.30, 1.00, 10.00)", eventData.rayPoints[1].ToString());
            eventData.pointerEnter = scene.Create("Panel", Vector3.zero);
            eventData.pointerCurrentRaycast.worldPosition = new Vector3(0.3f, 1f, 1.5f);
            scene.Right.CopyFrom(eventData);
            scene.Frame();
            Assert.Null(scene.Right.currentState.targetInteractable);
            Assert.Equal(new[] { "right (Right hand): hover enter Cube", "right (Right hand): hover exit Cube" }, scene.events);
            Assert.Equal("(0.30, 1.00, 1.50)", scene.collection.rightController.pointerVisualData.lineRenderer.GetPosition(1).ToString());
        }
    }
}
