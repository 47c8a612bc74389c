/*
 * Unity component that provides a rotary encoder reading obtained over TCP from a separate utility
 * process instead of a serial port. open, called on enable, calls LibTcpSocketFactory's process
 * start, socket init and startup methods, and sets Ready only if the connector reports a
 * connection. While Ready, Update copies the connector's current value every frame. close, called
 * on disable, quit and destroy, shuts the connection down and zeroes the reading and timer.
 * Calibration follows the same rules as the serial encoder.
 */
using UnityEngine;
using System.Collections;
using System.IO.Ports;

using ZenmeTra.XML.Common;
using System;
using System.Collections.Generic;
using Dradato.Unity.EditorAttributes;
using ZenmeTra.Logging;
using Dradato.Unity.Debugging;
using Dradato.Unity.Components;
using Dradato.Unity.IO.TCP;

namespace Dradato.Unity.IO.Serial
{

    public class RotaryEncoderUtilityController : AbstractParametrizableComponent
    {

        /// <summary>
        /// Same members as AbstractSerialController.ConnectionState, but a separate type; values of
        /// the two are not interchangeable.
        /// </summary>
        public enum ConnectionState
        {
            Init, Scanning, Ready, Error
        }
        
        // States
        [Header("States:")]
        [SerializeField]
        [StateInspector]
        protected ConnectionState currentConnectionState;

        [ReadOnlyInspector]
        public bool isCalibrated = false;

        public bool simulate = false;

        protected bool coroutineIsRunning = false;

        // Settings
        [Header("Host IP:")]
        [Tooltip("This host is running the utility, normaly localhost.")]
        public string hostIP;

        [Header("TCP Port:")]
        [Tooltip("This port is use by the controller")]
        public string tcpPortName;

        // Internal Config
        [Header("Internal Config:")]
        [SerializeField]
        [Tooltip("threshold in seconds")]
        protected float timeoutThreshold = 1f;

        // Calibration
        [Header("Calibration:")]
        public double valueLeft = -1;
        public double valueRight = -1;

        public bool switchSides;

        // Input

        private static List<ParamNameTypePair> allowedParams;

        [Header("Input from Device:")]
        [SerializeField]
        [ReadOnlyInspector]
        private double value = 0;

        protected float timeoutRunner = 0f;

        static RotaryEncoderUtilityController()
        {

            if (allowedParams == null) {
                List<ParamNameTypePair> l = new List<ParamNameTypePair>();
                l.Add(
                    new ParamNameTypePair("isCalibrated", "bool")
                );
                l.Add(
                    new ParamNameTypePair("valueLeft", "double")
                );
                l.Add(
                    new ParamNameTypePair("valueRight", "double")
                );
                l.Add(
                    new ParamNameTypePair("switchSides", "bool")
                );
                allowedParams = l;
            }
        }


        public override List<ParamNameTypePair> AllowedParams
        {
            get { return allowedParams; }
        }

        protected virtual void Awake()
        {
            Console.WriteLine("REUC Awake");
        }

        protected virtual void Update()
        {
            Console.WriteLine("REUC Update");
            if (this.currentConnectionState == ConnectionState.Ready)
            {
                // Copies the connector's value each frame while Ready. In any other state, value
                // keeps whatever it held last.
                this.value = LibTcpSocketFactory.DrehgeberConnector.CurrentValue;
            }
        }

        protected virtual void OnEnable()
        {
            Console.WriteLine("REUC OnEnable");
            // The connection starts on enable, so disabling and re-enabling the component shuts it
            // down and connects again.
            this.open();
        }

        protected virtual void OnDisable()
        {
            Console.WriteLine("REUC OnDisable");
            this.close();
        }

        public void OnApplicationQuit()
        {
            Console.WriteLine("REUC OnApplicationQuit");
            this.close();
        }

        protected virtual void OnDestroy()
        {
            Console.WriteLine("REUC OnDestroy");
            this.close();
        }

        /// <summary>
        /// parametrize the serial controller from the xml setup
        /// </summary>
        /// <param name="apc">xml setup info/param for this instance from scene.xml</param>
        public override void parametrize(AbstractParametrizableClass apc)
        {
            base.parametrize(apc);
        }

        #region PUBLIC

        protected void setup() {

        }

        /// <summary>
        /// Works like the serial encoder: it captures only while Ready, and isCalibrated turns true
        /// once neither side is -1.
        /// </summary>
        public void calibrateLeft()
        {
            if (this.currentConnectionState != ConnectionState.Ready)
            {
                return;
            }
            valueLeft = value;
            if (valueLeft != -1 && valueRight != -1)
            {
                isCalibrated = true;
            }
        }

        public void calibrateRight()
        {
            if (this.currentConnectionState != ConnectionState.Ready)
            {
                return;
            }
            valueRight = value;
            if (valueLeft != -1 && valueRight != -1)
            {
                isCalibrated = true;
            }
        }

        public double Value
        {
            get { return value; }
        }

        /// <summary>
        /// The state is decided right after the socket step, and the startup call still runs
        /// afterwards. Any exception from the factory calls or the connection check leaves the
        /// component in Error.
        /// </summary>
        public void open(string port = null)
        {
            try
            {
                if (ApplicationLogger.hasInstantiated())
                {
                    UnityLogger.Instance.verbose("Initializing RotaryEncoderUtility connection ");
                }
                LibTcpSocketFactory.startDrehgeberUtilityProcess();
                LibTcpSocketFactory.initNewDrehgeberSocket();
                // Ready depends only on isConnected at this moment, before the startup call below.
                this.currentConnectionState = LibTcpSocketFactory.DrehgeberConnector.isConnected() ? ConnectionState.Ready : ConnectionState.Error;

                LibTcpSocketFactory.internalCalibrationAndStartup();

            } 
            catch (Exception ex)
            {
                this.currentConnectionState = ConnectionState.Error;
                if (ApplicationLogger.hasInstantiated())
                {
                    UnityLogger.Instance.error("RotaryEncoderUtility - " + ex.Message);
                }
            }
            
        }

        /// <summary>
        /// Called from OnDisable, OnApplicationQuit and OnDestroy, so shutdownConnection can run
        /// more than once in a component's life. The state is not changed here.
        /// </summary>
        public void close()
        {
            LibTcpSocketFactory.shutdownConnection();
            this.value = 0;
            this.timeoutRunner = 0;

            if (ApplicationLogger.hasInstantiated())
            {
                UnityLogger.Instance.info("RotaryEncoderUtility - close() ");
            }
            
        }

        protected IEnumerator readCoroutine()
        {
            yield return null;
        }
        
        #endregion


    }

}
