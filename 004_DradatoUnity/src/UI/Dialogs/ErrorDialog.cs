namespace Dradato.Unity.UI.Dialogs {

	using UnityEngine;
	using UnityEngine.UI;

	/// <summary>
	/// The dialog that shows a critical error: it hides itself when it wakes, and show() brings it
	/// back with the message given to setErrorMessage.
	/// </summary>
	public class ErrorDialog : MonoBehaviour {

		protected static ErrorDialog instance;

		public Text messageText;

		public static ErrorDialog Instance {
			get{ return instance; }
		}

		public static bool hasInstantiated() {
			return instance != null;
		}

		protected virtual void Awake() {
			instance = this;
			gameObject.SetActive(false);
		}

		public void show() {
			gameObject.SetActive(true);
		}

		public void setErrorMessage(string message) {
			messageText.text = message;
		}
	}
}
