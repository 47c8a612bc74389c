/*
 * Runs the in-game console and the logger in a scene built the way the program holds them. It
 * checks what reaches the log file and the console output, the commands' answers, input history,
 * tab completion, output trimming and restart. The constructor activates the canvas so the console
 * and the application controller wake, then shows the console. type builds on key to submit a
 * line, and children lists the process's child processes for the restart test.
 */
using System;
using System.Diagnostics;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Threading;
using Dradato.Unity;
using Dradato.Unity.Debugging;
using UnityEngine;
using UnityEngine.UI;
using Xunit;
using ZenmeTra.Logging;
using InGameConsole = Dradato.Unity.Debugging.Console.Console;

using static Tests.Dradato.SceneObjects;

namespace Tests.Dradato
{
    /// <summary>The in-game console and the UnityLogger in a scene as the program holds them.</summary>
    public class LoggerConsoleTests
    {
        InGameConsole console;

        public LoggerConsoleTests()
        {
            Workspace.Reset();
            Engine.Reset();
            // The product name and version feed the headline, the start message and the info
            // command.
            Application.productName = "Check";
            Application.version = "2.1";
            // Every object is in place before the canvas wakes them: the console first, then the
            // application object, whose controller starts the UnityLogger.
            GameObject canvas = new GameObject("Canvas");
            canvas.SetActive(false);
            console = Child(canvas, InGameConsole.GAME_OBJECT_NAME).AddComponent<InGameConsole>();
            console.headlineComponent = Child(console.gameObject, "Headline").AddComponent<Text>();
            console.outputComponent = Child(console.gameObject, "Output").AddComponent<Text>();
            console.inputComponent = Child(console.gameObject, "Input").AddComponent<InputField>();
            Child(canvas, "Application").AddComponent<ApplicationController>();
            canvas.SetActive(true);
            console.show();
        }

        // Releases a key as Unity's GUI event reports it, then runs the frames that act on it.
        void key(KeyCode code)
        {
            Event.current = new Event { type = EventType.KeyUp, keyCode = code };
            Engine.RunFrames(2);
        }

        // Types text, releases Return and returns what the output gained (all of it when it was cleared).
        string type(string text)
        {
            string before = console.outputComponent.text;
            console.inputComponent.text = text;
            key(KeyCode.Return);
            // Every submitted line, empty ones included, leaves the input field empty.
            Assert.Equal("", console.inputComponent.text);
            string output = console.outputComponent.text;
            return output.StartsWith(before) ? output.Substring(before.Length) : output;
        }

        [Fact]
        public void LoggerWritesAcceptedLinesToTheFileAndTheConsole()
        {
            Assert.Equal("<b>CONSOLE - Unity TELTELIO - Check</b> v.2.1", console.headlineComponent.text);
            Assert.EndsWith("<color=#55a1ff><b>[ALL]</b>: Start of Check v.2.1</color>\n", console.outputComponent.text);
            // The start line appears both in the console, coloured, and in the log file with a
            // timestamp.
            Assert.Matches(@"^\[TELTELIO\] \[ALL\] - \[[-\d :]+\]: Start of Check v\.2\.1$", Workspace.LastLogLine("U7M_"));

            // At Warning, a warning passes and info is dropped. Setting notice by name then drops
            // debug but keeps warning, and at Info a Normal message is written.
            ApplicationLogger.CurrentDebugLevel = ApplicationLogger.DebugLevel.Warning;
            UnityLogger.Instance.warning("kept");
            UnityLogger.Instance.info("dropped");
            Assert.EndsWith("<color=#ffa500ff><b>[WARNING]</b>: kept</color>\n", console.outputComponent.text);
            Assert.Matches(@"^\[TELTELIO\] \[WARNING\] - \[[-\d :]+\]: kept$", Workspace.LastLogLine("U7M_"));
            ApplicationLogger.setCurrentDebugLevel("notice");
            UnityLogger.Instance.debug("chatter");
            UnityLogger.Instance.warning("noticed");
            Assert.EndsWith(": noticed", Workspace.LastLogLine("U7M_"));
            ApplicationLogger.CurrentDebugLevel = ApplicationLogger.DebugLevel.Info;
            UnityLogger.Instance.log(ApplicationLogger.DebugLevel.Normal, "encoder set up");
            Assert.EndsWith(": encoder set up", Workspace.LastLogLine("U7M_"));

            // Off keeps even CRIT out, while Error lets it through. At CMD level a CMD message
            // reaches neither the file nor the console, so the file's last line stays "critical".
            ApplicationLogger.CurrentDebugLevel = ApplicationLogger.DebugLevel.Off;
            UnityLogger.Instance.log(ApplicationLogger.DebugLevel.CRIT, "off");
            ApplicationLogger.CurrentDebugLevel = ApplicationLogger.DebugLevel.Error;
            UnityLogger.Instance.log(ApplicationLogger.DebugLevel.CRIT, "critical");
            Assert.EndsWith("<color=#ff0000ff><b>[CRIT]</b>: critical</color>\n", console.outputComponent.text);
            ApplicationLogger.CurrentDebugLevel = ApplicationLogger.DebugLevel.CMD;
            UnityLogger.Instance.log(ApplicationLogger.DebugLevel.CMD, "command");
            Assert.EndsWith(": critical", Workspace.LastLogLine("U7M_"));
            Assert.DoesNotContain("off", console.outputComponent.text);
            Assert.DoesNotContain("chatter", console.outputComponent.text);
            Assert.DoesNotContain("command", console.outputComponent.text);
        }

        [Fact]
        public void CommandsAnswerInTheConsole()
        {
            (string input, string output)[] session =
            {
                ("help", "\n - <b>[help]</b>\n - <b>[info]</b> - Shows the System info."),
                ("help fps", "<b>USAGE: fps [newdmaxfps or -1]</b>\nShows or Changes the Max FPS."),
                ("help quit", "<b>[CMD ERROR]:</b> Command 'quit' not found!"),
                ("dlvl", "Current Debug Level is: INFO"),
                ("dlvl warning", "Set Current Debug Level to: WARNING"),
                ("dlvl loud", "<color=#ff0000ff><b>[CMD ERROR]:</b> No Debug Level: loud</color>"),
                ("fps", "Current FPS is: -1"),
                ("fps 30", "Set Max FPS to: 30"),
                ("fps fast", "wrong argument: fast"),
                ("info", "<b>Check</b> v.2.1\nPlatform: LinuxPlayer\n"),
                ("runinbg", "Run In Background is : <b>Off</b>"),
                ("runinbg y", "<b>[WARNING]</b>: <color=#ffa500ff><b>WARNING: 'Run In Background' is now ON."),
                ("runinbg n", "Set 'Run In Background' to: Off"),
                ("  runinbg   ", "<b>[CMD]:</b> runinbg\n"),
                ("quit", "<b>[CMD ERROR]:</b> Command 'quit' not found!"),
            };
            // Each expected fragment must appear in the output that its line added. Padded input
            // is echoed trimmed, and help for an unknown command gives the same error as the
            // unknown command itself.
            foreach ((string input, string output) in session) Assert.Contains(output, type(input));
            // Rejected arguments such as loud and fast change nothing. The level stays at the
            // Warning set earlier, the cap at 30, and background running ends off.
            Assert.Equal((ApplicationLogger.DebugLevel.Warning, 30, false), (ApplicationLogger.CurrentDebugLevel, Application.targetFrameRate, Application.runInBackground));
            Assert.Contains("Processors: " + Environment.ProcessorCount, type("info"));

            // clear leaves only the ready line, and an empty line adds no output.
            Assert.Equal("<color=#55a1ff><b> >> READY</b></color>\n", type("clear"));
            Assert.Equal("", type(""));
        }

        [Fact]
        public void HistoryCompletionAndTrimming()
        {
            // Twenty-one entries are typed, fps 0 to fps 20.
            for (int i = 0; i <= 20; i++) type("fps " + i);
            (KeyCode, string)[] keys = { (KeyCode.UpArrow, "fps 20"), (KeyCode.UpArrow, "fps 19"), (KeyCode.DownArrow, "fps 20"), (KeyCode.DownArrow, "fps 1"), (KeyCode.UpArrow, "fps 20") };
            // Up walks back from the newest entry and Down walks forward. Down past the newest
            // wraps to fps 1, not the first-typed fps 0, and Up from there wraps back to fps 20.
            foreach ((KeyCode code, string text) in keys)
            {
                key(code);
                Assert.Equal(text, console.inputComponent.text);
            }
            // Tab completes a prefix that matches one command. r matches both restart and runinbg
            // and x matches nothing, so both stay as typed.
            foreach ((string typed, string completed) in new[] { ("he", "help"), ("r", "r"), ("ru", "runinbg"), ("x", "x") })
            {
                console.inputComponent.text = typed;
                key(KeyCode.Tab);
                Assert.Equal(completed, console.inputComponent.text);
            }

            type("clear");
            // After a 15000-character warning and one more line, five frames trim the output down
            // to the last warning alone.
            UnityLogger.Instance.warning(new string('w', 15000));
            UnityLogger.Instance.warning("last");
            Engine.RunFrames(5);
            Assert.Equal("<color=#ffa500ff><b>[WARNING]</b>: last</color>\n", console.outputComponent.text);
        }

        // restart starts this program (here the test host's executable) anew without its arguments
        // and quits: the new process ends by itself (the dotnet host prints its usage).
        [Fact]
        public void RestartStartsTheProgramAnewAndQuits()
        {
            // The echoed command, the info line with the process path and the restart notice make
            // up the whole output. restart also asks the engine to quit.
            Assert.Equal("<b>[CMD]:</b> restart\n<b>[INFO]</b>: Restarting " + Environment.ProcessPath + "\n<color=#55a1ff>Restarting now...</color>\n", type("restart"));
            Assert.True(Engine.QuitRequested);
            // Polls every 50 ms for up to 20 s until the started process has exited, then requires
            // that no child is left.
            Stopwatch clock = Stopwatch.StartNew();
            while (children().Length > 0 && clock.ElapsedMilliseconds < 20000) Thread.Sleep(50);
            Assert.Empty(children());
        }

        static string[] children()
        {
            // Each thread's children file under /proc/self/task lists child process ids separated
            // by spaces. Without /proc the list is empty and the restart wait ends at once.
            if (!Directory.Exists("/proc/self/task")) return new string[0];
            return Directory.GetDirectories("/proc/self/task").SelectMany(task => File.ReadAllText(task + "/children").Split(' ', StringSplitOptions.RemoveEmptyEntries)).ToArray();
        }
    }
}
