/*
 * Tests single rules one at a time. Hit choice is fed by hand through SetHits, so no raycast runs.
 * The button and meaningful-change tests need no HostScene at all, while the sphere and reticule
 * tests step a HostScene with Frame after changing one setting. The expected values trace
 * thresholds and distances, so changing a limit in the rules means updating these numbers.
 */
using Meldator.Interaction.Example;
using UnityEngine;
using Xunit;

namespace Meldator.Interaction.Tests
{
    /// <summary>
    /// The rules that pointing, input, visuals and the change check rest on.
    /// </summary>
    public class RuleTests
    {
        /// <summary>
        /// Fills the pointer's own hit array from index zero and then sets the count, so only the
        /// count tells how many entries are current. Every hit lies at x 0.3, y 1, so z alone
        /// orders the hits by distance.
        /// </summary>
        private static void SetHits(PointerData pointer, params (Collider collider, float z)[] hits)
        {
            for (var index = 0; index < hits.Length; index++)
            {
                pointer.currentState.raycastHits[index] = new RaycastHit { collider = hits[index].collider, point = new Vector3(0.3f, 1f, hits[index].z) };
            }
            pointer.currentState.raycastHitCount = hits.Length;
        }

        /// <summary>
        /// In the first set the wall at z 1 is nearest but is passed over, and the door at 1.5
        /// beats the cube at 2.5. In the second set the plain object at 2 is on the interactable
        /// layer but carries no interactable, and the result is false. So the nearest hit on the
        /// layer decides, and the cube behind it is not taken.
        /// </summary>
        [Fact]
        public void ProcessorTakesTheNearestHitOnAnInteractableLayer()
        {
            using var scene = new HostScene();
            var processor = new ClosestToPointerRaycastResultProcessor().Start();
            var wall = scene.Create("Wall", Vector3.zero).AddComponent<SphereCollider>();
            var plainObject = scene.Create("Plain", Vector3.zero);
            plainObject.layer = HostScene.InteractableLayer;
            var plain = plainObject.AddComponent<SphereCollider>();

            SetHits(scene.Right, (scene.cubeCollider, 2.5f), (scene.doorCollider, 1.5f), (plain, 3f), (wall, 1f));
            Assert.True(processor.TryGetBestInteractable(scene.Right, out var interactable, out var hit));
            Assert.Same(scene.door, interactable);
            Assert.Same(scene.doorCollider, hit.collider);

            SetHits(scene.Right, (scene.cubeCollider, 2.5f), (plain, 2f));
            Assert.False(processor.TryGetBestInteractable(scene.Right, out interactable, out _));
            Assert.Null(interactable);
        }

        /// <summary>
        /// UpdateState returns whether down, held or up changed. 0.5 leaves everything off because
        /// the threshold is strict. 0.6 sets down and held, and 0.7 only clears down. 0.8 changes
        /// nothing and returns false. 0.5 releases and sets up, and 0 clears up.
        /// </summary>
        [Fact]
        public void AxisButtonHasAStrictThresholdAndOneUpdateEdges()
        {
            var button = new InputAxisToButton();
            Assert.False(button.UpdateState(0.5f));
            Assert.True(button.UpdateState(0.6f));
            Assert.True(button.down && button.held);
            Assert.True(button.UpdateState(0.7f));
            Assert.False(button.down);
            Assert.False(button.UpdateState(0.8f));
            Assert.True(button.UpdateState(0.5f));
            Assert.True(button.up && !button.held);
            Assert.True(button.UpdateState(0f));
            Assert.False(button.up);
        }

        /// <summary>
        /// From (1.1, 1, 0), looking along z, the thin ray misses the cube. With the sphere shape
        /// the pointer reaches it on the next Frame, with no other setup.
        /// </summary>
        [Fact]
        public void SphereShapeHitsWhatTheRayPassesBy()
        {
            using var scene = new HostScene();
            scene.Right.transform.SetPositionAndRotation(new Vector3(1.1f, 1f, 0f), Quaternion.identity);
            scene.Frame();
            Assert.Null(scene.Right.currentState.targetInteractable);
            scene.Right.shape = PointerData.Shape.Sphere;
            scene.Frame();
            Assert.Same(scene.cube, scene.Right.currentState.targetInteractable);
        }

        /// <summary>
        /// The hit is 2.6 away. The default limit lies beyond that, so the scale stays 1. With the
        /// limit at 2 the scale is 1 + 2.6 × 2.6 × 0.001 ≈ 1.0068, so the growth uses the whole
        /// squared distance, not the part past the limit. Aiming down at (0, -1, 0) hits nothing,
        /// which turns off both the line and the reticule.
        /// </summary>
        [Fact]
        public void ReticuleGrowsWithSquaredDistanceBeyondItsLimitAndNoHitHidesTheLine()
        {
            using var scene = new HostScene();
            var visual = scene.collection.rightController.pointerVisualData;
            HostScene.Aim(scene.Right, new Vector3(0f, 0f, 1f));
            scene.Frame();
            Assert.Equal(1f, visual.reticuleContainer.transform.localScale.x);
            visual.scaleBeyondDistance = 2f;
            scene.Frame();
            Assert.Equal(1f + 2.6f * 2.6f * 0.001f, visual.reticuleContainer.transform.localScale.x, 4);
            HostScene.Aim(scene.Right, new Vector3(0f, -1f, 0f));
            scene.Frame();
            Assert.False(visual.lineRenderer.enabled || visual.reticuleContainer.activeSelf);
        }

        /// <summary>
        /// state keeps pointing at currentState after each OnFrameFinished, so the finished frame
        /// is copied into lastState rather than swapped with it. Traced cuts: an origin move of
        /// 0.0009 does not count and 0.0011 does. A direction tilt of 0.001 in x does not count and
        /// 0.002 does, and a uiScroll of 0.09 does not while 0.11 does. A hit count that differs
        /// from lastState counts even with no movement.
        /// </summary>
        [Fact]
        public void MeaningfulChangeHasThresholdsAndIsMeasuredFromTheLastFinishedFrame()
        {
            var pointer = new GameObject("Pointer").AddComponent<PointerData>().Setup(0);
            var state = pointer.currentState;
            state.rayDirection = Vector3.forward;
            Assert.True(pointer.MeaningfullyChangedThisFrame);
            pointer.OnFrameFinished();
            Assert.False(pointer.MeaningfullyChangedThisFrame);

            state.rayOrigin = new Vector3(0.0009f, 0f, 0f);
            Assert.False(pointer.MeaningfullyChangedThisFrame);
            state.rayOrigin = new Vector3(0.0011f, 0f, 0f);
            Assert.True(pointer.MeaningfullyChangedThisFrame);
            pointer.OnFrameFinished();

            state.rayDirection = new Vector3(0.001f, 0f, 1f).normalized;
            Assert.False(pointer.MeaningfullyChangedThisFrame);
            state.rayDirection = new Vector3(0.002f, 0f, 1f).normalized;
            Assert.True(pointer.MeaningfullyChangedThisFrame);
            pointer.OnFrameFinished();

            state.input.uiScroll = new Vector2(0.09f, 0f);
            Assert.False(pointer.MeaningfullyChangedThisFrame);
            state.input.uiScroll = new Vector2(0.11f, 0f);
            Assert.True(pointer.MeaningfullyChangedThisFrame);
            state.input.uiScroll = Vector2.zero;

            pointer.lastState.raycastHitCount = 1;
            Assert.True(pointer.MeaningfullyChangedThisFrame);
        }
    }
}
