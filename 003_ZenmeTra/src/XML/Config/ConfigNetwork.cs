/*
 * Maps the network element and its children into typed objects. The required role attribute
 * decides which children are read: a server uses only the first host child, while every other role
 * collects all server children. ConfigNetworkHost and ConfigNetworkServer each parse their own
 * node in their constructor and fall back to port 7676 when no port is given.
 */
using System;
using System.Xml;
using System.Collections.Generic;

using ZenmeTra.Logging;

namespace ZenmeTra.XML.Config
{
   
    public class ConfigNetwork : IXmlDoc
    {
        public enum NetworkRole {
            Undefinined = -1,
            Server = 0,
            Client = 1,
            Admin = 2
        }

        public const string NODE_NAME = "network";

        private XmlNode xmlNode;
        public XmlNode XmlNode
        {
            get
            {
                return this.xmlNode;
            }
        }

        private string name;
        public string Name
        {
            get
            {
                return this.name;
            }
            set
            {
                this.name = value;
                ((XmlElement)xmlNode).SetAttribute("name", this.name);
            }
        }

        /// <summary>
        /// Stays Undefinined only until parseNodes runs, which replaces it from the required role
        /// attribute; the name is parsed case-insensitively, and an unknown one throws
        /// ArgumentException.
        /// </summary>
        private NetworkRole role = NetworkRole.Undefinined;
        public NetworkRole Role
        {
            get
            {
                return this.role;
            }
        }

       
        private ConfigNetworkHost host;
        public ConfigNetworkHost Host
        {
            get
            {
                return this.host;
            }
        }
        /// <summary>
        /// Like timeoutTime, remains -1 when the attribute is absent.
        /// </summary>
        private int reconnectionTries = -1;
        public int ReconnectionTries {
          get {
                return reconnectionTries;
            }
        }

        private int timeoutTime = -1;
        public int TimeoutTime
        {
            get
            {
                return this.timeoutTime;
            }
        }

        /// <summary>
        /// Stays null for the Server role, so only non-server configurations have a list.
        /// </summary>
        private List<ConfigNetworkServer> servers;
        public List<ConfigNetworkServer> Servers {
            get
            {
                return this.servers;
            }
        }
        
       
        public ConfigNetwork(System.Xml.XmlNode xmlNode) {
            this.xmlNode = xmlNode;
            this.parseNodes();
        }

        public void parseNodes()
        {
            this.role = (NetworkRole) Enum.Parse(typeof(NetworkRole), this.xmlNode.Attributes["role"].Value, true);
            if (this.xmlNode.Attributes["name"] != null)
            {
                this.name = this.xmlNode.Attributes["name"].Value;
            }
            if (this.xmlNode.Attributes["reconnectionTries"] != null)
            {
                this.reconnectionTries = int.Parse(this.xmlNode.Attributes["reconnectionTries"].Value);
            }
            if (this.xmlNode.Attributes["timeoutTime"] != null)
            {
                this.timeoutTime = int.Parse(this.xmlNode.Attributes["timeoutTime"].Value);
            }
            if (this.role != NetworkRole.Server) //all clients
            {
                this.servers = new List<ConfigNetworkServer>();
            }
            
            // ChildNodes also includes comment and text nodes; the name checks skip them.
            XmlNodeList nodes = this.xmlNode.ChildNodes;
          
            foreach (XmlNode node in nodes)
            {
                if (this.role == NetworkRole.Server)
                {
                    if (node.Name.Equals("host"))
                    {
                        this.host = new ConfigNetworkHost(node);
                        // Stops at the first host element, so any further host children are
                        // ignored.
                        break;
                    }
                }
                else
                {
                    if (node.Name.Equals("server"))
                    {
                        this.servers.Add(new ConfigNetworkServer(node));
                    }
                }   
            }
        }

        /// <summary>
        /// Returns the first server that is both default and active, or null. For the Server role,
        /// servers is null and the loop throws.
        /// </summary>
        public ConfigNetworkServer getDefaultServer()
        {
            foreach (ConfigNetworkServer server in servers)
            {
                if (server.IsDefault && server.IsActive)
                {
                    return server;
                }
            }
            return null;
        }

        /// <summary>
        /// Returns a new list, so changes to it do not affect Servers. Like getDefaultServer, it
        /// needs a non-server role.
        /// </summary>
        public List<ConfigNetworkServer> getActiveServers()
        {
            List<ConfigNetworkServer> activeServers = new List<ConfigNetworkServer>();
            foreach (ConfigNetworkServer server in servers)
            {
                if (server.IsActive)
                {
                    activeServers.Add(server);
                }
            }
            return activeServers;
        }

        public void cleanUp()
        {
            this.xmlNode = null; 
        }
    }
    public class ConfigNetworkHost : IXmlDoc
    {
        public const string NODE_NAME = "host";

        private XmlNode xmlNode;
        public XmlNode XmlNode {
            get {
                return this.xmlNode;
            }
        }

        private int maxAllowedClients = 1;
        public int MaxAllowedClients
        {
            get
            {
                return this.maxAllowedClients;
            }
        }

        /// <summary>
        /// Stays null when the host has no password attribute.
        /// </summary>
        private string password = null;
        public string Password
        {
            get
            {
                return this.password;
            }
        }

        private int port = 7676;
        public int Port
        {
            get
            {
                return this.port;
            }
        }

        public ConfigNetworkHost(System.Xml.XmlNode xmlNode)
        {
            this.xmlNode = xmlNode;
            this.parseNodes();
        }

        /// <summary>
        /// maxAllowedClients is required; port and password are optional.
        /// </summary>
        public void parseNodes()
        {
            this.maxAllowedClients = int.Parse(this.xmlNode.Attributes["maxAllowedClients"].Value);
            if (this.xmlNode.Attributes["password"] != null)
            {
                this.password = this.xmlNode.Attributes["password"].Value;
            }
            if (this.xmlNode.Attributes["port"] != null)
            {
                this.port = int.Parse(this.xmlNode.Attributes["port"].Value);
            }
        }

        public void cleanUp()
        {
            this.xmlNode = null;
        }
    }
    public class ConfigNetworkServer : IXmlDoc
    {
        public const string NODE_NAME = "server";

        private XmlNode xmlNode;
        public XmlNode XmlNode
        {
            get
            {
                return this.xmlNode;
            }
        }

        private string id;
        public string Id
        {
            get
            {
                return this.id;
            }
        }

        private bool isActive;
        public bool IsActive
        {
            get
            {
                return this.isActive;
            }
        }

        private bool isDefault;
        public bool IsDefault
        {
            get
            {
                return this.isDefault;
            }
        }

        private string ip;
        public string IP
        {
            get
            {
                return this.ip;
            }
            set
            {
                this.ip = value;
                // Assigning .Value relies on the ip attribute, which parseNodes requires.
                this.xmlNode.Attributes["ip"].Value = this.ip;
            }
        }

        private int port = 7676;
        public int Port
        {
            get
            {
                return this.port;
            }
            set
            {
                this.port = value;
                ((XmlElement)this.xmlNode).SetAttribute("port", this.port.ToString());
            }
        }

        private string password = null;
        public string Password
        {
            get
            {
                return this.password;
            }
        }


        public ConfigNetworkServer(System.Xml.XmlNode xmlNode)
        {
            this.xmlNode = xmlNode;
            this.parseNodes();
        }

        /// <summary>
        /// id, isActive, isDefault and ip are required attributes; a missing one throws, and so
        /// does a non-bool flag.
        /// </summary>
        public void parseNodes()
        {
            this.id = this.xmlNode.Attributes["id"].Value;
            this.isActive = bool.Parse(this.xmlNode.Attributes["isActive"].Value);
            this.isDefault = bool.Parse(this.xmlNode.Attributes["isDefault"].Value);
            this.ip = this.xmlNode.Attributes["ip"].Value;
            if (this.xmlNode.Attributes["port"] != null)
            {
                this.port = int.Parse(this.xmlNode.Attributes["port"].Value);
            }
            if (this.xmlNode.Attributes["password"] != null)
            {
                this.password = this.xmlNode.Attributes["password"].Value;
            }
        }

        public void cleanUp()
        {
            this.xmlNode = null;

        }
    }
}
