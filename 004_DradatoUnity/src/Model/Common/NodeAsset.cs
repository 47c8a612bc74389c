/*
 * Turns an asset XML element into an in-memory description. It holds the case-insensitive type,
 * the optional id, subtype, smid and linked-visibility flag, localized file entries, an optional
 * transform and any component children. Construction runs init and then the virtual parseNodes, so
 * a subclass override runs from the base constructor before the subclass constructor body. At
 * runtime the asset also tracks its loaded GameObject and a loading flag, which together decide
 * isReady. File URLs are resolved per locale through the shared XML parser and get the creator's
 * path as a prefix when one was given.
 */
using System;
using System.Collections.Generic;
using System.Xml;
using UnityEngine;
using ZenmeTra.Security;
using ZenmeTra.XML;
using ZenmeTra.XML.Common;

namespace Dradato.Unity.Model.Common {
    
    public class NodeAsset : ITransformable, IXmlDoc {
        public const string NODE_NAME = "asset";

        protected string id;
        protected string creator;
        protected string subType;
        protected string smid;
        protected NodeTransform transform;
        protected Dictionary<string, NodeFile> files;
        protected List<NodeAssetComponent> components;
        /// <summary>
        /// Stays null until something assigns the loaded object, which keeps isReady false.
        /// </summary>
        protected GameObject loadedGameObject = null;
        protected bool isLoading = false;
        protected bool linkedVisibility = true;
        protected XmlNode xmlNode = null;
        
        public string Id {
            get { return id; }
        }
        public string Creator {
            get { return creator; }
        }
        public XmlNode XmlNode {
            get { return xmlNode; }
        }
        public AssetType Type {
            get { return type; }
        }
        public string SubType {
            get { return subType; }
        }
        public string SMId {
            get { return smid; }
        }
        public NodeTransform Transform {
            get { return transform; }
            set { transform = value; }
        }
        public List<NodeAssetComponent> Components {
            get { return components; }
        }
        public bool LinkedVisibility {
            get { return linkedVisibility; }
        }

        public GameObject LoadedGameObject {
            get { return loadedGameObject; }
            set { loadedGameObject = value; }
        }
        public bool IsLoading {
            get { return isLoading; }
            set { isLoading = value; }
        }

        /// <summary>
        /// Declared after the properties but initialised before any constructor body runs;
        /// parseNodes overwrites it or throws.
        /// </summary>
        protected AssetType type = AssetType.Unknown;

        public NodeAsset(XmlNode node, string creator = null) {
            init(node, creator);
        }
        /// <summary>
        /// Copies by parsing the source's XML node again, so cleanUp must not have been called on
        /// the source, or parseNodes dereferences a null node.
        /// </summary>
        public NodeAsset(NodeAsset assetToClone) {
            init(assetToClone.xmlNode, assetToClone.Creator);
        }

        private void init(XmlNode node, string creator = null) {
            xmlNode = node;
            this.creator = creator;

            parseNodes();
        }

        public virtual void parseNodes() {
            // A missing type attribute fails here. Matching ignores case, so assetshader gives
            // AssetShader, and an unknown name throws ArgumentException.
            type = (AssetType) Enum.Parse(typeof(AssetType), xmlNode.Attributes["type"].Value, true);

            // get urls
            files = AbstractXMLParser.parseLocalizedFiles(xmlNode);

            if (xmlNode.Attributes["id"] != null) {
                id = xmlNode.Attributes["id"].Value;
            }
            if (xmlNode.Attributes["subtype"] != null) {
                subType = xmlNode.Attributes["subtype"].Value;
            }
            if (xmlNode.Attributes["smid"] != null) {
                smid = xmlNode.Attributes["smid"].Value;
            }
            if (xmlNode.Attributes["linkedVisibility"] != null) {
                // bool.Parse accepts only true or false in any case and throws on anything else;
                // without the attribute the flag stays true.
                linkedVisibility = bool.Parse(xmlNode.Attributes["linkedVisibility"].Value);
            }

            // Add asset components
            components = new List<NodeAssetComponent>();
            // Unlike NodeCamera, this loop does not stop at the first transform child, so a later
            // one replaces an earlier one; other child names are ignored.
            for (int i = 0; i < xmlNode.ChildNodes.Count; i++) {
                XmlNode childNode = xmlNode.ChildNodes.Item(i);

                if (childNode.Name.Equals(NodeTransform.NODE_NAME)) {
                    transform = new NodeTransform(childNode);
                } else if (childNode.Name.Equals(NodeAssetComponent.NODE_NAME)) {
                    components.Add(new NodeAssetComponent(childNode));
                }
            }
        }

        /// <summary>
        /// Drops the XML reference while parsed values remain; afterwards XmlNode returns null and
        /// the clone constructor can no longer copy this instance.
        /// </summary>
        public void cleanUp() {
            xmlNode = null;
        }

        public bool isReady() {

            // Unity's overloaded equality also treats a destroyed GameObject as null here.
            if (loadedGameObject == null) return false;

            if (isLoading) {
                return false;
            }

            return true;
        }

        public bool hasTransform() {
            if (transform == null) {
                return false;
            }
            return true;
        }

        public void applyTransform(GameObject gobj) {
            // Every apply method needs a transform and writes world-space position and rotation,
            // so check hasTransform first.
            transform.applyTransform(gobj, false);
        }

        public void applyPosition(GameObject gobj) {
            transform.applyPosition(gobj, false);
        }

        public void applyRotation(GameObject gobj) {
            transform.applyRotation(gobj, false);
        }

        public void applyScale(GameObject gobj) {
            transform.applyScale(gobj);
        }

        public string getUrl(string locale = null) {
            string prefix = "";

            // if we have a creator set, we need to add his relative path to the url.
            if (creator != null) {
                // With creator shop and Src models/a.bundle the result is shop/models/a.bundle;
                // with no creator the Src is returned as is.
                prefix = creator + "/";
            }

            // return String
            return prefix + AbstractXMLParser.getLocalizedValue(files, locale).Src;
        }

        public bool isEncrypted(string locale = null) {
            return AbstractXMLParser.getLocalizedValue(files, locale).IsEncrypted;
        }

        public CryptoMode getEncryptionMode(string locale = null) {
            return AbstractXMLParser.getLocalizedValue(files, locale).EncryptionMode;
        }

        public override string ToString() {
            NodeFile file = null;
            // Reads the fallback entry directly; without one, file stays null and the Src access
            // below throws.
            files.TryGetValue("fallback", out file);

            string str = type.ToString() + ", " + file.Src;

            if (hasTransform()) {
                str += ", " + transform.ToString();
            }

            return "Asset[ " + str + " ]";
        }
    }
}
