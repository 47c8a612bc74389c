/*
 * Holds one label's texts keyed by language and returns the text for a locale, else the fallback
 * text, else null.
 */
using System.Collections.Generic;
using System.Xml;
using ZenmeTra.Logging;
namespace ZenmeTra.XML.Label {
		public class Label {
		
		
		protected Dictionary<string, string> labelText = new Dictionary<string, string>();
		
		public Label(XmlNode node) {
		
			this.labelText = AbstractXMLParser.parseLocalizedText(node);			
		}

		public string getLabelText(string localecode = null) {
		
			return AbstractXMLParser.getLocalizedValue<string>(this.labelText, localecode);
				
		}
		
	}

}
