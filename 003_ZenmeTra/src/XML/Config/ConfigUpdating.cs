/*
 * Holds the update and proxy settings read from an "updating" element and builds request addresses
 * for the update service from them. parseNodes reads flags from the element's own attributes,
 * server details from its "server" child and proxy details from its "proxy" child. Apart from the
 * proxy host and port when the OS proxy is used, every attribute it reads is required. getRequest
 * combines these values with the version, language and token passed on each call. Server, AppId,
 * Exporter, AppKey and SessionId can be changed after parsing and are read afresh on every call.
 */
using System;
using System.Xml;

namespace ZenmeTra.XML.Config
{
    public class ConfigUpdating : IXmlDoc
    {
        public const string NODE_NAME = "updating";

        /// <summary>
        /// The chosen value is lowercased into the request path, so Live becomes "live".
        /// </summary>
        public enum DistributionType { Dev, Live }
        /// <summary>
        /// ADSiteCheck has no branch in getRequest, which therefore returns an empty string for it.
        /// </summary>
        public enum Request { ContentUpdate, ApplicationUpdate, KeyMap, RequestKeyMap, SCCM, ADSiteCheck };

        private XmlNode xmlNode;
        private bool autoCheckForUpdates;
        private bool autoUpdate;
        private bool applicationUpdateEnabled;
        private string appKey;
        private DistributionType distType;
        private string updateServer;
        private string appId;
        private string exporter;
        private bool isProxyEnabled;
        private bool useOSProxy;
        private string proxyHost;
        private int proxyPort;
        private bool proxyNeedsAuthorization;
        private string proxyUser;

        /// <summary>
        /// Sent as the token for ContentUpdate, ApplicationUpdate and RequestKeyMap requests until
        /// the SessionId setter replaces it.
        /// </summary>
        private string sessionId = "NoSessionId";

        private bool noConnection;

        public XmlNode XmlNode
        {
            get { return xmlNode; }
        }
        public bool AutoCheckForUpdates
        {
            get { return autoCheckForUpdates; }
        }
        public bool AutoUpdate
        {
            get { return autoUpdate; }
        }
        public bool ApplicationUpdateEnabled
        {
            get { return applicationUpdateEnabled; }
        }
        public string AppKey
        {
            get { return appKey; }
            set { appKey = value; }
        }
        public string SessionId
        {
            get { return sessionId; }
            set { sessionId = value; }
        }

        public bool NoConnection
        {
            get { return noConnection; }
            set { noConnection = value; }
        }
        public DistributionType DistType
        {
            get { return distType; }
        }
        public string Server
        {
            get { return updateServer; }
            set { updateServer = value; }
        }
        public string AppId
        {
            get { return appId; }
            set { appId = value; }
        }
        public string Exporter
        {
            get { return exporter; }
            set { exporter = value; }
        }
        public bool IsProxyEnabled
        {
            get { return isProxyEnabled; }
        }
        public bool UseOSProxy
        {
            get { return useOSProxy; }
        }
        public string ProxyHost
        {
            get { return proxyHost; }
        }
        public int ProxyPort
        {
            get { return proxyPort; }
        }
        public bool ProxyNeedsAuthorization
        {
            get { return proxyNeedsAuthorization; }
        }
        public string ProxyUser
        {
            get { return proxyUser; }
        }

        public ConfigUpdating(XmlNode node)
        {
            xmlNode = node;
            parseNodes();
        }

        public void parseNodes()
        {
            // Boolean.Parse accepts "true" or "false" in any letter case and throws
            // FormatException for other text such as "1". A missing attribute throws
            // NullReferenceException.
            autoCheckForUpdates = Boolean.Parse(xmlNode.Attributes["autoCheckForUpdates"].Value);
            autoUpdate = Boolean.Parse(xmlNode.Attributes["autoUpdate"].Value);
            applicationUpdateEnabled = Boolean.Parse(xmlNode.Attributes["applicationUpdateEnabled"].Value);
            appKey = xmlNode.Attributes["appKey"].Value;
            XmlNode server = xmlNode.SelectSingleNode("server");
            // ignoreCase is true, so "dev", "Dev" and "DEV" all map to DistributionType.Dev. Any
            // other text throws ArgumentException.
            distType = (DistributionType)Enum.Parse(typeof(DistributionType), server.Attributes["distributionType"].Value, true);
            updateServer = server.Attributes["serverUrl"].Value;
            appId = server.Attributes["appId"].Value;
            exporter = server.Attributes["exporter"].Value;
            XmlNode proxy = xmlNode.SelectSingleNode("proxy");
            isProxyEnabled = Boolean.Parse(proxy.Attributes["proxyEnabled"].Value);
            useOSProxy = Boolean.Parse(proxy.Attributes["useOSProxy"].Value);
            // When the OS proxy is used, host and port are not read and stay null and 0.
            if (!useOSProxy)
            {
                proxyHost = proxy.Attributes["host"].Value;
                proxyPort = Int32.Parse(proxy.Attributes["port"].Value);
            }
            proxyNeedsAuthorization = Boolean.Parse(proxy.Attributes["needsAuthorization"].Value);
            // The user attribute is read in every case, so it must be present even when
            // needsAuthorization is false.
            proxyUser = proxy.Attributes["user"].Value;
        }

        /// <summary>
        /// The request kinds are compared one after another, each against its own value, so at most
        /// one branch sets req. Kinds without a branch return "".
        /// </summary>
        public string getRequest(Request request, string version, string langcode = "en", string token = "",string contentLocationServer = "", string sccmPackageID = "")
        {
            string req = "";
            if (request == Request.ContentUpdate)
            {
                // Only the first two characters of langcode are sent, so "de-DE" becomes "de", and
                // a code shorter than two characters throws IndexOutOfRangeException. For example,
                // with server S, type Dev, appId A, exporter E and version 1.2, the result is S +
                // "/api/v1/requestupdate/dev?appid=A&exporter=E&langcode=de&version=1.2&token=" +
                // sessionId.
                req = updateServer + "/api/v1/requestupdate/" + distType.ToString().ToLower()
                                   + "?appid=" + appId
                                   + "&exporter=" + exporter
                                   + "&langcode=" + langcode[0].ToString() + langcode[1].ToString()
                                   + "&version=" + version
                                   + "&token=" + sessionId;
            }
            if (request == Request.ApplicationUpdate)
            {
                // Unlike the api/v1 branches, this one sends the full langcode and the appKey
                // instead of appId and exporter.
                req = updateServer + "/software/" + distType.ToString().ToLower() + "/requestupdate?version=" + version
                                   + "&appkey=" + appKey
                                   + "&langcode=" + langcode
                                   + "&token=" + sessionId;
            }
            if (request == Request.KeyMap)
            {
                // KeyMap sends the caller's token argument, while RequestKeyMap below sends
                // sessionId.
                req = updateServer + "/api/v1/recryptkeymap/" + distType.ToString().ToLower()
                                   + "?appid=" + appId
                                   + "&exporter=" + exporter
                                   + "&langcode=" + langcode[0].ToString() + langcode[1].ToString()
                                   + "&version=" + version
                                   + "&token=" + token;
            }
            if (request == Request.RequestKeyMap)
            {
                req = updateServer + "/api/v1/requestkeymap/" + distType.ToString().ToLower()
                                   + "?appid=" + appId
                                   + "&exporter=" + exporter
                                   + "&langcode=" + langcode[0].ToString() + langcode[1].ToString()
                                   + "&version=" + version
                                   + "&token=" + sessionId;
            }
            if (request == Request.SCCM)
            {
                // SCCM uses neither the update server nor the distribution type. It is built only
                // from contentLocationServer and sccmPackageID over http.
                req = "http://" + contentLocationServer + "/SMS_DP_SMSPKG$/" + sccmPackageID;
            }

            return req;
        }

        /// <summary>
        /// Only the element reference is dropped, so the parsed values stay readable.
        /// </summary>
        public void cleanUp()
        {
            xmlNode = null;
        }
    }
}
