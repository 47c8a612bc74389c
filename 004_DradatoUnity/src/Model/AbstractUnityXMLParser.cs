using System;
using System.Globalization;
using System.Xml;
using ZenmeTra.XML;
using UnityEngine;

namespace Dradato.Unity.Model
{
	/// <summary>
	/// Just abstract XMLParser with specific data type conversions.
	/// </summary>
	public abstract class AbstractUnityXMLParser : AbstractXMLParser
	{
		/// <param name="filename">filename for debugging and error messages purposes.</param>
		public AbstractUnityXMLParser (string filename) : base (filename)
		{
			ROOT_NODE = "SevenTouch4U";
			VERSION = "1.0.0";
		}

		/// <summary>
		/// parses a nodes x,y,z attribute into a Vector3.
		/// </summary>
		/// <returns>null if attributes are missing, Vector3 otherwise.</returns>
		/// <param name="node">node to use.</param>
		public static Vector3? parseVector3 (XmlNode node)
		{
			if (node.Attributes ["x"] == null || node.Attributes ["y"] == null || node.Attributes ["z"] == null) {
				return null;
			}
			return new Vector3 (
				float.Parse (node.Attributes ["x"].Value, System.Globalization.CultureInfo.InvariantCulture),
				float.Parse (node.Attributes ["y"].Value, System.Globalization.CultureInfo.InvariantCulture),
				float.Parse (node.Attributes ["z"].Value, System.Globalization.CultureInfo.InvariantCulture));
		}

		/// <summary>
		/// parses a nodes color attribute into a Color.
		/// format: RRGGBB or AARRGGBB in hex
		/// </summary>
		/// <returns>null if attributes is missing, Color otherwise.</returns>
		/// <param name="node">node to use.</param>
		public static Color? parseColorAttribute (XmlNode node)
		{
			if (node.Attributes ["color"] == null) {
				return null;
			}
			string value = node.Attributes ["color"].Value;
			value = value.Replace ("#", "").Replace ("0x", "");
			byte a = 255;
			int startPos = 0;
			if (value.Length == 8) {
				a = byte.Parse (value.Substring (startPos, 2), NumberStyles.HexNumber);
				startPos = startPos + 2;
			}
			byte r = byte.Parse (value.Substring (startPos, 2), NumberStyles.HexNumber);
			byte g = byte.Parse (value.Substring (startPos + 2, 2), NumberStyles.HexNumber);
			byte b = byte.Parse (value.Substring (startPos + 4, 2), NumberStyles.HexNumber);
			return new Color32 (r, g, b, a);
		}
	}
}
