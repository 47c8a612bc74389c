/*
 * Loads the shipped ui.xml through the XMLUnityUI singleton and checks the model it builds. The
 * model covers scenes and their variants, per-locale fonts and label texts, views with localized
 * video URLs, assets with localized bundle URLs and encryption flags, and orbit or fixed cameras.
 * Before Instance is read, the constructor resets the engine and workspace, copies the XML into
 * DATA/system, points Application.dataPath at the shipped data and clears the singleton's static
 * fields. The last test calls the static parsing helpers, and a UIFont built from a hand-written
 * node, without the document.
 */
using System;
using System.Collections;
using System.IO;
using System.Reflection;
using System.Xml;
using Dradato.Unity.Model;
using Dradato.Unity.Model.Common;
using Dradato.Unity.Model.UI;
using Dradato.Unity.UI.Buttons;
using UnityEngine;
using UnityEngine.UI;
using Xunit;
using ZenmeTra.Security;

namespace Tests.Dradato
{
    public class ModelTests
    {
        /// <summary>
        /// Built and fully parsed in the constructor; xUnit creates a new class instance per test,
        /// so each test reads a fresh parse.
        /// </summary>
        readonly XMLUnityUI ui;

        // The shipped ui.xml in DATA/system and the fonts in the Resources folder under Application.dataPath.
        public ModelTests()
        {
            Engine.Reset();
            Workspace.Reset();
            string shipped = Path.Combine(AppContext.BaseDirectory, "DradatoData");
            // Overwrite is on, so each run replaces whatever ui.xml an earlier test left in the
            // workspace.
            File.Copy(Path.Combine(shipped, "system/ui.xml"), "DATA/system/ui.xml", true);
            Application.dataPath = shipped;
            // Both static fields are set to null by reflection, so the next Instance access builds
            // a new object instead of returning the one cached by an earlier test.
            foreach (string field in new[] { "instance", "fontLookupPath" })
            {
                typeof(XMLUnityUI).GetField(field, BindingFlags.Static | BindingFlags.NonPublic).SetValue(null, null);
            }
            ui = XMLUnityUI.Instance;
            // Calling MoveNext until it returns false runs the loading coroutine to its end on
            // this thread without any engine frame; the values it yields are ignored.
            IEnumerator steps = ui.loadAndParseDocAsync();
            while (steps.MoveNext()) { }
        }

        [Fact]
        public void ReadsScenesFontsTextsViewsAssetsAndCameras()
        {
            // getScene with only a type returns that type's default scene (showroom here). With an
            // ID it picks that variant, and an unknown ID or a type with no scene gives null. The
            // three scenes are showroom, compact and the loading scene read below.
            UIWorldScene main = ui.getScene(UIWorldScene.SceneType.Main);
            Assert.Equal(3, ui.Scenes.Length);
            Assert.Equal("showroom", main.ID);
            Assert.Equal("compact", ui.getScene(UIWorldScene.SceneType.Main, "compact").ID);
            Assert.Null(ui.getScene(UIWorldScene.SceneType.Main, "wide"));
            Assert.Null(ui.getScene(UIWorldScene.SceneType.Teaser));

            // Fonts are keyed by label ID and locale: title has its own de_DE entry, body returns
            // the same UIFont object for both locales, and an unknown locale or label gives null.
            Assert.Equal(("Sans", 32), (ui.getFont("title", "en_GB").Name, ui.getFont("title", "en_GB").Size));
            Assert.Equal("SansCondensed", ui.getFont("title", "de_DE").Name);
            Assert.Same(ui.getFont("body", "en_GB"), ui.getFont("body", "de_DE"));
            Assert.Null(ui.getFont("title", "fr_FR"));
            Assert.Null(ui.getFont("caption", "en_GB"));
            // Label texts differ from fonts here: fr_FR has no font yet still yields the Welcome
            // text, and only an unknown label ID gives null.
            Assert.Equal("Willkommen", ui.getLocalizedTextForLabel("welcome", "de_DE"));
            Assert.Equal("Welcome", ui.getLocalizedTextForLabel("welcome", "fr_FR"));
            Assert.Null(ui.getLocalizedTextForLabel("goodbye", "en_GB"));

            UIWorldView hall = main.getView(UIWorldView.ViewType.Showroom);
            // Without a locale, getVideoUrl returns the hall_en file; the loading view has a
            // single video, which is returned for de_DE as well.
            Assert.Equal("DATA/content/videos/hall_de.mp4", hall.getVideoUrl("de_DE"));
            Assert.Equal("DATA/content/videos/hall_en.mp4", hall.getVideoUrl());
            Assert.Equal("DATA/content/videos/intro.mp4", ui.getScene(UIWorldScene.SceneType.Loading).Views[0].getVideoUrl("de_DE"));
            Assert.Null(main.getView(UIWorldView.ViewType.Company));

            NodeAsset pump = main.Assets[0];
            Assert.Equal((AssetType.AssetStaticModel, "pump", "housing"), (pump.Type, pump.Id, pump.SubType));
            // Asset URLs follow the same locale rule, but encryption is set per locale: fr_FR
            // reports encrypted while de_DE does not.
            Assert.Equal("content/models/pump_en.bundle", pump.getUrl());
            Assert.Equal("content/models/pump_de.bundle", pump.getUrl("de_DE"));
            Assert.Equal((true, CryptoMode.ASSETSCRAMBLER), (pump.isEncrypted("fr_FR"), pump.getEncryptionMode()));
            Assert.False(pump.isEncrypted("de_DE"));
            // Component parameter values stay strings, so invertRotation compares as "true", not
            // as a bool.
            Assert.Equal(("Housing", "true"), (pump.Components[0].TargetName, pump.Components[0].Params["invertRotation"].value));
            Assert.False(hall.hasAssets());

            // The orbit values come from the main scene; the showroom view carries its own fixed
            // camera, and the product view has none.
            Assert.Equal((NodeCamera.CameraType.Orbit, 5f, 3f, 8f), (main.Camera.CamType, main.Camera.Distance, main.Camera.MinDistance, main.Camera.MaxDistance));
            Assert.Equal((20f, 60f, 10f), (main.Camera.Angle, main.Camera.MaxAngle, main.Camera.RotOffset));
            Assert.Equal(NodeCamera.CameraType.Fixed, hall.Camera.CamType);
            Assert.False(main.getView(UIWorldView.ViewType.Product).hasCamera());
        }

        [Fact]
        public void FontsAndTransformsApplyToComponentsAndGameObjects()
        {
            UIFont title = ui.getFont("title", "en_GB");
            Text text = new GameObject("Text").AddComponent<Text>();
            // applyFontSetup on a Text sets font, size, text and colour together; the title colour
            // arrives as opaque 1A2B3C.
            title.applyFontSetup(text, "Welcome");
            Assert.Equal(("Sans", 32, "Welcome"), (text.font.name, text.fontSize, text.text));
            Assert.Equal(new Color32(0x1A, 0x2B, 0x3C, 0xFF), (Color32)text.color);

            GameObject bare = new GameObject("Bare");
            // Given a GameObject with no Text, applyFontSetup adds one, which is why GetComponent
            // finds it afterwards.
            ui.getFont("title", "de_DE").applyFontSetup(bare);
            Assert.Equal("SansCondensed", bare.GetComponent<Text>().font.name);

            GameObject buttonObject = new GameObject("Button");
            new GameObject("Label").AddComponent<Text>().transform.SetParent(buttonObject.transform);
            LabeledButton button = buttonObject.AddComponent<LabeledButton>();
            // The button's text comes from the de_DE start label, and the label is read only after
            // one frame has run.
            ui.getFont("body", "de_DE").applyFontSetup(button, ui.getLocalizedTextForLabel("start", "de_DE"), true);
            Engine.RunFrames(1);
            Text label = button.ComponentLabel;
            Assert.Equal(("Sans", 18, "Starten", Color.black), (label.font.name, label.fontSize, label.text, label.color));

            GameObject model = new GameObject("Pump"), camera = new GameObject("Camera"), stage = new GameObject("Stage");
            // The parent sits at (5,5,5), so the asserted (1,0,2) is the model's world position,
            // not its local one.
            stage.transform.position = new Vector3(5, 5, 5);
            model.transform.SetParent(stage.transform);
            UIWorldScene main = ui.getScene(UIWorldScene.SceneType.Main);
            main.Assets[0].applyTransform(model);
            Assert.Equal(new Vector3(1, 0, 2), model.transform.position);
            Assert.Equal(new Vector3(2, 2, 2), model.transform.localScale);
            Assert.True(Math.Abs(model.transform.rotation.eulerAngles.y - 90) < 0.01f);
            // The main scene's orbit camera puts the camera at (0,1.5,-5) tilted 15° about x.
            // Applying the showroom view's fixed camera afterwards replaces the position with
            // (2,1,-3) and leaves the tilt at 15°.
            main.Camera.applyTransform(camera);
            Assert.Equal(new Vector3(0, 1.5f, -5), camera.transform.position);
            Assert.True(Math.Abs(camera.transform.rotation.eulerAngles.x - 15) < 0.01f);
            main.getView(UIWorldView.ViewType.Showroom).Camera.applyTransform(camera);
            Assert.Equal(new Vector3(2, 1, -3), camera.transform.position);
            Assert.True(Math.Abs(camera.transform.rotation.eulerAngles.x - 15) < 0.01f);
            Assert.Empty(Engine.Exceptions);
        }

        [Fact]
        public void VectorsColoursAndMissingFontsParseAsTheRulesSay()
        {
            XmlDocument doc = new XmlDocument();
            // Node a carries all three coordinates and an #AARRGGBB colour, node b only x and y
            // with a six-digit 0x colour, and node c no attributes at all.
            doc.LoadXml("<n><UIFont name='Missing' labelID='x' size='9' color='#80FF0010' x='1.5' y='-2' z='3' />"
                + "<b color='0x102030' x='1' y='2' /><c /></n>");
            XmlNode a = doc.DocumentElement.ChildNodes[0], b = a.NextSibling, c = b.NextSibling;
            Assert.Equal(new Vector3(1.5f, -2, 3), AbstractUnityXMLParser.parseVector3(a));
            // A missing z makes parseVector3 return null rather than a vector with zero z.
            Assert.Null(AbstractUnityXMLParser.parseVector3(b));
            // #80FF0010 reads alpha first: 0x80 gives alpha 128, then FF, 00, 10 give 255, 0, 16.
            // The six-digit 0x102030 form has no alpha and becomes opaque, and a node with no
            // color attribute gives null.
            Assert.Equal(new Color32(255, 0, 16, 128), (Color32)AbstractUnityXMLParser.parseColorAttribute(a).Value);
            Assert.Equal(new Color32(16, 32, 48, 255), (Color32)AbstractUnityXMLParser.parseColorAttribute(b).Value);
            Assert.Null(AbstractUnityXMLParser.parseColorAttribute(c));

            Text text = new GameObject("Text").AddComponent<Text>();
            text.text = "kept";
            // No font named Missing exists, so applyFontSetup changes nothing: the text stays
            // "kept" and the size stays 14 even though the node says 9.
            new UIFont(a).applyFontSetup(text, "replaced");
            Assert.Equal(("kept", 14), (text.text, text.fontSize));
        }
    }
}
