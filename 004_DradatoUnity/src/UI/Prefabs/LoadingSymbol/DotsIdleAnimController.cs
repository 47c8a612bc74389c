/*
 * Idle spinner. Start spreads the child Animators evenly on a circle scaled to screen width, and
 * Update fires each dot's "scaleNow" trigger in turn, one every animSpeed seconds.
 */
using UnityEngine;
using UnityEngine.UI;
using Dradato.Unity.DynamicShapes.Primitives.UI;

namespace Dradato.Unity.UI.Prefabs.LoadingSymbol
{
    public class DotsIdleAnimController : MonoBehaviour {

		public bool doIdle = true;

		[Header("Circle Setup:")]
		public int circleRadius = 50;

		[Header("Dot Setup:")]
		public Color dotColor = Color.white;
		public float dotRadius = 10;

		[Range(0.001f, 1)]
		public float animSpeed = 1;

		private float delta;
		private int index;
		private Animator[] dots;
		private RectTransform center;

		private float radiusScale = 1;

		protected void Awake()
		{
			center = GetComponent<RectTransform>();
			delta = 0;
			index = 0;
			dots = gameObject.GetComponentsInChildren<Animator>();
		}

		protected void Start () {
			// Sizes are scaled against a 1920 px wide screen: at 960 px, circleRadius 50 gives a
			// radius of 25.
			radiusScale = Screen.width/1920f;

			for(int i=0; i< dots.Length; i++) {
				//Setup dot visuals
				CircleShapeUI dotShape = dots[i].GetComponentInChildren<CircleShapeUI>();
				dotShape.color = dotColor;
				dotShape.radius = dotRadius;
				dots[i].GetComponent<RectTransform>().localScale = new Vector3(0.5f, 0.5f, 1);

				// The angle uses integer division, so four dots sit at 0, 90, 180 and 270 degrees
				// and seven dots at 0, 51, 102 and so on.
				positionDotOnRadius(dots[i].GetComponent<RectTransform>(), circleRadius * radiusScale, i * 360/dots.Length);
			}

		}

		protected void Update () {

			delta += Time.deltaTime;

			// animSpeed is the interval between triggers, so smaller values animate faster.
			if(delta >= animSpeed) {
				delta = 0;

				// index advances before the trigger fires, so the first tick animates the second
				// dot, and the count wraps after the last dot.
				index++;
				if(index > dots.Length-1) {
					index = 0;
				}

				dots[index].SetTrigger("scaleNow");
			}
        }

        protected void OnEnable()
        {
            if (dots == null) return;
            for (int i = 0; i < dots.Length; i++)
            {
                //Setup dot visuals
                CircleShapeUI dotShape = dots[i].GetComponentInChildren<CircleShapeUI>();
                dotShape.color = dotColor;
                // Re-enabling restores each dot's colour and half scale.
                dots[i].GetComponent<RectTransform>().localScale = new Vector3(0.5f, 0.5f, 1);
            }
        }

        private void positionDotOnRadius(RectTransform dotTransform, float radius, int angle)
		{

			// Sine gives x and cosine gives y, so angle 0 lies straight above the centre and
			// angles grow clockwise.
			Vector3 centerAnchorPoint = new Vector3(center.position.x + (radius *Mathf.Sin(angle*Mathf.Deg2Rad)), 
				center.position.y + (radius *Mathf.Cos(angle*Mathf.Deg2Rad)), 
				center.position.z);

			dotTransform.position = centerAnchorPoint;
		}

	}

}
