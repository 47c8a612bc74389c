/*
 * Exercises the XMLConfig singleton against the shipped system config that Workspace.Reset copies
 * into DATA/system. It covers first start, header mismatch, language sync with the system file,
 * graphic preset switching, setters with save and reload, culture-independent decimals and schema
 * validation. Each test starts with no user folder, so the first read of XMLConfig.Instance
 * creates DATA/user/config.xml from the system copy unless the test has written one already. A
 * reload is forced by calling cleanUp and then reading Instance again.
 */
using System;
using System.Globalization;
using System.IO;
using System.Linq;
using System.Xml;
using Xunit;
using ZenmeTra.Logging;
using ZenmeTra.XML.Config;

namespace Tests.ZenmeTra
{
    public class ConfigTests : IDisposable
    {
        /// <summary>
        /// Both paths are relative to the workspace root, which Reset makes the current directory.
        /// </summary>
        private const string USER = "DATA/user/config.xml";
        private const string SYSTEM = "DATA/system/config.xml";

        public ConfigTests()
        {
            Workspace.Reset();
            // Drops any singleton left by an earlier test so the next Instance read loads from the
            // files just laid out; the IsAvailable guard avoids reading Instance, which would
            // itself load a config.
            if (XMLConfig.IsAvailable) XMLConfig.Instance.cleanUp();
        }

        public void Dispose()
        {
            if (XMLConfig.IsAvailable) XMLConfig.Instance.cleanUp();
            // The logger level is static and outlives this class, and a test here saves DebugLvl
            // Warning, so it is put back to Info for later tests.
            ApplicationLogger.CurrentDebugLevel = ApplicationLogger.DebugLevel.Info;
        }

        private static void writeUserConfig(string from, string to)
        {
            // Builds the user file as the system text with one replacement.
            string text = File.ReadAllText(SYSTEM);
            // Makes a replacement that matches nothing fail here, instead of yielding an unchanged
            // copy that would let later asserts pass for the wrong reason.
            Assert.Contains(from, text);
            Workspace.Write(USER, text.Replace(from, to));
        }

        [Fact]
        public void FirstStartCopiesTheSystemConfigAndParsesEverySection()
        {
            XMLConfig config = XMLConfig.Instance;

            // On first start the user file is a text copy of the system file.
            Assert.Equal(File.ReadAllText(SYSTEM), File.ReadAllText(USER));
            Assert.Equal("en_GB", config.DefaultLanguage.LocaleCode);
            Assert.Equal(new[] { "de_DE", "en_GB" }, config.getAvailableLanguages().Select(l => l.LocaleCode));
            Assert.Equal(ApplicationLogger.DebugLevel.Info, config.DebugLvl);
            Assert.Equal(120, config.IdleTimeout);
            Assert.Equal(300, config.TeaserTimeout);
            Assert.Equal(7.5f, config.MaxDistanceOrbit);
            Assert.Equal(1.5f, config.TouchZoomSpeed);
            Assert.Equal(-2f, config.RotateHorSpeed);
            Assert.Equal(2, config.Graphics.Count);
            Assert.True(config.hasUpdatingConfig());
            Assert.Equal("http://127.0.0.1:8080", config.Updating.Server);
            Assert.False(config.Updating.UseOSProxy);
            Assert.Equal(3128, config.Updating.ProxyPort);
            Assert.Equal(ConfigInput.VirtualKeyboard.Small, config.Input.DefaultVirtualKeyboard);
            Assert.Equal(ConfigNetwork.NetworkRole.Client, config.UserConfig.Network.Role);
            Assert.Equal("/dev/ttyUSB0", config.UserConfig.IODevices.Single().SerialPort);
            Assert.Equal(2, config.UserConfig.AzureTenant.TenantList.Count);
            Assert.Equal("ZenmeTraExample", config.UserConfig.DocHeader.AppName);
        }

        [Theory]
        [InlineData("version=\"1.0.0\" />", "version=\"0.9.0\" />")]
        [InlineData("appName=\"ZenmeTraExample\"", "appName=\"Other\"")]
        [InlineData("XSDVersion=\"1.0.0\"", "XSDVersion=\"0.1.0\"")]
        public void AChangedHeaderResetsTheUserConfig(string from, string to)
        {
            writeUserConfig(from, to);
            // idle=5 marks the user file: if it survived the load, IdleTimeout would read 5
            // instead of the system 120.
            File.WriteAllText(USER, File.ReadAllText(USER).Replace("idle=\"120\"", "idle=\"5\""));

            XMLConfig config = XMLConfig.Instance;

            // A difference in any one header value (version, appName or XSDVersion) makes the load
            // replace the user file with the system text.
            Assert.Equal(File.ReadAllText(SYSTEM), File.ReadAllText(USER));
            Assert.Equal(120, config.IdleTimeout);
        }

        [Fact]
        public void UserLanguagesFollowTheSystemConfigAndAreSaved()
        {
            // The user file gets it_IT as default and it_IT in place of fr_FR, so its language
            // list no longer matches the system list.
            writeUserConfig("<languages defaultLanguage=\"en_GB\">", "<languages defaultLanguage=\"it_IT\">");
            File.WriteAllText(USER, File.ReadAllText(USER)
                .Replace("<language code=\"fr_FR\"", "<language code=\"it_IT\"")
                .Replace("idle=\"120\"", "idle=\"5\""));

            XMLConfig config = XMLConfig.Instance;

            // The language list is taken from the system file while the user's idle value 5 is
            // kept; the default becomes de_DE as asserted, not the user's it_IT.
            Assert.Equal(new[] { "de_DE", "en_GB", "fr_FR" }, config.AllLanguages.Select(l => l.LocaleCode).OrderBy(c => c));
            Assert.Equal("de_DE", config.DefaultLanguage.LocaleCode);
            Assert.Equal("Deutsch", ConfigLanguage.getLanguageNameIn(config.DefaultLanguage.CulturInfo, "de_DE"));
            Assert.Equal(5, config.IdleTimeout);
            // The synced languages are also written back to the user file, checked here by reading
            // it without XMLConfig.
            XmlDocument saved = new XmlDocument();
            saved.Load(USER);
            Assert.Equal("de_DE", saved.SelectSingleNode("//languages/@defaultLanguage").Value);
            Assert.Equal(new[] { "de_DE", "en_GB", "fr_FR" }, saved.SelectNodes("//language/@code").Cast<XmlNode>().Select(n => n.Value).OrderBy(c => c));
        }

        [Fact]
        public void GraphicPresetIsReadAndSwitched()
        {
            XMLConfig config = XMLConfig.Instance;
            Assert.Equal("high", config.getActiveGraphicPreset().Preset);

            // Switching flips isActive on the preset nodes: index 0 (high) goes to false and index
            // 1 (low) to true.
            config.setActiveGraphicPreset("low");

            Assert.Equal("low", config.getActiveGraphicPreset().Preset);
            Assert.Equal("false", config.Graphics[0].XmlNode.Attributes["isActive"].Value);
            Assert.Equal("true", config.Graphics[1].XmlNode.Attributes["isActive"].Value);
        }

        [Fact]
        public void SettersWriteIntoTheXmlSavePersistsAndResetRestoresTheSystemValues()
        {
            XMLConfig config = XMLConfig.Instance;
            NodeConfig user = config.UserConfig;
            user.IdleTimeout = 60;
            user.TeaserTimeout = 30;
            user.MaxDistanceOrbit = 9f;
            user.DebugLvl = ApplicationLogger.DebugLevel.Warning;
            user.Languages.DefaultLanguage = user.Languages.AllLanguages[0];
            // Graphics[0] is the active high preset, so after reload getActiveGraphicPreset reads
            // 25.
            config.Graphics[0].MaxFPS = 25;
            // Only save writes the changes to the user file; cleanUp then Instance rereads it, so
            // each asserted value has gone through the file.
            user.save();

            config.cleanUp();
            config = XMLConfig.Instance;
            Assert.Equal(60, config.IdleTimeout);
            Assert.Equal(30, config.TeaserTimeout);
            Assert.Equal(9f, config.MaxDistanceOrbit);
            Assert.Equal(ApplicationLogger.DebugLevel.Warning, config.DebugLvl);
            Assert.Equal("de_DE", config.DefaultLanguage.LocaleCode);
            Assert.Equal(25, config.getActiveGraphicPreset().MaxFPS);

            // resetToSystem brings back the system values, 120 idle and 60 FPS, and rewrites the
            // user file as well.
            config.resetToSystem();
            Assert.Equal(120, config.IdleTimeout);
            Assert.Equal(60, config.getActiveGraphicPreset().MaxFPS);
            Assert.Contains("idle=\"120\"", File.ReadAllText(USER));
        }

        [Fact]
        public void DecimalsAreReadAndWrittenInvariantUnderAGermanSystem()
        {
            // German culture uses a comma as decimal separator, so a culture-dependent parse or
            // format of 7.5 or 2.5 would break this round trip.
            CultureInfo.CurrentCulture = new CultureInfo("de-DE");
            XMLConfig config = XMLConfig.Instance;
            Assert.Equal(7.5f, config.MaxDistanceOrbit);
            config.UserConfig.TouchZoomSpeed = 2.5f;
            config.Input.DragSpeedMultiplierTouch = 0.5f;
            config.Input.ZoomSpeedMultiplier = 1.75f;
            config.UserConfig.save();

            config.cleanUp();
            config = XMLConfig.Instance;
            Assert.Equal(2.5f, config.TouchZoomSpeed);
            Assert.Equal(0.5f, config.Input.DragSpeedMultiplierTouch);
            Assert.Equal(1.75f, config.Input.ZoomSpeedMultiplier);
        }

        [Fact]
        public void TheConfigIsValidatedAgainstItsSchemaBeforeItLoads()
        {
            NodeConfig valid = NodeConfig.newDocInstance(SYSTEM, true);
            Assert.True(valid.IsSchemaValid);

            // Replacing the value 4 with a word makes the file fail validation.
            string invalid = Workspace.Write("DATA/system/invalid.xml", File.ReadAllText(SYSTEM).Replace("debugLevel=\"4\"", "debugLevel=\"loud\""));
            NodeConfig config = NodeConfig.newDocInstance(invalid, true);

            Assert.False(config.IsSchemaValid);
            // Languages stays null, showing that sections are not parsed once validation fails.
            Assert.Null(config.Languages);
        }
    }
}
