/*
 * Spins an object about its vertical axis in response to drags that begin on a control panel,
 * easing its angle toward a target. Pointer down and pointer up entries added to the panel's
 * EventTrigger switch swipe reading on and off. While a swipe is on, OnGUI stores the latest mouse
 * or single-touch movement, and Update folds it into angleTarget, lerps angle toward it and writes
 * the rotation. Vertical movement can also drive the pitch target of a ShowRoomOrbit found in the
 * scene, and three bool fields can be set from config through the parametrizable base.
 */
using System;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.EventSystems;
using Dradato.Unity.Scene.Cam;
using Dradato.Unity.Debugging;
using ZenmeTra.XML.Common;
using ZenmeTra.XML.Config;

namespace Dradato.Unity.Components {
	public class ObjectRotation : AbstractParametrizableComponent {

		#region public variables
	
			private bool autoMode = false;
			private Quaternion startRotation;
			public bool resetRotationOnEnable=true;

			public bool invertRotation;

			public bool useOrbitPitch=false;
			
			[Tooltip("Timebased Roation, Angles in seconds")]
			[Range(-90f, 90f)]
			public float autoModeSpeed = 30f;
			public float rotationSpeedMouse=1f;
			public float rotationSpeedTouch=1f;
			[Header("Angles:")]
			[Tooltip("current value between 0 and 360 degrees")]
			public float angle=0f;
			[Header("Interpolation:")]
			[Tooltip("smoothing lerp multiplier to interpolate to target value for angles")]
			public float smoothingSpeedAngle=1f;
			[Tooltip("target angle after interpolation is done")]
			public float angleTarget=0f;
			[Tooltip("stops lerp smoothing at this point")]
			public float interpolationCutAngle = 0.1f;
			public float angleDelta = 0f;
			
			protected bool swipeStarted;
			protected float inputdeltaX;
			protected float inputdeltaY;
			protected ShowRoomOrbit orbit;

		#endregion

		#region private variables
		
			public EventTrigger controlPanelTrigger;
			private EventTrigger.Entry entryUp;
			private EventTrigger.Entry entryDown;
		#endregion 

		#region AbstractParametrizable implementation

			private static List<ParamNameTypePair> allowedParams;
			public override List<ParamNameTypePair> AllowedParams { get { return allowedParams; } }

			/// <summary>
			/// Fills the list once per type, naming the bool fields that parametrize may set by
			/// reflection.
			/// </summary>
			static ObjectRotation(){
				if(allowedParams==null){
					allowedParams = new List<ParamNameTypePair>();
					allowedParams.Add(new ParamNameTypePair("resetRotationOnEnable", "bool"));
					allowedParams.Add(new ParamNameTypePair("invertRotation", "bool"));
					allowedParams.Add(new ParamNameTypePair("useOrbitPitch", "bool"));
				}
			}
			#endregion


			#region Unity Lifecycle
			protected void Awake(){
				this.orbit = FindObjectOfType<ShowRoomOrbit>();
				// OnEnable restores the rotation captured here, which is the object's rotation
				// when it first awakens.
				this.startRotation = this.gameObject.transform.rotation;
			}
			
			
			protected void Start(){
				if (this.controlPanelTrigger == null) {
					// When no trigger is assigned, the panel is looked up by this absolute scene
					// path. If none is found, no pointer listeners are added.
					GameObject cont = GameObject.Find ("/CameraControlCanvas/ControlPanel");
					if(cont!=null){
						this.controlPanelTrigger = cont.GetComponent<EventTrigger>();
					}
				}

				if(XMLConfig.IsAvailable){
					// The config values multiply the speeds rather than replace them, so inspector
					// values act as base values.
					rotationSpeedTouch *= XMLConfig.Instance.Input.DragSpeedMultiplierTouch;
					rotationSpeedMouse *= XMLConfig.Instance.Input.DragSpeedMultiplier;
				}

				if (this.controlPanelTrigger==null) {return;}

				// Events on ControlPanel
				entryUp = new EventTrigger.Entry();
				entryUp.eventID = EventTriggerType.PointerUp;
				entryUp.callback.AddListener((eventData) => { pointerUp(); } ) ;
				controlPanelTrigger.triggers.Add(entryUp);

				entryDown = new EventTrigger.Entry();
				entryDown.eventID = EventTriggerType.PointerDown;
				entryDown.callback.AddListener((eventData) => { pointerDown(); } ) ;
				controlPanelTrigger.triggers.Add(entryDown);
			}
	
			
			/// <summary>
			/// This function is called when the object becomes enabled and active.
			/// </summary>
			protected void OnEnable(){
				// Target and current angle are both set to the start yaw and the delta is cleared,
				// so no easing runs after re-enabling.
				if(this.resetRotationOnEnable){
					this.gameObject.transform.rotation = this.startRotation;
					this.angleTarget = this.startRotation.eulerAngles.y;
					this.angle = this.angleTarget;
					this.angleDelta = 0;
				}
				
				// Pitch needs an orbit; without one, the option is turned off for this component
				// and an error is logged.
				if(this.useOrbitPitch && this.orbit==null){
					UnityLogger.Instance.error("ObjectRotation - you cannot use Orbit Pitch. No ShowRoomOrbit found!");
					this.useOrbitPitch = false;
				}
			}

			
			protected void OnGUI() {
				
				// OnGUI can run several times per frame, and each call overwrites the stored
				// deltas, so Update sees the latest reading.
				this.updateStandaloneInput();
			}
			
			
			protected void Update() {
				if(!this.autoMode && this.swipeStarted){
				
					if(this.invertRotation){
						// A positive x movement turns the target the opposite way unless
						// invertRotation is set. angleDelta tracks the same sum since the last
						// pointer down or up.
						this.angleTarget += this.inputdeltaX;
					} else {
						this.angleTarget -= this.inputdeltaX;
					}
					
					if(this.invertRotation){
						this.angleDelta += this.inputdeltaX;
					} else {
						this.angleDelta -= this.inputdeltaX;
					}

					if(useOrbitPitch){
						this.orbit.pitchAngleTarget -= this.inputdeltaY;
					}

					this.inputdeltaX = 0;
					this.inputdeltaY = 0;
				}	
				
				if(autoMode){
					angleTarget += autoModeSpeed * Time.deltaTime;
					angle += autoModeSpeed * Time.deltaTime;
				}	else {	
					// Each frame, angle covers the fraction deltaTime × smoothingSpeedAngle of the
					// remaining gap. Going from 0 toward 90 with speed 1 at 0.02 s per frame, it
					// advances 1.8°. Once within interpolationCutAngle, it snaps to the target.
					if(Mathf.Abs(this.angle-this.angleTarget)>this.interpolationCutAngle){
						this.angle = Mathf.Lerp(this.angle, this.angleTarget, Time.deltaTime * this.smoothingSpeedAngle);
					} else {
						this.angle = this.angleTarget;
					}
				}

				this.gameObject.transform.rotation = Quaternion.Euler (0, this.angle, 0);				
	
				// Wrapping happens after the rotation is applied, and Euler yaws of 370 and 10
				// look the same, so the object does not visibly jump. For example, angle 365 and
				// target 370 become 5 and 10.
				if (this.angle>360f || this.angle<0f) {
					this.angle=Mathf.Repeat(this.angle, 360f);
					this.angleTarget=Mathf.Repeat(this.angleTarget, 360f);
				}
				
			}
			
			
			protected void OnDisable(){}
		

			/// <summary>
			/// This function is called when the MonoBehaviour will be destroyed.
			/// </summary>
			protected void OnDestroy(){
				if (this.controlPanelTrigger == null) {
					return;
				}
				
				// Removing the entries stops the panel from invoking callbacks on this destroyed
				// component.
				controlPanelTrigger.triggers.Remove (this.entryDown);
				controlPanelTrigger.triggers.Remove (this.entryUp);
			}


			public override void parametrize(AbstractParametrizableClass apc){
				base.parametrize(apc);
			}
		#endregion

	
		
		#region private methods
			
			///
			/// Standalone (no Editor) (PC) Input handling
			/// a pointer button must be pressed (swipe started) for input to be read 
			protected void updateStandaloneInput() {

				if (this.swipeStarted) {
					if(Input.touchCount == 1){
						// Touch takes priority over the mouse; pixel deltas and mouse axis values
						// are scaled by separate speeds.
						this.inputdeltaX = Input.GetTouch(0).deltaPosition.x * this.rotationSpeedTouch;
						if(this.useOrbitPitch){
							this.inputdeltaY = Input.GetTouch(0).deltaPosition.y * this.rotationSpeedTouch;
						}
					} else if (Input.GetMouseButton (0)) {
						this.inputdeltaX = Input.GetAxis ("Mouse X") * rotationSpeedMouse;
						if(this.useOrbitPitch){
							this.inputdeltaY = Input.GetAxis ("Mouse Y") * rotationSpeedMouse;
						}
					}
				}
			}
		
	
			/// 
			/// Mobile Input handling
			/// a pointer button must be pressed (swipe started) for input to be read 
			protected void updateMobileInput() {
				if (this.swipeStarted) {
					if(Input.touchCount == 1){
						this.inputdeltaX = Input.GetTouch(0).deltaPosition.x * rotationSpeedTouch;	
						if(this.useOrbitPitch){
							this.inputdeltaY = Input.GetTouch(0).deltaPosition.y * this.rotationSpeedTouch;
						}
					}
				}
			}
	
		#endregion
		

		#region public methods
			
			public void pointerDown(){
				this.swipeStarted=true;
				this.autoMode = false;
				this.angleDelta = 0f;
			}
			
			public void pointerUp(){
				this.swipeStarted = false;
				this.autoMode = false;
				
				this.angleDelta = 0f;
				this.inputdeltaX = 0;
			}
		#endregion 
	}
	
}
