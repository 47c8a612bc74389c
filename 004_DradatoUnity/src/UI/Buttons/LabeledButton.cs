/*
 * Button whose child named "Label" holds a Text; Awake registers that child for press scaling and
 * fills empty inspector fields from it, and every Update copies text, colour, font and size back
 * onto it so the inspector values win.
 */
using UnityEngine;
using UnityEngine.UI;

namespace Dradato.Unity.UI.Buttons {
	public class LabeledButton : AbstractExtendedButton {
	
		[Range(0, 300)]
		public int labelSize = 14;
		public Color labelColor = Color.black;
		[Header ("Label")]
		public Font labelFont;
		[TextArea(3, 3)]
		public string labelText;
	
		protected Text componentLabel;

		public Text ComponentLabel {
			get{return this.componentLabel;}
		}

		protected override void Awake(){
			base.Awake();
			Transform t = gameObject.transform.Find("Label");
			// Without a Label child the method stops before componentLabel is set.
			if(t == null){
				Dradato.Unity.Debugging.UnityLogger.editorError("there is no GameObject named 'Label' as child on "+gameObject.name);
				return;
			}
			addToDefaultMouseDownScale(t.GetComponent<RectTransform>());
		
			if(componentLabel == null){
				componentLabel = t.GetComponent<Text>();
			}
			// A missing font or empty text falls back to the Text's current value, keeping what
			// the prefab already shows.
			if(labelFont == null){
				labelFont = componentLabel.font;
			}
			if(string.IsNullOrEmpty(labelText)){
				labelText = componentLabel.text;
			}
		}
	
		protected override void Update(){
			base.Update();
		
			componentLabel.text = labelText;
			componentLabel.color = labelColor;
			componentLabel.font = labelFont;
			componentLabel.fontSize = labelSize;
		}

	}
}
