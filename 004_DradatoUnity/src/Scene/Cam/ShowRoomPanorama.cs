/*
 * Turns the camera in place at an anchor point for panorama views. Each Update adds drag deltas to
 * the target angles and clamps pitch, and clamps yaw when yaw limits are set. It eases the current
 * angles toward the targets, sets the rotation from them, and puts the camera at the interpolated
 * anchor. There is no orbit radius, so zoom and zoomFoV do nothing. The changeCamera overloads set
 * limits and offsets, then end in the one that takes pitch, yaw and position.
 */
using Dradato.Unity.EditorAttributes;
using Dradato.Unity.Model.Common;
using System;
using UnityEngine;

namespace Dradato.Unity.Scene.Cam
{
	/// <summary>
	/// scene camera for showroom panorama views
	/// used by 3D teaser, showroom 3rd, product showrooms
	/// </summary>
	public class ShowRoomPanorama : AbstractCombinedInputSceneCamera
	{
		[Header("Show Room Panorama:")]
		[Header("Pitch Axis:")]
		[ReadOnlyInspector, Tooltip("current value between 0 and 360 degrees")]
		public float pitchAngle = 0;
		[ReadOnlyInspector, Tooltip("target angle after interpolation is done")]
		public float pitchAngleTarget = 0;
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
		[Range(-180, 180)]
		public float yawMinAngle = 0;
		[Range(-180, 180)]
		public float yawMaxAngle = 0;

		[Header("Interpolation:")]
		[Tooltip("smoothing lerp multiplier to interpolate to target value for angles")]
		public float smoothingSpeedAngle = 1f;
		[Tooltip("stops lerp smoothing at this point")]
		public float interpolationCutAngle = 0.1f;
		[Tooltip("stops radius movement smoothing at this distance")]
		public float interpolationCutRadius = 0.001f;

		private Quaternion currentRotation;
		private Quaternion targetRotation;


		#region runtime
		protected override void Update()
		{
			base.Update();
			//check drag
			if (dragging)
			{
				// Pitch uses the opposite sign from ShowRoomOrbit: here it goes straight into
				// Euler x, so a larger pitch tilts the view down.
				yawAngleTarget += inputdeltaX;
				pitchAngleTarget -= inputdeltaY;
				yawDelta += inputdeltaX;
				inputdeltaX = 0;
				inputdeltaY = 0;
			}
			limitAngles();
			//camera rotation
			if (Mathf.Abs(yawAngle - yawAngleTarget) > interpolationCutAngle)
			{
				// Same easing as the orbit camera: a fraction of the gap per frame, then a snap
				// within interpolationCutAngle. Yaw is never wrapped here.
				yawAngle = Mathf.Lerp(yawAngle, yawAngleTarget, Time.deltaTime * smoothingSpeedAngle);
			}
			else
			{
				yawAngle = yawAngleTarget;
			}
			//camera rotation
			if (Mathf.Abs(pitchAngle - pitchAngleTarget) > interpolationCutAngle)
			{
				pitchAngle = Mathf.Lerp(pitchAngle, pitchAngleTarget, Time.deltaTime * smoothingSpeedAngle);
			}
			else
			{
				pitchAngle = pitchAngleTarget;
			}
			// Rotation the camera object 
			theCamera.transform.rotation = Quaternion.Euler(pitchAngle, yawAngle, 0);

			//move to targePosition
			interpolateAnchorPosition();

			// Position the camera object on VR halo
			theCamera.transform.position = anchorPosition;
		}
		protected void limitAngles()
		{
			if (pitchAngleTarget > pitchMaxAngle)
			{
				pitchAngleTarget = pitchMaxAngle;
			}
			else if (pitchAngleTarget < pitchMinAngle)
			{
				pitchAngleTarget = pitchMinAngle;
			}

			// Yaw limits of 0 and 0 mean no yaw limit. Any other pair clamps the target, for
			// example -45..45.
			if (yawMaxAngle != 0 || yawMinAngle != 0)
			{
				if (yawAngleTarget > yawMaxAngle)
				{
					yawAngleTarget = yawMaxAngle;
				}
				else if (yawAngleTarget < yawMinAngle)
				{
					yawAngleTarget = yawMinAngle;
				}
			}
		}
		#endregion
		#region public
		public void changeCamera(float pitch, float yaw, Vector3? position = null, bool immediateChange = false)
		{
			if (position != null)
			{
				anchorPositionTarget = position.Value;
			}
			pitchAngleTarget = pitch;
			// Yaw is set directly, with no shortest-turn adjustment.
			yawAngleTarget = yaw;
			if (immediateChange)
			{
				instantCameraMoving();
			}
		}
		/// <summary>
		/// Copies the pitch and yaw limits from camdef. Yaw stays at the current target unless the
		/// transform has a rotation, and useRotation is not checked here. A non-zero RotOffset
		/// replaces the offset argument.
		/// </summary>
		public override void changeCamera(NodeCamera camdef, float offset = 0.0f, bool useRotation = false, bool immediateChange = false)
		{
			Vector3? newTargetPoint = null;
			float newPitchAngle;
			float newYawAngle = yawAngleTarget;
			newPitchAngle = camdef.Angle;
			pitchMinAngle = camdef.MinAngle;
			pitchMaxAngle = camdef.MaxAngle;
			yawMinAngle = camdef.YawMin;
			yawMaxAngle = camdef.YawMax;
			if (camdef.hasTransform())
			{
				newTargetPoint = camdef.Transform.Position;
				if (camdef.Transform.Rotation != null)
				{
					// DeltaAngle maps 0..360 into -180..180 to match the yaw limit range, so 270
					// becomes -90.
					newYawAngle = Mathf.DeltaAngle(0f, camdef.Transform.Rotation.Value.eulerAngles.y);
				}
			}
			if (camdef.RotOffset != 0)
			{
				offset = camdef.RotOffset;
			}
			// Set here because the overload called next takes no offset.
			horiztontalRotationOffset = offset;
			changeCamera(newPitchAngle, newYawAngle, newTargetPoint, immediateChange);
		}
		public void changeCamera(float pitch, float yaw, Vector3 position, float horiztontalRotationOffset, float verticalRotationOffset, float minPitch, float maxPitch, float minYaw, float maxYaw, bool immediateChange = false)
		{
			// Limits are stored first; they take effect when the next Update clamps the targets.
			pitchMinAngle = minPitch;
			pitchMaxAngle = maxPitch;
			yawMinAngle = minYaw;
			yawMaxAngle = maxYaw;
			this.horiztontalRotationOffset = horiztontalRotationOffset;
			this.verticalRotationOffset = verticalRotationOffset;
			changeCamera(pitch, yaw, position, immediateChange);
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

			anchorPosition = anchorPositionTarget;
			theCamera.transform.position = anchorPosition;
			// Unlike Update, this uses the targets directly, so the view jumps without easing.
			theCamera.transform.rotation = Quaternion.Euler(pitchAngleTarget, yawAngleTarget, 0);
		}

		/// <summary>
		/// Panorama has no radius, so zoom only reports success.
		/// </summary>
		public override bool zoom(float dist)
		{
			return true;
		}

		public override bool zoomFoV(float fieldOfView)
		{
			return true;
		}
		#endregion
	}
}
