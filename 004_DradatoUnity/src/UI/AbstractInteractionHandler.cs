namespace Dradato.Unity.UI {

	using UnityEngine;
	using Dradato.Unity.UI.Buttons;

	/// <summary>
	/// Base of the handlers that sit beside a button: joins the button's Interaction event to
	/// triggerInteraction when it wakes, and leaves it when it is destroyed.
	/// </summary>
	public abstract class AbstractInteractionHandler : MonoBehaviour, IInteractionHandler {

		private AbstractExtendedButton source;

		protected virtual void Awake() {
			source = GetComponent<AbstractExtendedButton>();
			if(source != null){
				source.Interaction.AddListener(triggerInteraction);
			}
		}

		protected virtual void OnDestroy() {
			if(source != null){
				source.Interaction.RemoveListener(triggerInteraction);
			}
		}

		public abstract void triggerInteraction();
	}
}
