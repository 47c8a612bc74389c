using System;
using System.Xml;
using UnityEngine;
using UnityEngine.UI;

namespace Dradato.Unity.Model.UI
{
	/// <summary>
	/// this class will parse font definitions in an UI-xml file and is able to apply the data to game object components.
	/// </summary>
	public class UIFont
	{
		/// <summary>
		/// the xml node name.
		/// </summary>
		public const string NODE_NAME = "UIFont";
		/// <summary>
		/// if we ever use the same resources for all fonts we could add one resource path here.
		/// </summary>
		public const string FONT_RESOURCE_PATH = "Fonts/";

		private string labelId;
		/// <summary>
		/// a unique label name for this definition in this xml document.
		/// </summary>
		/// <value>The label identifier.</value>
		public string LabelID { get { return labelId; } }

		private string name;
		/// <summary>
		/// resource lookup name.
		/// </summary>
		/// <value>The font name.</value>
		public string Name { get { return name; } }

		private int size;
		/// <summary>
		/// expected font size.
		/// </summary>
		/// <value>The font size.</value>
		public int Size { get { return size; } }

		private Color color;
		/// <summary>
		/// font color to use.
		/// </summary>
		/// <value>The font color.</value>
		public Color Color { get { return color; } }

		private string[] languages;
		/// <summary>
		/// any language codes this font is used for.
		/// </summary>
		/// <value>The languages.</value>
		public string[] Languages { get { return languages; } }

		private Font font;
		/// <summary>
		/// the loaded resource object, null if loading failed
		/// </summary>
		public Font Font { get { return loadFont(); } }

		/// <param name="node">node to use.</param>
		public UIFont(XmlNode node) 
		{
			name = node.Attributes["name"].Value;
			labelId = node.Attributes["labelID"].Value;
			size = int.Parse(node.Attributes["size"].Value);
			color = AbstractUnityXMLParser.parseColorAttribute(node).Value;

			XmlNodeList languageNodes = node.SelectNodes("usedByLanguage");
			languages = new string[languageNodes.Count];
			for (int i = 0; i < languageNodes.Count; i++)
			{
				languages[i] = languageNodes.Item(i).Attributes["code"].Value;
			}
		}

		private Font loadFont() 
		{
			// see if its already loaded
			if (font == null)
			{
				// cache the font
				font = Resources.Load<Font>(FONT_RESOURCE_PATH + name);
			}

			// still nothing? and if we use other font ressources fall back on that one.
			if (font == null && XMLUnityUI.AlternateFontLookupPath != null)
				font = Resources.Load<Font>(XMLUnityUI.AlternateFontLookupPath + name );

			if (font == null)
			{
				ZenmeTra.Logging.ApplicationLogger.Instance.error("Font 'Fonts/" + name + "' not found in resources!");
			}
			return font;
		}

		/// <summary>
		/// applies all font definition to the component.
		/// </summary>
		/// <param name="go">component to use.</param>
		public void applyFontSetup(GameObject go, string text = null, bool keepColor = false) 
		{
			Text txtcomp = go.GetComponent<Text>();
			if (txtcomp == null) 
				txtcomp = go.AddComponent<Text>();
			applyFontSetup(txtcomp, text, keepColor);
		}


		/// <summary>
		/// applies all font definition to the component.
		/// </summary>
		/// <param name="component">component to use.</param>
		public void applyFontSetup(Text component, string text = null, bool keepColor = false) 
		{
			Font f = loadFont();
			
			if(f == null || component == null)
				return;
			if(!f.Equals(component.font))
				component.font = f;

			component.fontStyle = FontStyle.Normal;
			if (!keepColor)
			{
				component.color = color;
			}
			component.fontSize = size;
			if (text != null)
				component.text = text;
		}

		/// <summary>
		/// applies all font definition to the component.
		/// </summary>
		/// <param name="btn">button to use.</param>
		public void applyFontSetup(Dradato.Unity.UI.Buttons.LabeledButton btn, string text = null, bool keepColor = false) 
		{
			Font f = loadFont();
			if(f == null)
				return;
			if(!f.Equals(btn.labelFont))
				btn.labelFont = f;
			if (!keepColor)
			{
				btn.labelColor = color;
			}

			btn.labelSize = size;
			if (text != null)
				btn.labelText = text;
		}
	}
}
