using System.Collections.Generic;
using System.Xml;
using Dradato.Unity.Model.Common;
using UnityEngine;

namespace Dradato.Unity.Model.UI
{
	/// <summary>
	/// abstract world layer for UI environments.
	/// provides some shared methods for worlds and views
	/// </summary>
	public abstract class AbstractUIWorld
	{
		protected string id;
		/// <summary>
		/// worldID
		/// </summary>
		public string ID { get { return id; } }

		protected string subType;
		/// <summary>
		/// subType text/definition
		/// </summary>
		public string SubType { get { return subType; } }

		protected NodeCamera camera;
		/// <summary>
		/// the cameraobject
		/// </summary>
		public NodeCamera Camera { get { return camera; } }

		protected List<NodeAsset> assets;
		/// <summary>
		/// the assetobject if any exist
		/// </summary>
		public NodeAsset[] Assets { get { return assets.ToArray(); } }

		/// <param name="node">node to use.</param>
		protected AbstractUIWorld(XmlNode node)
		{
			if (node.Attributes["id"] != null)
				id = node.Attributes["id"].Value;
			if (node.Attributes["subtype"] != null)
				subType = node.Attributes["subtype"].Value;

			this.parseCamera(node);
			this.parseAssets(node);
		}

		/// <summary>
		/// any camera object in this world. 
		/// </summary>
		/// <returns><c>true</c>, if camera, <c>false</c> otherwise.</returns>
		public bool hasCamera()
		{
			if (camera == null)
				return false;
			return true;
		}
		/// <summary>
		/// parses the camera object.
		/// </summary>
		protected void parseCamera(XmlNode node)
		{
			var cameranode = node.SelectSingleNode(NodeCamera.NODE_NAME);
			if (cameranode != null)
			{
				camera = new NodeCamera(cameranode);
			}
		}
		/// <summary>
		/// any asset object in this world.
		/// </summary>
		/// <returns><c>true</c>, if assets exist, <c>false</c> otherwise.</returns>
		public bool hasAssets()
		{
			if (assets == null)
				return false;
			if (assets.Count == 0)
				return false;
			return true;
		}
		/// <summary>
		/// parse any asset objects.
		/// </summary>
		protected void parseAssets(XmlNode node)
		{
			assets = new List<NodeAsset>();
			foreach (XmlNode assetnode in node.SelectNodes(NodeAsset.NODE_NAME))
			{
				assets.Add(new NodeAsset(assetnode, XMLUnityUI.Instance.Creator));
			}
		}
	}
}
