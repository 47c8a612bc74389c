/*
 * Reads the graphics settings element of an XML configuration into typed fields and writes a few
 * of them back into the same node. The constructor stores the node and runs parseNodes, which
 * reads the root attributes, then the required resolution child, then the optional quality child.
 * Resolution parsing derives the aspect ratio, the orientation and the matching DisplayResolution,
 * then builds per-aspect lists from the enum. Only IsActive and MaxFPS have setters; each updates
 * both the field and the XML attribute, so the node must still be set. The enums' Description
 * strings double as the lookup keys for EnumHelper.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Runtime.InteropServices;
using System.Xml;

namespace  ZenmeTra.XML.Config
{

    public class ConfigGraphics : IXmlDoc
    {

        [Obsolete("no longer used in Unity 2018")]
        public enum SSAOProMode
        {
            Off,
            Low,
            High
        }

        /// <summary>
        /// Parsed from the textureQuality attribute case-insensitively, so either a member name or
        /// its number is accepted.
        /// </summary>
        public enum TextureQuality
        {
            FullRes = 0,
            HalfRes = 1,
            QuaterRes = 2,
            EighthRes = 3
        }

        public enum LOD
        {
            High = 0,
            Medium = 1,
            Low = 2,
        }

        /// <summary>
        /// parseNodes matches the aspectRatio attribute against these descriptions (e.g. "16:9");
        /// ar_none is what calcAspectRatio picks when no ratio fits.
        /// </summary>
        public enum AspectRatio {
            [Description("3:2")]
            ar_3to2,
            [Description("16:9")]
            ar_16to9,
            [Description("16:10")]
            ar_16to10,
            [Description("unknown")]
            ar_none
        }

        /// <summary>
        /// Every description must be "WxH" with the larger side first, because
        /// createDisplayResLists splits it on 'x' and int.Parses both halves, and parseNodes builds
        /// its lookup key in that same landscape form.
        /// </summary>
        public enum DisplayResolution {
            [Description("1360x906")]
            surface3small,
            [Description("1920x1280")]
            surface3,
            [Description("2160x1440")]
            surfacePro3,

            [Description("1280x720")]
            WXGA, 
            [Description("1360x768")]
            HD1, 
            [Description("1366x768")]
            HD2,

            [Description("1600x900")]
            HD_plus, 
            [Description("1920x1080")]
            Full_HD, 
            [Description("3840x2160")]
            _4K,

            [Description("1680x1050")]
            WSXGA_plus, 
            [Description("1920x1200")]
            WUXGA,
        }

        /// <summary>
        /// The non-zero values are distinct bits, matching the int argument that the Windows
        /// SetDisplayAutoRotationPreferences function below takes.
        /// </summary>
        public enum ORIENTATION_PREFERENCE
        {
            ORIENTATION_PREFERENCE_NONE = 0,
            ORIENTATION_PREFERENCE_LANDSCAPE = 1,
            ORIENTATION_PREFERENCE_PORTRAIT = 2,
            ORIENTATION_PREFERENCE_LANDSCAPE_FLIPPED = 4,
            ORIENTATION_PREFERENCE_PORTRAIT_FLIPPED = 8
        }

        public const string NODE_NAME = "graphics";

        [DllImport("User32.dll", EntryPoint = "SetDisplayAutoRotationPreferences")]
        public static extern bool SetDisplayAutoRotationPreferences(int value);        

        private System.Xml.XmlNode xmlNode;
        public System.Xml.XmlNode XmlNode
        {
            get
            {
                return this.xmlNode;
            }
        }

        /// <summary>
        /// Stays "custom" unless the root has a preset attribute; it is never written back.
        /// </summary>
        private string preset = "custom";
        public string Preset
        {
            get
            {
                return this.preset;
            }
        }

        private bool isActive = true;
        public bool IsActive
        {
            get
            {
                return isActive;
            }
            set
            {
                // bool.ToString yields "True"/"False", so the value is lowercased before it goes
                // into the XML.
                isActive = value;
                ((XmlElement)this.xmlNode).SetAttribute("isActive", value.ToString().ToLower());
            }
        }

        /// <summary>
        /// Remains -1 when the root has no maxFPS attribute.
        /// </summary>
        private int maxFPS = -1;
        public int MaxFPS
        {
            get
            {
                return this.maxFPS;
            }
            set
            {
                this.maxFPS = value;
                ((XmlElement)this.xmlNode).SetAttribute("maxFPS", value.ToString());
            }
        }

        private int displayNum = 1;
        public int DisplayNum
        {
            get
            {
                return this.displayNum;
            }
        }

        private bool isWindowed;
        public bool IsWindowed
        {
            get
            {
                return this.isWindowed;
            }
        }

        private bool autoDetectResolution;
        public bool AutoDetectResolution
        {
            get
            {
                return this.autoDetectResolution;
            }
        }

        private int width;
        public int Width
        {
            get
            {
                return this.width;
            }
        }

        private int height;
        public int Height
        {
            get
            {
                return this.height;
            }
        }

        private bool anisotropicFilteringEnabled;
        public bool AnisotropicFilteringEnabled
        {
            get
            {
                return this.anisotropicFilteringEnabled;
            }
        }

        private int antiAliasing;
        public int AntiAliasing
        {
            get
            {
                return this.antiAliasing;
            }
        }

        /// <summary>
        /// Returns the same array instance each time, so a caller that changes an element changes
        /// it for this object too.
        /// </summary>
        public int [] AntiAliasingArr
        {
            get
            {
                return this.antiAliasingArr;
            }
        }

        private int [] antiAliasingArr = new int [] {0,2,4,8};

        private bool vsyncEnabled;
        public bool VSyncEnabled
        {
            get
            {
                return this.vsyncEnabled;
            }
        }

        /// <summary>
        /// Filled from the "generallFX" attribute of the quality node.
        /// </summary>
        private bool generallFXEnabled;
        public bool GenerallFXEnabled
        {
            get
            {
                return this.generallFXEnabled;
            }
        }

        /// <summary>
        /// Stays Off (0) when the quality node or its ssaoMode attribute is absent.
        /// </summary>
        private SSAOProMode ssaoMode;
        public SSAOProMode SSAOMode
        {
            get
            {
                return this.ssaoMode;
            }
        }

        private int maxLOD;
        public int MaxLOD
        {
            get
            {
                return this.maxLOD;
            }
        }

        private TextureQuality textureResolutionQuality;
        public TextureQuality TextureResolutionQuality
        {
            get
            {
                return this.textureResolutionQuality;
            }
        }

        private AspectRatio configAspectRatio;
        public AspectRatio ConfigAspectRatio
        {
            get
            {
                return this.configAspectRatio;
            }
        }

        private DisplayResolution displayRes;
        public DisplayResolution DisplayRes
        {
            get
            {
                return this.displayRes;
            }
        }

        private string displayResString;
        public string DisplayResString
        {
            get
            {
                return this.displayResString;
            }
        }

        private List <DisplayResolution> displayResList_3to2;
        public List<DisplayResolution> DisplayResList_3to2  // also see getEnumFromDesc and GetDescFromEnum in EnumHelper
        {
            get
            {
                return displayResList_3to2;
            }
        }

        private List <DisplayResolution> displayResList_16to9;
        public List<DisplayResolution> DisplayResList_16to9
        {
            get
            {
                return displayResList_16to9;
            }
        }

        private List <DisplayResolution> displayResList_16to10;
        public List<DisplayResolution> DisplayResList_16to10
        {
            get
            {
                return displayResList_16to10;
            }
        }

        /// <summary>
        /// True whenever height is at least width; parseNodes sets it after the aspect ratio is
        /// known.
        /// </summary>
        private bool upright = false;
        public bool Upright
        {
            get
            {
                return this.upright;
            }
        }

        public ConfigGraphics(System.Xml.XmlNode node)
        {
            this.initialize(node);
        }

        void initialize(System.Xml.XmlNode node)
        {
            this.xmlNode = node;
            this.parseNodes();
        }

        /// <summary>
        /// The root attributes and the whole quality node are optional, but the resolution child
        /// and its displayNum, isWindowed, autoDetectResolution, width and height attributes are
        /// required. A missing one throws NullReferenceException on .Value, and a malformed number
        /// or bool throws FormatException.
        /// </summary>
        public void parseNodes()
        {
            if (xmlNode.Attributes["preset"] != null)
            {
                this.preset = xmlNode.Attributes["preset"].Value;
            }
            if (xmlNode.Attributes["isActive"] != null)
            {
                this.isActive = bool.Parse(xmlNode.Attributes["isActive"].Value);
            }
            if (xmlNode.Attributes["maxFPS"] != null)
            {
                this.maxFPS = int.Parse(xmlNode.Attributes["maxFPS"].Value);
            }

            XmlNode node = xmlNode.SelectSingleNode("resolution");
            this.displayNum = int.Parse(node.Attributes["displayNum"].Value);
            this.isWindowed = bool.Parse(node.Attributes["isWindowed"].Value);
            this.autoDetectResolution = bool.Parse(node.Attributes["autoDetectResolution"].Value);
            this.width = int.Parse(node.Attributes["width"].Value);
            this.height = int.Parse(node.Attributes["height"].Value);
            // An explicit description such as "16:10" takes precedence; only without it is the
            // ratio computed from width and height.
            if(node.Attributes["aspectRatio"] != null) {
                configAspectRatio = EnumHelper<AspectRatio>.getEnumFromDesc(node.Attributes["aspectRatio"].Value);
            }
            else {
                System.Console.WriteLine("attr: " + node.Attributes["displayNum"]);
                this.calcAspectRatio(this.width, this.height);
            }
           
            // The lookup key always puts the larger side first, e.g. width 1080 and height 1920
            // gives "1920x1080" → Full_HD with upright true. Equal sides take the else branch, so
            // a square screen counts as upright.
            if (width > height) {
                this.upright = false;
                this.displayRes = EnumHelper<DisplayResolution>.getEnumFromDesc(width.ToString()+"x"+ height.ToString());
            }
            else {
                this.upright = true;
                this.displayRes = EnumHelper<DisplayResolution>.getEnumFromDesc(height.ToString() + "x" + width.ToString());
            }

            // Turns the looked-up enum back into its "WxH" description, so the string is
            // normalized to landscape order.
            this.displayResString = EnumHelper<DisplayResolution>.GetDescFromEnum(this.displayRes);

            // The lists depend only on the DisplayResolution enum, not on the configured size.
            this.createDisplayResLists();

            // Without a quality node every quality field keeps its default: false, 0, FullRes and
            // Off.
            node = xmlNode.SelectSingleNode("quality");
            if (node != null)
            {
                if (node.Attributes["anisotropicFilteringEnabled"] != null)
                {
                    this.anisotropicFilteringEnabled = bool.Parse(node.Attributes["anisotropicFilteringEnabled"].Value);
                }
                if (node.Attributes["antiAliasing"] != null)
                {
                    this.antiAliasing = int.Parse(node.Attributes["antiAliasing"].Value);
                }
                if (node.Attributes["vsyncEnabled"] != null)
                {
                    this.vsyncEnabled = bool.Parse(node.Attributes["vsyncEnabled"].Value);
                }
                if (node.Attributes["textureQuality"] != null)
                {
                    this.textureResolutionQuality = (TextureQuality)Enum.Parse(typeof(TextureQuality), node.Attributes["textureQuality"].Value, true);
                }
                if (node.Attributes["maxLOD"] != null)
                {
                    this.maxLOD = int.Parse(node.Attributes["maxLOD"].Value);
                }
                if (node.Attributes["generallFX"] != null)
                {
                    this.generallFXEnabled = bool.Parse(node.Attributes["generallFX"].Value);
                }
                if (node.Attributes["ssaoMode"] != null)
                {
                    this.ssaoMode = (SSAOProMode)Enum.Parse(typeof(SSAOProMode), node.Attributes["ssaoMode"].Value, true);
                }
            }
        }

        /// <summary>
        /// Uses larger side over smaller side, so orientation does not change the ratio, and
        /// accepts ±0.01 around 3:2, 16:9 and 16:10, testing them in that order. For example,
        /// 1366x768 gives 1.7786, inside 1.7678–1.7878, so ar_16to9; 1680x1050 gives 1.6, so
        /// ar_16to10; 1024x768 gives 1.333, so ar_none. When called from parseNodes, the upright
        /// value set here is then set again by the width &gt; height check.
        /// </summary>
        public void calcAspectRatio(int w, int h)
        {
            this.upright = false;

            float aspectR = (float) w / (float) h;
            if (h > w) {
                upright = true;
                aspectR = (float) h / (float) w;
            }
               
            if (aspectR <= (1.5f + 0.01) && aspectR >= (1.5f - 0.01)) {
                this.configAspectRatio = AspectRatio.ar_3to2;
            }
            else if (aspectR <= (16.0f / 9.0f + 0.01) && aspectR >= (16.0f / 9.0f - 0.01)) {
                this.configAspectRatio = AspectRatio.ar_16to9;
            }
            else if (aspectR <= (16.0f / 10.0f + 0.01) && aspectR >= (16.0f / 10.0f - 0.01)) {
                this.configAspectRatio = AspectRatio.ar_16to10;
            }
            else {
                this.configAspectRatio = AspectRatio.ar_none;
            }
        }

		/// <summary>
		/// Sorts every DisplayResolution into the list for its ratio, using the same ±0.01 bands as
		/// calcAspectRatio. With the current members, surface3small (1360/906 ≈ 1.501), surface3
		/// and surfacePro3 land in 3:2, WSXGA_plus and WUXGA (1.6) in 16:10, and the rest in 16:9.
		/// A member outside every band joins no list.
		/// </summary>
		private void createDisplayResLists()
		{
			// New lists are created on every call, so repeated parsing does not duplicate entries.
			this.displayResList_16to10 = new List<DisplayResolution>();
			this.displayResList_16to9 = new List<DisplayResolution>();
			this.displayResList_3to2 = new List<DisplayResolution>();

			foreach (DisplayResolution resVal in Enum.GetValues(typeof(DisplayResolution)))
			{
				string [] resValSplit = EnumHelper<DisplayResolution>.GetDescFromEnum(resVal).Split(new Char[] {'x'});
				int resW = int.Parse(resValSplit[0]);
                int resH = int.Parse(resValSplit[1]);
                float aspectR = (float)resW / (float)resH;

                if (aspectR <= (1.5f + 0.01) && aspectR >= (1.5f - 0.01))
                {
                 	this.displayResList_3to2.Add(resVal);
                }
                else if (aspectR <= (16.0f / 9.0f + 0.01) && aspectR >= (16.0f / 9.0f - 0.01)) {
                    this.displayResList_16to9.Add (resVal);
                }
                else if (aspectR <= (16.0f / 10.0f + 0.01) && aspectR >= (16.0f / 10.0f - 0.01)) {
                   	this.displayResList_16to10.Add(resVal);
                }
			}
       }
       /// <summary>
       /// Once the node is null, the IsActive and MaxFPS setters can no longer write and will
       /// throw.
       /// </summary>
       public void cleanUp()
       {
         this.xmlNode = null;
       }
    }
}
