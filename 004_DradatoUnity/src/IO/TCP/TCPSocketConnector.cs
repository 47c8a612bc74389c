/*
 * Text command client for a utility server. connect opens a TcpClient, sends a greeting and
 * expects "ok"; the request methods then send a command and block until a reply arrives.
 * startPolling hands the stream to a background thread that sends the start command and reads
 * repeatedly, storing the last number of each batch in the volatile CurrentValue for other threads
 * to read. stopPolling signals that thread and joins it. A shared serverError flag, set by a
 * failed connect, a bad greeting or a closed connection, turns later sends and reads into no-ops.
 */
using System.Net.Sockets;
using System.Text;
using System;
using System.Threading;
using System.Linq;
using Dradato.Unity.Debugging;

namespace Dradato.Unity.IO.TCP {
    class TCPSocketConnector{

        /// <summary>
        /// Sent by connect. The reply must trim to exactly "ok", otherwise the connection is
        /// dropped.
        /// </summary>
        public const string CMD_HELLO = "Hallo";

        public const string CMD_HELP = "help";

        public const string CMD_GETPORT = "get_port";

        public const string CMD_GETCOUNTER = "get_counter";

        public const string CMD_STARTPOLLING = "start_polling";

        public const string CMD_STOPPOLLING = "stop_polling";

        /// <summary>
        /// response is true/false, ready only
        /// </summary>
        public const string CMD_ISCALIBRATED = "get_is_calibrated";

        public const string CMD_GETMINVALUE = "get_min_value";

        public const string CMD_GETMAXVALUE = "get_max_value";

        private TcpClient socket;
        private volatile NetworkStream stream;

        

        /// <summary>
        /// Only ever set to true in this class, so after any failure the instance has to be
        /// replaced before it can talk to the server again.
        /// </summary>
        private volatile bool serverError;

        private volatile Thread pollThread;

        private volatile PollThreadObject pollObject;

        private string serverHostname = "localhost";
        /// <summary>
        /// Both defaults are replaced by the constructor arguments.
        /// </summary>
        private int serverPort = 7077;

        /// <summary>
        /// Stays -1 until the polling thread parses its first value; volatile so the Unity thread
        /// sees the latest write.
        /// </summary>
        private volatile int currentValue = -1;

        public int CurrentValue
        {
            get
            {
                return this.currentValue;
            }
            set
            {
                this.currentValue = value;
            }
        }

        /// <summary>
        /// Creates the TcpClient but does not connect. connect must be called before any request,
        /// because sendData and readData use the stream it sets.
        /// </summary>
        public TCPSocketConnector( string host, int port)
        {
            this.serverHostname = host;
            this.serverPort = port;
            this.socket = new TcpClient();
        }

        public void connect() {
            try
            {
                UnityLogger.Instance.info("Drehgeber Connector - connecting to: " + this.serverHostname + ":" + this.serverPort);
                this.socket.Connect(this.serverHostname, this.serverPort);
                this.stream = this.socket.GetStream();
                this.sendData(CMD_HELLO);
                string data = this.readData();
                // The comparison is exact after trimming, so "ok\n" passes but "OK" does not.
                if (!data.Trim().Equals("ok"))
                {
                    UnityLogger.Instance.error("Drehgeber Connector - Utility server not ready!");
                    this.disconnect();
                    this.serverError = true;
                }
            }
            catch (Exception ex)
            {
                // Exceptions from Connect or the greeting are logged without details and only set
                // serverError. The caller learns of the failure through isConnected.
                UnityLogger.Instance.error("Drehgeber Connector - ERROR HANDLER!");
                this.serverError = true;
            }
        }

        /// <summary>
        /// Nulls the socket, so isConnected returns false afterwards even without serverError.
        /// connect cannot be used again afterwards, because it needs the socket field.
        /// </summary>
        public void disconnect()
        {
            if (this.socket != null)
            {
                UnityLogger.Instance.info("Drehgeber Connector - disconnecting from: " + this.serverHostname);
                if (this.stream != null) this.stream.Close();
                if (this.socket != null) this.socket.Close();
                this.stream = null;
                this.socket = null;
            }
        }

        /// <summary>
        /// Blocks until one read returns, then keeps reading while more bytes are already waiting.
        /// A reply split across packets is joined only if its parts arrive close together. When
        /// serverError is set, an empty string is returned.
        /// </summary>
        private string readData()
        {
            string responseData = "";

            if (this.serverError)
            {
                return responseData;
            }

            // Buffer to store the response bytes.
            if (this.stream.CanRead)
            {
                Byte[] data = new Byte[1024];
                // Read the first batch of the TcpServer response bytes.
                Int32 bytes = 0;
                do
                {
                    bytes = this.stream.Read(data, 0, data.Length);
                    // 0 bytes: the utility has closed the connection
                    if (bytes == 0) this.serverError = true;
                    responseData += Encoding.ASCII.GetString(data, 0, bytes);
                }
                // This loop is in case the u recive data in more than onr packet
                while (this.stream.DataAvailable);
            }

            return responseData;
        }

        public bool isConnected()
        {
            if (this.serverError)
            {
                return false;
            }

            return (this.socket != null);
        }

        /// <summary>
        /// The command is written as ASCII with no line ending appended.
        /// </summary>
        private void sendData(string msg)
        {
            if (this.serverError)
            {
                return;
            }

            if (this.stream.CanWrite) { 
                // Convert string message to byte array.
                Byte[] dataByte = Encoding.ASCII.GetBytes(msg);
                // Write byte array to socketConnection stream.
                this.stream.Write(dataByte, 0, dataByte.Length);
                this.stream.Flush();
            }
        }



        /// <summary>
        /// After this the poll thread reads from the same stream. Request methods called before
        /// stopPolling returns would compete with it for replies.
        /// </summary>
        public void startPolling() {
            if (this.serverError)
            {
                return;
            }
            UnityLogger.Instance.info("Drehgeber Connector - startPolling" + this.serverHostname);
            this.pollObject = new PollThreadObject(this);
            this.pollThread = new Thread(
                new ThreadStart(this.pollObject.run)
            );
            this.pollThread.Start();
        }

        /// <summary>
        /// Must follow startPolling, because pollObject is null before that. Join waits for the
        /// thread's current blocking read to return, so it waits until the server sends more data
        /// or closes.
        /// </summary>
        public void stopPolling()
        {
            if (this.serverError)
            {
                return;
            }
            UnityLogger.Instance.info("Drehgeber Connector - stopPolling" + this.serverHostname);
            this.pollObject.shutdown();
            this.pollThread.Join();
        }

        public bool isPolling()
        {
            if(this.pollObject != null && this.pollThread != null && this.pollObject.IsRunning)
            {
                return true;
            }
            return false;
        }

        /// <summary>
        /// Any reply that Boolean.Parse cannot read, including the empty string returned after
        /// serverError, gives false.
        /// </summary>
        public bool requestIsCalibrated()
        {
            this.sendData(CMD_ISCALIBRATED);
            string resp = this.readData();
            try
            {
                return System.Boolean.Parse(resp);
            }
            catch { 
            }
            return false;
        }

        /// <summary>
        /// Int32.Parse throws on an empty or non-numeric reply, including after serverError. The
        /// exception reaches the caller, and requestMaxValue behaves the same.
        /// </summary>
        public int requestMinValue()
        {
            this.sendData(CMD_GETMINVALUE);
            return System.Int32.Parse(this.readData());
        }

        public int requestMaxValue()
        {
            this.sendData(CMD_GETMAXVALUE);
            return System.Int32.Parse(this.readData());
        }

        /// <summary>
        /// Runs on its own thread and shares the connector's stream and flags. It stops when
        /// shutdown clears isRunning or when serverError is set.
        /// </summary>
        private class PollThreadObject
        {
            private volatile TCPSocketConnector connector;

            private volatile bool isRunning = true;

            public bool IsRunning { get { return this.isRunning; } }

            public PollThreadObject(TCPSocketConnector sc)
            {
                this.connector = sc;
            }

            public void run()
            {
                this.connector.sendData(CMD_STARTPOLLING);

                while (this.isRunning && !this.connector.serverError)
                {
                    string data = this.connector.readData();
                    try
                    {
                        // Splits each batch on Environment.NewLine and keeps only the last
                        // non-empty line. Example on Windows: "12\r\n13\r\n" gives 13.
                        string[] lines = data.Split(
                            new string[] { System.Environment.NewLine },
                            System.StringSplitOptions.None
                        );
                        // Last throws if every line is empty, and int.Parse throws on non-numeric
                        // text. Both are caught below, logged, and the previous value is kept.
                        int lastNumberValue = int.Parse(lines.Last(line => line.Length > 0));


                        this.connector.CurrentValue = lastNumberValue;
                    }catch(Exception ex)
                    {
                        UnityLogger.Instance.error("Drehgeber Connector - polling parse problem - last data recived: " + data);
                    }
                    // Pauses 10 ms between blocking reads.
                    Thread.Sleep(10);
                }

                if (this.connector.serverError)
                {
                    UnityLogger.Instance.error("Drehgeber Connector - ServerError");
                }
                // Sent after the loop whether it ended through shutdown or through an error; after
                // an error sendData does nothing.
                this.connector.sendData(CMD_STOPPOLLING);
            }

            public void shutdown()
            {
                this.isRunning = false;
            }

        }

    }
}
