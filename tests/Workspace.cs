using System;
using System.Globalization;
using System.IO;
using System.Linq;
using System.Reflection;
using Xunit;
using ZenmeTra.Logging;

[assembly: CollectionBehavior(DisableTestParallelization = true)]

namespace Tests
{
    /// <summary>
    /// One working folder for the whole run (the parts read DATA/ relative to it); Reset lays the
    /// shipped system files anew, removes what earlier tests wrote and starts the logger anew.
    /// </summary>
    public static class Workspace
    {
        public static readonly string Root = Path.Combine(Path.GetTempPath(), "ecocheck-tests-" + Environment.ProcessId);

        public static void Reset()
        {
            // As in a new process, the shared logger is made anew with its default prefixes and level.
            const BindingFlags hidden = BindingFlags.Static | BindingFlags.NonPublic;
            typeof(ApplicationLogger).GetField("instance", hidden).SetValue(null, null);
            typeof(AbstractLogger).GetField("MESSAGE_PREFIX", hidden).SetValue(null, "QX");
            typeof(AbstractLogger).GetField("FILENAME_PREFIX", hidden).SetValue(null, "App_");
            ApplicationLogger.CurrentDebugLevel = ApplicationLogger.DebugLevel.Info;
            CultureInfo.CurrentCulture = CultureInfo.InvariantCulture;
            CultureInfo.CurrentUICulture = new CultureInfo("en-GB");
            Directory.CreateDirectory(Root);
            Directory.SetCurrentDirectory(Root);
            if (Directory.Exists("DATA/user")) Directory.Delete("DATA/user", true);
            Directory.CreateDirectory("DATA/logs");
            Directory.CreateDirectory("DATA/system");
            foreach (string file in Directory.GetFiles(Path.Combine(AppContext.BaseDirectory, "ZenmeTraData/system")))
            {
                File.Copy(file, Path.Combine("DATA/system", Path.GetFileName(file)), true);
            }
        }

        /// <summary>The last line of this run's log file whose name starts with the prefix.</summary>
        public static string LastLogLine(string filenamePrefix)
        {
            return File.ReadAllLines(Directory.GetFiles("DATA/logs", filenamePrefix + "*.log").Single()).Last();
        }

        public static string Write(string relativePath, string text)
        {
            Directory.CreateDirectory(Path.GetDirectoryName(Path.GetFullPath(relativePath)));
            File.WriteAllText(relativePath, text);
            return relativePath;
        }
    }
}
