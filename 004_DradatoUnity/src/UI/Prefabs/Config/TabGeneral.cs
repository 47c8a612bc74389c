/*
 * General settings tab. Start builds widgets for idle timeout, cursor visibility, languages and
 * debug level through ConfigCanvasController, and binds each one to a user-config XML attribute.
 * The language toggles and the default-language dropdown are kept in step: toggling rebuilds the
 * dropdown from the labels of the active toggles. Languages are matched to toggles and options by
 * display name throughout. reset copies the user config into the widgets and save writes the
 * widgets into the user config, and both skip any widget that was never created.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

using ZenmeTra.Logging;
using ZenmeTra.XML.Config;
using UnityEngine.UI;
using System;
using System.Linq;
using UnityEngine.Events;

namespace Dradato.Unity.UI.Prefabs.Config
{


    public class TabGeneral : AbstractConfigPanel
    {
        /// <summary>
        /// Anchor of the default-language dropdown. layoutLanguageSettings lowers it as it places
        /// rows, so it ends below the last checkbox.
        /// </summary>
        public Vector2 anchorLanguage;
        protected ConfigLanguage defaultLanguage;
        protected List<ConfigLanguage> configLanguages;
        protected List<string> activeLanguageNames;
        protected bool isInitialized = false;
        
        //UI elements
        protected InputField inputTimeout;
        protected Toggle toggleCursor;
        protected Dropdown dropdownDefaultLanguage;
        protected Dropdown dropdownDebugLvl;
        protected List<Toggle> languageToggles;
        

        //---------INITIALISIERUNG---------//
        protected void Start()
        {
            layoutTimeoutSettings();

            layoutCursorSettings();
            
            layoutLanguageSettings();

            layoutDebugSettings();
        }
        
        protected void Update()
        {
          
        }

        protected virtual void layoutLanguageSettings()
        {
            defaultLanguage = XMLConfig.Instance.UserConfig.Languages.DefaultLanguage;
            configLanguages = XMLConfig.Instance.UserConfig.Languages.AllLanguages;
            activeLanguageNames = new List<string>();
            foreach (ConfigLanguage c in configLanguages)
            {
                if (c.IsActive) activeLanguageNames.Add(c.CustomDisplayName);
            }

            // The preselected option is the default language's display name, or null if that
            // language is not among the active ones.
            dropdownDefaultLanguage = ConfigCanvasController.Instance.createTextDropdown(XMLConfig.Instance.UserConfig.Languages.XmlNode.Attributes["defaultLanguage"], activeLanguageNames, activeLanguageNames.Find(x => x.Equals(defaultLanguage.CustomDisplayName)), transform, anchorLanguage, "Default Language:");
            dropdownDefaultLanguage.onValueChanged.AddListener(delegate
            {
                updateDefaultLanguage();
            });

            int i = 0;
            // The label and the first checkbox share an anchor 50 below the dropdown, and each
            // later checkbox sits 30 lower: a dropdown at y 200 gives rows at 150, 120 and 90.
            anchorLanguage.y -= 50;
            ConfigCanvasController.Instance.createLabel("Active Languages:", transform, anchorLanguage);
            languageToggles = new List<Toggle>();
            foreach (ConfigLanguage c in configLanguages)
            {
                Toggle l = ConfigCanvasController.Instance.createCheckbox(configLanguages[i].XmlNode.Attributes["isActive"], configLanguages[i].IsActive, transform, anchorLanguage, configLanguages[i].CustomDisplayName);
                // l is declared inside the loop, so each listener captures its own toggle.
                l.onValueChanged.AddListener(delegate {
                    anyLngToggleChanged(l);
                });
                languageToggles.Add(l);
                anchorLanguage.y -= 30;
                i++;
            }
        }

        protected void updateDefaultLanguage()
        {
            Debug.LogError(defaultLanguage.CustomDisplayName + " <-> " + dropdownDefaultLanguage.options[dropdownDefaultLanguage.value].text);
            
            // Only display names are compared. The new default is the first language whose display
            // name equals the selected option text.
            if (defaultLanguage.CustomDisplayName != dropdownDefaultLanguage.options[dropdownDefaultLanguage.value].text)
            {
                defaultLanguage = configLanguages.Find(x => x.CustomDisplayName.Equals(dropdownDefaultLanguage.options[dropdownDefaultLanguage.value].text));
            }
            Debug.LogError(defaultLanguage.CustomDisplayName);
        }
        

        protected void anyLngToggleChanged(Toggle currentToggle)
        {
            List<Toggle> activeToggles = languageToggles.FindAll(x => x.isOn == true);

            if (activeToggles.Count == 0)
            {
                // Switching off the last active language is undone here. The isOn setter fires
                // onValueChanged again, so this method reruns with one toggle on and rebuilds the
                // list.
                currentToggle.isOn = !currentToggle.isOn;
                return;
            }

            activeLanguageNames.Clear();
            dropdownDefaultLanguage.options.Clear(); 
            foreach (Toggle t in activeToggles)
            {
                // Option texts come from the toggle labels, inactive ones included, in toggle
                // order.
                activeLanguageNames.Add(t.transform.GetComponentInChildren<Text>(true).text);
            }
            dropdownDefaultLanguage.AddOptions(activeLanguageNames);
            // The selected index is kept only where it still fits. With options A, B, C and C
            // selected, turning B off leaves two options, so index 2 falls back to 0 and A becomes
            // the default.
            if (dropdownDefaultLanguage.value >= dropdownDefaultLanguage.options.Count) dropdownDefaultLanguage.value = 0;
            updateDefaultLanguage();
        }

        protected virtual void layoutTimeoutSettings()
        {
            // The idle field is bound by XPath to the idle attribute of the timeouts node under
            // the root node, at a fixed position.
            inputTimeout = ConfigCanvasController.Instance.createTextInput(XMLConfig.Instance.UserConfig.XmlNode.SelectSingleNode("/" + ZenmeTra.XML.AbstractXMLParser.ROOT_NODE + "/docConfig/timeouts").Attributes["idle"], XMLConfig.Instance.UserConfig.IdleTimeout.ToString(), transform, new Vector2(-200, 410), "Idle Timeout:");
        }
        protected virtual void layoutCursorSettings()
        {
            toggleCursor = ConfigCanvasController.Instance.createCheckbox(XMLConfig.Instance.UserConfig.Input.XmlNode.Attributes["isCursorVisible"], XMLConfig.Instance.UserConfig.Input.IsCursorVisible, transform, new Vector2(-200f, 360f), "Is Cursor Visible:");
        }

        protected virtual void layoutDebugSettings()
        {

            // Distinct drops enum members that share a value. Only the first seven distinct
            // values, in Enum.GetValues order, are offered, and the current level's name is
            // preselected.
            IEnumerable<ApplicationLogger.DebugLevel> values = Enum.GetValues(typeof(ApplicationLogger.DebugLevel)).Cast<ApplicationLogger.DebugLevel>().Distinct();
            List<string> debugLevels = new List<string>();
            int i = 0;
            foreach (ApplicationLogger.DebugLevel v in values)
            {
                if (i < 7) debugLevels.Add(v.ToString());
                i++;
            }
            dropdownDebugLvl = ConfigCanvasController.Instance.createTextDropdown(XMLConfig.Instance.UserConfig.Languages.XmlNode.Attributes["debugLevel"],
                debugLevels, XMLConfig.Instance.UserConfig.DebugLvl.ToString() , transform, new Vector2(-200f, 310f), "Debug Level");
        }

        public override void reset()
        {
            NodeConfig config = XMLConfig.Instance.UserConfig;
            // Each widget is checked because reset can run before Start has created it.
            if (inputTimeout != null)
            {
                inputTimeout.text = config.IdleTimeout.ToString();
            }
            if (toggleCursor != null)
            {
                toggleCursor.isOn = config.Input.IsCursorVisible;
            }
            if (dropdownDebugLvl != null)
            {
                dropdownDebugLvl.value = dropdownDebugLvl.options.FindIndex(x => x.text.Equals(config.DebugLvl.ToString()));
            }
            if (languageToggles != null)
            {
                // Active languages are switched on first, so no step leaves every toggle off.
                configLanguages = config.Languages.AllLanguages;
                foreach (ConfigLanguage c in configLanguages.OrderBy(x => !x.IsActive))
                {
                    // Toggles are found by their label text. Each toggle that changes fires
                    // anyLngToggleChanged, which rebuilds activeLanguageNames and the dropdown
                    // options before IndexOf below reads them.
                    languageToggles.Find(x => x.transform.GetComponentInChildren<Text>(true).text.Equals(c.CustomDisplayName)).isOn = c.IsActive;
                }
                defaultLanguage = config.Languages.DefaultLanguage;
                dropdownDefaultLanguage.value = activeLanguageNames.IndexOf(defaultLanguage.CustomDisplayName);
            }
        }

        public override void save()
        {
            // A timeout that does not parse as an int, such as "abc", leaves the stored value
            // unchanged.
            if (inputTimeout != null && int.TryParse(inputTimeout.text, out int idle))
            {
                XMLConfig.Instance.UserConfig.IdleTimeout = idle;
            }
            if (toggleCursor != null)
            {
                XMLConfig.Instance.UserConfig.Input.IsCursorVisible = toggleCursor.isOn;
            }
            if (dropdownDebugLvl != null)
            {
                // The option text is parsed back into the enum; a text that names no member is
                // ignored.
                bool success = Enum.TryParse(dropdownDebugLvl.options[dropdownDebugLvl.value].text, out ApplicationLogger.DebugLevel dlvl);
                if (success)
                {
                    XMLConfig.Instance.UserConfig.DebugLvl = dlvl;
                }
            }
            
            if (defaultLanguage != null)
            {
                XMLConfig.Instance.UserConfig.Languages.DefaultLanguage = defaultLanguage;
            }
            if (languageToggles != null)
            {
                // Every configured language needs a toggle labelled with its display name, since t
                // is used without a check.
                foreach (ConfigLanguage c in XMLConfig.Instance.UserConfig.Languages.AllLanguages)
                {       
                    Toggle t = languageToggles.Find(x => x.transform.GetComponentInChildren<Text>(true).text.Equals(c.CustomDisplayName));
                    c.IsActive = t.isOn;
                }
            }
            
        }

        // Methods:
        protected override void layout()
        {
            
        }

        public override void resetToSystemDefaults()
        {
            // The canvas has already put the system config into the user config.
            reset();
        }
    }
}
