/*
 * Drives the asset camera controllers with frames of wheel and two-finger input, then checks the
 * orbit's radius target, the explosion time and the field of view they leave behind. Asset builds
 * a fresh scene for each test and keeps its orbit in the shared static field that the tests read.
 * Wheel and Pinch clear their input afterwards, so later frames run without it.
 */
using Dradato.Unity.Components;
using Dradato.Unity.Model.Common;
using Dradato.Unity.Scene.Cam;
using UnityEngine;
using Xunit;
using ZenmeTra.XML.Config;

namespace Tests.Dradato
{
    public class ControllerTests
    {
        static ShowRoomOrbit orbit;

        // The showroom camera and an asset with the controller, its animator and the CAM_Curve child.
        static T Asset<T>(NodeCamera camera, bool config = false) where T : AbstractAssetController
        {
            Engine.Reset();
            Workspace.Reset();
            // A loaded config is cleaned up first. With config set, the test fails unless the
            // config then reads back a zoom speed multiplier of 1.25.
            if (XMLConfig.IsAvailable) XMLConfig.Instance.cleanUp();
            if (config) Assert.Equal(1.25f, XMLConfig.Instance.Input.ZoomSpeedMultiplier);
            GameObject rig = new GameObject("CameraRig");
            SceneObjects.Child(rig, "Camera").AddComponent<Camera>();
            orbit = rig.AddComponent<ShowRoomOrbit>();
            GameObject asset = new GameObject("Pump");
            SceneObjects.Child(asset, "CAM_Curve");
            asset.AddComponent<Animator>();
            T controller = asset.AddComponent<T>();
            controller.SceneCameraBehaviour = orbit;
            controller.CameraDef = camera;
            return controller;
        }

        static void Wheel(float value, int frames)
        {
            Input.SetAxis("Mouse ScrollWheel", value);
            Engine.RunFrames(frames);
            Input.SetAxis("Mouse ScrollWheel", 0f);
        }

        // Two fingers: the second one lands `from` pixels beside the first, then moves to `to`.
        static void Pinch(float from, float to)
        {
            Engine.RunFrames(1);
            // Both fingers share y = 500, so their spread is exactly `from` pixels; only the
            // second finger changes phase.
            Input.SetTouches(new Touch { position = new Vector2(900f, 500f) }, new Touch { position = new Vector2(900f + from, 500f), phase = TouchPhase.Began });
            Engine.RunFrames(1);
            Input.SetTouches(new Touch { position = new Vector2(900f, 500f) }, new Touch { position = new Vector2(900f + to, 500f), phase = TouchPhase.Moved });
            Engine.RunFrames(1);
            Input.SetTouches();
        }

        [Fact]
        public void RotationControllerZoomsTheSceneCameraByWheelAndPinchWithinItsDistances()
        {
            RotationController controller = Asset<RotationController>(new NodeCamera(NodeCamera.CameraType.Orbit, null, 8f, 4f));
            Engine.RunFrames(1);
            // The expected targets imply 0.2 per wheel frame: ten frames at 1 take 8 to 6, and
            // later two frames at -1 take 4 to 4.4.
            Wheel(1f, 10);
            Assert.Equal(6f, orbit.radiusTarget, 3);
            // A pinch opening by 60 pixels brings the target to 4, the lower distance. The wheel
            // frames that follow cannot push it below that.
            Pinch(100f, 160f);
            Assert.Equal(4f, orbit.radiusTarget, 3);
            Wheel(1f, 3);
            Assert.Equal(4f, orbit.radiusTarget, 3);
            Wheel(-1f, 2);
            Assert.Equal(4.4f, orbit.radiusTarget, 3);
            controller.resetCamera();
            Assert.Equal(8f, orbit.radiusTarget, 3);
        }

        [Fact]
        public void ExplosionControllerScrubsAndPlaysTheExplosionAndZoomsAlongTheCamCurve()
        {
            ExplosionController controller = Asset<ExplosionController>(new NodeCamera(NodeCamera.CameraType.Orbit, null, 4f, 0f, 8f));
            Animator animator = controller.GetComponent<Animator>();
            Engine.RunFrames(1);
            Wheel(1f, 10);
            Engine.RunFrames(30);
            Assert.Equal(0.5f, controller.TargetAnimationTime, 3);
            Assert.Equal(0.5f, animator.GetCurrentAnimatorStateInfo(0).normalizedTime, 3);
            Assert.Equal("expl", animator.State);

            // Moving the CAM_Curve child sets the radius. The expected 5 matches 4 + 0.25 × (8 −
            // 4), with 4 and 8 taken from the camera definition.
            controller.transform.Find("CAM_Curve").localPosition = new Vector3(0f, 0f, 0.25f);
            Engine.RunFrames(1);
            Assert.Equal(5f, orbit.radiusTarget, 3);

            // Five frames in, the reverse play is still running. Thirty frames later it has
            // stopped at time 0 with the animator's speed at 0.
            controller.reverseAnimation();
            Engine.RunFrames(5);
            Assert.True(controller.IsExploding);
            Engine.RunFrames(30);
            Assert.False(controller.IsExploding);
            Assert.Equal(0f, animator.speed);
            Assert.Equal(0f, controller.CurrentAnimationTime, 3);

            controller.startAnimation();
            Engine.RunFrames(30);
            Assert.Equal(1f, controller.CurrentAnimationTime, 3);
            // A pinch closing by 240 pixels lowers the target from the fully played 1 to 0.5.
            Pinch(340f, 100f);
            Assert.Equal(0.5f, controller.TargetAnimationTime, 3);

            // resetAnimation plays the explosion forward at animationSpeed from where it is and stops at its end.
            controller.resetAnimation();
            Engine.RunFrames(30);
            Assert.False(controller.IsExploding);
            Assert.Equal(1f, controller.TargetAnimationTime);
            Assert.Empty(Engine.Exceptions);
        }

        [Fact]
        public void ExplosionControllerTakesTheConfigsZoomSpeedAndTouchTolerance()
        {
            ExplosionController controller = Asset<ExplosionController>(new NodeCamera(NodeCamera.CameraType.Orbit, null, 4f, 0f, 8f), true);
            Engine.RunFrames(1);
            // With the config loaded, a pinch that starts 18 pixels apart leaves the target at 0,
            // while the same 240-pixel opening from 19 pixels sets 0.5. The 10-pixel close that
            // follows leaves it unchanged.
            Pinch(18f, 258f);
            Assert.Equal(0f, controller.TargetAnimationTime);
            Pinch(19f, 259f);
            Assert.Equal(0.5f, controller.TargetAnimationTime, 3);
            Pinch(19f, 9f);
            Assert.Equal(0.5f, controller.TargetAnimationTime, 3);
        }

        [Fact]
        public void ExplZoomCombinedControllerWaitsForTheBlendThenScrubsOrZooms()
        {
            ExplZoomCombinedController controller = Asset<ExplZoomCombinedController>(new NodeCamera(NodeCamera.CameraType.Orbit, null, 4f, 0f, 8f));
            Camera camera = orbit.GetComponentInChildren<Camera>();
            new GameObject("Blend").AddComponent<BlendController>().blendTime = 0.5f;
            controller.MinFoV = 30f;
            Engine.RunFrames(1);
            // The animator is set running here. Twenty wheel frames later its speed is 0 and the
            // target time is still -1, so the wheel has not scrubbed.
            controller.animator.speed = 1f;
            Wheel(1f, 20);
            Assert.Equal(0f, controller.animator.speed);
            Assert.Equal(-1f, controller.TargetAnimationTime);

            // Suppose frames last 1/60 s, as the 60 FPS read after a reset in the debug display
            // test suggests. Then the 0.5 s blend spans 30 frames: it is still on after 21 frames
            // and over after 41. At that point two wheel frames give 0.1, the same 0.05 per frame
            // seen in the explosion test.
            Engine.RunFrames(20);
            Wheel(1f, 2);
            Assert.Equal(0.1f, controller.TargetAnimationTime, 3);
            // With explosion mode off, the wheel zooms instead. Ten frames take the field of view
            // from 60 to 46.5 and leave the target time at 0.1.
            controller.IsExplosionMode = false;
            Wheel(1f, 10);
            Assert.Equal(0.1f, controller.TargetAnimationTime, 3);
            Assert.Equal(46.5f, camera.fieldOfView, 3);
            controller.resetZoom();
            Assert.Equal(60f, camera.fieldOfView);
        }
    }
}
