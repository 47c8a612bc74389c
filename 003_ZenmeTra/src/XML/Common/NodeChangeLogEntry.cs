/*
 * Wraps one "change" element of a change log and keeps its version, author, description text and
 * date both as fields and in the element. One constructor adopts an existing element. The other
 * creates a new element in the given document, appends it to parent and then reads it back, so in
 * both cases the fields come from parseNodes. The Author, Description and DateString setters
 * update the field and the element together, while Version has no setter.
 */
using System;
using System.Xml;

namespace ZenmeTra.XML.Common
{
    public class NodeChangeLogEntry : IXmlDoc
    {
        public const string NODE_NAME = "change";

        private XmlNode xmlNode;
        /// <summary>
        /// parseNodes runs in both constructors and reads a required version attribute, so this
        /// initial value is replaced during construction.
        /// </summary>
        private string version = "0.0.0";
        private string author;
        private string description;
        private string date;

        public XmlNode XmlNode
        {
            get
            {
                return xmlNode;
            }
        }
        public string Version
        {
            get
            {
                return this.version;
            }
        }
        public string Author
        {
            get
            {
                return this.author;
            }
            set
            {
                this.author = value;
                ((XmlElement)xmlNode).SetAttribute("author", value);
            }
        }
        public string Description
        {
            get
            {
                return this.description;
            }
            set
            {
                this.description = value;
                // Setting InnerText replaces all child content of the element with a single text
                // node.
                this.xmlNode.InnerText = value;
            }
        }
        public string DateString
        {
            get
            {
                return this.date;
            }
            set
            {
                this.date = value;
                // A null or empty value removes the date attribute instead of writing an empty
                // one.
                if (value != null && value != "")
                {
                    ((XmlElement)xmlNode).SetAttribute("date",value);
                }
                else
                {
                    ((XmlElement)xmlNode).RemoveAttribute("date");
                }
            }
        }

        public NodeChangeLogEntry(XmlNode node)
        {
            initialize(node);
        }
        public NodeChangeLogEntry(XmlDocument doc, XmlNode parent, string version, string author, string description, string date)
        {
            XmlElement element = doc.CreateElement(NODE_NAME);

            // version is written unconditionally because parseNodes reads it without a null check.
            element.SetAttribute("version", version);
            if (description != null) element.InnerText = description;
            if (author != null) element.SetAttribute("author", author);
            if (date != null) element.SetAttribute("date", date);

            // The element is attached before initialize, so XmlNode refers to the node that now
            // sits inside the parent's tree.
            parent.AppendChild(element);
            initialize(element);
        }

        private void initialize(XmlNode node)
        {
            this.xmlNode = node;
            this.parseNodes();
        }

        public void parseNodes()
        {
            // A missing version attribute throws NullReferenceException. The author and date
            // attributes are optional and leave their fields unchanged when absent.
            this.version = xmlNode.Attributes["version"].Value;
            if (xmlNode.Attributes["author"] != null)
            {
                this.author = xmlNode.Attributes["author"].Value;
            }
            if (xmlNode.InnerText != null)
            {
                this.description = xmlNode.InnerText;
            }
            if (xmlNode.Attributes["date"] != null)
            {
                this.date = xmlNode.Attributes["date"].Value;
            }

        }

        /// <summary>
        /// After this call the setters throw, because they write through xmlNode.
        /// </summary>
        public void cleanUp()
        {
            xmlNode = null;
        }
    }
}
