/*
 * Builds an object description from an XML element. The constructor stores the element and calls
 * the virtual parseNodes, which reads the required className attribute, the optional assembly
 * attribute and every direct child named "param" into a dictionary keyed by name. Each entry holds
 * the value string, an optional type and, for type "xmlNode", the param's first child node.
 * setParam changes a dictionary entry and, while the element is still held, writes the same value
 * back into the XML. After cleanUp drops the element, setParam only updates the dictionary.
 */
using System;
using System.Xml;
using System.Collections.Generic;

namespace ZenmeTra.XML.Common
{
    /// <summary>
    /// innerNode is only filled by parseNodes when type equals "xmlNode"; otherwise it stays null.
    /// </summary>
    public struct ParamValueTypePair
    {
        public string value;
        public string type;
        public XmlNode innerNode;

        public ParamValueTypePair(string value, string type = null, XmlNode innerNode = null)
        {
            this.value = value;
            this.type = type;
            this.innerNode = innerNode;
        }
    }

    public struct ParamNameTypePair
    {
        public string name;
        public string type;

        public ParamNameTypePair(string name, string type = null)
        {
            this.name = name;
            this.type = type;
        }
    }

    public abstract class AbstractParametrizableClass : IXmlDoc
    {
        public const string PARAM_NODE = "param";

        protected XmlNode xmlNode;
        protected string className;
        protected string assemblyName;
        protected Dictionary<string, ParamValueTypePair> parameters = new Dictionary<string,ParamValueTypePair>();

        public string ClassName
        {
            get { return className; }
        }
        public string AssemblyName
        {
            get { return assemblyName; }
        }
        public Dictionary<string, ParamValueTypePair> Params
        {
            get { return parameters; }
        }
        public bool HasParams
        {
            get { if (parameters.Count == 0) return false; return true; }
        }
        public XmlNode XmlNode
        {
            get { return xmlNode; }
        }

        /// <summary>
        /// parseNodes runs from here, so an override in a subclass runs before that subclass's own
        /// constructor body has executed.
        /// </summary>
        public AbstractParametrizableClass(XmlNode node)
        {
            xmlNode = node;
            parseNodes();
        }
        
        /// <summary>
        /// A name that was never parsed makes the indexer throw KeyNotFoundException before any XML
        /// is touched. The struct is copied out, changed and stored back, because changing a struct
        /// read from the dictionary would only change the copy. Every param child with a matching
        /// name gets the new value, and each param child must carry a name attribute and a value
        /// attribute.
        /// </summary>
        public void setParam(string name, string value)
        {
            ParamValueTypePair vtp = parameters[name];
            vtp.value = value;
            parameters[name] = vtp;
            if (xmlNode != null)
            {
                foreach (XmlNode child in xmlNode.ChildNodes)
                {
                    if (child.Name.Equals(PARAM_NODE))
                    {
                        if (child.Attributes["name"].Value.Equals(name))
                        {
                            child.Attributes["value"].Value = value;
                        }
                    }
                }
            }
        }

        public virtual void parseNodes()
        {
            // className is required; without it the attribute lookup returns null and .Value
            // throws NullReferenceException.
            className = xmlNode.Attributes["className"].Value;
            if (xmlNode.Attributes["assembly"] != null)
                assemblyName = xmlNode.Attributes["assembly"].Value;
            foreach (XmlNode child in xmlNode.ChildNodes)
            {
                if (child.Name.Equals(PARAM_NODE))
                {
                    ParamValueTypePair vtp = new ParamValueTypePair();
                    vtp.value = child.Attributes["value"].Value;
                    if (child.Attributes["type"] != null)
                    {
                        vtp.type = child.Attributes["type"].Value;
                        if (vtp.type.Equals("xmlNode"))
                        {
                            // ChildNodes[0] is the first child node of any kind, not necessarily
                            // an element.
                            vtp.innerNode = child.ChildNodes[0];
                        }
                    }
                    // Dictionary.Add throws ArgumentException on a repeated name, so param names
                    // must be unique within one element.
                    parameters.Add(child.Attributes["name"].Value,vtp);
                }
            }
        }

        public void cleanUp()
        {
            xmlNode = null;
        }
    }
}
