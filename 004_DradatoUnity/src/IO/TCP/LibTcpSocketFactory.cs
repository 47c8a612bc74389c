/*
 * Keeps one shared TCP connector to localhost port 7077 in static state, and can launch the
 * SerialCommunicator executable when no process with that name prefix is running. The connector
 * must be created by initNewDrehgeberSocket before Startup or internalCalibrationAndStartup is
 * called, because both use it without a null check. shutdownConnection accepts a missing
 * connector. UtilMin and UtilMax are separate settings whose difference is cached in DeltaMinMax.
 */
using System.Diagnostics;
using Dradato.Unity.Debugging;

namespace Dradato.Unity.IO.TCP {

    class LibTcpSocketFactory {

        private static TCPSocketConnector drehgeberConnector;

        private static int utilMin = 0;
        private static int utilMax;
        /// <summary>
        /// Both setters recompute this, so it is always utilMax - utilMin whichever was set last.
        /// Setting UtilMin = 100 and then UtilMax = 900 gives 800; before either is set it is 0.
        /// </summary>
        private static int deltaMinMax = 0;

        private static readonly bool wasStarted = false;

        public static int UtilMin {
            get {return utilMin;}
            set {
                utilMin = value;
                deltaMinMax = utilMax - utilMin;
            }
        }

        public static int UtilMax {
            get { return utilMax; }
            set {
                utilMax = value;
                deltaMinMax = utilMax - utilMin;
            }
        }

        public static int DeltaMinMax {
            get { return deltaMinMax; }
        }

        public static bool WasStarted {
            get { return wasStarted; }
        }

        public static TCPSocketConnector DrehgeberConnector {
            get { return drehgeberConnector; }
        }

        public static void startDrehgeberUtilityProcess() {
            Process[] processList = Process.GetProcesses();

            bool isStarted = false;
            foreach (Process p in processList) {
                // Matches by prefix after trimming, so any process whose name starts with
                // SerialCommunicator counts as already running.
                if (p.ProcessName.Trim().StartsWith("SerialCommunicator")) {
                    isStarted = true;
                    break;
                }
            }
            if (!isStarted) {
                UnityLogger.Instance.info("Drehgeber Connector - starting SerialCommunicator");
                Process p = new Process();
                // The path is relative, so where the executable is found depends on the directory
                // the application runs from.
                ProcessStartInfo startInfo = new ProcessStartInfo {
                    FileName = @"DATA\DrehgeberUtility\SerialCommunicator.exe",
                    WindowStyle = ProcessWindowStyle.Hidden
                };
                p.StartInfo = startInfo;

                // A false result only gets logged here; nothing retries the start.
                if (!p.Start()) {
                    UnityLogger.Instance.error("Drehgeber Connector - Cannot start SerialCommunicator");
                }
            }
            else {
                UnityLogger.Instance.info("Drehgeber Connector - SerialCommunicator already running");
            }
        }

        /// <summary>
        /// Starts polling on the connector.
        /// </summary>
        public static void Startup() {
            drehgeberConnector.startPolling();
        }

        /// <summary>
        /// create a new socket-connection and connect it to the server.
        /// </summary>
        /// <returns></returns>
        public static TCPSocketConnector initNewDrehgeberSocket() {
            // Each call builds a fresh connector and replaces the stored one, so an earlier
            // instance is no longer reachable through DrehgeberConnector.
            drehgeberConnector = new TCPSocketConnector("localhost", 7077);
            drehgeberConnector.connect();
            return drehgeberConnector;
        }
        /// <summary>
        /// Shutdown all sockets.
        /// </summary>
        public static void shutdownConnection() {
            // Returns early when no connector was ever created. Otherwise polling is stopped
            // before disconnecting, and each step runs only while its state is active.
            if (drehgeberConnector == null) return;

            if (drehgeberConnector.isPolling()) {
                drehgeberConnector.stopPolling();
            }
            if (drehgeberConnector.isConnected()) {
                drehgeberConnector.disconnect();
            }
        }

        /// <summary>
        /// Starts polling on the connector.
        /// </summary>
        public static void internalCalibrationAndStartup() {
           drehgeberConnector.startPolling();
        }
    }
}
