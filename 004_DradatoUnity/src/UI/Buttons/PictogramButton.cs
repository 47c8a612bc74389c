/*
 * Button whose child named "Pictogram" holds an Image; Awake registers it for press scaling and
 * takes its sprite when none is set, and every Update writes pictogramImage and pictogramColor
 * back onto it.
 */
using UnityEngine;
using UnityEngine.UI;


namespace Dradato.Unity.UI.Buttons {
	public class PictogramButton : AbstractExtendedButton {
	
		[Header("Pictogram:")]
		public Sprite pictogramImage;
		public Color pictogramColor = Color.black;
	
		private Image componentPictogram;
		
		public Image ComponentPictogram {
			get{return this.componentPictogram;}
		}
		
		protected override void Awake(){
			base.Awake();
			Transform t = gameObject.transform.Find("Pictogram");
			if(t == null){
				Dradato.Unity.Debugging.UnityLogger.editorError("there is no GameObject named 'Pictogram' as child on "+gameObject.name);
				return;
			}
			addToDefaultMouseDownScale(t.GetComponent<RectTransform>());
		
			if(componentPictogram == null){
				componentPictogram = t.GetComponent<Image>();
			}
			// Only the sprite falls back; pictogramColor always overrides the Image's colour.
			if(pictogramImage == null){
				pictogramImage = componentPictogram.sprite;
			}
		}
        
        protected override void Update(){
			base.Update();
			
			componentPictogram.sprite = pictogramImage;
			componentPictogram.color = pictogramColor;
		}
		
	}
}
