/*
 * Wraps one device element of the configuration. The base class receives the node first; the
 * constructor then reads gameObject and dontDestroy as required attributes and serialPort as an
 * optional one. Only SerialPort can be changed afterwards.
 */
using System.Xml;
using ZenmeTra.XML.Common;
using ZenmeTra.Logging;


namespace ZenmeTra.XML.Config
{
    public class ConfigIODevice : AbstractParametrizableClass
    {
        public const string NODE_NAME = "device";

        private string gameObjectName;
        public string GameObjectName
        {
            get
            {
                return this.gameObjectName;
            }
        }

        private bool dontDestroy = true;
        public bool DontDestroy
        {
            get
            {
                return this.dontDestroy;
            }
        }

        private string serialPort;
        public string SerialPort
        {
            get
            {
                return this.serialPort;
            }
            set
            {
                this.serialPort = value;
				// The XML is updated only when a serialPort attribute already exists; otherwise
				// the new value lives in memory alone.
				if (this.xmlNode.Attributes ["serialPort"] != null) {
					this.xmlNode.Attributes ["serialPort"].Value = value;
				}
            }
        }

        public ConfigIODevice(XmlNode node) : base(node)
        {
            // A missing gameObject or dontDestroy attribute throws NullReferenceException, and a
            // non-bool dontDestroy throws FormatException.
            this.gameObjectName = node.Attributes["gameObject"].Value;
            this.dontDestroy = bool.Parse(node.Attributes["dontDestroy"].Value);
			if (node.Attributes ["serialPort"] != null) {
				this.serialPort = node.Attributes ["serialPort"].Value;
			}
        }
    }
}
