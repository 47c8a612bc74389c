/*
 * Language picker button: on interaction it selects its own button, clears the rest of its group
 * and passes the locale code given to setup to ApplicationController.changeLanguage.
 */
namespace Dradato.Unity.UI.Buttons.Handler {

	using UnityEngine;
	using UnityEngine.EventSystems;
	using UnityEngine.UI;

	public class LanguageHandler : AbstractInteractionHandler {
		
		protected ButtonGroup btnGroup;
        protected AbstractExtendedButton button;
        protected string localeCode = "";

		public string LocaleCode {
			get {return localeCode;}
		}
	
		protected override void Awake() {
			base.Awake();
			button = this.gameObject.GetComponent<AbstractExtendedButton>();
		}
	
		protected override void OnDestroy() {
			if(btnGroup != null){
				btnGroup.removeButton(button);
			}
			base.OnDestroy();
		}

		public void setup(ButtonGroup group, string locale){
			this.btnGroup = group;
			btnGroup.addButton(button);
			this.localeCode = locale;
		}

		/// <summary>
		/// setup must have run first, since btnGroup is used here without a null check.
		/// </summary>
		public override void triggerInteraction(){
			button.setSelected(true);
			btnGroup.deselectOtherButtons(button);
			ApplicationController.Instance.changeLanguage(localeCode);
		}
		
	}
}
