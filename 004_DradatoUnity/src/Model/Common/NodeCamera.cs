/*
 * Describes a camera that is either parsed from a camera XML element or built directly from
 * values. It holds a type, orbit limits for distance, angle and yaw, a rotation offset, and an
 * optional transform. Parsing reads the required type case-insensitively, reads the numeric
 * attributes with invariant culture, and takes only the first transform child. Absent attributes
 * keep their default of 0. The transform helpers mirror NodeAsset and write world-space values.
 */
using System;
using System.Globalization;
using System.Xml;
using UnityEngine;
using ZenmeTra.XML;
using ZenmeTra.XML.Common;

namespace Dradato.Unity.Model.Common {

    public class NodeCamera : ITransformable, IXmlDoc {
        public const string NODE_NAME = "camera";

        /// <summary>
        /// Values are numbered explicitly with Unknown at -1; Enum.Parse in parseNodes also maps
        /// numeric strings, so type="2" gives Animationpath.
        /// </summary>
        public enum CameraType {Unknown=-1, Orbit=0, Fixed=1, Animationpath=2, Panorama=3};
        private CameraType type = CameraType.Unknown;

        private float distance;
        private float angle;
        private float minAngle;
        private float maxAngle;
        private float minDistance;
        private float maxDistance;
        private float rotOffset;
        private float yawMin;
        private float yawMax;
        private NodeTransform transform;

        private XmlNode xmlNode;

        public NodeCamera.CameraType CamType {
            get { return type; }
        }

        public NodeTransform Transform {
            get { return transform; }
        }

        public float Angle {
            get { return angle; }
        }
        public float MinAngle {
            get { return minAngle; }
        }
        public float MaxAngle {
            get { return maxAngle; }
        }

        public float Distance {
            get { return distance; }
        }

        public float MaxDistance {
            get { return maxDistance; }
        }

        public float MinDistance {
            get { return minDistance; }
        }

        public float RotOffset {
            get { return rotOffset; }
        }

        public float YawMin {
            get { return yawMin; }
        }
        public float YawMax {
            get { return yawMax; }
        }

        public XmlNode XmlNode {
            get { return xmlNode; }
        }

        public NodeCamera(XmlNode node) {
            xmlNode = node;
            parseNodes();
        }

        /// <summary>
        /// Leaves xmlNode null, so parseNodes must not be called on an instance built this way.
        /// yawMin and yawMax cannot be set here and stay 0, and the offset parameter fills
        /// RotOffset, matching the XML attribute name.
        /// </summary>
        public NodeCamera(CameraType type, NodeTransform transform = null, 
            float distance = 0f, float minDistance = 0f, float maxDistance = 0f, 
            float angle = 0f, float minAngle = 0f, float maxAngle = 0f, float offset = 0f) {
            this.type = type;
            this.transform = transform;
            this.distance = distance;
            this.minDistance = minDistance;
            this.maxDistance = maxDistance;
            this.angle = angle;
            this.minAngle = minAngle;
            this.maxAngle = maxAngle;
            this.rotOffset = offset;
        }

        public void parseNodes() {
            type = (CameraType) Enum.Parse(typeof(CameraType), xmlNode.Attributes["type"].Value, true);

            // NodeData for orbit camera
            if (xmlNode.Attributes["distance"] != null) {
                // With invariant culture, 2.5 parses as two and a half whatever the machine's
                // decimal separator is; a malformed value throws FormatException.
                distance = float.Parse(xmlNode.Attributes["distance"].Value, CultureInfo.InvariantCulture);
            }
            if (xmlNode.Attributes["angle"] != null) {
                angle = float.Parse(xmlNode.Attributes["angle"].Value, CultureInfo.InvariantCulture);
            }
            if (xmlNode.Attributes["minAngle"] != null) {
                minAngle = float.Parse(xmlNode.Attributes["minAngle"].Value, CultureInfo.InvariantCulture);
            }
            if (xmlNode.Attributes["maxAngle"] != null) {
                maxAngle = float.Parse(xmlNode.Attributes["maxAngle"].Value, CultureInfo.InvariantCulture);
            }
            if (xmlNode.Attributes["minDistance"] != null) {
                minDistance = float.Parse(xmlNode.Attributes["minDistance"].Value, CultureInfo.InvariantCulture);
                // When only minDistance is present, the starting distance falls back to it:
                // minDistance 2.5 alone gives Distance 2.5, while adding distance 4 keeps 4.
                if (xmlNode.Attributes["distance"] == null) {
                    distance = minDistance;
                }
            }
            if (xmlNode.Attributes["maxDistance"] != null) {
                maxDistance = float.Parse(xmlNode.Attributes["maxDistance"].Value, CultureInfo.InvariantCulture);
            }
            if (xmlNode.Attributes["offset"] != null) {
                rotOffset = float.Parse(xmlNode.Attributes["offset"].Value, CultureInfo.InvariantCulture);
            }
            if (xmlNode.Attributes["yawMin"] != null) {
                yawMin = float.Parse(xmlNode.Attributes["yawMin"].Value, CultureInfo.InvariantCulture);
            }
            if (xmlNode.Attributes["yawMax"] != null) {
                yawMax = float.Parse(xmlNode.Attributes["yawMax"].Value, CultureInfo.InvariantCulture);
            }
            
            for (int i = 0; i < xmlNode.ChildNodes.Count; i++) {
                XmlNode childNode = xmlNode.ChildNodes.Item(i);
                if (childNode.Name.Equals(NodeTransform.NODE_NAME)) {
                    transform = new NodeTransform(childNode);
                    // Stops at the first transform child, so any later ones are ignored.
                    break;
                }
            }
        }

        public void cleanUp() {
            xmlNode = null;
        }

        public bool hasTransform() {
            if (transform == null) {
                return false;
            }
            return true;
        }

        /// <summary>
        /// Throws when no transform exists, so check hasTransform first.
        /// </summary>
        public void applyTransform(GameObject gobj) {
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

        public override string ToString() {
            string str = this.type.ToString();

            if (hasTransform()) {
                str += ", " + transform.ToString();
            }

            return "CameraDef[ " + str + " ]";
        }
    }
}
