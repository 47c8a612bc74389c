/*
 * Orbits the camera around an anchor point. Each Update feeds drag deltas into the target angles
 * and clamps the target pitch. It then eases the current yaw, pitch and radius toward their
 * targets, snapping once they are within a cut threshold. Finally it turns the angles into an
 * offset from the anchor and points the camera back at the anchor. Auto mode spins yaw at a fixed
 * rate and ignores drags. The changeCamera overloads only set targets and limits and all end in
 * the protected one; immediateChange copies targets to current values through instantCameraMoving.
 */
using Dradato.Unity.EditorAttributes;
using Dradato.Unity.Model.Common;
using System;
using UnityEngine;

namespace Dradato.Unity.Scene.Cam
{
	/// <summary>
	/// scene camera for panoramaOrbit views
	/// used by 3D teaser
	/// </summary>
	public class ShowRoomOrbit : AbstractCombinedInputSceneCamera
	{
		[Header("Show Room Orbit:")]
		[SerializeField] protected bool autoMode = false;
		[Header("Pitch Axis:")]
		[ReadOnlyInspector, Tooltip("current value between 0 and 360 degrees")]
		public float pitchAngle = 0;
		[ReadOnlyInspector, Tooltip("target angle after interpolation is done")]
		public float pitchAngleTarget = 0;
		[Range(-90, 90), Tooltip("Timebased, Yaw Roation, Angles in seconds")]
		public float autoModeSpeed = 30;
		[Range(-90, 90)]
		public float pitchMinAngle = -25;
		[Range(-90, 90)]
		public float pitchMaxAngle = 25;
		[Header("Yaw Axis:")]
		[ReadOnlyInspector, Tooltip("current value between 0 and 360 degrees")]
		public float yawAngle = 0;
		[ReadOnlyInspector, Tooltip("target angle after interpolation is done")]
		public float yawAngleTarget = 0;
		[ReadOnlyInspector]
		public float yawDelta = 0;
		[Header("Distance (Orbit Radius):")]
		[SerializeField, ReadOnlyInspector] protected float radius;
		[ReadOnlyInspector]
		public float radiusTarget = 0;
		/// <summary>
		/// autoMode flag, camera spin mode on pause
		/// </summary>
		public bool AutoModeRunning { get { return autoMode; } }
		protected Vector3 direction;
		[Header("Interpolation:")]
		[Tooltip("smoothing lerp multiplier to interpolate to target value for angles")]
		public float smoothingSpeedAngle = 1f;
		[Tooltip("stops lerp smoothing at this point")]
		public float interpolationCutAngle = 0.1f;
		[Tooltip("stops radius movement smoothing at this distance")]
		public float interpolationCutRadius = 0.001f;
		#region setup
		protected override void Awake()
		{
			base.Awake();
			// Initial radius, pitch and yaw are read back from where the camera already sits
			// relative to anchorPositionTarget.
			radius = Vector3.Distance(theCamera.transform.position, anchorPositionTarget);

			// DeltaAngle maps the 0..360 euler x into -180..180; for example 350 becomes -10.
			pitchAngle = Mathf.DeltaAngle(0, theCamera.transform.rotation.eulerAngles.x);
			// Atan2 of the x and z offsets gives yaw in degrees; a camera at anchor + (1,0,0)
			// gives 90.
			yawAngle = Mathf.Atan2(theCamera.transform.position.x - anchorPositionTarget.x, theCamera.transform.position.z - anchorPositionTarget.z) * Mathf.Rad2Deg;
		}
		protected override void Start()
		{
			base.Start();
			// Auto mode always starts off, whatever value was serialized; only startAutoOrbitMode
			// turns it on.
			autoMode = false;
		}
		#endregion
		#region runtime
		protected override void Update()
		{
			base.Update();
			//check drag
			if ((!autoMode) && dragging)
			{
				// Deltas are added once and then zeroed, so each input delta is applied exactly
				// once. yawDelta sums yaw drag since the last pointer down or up.
				yawAngleTarget += inputdeltaX;
				pitchAngleTarget -= inputdeltaY;
				yawDelta += inputdeltaX;
				inputdeltaX = 0;
				inputdeltaY = 0;
			}
			// Only the target is clamped; the current pitch then eases into range.
			limitPitch();

			//camera rotation on autoMode
			if (autoMode)
			{
				// Current and target yaw both advance, so auto spin has no lerp lag. With speed 30
				// and deltaTime 0.02, each frame adds 0.6 degrees.
				yawAngleTarget += autoModeSpeed * Time.deltaTime;
				yawAngle += autoModeSpeed * Time.deltaTime;
			}
			else if (Mathf.Abs(yawAngle - yawAngleTarget) > interpolationCutAngle)
			{
				// Moves a fixed fraction of the remaining gap each frame. Yaw 0 to target 90 with
				// deltaTime 0.02 and speed 1 moves 1.8 degrees. Once within interpolationCutAngle,
				// yaw snaps to the target.
				yawAngle = Mathf.Lerp(yawAngle, yawAngleTarget, Time.deltaTime * smoothingSpeedAngle);
			}
			else
			{
				yawAngle = yawAngleTarget;
			}

			//camera rotation on drag
			if (Mathf.Abs(pitchAngle - pitchAngleTarget) > interpolationCutAngle)
			{
				pitchAngle = Mathf.Lerp(pitchAngle, pitchAngleTarget, Time.deltaTime * smoothingSpeedAngle);
			}
			else
			{
				pitchAngle = pitchAngleTarget;
			}

			if (yawAngle > 360 || yawAngle < 0) //instead of set to 0 just keep fraction
			{
				// Repeat keeps the fraction, so 370 becomes 10 and -10 becomes 350. The target is
				// wrapped too, so the current and target values stay in the same range.
				yawAngle = Mathf.Repeat(yawAngle, 360);
				yawAngleTarget = Mathf.Repeat(yawAngleTarget, 360);
			}
			// A NaN yaw ends the frame before the camera is moved.
			if (Single.IsNaN(yawAngle)) return;

			//movement for mouse wheel	-> (not useful here)
			if (Mathf.Abs(radius - radiusTarget) > interpolationCutRadius)
			{
				// Radius eases at the base class zoomSpeed, not smoothingSpeedAngle.
				radius = Mathf.Lerp(radius, radiusTarget, Time.deltaTime * zoomSpeed);
			}
			else
			{
				radius = radiusTarget;
			}

			//compute new position
			Quaternion rotation = Quaternion.Euler(-pitchAngle, yawAngle, 0);
			// Offset from anchor to camera. Pitch is negated, so a positive pitch lifts the camera
			// above the anchor. Pitch 0, yaw 0 and radius 5 give (0,0,5).
			direction = rotation * Vector3.forward * radius;

			// Runs before the position is set, so the camera uses this frame's anchorPosition.
			interpolateAnchorPosition();

			//set position and lookat on anchorpoint
			theCamera.transform.position = anchorPosition + direction;
			// LookRotation needs a non-zero vector, so a zero radius leaves the rotation
			// unchanged.
			if (direction != Vector3.zero)
			{
				theCamera.transform.rotation = Quaternion.LookRotation(-direction);
			}
		}
		protected void limitPitch()
		{
			if (pitchAngleTarget > pitchMaxAngle)
			{
				pitchAngleTarget = pitchMaxAngle;
			}
			else if (pitchAngleTarget < pitchMinAngle)
			{
				pitchAngleTarget = pitchMinAngle;
			}
		}
		#endregion
		#region public
		/// <summary>
		/// Core setter that every public overload ends in; it sets targets and offsets, and Update
		/// does the moving.
		/// </summary>
		protected void changeCamera(
			float pitch, float yaw, float distance, float horiztontalRotationOffset
			, float verticalRotationOffset
			, Vector3? lookAtPosition = null
			, bool immediateChange = false)
		{
			TimeoutController timeoutController = gameObject.GetComponent<TimeoutController>();
			// Auto mode is stopped unless a TimeoutController on this GameObject reports
			// isIdleTriggered.
			if (timeoutController == null || !timeoutController.isIdleTriggered)
			{
				autoMode = false;
			}

			if (lookAtPosition != null)
			{
				anchorPositionTarget = lookAtPosition.Value;
			}
			pitchAngleTarget = pitch;

			//check for angle diffenrence to avoid unnessary spins
			if (yawAngleTarget != yaw)
			{
				// Picks the target yaw that gives the shorter turn. With target 10 and yaw 350,
				// DeltaAngle is -20, so the target becomes -10, a 20 degree turn instead of 340.
				// With target 350 and yaw 10, the target becomes 370.
				bool dir = Mathf.Round(Mathf.DeltaAngle(yawAngleTarget, yaw)) < 0;
				if (dir && (yawAngleTarget) < 180 && (yawAngleTarget) < yaw)
				{
					yawAngleTarget = (yaw) - 360;
				}
				else if (!dir && (yawAngleTarget) > 180 && (yawAngleTarget) > yaw)
				{
					yawAngleTarget = (yaw) + 360;
				}
				else
				{
					yawAngleTarget = yaw;
				}
			}
			// A zero or negative distance keeps the current radiusTarget.
			if (distance > 0)
			{
				radiusTarget = distance;
			}
			this.horiztontalRotationOffset = horiztontalRotationOffset;
			this.verticalRotationOffset = verticalRotationOffset;
			if (immediateChange)
			{
				instantCameraMoving();
			}
		}
		/// <summary>
		/// Takes pitch and pitch limits from camdef, and a Fixed camera type disables interaction.
		/// Yaw stays at the current target unless the transform has a rotation and useRotation is
		/// set. A non-zero RotOffset replaces the offset argument, and the vertical offset is kept.
		/// </summary>
		public override void changeCamera(NodeCamera camdef, float offset = 0.0f, bool useRotation = false, bool immediateChange = false)
		{
			Vector3? newTargetPoint = null;
			float newPitchAngle;
			float newYawAngle = yawAngleTarget;
			float dist = camdef.Distance;
			newPitchAngle = camdef.Angle;
			pitchMinAngle = camdef.MinAngle;
			pitchMaxAngle = camdef.MaxAngle;
			if (camdef.CamType == NodeCamera.CameraType.Fixed)
				interactable = false;
			else
				interactable = true;

			if (camdef.hasTransform())
			{

				newTargetPoint = camdef.Transform.Position;
				if (camdef.Transform.Rotation != null && useRotation)
				{
					newYawAngle = camdef.Transform.Rotation.Value.eulerAngles.y;
				}
			}
			if (camdef.RotOffset != 0)
			{
				offset = camdef.RotOffset;
			}
			changeCamera(newPitchAngle, newYawAngle, dist, offset , verticalRotationOffset, newTargetPoint, immediateChange);
		}
		/// <summary>
		/// change cameras attributes with transforms
		/// </summary>
		/// <param name="pitch">pitch angle.</param>
		/// <param name="yaw">yaw angle.</param>
		/// <param name="distance">distance.</param>
		public void changeCamera(float pitch, float yaw, float distance, bool immediateChange = false)
		{
			// Keeps the current anchor and both rotation offsets.
			changeCamera(pitch, yaw, distance, horiztontalRotationOffset, verticalRotationOffset, null, immediateChange);
		}

		public void changeCamera(float pitch, float yaw, float distance, Vector3 lookAtPosition, float horiztontalRotationOffset, float verticalRotationOffset, float minPitch, float maxPitch, bool immediateChange = false)
		{
			// The new limits are applied to the target by limitPitch in the next Update, not here.
			pitchMinAngle = minPitch;
			pitchMaxAngle = maxPitch;
			changeCamera(pitch, yaw, distance, horiztontalRotationOffset, verticalRotationOffset, lookAtPosition, immediateChange);
		}
		#endregion
		#region mobile input
		public override void pointerDown()
		{
			base.pointerDown();
			// Both pointer events stop auto mode and reset yawDelta, so yawDelta covers a single
			// drag.
			autoMode = false;
			yawDelta = 0;
		}
		public override void pointerUp()
		{
			base.pointerUp();
			autoMode = false;
			yawDelta = 0;
		}
		#endregion
		#region helper
		/// <summary>
		/// map the current target values to current values
		/// </summary>
		public override void instantCameraMoving()
		{
			yawAngle = yawAngleTarget;
			pitchAngle = pitchAngleTarget;
			radius = radiusTarget;

			//compute new position
			Quaternion rotation = Quaternion.Euler(-pitchAngle, yawAngle, 0);
			// Only the position is set here; the rotation follows from LookRotation in the next
			// Update.
			direction = rotation * Vector3.forward * radius;

			anchorPosition = anchorPositionTarget;
			theCamera.transform.position = anchorPosition + direction;
		}
		public void startAutoOrbitMode()
		{
			autoMode = true;
		}
		public void stopAutoOrbitMode()
		{
			autoMode = false;
		}

		[Obsolete]
		public void moveView(float offset)
		{
			horiztontalRotationOffset = offset;
		}
		public override bool zoom(float dist)
		{
			// Update eases toward this radius; the call always returns true.
			radiusTarget = dist;
			return true;
		}

		public override bool zoomFoV(float fieldOfView)
		{
			theCamera.fieldOfView = fieldOfView;

			// The field of view is copied to each additional camera so they all match.
			foreach (var cam in additionalCameras)
			{
				cam.fieldOfView = fieldOfView;
			}
			return true;
		}
		#endregion
	}
}
