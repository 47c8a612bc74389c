// Stand-in for the serial rotary encoder that PepperlFuchsRotaryEncoder reads. It opens a
// pseudo-terminal, prints the path of its serial side (point the controller's comPortName at it)
// and answers each request, EOT (0x04) command ENQ (0x05), with one framed reading:
// STX (0x02) '+' position in ASCII digits ETX (0x03). The position moves back and forth between
// 0 and 1000 counts, like an encoder turned to and fro.
using System;
using System.Diagnostics;
using System.Runtime.InteropServices;
using System.Text;
using System.Threading;

static class Program
{
    const int MaxValue = 1000, CountsPerSecond = 250;
    const int OpenReadWrite = 2, OpenNoControllingTerminal = 0x100, NowSetting = 0;
    const byte EndOfTransmission = 0x04, Enquiry = 0x05, StartOfText = 0x02, EndOfText = 0x03;

    [DllImport("libc", SetLastError = true)] static extern int posix_openpt(int flags);
    [DllImport("libc", SetLastError = true)] static extern int grantpt(int fd);
    [DllImport("libc", SetLastError = true)] static extern int unlockpt(int fd);
    [DllImport("libc")] static extern IntPtr ptsname(int fd);
    [DllImport("libc", SetLastError = true)] static extern int tcgetattr(int fd, byte[] termios);
    [DllImport("libc")] static extern void cfmakeraw(byte[] termios);
    [DllImport("libc", SetLastError = true)] static extern int tcsetattr(int fd, int when, byte[] termios);
    [DllImport("libc", SetLastError = true)] static extern nint read(int fd, byte[] buffer, nint count);
    [DllImport("libc", SetLastError = true)] static extern nint write(int fd, byte[] buffer, nint count);

    static void Main()
    {
        int master = posix_openpt(OpenReadWrite | OpenNoControllingTerminal);
        byte[] termios = new byte[256];
        if (master < 0 || grantpt(master) != 0 || unlockpt(master) != 0 || tcgetattr(master, termios) != 0)
        {
            throw new InvalidOperationException("no pseudo-terminal, errno " + Marshal.GetLastPInvokeError());
        }
        // Raw from the start, so the frame bytes reach the reader as they are (no ^C, ^D handling).
        cfmakeraw(termios);
        tcsetattr(master, NowSetting, termios);
        Console.WriteLine(Marshal.PtrToStringAnsi(ptsname(master)));

        Stopwatch turning = Stopwatch.StartNew();
        byte[] buffer = new byte[256];
        bool inRequest = false, wasOpen = false;
        while (true)
        {
            nint count = read(master, buffer, buffer.Length);
            if (count <= 0)
            {
                // No one has the serial side open (EIO). A pty keeps 8 bits without parity whatever
                // SerialPort asks, and SerialPort.Open fails when its settings change nothing, as on a
                // reopen: put back the start settings (38400 baud, no CLOCAL), then wait for the open.
                if (wasOpen) tcsetattr(master, NowSetting, termios);
                wasOpen = false;
                Thread.Sleep(100);
                continue;
            }
            wasOpen = true;
            for (int i = 0; i < count; i++)
            {
                if (buffer[i] == EndOfTransmission) inRequest = true;
                else if (buffer[i] == Enquiry && inRequest)
                {
                    inRequest = false;
                    int counts = (int)(turning.ElapsedMilliseconds * CountsPerSecond / 1000 % (2 * MaxValue));
                    int position = counts <= MaxValue ? counts : 2 * MaxValue - counts;
                    byte[] frame = [StartOfText, .. Encoding.ASCII.GetBytes("+" + position), EndOfText];
                    write(master, frame, frame.Length);
                }
            }
        }
    }
}
