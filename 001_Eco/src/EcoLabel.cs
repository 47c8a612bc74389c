/*
 * A Label whose text lookup defaults to the parser's current language and returns the localized
 * value of its label text.
 */
using System.Xml;

using Eco.XML;
using ZenmeTra.XML;
using ZenmeTra.XML.Label;

public class EcoLabel : Label {

    public EcoLabel(XmlNode node) : base(node) {

    }

    public string getLabelText(string localecode = null) {
        if (localecode == null) {
            localecode = EcoContentXMLParser.Instance.CurrentLanguage;
        }
        return AbstractXMLParser.getLocalizedValue(this.labelText, localecode);
    }
}
