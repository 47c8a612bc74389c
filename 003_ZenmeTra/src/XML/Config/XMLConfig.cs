/*
 * Provides one process-wide configuration built from two copies of config.xml: a system copy and a
 * user copy kept in the user path. The first Instance access copies the system file to the user
 * path if it is missing, loads the system copy silently and then loads the user copy. If the user
 * copy's XSDVersion, header version or app name differs from the system copy, the user file is
 * replaced by the system file and reloaded. Otherwise the user copy's language list is brought
 * into line with the system one. The properties and helper methods read only the user copy.
 */
using System;
using System.IO;
using ZenmeTra.Logging;

namespace ZenmeTra.XML.Config
{
    public class XMLConfig
    {
        public const string FILE_NAME = "config.xml";

        protected static XMLConfig instance;
        protected NodeConfig userConfig;
        protected NodeConfig systemConfig;

        public static XMLConfig Instance
        {
            get
            {
                // The first access copies files and loads both configs. Later accesses return the
                // stored instance until cleanUp clears it.
                if (instance == null) instantiate();
                return instance;
            }
        }
        public static bool IsAvailable
        {
            // True only once Instance has been read and cleanUp has not run since; reading this
            // property never triggers loading.
            get { if (instance != null) return true; return false; }
        }
        
        public NodeConfig UserConfig { get { return userConfig; } }
        public NodeConfig SystemConfig { get { return systemConfig; } }

        #region properties
        public ConfigLanguage DefaultLanguage
        {
            get { return userConfig.Languages.DefaultLanguage; }
        }
        public int IdleTimeout
        {
            get { return userConfig.IdleTimeout; }
        }
        public float ScrollSpeedOrbit
        {
            get { return userConfig.ScrollSpeedOrbit; }
        }
        public float MaxDistanceOrbit
        {
            get { return userConfig.MaxDistanceOrbit; }
        }
        public float MinDistanceOrbit
        {
            get { return userConfig.MinDistanceOrbit; }
        }
        public float TouchZoomSpeed
        {
            get { return userConfig.TouchZoomSpeed; }
        }
        public float RotateHorSpeed
        {
            get { return userConfig.RotateHorSpeed; }
        }
        public float RotateVerSpeed
        {
            get { return userConfig.RotateVerSpeed; }
        }
        public float RotateEasingTime
        {
            get { return userConfig.RotateEasingTime; }
        }
        public int TeaserTimeout
        {
            get { return userConfig.TeaserTimeout; }
        }
        public ConfigUpdating Updating
        {
            get { return userConfig.Updating; }
        }
        public System.Collections.Generic.List<ConfigGraphics> Graphics
        {
            get { return userConfig.Graphics; }
        }
        public System.Collections.Generic.List<ConfigLanguage> AllLanguages
        {
            get { return userConfig.Languages.AllLanguages; }
        }
        public ApplicationLogger.DebugLevel DebugLvl
        {
            get { return userConfig.DebugLvl; }
        }
        public ConfigInput Input
        {
            get { return userConfig.Input; }
        }
        #endregion

        protected XMLConfig() { }

        private static void instantiate()
        {
            // Only a missing user file is created here. An existing one is kept and checked later
            // by updateHeader. CreateDirectory does nothing when the folder already exists.
            if (!File.Exists(PathDefinitions.pathUser() + FILE_NAME))
            {
                Directory.CreateDirectory(PathDefinitions.pathUser());
                File.Copy(PathDefinitions.pathSystem() + FILE_NAME, PathDefinitions.pathUser() + FILE_NAME);
            }

            instance = new XMLConfig();
            ApplicationLogger.Instance.log(ApplicationLogger.DebugLevel.All, "Loading System Config (silent)...");
            // Loaded before the user config because updateHeader and updateLanguages compare
            // against it. The silent flag suppresses its debug-level log line.
            instance.systemConfig = NodeConfig.newDocInstance(PathDefinitions.pathSystem() + FILE_NAME, true);
            instance.loadUserConfig();
        }

        public void loadUserConfig()
        {
            userConfig = null;
            ApplicationLogger.Instance.log(ApplicationLogger.DebugLevel.All, "Loading User Config ...");
            userConfig = NodeConfig.newDocInstance(PathDefinitions.pathUser() + FILE_NAME);
            // A user file that was reset is reparsed from the fresh copy and needs no merging, so
            // updateData runs only when the header matched.
            if (updateHeader())
            {
                userConfig = NodeConfig.newDocInstance(PathDefinitions.pathUser() + FILE_NAME);
            }
            else updateData();
        }

        protected virtual bool updateHeader()
        {
            bool changed = false;
            // A missing XSDVersion attribute on either node throws NullReferenceException. When
            // any of the three values differ, the user file is deleted and recopied, so all of the
            // user's own settings are lost.
            if ((userConfig.XmlNode.Attributes["XSDVersion"].Value != systemConfig.XmlNode.Attributes["XSDVersion"].Value)
                || (userConfig.DocHeader.Version != systemConfig.DocHeader.Version)
                || (userConfig.DocHeader.AppName != systemConfig.DocHeader.AppName))
            {
                changed = true;
                File.Delete(PathDefinitions.pathUser() + FILE_NAME);
                File.Copy(PathDefinitions.pathSystem() + FILE_NAME, PathDefinitions.pathUser() + FILE_NAME);
                ApplicationLogger.Instance.log(ApplicationLogger.DebugLevel.All, "XSD Changed - user config is reset.");
            }

            return changed;
        }

        protected void updateData()
        {
            updateLanguages();
            updateUpdating();
        }

        private void updateLanguages()
        {
            bool changed = false;

            // Adds each system language whose LocaleCode does not appear in the user's list.
            foreach (ConfigLanguage lang in systemConfig.Languages.AllLanguages)
            {
                bool found = false;
                foreach (ConfigLanguage ulang in userConfig.Languages.AllLanguages)
                {
                    if (lang.LocaleCode == ulang.LocaleCode) found = true;
                }
                if (!found)
                {
                    userConfig.Languages.addLanguage(lang);
                    changed = true;
                }
            }

            // User languages without a matching system LocaleCode are collected here and removed
            // in a second loop, so removeLanguage is never called while AllLanguages is being
            // enumerated.
            System.Collections.Generic.List<ConfigLanguage> remove = new System.Collections.Generic.List<ConfigLanguage>();
            foreach (ConfigLanguage ulang in userConfig.Languages.AllLanguages)
            {
                bool found = false;
                foreach (ConfigLanguage lang in systemConfig.Languages.AllLanguages)
                {
                    if (ulang.LocaleCode == lang.LocaleCode) found = true;
                }
                if (!found)
                {
                    remove.Add(ulang);
                }
            }

            foreach (ConfigLanguage r in remove)
            {
                changed = userConfig.Languages.removeLanguage(r);
            }

            if (changed)
            {
                // save is called without a path, so it writes to the user config's own loaded file
                // name.
                userConfig.save();
            }
        }

        private void updateUpdating()
        {
        }

        public System.Collections.Generic.List<ConfigLanguage> getAvailableLanguages()
        {
            return userConfig.Languages.getAvailableLanguages();
        }

        public ConfigGraphics getActiveGraphicPreset()
        {
            return userConfig.getActiveGraphicPreset();
        }

        public void setActiveGraphicPreset(string name)
        {
            userConfig.setActiveGraphicPreset(name);
        }

        public bool hasUpdatingConfig()
        {
            return userConfig.hasUpdatingConfig();
        }

        public void cleanUp()
        {
            // Clearing the static instance makes the next Instance access repeat the whole
            // copy-and-load sequence. Callers that still hold this object find both configs null.
            instance = null;
            systemConfig = null;
            userConfig = null;
        }

        public void resetToSystem()
        {
            // The system document is written over the user file, and then the user config reloads
            // and reparses that file. Its fields, presets and languages then match the system
            // copy. updateHeader and the language merge are not run again.
            systemConfig.save(userConfig.XmlFilename);
            userConfig.loadDoc();
            userConfig.parseNodes();
        }
    }
}
