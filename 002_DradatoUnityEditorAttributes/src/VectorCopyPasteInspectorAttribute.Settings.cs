namespace Dradato.Unity.EditorAttributes
{
	public partial class VectorCopyPasteInspectorAttribute
	{
		// the value pasted when the clipboard holds no vector, and which of the two buttons are shown
		public readonly string missingDefault;
		public readonly bool allowCopy;
		public readonly bool allowPaste;
	}
}
