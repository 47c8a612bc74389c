using UnityEngine;

using Dradato.Unity.EditorAttributes;
using Dradato.Unity.Debugging;

namespace Dradato.Unity.Components
{
	public class ExplosionController : AbstractAssetController
	{
		//Public fields to influence the speed of the explosion aniamtion
		public float animationSmoothingSpeed = 26.0f;
		public float animationSpeed = 2.5f;
		[Header("Animation Adjustments:")]
		public Animator animator;
		public GameObject camCurve;

		//=========
		//Public properties to access animationTime and explosion flag
		public bool IsExploding
		{
			get { return isExploding; }
		}
		public float CurrentAnimationTime
		{
			get { return currentAnimationTime; }
		}
		public float TargetAnimationTime
		{
			get { return targetAnimationTime; }
		}
		//=========

		[Header("Flags:")]
		[SerializeField, ReadOnlyInspector] protected bool isExploding;

		[SerializeField, ReadOnlyInspector] protected bool animationReversed;
		//Two dimensional Vector to save the position for the second Touch
		protected Vector2 touch2;

		//===========
		//Actual time of the explosion animation
		[SerializeField, ReadOnlyInspector, Range(0, 1)]
		protected float currentAnimationTime = -1;
		//Target time of the explosion animation
		[SerializeField, Range(0, 1)]
		protected float targetAnimationTime = -1;
		//===========

		//Initial Time of the explosion animation
		protected float startAnimationTime;
		//Initial distance between the CAM_Curve-GameObject and CamNodeOrigin
		protected Vector3 camDistance;
		//set to true if animationtime is not known on first start
		protected bool resolveInstant;

		protected override void Start ()
		{
			//If camCurve Reference is null, assign camCurve from Child ***CAM_Curve***
			if (camCurve == null) {
				Transform curveTransform = gameObject.transform.Find ("CAM_Curve");
				if (curveTransform != null)
					camCurve = curveTransform.gameObject;
				if (camCurve != null)
					//Set the initial position of camCurve
					camDistance = camCurve.transform.position;
			}

			//If no Animator-Reference exists, take it from native object
			if (animator == null) {
				animator = gameObject.GetComponent<Animator> ();
				if (animator == null)
					UnityLogger.Instance.error (
						"NO Animator on " + gameObject.name);
			}

			//If the external Config determines zoom parameter, assign these values
			if (ZenmeTra.XML.Config.XMLConfig.IsAvailable) {
				zoomSpeedMultiplier = ZenmeTra.XML.Config.XMLConfig.Instance.Input.ZoomSpeedMultiplier;
				touchTolerance = ZenmeTra.XML.Config.XMLConfig.Instance.Input.TouchTolerance;
			}
			//If camDef is available assign mindistance and maxdistance from it
			if (camDef != null) {
				minDistance = camDef.Distance;
				maxDistance = camDef.MaxDistance;
				startDistance = camDef.Distance;
			}

			//Calculate minDifference/maxDifference by the Screenwidth and zoomSpeedMultiplier
			//for smartphone scaling
			minDifference = zoomSpeedMultiplier * Screen.width / 128;
			maxDifference = zoomSpeedMultiplier * Screen.width / 16;

			//Stop the animation. Need to scroll manually 
			if (animator != null) {
				animator.speed = 0;
			}
			//If the variable currentAnimationTimeis not known, stop by the beginning of the animation
			if (currentAnimationTime == -1) {
				startAnimationTime = 0;
				currentAnimationTime = startAnimationTime;
			} else {
				startAnimationTime = currentAnimationTime;
				//If resolveInstant-Flag is set, make an movement to start immediately
				if (resolveInstant && animator != null) {
					animator.Play ("expl", 0, targetAnimationTime);
					resolveInstant = false;
				}
			}
			//Set speed of scrolling
			scrollSpeed = .5f;
		}

		//Function called by Unity for every frame 
		protected virtual void Update ()
		{
			if (animator == null)
				return;
			//If the animation starts, play until the end or until the respective direction
			if (isExploding == true) {
				//Check if currentTime is less then 0.98 and the animation is played forward
				if (animator.GetCurrentAnimatorStateInfo (0).normalizedTime < 0.98f && !animationReversed) {
					currentAnimationTime = animator.GetCurrentAnimatorStateInfo (0).normalizedTime;
					//Increases animationTime
					changeAnimationTime (currentAnimationTime);
					if (camCurve != null) {
						sceneCameraBehaviour.zoom (getCameraDistance ());
						camDistance = camCurve.transform.position;
					}
					return;
				} else if (animator.GetCurrentAnimatorStateInfo (0).normalizedTime > 0.02f && animationReversed) {
					//Same as above, but the backwards direction
					currentAnimationTime = animator.GetCurrentAnimatorStateInfo (0).normalizedTime;
					changeAnimationTime (currentAnimationTime);
					if (camCurve != null) {
						sceneCameraBehaviour.zoom (getCameraDistance ());
						camDistance = camCurve.transform.position;
					}
					return;
				} else {
					//When the animation is finished (animtaionTime equals one or zero), set to full stop
					if (animator.speed == animationSpeed) {
						targetAnimationTime = 1;
						animator.speed = 0;
						isExploding = false;
					} else if (animator.speed == -animationSpeed) {
						targetAnimationTime = 0;
						animator.speed = 0;
						isExploding = false;
					}
				}
			}

			updateInteraction ();
			//When the difference squared is greater than a small threshold, do a smoothly procedure
			if ((currentAnimationTime - targetAnimationTime) * 
				(currentAnimationTime - targetAnimationTime) >= 0.0000001f) {
				//Not finished yet so lerp currentAnimationTime to targetAnimationTime by deltatime smoothly
				currentAnimationTime = Mathf.Lerp (
					currentAnimationTime, targetAnimationTime, Time.deltaTime * animationSmoothingSpeed);
			}

			//Animate to the given playback-time
			animator.Play ("expl", 0, currentAnimationTime);
			//If we have a CamCurve, set the camera to the cameraDistance and remember the CamCurveposition for the next iteration
			if (camCurve != null) {
				camDistance = camCurve.transform.position;
				sceneCameraBehaviour.zoom (getCameraDistance ());
			}
		}

		//Method to handle the mousewheel and screentouched
		protected void updateInteraction ()
		{
			if (!interactable)
				return;

			float newTargetTime = calculateInteractionValue (targetAnimationTime);
			if (newTargetTime != targetAnimationTime)
				changeAnimationTime (newTargetTime);
		}

		//Method to calculate currentAnimationTime-Value from actual targetAnimationTime
		protected virtual float calculateInteractionValue (float currentValue)
		{
			float result = currentValue;
			//Input via Mousewheel
			if (Input.GetAxis ("Mouse ScrollWheel") > 0) {
				result = currentValue + scrollSpeed * .1f;
			} else if (Input.GetAxis ("Mouse ScrollWheel") < 0) {
				result = currentValue - scrollSpeed * .1f;
			} else if (Input.touchCount < 2) {
				//Less than two touches
				startAnimationTime = currentValue;
				distanceFirstTouch = 0;
			} else if (Input.touchCount == 2) {
				//Two Touches
				//Save positions of touches on the touchscreen
				touch0 = Input.GetTouch (0).position;
				touch1 = Input.GetTouch (1).position;
				//As soon the second touch started and the distance between the touches is greater than minimal distance:
				//Initial touch positions are the start
				if (Input.GetTouch (1).phase == TouchPhase.Began) {
					if (Vector2.Distance (touch0, touch1) >= minDifference)
						//distance is the initial difference between the const positions
						distanceFirstTouch = Vector2.Distance (touch0, touch1);
				}
				//Calculate the new distance between the touches
				difference = Vector2.Distance (touch0, touch1);
				//As long the distance between the touches is below the tolerance return the same value
				if (difference < touchTolerance)
					return currentValue;
				currentDistance = difference;
				if (distanceFirstTouch >= minDifference) {
					// left limit: 1 - (pos) < distance to left-hand-side ?
					if ((maxDifference + distanceFirstTouch) * (1 - startAnimationTime) > Screen.width) {
						// maximalDifference is Smartphone-Width - Distance of touch-positions
						maxDifference = Screen.width - distanceFirstTouch;
						// full scale
					} else {
						// maximalDifference is Smartphone-Width / 4
						maxDifference = Screen.width / 4;
					}

					// limit if we are too near at the end of the movement
					// start + differenceWidth < distance to limit =>
					// maximal distance limited by the "distance to limit"
					if (distanceFirstTouch > maxDifference && (distanceFirstTouch - maxDifference) *
						startAnimationTime < minDifference) {
						//Put the maximalDifference a little bit further away 
						maxDifference = distanceFirstTouch - minDifference;
					}
					// Calculate the target time value by subtracting the initial difference between the touches and
					// dividing it by the maximum target value
					result = (currentDistance - distanceFirstTouch) / maxDifference + startAnimationTime;
				}
			}
			// clamp and interpolate
			if (result > 1)
				result = 1;
			if (result < 0)
				result = 0;
			return result;
		}

		//returns the distance between the position of CAM_Curve-GO and CamDef-GameObject
		//(which moves by the targetanimation)
		protected float getCameraDistance ()
		{
			//camDistance is the CAM_Curve-GO orginal position
			if (camCurve == null)
				return minDistance;
			//Distance between the two positions, clamped between 0 and 1
			//and scaled into the range between minDistance and maxDistance
			var result = Vector3.Distance (
				             camDistance, camCurve.transform.parent.transform.position);
			if (result < 0)
				result = 0;
			if (result > 1)
				result = 1;
			//Return distance
			return result * (maxDistance - minDistance) + minDistance;
			}

		//Method to set the animation to a value between 0 and 1
		//Parmeter value is the launchvalue
		//Parameter instant is false by default -> smoothly animation
		public void changeAnimationTime (float value, bool instant = false)
		{
			//If instant is true
			if (instant) {
				//Return the animation at once and set targetAnimationTime and currentAnimationTime to value
				if (animator != null)
					animator.Play ("expl", 0, value);
				else
					resolveInstant = true;
				currentAnimationTime = value;
				targetAnimationTime = value;
				return;
			}
			//Set Camera-Distance to the within calculated distance when CAM_Curve-GO availble
			if (camCurve != null)
				sceneCameraBehaviour.zoom (getCameraDistance ());
			//Set targetAnimationTime to the value for smoothed the transition
			targetAnimationTime = value;
		}

		//Public method to reset the animation to time 0
		public void resetAnimation ()
		{
			//Reset if animator is not null
			if (animator != null) {
				//Stop playing
				animator.StopPlayback ();
				//Play animation forward
				animationReversed = false;
				//Change animationTime smoothly to 0
				changeAnimationTime (0, false);
				//Set startAnimationTime to 0
				startAnimationTime = 0;
				//Set animation to animationSpeed
				animator.speed = animationSpeed;
				//Set isExploding flag
				isExploding = true;
			}
		}

		//Public method to play the animation instant until the end
		public void startAnimation ()
		{
			//Only if animator is not null
			if (animator != null) {
				//Prepare the transformation by changing animationTime-Value to 1
				changeAnimationTime (1f, false);
				//Finally play the animation until the end usng StartPlayback-Method
				animator.StartPlayback ();
			}
		}

		//Method to play the animation backwards
		public void reverseAnimation ()
		{
			//Only if animator is not null
			if (animator != null) {
				//Set the reversed flag true
				animationReversed = true;
				//Stop recording
				animator.StopRecording ();
				//Start playing reverse
				animator.StartPlayback ();
				//Set targetAnimationTime to 0
				targetAnimationTime = 0f;
				//Start with animationSpeed backwards
				animator.speed = -animationSpeed;
				//Set exploding-Flag to true
				isExploding = true;
			}
		}
	}
}
