/*
 * Base component that holds a scene camera behaviour and a camera definition and, at Start, sets
 * up zoom limits for derived controllers. Input speed and touch tolerance come from the XML config
 * when it is available. The distance range comes from the camera definition when one is set, and
 * the finger-distance thresholds are scaled by screen width.
 */
using UnityEngine;
using Dradato.Unity.Debugging;
using Dradato.Unity.Scene.Cam;
using Dradato.Unity.Model.Common;
using ZenmeTra.XML.Config;
using Dradato.Unity.EditorAttributes;

namespace Dradato.Unity.Components {
	public abstract class AbstractAssetController : MonoBehaviour {

		
		#region Getter und Setter
			protected AbstractSceneCameraBehaviour sceneCameraBehaviour;
			public AbstractSceneCameraBehaviour SceneCameraBehaviour {
				get{ return sceneCameraBehaviour; }
				set{ sceneCameraBehaviour = value; }
			}
			
			protected NodeCamera camDef;
			
			/// <summary>
			/// Must be assigned before Start runs for its distances to take effect; a later
			/// assignment leaves min, max and start distances unchanged.
			/// </summary>
			public virtual NodeCamera CameraDef{
				get{ return camDef; }
				set{ camDef = value; }
			}
		#endregion






		#region fields for zoom functionality
			[Header("Toggle Interaction:")]
			public bool interactable=true;

			[Header("Control Adjustments:")]
			public float zoomSpeedMultiplier=1f;
			public float scrollSpeed=1f;
			public float touchTolerance;
			
			[Header("Camera Distances:")]	
			public float minDistance;
			public float maxDistance;
			public float startDistance;

			[ReadOnlyInspector]
			public float currentDistance; // current distance between two fingers

			protected Vector2 touch0; // first finger
			protected Vector2 touch1;	// second finger
			protected float distanceFirstTouch; // distance between touch0 and touch1 when second finger was down
			protected float difference;  // movement of both fingers
			protected float minDifference; // minimum of difference, dragging fingers together to
			protected float maxDifference; // max difference between touches
		#endregion

		#region Unity lifecycle
			protected virtual void Start(){
				if(XMLConfig.IsAvailable){
					zoomSpeedMultiplier = XMLConfig.Instance.Input.ZoomSpeedMultiplier;
					touchTolerance = XMLConfig.Instance.Input.TouchTolerance;
				}

				if(camDef!=null){
					minDistance = camDef.MinDistance;
					// Maximum and start distance both take the definition's Distance, so the view
					// begins fully zoomed out.
					maxDistance = camDef.Distance;
					startDistance = camDef.Distance;
					currentDistance = startDistance;
				}

				// With zoomSpeedMultiplier 1 on a 1280-pixel-wide screen, minDifference is 10 and
				// maxDifference is 80 pixels.
				minDifference = zoomSpeedMultiplier * Screen.width/128f;
				maxDifference = zoomSpeedMultiplier * Screen.width/16f;
			}
		#endregion 
	}
}
