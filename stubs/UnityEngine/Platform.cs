// Stand-in for the Unity engine (UnityEngine), used so the project's scripts run without Unity.
// This file: time, screen, input, application, log, resources, screenshots, WWW downloads,
// textures and sprites.
using System;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.IO.Compression;
using System.Net.Http;
using System.Text;
using System.Threading.Tasks;

namespace UnityEngine
{
    public static class Time
    {
        /// <summary>Fixed frame time, 1/60 s unless the host sets another value.</summary>
        public static float deltaTime { get; set; } = 1f / 60f;

        /// <summary>Advances by deltaTime at the start of every frame; 0 before the first frame.</summary>
        public static float time { get; internal set; }
    }

    public static class Screen
    {
        const int DefaultWidth = 1920, DefaultHeight = 1080;

        public static int width { get; private set; } = DefaultWidth;
        public static int height { get; private set; } = DefaultHeight;
        public static bool fullScreen { get; set; } = true;

        /// <summary>Sets the screen size in pixels (default 1920 x 1080).</summary>
        public static void SetSize(int width, int height)
        {
            Screen.width = width;
            Screen.height = height;
        }

        internal static void Reset()
        {
            SetSize(DefaultWidth, DefaultHeight);
            fullScreen = true;
        }
    }

    public enum KeyCode
    {
        Tab = 9,
        Return = 13,
        Escape = 27,
        UpArrow = 273,
        DownArrow = 274,
        RightShift = 303,
        LeftShift = 304
    }

    public enum TouchPhase
    {
        Began,
        Moved,
        Stationary,
        Ended
    }

    public struct Touch
    {
        public Vector2 position { get; set; }
        public Vector2 deltaPosition { get; set; }
        public TouchPhase phase { get; set; }
    }

    public static class Input
    {
        static HashSet<KeyCode> queued = new HashSet<KeyCode>();
        static HashSet<KeyCode> held = new HashSet<KeyCode>();
        static HashSet<KeyCode> down = new HashSet<KeyCode>();

        /// <summary>
        /// Presses a key for the next frame: during that frame GetKey and GetKeyDown are true.
        /// </summary>
        public static void PressKey(KeyCode key) { queued.Add(key); }

        public static bool GetKey(KeyCode key) { return held.Contains(key); }
        public static bool GetKeyDown(KeyCode key) { return down.Contains(key); }

        /// <summary>Mouse position in pixels, set by the host.</summary>
        public static Vector3 mousePosition { get; set; }

        static readonly Dictionary<string, float> axes = new Dictionary<string, float>();
        static readonly HashSet<int> mouseButtons = new HashSet<int>();
        static Touch[] touches = new Touch[0];

        /// <summary>Sets what GetAxis returns for the axis (e.g. "Mouse ScrollWheel") until it is set again.</summary>
        public static void SetAxis(string axisName, float value) { axes[axisName] = value; }

        /// <summary>Holds (or releases) a mouse button until it is set again.</summary>
        public static void SetMouseButton(int button, bool held)
        {
            if (held) mouseButtons.Add(button); else mouseButtons.Remove(button);
        }

        /// <summary>The touches on the screen until they are set again.</summary>
        public static void SetTouches(params Touch[] current) { touches = current; }

        public static float GetAxis(string axisName) { return axes.TryGetValue(axisName, out float value) ? value : 0f; }

        public static bool GetMouseButton(int button) { return mouseButtons.Contains(button); }

        /// <summary>A key or a mouse button is held.</summary>
        public static bool anyKey { get { return held.Count > 0 || mouseButtons.Count > 0; } }

        public static int touchCount { get { return touches.Length; } }

        public static Touch GetTouch(int index) { return touches[index]; }

        internal static void NextFrame()
        {
            HashSet<KeyCode> previous = held;
            held = queued;
            queued = new HashSet<KeyCode>();
            down = new HashSet<KeyCode>(held);
            down.ExceptWith(previous);
        }

        internal static void Reset()
        {
            queued.Clear();
            held.Clear();
            down.Clear();
            mousePosition = new Vector3(0f, 0f, 0f);
            axes.Clear();
            mouseButtons.Clear();
            touches = new Touch[0];
        }
    }

    public enum SystemLanguage
    {
        English,
        French,
        German,
        Unknown
    }

    public enum RuntimePlatform
    {
        WindowsPlayer = 2,
        WindowsEditor = 7,
        LinuxPlayer = 13
    }

    public static class SystemInfo
    {
        /// <summary>The memory available to the process, in megabytes.</summary>
        public static int systemMemorySize { get { return (int)(GC.GetGCMemoryInfo().TotalAvailableMemoryBytes / 1024 / 1024); } }
    }

    public static class Application
    {
        /// <summary>The player settings' values, set by the host.</summary>
        public static string productName { get; set; } = "";
        public static string version { get; set; } = "";

        /// <summary>The player of the system the program runs on.</summary>
        public static RuntimePlatform platform { get { return OperatingSystem.IsWindows() ? RuntimePlatform.WindowsPlayer : RuntimePlatform.LinuxPlayer; } }
        public static bool runInBackground { get; set; }
        public static int targetFrameRate { get; set; } = -1;

        static string dataPathValue;
        static string streamingAssetsPathValue;

        /// <summary>From CultureInfo.CurrentUICulture: de → German, fr → French, en → English, else Unknown.</summary>
        public static SystemLanguage systemLanguage
        {
            get
            {
                switch (CultureInfo.CurrentUICulture.TwoLetterISOLanguageName)
                {
                    case "de": return SystemLanguage.German;
                    case "fr": return SystemLanguage.French;
                    case "en": return SystemLanguage.English;
                    default: return SystemLanguage.Unknown;
                }
            }
        }

        /// <summary>Settable by the host; default: the current directory.</summary>
        public static string dataPath
        {
            get { return dataPathValue ?? Directory.GetCurrentDirectory().Replace('\\', '/'); }
            set { dataPathValue = value; }
        }

        /// <summary>Settable by the host; default: dataPath + "/StreamingAssets".</summary>
        public static string streamingAssetsPath
        {
            get { return streamingAssetsPathValue ?? dataPath + "/StreamingAssets"; }
            set { streamingAssetsPathValue = value; }
        }

        /// <summary>The last URL passed to OpenURL (null if none).</summary>
        public static string LastOpenedUrl { get; private set; }

        /// <summary>Prints "OpenURL: url" to stdout and records the url in LastOpenedUrl.</summary>
        public static void OpenURL(string url)
        {
            LastOpenedUrl = url;
            Console.WriteLine("OpenURL: " + url);
        }

        /// <summary>Sets Engine.QuitRequested.</summary>
        public static void Quit() { Engine.QuitRequested = true; }

        internal static void Reset()
        {
            dataPathValue = null;
            streamingAssetsPathValue = null;
            LastOpenedUrl = null;
            productName = "";
            version = "";
            runInBackground = false;
            targetFrameRate = -1;
        }
    }

    /// <summary>Log goes to stdout, LogWarning and LogError to stderr.</summary>
    public static class Debug
    {
        public static void Log(object message) { Console.Out.WriteLine(message ?? "Null"); }
        public static void LogWarning(object message) { Console.Error.WriteLine("Warning: " + (message ?? "Null")); }
        public static void LogError(object message) { Console.Error.WriteLine("Error: " + (message ?? "Null")); }
    }

    public static class Resources
    {
        static readonly Dictionary<string, Object> registered = new Dictionary<string, Object>();

        /// <summary>
        /// Registers what Resources.Load(path) returns (path as the scripts pass it, e.g.
        /// "Prefabs/Display1"). A root GameObject is turned into a prefab (Engine.MakePrefab).
        /// </summary>
        public static void Register(string path, Object asset)
        {
            if (asset is GameObject go && !go.isPrefab && go.transform.parent == null) Engine.MakePrefab(go);
            registered[path] = asset;
        }

        public static Object Load(string path)
        {
            return registered.TryGetValue(path, out Object asset) ? asset : null;
        }

        /// <summary>
        /// A registered asset; for a Font, else the font file Resources/path.ttf (or .otf) under
        /// Application.dataPath, as Unity finds assets in a Resources folder.
        /// </summary>
        public static T Load<T>(string path) where T : Object
        {
            if (Load(path) is T asset) return asset;
            if (typeof(T) != typeof(Font)) return null;
            foreach (string extension in new[] { ".ttf", ".otf" })
            {
                if (File.Exists(Application.dataPath + "/Resources/" + path + extension))
                {
                    Font font = new Font { name = Path.GetFileName(path) };
                    registered[path] = font;
                    return font as T;
                }
            }
            return null;
        }

        internal static void Reset() { registered.Clear(); }
    }

    public static class ScreenCapture
    {
        /// <summary>Writes a white PNG of the screen size to the path (relative to the current directory).</summary>
        public static void CaptureScreenshot(string filename)
        {
            int w = Math.Max(1, Screen.width), h = Math.Max(1, Screen.height);
            byte[] raw = new byte[h * (1 + w * 3)];
            for (int row = 0; row < h; row++)
            {
                int start = row * (1 + w * 3);
                raw[start] = 0; // no filter
                for (int i = 1; i <= w * 3; i++) raw[start + i] = 255;
            }
            MemoryStream compressed = new MemoryStream();
            using (ZLibStream z = new ZLibStream(compressed, CompressionLevel.Fastest, true)) z.Write(raw, 0, raw.Length);

            byte[] header = new byte[13];
            WriteBigEndian(header, 0, w);
            WriteBigEndian(header, 4, h);
            header[8] = 8; // bit depth
            header[9] = 2; // RGB

            using (FileStream file = File.Create(filename))
            {
                file.Write(new byte[] { 137, 80, 78, 71, 13, 10, 26, 10 }, 0, 8);
                WriteChunk(file, "IHDR", header);
                WriteChunk(file, "IDAT", compressed.ToArray());
                WriteChunk(file, "IEND", new byte[0]);
            }
        }

        static void WriteChunk(Stream s, string type, byte[] data)
        {
            byte[] buffer = new byte[12 + data.Length];
            WriteBigEndian(buffer, 0, data.Length);
            Encoding.ASCII.GetBytes(type, 0, 4, buffer, 4);
            Array.Copy(data, 0, buffer, 8, data.Length);
            uint crc = 0xFFFFFFFF;
            for (int i = 4; i < 8 + data.Length; i++)
            {
                crc ^= buffer[i];
                for (int k = 0; k < 8; k++) crc = (crc & 1) != 0 ? (crc >> 1) ^ 0xEDB88320 : crc >> 1;
            }
            WriteBigEndian(buffer, 8 + data.Length, (int)~crc);
            s.Write(buffer, 0, buffer.Length);
        }

        static void WriteBigEndian(byte[] b, int offset, int value)
        {
            b[offset] = (byte)(value >> 24);
            b[offset + 1] = (byte)(value >> 16);
            b[offset + 2] = (byte)(value >> 8);
            b[offset + 3] = (byte)value;
        }
    }

    /// <summary>
    /// Download of a local path, a file:// URL or an http(s) URL. Local files are read at once
    /// (so isDone is true right away; a coroutine yielding it still resumes in the next frame);
    /// http(s) is fetched on a task. On failure error holds the message, text is "" and bytes empty.
    /// </summary>
    public class WWW : IDisposable
    {
        static readonly HttpClient http = new HttpClient();
        volatile bool done;
        byte[] data = new byte[0];
        string content = "";
        string failure;

        public WWW(string url)
        {
            this.url = url;
            if (url.StartsWith("http://", StringComparison.OrdinalIgnoreCase) || url.StartsWith("https://", StringComparison.OrdinalIgnoreCase))
            {
                Task.Run(Download);
                return;
            }
            string path = url.StartsWith("file://", StringComparison.OrdinalIgnoreCase) ? new Uri(url).LocalPath : url;
            try
            {
                Finish(File.ReadAllBytes(path), null);
            }
            catch (Exception e) when (e is IOException || e is UnauthorizedAccessException || e is ArgumentException || e is NotSupportedException)
            {
                Finish(null, "Couldn't open file " + path + ": " + e.Message);
            }
        }

        async Task Download()
        {
            try
            {
                using (HttpResponseMessage response = await http.GetAsync(url))
                {
                    byte[] body = await response.Content.ReadAsByteArrayAsync();
                    Finish(body, response.IsSuccessStatusCode ? null : (int)response.StatusCode + " " + response.ReasonPhrase);
                }
            }
            catch (Exception e)
            {
                Finish(null, e.Message);
            }
        }

        void Finish(byte[] body, string error)
        {
            if (body != null)
            {
                data = body;
                using (StreamReader reader = new StreamReader(new MemoryStream(body), Encoding.UTF8, true)) content = reader.ReadToEnd();
            }
            failure = error;
            done = true;
        }

        public string url { get; }
        public bool isDone { get { return done; } }
        public string text { get { return content; } }
        public byte[] bytes { get { return data; } }
        public string error { get { return failure; } }

        /// <summary>Nothing native is held here; the download's data stays readable.</summary>
        public void Dispose() { }
    }

    public enum FilterMode
    {
        Bilinear
    }

    public enum TextureFormat
    {
        RGB24 = 3,
        ARGB32 = 5
    }

    public class Texture : Object
    {
        public int width { get; internal set; }
        public int height { get; internal set; }
        public FilterMode filterMode { get; set; }
    }

    public class Texture2D : Texture
    {
        Color[] pixels;

        public Texture2D(int width, int height, TextureFormat textureFormat, bool mipChain)
        {
            this.width = width;
            this.height = height;
        }

        // The pixels, row by row from the bottom; made (clear) when first used or when the size changed.
        Color[] Pixels()
        {
            if (pixels == null || pixels.Length != width * height) pixels = new Color[width * height];
            return pixels;
        }

        public void SetPixel(int x, int y, Color color)
        {
            if (x >= 0 && y >= 0 && x < width && y < height) Pixels()[y * width + x] = color;
        }

        public void SetPixels(Color[] colors) { SetPixels(0, 0, width, height, colors); }

        public void SetPixels(int x, int y, int blockWidth, int blockHeight, Color[] colors)
        {
            for (int row = 0; row < blockHeight; row++)
                for (int col = 0; col < blockWidth; col++) SetPixel(x + col, y + row, colors[row * blockWidth + col]);
        }

        public Color[] GetPixels(int x, int y, int blockWidth, int blockHeight)
        {
            Color[] block = new Color[blockWidth * blockHeight];
            for (int row = 0; row < blockHeight; row++)
                for (int col = 0; col < blockWidth; col++) block[row * blockWidth + col] = Pixels()[(y + row) * width + x + col];
            return block;
        }

        public void Apply() { }

        /// <summary>Takes the picture's size from a PNG (IHDR) or JPEG (SOF) header; false if neither.</summary>
        public bool LoadImage(byte[] data)
        {
            if (data == null) return false;
            if (data.Length >= 24 && data[0] == 137 && data[1] == 80 && data[2] == 78 && data[3] == 71)
            {
                width = ReadBigEndian32(data, 16);
                height = ReadBigEndian32(data, 20);
                return true;
            }
            if (data.Length >= 4 && data[0] == 0xFF && data[1] == 0xD8)
            {
                int i = 2;
                while (i + 9 < data.Length)
                {
                    if (data[i] != 0xFF) return false;
                    byte marker = data[i + 1];
                    if (marker == 0xFF) { i++; continue; }
                    if (marker == 0x01 || (marker >= 0xD0 && marker <= 0xD7)) { i += 2; continue; }
                    bool frameHeader = marker >= 0xC0 && marker <= 0xCF && marker != 0xC4 && marker != 0xC8 && marker != 0xCC;
                    if (frameHeader)
                    {
                        height = (data[i + 5] << 8) | data[i + 6];
                        width = (data[i + 7] << 8) | data[i + 8];
                        return true;
                    }
                    i += 2 + ((data[i + 2] << 8) | data[i + 3]);
                }
            }
            return false;
        }

        static int ReadBigEndian32(byte[] b, int offset)
        {
            return (b[offset] << 24) | (b[offset + 1] << 16) | (b[offset + 2] << 8) | b[offset + 3];
        }
    }

    public class Sprite : Object
    {
        Sprite() { }

        public Texture2D texture { get; private set; }
        public Rect rect { get; private set; }

        public static Sprite Create(Texture2D texture, Rect rect, Vector2 pivot)
        {
            return new Sprite { texture = texture, rect = rect };
        }
    }
}
