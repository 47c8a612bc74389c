/*
 * Base for parsers of versioned XML documents, and home of the shared helpers that turn repeated
 * text or file children into per-locale dictionaries with a fallback entry. A subclass passes the
 * file name to the constructor and calls loadDoc, which reads the document and checks its root,
 * docHeader and XSDVersion. It then reads its own nodes from doc and rootNode in parseNodes.
 * validateDoc is a separate schema pass that records errors in isSchemaValid. ROOT_NODE and
 * VERSION are static, so one value applies to every subclass at the moment loadDoc runs.
 */
namespace ZenmeTra.XML
{
	using System;
	using System.Collections;
	using System.Collections.Generic;
	using System.IO;
	
	using System.Xml;
	using System.Xml.Schema ;
	
	using ZenmeTra.Logging ;
	using ZenmeTra.XML.Common;
	
	
	public abstract class AbstractXMLParser : IXmlDoc
	{
		public const string TEXT_NODE = "text";
		public const string FALLBACK = "fallback";
		
		
		public static string VERSION = "1.0.0";
		public static string ROOT_NODE = "Abstract";
		
		protected string xmlFilename;
		protected XmlDocument doc;
		protected XmlNode rootNode;
		protected bool keepXML;
		protected NodeDocHeader header;
		
		protected XmlReader reader;
		/// <summary>
		/// Only validateDocEventHandler changes this, and only to false, so after one failed
		/// validation the instance stays invalid.
		/// </summary>
		protected bool isSchemaValid = true;
		
		
		public bool IsSchemaValid
		{
			get { return isSchemaValid; }
		}
		
		public XmlDocument XmlDocument 
		{ 
			get { return doc; }
		}
		
		public XmlNode XmlNode
		{
			get { return rootNode; }
		}
		
		public NodeDocHeader DocHeader 
		{
			get { return header; }
		}
		
		public string Creator
		{
			get { return header.Creator; }
		}
		
		public string XmlFilename
		{
			get { return xmlFilename; }
		}

	
		public AbstractXMLParser(string filename)
		{
			this.xmlFilename = filename;
		}
		
		/// <summary>
		/// Maps each file child's Locale to its NodeFile, plus a FALLBACK entry, and returns null
		/// when there are no file children. A child marked fallback="true" is stored under both
		/// FALLBACK and its locale. A single unmarked child is stored only under FALLBACK. A second
		/// fallback or a repeated locale is logged and skipped, so the first one stays.
		/// </summary>
		public static Dictionary<string, NodeFile> parseLocalizedFiles(XmlNode parent)
		{
			Dictionary<string, NodeFile> files = new Dictionary<string, NodeFile>();
			XmlNodeList children = parent.SelectNodes("file");
			foreach (XmlNode node in children)
			{
				if(node.Name.Equals("file"))
				{
					NodeFile file = new NodeFile(node);
					
					if (node.Attributes[FALLBACK] != null && node.Attributes[FALLBACK].Value.Equals("true"))
					{
						if (files.ContainsKey(FALLBACK))
						{
							ApplicationLogger.Instance.error("paresLocalizedFiles - FALLBACK allready set for " + file.Src);
						}
						else files.Add(FALLBACK, file);
					}
                    
					if (children.Count == 1 && ! files.ContainsKey(FALLBACK))
					{
						files.Add(FALLBACK, file);
						break;
					}
					
					if (files.ContainsKey(file.Locale))
					{
						ApplicationLogger.Instance.error("paresLocalizedFiles - locale: " + file.Locale + " allready set for " + file.Src);
					}
					else files.Add(file.Locale, file);
				}
			}
			
			if(files.Count == 0)  return null;
			return files;
		}
		
		/// <summary>
		/// Works like parseLocalizedFiles, keyed by the language attribute and without the
		/// duplicate check, so a repeated language or a second fallback throws ArgumentException.
		/// Literal "\n" sequences become newlines before trimming.
		/// </summary>
		public static Dictionary<string, string> parseLocalizedText(XmlNode parent)
		{
			Dictionary<string, string> texts = new Dictionary<string, string>();
			XmlNodeList children = parent.SelectNodes(TEXT_NODE);
			foreach (XmlNode node in children)
			{
				if(node.Name.Equals(TEXT_NODE))
				{ 
					String res = node.InnerText.Replace("\\n", "\n").Trim();
					
					if (node.Attributes[FALLBACK] != null && node.Attributes[FALLBACK].Value.Equals("true"))
					{
						texts.Add(FALLBACK, res);
					}
                    
					if (children.Count == 1 && ! texts.ContainsKey(FALLBACK))
					{
						texts.Add(FALLBACK, res);
						break;
					}
					texts.Add(node.Attributes["language"].Value, res);
	
				}
			}
			
			if(texts.Count == 0) 
				return null;
			
			return texts;
		}
		
		/// <summary>
		/// Returns the entry for key, else the FALLBACK entry, else default(T). A null key asks for
		/// FALLBACK directly, and a null dict yields default(T). Example: with {"de_DE": "Hallo",
		/// "fallback": "Hello"}, the key "fr_FR" gives "Hello".
		/// </summary>
		public static T getLocalizedValue<T>(Dictionary<string, T> dict, string key= null)
		{
			if(key == null) key = FALLBACK;
			
			T fallback = default(T);
			if (dict != null)
			{
				if (dict.ContainsKey(key))
				{
					return dict[key];
				}
				dict.TryGetValue(FALLBACK, out fallback);
			}
			return fallback;
			
		}

		public virtual bool loadDoc()
		{
			if(!File.Exists(xmlFilename))
			{
				ApplicationLogger.Instance.error("AbstractXMLParser - XML missing: " + xmlFilename) ;
				return false ;
			}
			
			XmlReaderSettings settings = new XmlReaderSettings();
			settings.IgnoreComments = true;
			
			reader = XmlReader.Create(xmlFilename, settings);
			doc = new XmlDocument();
			
			doc.Load(reader);
			
			// The absolute XPath matches only when the document element is named ROOT_NODE;
			// otherwise rootNode stays null and parseDocHeader returns false.
			rootNode = doc.DocumentElement.SelectSingleNode("/" + ROOT_NODE);
			
			reader.Close();
			
			return parseDocHeader();
		}
		
		protected bool parseDocHeader()
		{
			if(rootNode == null) 
			{
				ApplicationLogger.Instance.error("AbstractXMLParser - no docHeader found: " + xmlFilename) ;
				return false ;
			}
			
			header = new NodeDocHeader(rootNode.SelectSingleNode("docHeader"));
			
			// A root without an XSDVersion attribute throws here instead of returning false.
			if(header == null || ! VERSION.Equals(rootNode.Attributes["XSDVersion"].Value))
			{
				ApplicationLogger.Instance.error("AbstractXMLParser - " + xmlFilename + " is not ST4U xml version " + VERSION) ;
				return false ;
			}
			return true ;
		}
        
		public virtual bool validateDoc()
		{
			if(!File.Exists(xmlFilename))
			{
				ApplicationLogger.Instance.error("AbstractXMLParser - XML missing: " + xmlFilename) ;
				return false ;
			}
			
			XmlReaderSettings settings = new XmlReaderSettings(); 
			settings.ValidationType = ValidationType.Schema;

			// The schema comes from the document's own schemaLocation hints, read through the
			// resolver. The reader reports what it meets during Load through validateDocEventHandler.
			settings.ValidationFlags = XmlSchemaValidationFlags.ProcessSchemaLocation;
			settings.XmlResolver = new XmlUrlResolver();
			settings.ValidationEventHandler += validateDocEventHandler;
			reader = XmlReader.Create(xmlFilename, settings);

			// A local document is used, so the doc and rootNode fields set by loadDoc are left
			// untouched.
			XmlDocument doc = new XmlDocument() ;

			doc.Load(reader) ;
			
			ApplicationLogger.Instance.debug("AbstractXMLParser - validateDoc() is valid") ;
			
			
			reader.Close();
			
			return isSchemaValid;
		}
		
		protected void validateDocEventHandler(Object sender, ValidationEventArgs e)
		{
			if (e.Severity == XmlSeverityType.Warning)
			{
				ApplicationLogger.Instance.warning("AbstractXMLParser - " + xmlFilename + Environment.NewLine + e.Message);
			}
			else
				if (e.Severity == XmlSeverityType.Error)
			{
				ApplicationLogger.Instance.error("AbstractXMLParser - " + xmlFilename +Environment.NewLine + e.Message);
				isSchemaValid = false;
			}
		}
		
		public abstract void parseNodes();
		
		/// <summary>
		/// Loads the document, then parses it one step later, so a caller that runs the coroutine
		/// frame by frame spreads the work. A document that fails to load is not parsed.
		/// </summary>
		public virtual IEnumerator loadAndParseDocAsync()
		{
			bool loaded = loadDoc();
			yield return loaded;
			if (loaded) parseNodes();
		}
		
		public virtual void cleanUp()
		{
			if(reader != null) reader.Close();
			doc = null ;
			rootNode = null ;
		}
	}
}
