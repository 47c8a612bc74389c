// Stand-in for the Unity engine (UnityEngine), used so the project's scripts run without Unity.
// This file: meshes, materials, renderers, cameras, animators, fonts and the immediate-mode GUI.
// Nothing is drawn: each keeps what it is given.
using System;
using System.Collections.Generic;

namespace UnityEngine
{
    public enum HideFlags
    {
        None = 0,
        DontSave = 52,
        HideAndDontSave = 61
    }

    /// <summary>Keeps vertices, uv, colours and triangles; the getters return copies, as Unity's do.</summary>
    public sealed class Mesh : Object
    {
        Vector3[] vertexArray = new Vector3[0];
        Vector2[] uvArray = new Vector2[0];
        Color32[] colorArray = new Color32[0];
        int[] triangleArray = new int[0];

        public Vector3[] vertices { get { return (Vector3[])vertexArray.Clone(); } set { vertexArray = (Vector3[])value.Clone(); } }
        public Vector2[] uv { get { return (Vector2[])uvArray.Clone(); } set { uvArray = (Vector2[])value.Clone(); } }
        public int[] triangles { get { return (int[])triangleArray.Clone(); } set { triangleArray = (int[])value.Clone(); } }
        public Color32[] colors32 { get { return (Color32[])colorArray.Clone(); } set { colorArray = (Color32[])value.Clone(); } }
        public int vertexCount { get { return vertexArray.Length; } }
        public bool isReadable { get { return true; } }

        public void MarkDynamic() { }
        public void RecalculateBounds() { }
        public void RecalculateNormals() { }
    }

    public sealed class Shader : Object
    {
        public static Shader Find(string name) { return new Shader { name = name }; }
    }

    public class Material : Object
    {
        public Material(Shader shader) { this.shader = shader; }

        public Shader shader { get; set; }
    }

    /// <summary>material is the first of materials.</summary>
    public class Renderer : Component
    {
        Material[] list = new Material[0];

        public Material[] materials { get { return (Material[])list.Clone(); } set { list = (Material[])value.Clone(); } }

        public Material material
        {
            get { return list.Length > 0 ? list[0] : null; }
            set
            {
                if (list.Length == 0) list = new Material[1];
                list[0] = value;
            }
        }
    }

    public class MeshRenderer : Renderer { }

    /// <summary>mesh and sharedMesh are the same mesh.</summary>
    public sealed class MeshFilter : Component
    {
        public Mesh mesh { get; set; }
        public Mesh sharedMesh { get { return mesh; } set { mesh = value; } }
    }

    /// <summary>Keeps a copy of the mesh it is given.</summary>
    public sealed class CanvasRenderer : Component
    {
        public Mesh Mesh { get; private set; }

        public void Clear() { Mesh = null; }

        /// <summary>Keeps a copy of the mesh, as Unity does: a later change to the mesh shows only after another SetMesh.</summary>
        public void SetMesh(Mesh mesh)
        {
            Mesh = mesh == null ? null : new Mesh { vertices = mesh.vertices, uv = mesh.uv, colors32 = mesh.colors32, triangles = mesh.triangles };
        }
        public void SetMaterial(Material material, Texture texture) { }
    }

    public sealed class Camera : Behaviour
    {
        public float fieldOfView { get; set; } = 60f;
    }

    public struct AnimatorStateInfo
    {
        public float normalizedTime { get; internal set; }
    }

    /// <summary>
    /// Plays one state at a time; while a state plays (Play was called), its normalized time
    /// advances each frame by speed * deltaTime (every state is taken to last one second) and
    /// stays within 0..1. SetTrigger records the trigger's name in Triggers.
    /// </summary>
    public sealed class Animator : Behaviour
    {
        AnimatorStateInfo state;
        readonly List<string> triggers = new List<string>();

        public float speed { get; set; } = 1f;

        /// <summary>The name of the state that plays, or null.</summary>
        public string State { get; private set; }

        public IReadOnlyList<string> Triggers { get { return triggers; } }

        public void Play(string stateName, int layer, float normalizedTime)
        {
            State = stateName;
            state.normalizedTime = normalizedTime;
        }

        public void SetTrigger(string name) { triggers.Add(name); }
        public void StartPlayback() { }
        public void StopPlayback() { }
        public void StopRecording() { }

        public AnimatorStateInfo GetCurrentAnimatorStateInfo(int layerIndex) { return state; }

        internal void Advance(float deltaTime)
        {
            if (State != null) state.normalizedTime = Math.Clamp(state.normalizedTime + speed * deltaTime, 0f, 1f);
        }
    }

    public sealed class Font : Object { }

    public enum FontStyle
    {
        Normal,
        Bold
    }

    public enum TextAnchor
    {
        UpperLeft
    }

    public sealed class GUIStyleState
    {
        public Color textColor { get; set; }
    }

    public sealed class GUIStyle
    {
        public TextAnchor alignment { get; set; }
        public int fontSize { get; set; }
        public GUIStyleState normal { get; set; } = new GUIStyleState();
    }

    /// <summary>Keeps what was drawn in the current frame's OnGUI calls (texts and textures).</summary>
    public static class GUI
    {
        public static Color color { get; set; } = Color.white;

        public static List<string> Labels { get; } = new List<string>();
        public static List<Texture> Textures { get; } = new List<Texture>();

        public static void Label(Rect position, string text, GUIStyle style) { Labels.Add(text); }
        public static void DrawTexture(Rect position, Texture image) { Textures.Add(image); }

        internal static void BeginFrame()
        {
            Labels.Clear();
            Textures.Clear();
        }
    }

    public enum EventType
    {
        KeyDown = 4,
        KeyUp = 5,
        Repaint = 7
    }

    /// <summary>The host sets Event.current before a frame; after the frame's OnGUI it is a Repaint again.</summary>
    public sealed class Event
    {
        public static Event current { get; set; } = new Event();

        public EventType type { get; set; } = EventType.Repaint;
        public KeyCode keyCode { get; set; }
        public bool isKey { get { return type == EventType.KeyDown || type == EventType.KeyUp; } }
    }
}
