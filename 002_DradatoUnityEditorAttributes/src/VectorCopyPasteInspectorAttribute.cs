/*
 * Unity property attribute storing an optional missingDefault string plus copy and paste flags,
 * which both default to true.
 */
using UnityEngine;
namespace Dradato.Unity.EditorAttributes
{
	public partial class VectorCopyPasteInspectorAttribute : PropertyAttribute
	{	
		public VectorCopyPasteInspectorAttribute(string missingDefault = null, bool copy = true, bool paste = true)
		{
			this.missingDefault = missingDefault;
			allowCopy = copy;
			allowPaste = paste;
		}
	}
}
