/*
 * Loads and edits the application's configuration document. The static factories first call
 * initStatics to set the shared root name, version and debugging path. Then either a file-based
 * instance validates, loads and parses the whole document, or a node-based instance wraps an
 * existing "docConfig" element. parseNodes calls one parser per section in a fixed order. Most
 * sections are optional and leave their defaults or null when absent, but the debugging node is
 * required. Property setters write the new value into the XML as well as the field, and save
 * writes the whole document to disk.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Globalization;
using System.Xml;
using System.Linq;
using ZenmeTra.Logging;

namespace ZenmeTra.XML.Config
{
    public class NodeConfig : AbstractXMLParser, IXmlDocRW
    {
        public const string DOC_NODE = "docConfig";

        /// <summary>
        /// initStatics replaces this with the absolute debugging path. The DebugLvl setter and
        /// parseDebugging both select through it, so they depend on a factory having run first.
        /// </summary>
        public static string XPATH_DEBUGGING = "Not_Ready";

        /// <summary>
        /// When true, parseDebugging skips its log line, and ConfigLanguages receives the same
        /// flag.
        /// </summary>
        private bool isSilent;

        #region member vars

        /// <summary>
        /// These initial values remain whenever the matching element or attribute is absent from
        /// the document.
        /// </summary>
        private int idleTimeout = -1;

        private float scrollSpeedOrbit = 2f;
        private float minDistanceOrbit = 4f;
        private float maxDistanceOrbit = 7.5f;
        private float touchZoomSpeed = 1.5f;

        private float rotateHorSpeed = -2f;
        private float rotateVerSpeed = 2f;
        private float rotateEasingTime = 1f;

        private int teaserTimeout = -1;

        private ConfigLanguages languages;
        private ConfigUpdating updating;
        private List<ConfigGraphics> graphics;
        private ApplicationLogger.DebugLevel debugLvl;

        private ConfigInput input;
        private ConfigNetwork network;

        private List<ConfigIODevice> ioDevices;

        private ConfigAzureTenant azureTenant;

        #endregion
        #region properties

        [Obsolete("use Languages.DefaultLanguage instead")]
        public ConfigLanguage DefaultLanguage
        {
            get { return languages.DefaultLanguage; }
            set { languages.DefaultLanguage = value; }
        }
        public int IdleTimeout
        {
            get { return idleTimeout; }
            set
            {
                // A missing timeouts element or idle attribute throws NullReferenceException.
                // Because the XML is written first, the field then keeps its old value.
                rootNode.SelectSingleNode("/" + ROOT_NODE + "/docConfig/timeouts").Attributes["idle"].Value = value.ToString();
                idleTimeout = value;
            }
        }
        public float ScrollSpeedOrbit
        {
            get { return scrollSpeedOrbit; }
            set
            {
                // InvariantCulture matches the Single.Parse in parseOrbit, so 2.5 is stored as
                // "2.5" even under a culture with a decimal comma and reads back as the same
                // number.
                rootNode.SelectSingleNode("/" + ROOT_NODE + "/docConfig/orbit").Attributes["turnspeed"].Value = value.ToString(CultureInfo.InvariantCulture);
                scrollSpeedOrbit = value;
            }
        }
        public float MinDistanceOrbit
        {
            get { return minDistanceOrbit; }
            set
            {
                rootNode.SelectSingleNode("/" + ROOT_NODE + "/docConfig/orbit").Attributes["min"].Value = value.ToString(CultureInfo.InvariantCulture);
                minDistanceOrbit = value;
            }
        }
        public float MaxDistanceOrbit
        {
            get { return maxDistanceOrbit; }
            set
            {
                rootNode.SelectSingleNode("/" + ROOT_NODE + "/docConfig/orbit").Attributes["max"].Value = value.ToString(CultureInfo.InvariantCulture);
                maxDistanceOrbit = value;
            }
        }
        public float TouchZoomSpeed
        {
            get { return touchZoomSpeed; }
            set
            {
                rootNode.SelectSingleNode("/" + ROOT_NODE + "/docConfig/orbit").Attributes["touchzoomspeed"].Value = value.ToString(CultureInfo.InvariantCulture);
                touchZoomSpeed = value;
            }
        }

        public float RotateHorSpeed
        {
            get { return rotateHorSpeed; }
            set
            {
                rootNode.SelectSingleNode("/" + ROOT_NODE + "/docConfig/rotateproduct").Attributes["horspeed"].Value = value.ToString(CultureInfo.InvariantCulture);
                rotateHorSpeed = value;
            }
        }
        public float RotateVerSpeed
        {
            get { return rotateVerSpeed; }
            set
            {
                rootNode.SelectSingleNode("/" + ROOT_NODE + "/docConfig/rotateproduct").Attributes["verspeed"].Value = value.ToString(CultureInfo.InvariantCulture);
                rotateVerSpeed = value;
            }
        }
        public float RotateEasingTime
        {
            get { return rotateEasingTime; }
            set
            {
                rootNode.SelectSingleNode("/" + ROOT_NODE + "/docConfig/rotateproduct").Attributes["easingtime"].Value = value.ToString(CultureInfo.InvariantCulture);
                rotateEasingTime = value;
            }
        }
        public int TeaserTimeout
        {
            get { return teaserTimeout; }
            set
            {
                ((XmlElement)rootNode.SelectSingleNode("/" + ROOT_NODE + "/docConfig/timeouts")).SetAttribute("teaser", value.ToString());
                teaserTimeout = value;
            }
        }
        public ConfigUpdating Updating
        {
            get { return updating; }
        }
        public ConfigLanguages Languages
        {
            get { return languages; }
        }
        public List<ConfigGraphics> Graphics
        {
            get
            {
                // Created on first access, so callers get an empty list instead of null before
                // parseGraphics has run.
                if (graphics == null) graphics = new List<ConfigGraphics>();
                return graphics;
            }
        }
        [Obsolete("use Languages.AllLanguages instead")]
        public List<ConfigLanguage> AllLanguages
        {
            get { return languages.AllLanguages; }
            set { languages.AllLanguages = value; }
        }
        public ApplicationLogger.DebugLevel DebugLvl
        {
            get { return debugLvl; }
            set
            {
                debugLvl = value;
                // The level is stored as its integer value, matching the Int32.Parse in
                // parseDebugging. Unlike the other setters, the field changes first, so it keeps
                // the new value even if the XML write throws.
                rootNode.SelectSingleNode(XPATH_DEBUGGING).Attributes["debugLevel"].Value = ((int)debugLvl).ToString();
            }
        }
        public ConfigInput Input
        {
            get { return input; }
        }
        public ConfigNetwork Network
        {
            get { return network; }
        }
        public List<ConfigIODevice> IODevices
        {
            get { return ioDevices; }
        }
        public ConfigAzureTenant AzureTenant
        {
            get { return azureTenant; }
        }

        #endregion
        #region constructor

        /// <summary>
        /// If validateDoc returns false, the constructor returns without loading or parsing, and
        /// every field keeps its initial value or null.
        /// </summary>
        protected NodeConfig(string filename, bool silent)
            : base(filename)
        {
            isSilent = silent;
            if (!validateDoc()) return;

            loadDoc();
            parseNodes();
        }
        /// <summary>
        /// Wraps the node without parsing, so the values stay at their defaults until parseNodes is
        /// called. The parsers use absolute paths starting at the document root, so they search the
        /// node's owner document, not only the node. doc is a new empty XmlDocument rather than
        /// that owner document.
        /// </summary>
        protected NodeConfig(XmlNode node)
            : base(null)
        {
            doc = new XmlDocument();
            rootNode = node;
        }

        protected static void initStatics()
        {
            // These statics are shared by all instances. Every factory call resets them before
            // construction so that the XPath strings built in the parsers and setters use this
            // root name.
            ROOT_NODE = "SevenTouch4U";
            VERSION = "1.0.0";

            XPATH_DEBUGGING = "/" + ROOT_NODE + "/docConfig/debugging";
        }

        public static NodeConfig newDocInstance(string filename, bool silent = false)
        {
            initStatics();
            return new NodeConfig(filename, silent);
        }

        public static NodeConfig newNodeInstance(XmlNode node)
        {
            initStatics();
            // Any element not named docConfig produces null instead of an instance.
            if (node.Name.Equals(DOC_NODE))
            {
                return new NodeConfig(node);
            }
            else return null;
        }

        #endregion
        #region parse nodes

        private bool parseDebugging()
        {
            // This sets the logger's global level as a side effect, so the config parsed last
            // decides the level. XMLConfig parses the system config before the user config, so the
            // user config's level wins. A missing node or attribute throws NullReferenceException,
            // and non-integer text throws FormatException.
            ApplicationLogger.setCurrentDebugLevel(Int32.Parse
                (rootNode.SelectSingleNode(NodeConfig.XPATH_DEBUGGING).Attributes["debugLevel"].Value));
            if (!isSilent) ApplicationLogger.Instance.log(ApplicationLogger.DebugLevel.All, "DebugLevel: " + ApplicationLogger.CurrentDebugLevel.ToString());
            debugLvl = ApplicationLogger.CurrentDebugLevel;
            return true;
        }

        private bool parseLanguages()
        {
            XmlNode lang = rootNode.SelectSingleNode("/" + ROOT_NODE + "/docConfig/languages");
            // languages stays null when the element is missing.
            if (lang != null) languages = new ConfigLanguages(lang, isSilent);
            return true;
        }

        private bool parseTimeouts()
        {
            XmlNode timeouts = rootNode.SelectSingleNode("/" + ROOT_NODE + "/docConfig/timeouts");
            // Without the timeouts element or one of its attributes, idleTimeout and teaserTimeout
            // stay at -1.
            if (timeouts == null) return true;
            if (timeouts.Attributes["idle"] != null)
            {
                idleTimeout = Int32.Parse(timeouts.Attributes["idle"].Value);
            }
            if (timeouts.Attributes["teaser"] != null)
            {
                teaserTimeout = Int32.Parse(timeouts.Attributes["teaser"].Value);
            }
            return true;
        }

        /// <summary>
        /// Each attribute is optional and parsed with the invariant culture, so "1.5" reads as 1.5
        /// under any system locale. Text that is not a number throws FormatException.
        /// </summary>
        private bool parseOrbit()
        {
            XmlNode orbit = rootNode.SelectSingleNode("/" + ROOT_NODE + "/docConfig/orbit");
            if (orbit != null)
            {
                if (orbit.Attributes["turnspeed"] != null)
                {
                    scrollSpeedOrbit = Single.Parse(orbit.Attributes["turnspeed"].Value, CultureInfo.InvariantCulture);
                }
                if (orbit.Attributes["touchzoomspeed"] != null)
                {
                    touchZoomSpeed = Single.Parse(orbit.Attributes["touchzoomspeed"].Value, CultureInfo.InvariantCulture);
                }
                if (orbit.Attributes["min"] != null)
                {
                    minDistanceOrbit = Single.Parse(orbit.Attributes["min"].Value, CultureInfo.InvariantCulture);
                }
                if (orbit.Attributes["max"] != null)
                {
                    maxDistanceOrbit = Single.Parse(orbit.Attributes["max"].Value, CultureInfo.InvariantCulture);
                }
            }
            return true;
        }

        private bool parseRotateProduct()
        {
            XmlNode rotateProduct = rootNode.SelectSingleNode("/" + ROOT_NODE + "/docConfig/rotateproduct");

            if (rotateProduct != null)
            {
                if (rotateProduct.Attributes["horspeed"] != null)
                {
                    rotateHorSpeed = Single.Parse(rotateProduct.Attributes["horspeed"].Value, CultureInfo.InvariantCulture);
                }
                if (rotateProduct.Attributes["verspeed"] != null)
                {
                    rotateVerSpeed = Single.Parse(rotateProduct.Attributes["verspeed"].Value, CultureInfo.InvariantCulture);
                }
                if (rotateProduct.Attributes["easingtime"] != null)
                {
                    rotateEasingTime = Single.Parse(rotateProduct.Attributes["easingtime"].Value, CultureInfo.InvariantCulture);
                }
            }
            
            return true;
        }

        private bool parseGraphics()
        {
            // Every graphics element directly under docConfig becomes one preset, in document
            // order. The list is replaced rather than appended to, so parsing again does not
            // duplicate entries.
            XmlNodeList graphs = rootNode.SelectNodes("/" + ROOT_NODE + "/docConfig/graphics");
            graphics = new List<ConfigGraphics>();

            foreach (XmlNode graph in graphs)
            {
                graphics.Add(new ConfigGraphics(graph));
            }
            return true;
        }

        private bool parseUpdating()
        {
            XmlNode up = rootNode.SelectSingleNode("/" + ROOT_NODE + "/docConfig/updating");
            // updating stays null when the element is absent, which makes hasUpdatingConfig return
            // false.
            if (up != null) updating = new ConfigUpdating(up);
            return true;
        }

        private bool parseInput()
        {
            XmlNode inp = rootNode.SelectSingleNode("/" + ROOT_NODE + "/docConfig/input");
            if (inp != null) input = new ConfigInput(inp);
            return true;
        }

        private bool parseNetwork()
        {
            XmlNode netNode = rootNode.SelectSingleNode("/" + ROOT_NODE + "/docConfig/network");
            if (netNode != null) network = new ConfigNetwork(netNode);
            return true;
        }

        private bool parseIODevices()
        {
            // Only the first ioDevice element is read, and only its direct children named
            // "device"; other child nodes are skipped. The list is created before the null check,
            // so IODevices is empty rather than null when the element is absent.
            XmlNode ioDevicesNode = rootNode.SelectSingleNode("/" + ROOT_NODE + "/docConfig/ioDevice");
            ioDevices = new List<ConfigIODevice>();
            if (ioDevicesNode == null) return true;

            for (int i=0; i<ioDevicesNode.ChildNodes.Count; i++)
            {
                XmlNode child = ioDevicesNode.ChildNodes.Item(i);
                if (child.Name.Equals("device"))
                {
                    ioDevices.Add(new ConfigIODevice(child));
                }
            }

            return true;
        }

        private bool parseAzureTenants()
        {
            XmlNode azureTenantsNode = rootNode.SelectSingleNode("/" + ROOT_NODE + "/docConfig/azure");
            if (azureTenantsNode != null) azureTenant = new ConfigAzureTenant(azureTenantsNode);
            return true;
        }

        /// <summary>
        /// parseDebugging runs first, so the global log level is set before the other sections are
        /// built. A missing debugging node stops parsing there with an exception, and the later
        /// sections are then left unparsed.
        /// </summary>
        public override void parseNodes()
        {
            parseDebugging();
            parseLanguages();
            parseTimeouts();
            parseOrbit();
            parseRotateProduct();
            parseGraphics();
            parseUpdating();
            
            parseInput();
            parseNetwork();
            parseIODevices();
            parseAzureTenants();
        }

        #endregion

        /// <summary>
        /// Runs the same section parsers in the same order as parseNodes, one per MoveNext. Each
        /// step yields the parser's result, which is always true, so a caller driving the
        /// enumerator can spread the parsing over several steps. No parsing happens until the
        /// enumerator is advanced.
        /// </summary>
        public override IEnumerator loadAndParseDocAsync()
        {
            yield return parseDebugging();
            yield return parseLanguages();
            yield return parseTimeouts();
            yield return parseOrbit();
            yield return parseRotateProduct();
            yield return parseGraphics();
            yield return parseUpdating();

            yield return parseInput();
            yield return parseNetwork();
            yield return parseIODevices();
            yield return parseAzureTenants();
        }


        [Obsolete("use Languages.getAvailableLanguages")]
        public List<ConfigLanguage> getAvailableLanguages()
        {
            return languages.getAvailableLanguages();
        }

        public ConfigGraphics getActiveGraphicPreset()
        {
            // Returns the first preset marked active in list order, or null when none is. It reads
            // the graphics field directly, and that field is null until parseGraphics has run.
            foreach(ConfigGraphics graph in graphics)
            {
                if (graph.IsActive) return graph;
            }
            return null;
        }

        public void setActiveGraphicPreset(string name)
        {
            // Every preset whose Preset equals name becomes active and all others become inactive.
            // An unknown name therefore leaves no preset active, and a name shared by two presets
            // activates both.
            foreach (ConfigGraphics graph in graphics)
            {
                if (graph.Preset.Equals(name)) graph.IsActive = true;
                else graph.IsActive = false;
            }
        }

        public bool hasUpdatingConfig()
        {
            if (updating == null) return false;
            return true;
        }

        /// <summary>
        /// new hides the base cleanUp, and this version only forwards to it.
        /// </summary>
        public new void cleanUp()
        {
            base.cleanUp();
        }

        public void save(string filepath = null)
        {
            // A null filepath falls back to the loaded file name. If that is also null, the call
            // logs an error and saves nothing. Otherwise the whole document is saved, including
            // every change made through the setters.
            if (filepath == null) filepath = xmlFilename;
            if (filepath == null)
            {
                ApplicationLogger.Instance.error("cannot save config.xml no file was set.");
                return;
            }
            doc.Save(filepath);
        }
    }
}
