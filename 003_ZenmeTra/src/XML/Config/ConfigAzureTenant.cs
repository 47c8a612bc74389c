/*
 * Reads directory tenant settings from one XML node: two attributes on the node and a list of
 * tenant children, each with a domain, client id, redirect URI and default and active flags. All
 * parsing happens in the constructor. A null node leaves both attribute values null and the list
 * empty.
 */
using System.Xml;

namespace ZenmeTra.XML.Config
{
	public class ConfigAzureTenant : IXmlDoc
	{
        /// <summary>
        /// A struct, so elements taken from TenantList are copies and changing one leaves the list
        /// unchanged.
        /// </summary>
        public struct Tenant
        {
            public string domain;
            public bool isDefault;
            public string clientId;
            public string redirectUri; 
			public bool isActive;
        }

        private XmlNode xmlNode;

        private string aadInstance;
        private string graphResourceId;
        private System.Collections.Generic.List<Tenant> tenants;

        public XmlNode XmlNode
		{ 
			get {  return xmlNode; }
		}

        public string AADInstance
        {
            get { return aadInstance; }
        }
        public string GraphResourceId
        {
            get { return graphResourceId; }
        }
        public System.Collections.Generic.List<Tenant> TenantList
        {
            get { return tenants; }
        }

        public ConfigAzureTenant(XmlNode node = null)
		{
			initialize(node);
		}

        private void initialize(XmlNode node)
		{
			xmlNode = node;

            tenants = new System.Collections.Generic.List<Tenant>();

            parseNodes();
        }

		/// <summary>
		/// Calling this again appends every tenant a second time.
		/// </summary>
		public void parseNodes()
		{
            if (xmlNode == null)
            {
                return;
            }

            aadInstance = xmlNode.Attributes["AADInstance"].Value;
            graphResourceId = xmlNode.Attributes["graphResourceId"].Value;

            foreach (XmlNode tenantNode in xmlNode.SelectNodes("tenant"))
            {
                Tenant tntTmp = new Tenant();
                tntTmp.domain = tenantNode.Attributes["domain"].Value;
                tntTmp.clientId = tenantNode.Attributes["clientId"].Value;
                tntTmp.redirectUri = tenantNode.Attributes["redirectUri"].Value;
                // bool.Parse accepts only "true" or "false" in any letter case and throws
                // FormatException for values such as "1"; a missing attribute throws
                // NullReferenceException.
                tntTmp.isDefault = bool.Parse(tenantNode.Attributes["isDefault"].Value);
				tntTmp.isActive = bool.Parse(tenantNode.Attributes["isActive"].Value);

                tenants.Add(tntTmp);
            }
        }

		public void cleanUp()
		{
            xmlNode = null;
        }

        public Tenant getDefaultTenant()
        {
            foreach (Tenant tnt in tenants)
            {
                if (tnt.isDefault == true)
                {
                    return tnt;
                }
            }

            // Without a default tenant, the result has null strings and false flags, so callers
            // can test domain for null.
            return new Tenant();
        }
    }
}
