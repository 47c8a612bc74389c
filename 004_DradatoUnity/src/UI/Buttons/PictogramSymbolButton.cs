/*
 * Button that shows a text symbol in a child named "Pictogram" holding a Text. Awake registers the
 * child for press scaling and fills a missing font or null symbol from it; Update copies symbol,
 * font and size onto it, and the updateBaseColors override colours it with the same disabled,
 * selected, normal priority as the background image.
 */
using System;
using UnityEngine;
using UnityEngine.Serialization;
using UnityEngine.UI;


namespace Dradato.Unity.UI.Buttons {
	public class PictogramSymbolButton : AbstractExtendedButton {
	
		[Range(0, 300)]
		public int symbolSize = 14;
		/// <summary>
		/// FormerlySerializedAs loads values saved under the old name symbolColor into this field.
		/// </summary>
		[FormerlySerializedAs("symbolColor")]
		[SerializeField]
		protected Color symbolNormalColor = Color.white;
		/// <summary>
		/// Kept for code that still uses the old name; hidden in the inspector.
		/// </summary>
		[Obsolete("use symbolNormalColor now")]
		[HideInInspector]
		public Color symbolColor = Color.white;
		[SerializeField]
		protected Color symbolSelectedColor = Color.grey;
		[SerializeField]
		protected Color symbolDisabledColor = Color.grey;
		[Header("Pictorgram Symbol:")]
		public Font symbolFont;
		public string symbol;
	
		protected Text componentSymbol;
		
		
		public Text ComponentSymbol {
			get{return this.componentSymbol;}
		}

		public Color SymbolNormalColor {
			get{return symbolNormalColor;}
			set{symbolNormalColor = value; updateBaseColors();}
		}
		
		public Color SymbolSelectedColor {
			get{return symbolSelectedColor;}
			set{symbolSelectedColor = value; updateBaseColors();}
		}
		
		public Color SymbolDisabledColor {
			get{return symbolDisabledColor;}
			set{symbolDisabledColor = value; updateBaseColors();}
		}

		
		protected override void Awake(){
			base.Awake();
			Transform t = gameObject.transform.Find("Pictogram");
			if(t == null){
				Dradato.Unity.Debugging.UnityLogger.editorError("there is no GameObject named 'Pictogram' as child on "+gameObject.name);
				return;
			}
			addToDefaultMouseDownScale(t.GetComponent<RectTransform>());
		
			if(componentSymbol == null){
				componentSymbol = t.GetComponent<Text>();
			}
			if(symbolFont == null){
				symbolFont = componentSymbol.font;
			}
			// Only null falls back, unlike LabeledButton: an empty symbol stays empty.
			if(symbol == null){
				symbol = componentSymbol.text;
			}
		}
        
        protected override void Update(){
			base.Update();
			
			componentSymbol.text = symbol;
			componentSymbol.font = symbolFont;
			componentSymbol.fontSize = symbolSize;
		}

		/// <summary>
		/// Runs from base Update every frame and from the colour setters, and needs componentSymbol
		/// to have been found in Awake.
		/// </summary>
		protected override void updateBaseColors(){
			base.updateBaseColors();
			if(!isInteractable){
				componentSymbol.color = symbolDisabledColor;
			}else if(isSelected){
				componentSymbol.color = symbolSelectedColor;
			}else{
				componentSymbol.color = symbolNormalColor;
			}
		}
	}
}
