/*
 * Test helpers that start Eco through EcoPlayer, send it text commands and read its printed
 * screen, where each line carries a path and then a value after ": ". Start clears the static
 * instance fields of three singletons by reflection, so each start rebuilds them as a new process
 * would. Value, Open and Find read the current state, so they see what the last Run left.
 */
using System;
using System.Globalization;
using System.IO;
using System.Linq;
using System.Reflection;
using Eco.XML;
using UnityEngine;

namespace Tests.Eco
{
    /// <summary>Starts Eco through its own start (EcoPlayer) and reads the printed screen.</summary>
    public static class EcoApp
    {
        /// <summary>
        /// Folder of the test binaries with no trailing separator, so tests can join paths to it
        /// with "/".
        /// </summary>
        public static readonly string ProgramData = AppContext.BaseDirectory.TrimEnd('/', '\\');

        /// <summary>A fresh program start: Eco's singletons go, as in a new process.</summary>
        public static void Start(string uiCulture = "en-GB", string dataPath = null)
        {
            Workspace.Reset();
            // The UI culture sets the system language and number format, e.g. de-DE prints 30,0
            // where en-GB prints 30.0.
            CultureInfo.CurrentUICulture = new CultureInfo(uiCulture);
            foreach (Type t in new[] { typeof(EcoContentXMLParser), typeof(EcoLabelXMLParser), typeof(EcoMenuController) })
            {
                t.GetField("instance", BindingFlags.Static | BindingFlags.NonPublic).SetValue(null, null);
            }
            EcoPlayer.start(dataPath);
            // Start fails if the engine recorded any exception during start-up, and lists them in
            // the message.
            Xunit.Assert.True(Engine.Exceptions.Count == 0, string.Join("\n", Engine.Exceptions));
        }

        public static string Run(params string[] commands)
        {
            StringWriter output = new StringWriter();
            foreach (string command in commands) EcoPlayer.execute(command, output);
            return output.ToString();
        }

        public static string[] Screen()
        {
            StringWriter output = new StringWriter();
            EcoPlayer.printScreen(output);
            // Lines are split on \n and stripped of \r, so either line ending works.
            return output.ToString().Split('\n').Select(l => l.TrimEnd('\r')).ToArray();
        }

        /// <summary>The value of the first printed line whose path ends with pathEnd, or null.</summary>
        public static string Value(string pathEnd)
        {
            // Matches a path ending in "/pathEnd" or a text line named pathEnd, e.g. "price/Value"
            // on ".../price/Value: 30.0" returns "30.0"; IndexOf finds the first ": ", so a path
            // holding ": " would cut the value wrong.
            string line = Screen().FirstOrDefault(l => l.Contains("/" + pathEnd + ": ") || l.StartsWith("text " + pathEnd + ": "));
            return line == null ? null : line.Substring(line.IndexOf(": ") + 2);
        }

        public static bool Open(string pathEnd)
        {
            // Only panel lines count, and their path must end exactly with pathEnd.
            return Screen().Any(l => l.StartsWith("panel ") && l.EndsWith("/" + pathEnd));
        }

        public static T Find<T>(string name) where T : Component
        {
            return EcoPlayer.active<T>(name);
        }
    }
}
