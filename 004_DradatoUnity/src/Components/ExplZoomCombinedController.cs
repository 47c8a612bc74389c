using UnityEngine;
using Dradato.Unity.Scene.Cam;

namespace Dradato.Unity.Components {
	public class ExplZoomCombinedController : ExplosionController {

		public const float DEFAULT_ZOOM_VALUE = 60f;
		protected bool isExplosionMode=true;
		public bool IsExplosionMode{
			get{ return this.isExplosionMode; }
			set{ this.isExplosionMode=value; }
		}

        protected float currentZoomValue = DEFAULT_ZOOM_VALUE;
        public float CurrentZoomValue
        {
            get { return this.currentZoomValue; }
            set { this.currentZoomValue = value; }
        }

		protected float minFoV=60f;
		public float MinFoV{
			get{ return this.minFoV; }
			set{ this.minFoV=value; }
		}
		protected float maxFoV=60f;
		public float MaxFoV{
			get{ return this.maxFoV; }
			set{ this.maxFoV=value; }
		}

		#region Unity lifecycle
			protected override void Update () {
				if(!BlendController.Instance.Ready){
					if(animator != null && animator.speed>0f){
						animator.speed=0f;
					}
					return;
				}

				this.interactable = this.isExplosionMode;

				base.Update(); // spin explosion animation

				if(!this.isExplosionMode){ 
					currentZoomValue = calculateZoomValue(currentZoomValue);
					sceneCameraBehaviour.zoomFoV(currentZoomValue*(this.maxFoV-this.minFoV) + this.minFoV); // zoom camera back and forth
				}
				
			}
		#endregion

		/// <summary>
		/// Calculates the zoom value.
		/// </summary>
		/// <returns na new zoom value calculated from current input (mouse and touch)
		/// <param name="currentValue">Current current zoom value.</param>
		protected float calculateZoomValue(float currentValue){
			float newVal = currentValue;
			if(Input.GetAxis("Mouse ScrollWheel")>0){
				newVal=currentValue-this.scrollSpeed*0.1f;
			}else if(Input.GetAxis("Mouse ScrollWheel")<0){
				newVal=currentValue+this.scrollSpeed*0.1f;
			}else if(Input.touchCount<2){
				this.startAnimationTime = currentValue;
				this.distanceFirstTouch = 0f;
			} else if(Input.touchCount==2){
				this.touch0 = Input.GetTouch(0).position;
				this.touch1 = Input.GetTouch(1).position;
				
				// set minimum distance of fingers so that first discrete incrementing is based on first value of difference
				// and not distance between the two touches
				if(Input.GetTouch(1).phase==TouchPhase.Began && Vector2.Distance(this.touch0, this.touch1) >= this.minDifference){
					this.distanceFirstTouch = Vector2.Distance(this.touch0, this.touch1);
				}
				
				this.difference = Vector2.Distance(this.touch0, this.touch1);
				
				// Toleranz, um ungewolltes Zoomen zu erschweren
				if(this.difference < this.touchTolerance){
					return currentValue;
				}
				
				this.currentDistance = difference;
				
				if(this.distanceFirstTouch >= this.minDifference){ // zoom based on difference to first value of difference
					
					if((this.maxDifference+this.distanceFirstTouch)*(1-this.startAnimationTime)> Screen.width){
						this.maxDifference = Screen.width - this.distanceFirstTouch;
					} else {
						this.maxDifference = Screen.width/4;
					}
					//correction
					if(this.distanceFirstTouch>maxDifference && (this.distanceFirstTouch-this.maxDifference)*this.startAnimationTime < this.minDifference){
						this.maxDifference = this.distanceFirstTouch-this.minDifference;
					}
					
					newVal = this.startAnimationTime - (this.currentDistance - this.distanceFirstTouch) / maxDifference;
				}
			}
			
			if(newVal > 1.0f){
				newVal = 1.0f;
			}
			if(newVal < 0.0f){
				newVal = 0.0f;
			}
			return newVal;
		}
		
		public void resetZoom(){
			this.sceneCameraBehaviour.zoomFoV(this.maxFoV);
			this.currentZoomValue = 1f;
		}
	}
}
