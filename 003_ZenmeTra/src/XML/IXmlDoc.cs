/*
 * Layered XML document contracts: node access, parsing and cleanup, then saving, then snippet load
 * and save, plus separate decrypt, validate and load steps.
 */
using System.Xml;

namespace ZenmeTra.XML
{
	public interface IXmlDoc
	{
		XmlNode XmlNode{ get; }
		void parseNodes();

		void cleanUp();
	}

	public interface IXmlDocRW : IXmlDoc
	{
		void save(string filepath=null);
	}
	
	public interface IXmlDocSnippet : IXmlDocRW
	{
		void loadSnippet(string filepath=null);
		void saveSnippet(string filepath=null);
	}

	public interface IXmlSecure
	{
		bool decryptDoc();

		bool validateDecryptedDoc();

		bool loadDecryptedDoc();
	}
}
