/*
 * Adds keyboard focus cycling to Unity UI. Tab moves the EventSystem selection to the right-hand
 * neighbour, or the one below if there is none. Shift+Tab moves it to the left, or up. Each
 * Selectable's navigation setup decides the neighbours.
 */
using UnityEngine;
using UnityEngine.UI;
using UnityEngine.EventSystems;
using Dradato.Unity.EditorAttributes;

namespace Dradato.Unity.Components.UI
{
    [DisallowMultipleComponent]
    public class UITabNavigator : MonoBehaviour
    {
        EventSystem system;
        public bool findFirstSelectable;

        protected void Start()
        {
            // Captured once; if no EventSystem exists when Start runs, the component stays
            // inactive.
            system = EventSystem.current;
        }

        protected void Update()
        {
            if (system == null)
                return;

            if (Input.GetKeyDown(KeyCode.Tab))
            {
                bool reverse = Input.GetKey(KeyCode.LeftShift) || Input.GetKey(KeyCode.RightShift);

                GameObject next = system.currentSelectedGameObject;

                // With nothing selected and findFirstSelectable set, navigation starts from the
                // first entry of Selectable.allSelectables, so Tab selects that entry's neighbour.
                if (next == null && findFirstSelectable)
                {
                    Selectable first = (Selectable.allSelectables != null && Selectable.allSelectables.Count > 0) ?
                                        Selectable.allSelectables[0] : null;

                    if (first != null)
                        next = first.gameObject;
                }

                if (next != null)
                {
                    Selectable m_Next = next.GetComponent<Selectable>();

                    if (m_Next != null)
                    {
                        Selectable selectableNav = null;

                        if (!reverse)
                        {
                            selectableNav = m_Next.FindSelectableOnRight();

                            if (selectableNav == null)
                                selectableNav = m_Next.FindSelectableOnDown();
                        }
                        else
                        {
                            selectableNav = m_Next.FindSelectableOnLeft();

                            if (selectableNav == null)
                                selectableNav = m_Next.FindSelectableOnUp();
                        }

                        // When no neighbour exists in either direction, the selection stays where
                        // it is.
                        if (selectableNav != null)
                            selectableNav.Select();
                    }
                }
            }
        }
    }
}
