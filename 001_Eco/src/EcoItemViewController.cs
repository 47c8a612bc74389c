/*
 * Builds one item view per parsed item, keeps the four slider inputs those views read back, and
 * switches which view is shown and whether cost or info panels are visible. Start fills the
 * overlay texts, then instantiates each view under the container and hands it its element and this
 * controller. Menu items call setActiveItemView with their element on selection.
 * sendInputsAndShowView stores new inputs, clears every view's calculated values, reshows the
 * active view and asks the menu controller to reselect the start item. itemViews is null until
 * Start has run, so the view-switching methods need Start first.
 */
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;
using Eco.XML;

public class EcoItemViewController : MonoBehaviour {

    /// <summary>
    /// itemViewPrefab must carry EcoItemView and RectTransform components, because Start reads both
    /// from each instance.
    /// </summary>
    [Header("ItemViews")]
    public GameObject itemViewContainer;
    public GameObject itemViewPrefab;

    /// <summary>
    /// Filled once in Start from the parser's CalcBaseContent "title" and "info" entries.
    /// </summary>
    [Header("Overlay Info")]
    public Text calcBaseTitle;
    public TMPro.TextMeshProUGUI calcBaseInfo;

    /// <summary>
    /// Filled once in Start from the parser's PrivacyStatementContent "title" and "info" entries.
    /// </summary>
    public Text privacyStatementTitle;
    public TMPro.TextMeshProUGUI privacyStatementInfo;

    /// <summary>
    /// These act as two tabs. toggleCostInfo colours the tab whose panels are showing dark blue
    /// with white text, and the other light grey with dark blue text.
    /// </summary>
    public Button costBtn;
    public Button infoBtn;

    /// <summary>
    /// These hold the last values passed to sendInputsAndShowView and read zero until then.
    /// </summary>
    private float inputPrice;
    private float inputPower;
    private float inputRuntimeHours;
    private float inputRuntimeMonths;

    /// <summary>
    /// Stays null until a setActiveItemView overload assigns it.
    /// </summary>
    private EcoItemView activeItemView;

    /// <summary>
    /// Items are held in parser item order, one per element.
    /// </summary>
    List<EcoItemView> itemViews;

    #region Properties

    public EcoItemView ActiveItemView { get { return activeItemView; } }
    public float InputPrice { get { return inputPrice; } }
    public float InputPower { get { return inputPower; } }
    public float InputRuntimeHours { get { return inputRuntimeHours; } }
    public float InputRuntimeMonths { get { return inputRuntimeMonths; } }

    #endregion

    private void Awake() {
        inputPrice = inputPower = inputRuntimeHours = inputRuntimeMonths = 0;
    }

    // Start is called before the first frame update
    void Start() {
        setCalcBaseContent();
        setPrivacyStatementContent();

        itemViews = new List<EcoItemView>();
        foreach(EcoItemElement e in EcoContentXMLParser.Instance.ItemList) {
            GameObject v = Instantiate(itemViewPrefab);
            v.GetComponent<EcoItemView>().initItemView(e, this);
            v.name = e.Id;

            // SetParent keeps the world position by default, so the local position is reset
            // afterwards. Every view sits at the container origin, stacked on the others.
            v.transform.SetParent(itemViewContainer.transform);
            v.GetComponent<RectTransform>().localPosition = new Vector2(0, 0);

            itemViews.Add(v.GetComponent<EcoItemView>());
        }
    }

    // Update is called once per frame
    void Update() {
        
    }

    /// <summary>
    /// The inputs are stored before the views are reset and reshown, so anything they read through
    /// the properties already sees the new values.
    /// </summary>
    public void sendInputsAndShowView(float _inputPrice, float _inputPower, float _inputRuntimeHours, float _inputRuntimeMonths) {
        inputPrice = _inputPrice;
        inputPower = _inputPower;
        inputRuntimeHours = _inputRuntimeHours;
        inputRuntimeMonths = _inputRuntimeMonths;

        // Hidden views are cleared too, not only the active one.
        foreach(EcoItemView view in itemViews) {
            view.resetCalcValueDisplay();
        }

        // An active view must already be set here, otherwise this dereferences null.
        ActiveItemView.showView();
        // If the start item is already selected, setSelected returns early and nothing changes.
        // Otherwise the start item's element becomes the active view.
        EcoMenuController.Instance.selectStartItem();
    }

    /// <summary>
    /// The active view's cost panel alpha is taken as the state for all views. Exactly 1 means cost
    /// is showing, so it switches to info; any other alpha switches to cost. blocksRaycasts follows
    /// alpha so hidden panels take no clicks.
    /// </summary>
    public void toggleCostInfo() {
        if (activeItemView.costContainer.GetComponent<CanvasGroup>().alpha == 1) {
            foreach(EcoItemView view in itemViews) {
                view.costContainer.GetComponent<CanvasGroup>().alpha = 0;
                view.costContainer.GetComponent<CanvasGroup>().blocksRaycasts = false;
            }
            // Each tab button's first child must hold a Text.
            costBtn.GetComponent<Image>().color = EcoColorPalette.Instance.LightGrey;
            costBtn.transform.GetChild(0).GetComponent<Text>().color = EcoColorPalette.Instance.DarkBlue;
            foreach (EcoItemView view in itemViews) {
                view.infoContainer.GetComponent<CanvasGroup>().alpha = 1;
                view.infoContainer.GetComponent<CanvasGroup>().blocksRaycasts = true;
            }
            infoBtn.GetComponent<Image>().color = EcoColorPalette.Instance.DarkBlue;
            infoBtn.transform.GetChild(0).GetComponent<Text>().color = EcoColorPalette.Instance.White;
        } else {
            foreach (EcoItemView view in itemViews) {
                view.infoContainer.GetComponent<CanvasGroup>().alpha = 0;
                view.infoContainer.GetComponent<CanvasGroup>().blocksRaycasts = false;
            }
            infoBtn.GetComponent<Image>().color = EcoColorPalette.Instance.LightGrey;
            infoBtn.transform.GetChild(0).GetComponent<Text>().color = EcoColorPalette.Instance.DarkBlue;
            foreach (EcoItemView view in itemViews) {
                view.costContainer.GetComponent<CanvasGroup>().alpha = 1;
                view.costContainer.GetComponent<CanvasGroup>().blocksRaycasts = true;
            }
            costBtn.GetComponent<Image>().color = EcoColorPalette.Instance.DarkBlue;
            costBtn.transform.GetChild(0).GetComponent<Text>().color = EcoColorPalette.Instance.White;
        }
    }

    private void setCalcBaseContent() {
        calcBaseTitle.text = EcoContentXMLParser.Instance.CalcBaseContent["title"].getLabelText();
        calcBaseInfo.text = EcoContentXMLParser.Instance.CalcBaseContent["info"].getLabelText();
    }

    private void setPrivacyStatementContent() {
        privacyStatementTitle.text = EcoContentXMLParser.Instance.PrivacyStatementContent["title"].getLabelText();
        privacyStatementInfo.text = EcoContentXMLParser.Instance.PrivacyStatementContent["info"].getLabelText();
    }

    /// <summary>
    /// Every view is deactivated first, so turning the chosen one back on is left to showView.
    /// </summary>
    public void setActiveItemView(EcoItemView v) {
        foreach (EcoItemView view in itemViews) {
            view.gameObject.SetActive(false);
        }

        this.activeItemView = v;
        this.activeItemView.showView();
    }

    /// <summary>
    /// Views are matched by reference to the element, not by Id. If several match, the last one
    /// wins. If none matches, activeItemView keeps its previous value, and that view is the one
    /// shown.
    /// </summary>
    public void setActiveItemView(EcoItemElement e) {
        foreach (EcoItemView view in itemViews) {
            view.gameObject.SetActive(false);
            if(ReferenceEquals(view.ItemElement, e)) {
                this.activeItemView = view;
            }
        }

        this.activeItemView.showView();
    }
}
