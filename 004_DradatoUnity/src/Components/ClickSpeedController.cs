/*
 * Throttles clicks. After recogniceClick, IsClickAllowed reports false until cooldownTime seconds
 * of frame time have passed, which is about 30 frames at 60 fps for 0.5 s. The last instance to
 * run Awake becomes the static Instance.
 */
using UnityEngine;

namespace Dradato.Unity.Components {
	public class ClickSpeedController : MonoBehaviour {
		
		protected static ClickSpeedController instance;
		public static ClickSpeedController Instance {
			get{ return instance; }
		}
		
		[SerializeField] private float cooldownTime=0.5f; // in seconds
		private float clickCooldown;
		private bool isClickAllowed; // defines if a click event should be executed or not
	
		public bool IsClickAllowed {
			get{ return isClickAllowed; }
		}
		
		#region Unity lifecycle
		
			private void Awake() {
				instance = this;
			}
			
			private void Start () {
				clickCooldown = 0.0f;
			}
	
			private void Update () {
				
				if(clickCooldown>0.0f){
					clickCooldown-=Time.deltaTime;
					isClickAllowed=false;
				} else {
					clickCooldown=0.0f;
					isClickAllowed=true;
				}
			}
		#endregion
		
		public void recogniceClick(){
			clickCooldown=cooldownTime;
		}
	}
}
