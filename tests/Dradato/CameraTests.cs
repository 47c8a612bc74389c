/*
 * Tests the orbit and panorama scene cameras and the TimeoutController that sends idle and teaser
 * callbacks. Rig resets the engine, the workspace and any loaded config, then builds a CameraRig
 * with a Camera and an OverlayCamera child and adds the component under test. A camera is set
 * either from a NodeCamera built in code or from an XML camera element parsed by Node. Drag holds
 * the mouse with fixed axis values for a number of frames between pointerDown and pointerUp. Tests
 * then run frames until smoothing settles and compare angles and transforms, using Near for
 * vectors.
 */
using System.Collections.Generic;
using System.Xml;
using Dradato.Unity.Components;
using Dradato.Unity.Model.Common;
using Dradato.Unity.Scene;
using Dradato.Unity.Scene.Cam;
using UnityEngine;
using Xunit;
using ZenmeTra.XML.Config;

using static Tests.Dradato.SceneObjects;

namespace Tests.Dradato
{
    /// <summary>An idle screen as a scene holds it: on the idle timeout the orbit spins on its own.</summary>
    public class IdleOrbitStarter : MonoBehaviour, IIdleTimeout, ITeaserTimeout
    {
        /// <summary>
        /// Callbacks are recorded by name in arrival order, so the timeout test can check both
        /// their order and their count.
        /// </summary>
        public List<string> calls = new List<string>();
        /// <summary>
        /// Starting auto orbit here is what lets the timeout test see AutoModeRunning after the
        /// idle timeout.
        /// </summary>
        public void idleTimeoutReached() { calls.Add("idle"); FindObjectOfType<ShowRoomOrbit>().startAutoOrbitMode(); }
        public void idleTimeoutStop() { calls.Add("idle stop"); }
        public void teaserTimeoutReached() { calls.Add("teaser"); }
        public void teaserTimeoutStop() { calls.Add("teaser stop"); }
    }

    public class CameraTests
    {
        static T Rig<T>(out Camera main, out Camera overlay) where T : Component
        {
            Engine.Reset();
            Workspace.Reset();
            // cleanUp runs only when a config is loaded.
            if (XMLConfig.IsAvailable) XMLConfig.Instance.cleanUp();
            GameObject rig = new GameObject("CameraRig");
            main = Child(rig, "Camera").AddComponent<Camera>();
            overlay = Child(rig, "OverlayCamera").AddComponent<Camera>();
            return rig.AddComponent<T>();
        }

        static void Near(Vector3 expected, Vector3 actual)
        {
            // The vectors come out of rotations and smoothing, so they are compared within a
            // distance of 0.01, and the message shows both.
            Assert.True(Vector3.Distance(expected, actual) < 0.01f, expected + " != " + actual);
        }

        static void Drag(AbstractCombinedInputSceneCamera camera, float x, float y, int frames)
        {
            camera.pointerDown();
            // The button and both axes stay set for every frame run, so each frame adds the same
            // drag.
            Input.SetMouseButton(0, true);
            Input.SetAxis("Mouse X", x);
            Input.SetAxis("Mouse Y", y);
            Engine.RunFrames(frames);
            camera.pointerUp();
            Input.SetMouseButton(0, false);
        }

        static NodeCamera Node(string xml)
        {
            XmlDocument doc = new XmlDocument();
            doc.LoadXml(xml);
            // Builds the camera the way content XML would define it, from the document element.
            return new NodeCamera(doc.DocumentElement);
        }

        [Fact]
        public void OrbitTurnsByDragWithinThePitchLimitsZoomsAndLooksAtTheNodeCamerasPoint()
        {
            ShowRoomOrbit orbit = Rig<ShowRoomOrbit>(out Camera main, out Camera overlay);
            Vector3 anchor = new Vector3(1f, 2f, 3f);
            // Distance 5, an angle of 10 and pitch limits -20 to 20 around the anchor;
            // immediateChange places the camera without smoothing.
            orbit.changeCamera(new NodeCamera(NodeCamera.CameraType.Orbit, new NodeTransform(anchor), 5f, 0f, 0f, 10f, -20f, 20f), immediateChange: true);
            Engine.RunFrames(1);
            // An angle of 10 puts the camera at Euler(-10, 0, 0) from the anchor, which is above
            // it, at distance 5.
            Near(anchor + Quaternion.Euler(-10f, 0f, 0f) * Vector3.forward * 5f, main.transform.position);
            // The camera must face the anchor: the offset to the anchor has length 5, so scaling
            // it by 0.2 gives the unit forward vector.
            Near((anchor - main.transform.position) * 0.2f, main.transform.rotation * Vector3.forward);

            Drag(orbit, 3f, 2f, 20);
            // Yaw target 60 is 3 per frame over 20 frames; the pitch target stops at the lower
            // limit of -20.
            Assert.Equal(60f, orbit.yawAngleTarget);
            Assert.Equal(-20f, orbit.pitchAngleTarget);
            // Right after the drag the actual yaw still lags behind its target.
            Assert.InRange(orbit.yawAngle, 1f, 59f);
            orbit.zoom(8f);
            orbit.zoomFoV(40f);
            // 900 frames let the angles, the zoom and the field of view reach their targets.
            Engine.RunFrames(900);
            Assert.Equal(60f, orbit.yawAngle);
            Assert.Equal(-20f, orbit.pitchAngle);
            // Pitch -20 shows up as Euler(20, 60, 0), and zoom(8) as a distance of 8.
            Near(anchor + Quaternion.Euler(20f, 60f, 0f) * Vector3.forward * 8f, main.transform.position);
            // zoomFoV sets the field of view on both the main and the overlay camera.
            Assert.Equal(new[] { 40f, 40f }, new[] { main.fieldOfView, overlay.fieldOfView });

            orbit.startAutoOrbitMode();
            Engine.RunFrames(60);
            // Sixty frames of auto orbit take the yaw from 60 to 90.
            Assert.Equal(90f, orbit.yawAngle, 2);
            // A pointer down ends auto mode.
            orbit.pointerDown();
            Assert.False(orbit.AutoModeRunning);
            Assert.Empty(Engine.Exceptions);
        }

        [Fact]
        public void OrbitTakesTheShortSpinIgnoresDragsOnAFixedCameraAndKeepsSpinningWhenIdle()
        {
            ShowRoomOrbit orbit = Rig<ShowRoomOrbit>(out Camera main, out _);
            // Yaw 350 at distance 5, applied immediately.
            orbit.changeCamera(0f, 350f, 5f, true);
            Engine.RunFrames(1);
            orbit.changeCamera(new NodeCamera(NodeCamera.CameraType.Orbit, new NodeTransform(Vector3.zero, Quaternion.Euler(0f, 10f, 0f)), 5f, 0f, 0f, 0f, -20f, 20f), 0f, true);
            // Turning to a node at yaw 10 sets the target to 370, a 20 degree turn forward rather
            // than 340 degrees back.
            Assert.Equal(370f, orbit.yawAngleTarget);
            Engine.RunFrames(600);
            // Once settled, the yaw reads 10 again rather than 370.
            Assert.Equal(10f, orbit.yawAngle, 2);

            // On a Fixed camera with no transform, dragging leaves the yaw target where it was.
            orbit.changeCamera(new NodeCamera(NodeCamera.CameraType.Fixed, null, 5f), 0f, false, true);
            Drag(orbit, 3f, 2f, 10);
            Assert.Equal(10f, orbit.yawAngleTarget, 2);

            // With isIdleTriggered set, the camera change below keeps auto orbit running instead
            // of ending it.
            orbit.gameObject.AddComponent<TimeoutController>().isIdleTriggered = true;
            orbit.startAutoOrbitMode();
            orbit.changeCamera(new NodeCamera(NodeCamera.CameraType.Orbit, null, 5f), 0f, false, true);
            Assert.True(orbit.AutoModeRunning);
        }

        [Fact]
        public void PanoramaTurnsByDragWithinItsLimitsAtTheNodeCamerasPoint()
        {
            ShowRoomPanorama panorama = Rig<ShowRoomPanorama>(out Camera main, out _);
            // Pitch 5 within -10 to 10 and yaw limits -30 to 30, at position (4, 1, 0), turned 20
            // degrees about y.
            panorama.changeCamera(Node("<camera type='Panorama' angle='5' minAngle='-10' maxAngle='10' yawMin='-30' yawMax='30'>"
                + "<transform><position x='4' y='1' z='0'/><rotation x='0' y='20' z='0'/></transform></camera>"), immediateChange: true);
            Engine.RunFrames(1);
            // The panorama camera sits at the node position and takes the node's yaw of 20.
            Near(new Vector3(4f, 1f, 0f), main.transform.position);
            Assert.Equal(20f, main.transform.rotation.eulerAngles.y, 2);

            // The drag would take both angles beyond their limits; after settling they rest at yaw
            // 30 and pitch 10, and the camera has turned in place without moving.
            Drag(panorama, 2f, -1f, 30);
            Engine.RunFrames(900);
            Assert.Equal(new[] { 30f, 10f }, new[] { panorama.yawAngle, panorama.pitchAngle });
            Near(Quaternion.Euler(10f, 30f, 0f) * Vector3.forward, main.transform.rotation * Vector3.forward);
            Near(new Vector3(4f, 1f, 0f), main.transform.position);

            // A node camera turned slightly left keeps its yaw within the limits.
            panorama.changeCamera(Node("<camera type='Panorama' angle='0' yawMin='-30' yawMax='30'><transform><rotation x='0' y='-10' z='0'/></transform></camera>"), immediateChange: true);
            Engine.RunFrames(1);
            Assert.Equal(-10f, panorama.yawAngle, 2);
        }

        [Fact]
        public void OrbitAndPanoramaTurnTheViewByTheirRotationOffsets()
        {
            ShowRoomOrbit orbit = Rig<ShowRoomOrbit>(out Camera main, out _);
            orbit.changeCamera(Node("<camera type='Orbit' distance='5' angle='0' minAngle='-20' maxAngle='20' offset='15'/>"), immediateChange: true);
            Engine.RunFrames(1);
            // LookRotation(-position) faces the origin; the offset of 15 turns the view further
            // about the camera's own y axis.
            Near(Quaternion.LookRotation(-main.transform.position) * (Quaternion.Euler(0f, 15f, 0f) * Vector3.forward), main.transform.rotation * Vector3.forward);

            // A second rig, so main now refers to the panorama's camera.
            ShowRoomPanorama panorama = Rig<ShowRoomPanorama>(out main, out _);
            panorama.changeCamera(Node("<camera type='Panorama' angle='5' minAngle='-10' maxAngle='10' offset='20'>"
                + "<transform><position x='0' y='0' z='0'/><rotation x='0' y='30' z='0'/></transform></camera>"), immediateChange: true);
            Engine.RunFrames(1);
            // The node's yaw 30 and angle 5 are applied first, then the offset of 20 yaw in the
            // camera's own frame.
            Near(Quaternion.Euler(5f, 30f, 0f) * (Quaternion.Euler(0f, 20f, 0f) * Vector3.forward), main.transform.rotation * Vector3.forward);
            // In this overload the 20 and 10 after the position are the offset's yaw and pitch, as
            // the check with Euler(10, 20, 0) shows.
            panorama.changeCamera(5f, 30f, Vector3.zero, 20f, 10f, -10f, 10f, 0f, 0f, true);
            Engine.RunFrames(1);
            Near(Quaternion.Euler(5f, 30f, 0f) * (Quaternion.Euler(10f, 20f, 0f) * Vector3.forward), main.transform.rotation * Vector3.forward);
        }

        [Fact]
        public void TimeoutControllerTellsTheIdleAndTeaserTimeoutsAndInputStopsThem()
        {
            ShowRoomOrbit orbit = Rig<ShowRoomOrbit>(out _, out _);
            // Both timeouts are set before the controller is added.
            XMLConfig.Instance.UserConfig.IdleTimeout = 1;
            XMLConfig.Instance.UserConfig.TeaserTimeout = 2;
            TimeoutController timeout = orbit.gameObject.AddComponent<TimeoutController>();
            IdleOrbitStarter listener = new GameObject("Idle").AddComponent<IdleOrbitStarter>();
            Engine.RunFrames(50);
            // Mouse movement at frame 50 counts as input: 55 frames later nothing has fired, and
            // after 10 more the idle timeout has.
            Input.mousePosition = new Vector3(5f, 5f, 0f);
            Engine.RunFrames(55);
            Assert.Empty(listener.calls);
            Engine.RunFrames(10);
            Assert.True(timeout.isIdleTriggered);
            // The idle listener has started auto orbit.
            Assert.True(orbit.AutoModeRunning);
            Engine.RunFrames(60);
            // After 60 more frames the teaser timeout has followed the idle one.
            Assert.Equal(new[] { "idle", "teaser" }, listener.calls);

            // A key press stops both, idle first, and clears isIdleTriggered.
            Input.PressKey(KeyCode.Return);
            Engine.RunFrames(1);
            Assert.False(timeout.isIdleTriggered);
            Assert.Equal(new[] { "idle", "teaser", "idle stop", "teaser stop" }, listener.calls);
        }
    }
}
