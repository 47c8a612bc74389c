// Stand-in for the rotary-encoder utility (SerialCommunicator.exe) that reads the encoder and serves
// it on TCP localhost:7077 to TCPSocketConnector. Commands come as bare ASCII words with no end mark
// (whitespace between them is skipped); every answer is one line ending in Environment.NewLine:
// "Hallo" -> "ok", "start_polling" -> the reading every 20 ms until "stop_polling", anything else ->
// "error". The reading moves back and forth between 0 and 1000, like an encoder turned to and fro.
// Usage: SerialCommunicator [port [--no-encoder]]; with --no-encoder it stands for a utility that has
// no encoder attached, so it is not ready and answers "Hallo" with "error".
using System;
using System.Diagnostics;
using System.Linq;
using System.Net;
using System.Net.Sockets;
using System.Text;
using System.Threading;
using System.Threading.Tasks;

static class Program
{
    const int MinValue = 0, MaxValue = 1000, CountsPerSecond = 250, PollMilliseconds = 20;
    static readonly string[] Commands = { "Hallo", "start_polling", "stop_polling" };
    static readonly Stopwatch turning = Stopwatch.StartNew();
    static bool encoderAttached;

    static void Main(string[] args)
    {
        int port = args.Length > 0 ? int.Parse(args[0]) : 7077;
        encoderAttached = args.Length < 2 || args[1] != "--no-encoder";
        TcpListener listener = new TcpListener(IPAddress.Loopback, port);
        listener.Start();
        Console.WriteLine("SerialCommunicator listening on localhost:" + port);
        while (true)
        {
            TcpClient client = listener.AcceptTcpClient();
            Task.Run(() => Serve(client));
        }
    }

    // Position of the turned encoder: a triangle between MinValue and MaxValue.
    static int Reading()
    {
        int span = MaxValue - MinValue;
        int counts = (int)(turning.ElapsedMilliseconds * CountsPerSecond / 1000 % (2 * span));
        return MinValue + (counts <= span ? counts : 2 * span - counts);
    }

    static void Serve(TcpClient client)
    {
        NetworkStream stream = client.GetStream();
        object writeLock = new object();
        bool polling = false, open = true;
        void Send(object answer)
        {
            byte[] bytes = Encoding.ASCII.GetBytes(answer + Environment.NewLine);
            lock (writeLock) stream.Write(bytes, 0, bytes.Length);
        }
        Task.Run(() =>
        {
            try
            {
                while (open)
                {
                    if (polling) Send(Reading());
                    Thread.Sleep(PollMilliseconds);
                }
            }
            catch (Exception) { }
        });
        try
        {
            string pending = "";
            byte[] buffer = new byte[1024];
            int count;
            while ((count = stream.Read(buffer, 0, buffer.Length)) > 0)
            {
                pending += Encoding.ASCII.GetString(buffer, 0, count);
                while ((pending = pending.TrimStart()).Length > 0)
                {
                    string command = Commands.FirstOrDefault(pending.StartsWith);
                    if (command == null)
                    {
                        if (Commands.Any(c => c.StartsWith(pending))) break;
                        Send("error");
                        pending = "";
                        break;
                    }
                    pending = pending.Substring(command.Length);
                    switch (command)
                    {
                        case "Hallo": Send(encoderAttached ? "ok" : "error"); break;
                        case "start_polling": polling = true; break;
                        case "stop_polling": polling = false; break;
                    }
                }
            }
        }
        catch (Exception) { }
        open = false;
        client.Close();
    }
}
