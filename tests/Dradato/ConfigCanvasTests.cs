/*
 * Tests the config canvas with its general tab, and a single parameter line, against the user
 * config file. The constructor and Dispose clean up any loaded config around each test, so each
 * test starts from the defaults it expects, such as idle 120 and English. Build wires an inactive
 * canvas with its buttons, prefabs, two tab panels and two tab buttons. It shows the canvas with
 * toggle and runs one frame so the general tab fills itself from the prefabs, then caches that
 * tab's input field, toggles and dropdowns. Tests change those controls, press submit, reset or
 * factory reset, and check the controls and the text of the saved file.
 */
using System;
using System.IO;
using System.Linq;
using Dradato.Unity.IO.Serial;
using Dradato.Unity.UI.Prefabs.Config;
using UnityEngine;
using UnityEngine.UI;
using Xunit;
using ZenmeTra.Logging;
using ZenmeTra.XML.Config;

using static Tests.Dradato.SceneObjects;

namespace Tests.Dradato
{
    /// <summary>
    /// xUnit calls Dispose after each test, so no loaded config outlives it.
    /// </summary>
    public class ConfigCanvasTests : IDisposable
    {
        /// <summary>
        /// Path of the saved user config, read back as text to check what submit and factory reset
        /// wrote.
        /// </summary>
        const string USER = "DATA/user/config.xml";
        ConfigCanvasController canvas;
        TabGeneral general;
        InputField timeout;
        /// <summary>
        /// Children of the general tab in order: toggles[0] is the cursor visibility flag, and
        /// toggles 1 to 3 are the languages Deutsch, English and Français.
        /// </summary>
        Toggle[] toggles;
        /// <summary>
        /// dropdowns[0] is the default language and dropdowns[1] is the debug level.
        /// </summary>
        Dropdown[] dropdowns;
        /// <summary>
        /// Counts calls to delegateSaved; each submit press raises it once.
        /// </summary>
        int saved;

        public ConfigCanvasTests()
        {
            Engine.Reset();
            Workspace.Reset();
            if (XMLConfig.IsAvailable) XMLConfig.Instance.cleanUp();
        }

        public void Dispose()
        {
            if (XMLConfig.IsAvailable) XMLConfig.Instance.cleanUp();
        }

        /// <summary>The canvas's prefab layouts: a label Text at child 0 and the control at child 1, or a Toggle at child 0 with its label at the Toggle's child 1.</summary>
        static GameObject Prefab<T>(bool checkbox = false) where T : Component
        {
            GameObject root = new GameObject(typeof(T).Name);
            if (!checkbox) Add<Text>(root, "Label");
            GameObject control = Add<T>(root, "Control").gameObject;
            if (checkbox) Add<Image>(control, "Background");
            Add<Text>(control, "Caption");
            Engine.MakePrefab(root);
            return root;
        }

        void Build()
        {
            GameObject root = new GameObject("ConfigCanvas");
            // Kept inactive while the fields are assigned, since Unity wakes the components on an
            // object only once it is active.
            root.SetActive(false);
            canvas = root.AddComponent<ConfigCanvasController>();
            canvas.submitBtn = Add<Button>(root, "Submit");
            canvas.resetBtn = Add<Button>(root, "Reset");
            canvas.resetSystemBtn = Add<Button>(root, "FactoryReset");
            canvas.labelPrefab = Add<Text>(null, "Label").gameObject;
            Engine.MakePrefab(canvas.labelPrefab);
            canvas.dropdownPrefab = Prefab<Dropdown>();
            canvas.textFieldPrefab = Prefab<InputField>();
            canvas.checkboxPrefab = Prefab<Toggle>(true);
            canvas.tabPanels.Add(general = Add<TabGeneral>(root, "General"));
            canvas.tabPanels.Add(Add<TabGeneral>(root, "Second"));
            canvas.tabButtons.Add(Add<Button>(root, "Tab0"));
            canvas.tabButtons.Add(Add<Button>(root, "Tab1"));
            canvas.delegateSaved = () => saved++;
            // Activating the object still leaves it inactive, as the next assertion shows; toggle
            // is what shows the canvas.
            root.SetActive(true);
            Assert.False(root.activeSelf);
            canvas.toggle();
            // One frame lets the general tab build its controls before they are looked up.
            Engine.RunFrames(1);
            timeout = general.GetComponentInChildren<InputField>();
            toggles = general.GetComponentsInChildren<Toggle>();
            dropdowns = general.GetComponentsInChildren<Dropdown>();
        }

        string Shown(Dropdown dropdown)
        {
            // Text of the option the dropdown currently shows.
            return dropdown.options[dropdown.value].text;
        }

        [Fact]
        public void TabGeneralShowsEditsSavesResetsAndFactoryResetsTheUserConfig()
        {
            Build();
            Assert.Equal("120", timeout.text);
            // Defaults: cursor visible, Deutsch and English active, Français off.
            Assert.Equal(new[] { true, true, true, false }, toggles.Select(t => t.isOn));
            Assert.Equal("Français", toggles[3].GetComponentInChildren<Text>().text);
            Assert.Equal(new[] { "Deutsch", "English" }, dropdowns[0].options.Select(o => o.text));
            Assert.Equal("English", Shown(dropdowns[0]));
            // The debug level dropdown lists seven distinct levels and shows Info.
            Assert.Equal(7, dropdowns[1].options.Select(o => o.text).Distinct().Count());
            Assert.Equal(ApplicationLogger.DebugLevel.Info, Enum.Parse<ApplicationLogger.DebugLevel>(Shown(dropdowns[1])));
            Assert.Contains(general.GetComponentsInChildren<Text>(), t => t.text == "Active Languages:");
            // Clicking the second tab button hides the general tab, and changeTab by name brings
            // it back.
            canvas.tabButtons[1].onClick.Invoke();
            Assert.False(general.gameObject.activeSelf);
            canvas.changeTab("General");
            Assert.True(general.gameObject.activeSelf);

            timeout.text = "300";
            toggles[0].isOn = false;
            dropdowns[0].value = 0;
            toggles[3].isOn = true;
            // Option 5 is saved as debugLevel 5, and option 0 of the language dropdown as de_DE.
            dropdowns[1].value = 5;
            canvas.submitBtn.onClick.Invoke();
            Assert.Equal(1, saved);
            // Submit writes each of these attributes to the user config file.
            foreach (string value in new[] { "idle=\"300\"", "isCursorVisible=\"false\"", "debugLevel=\"5\"", "defaultLanguage=\"de_DE\"", "code=\"fr_FR\" isActive=\"true\"" })
            {
                Assert.Contains(value, File.ReadAllText(USER));
            }

            timeout.text = "1";
            toggles[3].isOn = false;
            dropdowns[0].value = 1;
            // Reset discards the unsaved edits and brings back the last saved values, not the
            // defaults.
            canvas.resetBtn.onClick.Invoke();
            Assert.Equal("300", timeout.text);
            Assert.True(toggles[3].isOn);
            Assert.Equal("Deutsch", Shown(dropdowns[0]));

            // Factory reset writes the defaults to the file and puts the controls back to them.
            canvas.resetSystemBtn.onClick.Invoke();
            Assert.Contains("idle=\"120\"", File.ReadAllText(USER));
            Assert.Equal("120", timeout.text);
            Assert.Equal(new[] { true, true, true, false }, toggles.Select(t => t.isOn));
            Assert.Equal("English", Shown(dropdowns[0]));
            Assert.Equal(ApplicationLogger.DebugLevel.Info, Enum.Parse<ApplicationLogger.DebugLevel>(Shown(dropdowns[1])));
            // A second toggle hides the canvas.
            canvas.toggle();
            Assert.False(canvas.gameObject.activeSelf);
        }

        [Fact]
        public void TheLastActiveLanguageStaysOnAndATabIndexPastTheEndIsRefused()
        {
            Build();
            // With Deutsch off, English is the last active language; turning it off is refused, so
            // its toggle stays on.
            toggles[1].isOn = false;
            toggles[2].isOn = false;
            Assert.True(toggles[2].isOn);
            Assert.Equal(new[] { "English" }, dropdowns[0].options.Select(o => o.text));
            // There are two tabs, so index 2 throws IndexOutOfRangeException and the general tab
            // stays shown.
            Assert.Throws<IndexOutOfRangeException>(() => canvas.changeTab(2));
            Assert.True(general.gameObject.activeSelf);
        }

        [Fact]
        public void TheDefaultLanguageIsTheOneShownAndSubmitAndResetsWorkFromAnotherTab()
        {
            Build();
            toggles[3].isOn = true;
            toggles[1].isOn = false;
            // With Français on and Deutsch off, the default language dropdown shows Français.
            Assert.Equal("Français", Shown(dropdowns[0]));
            // Submit and both resets are pressed while the second tab is shown, and they still act
            // on the general tab's values.
            canvas.tabButtons[1].onClick.Invoke();
            canvas.submitBtn.onClick.Invoke();
            Assert.Contains("defaultLanguage=\"fr_FR\"", File.ReadAllText(USER));
            Assert.Contains("code=\"de_DE\" isActive=\"false\"", File.ReadAllText(USER));
            canvas.resetBtn.onClick.Invoke();
            Assert.False(toggles[1].isOn);
            canvas.resetSystemBtn.onClick.Invoke();
            Assert.Equal(new[] { true, true, true, false }, toggles.Select(t => t.isOn));
            Assert.Equal("English", Shown(dropdowns[0]));
        }

        [Fact]
        public void AClearedIdleTimeoutKeepsItsValueAndTheOtherSettingsAreSaved()
        {
            Build();
            // An empty idle field is saved as the previous 120, and the rest of the form is saved
            // as usual.
            timeout.text = "";
            toggles[3].isOn = true;
            canvas.submitBtn.onClick.Invoke();
            Assert.Equal(1, saved);
            Assert.Contains("idle=\"120\"", File.ReadAllText(USER));
            Assert.Contains("code=\"fr_FR\" isActive=\"true\"", File.ReadAllText(USER));
        }

        /// <summary>
        /// A line with a label, an input field, a toggle and a button, which setup binds to one
        /// named parameter of the device.
        /// </summary>
        static ConfigTabParamLine Line(ConfigIODevice device, string name)
        {
            GameObject root = new GameObject(name);
            Add<Text>(root, "Label");
            Add<InputField>(root, "Value");
            Add<Toggle>(root, "Flag");
            Add<Button>(root, "Action");
            ConfigTabParamLine line = root.AddComponent<ConfigTabParamLine>();
            Engine.RunFrames(1);
            line.setup(device, name);
            return line;
        }

        [Fact]
        public void ParamLineShowsAParameterByTypeAndSavesAndResetsIt()
        {
            // The first IO device of the default user config, which has valueRight and switchSides
            // parameters.
            ConfigIODevice device = XMLConfig.Instance.UserConfig.IODevices[0];
            ConfigTabParamLine number = Line(device, "valueRight"), flag = Line(device, "switchSides");
            InputField input = number.GetComponentInChildren<InputField>();
            Assert.Equal("valueRight :", number.GetComponentInChildren<Text>().text);
            // The number parameter shows 1000 in a decimal-only input, with no toggle and its
            // button hidden.
            Assert.Equal(("1000", InputField.CharacterValidation.Decimal), (input.text, input.characterValidation));
            Assert.False(number.GetComponentsInChildren<Toggle>().Any() || number.Button.gameObject.activeSelf);
            // The bool parameter shows an unchecked toggle and no input field.
            Assert.False(flag.GetComponentInChildren<Toggle>().isOn || flag.GetComponentsInChildren<InputField>().Any());

            // An unsaved change marks the line dirty and puts a bold star before its label.
            number.updateValue(1020);
            Assert.True(number.IsDirty);
            Assert.Equal("<b>* </b>valueRight :", number.GetComponentInChildren<Text>().text);
            number.save();
            flag.updateValue(true);
            flag.save();
            Assert.False(number.IsDirty);
            // save writes the value back into the device's XML node and into its parameter table.
            Assert.Equal("1020", device.XmlNode.SelectSingleNode("param[@name='valueRight']").Attributes["value"].Value);
            Assert.True(bool.Parse(device.Params["switchSides"].value));

            PepperlFuchsRotaryEncoder encoder = new GameObject(device.GameObjectName).AddComponent<PepperlFuchsRotaryEncoder>();
            // An encoder parametrized from the device reads the saved values.
            encoder.parametrize(device);
            Assert.Equal((true, 0.0, 1020.0, true), (encoder.isCalibrated, encoder.valueLeft, encoder.valueRight, encoder.switchSides));

            number.updateValue(1);
            // reset drops the unsaved 1, returns to the saved 1020 and removes the star.
            number.reset();
            Assert.Equal("1020", input.text);
            Assert.Equal("valueRight :", number.GetComponentInChildren<Text>().text);
        }
    }
}
