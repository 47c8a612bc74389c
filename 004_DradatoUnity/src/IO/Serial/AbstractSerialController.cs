/*
 * Base Unity component for a serial device. It opens a System.IO.Ports port on enable, closes it
 * on disable, quit or destroy, and in each Update starts the read coroutine that subclasses supply
 * through readCoroutine. Two static caches are shared by every instance: the port names read from
 * SerialPort.GetPortNames, and the list of ports already claimed. open and close keep that claim
 * list in step so two controllers do not pick the same name. Subclasses call checkTimeout each
 * frame to run a small state machine: it marks a silent device as Error, tries the cached ports
 * one by one while Scanning, and reopens the port when autoReconnect is set.
 */
using Dradato.Unity.Components;
using Dradato.Unity.EditorAttributes;
using System;
using System.Collections;
using System.Collections.Generic;
using System.IO.Ports;
using UnityEngine;
using Dradato.Unity.Debugging;
using ZenmeTra.Logging;

namespace Dradato.Unity.IO.Serial
{
    /// <summary>
    /// Subclasses implement readCoroutine and are expected to set currentConnectionState to Ready
    /// when data arrives. This class sets only Scanning and Error itself; Init is just the field's
    /// default value.
    /// </summary>
    public abstract class AbstractSerialController : AbstractParametrizableComponent
    {
        public enum ConnectionState
        {
            Init, Scanning, Ready, Error
        }

        public enum ReadAndNotifyMode
        {
            Raw, Values, Lines, ValuesAndLines
        }

        public delegate void OnSerialInputChanged();

        /// <summary>
        /// Static, so one subscriber list is shared by all controllers. PepperlFuchsRotaryEncoder
        /// invokes it without saying which instance changed.
        /// </summary>
        public static OnSerialInputChanged delegateSerialInputChanged;

        // static cache
        protected static string[] availableComPorts;

        // static cache
        protected static List<string> portsInUse;

        // Display
        [Header("Available COMs:")]
        [Tooltip("During Playmode this field shows all available COMs on Device")]
        [SerializeField]
        [ReadOnlyInspector]
        private string comPorts = "";

        // Settings
        [Header("Serial Port:")]

        [Tooltip("This port is use by the controller")]
        public string comPortName;

        /// <summary>
        /// Passed to the SerialPort constructor in setup, so a change only takes effect at the next
        /// open.
        /// </summary>
        [Tooltip("Baudrate")]
        public int comSpeed = 9600;

        [Header("States:")]
        [SerializeField]
        [StateInspector]
        protected ConnectionState currentConnectionState;

        [ReadOnlyInspector]
        public bool isCalibrated = false;

        public bool simulate = false;

        /// <summary>
        /// Created anew by setup on each open. close sets it to null once an open port is closed,
        /// and while it is null Update does nothing.
        /// </summary>
        protected SerialPort serialPort;

        // Internal Config
        [Header("Internal Config:")]
        [SerializeField]
        [Tooltip("threshold in seconds")]
        protected float timeoutThreshold = 1f;

        /// <summary>
        /// Seconds since the last reset. checkTimeout adds Time.deltaTime and acts once this
        /// reaches timeoutThreshold; subclasses reset it to 0 when data arrives.
        /// </summary>
        protected float timeoutRunner = 0f;

        /// <summary>
        /// When set, Update reopens a closed port every frame, and checkTimeout reopens the port
        /// after a timeout outside Scanning.
        /// </summary>
        public bool autoReconnect;

        // Input
        public char valueSeparator;

        /// <summary>
        /// Index into the cached port array of the next port checkTimeout tries during a scan;
        /// scanComPorts resets it to 0.
        /// </summary>
        protected int scanIndex = 0;

        /// <summary>
        /// Keeps Update from starting a second read coroutine. The coroutine sets it and close
        /// clears it.
        /// </summary>
        protected bool coroutineIsRunning = false;

        /// <summary>
        /// GetPortNames() always returns the com ports as CAPITAL Stings.
        /// </summary>
        public static string[] AvailableComPorts
        {
            get
            {
                // The cache is filled only on first access and later calls return the same array,
                // so ports attached afterwards do not appear.
                if(availableComPorts == null)
                {
                    availableComPorts = SerialPort.GetPortNames();
                }
                return availableComPorts;
            }
        }

        public bool IsReady
        {
            get
            {
                if (this.currentConnectionState == ConnectionState.Ready) return true;
                else return false;
            }
        }

        public ConnectionState CurrentConnectionState
        {
            get { return this.currentConnectionState; }
        }

        /// <summary>
        /// Fills the shared caches if no other instance has done so yet, then builds the inspector
        /// text. For example, ports COM1 and COM3 give "COM1,COM3".
        /// </summary>
        protected virtual void Awake()
        {
            if(availableComPorts == null)
            {
                availableComPorts = SerialPort.GetPortNames();
            }
            foreach (string port in availableComPorts)
            {
                if (comPorts.Length > 0) comPorts += ",";
                comPorts += port;
            }

            if(portsInUse == null)
            {
                portsInUse = new List<string>();
            }
        }

        protected virtual void Update()
        {
            if (this.serialPort == null) {
                return;
            }
            // in update we only check if port is still open
            // if yes we kickstart data coroutine
            if (!this.serialPort.IsOpen)
            {
                // Falls through to the coroutine start below if open succeeds. In the base class
                // open can throw here, which ends this frame's Update.
                if (this.autoReconnect)
                {
                    this.open();
                }
                else
                {
                    return;
                }
            }
            // kickstart if not already running
            if (!this.coroutineIsRunning) {
                // The coroutine sets coroutineIsRunning itself. A subclass loop that never sets it
                // would be started again on every frame.
                StartCoroutine(readCoroutine());
            }
        }

        /// <summary>
        /// In the base class, an exception from open (every port claimed, or the name already in
        /// use) propagates out of OnEnable.
        /// </summary>
        protected virtual void OnEnable()
        {
            this.open();
        }

        protected virtual void OnDisable()
        {
            this.close();
        }

        public void OnApplicationQuit()
        {
            this.close();
            // close only nulls serialPort when the port was open, so this extra assignment also
            // drops a port that was already closed.
            this.serialPort = null;
        }

        protected virtual void OnDestroy()
        {
            this.close();
            // Same as in OnApplicationQuit: this also drops a SerialPort that close left in place
            // because it was not open.
            this.serialPort = null;
        }

        /// <summary>
        /// Builds a new, unopened SerialPort from comPortName and comSpeed. Subclasses override
        /// this to set framing and timeouts, which take effect because open calls setup before
        /// Open.
        /// </summary>
        protected virtual void setup() {
            string realComPort;
            RuntimePlatform p = Application.platform;
            if (
                (p == RuntimePlatform.WindowsEditor) ||
                (p == RuntimePlatform.WindowsPlayer)
            )
            {
                // On Windows the Win32 device prefix is added, so COM12 becomes \\.\COM12; other
                // platforms use the name as given.
                realComPort = "\\\\.\\" + this.comPortName;
            }
            else
            {
                realComPort = this.comPortName;
            }
            // Create the serial port with basic settings
            this.serialPort = new SerialPort(realComPort, comSpeed);
        }

        /// <summary>
        /// The port name is resolved in this order. An explicit port wins and is stored in
        /// comPortName. With no port and an empty comPortName, the first unclaimed cached port is
        /// used. With no port but a stored comPortName, that name is reused. Example: comPortName
        /// empty, cache [COM1, COM3], COM1 claimed, so open() picks COM3.
        /// </summary>
        public virtual void open(string port = null)
        {
            if (String.IsNullOrEmpty(port) && String.IsNullOrEmpty(this.comPortName))
            {
                port = this.getFirstUnusedPort();
            }

            if (String.IsNullOrEmpty(port) && String.IsNullOrEmpty(this.comPortName))
            {
                throw new Exception("AbstractSerialController.open -- All ports in use!");
            }

            // Only an explicit or auto-picked name is checked here. Reopening the stored
            // comPortName is not checked against the claim list.
            if (portsInUse.Contains(port))
            {
                throw new Exception("AbstractSerialController.open -- " + port + " already in use!");
            }

            if (!String.IsNullOrEmpty(port))
            {
                this.comPortName = port;
            }
            
            this.setup();

            // SerialPort.Open throws if the port cannot be opened, so the claim below is only
            // recorded after a successful open.
            this.serialPort.Open();
            if (!portsInUse.Contains(this.comPortName))
            {
                portsInUse.Add(this.comPortName);
            }

            if (!this.serialPort.IsOpen)
            {
                portsInUse.Remove(this.comPortName);
                throw new System.Exception("AbstractSerialController.open -- " + port + " not opened!");
            }
        }

        /// <summary>
        /// Does nothing for a null or already closed port. Otherwise it releases the claim, clears
        /// the coroutine flag so Update may start a fresh reader, and drops the SerialPort so the
        /// next open builds a new one.
        /// </summary>
        public virtual void close()
        {
            if (this.serialPort == null)
            {
                return;
            }

            if (this.serialPort.IsOpen)
            {
                this.serialPort.Close();
                portsInUse.Remove(this.comPortName);
                
                this.coroutineIsRunning = false;
                this.serialPort = null;
            }
        }

        /// <summary>
        /// Starts a scan: it closes any open port and enters Scanning. The actual tries happen
        /// inside checkTimeout, one port per timeout period.
        /// </summary>
        public virtual void scanComPorts()
        {
            if (ApplicationLogger.hasInstantiated())
            {
                UnityLogger.Instance.info("AbstractSerialController - start scanning...");
            }
            if (this.serialPort != null && this.serialPort.IsOpen)
            { 
                this.close(); 
            }
            this.timeoutRunner = this.timeoutThreshold; // overstep threshold, so we get a checkTimeout routine in the next update

            this.scanIndex = 0;
            this.currentConnectionState = ConnectionState.Scanning;
        }

        // returns false if components is in error sate
        protected bool checkTimeout()
        {
            // Meant to be called once per frame. The timer only advances here, and each time a
            // full timeoutThreshold passes without a reset, one step runs. Example: with a 1 s
            // threshold at 60 fps, about 60 calls accumulate before a step.
            this.timeoutRunner += Time.deltaTime;

            if( this.timeoutRunner >= this.timeoutThreshold)
            {
                this.timeoutRunner = 0.0f;

                // Error and Scanning are left unchanged here, so a timeout during a scan moves on
                // to the next port instead of failing the scan.
                if( (this.currentConnectionState != ConnectionState.Error) && (this.currentConnectionState != ConnectionState.Scanning))
                {
                    if (ApplicationLogger.hasInstantiated())
                    {
                        UnityLogger.Instance.warning("AbstractSerialController - Timeout.");
                    }
                    this.currentConnectionState = ConnectionState.Error;
                }
                
                try
                {
                    // The silent port is closed before any other port is tried or a reconnect is
                    // attempted.
                    if (this.serialPort != null && this.serialPort.IsOpen) { 
                        this.close(); 
                    }

                    if (this.currentConnectionState == ConnectionState.Scanning)
                    {

                        if (ApplicationLogger.hasInstantiated())
                        {
                            UnityLogger.Instance.info("AbstractSerialController - scanning for ports...");
                        }
                        // When every cached port has been tried, the scan ends in Error and
                        // returns false. Example: two cached ports and scanIndex 2.
                        if (this.scanIndex >= availableComPorts.Length)
                        {
                            if (ApplicationLogger.hasInstantiated())
                            {
                                UnityLogger.Instance.warning("AbstractSerialController - scan failed no com ports found or free.");
                            }
                            this.currentConnectionState = ConnectionState.Error;
                            return false;
                        }

                        // Claimed ports are skipped, but scanIndex still advances, so each step
                        // uses up one array slot whether or not it opened a port.
                        if (!portsInUse.Contains(availableComPorts[scanIndex]))
                        {
                            this.open(availableComPorts[scanIndex]);
                        }
                        this.scanIndex += 1;
                    }

                    // Reopens the stored comPortName. The state stays Error until the subclass
                    // sees data and sets Ready.
                    if (this.autoReconnect && (this.currentConnectionState != ConnectionState.Scanning))
                    {
                        if (ApplicationLogger.hasInstantiated())
                        {
                            UnityLogger.Instance.warning("RotaryEncoder - Try reconnecting due timeout...");
                        }
                        this.open();
                    }


                } catch (Exception ex)
                {
                    // Any failure from close or open sets Error and returns false. A running scan
                    // is abandoned, because the state has left Scanning.
                    this.currentConnectionState = ConnectionState.Error;
                    if (ApplicationLogger.hasInstantiated())
                    {
                        UnityLogger.Instance.error("RotaryEncoder - " + ex.Message);
                    }
                    return false;
                }
            }
            return true;
        }

        /// <summary>
        /// Returns the first cached port that is not in the shared claim list, or null when all are
        /// claimed or none exist.
        /// </summary>
        public String getFirstUnusedPort()
        {
            foreach (String port in availableComPorts)
            {
                if (!portsInUse.Contains(port))
                {
                    return port;
                }
            }
            return null;
        }

        /// <summary>
        /// Returns the second unclaimed port in cache order, the only one if just one is free, or
        /// null if none is free. Example: cache [COM1, COM2, COM3] with COM1 claimed gives COM3.
        /// </summary>
        public String getNextUnusedPort()
        {
            String result = null;
            foreach (String port in availableComPorts)
            {
                if (!portsInUse.Contains(port))
                {
                    if (result != null)
                    {
                        return port;
                    }else if(result == null)
                    {
                        result = port;
                    }
                }
            }
            return result;
        }

        /// <summary>
        /// The message is dropped without notice when no port is open; the byte overload below does
        /// the same.
        /// </summary>
        public void write(string message)
        {

            if (this.serialPort != null && this.serialPort.IsOpen)
            {
                this.serialPort.Write(message);
            }
        }
        public void write(byte[] bytes)
        {

            if (this.serialPort != null && this.serialPort.IsOpen)
            {
                this.serialPort.Write(bytes, 0, bytes.Length) ;
            }
        }

        /// <summary>
        /// Appends a bare line feed rather than SerialPort.NewLine.
        /// </summary>
        public void writeLn(string message = "")
        {
            this.write(message + "\n");
        }

        // defining and starting asynchronous routine to read data from serial port, write it into buffer and make it convertable
        // NEVER! do the blocking serial reading inside update() or yield() -> it will lead in a read timeout exception -> and maybe a complete port/driver freeze
        protected abstract IEnumerator readCoroutine();
    }
}
