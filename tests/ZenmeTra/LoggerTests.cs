/*
 * Checks the shared ApplicationLogger's level filter and its level setters. Results are read from
 * the log file in DATA/logs with the App_ prefix, which Workspace.Reset restores together with a
 * fresh logger instance.
 */
using System;
using System.Text.RegularExpressions;
using Xunit;
using ZenmeTra.Logging;

namespace Tests.ZenmeTra
{
    public class LoggerTests : IDisposable
    {
        public LoggerTests()
        {
            Workspace.Reset();
        }

        public void Dispose()
        {
            ApplicationLogger.CurrentDebugLevel = ApplicationLogger.DebugLevel.Info;
        }

        [Fact]
        public void WritesOnlyMessagesAtOrAboveTheThresholdIntoTheLogFile()
        {
            ApplicationLogger.CurrentDebugLevel = ApplicationLogger.DebugLevel.Warning;
            // A unique marker keeps the last-line checks from matching output left by an earlier
            // test.
            string marker = Guid.NewGuid().ToString();
            ApplicationLogger.Instance.warning("kept " + marker);
            ApplicationLogger.Instance.info("dropped " + marker);

            // Only the warning reaches the file; each line is prefix, level, timestamp, then the
            // message.
            Assert.Matches(new Regex(@"^\[QX\] \[WARNING\] - \[\d{4}-\d\d-\d\d \d\d:\d\d:\d\d\]: kept " + marker + "$"), Workspace.LastLogLine("App_"));

            ApplicationLogger.CurrentDebugLevel = ApplicationLogger.DebugLevel.Off;
            // At Off even fatalError is dropped, yet initialize is still written, tagged [ALL].
            ApplicationLogger.Instance.fatalError("dropped when off " + marker);
            ApplicationLogger.Instance.initialize("init " + marker);
            Assert.EndsWith("init " + marker, Workspace.LastLogLine("App_"));
            Assert.Contains("[ALL]", Workspace.LastLogLine("App_"));
        }

        [Fact]
        public void ThresholdIsSetByNameAndNumber()
        {
            ApplicationLogger.setCurrentDebugLevel("WARNING");
            Assert.Equal(ApplicationLogger.DebugLevel.Warning, ApplicationLogger.CurrentDebugLevel);
            // WARNING is accepted by name, but all and EditorError are rejected with a plain
            // Exception, the exact type Assert.Throws requires; an unknown name gives
            // ArgumentException.
            Assert.Throws<Exception>(() => ApplicationLogger.setCurrentDebugLevel("all"));
            Assert.Throws<Exception>(() => ApplicationLogger.setCurrentDebugLevel("EditorError"));
            Assert.Throws<ArgumentException>(() => ApplicationLogger.setCurrentDebugLevel("loud"));

            ApplicationLogger.setCurrentDebugLevel(2);
            Assert.Equal(ApplicationLogger.DebugLevel.Error, ApplicationLogger.CurrentDebugLevel);
            // 12 maps to All.
            ApplicationLogger.setCurrentDebugLevel(12);
            Assert.Equal(ApplicationLogger.DebugLevel.All, ApplicationLogger.CurrentDebugLevel);
        }
    }
}
