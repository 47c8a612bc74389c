/*
 * Serial controller for a rotary encoder that answers one reading per request. After the port
 * opens with 7-bit even-parity framing, a fixed request message is sent. The read coroutine
 * collects each reply between a start byte and an end byte, and readValue parses the number, marks
 * the controller Ready, notifies listeners and sends the next request. Update runs the inherited
 * checkTimeout first, so a device that stays silent for timeoutThreshold is closed and flagged
 * Error, and the base Update then reopens it or restarts the reader. The calibration fields store
 * two readings taken while Ready and are also listed as settable parameters.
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

namespace Dradato.Unity.IO.Serial
{

    public class PepperlFuchsRotaryEncoder : AbstractSerialController
    {
        /// <summary>
        /// Parameter names and type names that parametrize may set, shared by all instances and
        /// filled once by the static constructor.
        /// </summary>
        private static List<ParamNameTypePair> allowedParams;

        /// <summary>
        /// Text of the reply currently being received. It is reset on the start byte and consumed
        /// by readValue.
        /// </summary>
        private string buffer;

        // Calibration
        [Header("Calibration:")]
        public double valueLeft = -1;
        /// <summary>
        /// -1 means a side is not captured yet. calibrateLeft and calibrateRight set isCalibrated
        /// only once neither value is -1.
        /// </summary>
        public double valueRight = -1;

        public bool switchSides;

        // Input
        [Header("Input from Device:")]
        [SerializeField]
        [ReadOnlyInspector]
        private double value = 0;

        static PepperlFuchsRotaryEncoder()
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

        /// <summary>
        /// Sent after each successful open and after each parsed reply, so readings arrive one per
        /// request.
        /// </summary>
        private byte[] defaultMessage = new byte[6] {
            0x04, //EOT -> end of transmission - for wakeup and prepare for command set
            0x31, 0x31, 0x3A, 0x38, //command set
            0x05 //ENQ -> end of command set
        };

        protected override void Awake()
        {
            base.Awake();
            // Set after base.Awake, so it overrides any inspector value. readValue uses it to find
            // where the number starts.
            this.valueSeparator = '+';
        }

        protected override void Update()
        {
            // checkTimeout runs before base.Update, so a timed-out port is closed, and possibly
            // reopened, before Update decides whether to start a reader.
            this.checkTimeout();

            base.Update();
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

        /// <summary>
        /// base.open calls setup before Open, so this framing applies to the new port. The 1000 ms
        /// timeouts bound blocking reads and writes.
        /// </summary>
        protected override void setup() {
            base.setup();
            serialPort.DataBits = 7;
            serialPort.Parity = Parity.Even;
            serialPort.StopBits = StopBits.One;
            serialPort.Handshake = Handshake.None;
            serialPort.RtsEnable = false;
            serialPort.DtrEnable = false;
            serialPort.ReadBufferSize = 1024;
            serialPort.WriteBufferSize = 100;
            serialPort.WriteTimeout = 1000;
            serialPort.ReadTimeout = 1000;

            if (ApplicationLogger.hasInstantiated())
            {
                UnityLogger.Instance.log(
                    ApplicationLogger.DebugLevel.Normal,
                    "Pepperl und Fuchs - Rotary Encoder setup:" +
                    "\n - <b>Port: " + this.comPortName + "</b>" +
                    "\n - Baud Rate: " + serialPort.BaudRate + 
                    "\n - Data Bits: " + serialPort.DataBits
                );
            }
        }

        public void calibrateLeft()
        {
            if (this.currentConnectionState != ConnectionState.Ready)
            {
                return;
            }
            // Takes the latest reading; the Ready check keeps a value from a dead connection from
            // being stored.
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
        /// Wraps the base open so failures (all ports claimed, port in use, driver error) are
        /// logged instead of thrown. The connection state is not changed here, so checkTimeout
        /// handles a failed open later.
        /// </summary>
        public override void open(string port = null)
        {
            try
            {
                base.open(port);

                if (this.serialPort.IsOpen)
                {
                    if (ApplicationLogger.hasInstantiated())
                    {
                        UnityLogger.Instance.info("RotaryEncoder - open() serial port: "+ this.comPortName);
                    }

                    // flush old/initial data
                    serialPort.DiscardInBuffer();
                    serialPort.DiscardOutBuffer();

                    // start sequence -> datastream
                    this.write(this.defaultMessage);

                    // reset runner
                    this.timeoutRunner = 0;
                }
            }
            catch (Exception ex)
            {
                
                if (ApplicationLogger.hasInstantiated())
                {
                    UnityLogger.Instance.error("RotaryEncoder - " + ex.Message);
                }

            }
        }

        // first check inherits from AbstractSerial
        public override void close()
        {
            // Same open check as the base, so the reading and timer are reset only when a port was
            // actually closed. value stays 0 until a new reply is parsed.
            if (this.serialPort == null)
            {
                return;
            }

            if (this.serialPort.IsOpen)
            { 
                base.close();
                this.value = 0;
                this.timeoutRunner = 0;

                if (ApplicationLogger.hasInstantiated())
                {
                    UnityLogger.Instance.info("RotaryEncoder - close() serial port: " + this.comPortName);
                }
            }
        }

        /// <summary>
        /// Polls the port every 10 ms. It reads only BytesToRead bytes, so Read does not wait for
        /// data. The loop ends when the port is closed or nulled, or when the component is
        /// disabled, and it clears coroutineIsRunning so Update can start a new reader.
        /// </summary>
        protected override IEnumerator readCoroutine()
        {
            if (ApplicationLogger.hasInstantiated())
            {
                UnityLogger.Instance.verbose("Start listening on com port: " + this.comPortName);
            }

            while (this.serialPort != null && this.serialPort.IsOpen)
            {
                if (!enabled)
                {
                    if (ApplicationLogger.hasInstantiated())
                    {
                        UnityLogger.Instance.debug("behaviour not enabled, stopping coroutine");
                    }
                    this.coroutineIsRunning = false;
                    yield break;
                }
                this.coroutineIsRunning = true;
                try
                {
                    // BytesToRead may be 0. An empty array is then read and this tick does
                    // nothing.
                    int b = this.serialPort.BytesToRead;
                    byte[] ba = new byte[b];
                    this.serialPort.Read(ba, 0, b);
                    for(int i = 0; i < ba.Length; i++)
                    {

                        // Byte 0x02 starts a new reply and discards any partial text. Byte 0x03
                        // ends the reply and hands the text to readValue. Every other byte is
                        // appended.
                        if(ba[i] == 0x02)
                        {
                            buffer = "";
                            continue;
                        }
                        else if(ba[i] == 0x03)
                        {
                            this.readValue();
                            continue;
                        }
                        // Each byte becomes one char with the same code.
                        buffer += Convert.ToChar(ba[i]).ToString();
                    }

                }
                // catches the timeout exception
                catch (TimeoutException)
                {
                    // A timeout leaves the loop, so the flag below is cleared and the next Update
                    // restarts the reader.
                    break;
                }
                // port was closed during fread
                catch (System.IO.IOException e)
                {
                    if (ApplicationLogger.hasInstantiated())
                    {
                        UnityLogger.Instance.error("AbstractSerialController - IOException: "+e.Message);
                    }
                    // close sets serialPort to null, so the while condition fails after the yield.
                    this.close();
                }
                catch (Exception ex)
                {
                    // some kind of data error
                    if (ApplicationLogger.hasInstantiated())
                    {
                        UnityLogger.Instance.error("AbstractSerialController - Exception: " + ex.Message);
                    }
                }

                yield return new WaitForSeconds(0.01f);
            }
            
            this.coroutineIsRunning = false;
        }

        #endregion



        #region PRIVATE

        /// <summary>
        /// Keeps the text from the last separator to the end and parses it as a double. Example:
        /// buffer "12+00345" becomes "+00345", which parses to 345. A reply with no separator makes
        /// Substring throw, which ends in Error.
        /// </summary>
        private void readValue()
        {
            try
            {
                int ind = this.buffer.LastIndexOf(this.valueSeparator);
                int length = this.buffer.Length;
                this.buffer = this.buffer.Substring(ind, length - ind);
                double result = Convert.ToDouble(this.buffer);

                // Listeners and the state are touched only when the number changes. The value
                // stored is the absolute value of the reading.
                if (result != this.value)
                {
                    this.value = Math.Abs(result);
                    if (AbstractSerialController.delegateSerialInputChanged != null)
                    {
                        AbstractSerialController.delegateSerialInputChanged();
                    }
                    if (this.currentConnectionState == ConnectionState.Scanning && ApplicationLogger.hasInstantiated())
                    {
                        UnityLogger.Instance.info("Port scan finished. Port found: " + this.comPortName);
                    }
                    // Ready is set only here, so a scan ends on the first port whose reply differs
                    // from the stored value. That value is 0 right after an open that followed a
                    // close.
                    this.currentConnectionState = ConnectionState.Ready;

                }
                // Resetting the timer here is what keeps checkTimeout from firing. The next
                // request is then written to the port directly, not through write.
                this.timeoutRunner = 0;
                this.serialPort.Write(this.defaultMessage, 0, this.defaultMessage.Length);
            } 
            catch (Exception ex)
            {
                this.currentConnectionState = ConnectionState.Error;
                if (ApplicationLogger.hasInstantiated())
                {
                    UnityLogger.Instance.error("RotaryEncoder - " + ex.Message);
                }
                return;
            }
        }

        #endregion
    }

}
