/*
 * Links the button on the same GameObject to a ButtonGroup: setup adds it, OnDestroy removes it so
 * the group keeps no destroyed entry, and triggerInteraction applies the group's mode.
 */
namespace Dradato.Unity.UI.Buttons.Handler {

	using UnityEngine;
	using UnityEngine.EventSystems;
	using UnityEngine.UI;
	
	public class DefaultButtonGroupHandler : AbstractInteractionHandler {
	
		protected ButtonGroup btnGroup;
        protected AbstractExtendedButton button;

		protected override void Awake(){
			base.Awake();
			button = this.gameObject.GetComponent<AbstractExtendedButton>();
		}

		protected override void OnDestroy(){
			if(btnGroup != null){
				btnGroup.removeButton(button);
			}
			base.OnDestroy();
		}

		public void setup(ButtonGroup group){
			this.btnGroup = group;
			btnGroup.addButton(button);
		}

		public override void triggerInteraction(){
			if(btnGroup == null){
				Dradato.Unity.Debugging.UnityLogger.Instance.error("DefaultButtonGroupHandler has no ButtonGroup assigned.");
				return;
			}
			if(btnGroup.isRadio()){
				button.setSelected(true);
				btnGroup.deselectOtherButtons(button);
			} else if(btnGroup.isRadioOrNone()) {
				// Toggles, and clears the others only when the button ended up selected, so the
				// group may end with none selected.
				button.setSelected(!button.IsSelected);
				if(button.IsSelected){
					btnGroup.deselectOtherButtons(button);
				}
			} else{
				button.setSelected(!button.IsSelected);
			}
		}
		
	}
}
