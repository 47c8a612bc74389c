/*
 * Reads the tag table (HtmlTags) and the special-character table (SpecialChars) from their JSON
 * files, and for each locale code given, that locale's extension tables where they exist: the file
 * beside the default one, named from its name and the locale code (htmlTags.json, de_DE:
 * htmlTags_de_DE.json).
 */
using System.Collections.Generic;
using System.IO;
using UnityEngine;
using Dradato.Unity.Utils.HTML2TMP;

namespace Dradato.Unity.HTML2TMP.Parse
{
	/// <summary>
	/// The default tables are held in tags and chars. Locale tables sit in the two dictionaries,
	/// keyed by the locale code as given, and each kind is there only when its file exists, so a
	/// locale can have tags without chars or the other way round.
	/// </summary>
	public class JsonParser
	{
		protected HtmlTags tags;
		protected SpecialChars chars;
		protected Dictionary<string, HtmlTags> localeTags = new Dictionary<string, HtmlTags>();
		protected Dictionary<string, SpecialChars> localeChars = new Dictionary<string, SpecialChars>();

		public JsonParser(string htmlTagsJsonPath, string specialCharJsonPath, string[] localeCodes)
		{
			// Only the locale files are checked with File.Exists; a missing default file makes
			// File.ReadAllText throw here.
			tags = JsonUtility.FromJson<HtmlTags>(File.ReadAllText(htmlTagsJsonPath));
			chars = JsonUtility.FromJson<SpecialChars>(File.ReadAllText(specialCharJsonPath));
			// A code listed twice reads its files again, and the later result replaces the first.
			foreach (string localeCode in localeCodes)
			{
				string path = LocalePath(htmlTagsJsonPath, localeCode);
				if (File.Exists(path))
					localeTags[localeCode] = JsonUtility.FromJson<HtmlTags>(File.ReadAllText(path));
				path = LocalePath(specialCharJsonPath, localeCode);
				if (File.Exists(path))
					localeChars[localeCode] = JsonUtility.FromJson<SpecialChars>(File.ReadAllText(path));
			}
		}

		protected static string LocalePath(string path, string localeCode)
		{
			// Path.ChangeExtension with null drops the extension: "Assets/tags.json" with "fr_FR"
			// gives "Assets/tags" + "_fr_FR" + ".json".
			return Path.ChangeExtension(path, null) + "_" + localeCode + Path.GetExtension(path);
		}

		public HtmlTags JsonTags()
		{
			return tags;
		}

		public bool hasLocaleExtension(string localeCode)
		{
			return localeTags.ContainsKey(localeCode) || localeChars.ContainsKey(localeCode);
		}

		public int HtmlTagsCount()
		{
			return tags.htmlTags.Length;
		}

		public int HtmlTagsCount(string localeCode)
		{
			// A locale without a tag file counts 0, so a loop up to this count skips it;
			// HtmlTag(index, localeCode) has no such check and throws KeyNotFoundException for
			// that locale.
			return localeTags.ContainsKey(localeCode) ? localeTags[localeCode].htmlTags.Length : 0;
		}

		public HtmlTags.Tag HtmlTag(int index)
		{
			return tags.htmlTags[index];
		}

		public HtmlTags.Tag HtmlTag(int index, string localeCode)
		{
			return localeTags[localeCode].htmlTags[index];
		}

		public int SpecialCharsCount()
		{
			return chars.specialChars.Length;
		}

		public int SpecialCharsCount(string localeCode)
		{
			return localeChars.ContainsKey(localeCode) ? localeChars[localeCode].specialChars.Length : 0;
		}

		public SpecialChars.Char SpecialChar(int index)
		{
			return chars.specialChars[index];
		}

		public SpecialChars.Char SpecialChar(int index, string localeCode)
		{
			return localeChars[localeCode].specialChars[index];
		}
	}
}
