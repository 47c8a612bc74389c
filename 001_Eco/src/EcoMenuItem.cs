/*
 * A menu button bound to one item element. initMenuItem parents it under the menu at a horizontal
 * offset and titles it with the element Id. click goes through the menu controller, which calls
 * setSelected on every item. An item that becomes selected recolours itself and makes the item
 * view controller show its element.
 */
using UnityEngine;
using UnityEngine.UI;
using Eco.XML;

public class EcoMenuItem : MonoBehaviour {

    public Text title;
    /// <summary>
    /// Set only in initMenuItem, so setSelected needs that call first.
    /// </summary>
    private Image background;
    private EcoItemViewController itemViewController;
    private EcoItemElement element;
    private bool selected;

    #region Properties

    public bool Selected { get { return selected; } set { selected = value; } }
    public EcoItemElement ItemElement { get { return element; } }

    #endregion

    // Start is called before the first frame update
    void Start() {

    }

    // Update is called once per frame
    void Update() {
        // Scale is forced back to 1 every frame.
        if(gameObject.GetComponent<RectTransform>().localScale.x != 1) {
            gameObject.GetComponent<RectTransform>().localScale = new Vector2(1, 1);
        }
    }

    public void initMenuItem(EcoItemElement e, EcoItemViewController view, GameObject parent, float posX) {
        selected = false;
        this.itemViewController = view;
        this.element = e;
        this.title.text = e.Id;
        this.background = gameObject.GetComponent<Image>();
        this.transform.SetParent(parent.transform);
        this.gameObject.GetComponent<RectTransform>().localPosition = new Vector2(posX, 0);
    }

    public void setSelected(bool value) {
        // This early return means reselecting the current item does not call setActiveItemView
        // again.
        if(selected == value) {
            return;
        }

        selected = value;
        if (selected) {
            background.color = EcoColorPalette.Instance.DarkBlue;
            title.color = EcoColorPalette.Instance.White;
            itemViewController.setActiveItemView(element);

        } else {
            background.color = EcoColorPalette.Instance.White;
            title.color = EcoColorPalette.Instance.DarkBlue;
        }
    }

    public void click() {
        EcoMenuController.Instance.selectMenuItem(this);
    }
}
