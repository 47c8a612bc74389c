/*
 * Builds the model for one view node. The base constructor reads id, subtype, camera and assets.
 * Then the type attribute is parsed into ViewType, and an optional video child into a per-locale
 * file map. getVideoUrl turns the file chosen for a locale into a full path.
 */
using System;
using System.Collections.Generic;
using System.Xml;
using ZenmeTra;
using ZenmeTra.XML;
using Dradato.Unity.Model.Common;
using UnityEngine;

namespace Dradato.Unity.Model.UI
{
	/// <summary>
	/// Wrapper for UIWorldView
	/// </summary>
	public class UIWorldView : AbstractUIWorld
	{
		/// <summary>
		/// Type of Worldview
		/// </summary>
		public ViewType Type { get { return type; } }
		/// <summary>
		/// view type - unknown initially
		/// </summary>
		private ViewType type = ViewType.Unknown;

		public const string NODE_NAME = "view";

		private Dictionary<string, ZenmeTra.XML.Common.NodeFile> files;

		public UIWorldView (XmlNode node) : base(node)
		{
			// Parsing ignores case, so "product" and "Product" both give ViewType.Product. A
			// missing type attribute fails on .Value, and an unmatched name makes Enum.Parse
			// throw.
			this.type = (ViewType) Enum.Parse(typeof (ViewType), node.Attributes["type"].Value, true);
			parseVideo(node);
		}

		/// <summary>
		/// Gets the video URL.
		/// </summary>
		/// <returns>The video URL.</returns>
		/// <param name="localecode">localecode.</param>
		public string getVideoUrl(string localecode = "fallback") 
		{
			string firmapath = String.Empty;
			if (XMLUnityUI.Instance.Creator != null)
			{
				firmapath = XMLUnityUI.Instance.Creator + "/";
			}
			ZenmeTra.XML.Common.NodeFile file = AbstractXMLParser.getLocalizedValue<ZenmeTra.XML.Common.NodeFile>(files, localecode);
			if (file == null)
			{
				return null;
			}
			// A non-null Creator adds one folder level: Creator X and Src clip.mp4 give the
			// read-only data path followed by X/clip.mp4.
			return PathDefinitions.pathDataROnly() + firmapath + file.Src;
		}

		protected void parseVideo(XmlNode node)
		{
			XmlNode videonode = node.SelectSingleNode("video");
			if (videonode != null)
			{
				files = AbstractXMLParser.parseLocalizedFiles(videonode);
			}
		}

		public override string ToString ()
		{
			return "UIWorldView[ " + this.type.ToString() + " ]";
		}

		/// <summary>
		/// View Type.
		/// </summary>
		public enum ViewType { 
			Unknown = -1, Showroom, Product, Company, Teaser
		}
	}
}
