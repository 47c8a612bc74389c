namespace Dradato.Unity.EditorAttributes
{
	public partial class ReadOnlyInspectorAttribute
	{
		// the property whose value decides whether the field is editable, and the value that enables it
		public readonly string propertyName;
		public readonly string enabledValue;
	}
}
