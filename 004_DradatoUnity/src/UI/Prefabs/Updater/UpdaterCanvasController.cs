/*
 * Persistent updater window. The first instance becomes the static Instance and survives scene
 * loads, and any later copy destroys itself. The window starts hidden, and show, hide and toggle
 * switch the window and the updater component's enabled state together.
 */
using UnityEngine;
using UnityEngine.UI;
 

namespace Dradato.Unity.UI.Prefabs.Updater
{
    public class UpdaterCanvasController : MonoBehaviour
    {
        // Properties:
        private static UpdaterCanvasController instance = null;
        public static UpdaterCanvasController Instance   { get { return instance; } }

        private string headlineAppendix = "";
        /// <summary>
        /// Setting the appendix redraws the headline at once.
        /// </summary>
        public string HeadlineAppendix   {
            set {
                headlineAppendix = value;
                updateHeadline();
            }
        }

        // Inspector Variables:
        public Button cancelBtn = null;

        [Header("Panel:")]
        public Text headlineLabel = null;

        public InAppUpdater updater = null;

        // Unity related Methods:    
        protected virtual void Awake() {
            if(instance == null)
            {
                instance = this;
                DontDestroyOnLoad(gameObject);
                updateHeadline();                
            }
            else
            {
                Destroy(gameObject);
            }
        }

        protected virtual void Start(){
            hide();
        }
           

        protected void updateHeadline()
        {
            if(headlineLabel != null)
            {
                // The appendix follows the version directly, so it needs its own leading space.
                headlineLabel.text = "<b>UPDATER - Unity TELTELIO - "+ Application.productName + "</b> v."+ Application.version + headlineAppendix;
            }
        }

        public void toggle()
        {
            // activeInHierarchy is also false when a parent is inactive, and in that case toggle
            // shows the window.
            if(gameObject.activeInHierarchy) hide();
            else show();
        }

        public virtual void show()
        {
            gameObject.SetActive(true);
            
            if(updater != null) updater.enabled = true;
        }

        public virtual void hide()
        {
            gameObject.SetActive(false);            

            if(updater != null) updater.enabled = false;
        }
        


    }

}
