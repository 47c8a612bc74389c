/*
 * The start of the Eco program: the shortest host that does the Unity player's part. It builds
 * the Loading scene, runs frames until the Main scene is built, then reads one command a line from
 * standard input and prints the screen:
 *   press NAME          press the active button on the object NAME (then one frame)
 *   slider NAME VALUE   drag the active slider NAME to VALUE and release it (then one frame)
 *   key KEYCODE         hold a key for one frame (e.g. key Escape)
 *   frames N            run N frames
 *   screen W H          resize the screen (then one frame)
 *   print               print the screen, a line each: "text PATH: TEXT", "slider PATH: VALUE",
 *                       "group PATH: ALPHA" (canvas groups), "view PATH: X" (the two views' position),
 *                       "panel PATH" (open overlays, popups and the shown item view)
 * It stops at the end of input or when the program quits.
 */
using System;
using System.Globalization;
using System.IO;
using System.Linq;
using TMPro;
using UnityEngine;
using UnityEngine.SceneManagement;
using UnityEngine.UI;

public static class EcoPlayer
{
    public static int Main()
    {
        start();
        printScreen(Console.Out);
        string line;
        while (!Engine.QuitRequested && (line = Console.ReadLine()) != null)
        {
            if (line.Trim().Length > 0) execute(line, Console.Out);
        }
        if (Engine.QuitRequested) Console.WriteLine("quit");
        return 0;
    }

    /// <summary>
    /// Starts the program anew: the Loading scene, then frames until Main has started. The data
    /// folder (holding StreamingAssets) is the program's own unless another is given.
    /// </summary>
    public static void start(string dataPath = null)
    {
        Engine.Reset();
        Application.dataPath = dataPath ?? AppContext.BaseDirectory.TrimEnd('/', '\\');
        EcoScenes.buildLoading();
        for (int i = 0; i < 600 && SceneManager.ActiveSceneName != EcoScenes.MAIN; i++) Engine.RunFrames(1);
        Engine.RunFrames(1);
    }

    public static void execute(string line, TextWriter output)
    {
        string[] words = line.Trim().Split(' ', StringSplitOptions.RemoveEmptyEntries);
        string rest = line.Trim().Substring(words[0].Length).Trim();
        switch (words[0])
        {
            case "press":
                Button button = active<Button>(rest);
                if (button == null || !button.interactable) { output.WriteLine("no active button " + rest); return; }
                button.onClick.Invoke();
                Engine.RunFrames(1);
                break;
            case "slider":
                string name = rest.Substring(0, rest.LastIndexOf(' '));
                EcoSlider slider = active<EcoSlider>(name);
                if (slider == null) { output.WriteLine("no active slider " + name); return; }
                slider.onDragSlider();
                slider.slider.value = float.Parse(words[words.Length - 1], CultureInfo.InvariantCulture);
                slider.onReleaseSlider();
                Engine.RunFrames(1);
                break;
            case "key":
                Input.PressKey((KeyCode)Enum.Parse(typeof(KeyCode), rest, true));
                Engine.RunFrames(1);
                break;
            case "frames":
                Engine.RunFrames(int.Parse(rest));
                break;
            case "screen":
                EcoScenes.resize(int.Parse(words[1]), int.Parse(words[2]));
                Engine.RunFrames(1);
                break;
            case "print":
                printScreen(output);
                break;
            default:
                output.WriteLine("unknown command " + words[0]);
                break;
        }
    }

    /// <summary>The first active component of type T on an object named name.</summary>
    public static T active<T>(string name) where T : Component
    {
        return UnityEngine.Object.FindObjectsOfType<T>().FirstOrDefault(c => c.gameObject.name == name && c.gameObject.activeInHierarchy);
    }

    public static void printScreen(TextWriter output)
    {
        output.WriteLine("screen " + Screen.width + "x" + Screen.height);
        foreach (GameObject root in UnityEngine.Object.FindObjectsOfType<Transform>().Where(t => t.parent == null).Select(t => t.gameObject))
        {
            print(root.transform, root.name, output);
        }
        output.WriteLine("end");
    }

    static void print(Transform t, string path, TextWriter output)
    {
        GameObject go = t.gameObject;
        if (!go.activeSelf) return;
        if (EcoScenes.Panels.Contains(go.name)) output.WriteLine("panel " + path);
        if (go.GetComponent<EcoItemView>() != null) output.WriteLine("panel " + path);
        if (go.GetComponent<EcoCalcViewController>() != null || go.GetComponent<EcoItemViewController>() != null)
        {
            output.WriteLine("view " + path + ": " + format(go.GetComponent<RectTransform>().anchoredPosition.x));
        }
        if (go.GetComponent<CanvasGroup>() != null) output.WriteLine("group " + path + ": " + format(go.GetComponent<CanvasGroup>().alpha));
        if (go.GetComponent<Text>() != null) output.WriteLine("text " + path + ": " + escape(go.GetComponent<Text>().text));
        if (go.GetComponent<TMP_Text>() != null) output.WriteLine("text " + path + ": " + escape(go.GetComponent<TMP_Text>().text));
        if (go.GetComponent<Slider>() != null) output.WriteLine("slider " + path + ": " + format(go.GetComponent<Slider>().value));
        foreach (Transform child in t)
        {
            print(child, path + "/" + child.gameObject.name, output);
        }
    }

    static string format(float value)
    {
        return Math.Round(value, 3).ToString(CultureInfo.InvariantCulture);
    }

    static string escape(string text)
    {
        return (text ?? "").Replace("\n", "\\n");
    }
}
