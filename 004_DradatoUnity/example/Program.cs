/*
 * DradatoUnity example: hosts the in-game console. It builds the scene as Unity would load it (a
 * canvas with the console panel, its headline, output and input field, and the application object
 * with ApplicationController, which starts the UnityLogger), opens the console, then types each line
 * of standard input into the input field, releases Return and runs frames, and prints the console's
 * new output (rich-text tags dropped). Run it from a folder where DATA/logs/ may be written.
 */
using System.Text.RegularExpressions;
using Dradato.Unity;
using UnityEngine;
using UnityEngine.UI;
using InGameConsole = Dradato.Unity.Debugging.Console.Console;

namespace Dradato.Unity.Example
{
    public static class Program
    {
        public static void Main()
        {
            Application.productName = "Console example";
            Application.version = "1.0";

            // The scene: every object is in place before it wakes.
            GameObject canvas = new GameObject("Canvas");
            canvas.SetActive(false);
            GameObject panel = new GameObject(InGameConsole.GAME_OBJECT_NAME);
            panel.transform.SetParent(canvas.transform);
            InGameConsole console = panel.AddComponent<InGameConsole>();
            console.headlineComponent = child<Text>(panel, "Headline");
            console.outputComponent = child<Text>(panel, "Output");
            console.inputComponent = child<InputField>(panel, "Input");
            GameObject application = new GameObject("Application");
            application.transform.SetParent(canvas.transform);
            application.AddComponent<ApplicationController>();
            canvas.SetActive(true);

            // The program opens the console (on the ^ key).
            InGameConsole.Instance.show();
            Engine.RunFrames(1);
            System.Console.WriteLine(plain(console.headlineComponent.text));
            string shown = "";
            shown = print(console.outputComponent.text, shown);

            string line;
            while (!Engine.QuitRequested && (line = System.Console.ReadLine()) != null)
            {
                console.inputComponent.text = line;
                Event.current = new Event { type = EventType.KeyUp, keyCode = KeyCode.Return };
                Engine.RunFrames(2);
                shown = print(console.outputComponent.text, shown);
            }
        }

        static T child<T>(GameObject parent, string name) where T : Component
        {
            GameObject go = new GameObject(name);
            go.transform.SetParent(parent.transform);
            return go.AddComponent<T>();
        }

        // Prints what the output gained since it was last shown (all of it when it was cleared or cut).
        static string print(string output, string shown)
        {
            string added = output.StartsWith(shown) ? output.Substring(shown.Length) : output;
            System.Console.Write(plain(added));
            return output;
        }

        static string plain(string text)
        {
            return Regex.Replace(text, "<[^>]*>", "");
        }
    }
}
