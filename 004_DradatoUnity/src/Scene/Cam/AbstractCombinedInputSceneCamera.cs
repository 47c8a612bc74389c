using Dradato.Unity.Model.Common;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;
using ZenmeTra.XML.Config;

namespace Dradato.Unity.Scene.Cam
{
	/// <summary>
	/// scene camera turned by mouse and touch drags (combined input)
	/// a drag lasts from pointerDown to pointerUp; meanwhile the mouse or single touch movement of each frame
	/// is put into inputdeltaX/inputdeltaY for the subclass
	/// </summary>
	public abstract class AbstractCombinedInputSceneCamera : AbstractSceneCameraBehaviour
	{
		[Header("Combined Input:")]
		public bool interactable = true;
		[Tooltip("drag speed, multiplied by the config's drag speed")]
		public float dragSpeedMouse = 1f;
		public float dragSpeedTouch = 1f;
		[Tooltip("smoothing lerp multiplier for the distance")]
		public float zoomSpeed = 1f;
		[Tooltip("smoothing lerp multiplier to move the anchor to its target")]
		public float anchorSpeed = 1f;
		[Tooltip("look-at point")]
		public Vector3 anchorPositionTarget;
		public Vector3 anchorPosition;
		public float horiztontalRotationOffset;
		public float verticalRotationOffset;
		protected Camera theCamera;
		protected IEnumerable<Camera> additionalCameras;
		protected bool dragging;
		protected float inputdeltaX;
		protected float inputdeltaY;

		/// <summary>
		/// the first camera on this object or its children is the scene camera, the others follow its field of view
		/// </summary>
		protected virtual void Awake()
		{
			Camera[] cameras = GetComponentsInChildren<Camera>();
			theCamera = cameras[0];
			additionalCameras = cameras.Skip(1);
			anchorPosition = anchorPositionTarget;
		}
		protected virtual void Start()
		{
			if (XMLConfig.IsAvailable)
			{
				dragSpeedMouse *= XMLConfig.Instance.Input.DragSpeedMultiplier;
				dragSpeedTouch *= XMLConfig.Instance.Input.DragSpeedMultiplierTouch;
			}
		}
		protected virtual void Update()
		{
			if (!dragging || !interactable) return;
			if (Input.touchCount == 1)
			{
				inputdeltaX = Input.GetTouch(0).deltaPosition.x * dragSpeedTouch;
				inputdeltaY = Input.GetTouch(0).deltaPosition.y * dragSpeedTouch;
			}
			else if (Input.GetMouseButton(0))
			{
				inputdeltaX = Input.GetAxis("Mouse X") * dragSpeedMouse;
				inputdeltaY = Input.GetAxis("Mouse Y") * dragSpeedMouse;
			}
		}
		/// <summary>
		/// after the subclass has aimed the camera: turns the view by the horizontal offset about the camera's up axis
		/// and by the vertical offset about its right axis
		/// </summary>
		protected virtual void LateUpdate()
		{
			theCamera.transform.rotation *= Quaternion.Euler(verticalRotationOffset, horiztontalRotationOffset, 0);
		}
		public virtual void pointerDown()
		{
			dragging = interactable;
		}
		public virtual void pointerUp()
		{
			dragging = false;
			inputdeltaX = 0;
			inputdeltaY = 0;
		}
		protected void interpolateAnchorPosition()
		{
			anchorPosition = Vector3.Lerp(anchorPosition, anchorPositionTarget, Time.deltaTime * anchorSpeed);
		}
		public abstract void changeCamera(NodeCamera camdef, float offset = 0f, bool useRotation = false, bool immediateChange = false);
		/// <summary>
		/// map the current target values to current values
		/// </summary>
		public abstract void instantCameraMoving();
	}
}
