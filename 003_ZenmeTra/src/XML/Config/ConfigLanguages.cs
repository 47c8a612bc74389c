/*
 * Holds the languages element: the list of ConfigLanguage entries and the default chosen by the
 * defaultLanguage attribute. It is built either from a node inside a larger document or with the
 * parameterless constructor followed by loadSnippet, which loads a standalone file. Add and remove
 * operations change the XML and the list together, and save writes the whole owning document.
 * Until a node or file is loaded, xmlNode and docXml are null, so parsing, adding and removing
 * cannot work.
 */
using System;
using System.Collections.Generic;
using System.Xml;
using ZenmeTra.XML;
using ZenmeTra.Logging;
using ApplicationLogger = ZenmeTra.Logging.ApplicationLogger;

namespace ZenmeTra.XML.Config
{
    public class ConfigLanguages : IXmlDocSnippet, IXmlDocRW, IXmlDoc
    {
        public const string NODE_NAME = "languages";

        private List<ConfigLanguage> allLanguages = new List<ConfigLanguage>();

        private XmlDocument docXml;
        private System.Xml.XmlNode xmlNode;

        private ConfigLanguage defaultLanguage;

        private bool isSilent = false;

        public System.Xml.XmlNode XmlNode
        {
            get
            {
                return this.xmlNode;
            }
        }

        public ConfigLanguage DefaultLanguage
        {
            get
            {
                return this.defaultLanguage;
            }
            set
            {
                this.defaultLanguage = value;
                // Needs an existing defaultLanguage attribute, which parseNodes requires anyway.
                this.xmlNode.Attributes["defaultLanguage"].Value = this.defaultLanguage.LocaleCode.ToString();
            }
        }

        public List<ConfigLanguage> AllLanguages
        {
            get
            {
                return this.allLanguages;
            }

			set {
				this.allLanguages = value;
			}
        }


        public ConfigLanguages(System.Xml.XmlNode node, bool silent)
        {
            this.xmlNode = node;
            this.docXml = node.OwnerDocument;
            this.isSilent = silent;
            this.parseNodes();
        }

        public ConfigLanguages()
        {
            this.isSilent = false;
        }

        public void parseNodes()
        {
            // The defaultLanguage attribute is required. A missing one throws before any language
            // is read.
            String defaultLangString = this.xmlNode.Attributes["defaultLanguage"].Value;
            if (!this.isSilent)
            {
                ApplicationLogger.Instance.log(ApplicationLogger.DebugLevel.All, "Default Language: " + defaultLangString);
            }

            XmlNodeList configLangNodes = this.xmlNode.SelectNodes("language");
            foreach (XmlNode configLangNode in configLangNodes)
            {
                ConfigLanguage configLang = new ConfigLanguage(configLangNode);
                this.allLanguages.Add(configLang);
                if (!this.isSilent)
                {
                    ApplicationLogger.Instance.log(ApplicationLogger.DebugLevel.All, "Language: " + configLang.LocaleCode);
                }
                // Matching is exact and case-sensitive on the code string. If codes repeat, the
                // last match wins; if none matches, defaultLanguage stays null.
                if (configLang.LocaleCode.Equals(defaultLangString))
                {
					this.defaultLanguage = configLang;
                }     
            }
        }



        public List<ConfigLanguage> getAvailableLanguages()
        {
            List<ConfigLanguage> available = new List<ConfigLanguage>();
            foreach (ConfigLanguage configLang in this.allLanguages)
            {
                if (configLang.IsActive)
                {
                    available.Add(configLang);
                }
            }
            return available;
        }

		public void addLanguage(ConfigLanguage lang)
		{
			// The list receives a new object bound to this document's copied node, not the
			// instance passed in; removeLanguage should later get that new instance.
			ConfigLanguage clonedLang = new ConfigLanguage(this.docXml, this.xmlNode, lang);
			this.allLanguages.Add(clonedLang);
		}

        public ConfigLanguage addLanguage(string code, string label, bool active)
        {
            ConfigLanguage configLang = new ConfigLanguage(this.docXml, this.xmlNode, code, label, active);
            this.allLanguages.Add(configLang);
            return configLang;
        }

		/// <summary>
		/// Removes the first language element whose code equals lang's code, together with lang
		/// itself from the list. List.Remove compares by reference here, so lang should come from
		/// AllLanguages.
		/// </summary>
		public bool removeLanguage(ConfigLanguage lang)
        {
			bool removed = false;

            XmlNodeList langElements = this.xmlNode.SelectNodes("language");

			foreach (XmlNode node in langElements) {
				if (node.Attributes ["code"].Value == lang.LocaleCode) {
					this.xmlNode.RemoveChild (node);
                    this.allLanguages.Remove(lang);
					removed = true;
					break;
				}
			}

            // After removing the default, the first remaining entry becomes the default; the
            // setter already writes its code, and the next line writes the same code again. With
            // no entries left, the old default stays assigned.
            if (this.DefaultLanguage == lang && this.allLanguages.Count > 0)
            {
                this.DefaultLanguage = this.allLanguages[0];
                this.xmlNode.Attributes["defaultLanguage"].Value = this.allLanguages[0].LocaleCode;
            }

			return removed;
        }

        public void loadSnippet(string filepath = null)
        {
            // Setting XmlResolver to null keeps Load from fetching external DTDs or entities.
            this.docXml = new XmlDocument();
            this.docXml.XmlResolver = null;
			this.docXml.Load(filepath);
			
			this.xmlNode = this.docXml.DocumentElement;

            // Replaced before parsing so that a reload does not append to the previous entries.
            this.allLanguages = new List<ConfigLanguage>();
            this.parseNodes();
        }

        public void save(string filepath = null)
        {
            this.saveSnippet(filepath);
        }

        public void saveSnippet(string filepath = null)
        {
            // Does nothing when no document has been loaded or supplied.
            if (this.docXml == null)
            {
                return;
            }
            this.docXml.Save(filepath);
        }

        public void cleanUp()
        {
            // Only the list is dropped; the node and document references remain.
            this.allLanguages = null;
        }
    }
}
