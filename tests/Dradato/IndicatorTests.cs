/*
 * Exercises two UI prefab controllers frame by frame. The network indicator shows its requested
 * state in its label and icons. The dots idle animation places its dots around a point and
 * triggers their animators one after another. The constructor resets the engine before each test.
 */
using System.Linq;
using Dradato.Unity.DynamicShapes.Primitives.UI;
using Dradato.Unity.UI.Prefabs;
using Dradato.Unity.UI.Prefabs.LoadingSymbol;
using UnityEngine;
using UnityEngine.UI;
using Xunit;

using static Tests.Dradato.SceneObjects;

namespace Tests.Dradato
{
    public class IndicatorTests
    {
        public IndicatorTests()
        {
            Engine.Reset();
        }

        [Fact]
        public void NetworkIndicatorShowsEachStateAndKeepsAnErrorForItsTime()
        {
            GameObject root = new GameObject("NetworkIndicator");
            // The root stays inactive until its children exist, so they are all present when the
            // indicator wakes.
            root.SetActive(false);
            NetworkIndicator indicator = root.AddComponent<NetworkIndicator>();
            indicator.iconFont = new Font();
            Text background = Add<Text>(root, "BgIcon"), attention = Add<Text>(root, "Attention"), label = Add<Text>(root, "Label");
            Add<Text>(attention.gameObject, "ExclamationMark");
            root.SetActive(true);

            Engine.RunFrames(1);
            Assert.Equal(("No Connection", Color.gray, true), (label.text, background.color, attention.gameObject.activeSelf));
            indicator.NextState = NetworkIndicator.IndicatorState.Connecting;
            Engine.RunFrames(1);
            // This step checks the label's colour, not the background's.
            Assert.Equal(("Connecting...", Color.gray, false), (label.text, label.color, attention.gameObject.activeSelf));
            indicator.NextState = NetworkIndicator.IndicatorState.Connected;
            Engine.RunFrames(1);
            Assert.Equal(("Connected", Color.white, false), (label.text, background.color, attention.gameObject.activeSelf));

            indicator.NextState = NetworkIndicator.IndicatorState.Error;
            Engine.RunFrames(1);
            // Connected is requested one frame after Error, yet the error stays for 299 more
            // frames and is replaced within 3 frames after that.
            indicator.NextState = NetworkIndicator.IndicatorState.Connected;
            Engine.RunFrames(299);
            Assert.Equal(("NetError:", Color.gray, true), (label.text, background.color, attention.gameObject.activeSelf));
            Engine.RunFrames(3);
            Assert.Equal("Connected", label.text);
        }

        [Fact]
        public void DotsSitOnTheCircleAndAreTriggeredInTurn()
        {
            Screen.SetSize(960, 540);
            GameObject root = new GameObject("Dots");
            root.SetActive(false);
            root.transform.position = new Vector3(400f, 300f, 0f);
            Animator[] dots = new Animator[4];
            for (int i = 0; i < dots.Length; i++)
            {
                dots[i] = Add<Animator>(root, "Dot" + i);
                Add<CircleShapeUI>(dots[i].gameObject, "Shape");
            }
            DotsIdleAnimController controller = root.AddComponent<DotsIdleAnimController>();
            controller.dotColor = Color.red;
            controller.dotRadius = 8f;
            controller.animSpeed = 0.5f;
            root.SetActive(true);
            Time.deltaTime = 0.5f;

            Engine.RunFrames(1);
            // The expected positions lie 25 units from the root at (400, 300): above, right, below
            // and left, in dot order.
            Vector3[] expected = { new Vector3(400f, 325f, 0f), new Vector3(425f, 300f, 0f), new Vector3(400f, 275f, 0f), new Vector3(375f, 300f, 0f) };
            for (int i = 0; i < dots.Length; i++)
            {
                Assert.True(Vector3.Distance(expected[i], dots[i].transform.position) < 0.01f, dots[i].transform.position.ToString());
                CircleShapeUI shape = dots[i].GetComponentInChildren<CircleShapeUI>();
                Assert.Equal(((Color32)Color.red, 8f), (shape.color, shape.radius));
            }
            // After the first frame only Dot1 has a trigger. Three frames later each dot has
            // exactly one, the scaleNow trigger.
            Assert.Equal(new[] { 0, 1, 0, 0 }, dots.Select(d => d.Triggers.Count));
            Engine.RunFrames(3);
            Assert.Equal(new[] { 1, 1, 1, 1 }, dots.Select(d => d.Triggers.Count));
            Assert.Equal("scaleNow", dots[0].Triggers.Single());
        }
    }
}
