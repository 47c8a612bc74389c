/*
 * Reads a document's docHeader node: the creator, the application name and the document version,
 * each an attribute. A missing node or attribute leaves its value null.
 */
using System.Xml;

namespace ZenmeTra.XML.Common
{
    public class NodeDocHeader
    {
        private string creator;
        private string appName;
        private string version;

        public string Creator
        {
            get { return creator; }
        }
        public string AppName
        {
            get { return appName; }
        }
        public string Version
        {
            get { return version; }
        }

        public NodeDocHeader(XmlNode docHeader)
        {
            if (docHeader == null) return;
            creator = attributeValue(docHeader, "creator");
            appName = attributeValue(docHeader, "appName");
            version = attributeValue(docHeader, "version");
        }

        private static string attributeValue(XmlNode node, string name)
        {
            XmlAttribute attribute = node.Attributes[name];
            return attribute == null ? null : attribute.Value;
        }
    }
}
