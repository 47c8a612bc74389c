using UnityEngine;
using ZenmeTra.XML.Config;
using Dradato.Unity.EditorAttributes;
using ZenmeTra.Logging;

namespace Dradato.Unity.Components.UI
{
	/// <summary>
	/// Dynamic user interface component alignment. Aligning this 
	/// component into the specific x|y position depending
	/// on the dimension of the previous UI element
	/// </summary>
	public class DynamicUIComponentAlignment : MonoBehaviour
	{
		public AlignAxis alignAxis = AlignAxis.VerticalDown;
	
		public RectTransform previousObject;

		public float additionalSpacing;

		protected void Awake()
		{
		}

		/// <summary>
		/// Called once per frame
		/// If tracking previousObject-Variable is not null,
		/// align the UI object next to it along the chosen axis
		/// </summary>
		protected void Update()
		{
			if (previousObject != null)
			{
				RectTransform rt = this.GetComponent<RectTransform>();

				Bounds sizes = RectTransformUtility.CalculateRelativeRectTransformBounds(rt);
				Bounds lastObjSize = RectTransformUtility.CalculateRelativeRectTransformBounds(previousObject);

				// Copy current position variable
				Vector3 pos = rt.localPosition;

				if (alignAxis == AlignAxis.VerticalDown) {
					pos.y = previousObject.localPosition.y - (sizes.size.y * (1.0f - rt.pivot.y) + lastObjSize.size.y * previousObject.pivot.y + additionalSpacing);
				} else if (alignAxis == AlignAxis.HorizontalLeft) {
					pos.x = previousObject.localPosition.x - (sizes.size.x * (1.0f - rt.pivot.x) + lastObjSize.size.x * previousObject.pivot.x + additionalSpacing);
				} else if (alignAxis == AlignAxis.HorizontalRight) {
					pos.x = previousObject.localPosition.x + (sizes.size.x * rt.pivot.x + lastObjSize.size.x * (1.0f - previousObject.pivot.x) + additionalSpacing);
				}

				// Set position of UI-Object
				this.gameObject.transform.localPosition = pos;

			}
		}

		public enum AlignAxis
		{
			HorizontalLeft,
			HorizontalRight,
			VerticalUp,
			VerticalDown
		}
	}
}
