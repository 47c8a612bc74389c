/*
 * Runs the two rotary encoder controllers against helper processes that the test project builds.
 * PepperlFuchsRotaryEncoder reads a pseudo-terminal whose path the helper prints as its first
 * line, and RotaryEncoderUtilityController talks to a SerialCommunicator helper through its TCP
 * connector. Each test resets the engine and workspace, starts its process, and runs its body
 * inside with, which disables every MonoBehaviour and kills the processes even when an assertion
 * fails. frames paces frames in real time, so timeouts counted in frame time line up with the
 * helpers' real-time answers, and STOP and CONT signals pause and resume a helper to provoke a
 * timeout.
 */
using System;
using System.Diagnostics;
using System.IO;
using System.Reflection;
using System.Threading;
using System.Xml;
using Dradato.Unity.IO.Serial;
using UnityEngine;
using Xunit;
using ZenmeTra.Logging;
using ZenmeTra.XML.Config;

namespace Tests.Dradato
{
    public class RotaryEncoderTests
    {
        private static FieldInfo field(Type type, string name)
        {
            // Only static non-public fields are found; for any other field GetField returns null,
            // and the later SetValue call then throws.
            return type.GetField(name, BindingFlags.NonPublic | BindingFlags.Static);
        }

        // Starts a stand-in that the test project builds (stubs/NAME/bin/<configuration>/...) and reads its first line.
        private static Process start(string name, out string firstLine, string arguments = "")
        {
            // The helper's path mirrors the test output path: a base directory such as
            // .../tests/bin/Debug/ becomes .../stubs/RotaryEncoder/bin/Debug/RotaryEncoder. The
            // base directory ends with a separator, so the name is appended directly.
            string path = AppContext.BaseDirectory.Replace(Path.Combine("tests", "bin"), Path.Combine("stubs", name, "bin")) + name;
            Process process = Process.Start(new ProcessStartInfo(path, arguments) { RedirectStandardOutput = true });
            // ReadLine blocks until the helper writes its first line, so the caller continues only
            // once the helper is up; for the encoder that line is the pseudo-terminal path.
            firstLine = process.StandardOutput.ReadLine();
            return process;
        }

        // Runs the test, then closes every controller (OnDisable) and ends the stand-ins.
        private static void with(Action test, params Process[] standIns)
        {
            try
            {
                test();
            }
            finally
            {
                // Done in finally, so a failed assertion still closes ports and connections;
                // setting enabled to false runs each controller's OnDisable.
                foreach (MonoBehaviour controller in UnityEngine.Object.FindObjectsOfType<MonoBehaviour>()) controller.enabled = false;
                foreach (Process standIn in standIns)
                {
                    // WaitForExit after Kill makes sure the helper has gone before the next test
                    // starts its own.
                    standIn.Kill();
                    standIn.WaitForExit();
                }
            }
        }

        // Frames paced in real time: the devices answer in real time, the controllers count frame time.
        private static void frames(int n)
        {
            for (int i = 0; i < n; i++)
            {
                // About one 60 Hz frame each: Sleep(17) waits at least 17 ms, so frames(70) spans
                // at least 1.19 s, past the 1 s timeout used below.
                Thread.Sleep(17);
                Engine.RunFrames(1);
            }
        }

        // A controller set up as the scene holds it, then activated (Awake, OnEnable opens it).
        private static T add<T>(Action<T> setup) where T : MonoBehaviour
        {
            GameObject go = new GameObject("RotaryEncoder");
            go.SetActive(false);
            T controller = go.AddComponent<T>();
            setup(controller);
            go.SetActive(true);
            return controller;
        }

        private static void signal(Process process, string signal)
        {
            // Runs the system kill command, so this needs a POSIX host; STOP freezes the helper
            // without closing its end, and CONT lets it answer again.
            Process.Start("kill", "-" + signal + " " + process.Id).WaitForExit();
        }

        [Fact]
        public void SerialEncoderReadsFramesCalibratesTimesOutReconnectsAndCloses()
        {
            Engine.Reset();
            Workspace.Reset();
            Process encoder = start("RotaryEncoder", out string pty);
            with(() =>
            {
                XmlDocument xml = new XmlDocument();
                // The param children preset the calibration (uncalibrated, both ends -1) and
                // switchSides; parametrize copies them into the controller's fields, as the
                // assertions below check.
                xml.LoadXml("<device gameObject=\"RotaryEncoder\" dontDestroy=\"true\" serialPort=\"" + pty + "\" className=\"PepperlFuchsRotaryEncoder\">"
                    + "<param name=\"isCalibrated\" value=\"false\"/><param name=\"valueLeft\" value=\"-1\"/>"
                    + "<param name=\"valueRight\" value=\"-1\"/><param name=\"switchSides\" value=\"true\"/></device>");
                ConfigIODevice device = new ConfigIODevice(xml.DocumentElement);
                int changes = 0;
                // The delegate is static, so each test assigns its own; it counts every input
                // change the controller reports.
                AbstractSerialController.delegateSerialInputChanged = () => changes++;
                PepperlFuchsRotaryEncoder controller = add<PepperlFuchsRotaryEncoder>(c =>
                {
                    c.parametrize(device);
                    // The port is set while the object is still inactive, so activation opens the
                    // helper's pseudo-terminal.
                    c.comPortName = device.SerialPort;
                });
                Assert.True(controller.switchSides);
                Assert.Equal(-1, controller.valueLeft);

                frames(10);
                Assert.True(controller.IsReady);
                // The helper answers in real time, so the number of changes within ten frames
                // varies and is checked as a range.
                Assert.InRange(changes, 3, 10);
                double left = controller.Value;
                // calibrateLeft stores the current reading as valueLeft and clears isCalibrated.
                // After ten more frames the reading has moved and lies within 0 to 1000.
                // calibrateRight then stores that reading as valueRight and marks the controller
                // calibrated.
                controller.calibrateLeft();
                Assert.False(controller.isCalibrated);
                frames(10);
                Assert.NotEqual(left, controller.Value);
                Assert.InRange(controller.Value, 0, 1000);
                controller.calibrateRight();
                Assert.True(controller.isCalibrated);
                Assert.Equal((left, controller.Value), (controller.valueLeft, controller.valueRight));

                // the encoder stops answering: after timeoutThreshold (1 s) Error; it answers again: reopened
                controller.autoReconnect = true;
                // With autoReconnect on, a frozen helper drives the controller to Error after 70
                // frames and its value drops to 0. After CONT it is reopened within ten frames and
                // reads again.
                signal(encoder, "STOP");
                frames(70);
                Assert.Equal(AbstractSerialController.ConnectionState.Error, controller.CurrentConnectionState);
                Assert.Equal(0, controller.Value);
                signal(encoder, "CONT");
                frames(10);
                Assert.True(controller.IsReady);
                Assert.NotEqual(0, controller.Value);

                // Disabling closes the port and sets the value to 0; enabling again reopens it and
                // readings return within ten frames.
                controller.enabled = false;
                frames(10);
                Assert.Equal(0, controller.Value);
                controller.enabled = true;
                frames(10);
                Assert.NotEqual(0, controller.Value);
            }, encoder);
        }

        [Fact]
        public void ScanningWalksThePortsUntilOneAnswers()
        {
            Engine.Reset();
            Workspace.Reset();
            Process encoder = start("RotaryEncoder", out string pty);
            with(() =>
            {
                // SerialPort.GetPortNames lists no pseudo-terminals: the port list the controller keeps is set
                FieldInfo ports = field(typeof(AbstractSerialController), "availableComPorts");
                ports.SetValue(null, new[] { "/dev/ttyUSB0" });
                PepperlFuchsRotaryEncoder controller = add<PepperlFuchsRotaryEncoder>(c => { });
                // With only a port that does not answer, the scan ends in Error within 70 frames.
                controller.scanComPorts();
                frames(70);
                Assert.Equal(AbstractSerialController.ConnectionState.Error, controller.CurrentConnectionState);

                ports.SetValue(null, new[] { "/dev/ttyUSB0", pty });
                // Five frames in, the controller is still Scanning; within 70 more it is ready and
                // comPortName holds the port that answered.
                controller.scanComPorts();
                frames(5);
                Assert.Equal(AbstractSerialController.ConnectionState.Scanning, controller.CurrentConnectionState);
                frames(70);
                Assert.True(controller.IsReady);
                Assert.Equal(pty, controller.comPortName);
            }, encoder);
        }

        // Polling and connection of the controller's connector (internal to the library).
        private static bool connector(string method)
        {
            // The factory type is internal, so it is looked up by name in the controller's
            // assembly; DrehgeberConnector is a static property, and the named method must take no
            // arguments and return bool.
            Type factory = typeof(RotaryEncoderUtilityController).Assembly.GetType("Dradato.Unity.IO.TCP.LibTcpSocketFactory");
            object connector = factory.GetProperty("DrehgeberConnector").GetValue(null);
            return (bool)connector.GetType().GetMethod(method).Invoke(connector, null);
        }

        [Fact]
        public void UtilityControllerConnectsPollsCalibratesAndCloses()
        {
            Engine.Reset();
            Workspace.Reset();
            Process utility = start("SerialCommunicator", out string listening);
            with(() =>
            {
                RotaryEncoderUtilityController controller = add<RotaryEncoderUtilityController>(c => { });
                frames(10);
                // After ten frames the controller has connected to the helper and started polling
                // it.
                Assert.True(connector("isConnected") && connector("isPolling"));
                double left = controller.Value;
                controller.calibrateLeft();
                frames(10);
                Assert.NotEqual(left, controller.Value);
                Assert.InRange(controller.Value, 0, 1000);
                controller.calibrateRight();
                Assert.True(controller.isCalibrated);
                Assert.Equal((left, controller.Value), (controller.valueLeft, controller.valueRight));

                // Disabling takes effect at once: no frame runs before the connection, polling and
                // value are checked.
                controller.enabled = false;
                Assert.False(connector("isConnected") || connector("isPolling"));
                Assert.Equal(0, controller.Value);

                // the utility quits while polling
                controller.enabled = true;
                frames(10);
                // The helper is killed mid-poll, and within five frames the connector reports it
                // is no longer connected.
                utility.Kill();
                frames(5);
                Assert.False(connector("isConnected"));
            }, utility);
        }

        [Fact]
        public void AUtilityThatIsNotReadyLeavesTheControllerInError()
        {
            Engine.Reset();
            Workspace.Reset();
            // a utility listening elsewhere (connect fails), then one without an encoder (answers "error")
            foreach (string arguments in new[] { "7078", "7077 --no-encoder" })
            {
                // Each argument set gets its own helper and its own with call, so the first helper
                // is killed before the second one starts.
                Process utility = start("SerialCommunicator", out string listening, arguments);
                with(() =>
                {
                    RotaryEncoderUtilityController controller = add<RotaryEncoderUtilityController>(c => { });
                    frames(5);
                    // In both cases calibrateLeft leaves the controller uncalibrated and its value
                    // at 0.
                    controller.calibrateLeft();
                    Assert.False(controller.isCalibrated);
                    Assert.Equal(0, controller.Value);
                    Assert.False(connector("isConnected") || connector("isPolling"));
                    // This controller's state is read from its private currentConnectionState
                    // field by reflection and compared by enum name.
                    Assert.Equal("Error", controller.GetType().GetField("currentConnectionState", BindingFlags.NonPublic | BindingFlags.Instance).GetValue(controller).ToString());
                }, utility);
            }
        }
    }
}
