/*
 * Tests the XML parsing helpers one type at a time, mostly on nodes built from inline strings by
 * the node helper rather than from files. The nested Document parser counts parseNodes calls to
 * show whether loading went on to parsing. The constructor resets the workspace and sets the
 * static ROOT_NODE and VERSION that loadDoc checks; these statics are shared by all parsers. Later
 * tests cover update request URLs, graphics resolutions, network and device settings, snippet
 * files, path building and changelog entries.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Xml;
using Xunit;
using ZenmeTra;
using ZenmeTra.Security;
using ZenmeTra.XML;
using ZenmeTra.XML.Common;
using ZenmeTra.XML.Config;
using ZenmeTra.XML.Label;

namespace Tests.ZenmeTra
{
    public class XmlTests
    {
        /// <summary>
        /// Minimal concrete parser whose parseNodes only counts its calls, so tests can see whether
        /// loading reached it.
        /// </summary>
        private class Document : AbstractXMLParser
        {
            public int parsed;

            public Document(string filename) : base(filename) { }

            public override void parseNodes()
            {
                parsed++;
            }
        }

        public XmlTests()
        {
            Workspace.Reset();
            // loadDoc rejects documents whose root name or XSDVersion differ from these statics.
            AbstractXMLParser.ROOT_NODE = "SevenTouch4U";
            AbstractXMLParser.VERSION = "1.0.0";
        }

        /// <summary>
        /// Returns the root element, which keeps its OwnerDocument; the changelog test uses that
        /// document to create new nodes.
        /// </summary>
        private static XmlNode node(string xml)
        {
            XmlDocument doc = new XmlDocument();
            doc.LoadXml(xml);
            return doc.DocumentElement;
        }

        [Fact]
        public void LabelsAreGivenInTheCurrentLanguageWithFallback()
        {
            // Austrian German UI culture, to check that the parser picks de_DE for it.
            CultureInfo.CurrentUICulture = new CultureInfo("de-AT");
            LabelXMLParser labels = new LabelXMLParser("DATA/system/labels.xml");

            Assert.Equal("de_DE", labels.CurrentLanguage);
            Assert.Equal("Willkommen", labels.getLabelText("welcome"));
            // In French, welcome has its own text while close has none and falls back to the
            // English text; an unknown key gives null.
            labels.CurrentLanguage = "fr_FR";
            Assert.Equal("Bienvenue", labels.getLabelText("welcome"));
            Assert.Equal("Close", labels.getLabelText("close"));
            Assert.Null(labels.getLabelText("unknown"));
        }

        [Fact]
        public void LocalizedTextsAndFilesAreKeyedByLanguageWithAFallback()
        {
            // The doubled backslash puts a literal backslash-n into the XML, which
            // parseLocalizedText turns into a newline; the trailing space is trimmed.
            Dictionary<string, string> texts = AbstractXMLParser.parseLocalizedText(node(
                "<n><text language=\"de_DE\">Zeile\\nzwei </text><text language=\"en_GB\" fallback=\"true\">Line</text></n>"));
            Assert.Equal("Zeile\nzwei", AbstractXMLParser.getLocalizedValue(texts, "de_DE"));
            // fr_FR has no entry, so the text marked fallback is returned, and the same happens
            // when no language is given.
            Assert.Equal("Line", AbstractXMLParser.getLocalizedValue(texts, "fr_FR"));
            Assert.Equal("Line", AbstractXMLParser.getLocalizedValue(texts));
            Assert.Null(AbstractXMLParser.getLocalizedValue<string>(null, "de_DE"));
            // A single text without a language attribute answers for any language; a node with no
            // text children gives null, not an empty dictionary.
            Assert.Equal("Only", AbstractXMLParser.getLocalizedValue(AbstractXMLParser.parseLocalizedText(node("<n><text>Only</text></n>")), "de_DE"));
            Assert.Null(AbstractXMLParser.parseLocalizedText(node("<n/>")));

            Dictionary<string, NodeFile> files = AbstractXMLParser.parseLocalizedFiles(node(
                "<n><file src=\"de.png\" locale=\"de_DE\" encryption=\"assetscrambler\"/><file src=\"en.png\" locale=\"en_GB\" fallback=\"true\"/></n>"));
            // Two file elements give three keys: de_DE, en_GB, and the FALLBACK key for the file
            // marked fallback.
            Assert.Equal(3, files.Count);
            // encryption=assetscrambler maps to CryptoMode.ASSETSCRAMBLER; a file without that
            // attribute is not encrypted.
            Assert.True(files["de_DE"].IsEncrypted);
            Assert.Equal(CryptoMode.ASSETSCRAMBLER, files["de_DE"].EncryptionMode);
            Assert.Equal("en.png", AbstractXMLParser.getLocalizedValue(files, "fr_FR").Src);
            Assert.False(files[AbstractXMLParser.FALLBACK].IsEncrypted);

            Dictionary<string, NodeFile> single = AbstractXMLParser.parseLocalizedFiles(node("<n><file src=\"one.png\"/></n>"));
            // A single file without a locale is stored only under FALLBACK.
            Assert.Equal(new[] { AbstractXMLParser.FALLBACK }, single.Keys);
            // When a locale appears twice, the first file wins.
            Assert.Equal("a", AbstractXMLParser.parseLocalizedFiles(node(
                "<n><file src=\"a\" locale=\"de_DE\"/><file src=\"b\" locale=\"de_DE\"/></n>"))["de_DE"].Src);
        }

        [Fact]
        public void LoadDocChecksRootHeaderAndVersion()
        {
            Document doc = new Document(Workspace.Write("DATA/doc.xml",
                "<SevenTouch4U XSDVersion=\"1.0.0\"><docHeader creator=\"acme\" appName=\"a\" version=\"2\"/></SevenTouch4U>"));
            // Root SevenTouch4U and XSDVersion 1.0.0 match the statics, so the load succeeds and
            // the docHeader creator is read.
            Assert.True(doc.loadDoc());
            Assert.Equal("acme", doc.Creator);

            // loadAndParseDocAsync is an iterator; draining MoveNext runs it synchronously, and
            // parseNodes runs once.
            IEnumerator steps = doc.loadAndParseDocAsync();
            while (steps.MoveNext()) { }
            Assert.Equal(1, doc.parsed);

            // An older XSDVersion or another root name makes loadDoc return false.
            Assert.False(new Document(Workspace.Write("DATA/old.xml", "<SevenTouch4U XSDVersion=\"0.9\"/>")).loadDoc());
            Assert.False(new Document(Workspace.Write("DATA/other.xml", "<Other XSDVersion=\"1.0.0\"/>")).loadDoc());
            // A missing file also returns false, and its iterator finishes without calling
            // parseNodes.
            Document missing = new Document("DATA/missing.xml");
            Assert.False(missing.loadDoc());
            steps = missing.loadAndParseDocAsync();
            while (steps.MoveNext()) { }
            Assert.Equal(0, missing.parsed);
        }

        [Fact]
        public void UpdateRequestsAreBuiltForEachKind()
        {
            ConfigUpdating updating = new ConfigUpdating(node(
                "<updating autoCheckForUpdates=\"true\" autoUpdate=\"false\" applicationUpdateEnabled=\"true\" appKey=\"key\">"
                + "<server distributionType=\"dev\" serverUrl=\"http://127.0.0.1:8080\" appId=\"42\" exporter=\"ex\"/>"
                + "<proxy proxyEnabled=\"true\" useOSProxy=\"true\" needsAuthorization=\"false\" user=\"\"/></updating>"));
            // SessionId becomes the token of every request unless a token is passed in.
            updating.SessionId = "s1";

            // Content update requests use only the two-letter part of de_DE as langcode, while
            // application updates keep de_DE and send the appKey instead of appId and exporter.
            Assert.Equal("http://127.0.0.1:8080/api/v1/requestupdate/dev?appid=42&exporter=ex&langcode=de&version=3&token=s1",
                updating.getRequest(ConfigUpdating.Request.ContentUpdate, "3", "de_DE"));
            Assert.Equal("http://127.0.0.1:8080/software/dev/requestupdate?version=3&appkey=key&langcode=de_DE&token=s1",
                updating.getRequest(ConfigUpdating.Request.ApplicationUpdate, "3", "de_DE"));
            // KeyMap sends the passed token t in place of the session id.
            Assert.Equal("http://127.0.0.1:8080/api/v1/recryptkeymap/dev?appid=42&exporter=ex&langcode=en&version=3&token=t",
                updating.getRequest(ConfigUpdating.Request.KeyMap, "3", "en", "t"));
            // Without a language argument, langcode is en.
            Assert.Equal("http://127.0.0.1:8080/api/v1/requestkeymap/dev?appid=42&exporter=ex&langcode=en&version=3&token=s1",
                updating.getRequest(ConfigUpdating.Request.RequestKeyMap, "3"));
            // SCCM builds its URL from the extra host and package arguments; ADSiteCheck gives an
            // empty string.
            Assert.Equal("http://dp.local/SMS_DP_SMSPKG$/P01", updating.getRequest(ConfigUpdating.Request.SCCM, "3", "en", "", "dp.local", "P01"));
            Assert.Equal("", updating.getRequest(ConfigUpdating.Request.ADSiteCheck, "3"));
            // No proxy host attribute is given, so ProxyHost stays null.
            Assert.Null(updating.ProxyHost);
        }

        [Fact]
        public void GraphicsResolutionAspectRatioAndResolutionLists()
        {
            ConfigGraphics wide = new ConfigGraphics(node("<graphics preset=\"p\" isActive=\"true\" maxFPS=\"60\">"
                + "<resolution displayNum=\"2\" isWindowed=\"true\" autoDetectResolution=\"false\" width=\"1920\" height=\"1080\"/></graphics>"));
            // 1920x1080 matches Full_HD and 16:9; width above height means the display is not
            // upright.
            Assert.Equal(ConfigGraphics.DisplayResolution.Full_HD, wide.DisplayRes);
            Assert.Equal(ConfigGraphics.AspectRatio.ar_16to9, wide.ConfigAspectRatio);
            Assert.Equal("1920x1080", wide.DisplayResString);
            Assert.False(wide.Upright);
            // The per-ratio lists hold three 3:2 resolutions, six 16:9 and two 16:10.
            Assert.Equal(new[] { ConfigGraphics.DisplayResolution.surface3small, ConfigGraphics.DisplayResolution.surface3, ConfigGraphics.DisplayResolution.surfacePro3 }, wide.DisplayResList_3to2);
            Assert.Equal(6, wide.DisplayResList_16to9.Count);
            Assert.Equal(new[] { ConfigGraphics.DisplayResolution.WSXGA_plus, ConfigGraphics.DisplayResolution.WUXGA }, wide.DisplayResList_16to10);

            // Height 1920 above width 1280 makes the display upright; with no preset attribute,
            // Preset becomes custom.
            ConfigGraphics upright = new ConfigGraphics(node("<graphics><resolution displayNum=\"1\" isWindowed=\"false\" autoDetectResolution=\"false\" width=\"1280\" height=\"1920\" aspectRatio=\"3:2\"/></graphics>"));
            Assert.True(upright.Upright);
            Assert.Equal(ConfigGraphics.DisplayResolution.surface3, upright.DisplayRes);
            Assert.Equal(ConfigGraphics.AspectRatio.ar_3to2, upright.ConfigAspectRatio);
            Assert.Equal("custom", upright.Preset);
            // calcAspectRatio overwrites the stored ratio: 1600/1000 = 1.6 gives 16:10, while
            // 1000/1000 matches no ratio and gives ar_none.
            upright.calcAspectRatio(1600, 1000);
            Assert.Equal(ConfigGraphics.AspectRatio.ar_16to10, upright.ConfigAspectRatio);
            upright.calcAspectRatio(1000, 1000);
            Assert.Equal(ConfigGraphics.AspectRatio.ar_none, upright.ConfigAspectRatio);

            // getEnumFromDesc matches on the description text, such as 16:10.
            Assert.Equal(ConfigGraphics.AspectRatio.ar_16to10, EnumHelper<ConfigGraphics.AspectRatio>.getEnumFromDesc("16:10"));
            Assert.Equal(ConfigGraphics.AspectRatio.ar_3to2, EnumHelper<ConfigGraphics.AspectRatio>.getEnumFromDesc("ar_16to10"));
            Assert.Equal("3840x2160", EnumHelper<ConfigGraphics.DisplayResolution>.GetDescFromEnum(ConfigGraphics.DisplayResolution._4K));
            // An enum value without a description gives an empty string.
            Assert.Equal("", EnumHelper<ConfigInput.VirtualKeyboard>.GetDescFromEnum(ConfigInput.VirtualKeyboard.Large));
        }

        [Fact]
        public void NetworkTenantsInputAndDeviceParameters()
        {
            ConfigNetwork network = new ConfigNetwork(node("<network role=\"client\"><server id=\"a\" isActive=\"false\" isDefault=\"true\" ip=\"127.0.0.1\"/>"
                + "<server id=\"b\" isActive=\"true\" isDefault=\"true\" ip=\"127.0.0.1\" port=\"9\"/></network>"));
            // Both servers claim isDefault, and the default chosen is b, the only active one;
            // server a has no port and gets 7676.
            Assert.Equal("b", network.getDefaultServer().Id);
            Assert.Equal(new[] { "b" }, network.getActiveServers().ConvertAll(s => s.Id));
            Assert.Equal(7676, network.Servers[0].Port);
            // The Server role reads the host element and leaves Servers null.
            ConfigNetwork server = new ConfigNetwork(node("<network role=\"Server\"><host maxAllowedClients=\"4\"/></network>"));
            Assert.Equal(4, server.Host.MaxAllowedClients);
            Assert.Null(server.Servers);

            ConfigAzureTenant azure = new ConfigAzureTenant(node("<azure AADInstance=\"i\" graphResourceId=\"g\">"
                + "<tenant domain=\"x\" clientId=\"1\" redirectUri=\"u\" isDefault=\"false\" isActive=\"true\"/>"
                + "<tenant domain=\"y\" clientId=\"2\" redirectUri=\"u\" isDefault=\"TRUE\" isActive=\"true\"/></azure>"));
            // isDefault=TRUE in capitals still counts as true; an empty ConfigAzureTenant returns
            // a tenant object whose domain is null, rather than null itself.
            Assert.Equal("y", azure.getDefaultTenant().domain);
            Assert.Null(new ConfigAzureTenant().getDefaultTenant().domain);

            ConfigInput input = new ConfigInput(node("<input autoRotationOrientation=\"portraitonly\"><gestures dragSpeed=\"2\" dragTolerance=\"1\" touchTolerance=\"3\" zoomSpeed=\"1.5\"/></input>"));
            // Lowercase portraitonly maps to PortraitOnly. DragSpeedMultiplierTouch is 1.0 even
            // though dragSpeed is 2, so it does not come from that attribute.
            Assert.Equal(ConfigInput.AutoRotationOrientation.PortraitOnly, input.AutoRotation);
            Assert.Equal(1.5f, input.ZoomSpeedMultiplier);
            Assert.Equal(1.0f, input.DragSpeedMultiplierTouch);
            // The setter writes into the gestures node, and 3f is written as 3.
            input.ZoomSpeedMultiplier = 3f;
            Assert.Equal("3", input.XmlNode.SelectSingleNode("gestures").Attributes["zoomSpeed"].Value);

            ConfigIODevice device = new ConfigIODevice(node("<device gameObject=\"Enc\" dontDestroy=\"false\" className=\"C\">"
                + "<param name=\"baud\" value=\"9600\"/><param name=\"map\" value=\"\" type=\"xmlNode\"><keys/></param></device>"));
            // A param of type xmlNode keeps its child element as innerNode; with no serial param,
            // SerialPort is null.
            Assert.Equal("keys", device.Params["map"].innerNode.Name);
            Assert.Null(device.SerialPort);
            // setParam updates both the Params entry and the value attribute in the XML.
            device.setParam("baud", "19200");
            Assert.Equal("19200", device.Params["baud"].value);
            Assert.Equal("19200", device.XmlNode.SelectSingleNode("param[@name='baud']").Attributes["value"].Value);
            // An unknown param name throws KeyNotFoundException instead of adding a new param.
            Assert.Throws<KeyNotFoundException>(() => device.setParam("parity", "none"));
        }

        [Fact]
        public void SnippetsAreLoadedSavedAndSplicedIntoAMasterFile()
        {
            Workspace.Write("DATA/snippets/languages.xml", "<languages defaultLanguage=\"de_DE\"><language code=\"de_DE\" isActive=\"true\">Deutsch</language></languages>");
            // The factory resolves snippet names against this folder and keeps the loaded snippet
            // for the argument-less saveSnippet.
            XMLSnippetFactory factory = new XMLSnippetFactory("DATA/snippets/");
            ConfigLanguages languages = factory.loadSnippet<ConfigLanguages>("languages.xml");
            Assert.Equal("de_DE", languages.DefaultLanguage.LocaleCode);
            // Removing the default language returns true and leaves the list empty.
            Assert.True(languages.removeLanguage(languages.DefaultLanguage));
            Assert.Empty(languages.AllLanguages);
            languages.addLanguage("it_IT", "Italiano", false);
            factory.saveSnippet();
            // The new language is written with isActive=False, the bool formatted with a capital
            // letter.
            Assert.Contains("<language code=\"it_IT\" isActive=\"False\">Italiano</language>", File.ReadAllText("DATA/snippets/languages.xml"));

            Workspace.Write("DATA/snippets/master.xml", "<root>%HEAD%<id>%ID%</id></root>");
            Workspace.Write("DATA/snippets/head.xml", "<h>%ID%</h>");
            // File placeholders are spliced in before value placeholders are replaced, so %ID%
            // inside head.xml also becomes 7.
            factory.buildXML("master.xml", "DATA/built.xml", new string[,] { { "%HEAD%", "head.xml" } }, new string[,] { { "%ID%", "7" } });
            Assert.Equal("<root><h>7</h><id>7</id></root>", File.ReadAllText("DATA/built.xml"));
        }

        [Fact]
        public void DownloadIndexReadsVersionAndOptionalKeys()
        {
            DownloadIndexXMLParser index = new DownloadIndexXMLParser(Workspace.Write("DATA/index.xml", "<index><version>1.2.3</version><appid>7</appid></index>"));
            Assert.Equal("1.2.3", index.getVersion());
            Assert.Equal("7", index.AppId);
            // appkey is absent from the index, so AppKey is null.
            Assert.Null(index.AppKey);
        }

        [Fact]
        public void PathsAndTheEncSuffix()
        {
            // Paths are built under DATA/ relative to the current directory.
            Assert.Equal("DATA/user/", PathDefinitions.pathUser());
            Assert.Equal("DATA/static/content/", PathDefinitions.pathStaticContent());
            Assert.Equal("DATA/user/a.xml", PathDefinitions.assembleFilepathUrl("user/a.xml"));
            try
            {
                // These security settings are static; the finally block puts them back so other
                // tests see no encryption.
                SecurityHelper.CurrentBehaviour = SecurityBehaviour.ALL_IS_ENCRYPTED_ALWAYS;
                SecurityHelper.DefaultCryptoMode = CryptoMode.NEVER;
                // With everything encrypted and mode NEVER, file paths get .enc appended.
                Assert.Equal("DATA/user/a.xml.enc", PathDefinitions.assembleFilepathUrl("user/a.xml"));
                // assembleEncFileSuffix leaves an existing .enc alone and does not touch the png;
                // under APPCMS the xml gets no suffix.
                Assert.Equal("user/a.xml.enc", PathDefinitions.assembleEncFileSuffix("user/a.xml.enc"));
                Assert.Equal("static/logo.png", PathDefinitions.assembleEncFileSuffix("static/logo.png"));
                SecurityHelper.DefaultCryptoMode = CryptoMode.APPCMS;
                Assert.Equal("user/a.xml", PathDefinitions.assembleEncFileSuffix("user/a.xml"));
            }
            finally
            {
                SecurityHelper.CurrentBehaviour = SecurityBehaviour.NONE;
                SecurityHelper.DefaultCryptoMode = CryptoMode.NONE;
            }
        }

        [Fact]
        public void ChangeLogEntriesAreReadAndCreated()
        {
            NodeChangeLogEntry read = new NodeChangeLogEntry(node("<change version=\"1.1\" author=\"kim\">Fixed</change>"));
            Assert.Equal("1.1", read.Version);
            Assert.Equal("kim", read.Author);
            Assert.Equal("Fixed", read.Description);
            Assert.Null(read.DateString);
            // An empty DateString leaves no date attribute, while a real value creates one.
            read.DateString = "";
            Assert.Null(read.XmlNode.Attributes["date"]);
            read.DateString = "2026-12-01";
            Assert.Equal("2026-12-01", read.XmlNode.Attributes["date"].Value);

            XmlNode log = node("<changelog/>");
            // This constructor appends a change element to the given parent and writes only the
            // attributes whose values are not null.
            NodeChangeLogEntry created = new NodeChangeLogEntry(log.OwnerDocument, log, "2.0", null, "New", null);
            Assert.Equal("<changelog><change version=\"2.0\">New</change></changelog>", log.OuterXml);
            Assert.Null(created.Author);
            // Setting Author later adds the author attribute to the node.
            created.Author = "lee";
            Assert.Equal("lee", created.XmlNode.Attributes["author"].Value);
        }
    }
}
