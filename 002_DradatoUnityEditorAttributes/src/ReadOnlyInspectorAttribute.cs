/*
 * Unity property attribute storing an optional property name and enabled value, each null when
 * omitted.
 */
using UnityEngine;
namespace Dradato.Unity.EditorAttributes
{
	public partial class ReadOnlyInspectorAttribute : PropertyAttribute
	{	
		public ReadOnlyInspectorAttribute(string propname = null, string enabledval = null)
		{
			propertyName = propname;
			enabledValue = enabledval;
		}
	}
}
