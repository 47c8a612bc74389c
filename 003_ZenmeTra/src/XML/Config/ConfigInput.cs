/*
 * Reads the input settings element: cursor visibility and rotation from its attributes, keyboard
 * mode from an optional virtualKeyboard child, and drag, zoom and tolerance values from an
 * optional gestures child. parseNodes keeps the gestures node so that setters can later write
 * touch drag speed and zoom speed back into it. IsCursorVisible and DefaultVirtualKeyboard also
 * write to the XML, while AutoRotation and CurrentVirtualKeyboard change memory only. Floats are
 * read and written with the invariant culture, so "1.5" means the same under any locale.
 */
using System;
using System.Xml;
using System.Globalization;
using ZenmeTra.Logging;

namespace  ZenmeTra.XML.Config
{
    public class ConfigInput : IXmlDoc 
    {

        public enum AutoRotationOrientation
        {
            Allowed=0,
            LandscapeOnly=1,
            PortraitOnly=2,
        }

        public enum VirtualKeyboard
        {
            Off = 0,
            Small = 1,
            Large = 2
        }

        public const string NODE_NAME = "input";

        /// <summary>
        /// Defaults to LandscapeOnly; the setter does not touch the XML.
        /// </summary>
        private AutoRotationOrientation autoRotation = AutoRotationOrientation.LandscapeOnly;
        public AutoRotationOrientation AutoRotation
        {
            get
            {
                return this.autoRotation;
            }
            set
            {
                this.autoRotation = value;
            }
        }

        private System.Xml.XmlNode xmlNode;
        private bool isCursorVisible = true;

        private VirtualKeyboard defaultVirtualKeyboard;
        public VirtualKeyboard DefaultVirtualKeyboard
        {
            get
            {
                return this.defaultVirtualKeyboard;
            }
            set
            {
                // Reuses the virtualKeyboard child or, if there is none, inserts a new one as the
                // first child; PrependChild returns that inserted node. The enum name is written,
                // e.g. "Small", which parseNodes reads back case-insensitively.
                this.defaultVirtualKeyboard = value;
                System.Xml.XmlNode keyboardNode = this.xmlNode.SelectSingleNode("virtualKeyboard") ?? this.xmlNode.PrependChild(this.xmlNode.OwnerDocument.CreateElement("virtualKeyboard"));
                ((XmlElement)keyboardNode).SetAttribute("defaultSetting", this.defaultVirtualKeyboard.ToString());
            }
        }

        /// <summary>
        /// Runtime-only state: parseNodes starts it at the configured default, and its setter never
        /// persists.
        /// </summary>
        private VirtualKeyboard currentVirtualKeyboard;
        public VirtualKeyboard CurrentVirtualKeyboard
        {
            get
            {
                return this.currentVirtualKeyboard;
            }
            set
            {
                this.currentVirtualKeyboard = value;
            }
        }

        private float dragSpeedMultiplier = 1.0f;
        public float DragSpeedMultiplier
        {
            get { return this.dragSpeedMultiplier; }
        }

        private float dragSpeedMultiplierTouch = 1.0f;
        public float DragSpeedMultiplierTouch
        {
            get { return this.dragSpeedMultiplierTouch;  }
            set
            {
                this.dragSpeedMultiplierTouch = value;
                // Without a gestures node the value changes only in memory. SetAttribute creates
                // dragSpeedTouch if it is missing.
                if (nodeGestures != null)
                {
                    ((XmlElement)nodeGestures).SetAttribute("dragSpeedTouch", this.dragSpeedMultiplierTouch.ToString(CultureInfo.InvariantCulture));
                }
            }
        }

        private float dragSpeedMultiplierSeq = 1.0f;
        public float DragSpeedMultiplierSeq
        {
            get { return this.dragSpeedMultiplierSeq; }
        }

        private float dragSpeedMultiplierTouchSeq = 1.0f;
        public float DragSpeedMultiplierTouchSeq
        {
            get { return this.dragSpeedMultiplierTouchSeq; }
        }

        private float dragTolerance;
        public float DragTolerance
        {
            get
            {
                return this.dragTolerance;
            }
        }

        private float touchTolerance;
        public float TouchTolerance
        {
            get
            {
                return this.touchTolerance;
            }
        }

        private float zoomSpeedMultiplier = 1.0f;
        public float ZoomSpeedMultiplier
        {
            get
            {
                return this.zoomSpeedMultiplier;
            }

            set
            {
                this.zoomSpeedMultiplier = value;
                if (nodeGestures != null)
                {
                    // Assigning .Value needs an existing zoomSpeed attribute; parseNodes already
                    // requires one whenever gestures is present.
                    nodeGestures.Attributes["zoomSpeed"].Value = this.zoomSpeedMultiplier.ToString(CultureInfo.InvariantCulture);
                }
            }
        }

        /// <summary>
        /// Set by parseNodes and kept so that the gesture setters write into the same element.
        /// </summary>
        private System.Xml.XmlNode nodeGestures;
        
        public bool IsCursorVisible
        {
            get
            {
                return this.isCursorVisible;
            }
            set
            {
                this.isCursorVisible = value;
                ((XmlElement)this.xmlNode).SetAttribute("isCursorVisible", this.isCursorVisible.ToString().ToLower());
            }
        }

        public System.Xml.XmlNode XmlNode
        {
            get
            {
                return this.xmlNode;
            }
        }

        public ConfigInput(System.Xml.XmlNode node)
        {
            this.xmlNode = node;
            this.parseNodes();
        }

        /// <summary>
        /// Every part is optional except inside the present children. virtualKeyboard needs
        /// defaultSetting, and gestures needs dragSpeed, dragTolerance, touchTolerance and
        /// zoomSpeed, or .Value throws. When gestures is absent, the speed multipliers stay 1.0 and
        /// both tolerances stay 0.
        /// </summary>
        public void parseNodes()
        {
            if (this.xmlNode.Attributes["isCursorVisible"] != null)
            {
                this.isCursorVisible = bool.Parse(this.xmlNode.Attributes["isCursorVisible"].Value);
            }

            if (this.xmlNode.Attributes["autoRotationOrientation"] != null)
            {
                this.autoRotation = (AutoRotationOrientation)Enum.Parse(typeof(AutoRotationOrientation), this.xmlNode.Attributes["autoRotationOrientation"].Value, true);
            }

            System.Xml.XmlNode tempNode = this.xmlNode.SelectSingleNode("virtualKeyboard");
            if (tempNode != null)
            {
                // ignoreCase lets "large" or "Large" map to the same member.
                this.defaultVirtualKeyboard = (VirtualKeyboard)Enum.Parse(typeof(VirtualKeyboard), tempNode.Attributes["defaultSetting"].Value, true);
                this.currentVirtualKeyboard = this.defaultVirtualKeyboard;
            }
            this.nodeGestures = this.xmlNode.SelectSingleNode("gestures");
            if (this.nodeGestures != null)
            {
                this.dragSpeedMultiplier = float.Parse(this.nodeGestures.Attributes["dragSpeed"].Value, CultureInfo.InvariantCulture);
                if (this.nodeGestures.Attributes["dragSpeedTouch"] != null)
                {
                    this.dragSpeedMultiplierTouch = float.Parse(this.nodeGestures.Attributes["dragSpeedTouch"].Value, CultureInfo.InvariantCulture);
                }
                if (this.nodeGestures.Attributes["dragSpeedSeq"] != null)
                {
                    this.dragSpeedMultiplierSeq = float.Parse(this.nodeGestures.Attributes["dragSpeedSeq"].Value, CultureInfo.InvariantCulture);
                }
                if (this.nodeGestures.Attributes["dragSpeedTouchSeq"] != null)
                {
                    this.dragSpeedMultiplierTouchSeq = float.Parse(this.nodeGestures.Attributes["dragSpeedTouchSeq"].Value, CultureInfo.InvariantCulture);
                }
                this.dragTolerance = float.Parse(this.nodeGestures.Attributes["dragTolerance"].Value, CultureInfo.InvariantCulture);
                this.touchTolerance = float.Parse(this.nodeGestures.Attributes["touchTolerance"].Value, CultureInfo.InvariantCulture);
                this.zoomSpeedMultiplier = float.Parse(this.nodeGestures.Attributes["zoomSpeed"].Value, CultureInfo.InvariantCulture);
            }
        }

        public void cleanUp()
        {
            this.xmlNode = null;
        }
    }
}
