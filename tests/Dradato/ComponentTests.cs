/*
 * Tests scene components configured from content XML, along with several small UI and scene
 * helpers. Start resets the engine, the workspace and any loaded config at the top of each test.
 * Component wraps param elements in a component element to build the NodeAssetComponent that
 * parametrize reads. Each test builds the objects a scene would hold, sets fields or parameters
 * and runs frames. It then checks transforms, parsed values, click events, materials and
 * selection. ParametrizedPart gives parametrize one field of each supported kind, so a single call
 * covers bool, int, float, double, Vector2 and an XML node.
 */
using System;
using System.Collections.Generic;
using System.Globalization;
using System.Reflection;
using System.Xml;
using Dradato.Unity.Components;
using Dradato.Unity.Components.UI;
using Dradato.Unity.Model.Common;
using Dradato.Unity.Scene.Cam;
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.UI;
using Xunit;
using ZenmeTra.Logging;
using ZenmeTra.XML.Common;
using ZenmeTra.XML.Config;

namespace Tests.Dradato
{
    /// <summary>A component of an asset that the content parametrizes with every kind of value.</summary>
    public class ParametrizedPart : AbstractParametrizableComponent
    {
        /// <summary>
        /// These fields are private and are set by name from the params, then read back through
        /// getParamValue; their names and types match AllowedParams.
        /// </summary>
        bool flag;
        int count;
        float speed;
        double factor;
        Vector2 size;
        NodeCamera nodeCamera;

        /// <summary>
        /// Each pair names a field and the type written in a param's type attribute; a new list is
        /// built on every read.
        /// </summary>
        public override List<ParamNameTypePair> AllowedParams
        {
            get
            {
                return new List<ParamNameTypePair> { new ParamNameTypePair("flag", "bool"), new ParamNameTypePair("count", "int"), new ParamNameTypePair("speed", "float"),
                    new ParamNameTypePair("factor", "double"), new ParamNameTypePair("size", "Vector2"), new ParamNameTypePair("nodeCamera", "xmlNode") };
            }
        }
    }

    public class ComponentTests
    {
        static void Start()
        {
            Engine.Reset();
            Workspace.Reset();
            if (XMLConfig.IsAvailable) XMLConfig.Instance.cleanUp();
        }

        static NodeAssetComponent Component(string parameters)
        {
            XmlDocument doc = new XmlDocument();
            // All params go inside one component element, the shape NodeAssetComponent is built
            // from.
            doc.LoadXml("<component className='Part'>" + parameters + "</component>");
            return new NodeAssetComponent(doc.DocumentElement);
        }

        [Fact]
        public void ObjectRotationTurnsTheObjectWhileTheControlPanelIsPressed()
        {
            Start();
            // The panel that receives the rotation's triggers is the ControlPanel child of
            // CameraControlCanvas, as the trigger count below shows.
            GameObject canvas = new GameObject("CameraControlCanvas");
            EventTrigger panel = SceneObjects.Child(canvas, "ControlPanel").AddComponent<EventTrigger>();
            GameObject rig = new GameObject("CameraRig");
            SceneObjects.Child(rig, "Camera").AddComponent<Camera>();
            ShowRoomOrbit orbit = rig.AddComponent<ShowRoomOrbit>();
            GameObject pump = new GameObject("Pump");
            pump.transform.rotation = Quaternion.Euler(0f, 90f, 0f);
            ObjectRotation rotation = pump.AddComponent<ObjectRotation>();
            // resetRotationOnEnable brings back the starting rotation when the object is enabled
            // again, and useOrbitPitch passes vertical drag on to the orbit.
            rotation.parametrize(Component("<param name='resetRotationOnEnable' value='true'/><param name='invertRotation' value='true'/><param name='useOrbitPitch' value='true'/>"));
            Engine.RunFrames(1);
            Assert.Equal(90f, pump.transform.rotation.eulerAngles.y, 3);
            // After one frame the rotation has added two trigger entries to the panel.
            Assert.Equal(2, panel.triggers.Count);

            // While the panel is held, horizontal drag turns the pump: 11 frames at 2, then
            // settling, take its yaw from 90 to 110, and the vertical 1 becomes an orbit pitch
            // target of -10.
            panel.OnPointerDown(new PointerEventData(null));
            Input.SetMouseButton(0, true);
            Input.SetAxis("Mouse X", 2f);
            Input.SetAxis("Mouse Y", 1f);
            Engine.RunFrames(11);
            panel.OnPointerUp(new PointerEventData(null));
            Engine.RunFrames(600);
            Assert.Equal(110f, pump.transform.rotation.eulerAngles.y, 3);
            Assert.Equal(-10f, orbit.pitchAngleTarget);

            // Disabling and enabling the pump resets its yaw to the starting 90.
            pump.SetActive(false);
            pump.SetActive(true);
            Assert.Equal(90f, pump.transform.rotation.eulerAngles.y, 3);
            // Destroying the pump removes its triggers from the panel once the frame ends.
            UnityEngine.Object.Destroy(pump);
            Engine.RunFrames(1);
            Assert.Empty(panel.triggers);
        }

        [Fact]
        public void ParametrizeSetsEveryKindOfFieldFromTheComponentNodeUnderAGermanSystem()
        {
            Start();
            ParametrizedPart part = new GameObject("Part").AddComponent<ParametrizedPart>();
            CultureInfo culture = CultureInfo.CurrentCulture;
            // German culture uses a comma as the decimal separator, so reading 1.5 and 0.25
            // correctly shows that parsing does not follow the current culture.
            CultureInfo.CurrentCulture = new CultureInfo("de-DE");
            try
            {
                // In the Vector2 value the comma separates x from y; the xmlNode param has an
                // empty value and takes its camera from the child element.
                part.parametrize(Component("<param name='flag' value='true' type='bool'/><param name='count' value='3' type='int'/><param name='speed' value='1.5' type='float'/>"
                    + "<param name='factor' value='0.25' type='double'/><param name='size' value='2,4.5' type='Vector2'/>"
                    + "<param name='nodeCamera' value='' type='xmlNode'><camera type='Fixed' distance='6'/></param>"));
            }
            finally
            {
                // Restored in finally even if parametrize throws, so later tests do not run under
                // de-DE.
                CultureInfo.CurrentCulture = culture;
            }
            // getParamValue returns boxed values, so the expected array is object[] and each entry
            // compares by type and value: 3 as int, 1.5 as float and 0.25 as double.
            Assert.Equal(new object[] { true, 3, 1.5f, 0.25, new Vector2(2f, 4.5f) },
                new[] { part.getParamValue("flag"), part.getParamValue("count"), part.getParamValue("speed"), part.getParamValue("factor"), part.getParamValue("size") });
            NodeCamera camera = (NodeCamera)part.getParamValue("nodeCamera");
            Assert.Equal(NodeCamera.CameraType.Fixed, camera.CamType);
            Assert.Equal(6f, camera.Distance);
        }

        [Fact]
        public void ClickSpeedCooldownAndMultiClickerCountClicks()
        {
            Start();
            ClickSpeedController speed = new GameObject("ClickSpeed").AddComponent<ClickSpeedController>();
            MultiClicker clicker = new GameObject("Logo").AddComponent<MultiClicker>();
            List<int> clicks = new List<int>();
            clicker.OnClick.AddListener(() => clicks.Add(1));
            clicker.OnDoubleClick.AddListener(() => clicks.Add(2));
            clicker.OnTripleClick.AddListener(() => clicks.Add(3));
            Engine.RunFrames(1);
            Assert.True(speed.IsClickAllowed);
            // A recognised click blocks further clicks: 25 frames later IsClickAllowed is false,
            // and after 10 more it is true again.
            speed.recogniceClick();
            Engine.RunFrames(25);
            Assert.False(ClickSpeedController.Instance.IsClickAllowed);
            Engine.RunFrames(10);
            Assert.True(speed.IsClickAllowed);

            // Groups of 1, 3 and 2 clicks, 5 frames apart, with 20 frames after each group; each
            // group raises only the event for its own count.
            foreach (int count in new[] { 1, 3, 2 })
            {
                for (int i = 0; i < count; i++)
                {
                    clicker.OnPointerClick(new PointerEventData(null));
                    Engine.RunFrames(5);
                }
                Engine.RunFrames(20);
            }
            Assert.Equal(new[] { 1, 3, 2 }, clicks);
            Assert.Empty(Engine.Exceptions);
        }

        [Fact]
        public void MaterialSwitcherSwitchesToTheAlternateMaterialsAndBack()
        {
            Start();
            Material steel = new Material(null) { name = "steel" }, rubber = new Material(null) { name = "rubber" }, glass = new Material(null) { name = "glass" };
            GameObject pump = new GameObject("Pump");
            MeshRenderer body = SceneObjects.Child(pump, "Body").AddComponent<MeshRenderer>();
            body.materials = new[] { steel, rubber };
            MeshRenderer lid = SceneObjects.Child(pump, "Lid").AddComponent<MeshRenderer>();
            lid.materials = new[] { steel };
            MaterialSwitcher switcher = pump.AddComponent<MaterialSwitcher>();
            // scanMaterials is a coroutine, so it is started by hand here and then given two
            // frames.
            switcher.StartCoroutine(switcher.scanMaterials());
            Engine.RunFrames(2);
            // The keys are the renderer objects' names, in child order.
            Assert.Equal(new[] { "Body", "Lid" }, switcher.AlternateMaterials.Keys);
            // getMaterialByName looks among the materials found on the renderers; glass is on none
            // of them, so the result is null.
            Assert.Same(rubber, switcher.getMaterialByName("rubber"));
            Assert.Null(switcher.getMaterialByName("glass"));

            switcher.AlternateMaterials["Body"] = new[] { glass, glass };
            switcher.AlternateMaterials["Lid"] = new[] { rubber };
            switcher.switchMaterials(MaterialSwitcher.MaterialState.Alternate);
            Engine.RunFrames(1);
            // The names run renderer by renderer and slot by slot: Body's two, then Lid's one.
            Assert.Equal(new[] { "glass", "glass", "rubber" }, switcher.getCurrentMaterialNames());
            switcher.switchMaterials(MaterialSwitcher.MaterialState.Original);
            Engine.RunFrames(1);
            Assert.Equal(new[] { "steel", "rubber", "steel" }, switcher.getCurrentMaterialNames());
            // A null entry leaves that renderer on its steel material while the others switch, and
            // the state still reads Alternate.
            switcher.AlternateMaterials["Lid"] = null;
            switcher.switchMaterials(MaterialSwitcher.MaterialState.Alternate);
            Engine.RunFrames(1);
            Assert.Equal(MaterialSwitcher.MaterialState.Alternate, switcher.State);
            Assert.Equal(new[] { "glass", "glass", "steel" }, switcher.getCurrentMaterialNames());
            switcher.switchMaterials(MaterialSwitcher.MaterialState.Original);
            Engine.RunFrames(1);

            // assignSingleAlternateMaterial sets the alternate from one array, and switching to it
            // reports Alternate.
            switcher.assignSingleAlternateMaterial(new[] { glass });
            switcher.switchMaterials(MaterialSwitcher.MaterialState.Alternate);
            Engine.RunFrames(1);
            Assert.Equal(MaterialSwitcher.MaterialState.Alternate, switcher.State);
            Assert.Equal(new[] { "glass", "glass" }, switcher.getCurrentMaterialNames());
        }

        [Fact]
        public void HighlanderKeepsTheFirstOfANameAndTheLinkerKeepsTheAssetAndItsTransform()
        {
            Start();
            // theHighlands is static and private, so it is cleared through reflection before the
            // check.
            typeof(HighlanderAsset).GetField("theHighlands", BindingFlags.Static | BindingFlags.NonPublic).SetValue(null, new List<string>());
            GameObject first = new GameObject("Pump");
            first.AddComponent<HighlanderAsset>();
            GameObject second = new GameObject("Pump");
            second.AddComponent<HighlanderAsset>();
            // After a frame the second object named Pump is gone while the first one remains.
            Engine.RunFrames(1);
            // Unity's overloaded == reports a destroyed object as null, so the checks use ==
            // rather than Assert.Null and Assert.NotNull.
            Assert.True(first != null);
            Assert.True(second == null);

            AssetModelViewLinkerNew linker = first.AddComponent<AssetModelViewLinkerNew>();
            XmlDocument doc = new XmlDocument();
            doc.LoadXml("<asset type='AssetStaticModel' id='pump' smid='SM7'/>");
            // A NodeAsset built from an asset element; SMId reads its smid attribute.
            linker.Asset = new NodeAsset(doc.DocumentElement);
            first.transform.position = new Vector3(1f, 2f, 3f);
            first.transform.localScale = new Vector3(2f, 2f, 2f);
            first.transform.rotation = Quaternion.Euler(0f, 45f, 0f);
            // preserveTransform copies the position, scale and rotation into the linker's fields;
            // the rotation is checked on y as 45.
            linker.preserveTransform();
            Assert.Equal("SM7", linker.Asset.SMId);
            Assert.Equal(new[] { new Vector3(1f, 2f, 3f), new Vector3(2f, 2f, 2f) }, new[] { linker.position, linker.scale });
            Assert.Equal(45f, linker.rotation.y, 3);
        }

        [Fact]
        public void AlignmentPlacesElementsBesideThePreviousOneAndTabMovesTheSelection()
        {
            Start();
            RectTransform previous = (RectTransform)new GameObject("Title").transform;
            // The previous element is 200 by 50, with its pivot at the top left, at (10, -20).
            previous.sizeDelta = new Vector2(200f, 50f);
            previous.pivot = new Vector2(0f, 1f);
            previous.localPosition = new Vector3(10f, -20f, 0f);
            DynamicUIComponentAlignment[] aligned = new DynamicUIComponentAlignment[3];
            DynamicUIComponentAlignment.AlignAxis[] axes = { DynamicUIComponentAlignment.AlignAxis.VerticalDown, DynamicUIComponentAlignment.AlignAxis.HorizontalLeft, DynamicUIComponentAlignment.AlignAxis.HorizontalRight };
            for (int i = 0; i < 3; i++)
            {
                aligned[i] = new GameObject("Line" + i).AddComponent<DynamicUIComponentAlignment>();
                RectTransform rect = (RectTransform)aligned[i].transform;
                rect.sizeDelta = new Vector2(80f, 30f);
                rect.pivot = new Vector2(0f, 1f);
                aligned[i].previousObject = previous;
                aligned[i].additionalSpacing = 5f;
                aligned[i].alignAxis = axes[i];
            }
            Engine.RunFrames(1);
            // VerticalDown gives y = -20 - 50 - 5 = -75. HorizontalLeft gives x = 10 - 80 - 5 =
            // -75, counting its own width of 80. HorizontalRight gives x = 10 + 200 + 5 = 215.
            Assert.Equal(new[] { -75f, -75f, 215f }, new[] { aligned[0].transform.localPosition.y, aligned[1].transform.localPosition.x, aligned[2].transform.localPosition.x });

            // The tab part starts after another engine reset, with its own EventSystem for the
            // navigator.
            Engine.Reset();
            new GameObject("EventSystem").AddComponent<EventSystem>();
            new GameObject("Navigator").AddComponent<UITabNavigator>().findFirstSelectable = true;
            Button[] buttons = new Button[3];
            Vector3[] places = { new Vector3(0f, 0f, 0f), new Vector3(100f, 0f, 0f), new Vector3(0f, -100f, 0f) };
            for (int i = 0; i < 3; i++)
            {
                buttons[i] = new GameObject("Button" + i).AddComponent<Button>();
                buttons[i].transform.position = places[i];
            }
            List<GameObject> selected = new List<GameObject>();
            // Tab, Tab, then Tab with left shift; each step runs two frames and records what the
            // EventSystem has selected by then.
            foreach (bool shift in new[] { false, false, true })
            {
                Input.PressKey(KeyCode.Tab);
                if (shift) Input.PressKey(KeyCode.LeftShift);
                Engine.RunFrames(2);
                selected.Add(EventSystem.current.currentSelectedGameObject);
            }
            Assert.Equal(new[] { buttons[1].gameObject, buttons[2].gameObject, buttons[0].gameObject }, selected);
        }
    }
}
