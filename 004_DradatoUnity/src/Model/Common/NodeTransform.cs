/*
 * Holds a position plus an optional rotation and scale, read from position, rotation and scale
 * child elements or copied from values, and writes them onto a GameObject's Transform. Rotation
 * arrives as Euler degrees and is kept as a quaternion. When applied, an absent rotation or scale
 * leaves the object's current value untouched, while position is always written. The file also
 * declares the AssetType enum that NodeAsset parses and the ITransformable interface that
 * NodeAsset and NodeCamera implement.
 */
using System;
using System.Xml;
using UnityEngine;
using ZenmeTra.XML;

namespace Dradato.Unity.Model.Common {
    public class NodeTransform {
        public const string NODE_NAME = "transform";
        
        private Vector3 position;
        private Quaternion? rotation = null;
        private Vector3? scale = null;

        public Vector3 Position {
            get { return position; }
        }
        public Quaternion? Rotation {
            get { return rotation; }
        }
        public Vector3? Scale {
            get { return scale; }
        }

        public NodeTransform(XmlNode node) {
            for (int i = 0; i < node.ChildNodes.Count; i++) {
                XmlNode childNode = node.ChildNodes.Item(i);
                
                if (childNode.Name.Equals("position")) {
                    // A position child that yields no vector makes .Value throw
                    // InvalidOperationException; with no position child the position stays at
                    // zero.
                    position = AbstractUnityXMLParser.parseVector3(childNode).Value;
                }
                else if (childNode.Name.Equals("rotation")) {
                    Vector3? euler = AbstractUnityXMLParser.parseVector3(childNode);
                    if(euler.HasValue) {
                        // Euler angles in degrees, so (0, 90, 0) becomes a quarter turn about Y;
                        // if no vector is parsed, rotation stays null.
                        rotation = Quaternion.Euler(euler.Value.x, euler.Value.y, euler.Value.z);
                    }
                }
                else if (childNode.Name.Equals("scale")) {
                    scale = AbstractUnityXMLParser.parseVector3(childNode);
                }
            }
        }

        public NodeTransform(Vector3 pos, Quaternion? rot = null, Vector3? scale = null) {
            this.position = new Vector3(pos.x, pos.y, pos.z);
            if(rot.HasValue) {
                // Rebuilds the quaternion from its Euler angles, which Unity reports in the 0..360
                // range, giving an equivalent rotation.
                Vector3 euler = rot.Value.eulerAngles;
                this.rotation = Quaternion.Euler(euler.x, euler.y, euler.z);
            }
            if(scale.HasValue) {
                this.scale = new Vector3(scale.Value.x, scale.Value.y, scale.Value.z);
            }
        }

        /// <summary>
        /// Order is position, rotation, scale, and isLocal affects only the first two.
        /// </summary>
        public void applyTransform(GameObject gobj, bool isLocal = false) {
            applyPosition(gobj, isLocal);
            applyRotation(gobj, isLocal);
            applyScale(gobj);
        }

        public void applyPosition(GameObject gobj, bool isLocal = false) {
            if (isLocal) {
                gobj.transform.localPosition = position;
            }
            else {
                gobj.transform.position = position;
            }
        }

        public void applyRotation(GameObject gobj, bool isLocal = false) {
            if (!rotation.HasValue) return;

            if (isLocal) {
                gobj.transform.localRotation = rotation.Value;
            }
            else {
                gobj.transform.rotation = rotation.Value;
            }
        }

        public void applyScale(GameObject gobj) {
            if (!scale.HasValue) return;

            // Scale always goes to localScale, so applyScale has no isLocal option.
            gobj.transform.localScale = scale.Value;
        }

        public override string ToString() {
            return "TransformDef[ position: " + position.ToString() + " ]";
        }
    }

    public enum AssetType : int
    {
        /// <summary>
        /// Unknown is set explicitly to -1 and the members after it count up from 0, so AssetShader
        /// is 3.
        /// </summary>
        Unknown = -1,

        AssetMaterial = 0,
        AssetStaticModel,
        AssetDynamicModel,
        AssetShader
    }

    public interface ITransformable : ZenmeTra.XML.IXmlDoc
    {
        NodeTransform Transform { get; }
        bool hasTransform();
        /// <summary>
        /// These methods take no isLocal flag; NodeAsset and NodeCamera pass false, so they write
        /// world space.
        /// </summary>
        void applyTransform(UnityEngine.GameObject gobj);
        void applyPosition(UnityEngine.GameObject gobj);
        void applyRotation(UnityEngine.GameObject gobj);
        void applyScale(UnityEngine.GameObject gobj);
    }
}
