/*
 * Button with a TextMeshPro label in a child named "Label"; Awake registers it for press scaling
 * and takes its text when labelText is empty, Update writes text and size onto it, and the
 * updateBaseColors override colours it.
 */
using UnityEngine;
using UnityEngine.UI;
using TMPro;

namespace Dradato.Unity.UI.Buttons {
	public class TextMeshProLabeledButton : AbstractExtendedButton {

		[Header ("Label")]
		[Range(0, 300)]
		public int labelSize = 14;
		public Color labelSelectedColor = Color.black;
		public Color labelNormalColor = Color.black;
		[TextArea(3, 3)]
		public string labelText;
		protected TextMeshProUGUI componentLabel;

		public TextMeshProUGUI ComponentLabel {
			get{ return componentLabel; }
		}

		protected override void Awake() {
			base.Awake();
			Transform labelTransform = gameObject.transform.Find("Label");
		
			if(labelTransform == null){
				Dradato.Unity.Debugging.UnityLogger.editorError("there is no GameObject named 'Label' as child on "+gameObject.name);
				return;
			}
			addToDefaultMouseDownScale(labelTransform.GetComponent<RectTransform>());
		
			if(componentLabel == null){
				componentLabel = labelTransform.GetComponent<TextMeshProUGUI>();
			}
			if(string.IsNullOrEmpty(labelText)){
				labelText = componentLabel.text;
			}
		}
		
		protected override void Update(){
			base.Update();
			
			componentLabel.text = labelText;
			componentLabel.fontSize = labelSize;
		}
		
		/// <summary>
		/// The label colour follows only isSelected, so a disabled button keeps its normal or
		/// selected label colour; the null check skips this until Awake has found the label.
		/// </summary>
		protected override void updateBaseColors(){
			base.updateBaseColors();
			if(componentLabel != null){
				if(isSelected){
					componentLabel.color = labelSelectedColor;
				}else{
					componentLabel.color = labelNormalColor;
				}
			}
		}

	}

}
