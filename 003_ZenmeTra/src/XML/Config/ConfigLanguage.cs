/*
 * Represents one language element, whose code attribute holds a locale such as "de_DE", whose
 * isActive attribute holds a flag and whose inner text holds an optional display label. Instances
 * come from an existing node, from a deep copy of another language's node, or from a newly built
 * element; each path ends in initialize, which parses. Setters mirror changes into the node while
 * it is set. Static helpers convert between CultureInfo names and the underscore form and look up
 * language names.
 */
using System;
using System.Xml;
using System.Globalization;
using System.Threading;


namespace ZenmeTra.XML.Config
{

    public class ConfigLanguage : IXmlDoc
    {
        public const string NODE_NAME = "language";

        private System.Xml.XmlNode xmlNode;
        public System.Xml.XmlNode XmlNode
        {
            get
            {
                return this.xmlNode;
            }
        }

        private string localecode;
        public string LocaleCode
        {
            get
            {
                return this.localecode;
            }
            set
            {
                // Codes use underscores while CultureInfo wants hyphens, so "pt_BR" becomes
                // "pt-BR". An unknown name makes the CultureInfo constructor throw. A null value
                // leaves the culture and the XML unchanged.
                this.localecode = value;
                if (this.localecode != null)
                {
                    this.cultureInfo = new CultureInfo(this.localecode.Replace("_", "-"));
                    if (this.xmlNode != null)
                    {
                        // Requires the node to already have a code attribute, which nodes built by
                        // this class always do.
                        this.xmlNode.Attributes["code"].Value = this.localecode;
                    }
                }
            }
        }


        private bool isActive = true;
        public bool IsActive
        {
            get
            {
                return this.isActive;
            }
            set
            {
                this.isActive = value;
                if (this.xmlNode != null)
                {
                    // Requires an existing isActive attribute; the value is written lowercased.
                    this.xmlNode.Attributes["isActive"].Value = this.isActive.ToString().ToLower();
                }
            }
        }

        private string srcIcon;
        public string SrcIcon
        {
            get
            {
                return this.srcIcon;
            }
        }

        private string customDisplayName;
        public string CustomDisplayName
        {
            get
            {
                return customDisplayName;
            }
            set
            {
                this.customDisplayName = value;
                if (this.xmlNode != null && this.customDisplayName != null)
                {
                    this.xmlNode.InnerText = this.customDisplayName;
                }
            }
        }

        private CultureInfo cultureInfo;
        public CultureInfo CulturInfo
        {
            get
            {
                return cultureInfo;
            }
        }

        /// <summary>
        /// With no node, parseNodes returns at once and the fields keep their defaults (isActive
        /// true, others null).
        /// </summary>
        public ConfigLanguage(System.Xml.XmlNode node = null)
        {
            this.initialize(node);
        }

        public ConfigLanguage(System.Xml.XmlDocument doc, System.Xml.XmlNode parent, ConfigLanguage lang)
        {
            // ImportNode makes a deep copy owned by the target document, which AppendChild needs;
            // the new object wraps the copy, not lang's node.
            XmlNode importNode = doc.ImportNode(lang.XmlNode, true);
            parent.AppendChild(importNode);
            this.initialize(importNode);
        }

        public ConfigLanguage(System.Xml.XmlDocument doc, System.Xml.XmlNode parent, string code, string label, bool active)
        {
            XmlElement node = doc.CreateElement(NODE_NAME);
            node.SetAttribute("code", code);
            // Writes "True"/"False", which bool.Parse in parseNodes accepts.
            node.SetAttribute("isActive", active.ToString());
            node.InnerText = label;

            parent.AppendChild(node);
            this.initialize(node);
        }

        void initialize(System.Xml.XmlNode node)
        {
            this.xmlNode = node;
            this.parseNodes();
        }

        public static string getLocaleCode(CultureInfo ci)
        {
            // Reverses the hyphen-to-underscore mapping, e.g. "en-US" → "en_US".
            return ci.Name.Replace("-", "_");
        }

        public static string getLanguageNameEnglish(CultureInfo ci)
        {
            // A specific culture such as "de-AT" is mapped to its neutral parent "de", so only the
            // language name is returned, without the region.
            if (ci.IsNeutralCulture)
            {
                return ci.EnglishName;
            }
            return ci.Parent.EnglishName;
        }

        public static string getLanguageNameNative(CultureInfo ci)
        {
            if (ci.IsNeutralCulture)
            {
                return ci.NativeName;
            }
            return ci.Parent.NativeName;
        }

        /// <summary>
        /// Temporarily makes the requested locale the thread's UI culture so that DisplayName is
        /// produced for it, then restores the previous UI culture. As with the other helpers,
        /// specific cultures are reduced to their neutral parent.
        /// </summary>
        public static string getLanguageNameIn(CultureInfo ci, string localecode)
        {
            CultureInfo prevci = Thread.CurrentThread.CurrentUICulture;
            CultureInfo switchedCI = new CultureInfo(localecode.Replace("_", "-"));
            if (switchedCI == null)
            {
                return "undefined";
            }
            Thread.CurrentThread.CurrentUICulture = switchedCI;

            string nameIn = "";
            if (ci.IsNeutralCulture)
            {
                nameIn = ci.DisplayName;
            }
            else
            {
                nameIn = ci.Parent.DisplayName;
            }
            Thread.CurrentThread.CurrentUICulture = prevci;
            return nameIn;
        }

        public void parseNodes()
        {
            if (this.xmlNode == null)
            {
                return;
            }

            // The code and isActive attributes are required; a missing one throws, and an unknown
            // locale makes CultureInfo throw.
            this.localecode = this.xmlNode.Attributes["code"].Value;
            this.cultureInfo = new CultureInfo(this.localecode.Replace("_", "-"));
            this.isActive = bool.Parse(this.xmlNode.Attributes["isActive"].Value);
            if (this.xmlNode.Attributes["srcIcon"] != null)
            {
                this.srcIcon = this.xmlNode.Attributes["srcIcon"].Value;
            }
            if (this.xmlNode.InnerText != null)
            {
                this.customDisplayName = this.xmlNode.InnerText;
            }
        }

        public void cleanUp()
        {
            this.xmlNode = null;
        }
    }
}
