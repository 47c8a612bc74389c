/*
 * Drives a horizontally scrolling menu with one button per parsed item, spaced menuItemWidth plus
 * gap apart. Start creates and selects the start item, then sizes the menu strip. Each frame,
 * Update recomputes from the screen width how many items fit (scrollStep), rebuilds the page snap
 * positions, and shows each arrow only when there is a page on that side. clickMore moves the
 * strip to the previous or next snap position. Instance is set in Awake, and the last instance to
 * wake wins.
 */
using UnityEngine;
using UnityEngine.UI;
using System.Collections.Generic;
using System;
using Eco.XML;

public class EcoMenuController : MonoBehaviour {

    public GameObject menu;
    public EcoItemViewController itemView;
    public GameObject menuElementPrefab;
    public Button moreL;
    public Button moreR;

    List<EcoMenuItem> menuItemList = new List<EcoMenuItem>();
    /// <summary>
    /// This is the number of items visible at once. The initial 5 is replaced by calcScrollStep in
    /// Start and every frame.
    /// </summary>
    int scrollStep = 5;
    /// <summary>
    /// Item i sits at x = i * 177.8, which is 162.8 plus 15.
    /// </summary>
    private float menuItemWidth = 162.8f;
    private float gap = 15f;

    /// <summary>
    /// Holds the negated x of the first item of each page. The menu's local x is set to one of
    /// these.
    /// </summary>
    List<float> snapPositions;
    int currentPosIndex;

    protected static EcoMenuController instance;
    public static EcoMenuController Instance { get { return instance; } }

    private void Awake() {
        instance = this;
    }

    // Start is called before the first frame update
    void Start() {
        createMenuItems();
        selectStartItem();

        calcScrollStep();
        setSnapPositions();
        // For example, 3 items give 3 * 162.8 + 2 * 15 = 518.4.
        menu.GetComponent<RectTransform>().sizeDelta = new Vector2(getMenuWidth(), menu.GetComponent<RectTransform>().sizeDelta.y);
    }

    // Update is called once per frame
    void Update() {
        calcScrollStep();
        setSnapPositions();

        if(currentPosIndex <= 0) {
            moreL.gameObject.SetActive(false);
        } else {
            moreL.gameObject.SetActive(true);
        }

        if (currentPosIndex >= snapPositions.Count - 1) {
            moreR.gameObject.SetActive(false);
        } else {
            moreR.gameObject.SetActive(true);
        }
    }

    private void createMenuItems() {
        float x = 0;
        foreach (EcoItemElement e in EcoContentXMLParser.Instance.ItemList) {
            GameObject item = Instantiate(menuElementPrefab);
            item.GetComponent<EcoMenuItem>().initMenuItem(e, itemView, menu, x);
            item.name = e.Id;
            menuItemList.Add(item.GetComponent<EcoMenuItem>());
            x += menuItemWidth + gap;
        }
    }

    private float getMenuWidth() {
        return (menuItemWidth * menuItemList.Count) + gap * (menuItemList.Count - 1);
    }

    #region scrollMenu
    /// <summary>
    /// With 12 items and scrollStep 5, steps = 2: passes 0 and 1 add 0 and -889, and the final pass
    /// adds -1244.6 for item 7. The last page then shows items 7 to 11 flush. With 10 items, the
    /// final value equals -889, so it is not added twice. With fewer items than scrollStep, nothing
    /// is added in the loop.
    /// </summary>
    private void setSnapPositions() {
        int steps = menuItemList.Count / scrollStep;
        snapPositions = new List<float>();

        int index = 0;
        for (int i = 0; i <= steps; i++) {
            if (i < steps && index < menuItemList.Count) {
                snapPositions.Add(menuItemList[index].gameObject.GetComponent<RectTransform>().localPosition.x * -1);
            }else if(menuItemList.Count >= scrollStep && snapPositions.Count > 0) {
                float lastPos = menuItemList[menuItemList.Count - scrollStep].gameObject.GetComponent<RectTransform>().localPosition.x * -1;
                if(snapPositions[snapPositions.Count - 1] != lastPos) {
                    snapPositions.Add(lastPos);
                }
            }
            index += scrollStep;
        }
        // All items fit: the menu's one position is its start.
        if (snapPositions.Count == 0) {
            snapPositions.Add(0);
        }
    }

    /// <summary>
    /// The strip's width is set to Screen.width. 150 units are reserved for the arrows, and whole
    /// items are counted in the rest.
    /// </summary>
    private void calcScrollStep() {
        gameObject.GetComponent<RectTransform>().sizeDelta = new Vector2(Screen.width, gameObject.GetComponent<RectTransform>().sizeDelta.y);

        //130 = length of both red buttons on left and right, 20 = additional space between menu and buttons
        float mask = gameObject.GetComponent<RectTransform>().sizeDelta.x - 130 - 20;

        int tempScrollStep = (int)Mathf.Floor(mask / (menuItemWidth + gap));

        // At width 1920, mask = 1770 and floor(1770 / 177.8) = 9. The 9 items span 1585.2, which
        // is 184.8 short of the mask and more than one item width, so the step becomes 10.
        if (Mathf.Abs((tempScrollStep * menuItemWidth) + ((tempScrollStep - 1) * gap) - mask) > menuItemWidth) {
            tempScrollStep++;
        }

        scrollStep = tempScrollStep;

        // The first child gets the span of scrollStep items plus 6, and its own first child gets 6
        // less. At 10 items these widths are 1769 and 1763.
        transform.GetChild(0).GetComponent<RectTransform>().sizeDelta = new Vector2(scrollStep * menuItemWidth + ((scrollStep - 1) * gap) + 6, transform.GetChild(0).GetComponent<RectTransform>().sizeDelta.y);
        transform.GetChild(0).GetChild(0).GetComponent<RectTransform>().sizeDelta = new Vector2(transform.GetChild(0).GetComponent<RectTransform>().sizeDelta.x - 6, transform.GetChild(0).GetChild(0).GetComponent<RectTransform>().sizeDelta.y);
    }
    #endregion

    /// <summary>
    /// setSelected ignores unchanged states, so only an item that was not already selected switches
    /// the item view.
    /// </summary>
    public void selectMenuItem(EcoMenuItem item) {
        foreach(EcoMenuItem i in menuItemList) {
            if(i == item) {
                i.setSelected(true);
            } else {
                i.setSelected(false);
            }
        }
    }

    /// <summary>
    /// If several items are marked as start items, each is selected in turn and the last one wins.
    /// </summary>
    public void selectStartItem() {
        foreach(EcoMenuItem i in menuItemList) {
            if (i.ItemElement.IsStartItem) {
                selectMenuItem(i);
            }
        }
    }

    public void clickMore(bool right) {
        if (right) {
            currentPosIndex++;
        } else {
            currentPosIndex--;
        }
        // Only the upper bound is clamped. Going below 0 is prevented by Update hiding the left
        // arrow at index 0.
        if (currentPosIndex > snapPositions.Count - 1) {
            currentPosIndex = snapPositions.Count - 1;
        }
        menu.GetComponent<RectTransform>().localPosition = new Vector2(snapPositions[currentPosIndex], menu.GetComponent<RectTransform>().localPosition.y);
    }
}
