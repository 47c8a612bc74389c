/*
 * Turns an HTML document, downloaded as UTF-8 text from a path or URL, into TextMeshPro rich text
 * through a chain of string passes. ConvertToTextMeshPro loads the text and, if legacy support is
 * on, records a type marker and an image path. It can then trim the text to the body content. Next
 * it applies the tag rules and then the special-character rules that JsonParser reads from JSON,
 * locale rules before default ones. Last, it strips comments and collapses whitespace. LoadHtml
 * sets htmlPath, which SearchForProductImage depends on, so loading has to run first.
 */
using System;
using System.Net;
using System.IO.Compression;
using System.Text;
using UnityEngine;
using System.Text.RegularExpressions;
using System.Linq;
using UnityEngine.Networking;
using Dradato.Unity.HTML2TMP.Parse;
namespace Dradato.Unity.Utils.HTML2TMP
{
	/// <summary>
	/// Simple html to TextMeshPro converter
	/// </summary>
	public class Html2TextMeshPro
	{
		/// <summary>
		/// Bit flags that can be combined; DEFAULT_OPTION leaves LegacySupport off.
		/// </summary>
		[Flags]
		public enum ConverterOption
		{
			None = 0,
			LegacySupport = 1,
			RemoveComments = 1 << 1,
			RemoveHeaderAndFooter = 1 << 2
		}

		public const ConverterOption DEFAULT_OPTION = ConverterOption.RemoveComments | ConverterOption.RemoveHeaderAndFooter;

		protected static Html2TextMeshPro instance;
		protected string htmlPath;
		protected string productImagePath;
		protected string htmlType;
		protected JsonParser parser;

		public string ProductImagePath { get { return productImagePath; } }

		public string HtmlType { get { return htmlType; } }

		/// <summary>
		/// Returns the shared static field, so every converter reports whichever instance was
		/// constructed most recently.
		/// </summary>
		public Html2TextMeshPro Instance { get { return instance; } }

		protected ConverterOption converterOptions = DEFAULT_OPTION;

		public Html2TextMeshPro(
			string htmlTagsJsonPath,
			string specialCharJsonPath,
			ConverterOption converterOptions = DEFAULT_OPTION,
			params string[] localeCodes
		)
		{
			parser = new JsonParser(htmlTagsJsonPath, specialCharJsonPath, localeCodes);
			this.converterOptions = converterOptions;
			instance = this;
		}

		/// <summary>
		/// Tags are replaced before special characters, and comment removal and whitespace cleanup
		/// run last over the already converted text. With localeCode "default" only the default
		/// rule set is applied.
		/// </summary>
		public virtual string ConvertToTextMeshPro(string path, string localeCode = "default")
		{
			string htmlString = LoadHtml(path);

			if((converterOptions & ConverterOption.LegacySupport) != 0)
			{
				htmlString = SearchForHTMLType(htmlString);
				htmlString = SearchForProductImage(htmlString);
			}

			if((converterOptions & ConverterOption.RemoveHeaderAndFooter) != 0)
			{
				htmlString = RemoveHtmlHeaderAndFooter(htmlString);
			}

			htmlString = ReplaceTags(htmlString, localeCode);
			htmlString = ReplaceSpecialChars(htmlString, localeCode);
			htmlString = CleanUpHtml(htmlString);

			return htmlString;
		}

		protected virtual string LoadHtml(string path)
		{
			using (var client = new WebClient { Encoding = Encoding.UTF8 })
			{
				// htmlPath is assigned before the download, so it holds the new path even if
				// DownloadString throws.
				htmlPath = path;
				return client.DownloadString(path);
			}
		}

		protected string SearchForProductImage(string htmlString)
		{
			// Example: for htmlPath "content/page.html" and a first tag `<img
			// src="./pics/a.png">`, the two removals leave "pics/a.png". The greedy `.*[\\/]`
			// keeps "content/", giving "content/pics/a.png". With no img tag, only the directory
			// part is stored.
			string productSubPath = Regex.Match(htmlString, @"<img .*?>").Value;
			productSubPath = productSubPath.Replace(@"<img src=""./", "");
			productSubPath = productSubPath.Replace(@""">", "");
			productImagePath = Regex.Match(htmlPath, @".*[\\/]").Value + productSubPath;

			return htmlString;
		}

		protected string SearchForHTMLType(string htmlString)
		{
			// Example: `<!-- type=news -->` gives "news", and with no marker htmlType becomes an
			// empty string. The input is returned unchanged, so the marker stays in the text until
			// CleanUpHtml.
			string typeTag = Regex.Match(htmlString, "<!-- type=.*? -->").Value;
			typeTag = typeTag.Replace("<!-- type=", "");
			typeTag = typeTag.Replace(" -->", "");
			htmlType = typeTag;
			return htmlString;
		}
		/// <summary>
		/// Keeps the text after the first opening body tag (or from the start if there is none). It
		/// then cuts at the debugger div if present, and otherwise at the closing body tag.
		/// </summary>
		protected string RemoveHtmlHeaderAndFooter(string htmlString)
		{
			// Remove all html-body header stuff
			var match = Regex.Match(htmlString, @"<body.*?>");
			if (match.Success)
			{
				htmlString = htmlString.Substring(match.Index + match.Length);
			}

			// Remove debugger mode stuff from editor
			match = Regex.Match(htmlString, @"<div id=""debugger"">");
			if (match.Success)
			{
				htmlString = htmlString.Substring(0, match.Index);
			}

			// Remove closing body tag, just in case
			else
			{
				match = Regex.Match(htmlString, @"</body>");
				if (match.Success)
					htmlString = htmlString.Substring(0, match.Index);
			}
			return htmlString;
		}

		protected virtual string CleanUpHtml(string htmlString)
		{
			// remove comments
			if ((converterOptions & ConverterOption.RemoveComments) != 0)
			{
				// The pattern needs a space after the opening marker and before the closing one,
				// so a comment written without those spaces stays in the text.
				htmlString = Regex.Replace(htmlString, @"<!-- [\s\S]*? -->", @"");
			}

			// replace \t by empty strings
			htmlString = Regex.Replace(htmlString, @"\t", @"");

			// replace multiple white spaces and newlines by a single white space
			htmlString = Regex.Replace(htmlString, @"( |\t|\r?\n)\1+", @"$1");

			// remove new lines and empty spaces at beginning and end of file
			htmlString = Regex.Replace(htmlString, @"^[\r\n]+|[\r\n]+$", "");
			return htmlString;
		}

		[Obsolete]
		protected bool isNullOrWhiteSpace(string value)
		{
			// Null, empty and all-whitespace strings give true; the first non-whitespace character
			// gives false.
			if (value != null && !value.Equals("") && !value.Equals(string.Empty))
			{
				for (int i = 0; i < value.Length; i++)
				{
					if (!char.IsWhiteSpace(value[i]))
					{
						return false;
					}
				}
			}
			return true;
		}

		[Obsolete]
		public virtual string ReplaceBeginTag(string tag, string type = null)
		{
			if(type == null)
				type = "all";

			// The first entry whose begin tag matches and whose type equals the requested type or
			// "all" wins. If none matches, the tag is returned as it is.
			for (int i = 0; i < parser.JsonTags().htmlTags.Length; i++)
			{
				if (parser.JsonTags().htmlTags[i].htmlBeginTag == tag)
				{
					if (parser.JsonTags().htmlTags[i].htmlType == type || parser.JsonTags().htmlTags[i].htmlType == "all")
					{
						return parser.JsonTags().htmlTags[i].styleBeginTag;
					}
				}
			}

			return tag;
		}

		[Obsolete]
		public virtual string ReplaceEndTag(string tag, string type = null)
		{
			if(type == null)
				type = "all";

			for (int i = 0; i < parser.JsonTags().htmlTags.Length; i++)
			{
				if (parser.JsonTags().htmlTags[i].htmlEndTag == tag)
				{
					if (parser.JsonTags().htmlTags[i].htmlType == type || parser.JsonTags().htmlTags[i].htmlType == "all")
					{
						return parser.JsonTags().htmlTags[i].styleEndTag;
					}
				}
			}

			return tag;
		}

		/// <summary>
		/// Tag fields are used as regular expression patterns, and style tags as Regex replacement
		/// strings, so `$` sequences in them are substitutions. Each mode skips a side whose
		/// pattern is null or empty.
		/// </summary>
		protected virtual string ReplaceTag(HtmlTags.Tag tag, string htmlString)
		{
			switch (tag.ReplacementMode)
			{
				case TagReplacementMode.EmptyTag:
					if (!string.IsNullOrEmpty(tag.htmlBeginTag))
						htmlString = Regex.Replace(htmlString, tag.htmlBeginTag, tag.styleBeginTag);
					break;
				case TagReplacementMode.RemoveTagsAndContent:
					if (!string.IsNullOrEmpty(tag.htmlBeginTag))
						htmlString = Regex.Replace(htmlString, tag.htmlBeginTag + @"[\s\S]*?" + tag.htmlEndTag, "");
					break;
				case TagReplacementMode.RemoveLeadingBegin:
					if (!string.IsNullOrEmpty(tag.htmlBeginTag))
						htmlString = Regex.Replace(htmlString, tag.htmlBeginTag, "");
					if (!string.IsNullOrEmpty(tag.htmlEndTag))
						htmlString = Regex.Replace(htmlString, tag.htmlEndTag, tag.styleEndTag);
					break;
				case TagReplacementMode.RemoveIncludingBegin:
					if (!string.IsNullOrEmpty(tag.htmlBeginTag))
						htmlString = Regex.Replace(htmlString, tag.htmlBeginTag, "");
					if (!string.IsNullOrEmpty(tag.htmlEndTag))
						htmlString = Regex.Replace(htmlString, tag.htmlEndTag, "");
					break;
				case TagReplacementMode.RemoveTrailingEnd:
				// Both modes share one branch: the begin tag is styled and the end tag is deleted.
				case TagReplacementMode.RemoveIncludingEnd:
					if (!string.IsNullOrEmpty(tag.htmlBeginTag))
						htmlString = Regex.Replace(htmlString, tag.htmlBeginTag, tag.styleBeginTag);
					if (!string.IsNullOrEmpty(tag.htmlEndTag))
						htmlString = Regex.Replace(htmlString, tag.htmlEndTag, "");
					break;
				default:
					if (!string.IsNullOrEmpty(tag.htmlBeginTag))
						htmlString = Regex.Replace(htmlString, tag.htmlBeginTag, tag.styleBeginTag);
					if (!string.IsNullOrEmpty(tag.htmlEndTag))
						htmlString = Regex.Replace(htmlString, tag.htmlEndTag, tag.styleEndTag);
					break;
			}
			return htmlString;
		}

		protected string ReplaceTags(string htmlString, string localeCode = "default")
		{
			// Locale rules run first, so they rewrite matching markup before the default rules can
			// see it. A locale without an extension falls back to the defaults alone.
			if(localeCode != "default" && parser.hasLocaleExtension(localeCode))
			{
				for (int i = 0; i < parser.HtmlTagsCount(localeCode); i++)
				{
					htmlString = ReplaceTag(parser.HtmlTag(i, localeCode), htmlString);
				}
			}

			for (int i = 0; i < parser.HtmlTagsCount(); i++)
			{
				htmlString = ReplaceTag(parser.HtmlTag(i), htmlString);
			}

			return htmlString;
		}

		protected virtual string ReplaceChar(SpecialChars.Char c, string htmlString)
		{
			// character is treated as a pattern, so regex metacharacters in it are not matched
			// literally.
			if (!string.IsNullOrEmpty(c.character))
				htmlString = Regex.Replace(htmlString, c.character, c.replacement);

			return htmlString;
		}

		protected string ReplaceSpecialChars(string htmlString, string localeCode = "default")
		{
			if (localeCode != "default" && parser.hasLocaleExtension(localeCode))
			{
				for (int i = 0; i < parser.SpecialCharsCount(localeCode); i++)
				{
					htmlString = ReplaceChar(parser.SpecialChar(i, localeCode), htmlString);
				}
			}

			for (int i = 0; i < parser.SpecialCharsCount(); i++)
			{
				htmlString = ReplaceChar(parser.SpecialChar(i), htmlString);
			}

			return htmlString;
		}
	}
}
