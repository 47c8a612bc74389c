using System.Xml;
using ZenmeTra.XML;

namespace Dradato.Unity.Model.UI
{
	/// <summary>
	/// UIText for holding texts for multiple languages for a given id
	/// </summary>
	public class UIText
	{
		private string id;
		private System.Collections.Generic.Dictionary<string, string> text;

		/// <summary>
		/// the id and main lookup attribute of this class
		/// </summary>
		public string Id { get { return id; } }

		/// <summary>
		/// the stored text with a language value pair
		/// </summary>
		public System.Collections.Generic.Dictionary<string, string> Text { get { return text; } }

		/// <summary>
		/// UIText ctor - subject to xml node to parse
		/// </summary>
		/// <param name="node"></param> - a valid uitext definition
		public UIText(XmlNode node)
		{
			id = node.Attributes["id"].Value;
			text = AbstractXMLParser.parseLocalizedText(node);
		}

		/// <summary>
		/// returns the localized text to the set locale or fallback
		/// </summary>
		/// <param name="locale">locale - a valid language code</param>
		/// <returns></returns>
		public string getLocalizedText(string locale = null)
		{
			return AbstractXMLParser.getLocalizedValue<string>(text, locale);
		}
	}
}
