/*
 * Parameterless Unity property attribute that stores no values of its own.
 */
namespace Dradato.Unity.EditorAttributes
{
	using UnityEngine;

	public class StateInspectorAttribute : PropertyAttribute 
	{
		public StateInspectorAttribute()
		{
		}
	}
}
