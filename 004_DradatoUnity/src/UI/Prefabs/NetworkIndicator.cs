/*
 * Displays a network status badge built from four child Text elements: an icon background, an
 * attention backdrop, an exclamation mark and a label. Awake finds these children by name, gives
 * the three icon Texts the icon font and their glyph strings, and throws if the font or any child
 * is missing. OnGUI then sets the colours, the attention visibility and the label text from the
 * serialized state. It does this only while needsUpdate is set, and clears the flag afterwards.
 * Awake and Start both set the flag, so the first GUI pass paints the badge.
 */
using System;
using Dradato.Unity.EditorAttributes;
using UnityEngine;
using UnityEngine.UI;

namespace Dradato.Unity.UI.Prefabs
{
    public class NetworkIndicator : MonoBehaviour
    {
        /// <summary>
        /// Error is -1, so NoConnection is the enum's zero value and the state a new component
        /// starts in.
        /// </summary>
        public enum IndicatorState
        {
            Error           = -1,
            NoConnection    = 0,
            Connecting      = 1,
            Connected       = 2,
            Disconnecting   = 3
        }

        /// <summary>
        /// The state OnGUI renders; the switch reads no other state field.
        /// </summary>
        [SerializeField]
        [StateInspector]
        private IndicatorState indicatorState;

        [Header("Colors:")]
        public Color backgroundInactive = Color.gray;

        public Color backgroundActive = Color.white;

        public Color backgroundAttention = Color.red;

        /// <summary>
        /// The three glyph strings are written to the icon Texts only once, in Awake, so changing
        /// them later does not change the icons shown.
        /// </summary>
        public string iconBackground = "\ue902";

        public string iconAttentionBg = "\ue903";

        public string iconAttentionExclamationMark = "\ue906";

        /// <summary>
        /// Label strings are read on each repaint, so a change shows on the next repaint that runs
        /// with needsUpdate set.
        /// </summary>
        [Header("Label Text:")]
        public string lblConnecting     = "Connecting...";

        public string lblConnected      = "Connected";

        public string lblNoConnection   = "No Connection";

        public string lblNetError       = "NetError:";

        [Header("Icons:")]
        public Font iconFont;

        [Range(1, 10)]
        public float showErrorTime = 5.0f;
        
        private Text txtBackground;

        private Text txtAttentionBg;

        private Text txtAttentionExclamationMark;

        private Text txtLabel;

        private IndicatorState  nextIndicatorState;

        /// <summary>
        /// Set in Awake, Start and updateState and cleared by OnGUI after one repaint, so colours
        /// and text are not rewritten on every GUI event.
        /// </summary>
        private bool needsUpdate;

        private float currentErrorTime;

        public IndicatorState NextState
        {
            set
            {
                nextIndicatorState = value;
            }
        }

        protected virtual void Awake()
        {
            // Children are matched by exact GameObject name. If two share a name, the later one
            // found wins. Inactive children are skipped by this call, so an inactive Attention
            // object makes Awake throw.
            foreach (Text txt in GetComponentsInChildren<Text>())
            {
                if (txt.name.Equals("BgIcon"))
                {
                    txtBackground = txt;
                }
                if (txt.name.Equals("Attention"))
                {
                    txtAttentionBg = txt;
                }
                if (txt.name.Equals("ExclamationMark"))
                {
                    txtAttentionExclamationMark = txt;
                }
                if (txt.name.Equals("Label"))
                {
                    txtLabel = txt;
                }
            }
            // The font is checked before the children, so a prefab with both problems reports the
            // font first.
            if (iconFont == null)
            {
                throw new ArgumentNullException("iconFont");
            }
            if (txtBackground == null)
            {
                throw new System.ApplicationException("Prefab " + gameObject.name + " is broken. BgIcon not found!");
            }
            if (txtAttentionBg == null)
            {
                throw new System.ApplicationException("Prefab " + gameObject.name + " is broken. Attention not found!");
            }
            if (txtAttentionExclamationMark == null)
            {
                throw new System.ApplicationException("Prefab " + gameObject.name + " is broken. ExclamationMark not found!");
            }
            if (txtLabel == null)
            {
                throw new System.ApplicationException("Prefab " + gameObject.name + " is broken. Label not found!");
            }
            // Only the three icon Texts get the icon font; the label keeps its own font.
            txtBackground.font = iconFont;
            txtAttentionBg.font = iconFont;
            txtAttentionExclamationMark.font = iconFont;
            txtBackground.text = iconBackground;
            txtAttentionBg.text = iconAttentionBg;
            txtAttentionExclamationMark.text = iconAttentionExclamationMark;
            needsUpdate = true;
        }

        protected virtual void Start()
        {
            needsUpdate = true;
        }

        protected virtual void Update()
        {
            updateState();
        }

        private void OnGUI()
        {
            // OnGUI can run several times per frame; returning early limits painting to one
            // repaint per request.
            if (needsUpdate == false)
            {
                return;
            }
            switch (indicatorState)
            {
                // NoConnection and Error look alike, with the inactive colour and the attention
                // backdrop shown; they differ only in the label text.
                case IndicatorState.NoConnection:
                    txtBackground.color = backgroundInactive;
                    txtLabel.color = backgroundInactive;
                    txtAttentionBg.gameObject.SetActive(true);
                    txtLabel.text = lblNoConnection;
                    break;
                case IndicatorState.Connecting:
                    txtBackground.color = backgroundInactive;
                    txtLabel.color = backgroundInactive;
                    txtAttentionBg.gameObject.SetActive(false);
                    txtLabel.text = lblConnecting;
                    break;
                case IndicatorState.Connected:
                    txtBackground.color = backgroundActive;
                    txtLabel.color = backgroundActive;
                    txtAttentionBg.gameObject.SetActive(false);
                    txtLabel.text = lblConnected;
                    break;
                case IndicatorState.Error:
                    txtBackground.color = backgroundInactive;
                    txtLabel.color = backgroundInactive;
                    txtAttentionBg.gameObject.SetActive(true);
                    txtLabel.text = lblNetError;
                    break;
            }
            // The flag is cleared for every state, including those with no case, so nothing
            // repaints until it is set again.
            needsUpdate = false;
        }

        protected virtual void OnDestroy()
        {
        }

        private void updateState()
        {
            // A shown Error keeps the next state waiting until showErrorTime has passed.
            if (indicatorState == IndicatorState.Error && currentErrorTime < showErrorTime)
            {
                currentErrorTime += Time.deltaTime;
                return;
            }
            if (nextIndicatorState != indicatorState)
            {
                indicatorState = nextIndicatorState;
                currentErrorTime = 0f;
                needsUpdate = true;
            }
        }
    }
}
