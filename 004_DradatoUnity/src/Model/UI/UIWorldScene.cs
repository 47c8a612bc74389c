using System;
using System.Collections.Generic;
using System.Linq;
using System.Xml;
using Dradato.Unity.Model.Common;
using UnityEngine;

namespace Dradato.Unity.Model.UI
{
	/// <summary>
	/// Wrapper for UISceneWorld
	/// </summary>
	public class UIWorldScene : AbstractUIWorld
	{
		/// <summary>
		/// type of UIWorldScene
		/// </summary>
		public SceneType Type { get { return type; } }
		/// <summary>
		/// array of all UIWorldViews
		/// </summary>
		public UIWorldView[] Views { get { return views.ToArray(); } }

		public const string NODE_NAME = "scene";

		private SceneType type = SceneType.Unknown;
		//child UIWorldViews
		private List<UIWorldView> views;

		private UIWorldScene (XmlNode node) : base(node)
		{
			this.type = (SceneType) Enum.Parse(typeof (SceneType), node.Attributes["type"].Value, true);
			this.parseViews (node);
		}

		/// <summary>
		/// Instanciates a new UIWorldScene. 
		/// </summary>
		/// <returns>The instance.</returns>
		/// <param name="node">node to use.</param>
		public static UIWorldScene newInstance(XmlNode node)
		{
			if (node.Name.Equals (NODE_NAME)) 
			{
				return new UIWorldScene(node);
			}
			return null;
		}

		private void parseViews(XmlNode node)
		{
			this.views = new List<UIWorldView>();
			foreach (XmlNode viewnode in node.SelectNodes(UIWorldView.NODE_NAME)) 
			{
				this.views.Add(new UIWorldView(viewnode));
			}
		}

		public override string ToString ()
		{
			return "UIWorldScene[ " + this.type.ToString() + " ]";
		}

		/// <summary>
		/// Gets the view. can return null
		/// </summary>
		/// <returns>The view.</returns>
		/// <param name="type">type of view to get.</param>
		public UIWorldView getView(UIWorldView.ViewType type)
		{
			foreach(UIWorldView view in views) {
				if (view.Type == type)
					return view;
			}
			return null;
		}

		/// <summary>
		/// Scene type.
		/// </summary>
		public enum SceneType { 
			Unknown = -1, Peresitant, Loading, Main, Teaser, Custom
		}

	}
}
