/*
 * Reads a component XML element: the base class handles the node first, then the optional
 * targetComponent and targetName attributes are copied. Each stays null when its attribute is
 * absent, so callers must check before use.
 */
using System.Xml;
using ZenmeTra.XML;
using ZenmeTra.XML.Common;

namespace Dradato.Unity.Model.Common {
    public class NodeAssetComponent : AbstractParametrizableClass {
        public const string NODE_NAME = "component";

        protected string targetComponent = null;
        protected string targetName = null;

        public string TargetComponent {
            get{ return targetComponent; }
        }
        public string TargetName {
            get{ return targetName; }
        }
        
        public NodeAssetComponent(XmlNode node) : base(node) {
            if (node.Attributes["targetComponent"] != null) {
                targetComponent = node.Attributes["targetComponent"].Value;
            }
            if (node.Attributes["targetName"] != null) {
                targetName = node.Attributes["targetName"].Value;
            }
        }
    }
}
