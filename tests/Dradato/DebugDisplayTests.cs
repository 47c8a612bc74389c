/*
 * Checks the debug overlays and the run-in-background warning sign by running frames and reading
 * what they draw or enable. The mesh helpers build meshes of a chosen size on active or inactive
 * objects for the triangle display. newestColumn reads a graph's last pixel column from the
 * textures the displays drew.
 */
using System.Linq;
using System.Reflection;
using System.Text.RegularExpressions;
using Dradato.Unity.Debugging;
using UnityEngine;
using UnityEngine.UI;
using Xunit;

namespace Tests.Dradato
{
    public class DebugDisplayTests
    {
        static Mesh mesh(int vertices, int triangles)
        {
            // triangles counts whole triangles, so the index array holds three entries per
            // triangle; every position and index is zero.
            return new Mesh { vertices = new Vector3[vertices], triangles = new int[triangles * 3] };
        }

        static GameObject meshObject(Mesh shared, bool active)
        {
            GameObject go = new GameObject("Mesh");
            go.AddComponent<MeshFilter>().sharedMesh = shared;
            go.SetActive(active);
            return go;
        }

        // The newest column of a graph: the colour of each pixel from the bottom.
        static Color[] newestColumn(Texture texture)
        {
            Texture2D graph = (Texture2D)texture;
            return graph.GetPixels(graph.width - 1, 0, 1, graph.height);
        }

        [Fact]
        public void DisplaysShowFramesMemoryAndTheActiveMeshes()
        {
            Workspace.Reset();
            Engine.Reset();
            meshObject(mesh(1500, 2), true);
            meshObject(mesh(3, 1), true);
            // The inactive mesh is left out of the counts: 2 + 1 triangles read 3.00, and 1500 + 3
            // vertices read 1.50 K.
            meshObject(mesh(300, 100), false);
            GameObject debug = new GameObject("Debug");
            debug.AddComponent<FPSMEMDisplay>();
            debug.AddComponent<TrisDisplay>();

            Engine.RunFrames(120);
            Assert.Equal("60 FPS (16.7 ms) \tMin/Max: 60/60 FPS", GUI.Labels[0]);
            Assert.Matches(new Regex("^RAM Used:[1-9][0-9]* MB / Max:" + SystemInfo.systemMemorySize + " MB$"), GUI.Labels[1]);
            Assert.Equal(new[] { "Current Triangles: 3.00 ", "Current Vertices: 1.50 K" }, GUI.Labels.Skip(2));
            Color[] column = newestColumn(GUI.Textures[1]);
            // A graph column is 124 pixels tall. At 60 FPS every pixel is green except pixels 0
            // and 62, which the test does not check.
            Assert.Equal(124, column.Length);
            Assert.All(column.Skip(1).Take(61).Concat(column.Skip(63)), pixel => Assert.Equal(Color.green, pixel));

            // Thirty frames of 0.1 s make the current rate read 10 FPS, with a minimum of 10
            // against the earlier maximum of 60. The new column is red over pixels 1 to 20 and
            // clear over 22 to 61.
            Time.deltaTime = 0.1f;
            Engine.RunFrames(30);
            Assert.Equal("10 FPS (96.5 ms) \tMin/Max: 10/60 FPS", GUI.Labels[0]);
            column = newestColumn(GUI.Textures[1]);
            Assert.Equal(new[] { Color.red }, column.Skip(1).Take(20).Distinct());
            Assert.Equal(new[] { Color.clear }, column.Skip(22).Take(40).Distinct());

            // Two displays at a lower anchor: the second stacks above the first.
            GameObject lower = new GameObject("LowerDebug");
            // The object stays inactive until both anchors are set, so the displays wake with
            // LowerLeft already in place.
            lower.SetActive(false);
            FPSMEMDisplay fps = lower.AddComponent<FPSMEMDisplay>();
            TrisDisplay tris = lower.AddComponent<TrisDisplay>();
            fps.displayAnchor = tris.displayAnchor = AbstractDebugDisplay.DisplayAnchor.LowerLeft;
            lower.SetActive(true);
            Engine.RunFrames(1);
            // displayRect is private, so it is read by reflection. GUI y grows downwards, so the
            // triangle display at 480 sits above the frame display at 780.
            FieldInfo rect = typeof(AbstractDebugDisplay).GetField("displayRect", BindingFlags.Instance | BindingFlags.NonPublic);
            Assert.Equal(new[] { 780f, 480f }, new[] { ((Rect)rect.GetValue(fps)).y, ((Rect)rect.GetValue(tris)).y });
        }

        [Fact]
        public void WarningSignShowsWhileRunningInBackgroundAndExplainsOnHover()
        {
            Engine.Reset();
            GameObject go = new GameObject("WarningSign");
            go.transform.position = new Vector3(500f, 300f, 0f);
            Image icon = new GameObject("Icon").AddComponent<Image>();
            Image background = new GameObject("Background").AddComponent<Image>();
            GameObject hint = new GameObject("Hint");
            hint.transform.SetParent(go.transform);
            Text text = hint.AddComponent<Text>();
            WarningSign sign = go.AddComponent<WarningSign>();
            sign.iconImage = icon;
            sign.backgroundImage = background;

            Engine.RunFrames(1);
            // Before runInBackground is set, the icon, the hint text and the background are all
            // off.
            Assert.Equal((false, false, false), (icon.enabled, text.enabled, background.enabled));
            Application.runInBackground = true;
            Engine.RunFrames(1);
            Assert.Equal((true, false, false), (icon.enabled, text.enabled, background.enabled));
            Assert.Equal("Application 'Run In Background' is ON. This can cause instability and unforeseeable behaviour.\n", text.text);
            // The mouse at (540, 260) lies 40 pixels from the sign's position on each axis and
            // counts as hovering, which shows the hint and the background.
            Input.mousePosition = new Vector3(540f, 260f, 0f);
            Engine.RunFrames(1);
            Assert.Equal((true, true, true), (icon.enabled, text.enabled, background.enabled));
            // Allowing background running hides all three again, even though runInBackground stays
            // on.
            sign.isRunningBackroundAllowed = true;
            Engine.RunFrames(1);
            Assert.Equal((false, false, false), (icon.enabled, text.enabled, background.enabled));
        }
    }
}
