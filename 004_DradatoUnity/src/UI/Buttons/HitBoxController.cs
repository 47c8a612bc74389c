/*
 * Creates a child RectTransform in Awake carrying an EmptyGraphic, which draws nothing yet can
 * still receive UI raycasts, and resizes it every Update. Sizes are absolute, or with
 * useParentWidth or useParentHeight they act as margins added to this object's own size.
 */
using UnityEngine;
using UnityEngine.UI;

namespace Dradato.Unity.UI.Buttons {
    /// this class adds an invisible rect to expand the mouse over area
    public class HitBoxController : MonoBehaviour{
		/// <summary>
		/// Clearing the mesh leaves nothing to draw, while the Graphic stays a raycast target by
		/// default.
		/// </summary>
		public class EmptyGraphic : Graphic{
			protected override void OnPopulateMesh(VertexHelper vh) {
                vh.Clear();
			}
		}

        public float width;
        public float height;
        public bool useParentWidth;
        public bool useParentHeight;

        private RectTransform rectTransform;
        private RectTransform hitzoneRectTransform;

        /// <summary>
        /// Without the parent flags, width and height are raised to at least this object's size,
        /// e.g. width 50 on a 100-wide rect becomes 100; with a flag set they are margins and stay
        /// as entered.
        /// </summary>
        void OnValidate() {
            rectTransform = GetComponent<RectTransform>();
            //hitbox should not get smaller than rect
            if (rectTransform != null) {
                width = useParentWidth ? width : Mathf.Max(width, rectTransform.sizeDelta.x);
                height = useParentHeight ? height : Mathf.Max(height, rectTransform.sizeDelta.y);
            }
        }

        void Awake() {
            rectTransform = GetComponent<RectTransform>();
            createHitZone();
        }

        void Update() {
            float w = width;
            float h = height;
            // With useParentWidth, an own width of 100 and width 20 give a hit box 120 wide.
            if (useParentWidth && (rectTransform != null)) {
                w = rectTransform.sizeDelta.x + width;
            }
            if (useParentHeight && (rectTransform != null)) {
                h = rectTransform.sizeDelta.y + height;
            }
            hitzoneRectTransform.sizeDelta = new Vector2(w, h);
        }

        private void createHitZone() {
            GameObject ho = new GameObject("ButtonHitBox");
            hitzoneRectTransform = ho.AddComponent<RectTransform>();
            // SetParent keeps the world position by default, so local position and scale are reset
            // afterwards to place the box at the parent's origin at unit scale.
            hitzoneRectTransform.SetParent(transform);
            hitzoneRectTransform.localPosition = Vector3.zero;
            hitzoneRectTransform.localScale = Vector3.one;
            hitzoneRectTransform.sizeDelta = new Vector2(width, height);
            ho.AddComponent<EmptyGraphic>();
        }
    }
}
