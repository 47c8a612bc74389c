/*
 * Reads a download index file. The constructor loads it at once and takes a required version
 * element and optional appid and appkey elements from directly under the document element; absent
 * optional elements leave their properties null.
 */
using System;

using ZenmeTra.Logging ;

namespace ZenmeTra.XML
{
	public class DownloadIndexXMLParser :AbstractXMLParser
	{
		private string version;
		private string appId ;
		private string appKey ;
		
		public string AppId 
		{
			get { return appId; }
		}
		
		public string AppKey 
		{
			get { return appKey; }
		}
		
		public DownloadIndexXMLParser(string Filename) : base(Filename) 
		{
			// The result is not checked: a missing file or a missing version element makes
			// parseNodes throw, which is logged as fatal and rethrown.
			loadDoc();
			
			try 
			{
				parseNodes();
			}
			catch (Exception) 
			{
				ApplicationLogger.Instance.fatalError("DownloadIndexXMLParser - Parsing downloadindex failed") ;
				throw;
			}
			
		}
		
		
		public override void parseNodes() 
		{
			version = this.XmlDocument.DocumentElement.SelectSingleNode("version").InnerText;
			if(XmlDocument.DocumentElement.SelectSingleNode("appid") != null)
			{
				appId = XmlDocument.DocumentElement.SelectSingleNode("appid").InnerText;
			}
			if(XmlDocument.DocumentElement.SelectSingleNode("appkey") != null)
			{
				appKey = XmlDocument.DocumentElement.SelectSingleNode("appkey").InnerText;
			}
			reader.Close();
		}
		
		public string getVersion() 
		{
			return version;
		}
		
		
	}
}
