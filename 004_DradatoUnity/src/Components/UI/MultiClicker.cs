/*
 * Turns a burst of pointer clicks into a single click, double click or triple click event. The
 * first click of a burst starts a timer and later clicks only raise the count. When cooldownTime
 * runs out, the count picks one event and the burst state resets.
 */
using UnityEngine;
using UnityEngine.UI;
using UnityEngine.Events;
using UnityEngine.EventSystems;
using System.Collections;
using Debug = UnityEngine.Debug;

using Dradato.Unity.Debugging;

namespace Dradato.Unity.Components.UI
{
    /// <summary>
    /// Multi clicker - Handling mouse events for click, double click and triple click.
    /// </summary>
    public class MultiClicker : MonoBehaviour, IPointerClickHandler
    {
        public UnityEvent OnClick, OnDoubleClick, OnTripleClick;

        [SerializeField, Range(0.1f, 1f)]
        private float cooldownTime = 0.3f;

        private int clickCount;
        private bool isFirstClick = true;

        protected void Start()
        {
            OnClick.AddListener(() => { UnityLogger.Instance.debug("MultiClicker => Click"); });

            OnDoubleClick.AddListener(() => { UnityLogger.Instance.debug("MultiClicker => Double Click"); });

            OnTripleClick.AddListener(() => { UnityLogger.Instance.debug("MultiClicker => Triple Click"); });
        }

        private void evaluateClickCount(int clickCount)
        {
            if (clickCount == 1 && OnClick != null)
                OnClick.Invoke();

            if (clickCount == 2 && OnDoubleClick != null)
                OnDoubleClick.Invoke();

            // Four or more clicks in one window still count as a triple click.
            if (clickCount >= 3 && OnTripleClick != null)
                OnTripleClick.Invoke();
        }

        private IEnumerator clickRoutine()
        {
            // The window is timed from the first click, not the last; clicks after it expires
            // start a new burst.
            yield return new WaitForSeconds(cooldownTime);

            evaluateClickCount(clickCount);

            clickCount = 0;
            isFirstClick = true;
        }

        public void OnPointerClick(PointerEventData eventData)
        {
            clickCount++;

            // Only the first click starts the coroutine, so a burst is evaluated once.
            if (isFirstClick)
            {
                isFirstClick = false;
                StartCoroutine(clickRoutine());
            }
        }
    }
}
