/*
 * Serves interface labels in the current language from one labels document. The Instance getter
 * creates the parser on first use after setting the shared ROOT_NODE and VERSION. The constructor
 * picks German or British English from the UI culture, loads the file and fills labels by id.
 * getLabelText resolves an id through Label, with fallback.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Xml;
using ZenmeTra.Logging;
namespace ZenmeTra.XML.Label
{
	public class LabelXMLParser : AbstractXMLParser
	{
		
		public const string DOC_NODE = "docLabels";
		private static LabelXMLParser instance;
		private const string DEFAULT_LANGUAGE = "en_GB";
		private string currentLanguage = LabelXMLParser.DEFAULT_LANGUAGE;
		
		private Dictionary<string, Label> labels = new Dictionary<string, Label>();

		public static LabelXMLParser Instance
		{
			get {
					if(LabelXMLParser.instance == null){
						// These statics are shared by every AbstractXMLParser subclass, so parsers
						// loaded later also expect this root name.
						AbstractXMLParser.ROOT_NODE = "SevenTouch4U";
						AbstractXMLParser.VERSION = "1.0.0";
						instance = new LabelXMLParser("DATA/system/labels.xml");
					}
					return LabelXMLParser.instance;
				}

		}

		public static string DefaultLanguage
		{
			get {
					return LabelXMLParser.DEFAULT_LANGUAGE;
				}

		}

		public string CurrentLanguage
		{
			get {
					return this.currentLanguage;
				}
			set {
					this.currentLanguage = value;
				}

		}

		public LabelXMLParser(string filename) : base(filename)
		{
			// Any UI culture starting with "de", such as "de-AT", selects "de_DE"; "fr-FR" and all
			// others select "en_GB".
			if(System.Globalization.CultureInfo.CurrentUICulture.Name.StartsWith("de")) CurrentLanguage = "de_DE";
			else this.currentLanguage = DEFAULT_LANGUAGE;
			
			ApplicationLogger.Instance.info("Current language: " + this.currentLanguage);
			
			if(loadDoc()){
		    	parseNodes();    	
	    	}
		}		
		
		public override void parseNodes() 
		{
			XmlNode labelsNode = this.rootNode.SelectSingleNode("/" + AbstractXMLParser.ROOT_NODE + "/"+ DOC_NODE + "/" + "labels");
			
			foreach(XmlNode node in labelsNode.SelectNodes("label"))
			{				
				this.labels[node.Attributes["id"].Value] = new Label(node);
				
			}
		}
		
		public string getLabelText(string id){
			if(this.labels != null && this.labels.ContainsKey(id)){
				return this.labels[id].getLabelText(this.CurrentLanguage);
			}else {
				return null;
			}
		}
		
		/// <summary>
		/// Hides the base loadDoc instead of overriding it. It keeps comments, skips the header and
		/// version check, and returns true whenever the file exists. A call through an
		/// AbstractXMLParser reference still runs the base version.
		/// </summary>
		public new bool loadDoc()
		{
			if(!File.Exists(xmlFilename))
			{
				ApplicationLogger.Instance.error("LabelXMLParser - XML missing: " + xmlFilename) ;
				return false ;
			}
			reader = XmlReader.Create(xmlFilename);
			doc = new XmlDocument();
			doc.Load(reader);
			
			rootNode = doc.DocumentElement.SelectSingleNode("/" + AbstractXMLParser.ROOT_NODE);
			reader.Close();
			return true ;
		}
		
	}

}
