/*
 * Shows the detail view of one item: it fills titles, images, info text and two tables from an
 * EcoItemElement, and builds a display panel prefab whose buttons change the speed in an
 * EcoCalculation. After each speed change, setCalculatedValues turns the calculator's yearly power
 * and money figures into target values. While this view is the controller's active view,
 * FixedUpdate blends the labels and sliders from the previous targets to the new ones. Update lays
 * the containers out again from the screen size on every frame. initItemView must run before the
 * object is first activated, because Start and showView both read the item and the calculator that
 * it stores.
 */
using System;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;
using TMPro;

public class EcoItemView : MonoBehaviour {

  // OBJECT REFERENCES
  [Header("Containers")]
  public GameObject costContainer;
  public GameObject infoContainer;
  /// <summary>
  /// Every child except "Title" is destroyed in setItemContent and replaced by a table. Update sets
  /// this container's height from its last child.
  /// </summary>
  public GameObject techDataContainer;
  public GameObject materialsContainer;
  /// <summary>
  /// Child 0 is the popup shown when no further speed is allowed, child 1 the one for no earlier
  /// speed, and child 3 holds the close button wired in Start.
  /// </summary>
  public GameObject popUpContainer;
  /// <summary>
  /// Its EcoText has "%s" replaced by the item Id, and its CanvasGroup alpha is swapped with cost
  /// child 0 in checkNoOpt.
  /// </summary>
  public GameObject noOptContainer;

  [Header("Item Content")]
  public List<TextMeshProUGUI> itemTitles;
  public List<TextMeshProUGUI> itemSubtitles;
  public List<Image> itemImgs;
  /// <summary>
  /// Instances need both an EcoTable and an EcoRelativPositioning component, since setItemContent
  /// and Update read both.
  /// </summary>
  public GameObject tablePrefab;
  public TextMeshProUGUI infoText;

  [Header("Item CalcValue Containers")]
  public TextMeshProUGUI powerYearExistingPump;
  public TextMeshProUGUI powerYearEcoPump;
  public TextMeshProUGUI moneyYearExistingPump;
  public TextMeshProUGUI moneyYearEcoPump;
  public TextMeshProUGUI hoursDayExistingPump;
  public TextMeshProUGUI hoursDayEcoPump;
  public TextMeshProUGUI powerYearSaving;
  public TextMeshProUGUI moneyYearSaving;
  public TextMeshProUGUI totalSaving;
  public TextMeshProUGUI noiseLevel;
  public TextMeshProUGUI payBack;

  [Header("Sliders")]
  public Slider costSliderExistingPump;
  public Slider costSliderEcoPump;
  public Slider timeSliderExistingPump;
  public Slider timeSliderEcoPump;
  public Slider savingSlider;


  private GameObject realCosts;
  private GameObject runtime;
  private GameObject saving;

  /// <summary>
  /// Instance of the Resources prefab chosen by DisplayPanelIndex. Update moves it on every frame.
  /// </summary>
  private GameObject displayPrefab;
  private EcoItemElement itemElement;
  private EcoItemDisplay displayController;
  private EcoCalculation ecoCalc;
  private EcoItemViewController itemViewController;


  /// <summary>
  /// prev values are where the running animation starts and target values are where it ends.
  /// setCalculatedValues copies the targets into prev, so a new run starts from the last target
  /// even if the previous run has not finished.
  /// </summary>
  private int prevTotalSave, prevPowerSave, prevMoneySave, prevNoiseLevel;
  private int prevPYExisting, prevPYEco, prevMYExisting, prevMYEco, prevHDExisting, prevCostSliderExisting;
  private float prevPayBack,prevHDEco;

  private int targetTotalSave, targetPowerSave, targetMoneySave, targetNoiseLevel;
  private int targetPYExisting, targetPYEco, targetMYExisting, targetMYEco, targetHDExisting, targetCostSliderExisting;
  /// <summary>
  /// targetRotationSpeed is the speed whose values are shown. A value of 0 means nothing has been
  /// accepted yet, so no speed is restored on a rejected step.
  /// </summary>
  private float targetPayBack,targetHDEco,targetRotationSpeed;

  private bool lerping;
  /// <summary>
  /// An animation takes 1.5 seconds of Time.time.
  /// </summary>
  private float startTimeLerp, lerpDuration = 1.5f, percentLerp;

  /// <summary>
  /// Set only after a successful insertCalculatedValues, and cleared by resetCalcValueDisplay.
  /// showView recalculates only while it is false.
  /// </summary>
  private bool calcValuesSet;

  /// <summary>
  /// Set when the calculator cannot step further or a step gives no saving. The opposite step
  /// clears the other flag.
  /// </summary>
  private bool blockedDisplayNextN = false;
  private bool blockedDisplayPrevN = false;


  public EcoItemElement ItemElement {get {return itemElement;}}


  void Awake() {}


  void Start() {
    // Start runs before the first Update after showView activates the object, so itemElement and
    // ecoCalc from initItemView are already set here.
    setItemContent();
    // popUp Close Btn
    popUpContainer.transform.GetChild(3).gameObject.GetComponent<Button>().onClick.AddListener(clickPopUpClose);
  }


  void Update() {
    // Info Text
    techDataContainer.GetComponent<RectTransform>().localPosition = new Vector2(techDataContainer.GetComponent<RectTransform>().localPosition.x, infoText.GetComponent<RectTransform>().localPosition.y);

    // Calc usable h,w,x
    float h = Screen.height - 165 - 60;
    // Worked example on a 1920x1080 screen: h = 1080 - 225 = 855, w = 1890, and scaleValue = 855 /
    // 544, about 1.57.
    float w = Screen.width - 30;

    // calc scale
    float scaleValue = h / 544;
    // Only the width is floored at 994. The height and scaleValue keep following the screen
    // height.
    if(w<994f) {w=994f;} // width not smaller allowed

    // set containers size
    costContainer.GetComponent<RectTransform>().sizeDelta = new Vector2(w, h);
    infoContainer.GetComponent<RectTransform>().sizeDelta = new Vector2(w, h);

    // cost container
    h = costContainer.GetComponent<RectTransform>().sizeDelta.y - 30 - 15 - 30; // overall height - title - margin - margin
    // With h = 855 the container is 855 high, so h becomes 855 - 75 = 780, and the display
    // instance is pushed to local y -780.
    costContainer.transform.GetChild(1).GetComponent<RectTransform>().sizeDelta = new Vector2(costContainer.transform.GetChild(1).GetComponent<RectTransform>().sizeDelta.x, h); // display controller pos->   std-height   std-ypos
    displayPrefab.transform.localPosition = new Vector2(0, -h);
    // Child 2 of the display holder is scaled uniformly by the height ratio, so it grows and
    // shrinks with the screen height.
    costContainer.transform.GetChild(1).GetChild(2).GetComponent<RectTransform>().localScale = new Vector2(scaleValue,scaleValue);
    // The no-option overlay copies the scale of the cost figures so that both cover the same area.
    noOptContainer.GetComponent<RectTransform>().localScale = costContainer.transform.GetChild(0).GetComponent<RectTransform>().localScale;
    
    // info containers 
    h = infoContainer.GetComponent<RectTransform>().sizeDelta.y - 30; // overall height - margin

    //      first container
    infoContainer.transform.GetChild(0).GetComponent<RectTransform>().sizeDelta = new Vector2(w/2,h);
    // Each info column and its first child get half the usable width, and the height of the info
    // container minus 30.
    infoContainer.transform.GetChild(0).GetChild(0).GetComponent<RectTransform>().sizeDelta = new Vector2(w/2,h);
    // second container
    infoContainer.transform.GetChild(1).GetComponent<RectTransform>().sizeDelta = new Vector2(w/2,h);
    
    
    // LEDs
    lightLEDs();

//------------------------------------------------------------------------------------------------
    GameObject longest = techDataContainer.transform.GetChild(techDataContainer.transform.childCount-1).gameObject;
    // The last child of each container is the table added in setItemContent, because the destroyed
    // children are gone after the first frame.
    GameObject longestM=materialsContainer.transform.GetChild(materialsContainer.transform.childCount-1).gameObject;
    // The height is the distance of the table from the top plus its own height. For example, a
    // table at local y -20 that is 300 high gives 320.
    techDataContainer.GetComponent<RectTransform>().sizeDelta = new Vector2(techDataContainer.GetComponent<RectTransform>().sizeDelta.x, Math.Abs(longest.GetComponent<RectTransform>().localPosition.y)+longest.GetComponent<RectTransform>().sizeDelta.y);
    
    // The table with the narrower key column takes the other table's keys as the reference for its
    // values column. When the widths are equal, neither reference is changed.
    if(longest.GetComponent<EcoTable>().keys.GetComponent<RectTransform>().sizeDelta.x>longestM.GetComponent<EcoTable>().keys.GetComponent<RectTransform>().sizeDelta.x){
      longestM.GetComponent<EcoTable>().values.GetComponent<EcoRelativPositioning>().referenceObj = longest.GetComponent<EcoTable>().keys.gameObject;
    }
    else if(longest.GetComponent<EcoTable>().keys.GetComponent<RectTransform>().sizeDelta.x<longestM.GetComponent<EcoTable>().keys.GetComponent<RectTransform>().sizeDelta.x){
      longest.GetComponent<EcoTable>().values.GetComponent<EcoRelativPositioning>().referenceObj = longestM.GetComponent<EcoTable>().keys.gameObject;
    }

    // P fix
    if(displayController!=null && itemElement.DisplayPanelIndex==3){
      displayController.displayPText.text = ecoCalc.getP1().ToString();
    }

    // no option set
    noOptContainer.GetComponent<TextMeshProUGUI>().text = noOptContainer.GetComponent<EcoText>().getText().Replace("%s",itemElement.Id);
  }

  void FixedUpdate(){
    // Only the active view animates. Progress is measured with Time.time, so the length of the
    // animation does not depend on the fixed step rate.
    if(itemViewController.ActiveItemView==this){
      animateValues();
    }
  }


  // MAIN FUNCITONALITY -------------------------------------------------------------------------
  public void initItemView(EcoItemElement e, EcoItemViewController c) {
    // The view stays hidden until showView, which also delays Start and setItemContent until then.
    gameObject.SetActive(false);

    itemElement = e;
    itemViewController = c;
    // Each view keeps its own calculator, so the chosen speed survives hiding and showing the
    // view.
    ecoCalc = new EcoCalculation(itemElement);
  }


  private void insertCalculatedValues(){
    // If the controller's inputs are refused, nothing is calculated and calcValuesSet stays false,
    // so the next showView tries again.
    if(!ecoCalc.getInputs(itemViewController.InputPrice,itemViewController.InputPower,itemViewController.InputRuntimeHours,itemViewController.InputRuntimeMonths)) {
      return;
    }
    // Speed N2 is the starting point. On the first showView, Start has not run yet, so
    // displayController can still be null inside setCalculatedValues.
    clickDisplayN2();
    checkNoOpt();
    calcValuesSet = true;
  }


  /// <summary>
  /// After a reset, the next animation counts up from zero, both speed steps are allowed again, and
  /// the next showView recalculates.
  /// </summary>
  public void resetCalcValueDisplay(){
      prevTotalSave = prevPowerSave = prevMoneySave = prevNoiseLevel = 0;
      prevPYExisting = prevPYEco = prevMYExisting = prevMYEco = 0;
      prevHDExisting = 0;
      prevPayBack =  prevHDEco = 0;
      prevCostSliderExisting = 0;

      targetTotalSave = targetPowerSave = targetMoneySave = targetNoiseLevel = 0;
      targetPYExisting = targetPYEco = targetMYExisting = targetMYEco = 0;
      targetHDExisting = 0;
      targetHDEco = targetPayBack = targetRotationSpeed = 0;
      targetCostSliderExisting = 0;

      blockedDisplayNextN = blockedDisplayPrevN = false;

      calcValuesSet = false;

  }


  private void setCalculatedValues(){
    // totalSaving is a percentage of the existing pump's yearly cost. For example, eco 600 against
    // existing 1000 gives 100 - 60 = 40.
    int totalSaving = (int) Math.Round(100 - (((ecoCalc.moneyYearEcoPump() / ecoCalc.moneyYearExistingPump()) * 100)));
    int powerSaving = (int) Math.Round(ecoCalc.powerYearExistingPump() - ecoCalc.powerYearEcoPump());
    int moneySaving = (int) Math.Round(ecoCalc.moneyYearExistingPump() - ecoCalc.moneyYearEcoPump());


    // A step that gives any negative saving is rejected. The targets stay unchanged, the
    // calculator returns to the speed on screen, popup 0 appears, and further up-steps are
    // blocked.
    if ((totalSaving < 0) || (powerSaving < 0) || moneySaving < 0) {
      Debug.LogError("NO MORE SAVING!!!");
      // the calculator goes back to the speed whose values are shown
      if(targetRotationSpeed>0){ ecoCalc.setEcoPowerAttributesBySpeed(targetRotationSpeed); }
      popUpContainer.transform.GetChild(0).gameObject.SetActive(true);
      popUpContainer.transform.GetChild(1).gameObject.SetActive(false);
      popUpContainer.SetActive(true); 
      blockedDisplayNextN = true;
      return;
    }
    else {
      popUpContainer.SetActive(false);
    }

    // The current targets become the start values, then the new targets are written, and the blend
    // restarts from this moment.
    lerping = true;
    startTimeLerp = Time.time;

    prevPYExisting = targetPYExisting;
    prevPYEco = targetPYEco;
    prevMYExisting = targetMYExisting;
    prevMYEco = targetMYEco;
    prevHDExisting = targetHDExisting;
    prevHDEco = targetHDEco;
    prevNoiseLevel = targetNoiseLevel;
    prevPayBack = targetPayBack;
    prevTotalSave = targetTotalSave;
    prevPowerSave = targetPowerSave;
    prevMoneySave = targetMoneySave;
    prevCostSliderExisting = targetCostSliderExisting;

    targetTotalSave = totalSaving;
    targetPowerSave = powerSaving;
    targetMoneySave = moneySaving;
    targetPYExisting = (int) Math.Round(ecoCalc.powerYearExistingPump());
    targetPYEco = (int) Math.Round(ecoCalc.powerYearEcoPump());
    targetMYExisting = (int) Math.Round(ecoCalc.moneyYearExistingPump());
    targetMYEco = (int) Math.Round(ecoCalc.moneyYearEcoPump());
    // The existing-pump cost slider always ends at 1, while the eco slider's range is set from the
    // existing yearly cost in animateValues.
    targetCostSliderExisting = 1;
    targetHDExisting = (int)Math.Round(ecoCalc.InputRuntimeHours);
    // Eco hours stay a float and are shown with one decimal, while existing hours are rounded to a
    // whole number.
    targetHDEco = ecoCalc.runningTimeDayEcoPump();
    targetNoiseLevel = (int) Math.Round(ecoCalc.getNoise());
    targetPayBack = ecoCalc.getPayback();
    targetRotationSpeed = ecoCalc.RotationSpeed;

    // change Display NUMBER
    if(displayController!=null){
      // The display number follows the speed just calculated. It is skipped while the panel does
      // not exist yet.
      displayController.displayNText.text = ecoCalc.RotationSpeed.ToString();
    }
  }


  private void animateValues(){
    if (lerping) {
  
      // calc percentage
      percentLerp = (Time.time - startTimeLerp) / lerpDuration;

      // animate values
      float calc = Mathf.Lerp(prevPYExisting,targetPYExisting, percentLerp);
      // The cast to int drops the fraction, so 1499.8 is shown as 1499.
      powerYearExistingPump.text = ((int)calc).ToString() + " " + powerYearExistingPump.GetComponent<EcoText>().getText();
      calc = Mathf.Lerp(prevPYEco,targetPYEco, percentLerp);
      powerYearEcoPump.text = ((int)calc).ToString() + " "+powerYearEcoPump.GetComponent<EcoText>().getText();
      calc = Mathf.Lerp(prevMYExisting,targetMYExisting, percentLerp);
      moneyYearExistingPump.text = ((int)calc).ToString() + " "+moneyYearExistingPump.GetComponent<EcoText>().getText();
      calc = Mathf.Lerp(prevMYEco,targetMYEco, percentLerp);
      moneyYearEcoPump.text = ((int)calc).ToString() + " "+moneyYearEcoPump.GetComponent<EcoText>().getText();
      calc = Mathf.Lerp(prevHDExisting,targetHDExisting, percentLerp);
      hoursDayExistingPump.text = ((int)calc).ToString() + " "+hoursDayExistingPump.GetComponent<EcoText>().getText();
      calc = Mathf.Lerp(prevHDEco,targetHDEco, percentLerp);
      string sCalc = Math.Round(calc, 1).ToString();
      // For German or French system languages, the decimal point of the rounded value is turned
      // into a comma, for example 2.5 becomes 2,5.
      if ((Application.systemLanguage == SystemLanguage.German) || (Application.systemLanguage == SystemLanguage.French)) {
        sCalc = sCalc.Replace ('.', ',');
       }
      hoursDayEcoPump.text = sCalc + " "+hoursDayEcoPump.GetComponent<EcoText>().getText();
      calc = Mathf.Lerp(prevTotalSave,targetTotalSave, percentLerp);
      // The percent sign and the "db(A)" suffix below are fixed strings and do not come from
      // EcoText.
      totalSaving.text = ((int)calc).ToString() + " %";
      calc = Mathf.Lerp(prevPowerSave,targetPowerSave, percentLerp);
      powerYearSaving.text = ((int)calc).ToString() + " "+powerYearSaving.GetComponent<EcoText>().getText();
      calc = Mathf.Lerp(prevMoneySave,targetMoneySave, percentLerp);
      moneyYearSaving.text = ((int)calc).ToString() + " "+moneyYearSaving.GetComponent<EcoText>().getText();
      calc = Mathf.Lerp(prevNoiseLevel,targetNoiseLevel, percentLerp);
      noiseLevel.text = ((int)calc).ToString() + " db(A)";
      calc = Mathf.Lerp(prevPayBack,targetPayBack, percentLerp);
      sCalc = Math.Round(calc, 1).ToString();
      if ((Application.systemLanguage == SystemLanguage.German) || (Application.systemLanguage == SystemLanguage.French)) {
        sCalc = sCalc.Replace ('.', ',');
       }
      payBack.text = sCalc + " "+payBack.GetComponent<EcoText>().getText();

      // Sliders
      calc = Mathf.Lerp(prevCostSliderExisting,targetCostSliderExisting, percentLerp);
      costSliderExistingPump.value = calc;

      calc = Mathf.Lerp(prevMYEco, targetMYEco, percentLerp);
      // The eco cost slider and the saving slider share the same maximum and value. For example,
      // with existing 1000 and eco 600, both rest at 600 of 1000.
      costSliderEcoPump.maxValue = targetMYExisting;
      costSliderEcoPump.value = calc;
      savingSlider.maxValue = targetMYExisting;
      savingSlider.value = calc;

      // Hours are scaled by 5/120 before blending, so 24 h gives 1.0 and 12 h gives 0.5.
      calc = (5f/120f) * prevHDExisting;
      float calc2 = (5f/120f) * targetHDExisting;
      calc = Mathf.Lerp(calc,calc2, percentLerp);
      timeSliderExistingPump.value = calc;

      calc = (5f/120f) * prevHDEco;
      calc2 = (5f/120f) * targetHDEco;
      calc = Mathf.Lerp(calc,calc2, percentLerp);
      timeSliderEcoPump.value = calc;

      // The flag is cleared only after a frame that has drawn the final values.
      if(percentLerp>=1){ lerping = false; }      
    }
  }


  private void setItemContent(){
    // Title
    foreach (var t in itemTitles) {
      t.text = itemElement.Id;
    }

    // Subtitle
    foreach (var t in itemSubtitles) {
      t.text = itemElement.Subtitle.getLabelText();
    }

    // Info
    infoText.text = itemElement.Info.getLabelText();

    // Tech Data destroy all but title
    foreach (Transform child in techDataContainer.transform) {
      // Destroy takes effect at the end of the frame. Title stays child 0, so the new tables can
      // use it as their reference.
      if(!child.gameObject.name.Equals("Title")){ GameObject.Destroy(child.gameObject); }
    }

    // Materials destroy all but title
    foreach (Transform child in materialsContainer.transform) {
      if(!child.gameObject.name.Equals("Title")){ GameObject.Destroy(child.gameObject); }
    }

    // Img
    foreach (var i in itemImgs) {
      i.sprite = itemElement.Img;
    }

    // Display -> correct displaypanel as prefab created in item
    displayPrefab = (GameObject)Instantiate(Resources.Load("Prefabs/Display"+itemElement.DisplayPanelIndex.ToString()));
    displayPrefab.transform.SetParent(costContainer.transform.GetChild(1));
    displayPrefab.name="DisplayImg";
    // Start position y = -475. Update overwrites it on every frame with the height of the cost
    // area.
    displayPrefab.transform.localPosition = new Vector2(0, -(605f-130f));
    displayController = displayPrefab.GetComponent<EcoItemDisplay>();
    
    // onCLick on Display
    displayController.up.onClick.AddListener(clickDisplayNextN);
    displayController.down.onClick.AddListener(clickDisplayPreviousN);
    
    // Panel 3 gets cycling previous and next buttons and a P text. The other panels get direct N1
    // to N3 buttons, and panels 4, 5 and 7 get no info handler.
    if(itemElement.DisplayPanelIndex!=3){
      // onCLick on Display
      displayController.n1.onClick.AddListener(clickDisplayN1);
      displayController.n2.onClick.AddListener(clickDisplayN2);
      displayController.n3.onClick.AddListener(clickDisplayN3);

      // on CLick on Display info if there is one
      if(itemElement.DisplayPanelIndex!=4 && itemElement.DisplayPanelIndex!=5 && itemElement.DisplayPanelIndex!=7 ){
      displayController.info.onClick.AddListener(clickDisplayInfo);
      }
    }
    else{
      displayController.prevBtn.onClick.AddListener(clickDisplayPreviousFixN);
      displayController.nextNBtn.onClick.AddListener(clickDisplayNextFixN);
      displayController.displayPText.text = ecoCalc.getP1().ToString();
    }

    // Display -> N
    displayController.displayNText.text = ecoCalc.RotationSpeed.ToString();

    // Display Tech Data
    GameObject tableTech =  Instantiate(tablePrefab);
    // Both tables are placed 20 units below and relative to their container's Title child.
    tableTech.GetComponent<EcoTable>().initTable(itemElement.TechData, techDataContainer, new Vector2(0f,-20f));
    tableTech.GetComponent<EcoRelativPositioning>().referenceObj=techDataContainer.transform.GetChild(0).gameObject;

    // Display Materials
    GameObject tableMaterials =  Instantiate(tablePrefab);
    tableMaterials.GetComponent<EcoTable>().initTable(itemElement.Materials, materialsContainer, new Vector2(0f,-20f));
    tableMaterials.GetComponent<EcoRelativPositioning>().referenceObj=materialsContainer.transform.GetChild(0).gameObject;

    // relative next to tech data
    materialsContainer.GetComponent<EcoRelativPositioning>().referenceObj = techDataContainer;
  }
// ---------------------------------------------------------------------------------------------


  public void showView() {
    gameObject.SetActive(true);

    // if calced values are not still there (hard reset) resets
    if(!calcValuesSet){
      // When values already exist, the last shown figures and the speed are kept as they are.
      insertCalculatedValues();
    }
  }
  

  public void openWebsite() {
    Application.OpenURL(itemElement.Link.getLabelText());
  }


  // DisplayController
  public void clickDisplayNextN(){
    if(blockedDisplayNextN) return;
    if(ecoCalc.nextNAsRotSpeed()){
      setCalculatedValues();
      blockedDisplayPrevN=false;
    } else {
      popUpContainer.transform.GetChild(0).gameObject.SetActive(true);
      popUpContainer.transform.GetChild(1).gameObject.SetActive(false);
      popUpContainer.SetActive(true); 
      blockedDisplayNextN=true;
    }
  }


  public void clickDisplayPreviousN(){
    if(blockedDisplayPrevN) return;
    // This mirrors the up-step: a failure shows popup 1 and blocks down-steps, and a success
    // unblocks up-steps.
    if(ecoCalc.previousNAsRotSpeed()){
      setCalculatedValues();
      blockedDisplayNextN=false;
    } else {
      popUpContainer.transform.GetChild(0).gameObject.SetActive(false);
      popUpContainer.transform.GetChild(1).gameObject.SetActive(true);
      popUpContainer.SetActive(true); 
      blockedDisplayPrevN=true;
    }
  }

  public void clickDisplayNextFixN(){

    // only is shown for display3
    if(itemElement.DisplayPanelIndex!=3){
      return;
    }

    // nIndex cycles 1 to 2 to 3 and back to 1. Any other value leaves the speed unchanged but
    // still recalculates.
    if(displayController.nIndex==1){
      ecoCalc.setEcoPowerAttributesBySpeed(ecoCalc.N2);
      displayController.nIndex=2;
    }
    else if(displayController.nIndex==2){
      ecoCalc.setEcoPowerAttributesBySpeed(ecoCalc.N3);
      displayController.nIndex=3;
    }
    else if(displayController.nIndex==3){
      ecoCalc.setEcoPowerAttributesBySpeed(ecoCalc.N1);
      displayController.nIndex=1;
    }

    setCalculatedValues();
    // The label is the EcoText with the index appended. For example, index 2 adds "2".
    displayController.nText.text = displayController.nText.gameObject.GetComponent<EcoText>().getText() + displayController.nIndex.ToString();
  }

  public void clickDisplayPreviousFixN(){
    // only is shown for display3
    if(itemElement.DisplayPanelIndex!=3){
      return;
    }

    // The reverse cycle goes 1 to 3 to 2 and back to 1.
    if(displayController.nIndex==1){
      ecoCalc.setEcoPowerAttributesBySpeed(ecoCalc.N3);
      displayController.nIndex=3;
    }
    else if(displayController.nIndex==2){
      ecoCalc.setEcoPowerAttributesBySpeed(ecoCalc.N1);
      displayController.nIndex=1;
    }
    else if(displayController.nIndex==3){
      ecoCalc.setEcoPowerAttributesBySpeed(ecoCalc.N2);
      displayController.nIndex=2;
    }

    setCalculatedValues();
    displayController.nText.text = displayController.nText.gameObject.GetComponent<EcoText>().getText() + displayController.nIndex.ToString();
  }

  public void clickDisplayN1(){
    // The direct speed buttons ignore the blocked flags. A step without saving is still rejected
    // inside setCalculatedValues.
    ecoCalc.setEcoPowerAttributesBySpeed(ecoCalc.N1); 
    setCalculatedValues();
  }


  public void clickDisplayN2(){
    ecoCalc.setEcoPowerAttributesBySpeed(ecoCalc.N2);
    setCalculatedValues();
  }


  public void clickDisplayN3(){
    ecoCalc.setEcoPowerAttributesBySpeed(ecoCalc.N3);
    setCalculatedValues();
  }


  public void clickDisplayInfo(){
    string pText ="P";
    // The number is padded to four characters with spaces. For example, 1200 gives "P1200", 850
    // gives "P 850" and 50 gives "P  50".
    if((int)ecoCalc.getP1()<1000) pText+=" ";
    if((int)ecoCalc.getP1()<100) pText+=" ";
    displayController.displayPText.text=pText+((int)ecoCalc.getP1()).ToString();
  }


  private void lightLEDs(){
    if(displayController.hasLEDs){
      // Child 0 of each button is its light, and exactly one is lit when the speed matches N1, N2
      // or N3. If N values coincide, the first match wins. If none match, all lights are off.
      if (ecoCalc.RotationSpeed == ecoCalc.N1){
        displayController.n1.transform.GetChild(0).gameObject.SetActive(true);
        displayController.n2.transform.GetChild(0).gameObject.SetActive(false);
        displayController.n3.transform.GetChild(0).gameObject.SetActive(false);
      }
      else if (ecoCalc.RotationSpeed == ecoCalc.N2){
        displayController.n1.transform.GetChild(0).gameObject.SetActive(false);
        displayController.n2.transform.GetChild(0).gameObject.SetActive(true);
        displayController.n3.transform.GetChild(0).gameObject.SetActive(false);
      }
      else if (ecoCalc.RotationSpeed == ecoCalc.N3){
        displayController.n1.transform.GetChild(0).gameObject.SetActive(false);
        displayController.n2.transform.GetChild(0).gameObject.SetActive(false);
        displayController.n3.transform.GetChild(0).gameObject.SetActive(true);
      }
      else{
        displayController.n1.transform.GetChild(0).gameObject.SetActive(false);
        displayController.n2.transform.GetChild(0).gameObject.SetActive(false);
        displayController.n3.transform.GetChild(0).gameObject.SetActive(false);
      }
    }
  }


  public void clickPopUpClose(){
    // Only the popup is hidden. Any blocked step stays blocked.
    popUpContainer.SetActive(false);
  }


  private void checkNoOpt(){
    // set correct text
    noOptContainer.GetComponent<TextMeshProUGUI>().text = noOptContainer.GetComponent<EcoText>().getText().Replace("%s",itemElement.Id);

    // set correct visibility
    if(ecoCalc.notEnoughPower()){
      // Only the alpha is swapped, so the interactable and raycast settings of the hidden group
      // are left as they were.
      costContainer.transform.GetChild(0).GetComponent<CanvasGroup>().alpha=0;
      noOptContainer.GetComponent<CanvasGroup>().alpha=1;
    }
    else{
      costContainer.transform.GetChild(0).GetComponent<CanvasGroup>().alpha=1;
      noOptContainer.GetComponent<CanvasGroup>().alpha=0;
    }
  }
}
