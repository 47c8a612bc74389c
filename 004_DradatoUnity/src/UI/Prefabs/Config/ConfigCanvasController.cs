/*
 * Runs a single, persistent, tabbed settings canvas. Awake keeps the first instance alive across
 * scene loads and hides it. Start wires the submit, reset, factory-reset and tab buttons, and
 * enabling the canvas opens the first tab. Panels call the create methods to build labelled
 * dropdowns, text fields and checkboxes from prefabs, and each call records its XmlAttribute
 * together with the UI component that holds its value in xmlAttributes. Saving has every panel
 * save, writes the user config and then invokes delegateSaved, while both kinds of reset are
 * forwarded to every panel.
 */
using ZenmeTra.XML.Config;
using System;
using System.Collections.Generic;
using System.Xml;
using UnityEngine;
using UnityEngine.UI;
using TMPro;

namespace Dradato.Unity.UI.Prefabs.Config
{
/// <summary>
/// Main canvas contrpoller of the config UI framework. Manages all AbstractConfigPanels and heir values.
/// </summary>
public class ConfigCanvasController : MonoBehaviour
{
  /// <summary>
  /// Singleton cache.
  /// </summary>
  private static ConfigCanvasController instance;

  /// <summary>
  /// Callback of another class, that needs action on save, e.g. apply changed settings immediatly.
  /// </summary>
  public delegate void OnSaved();
    
  // Submit Button (Components)
  public Button submitBtn;
  // Reset Button (Components)
  public Button resetBtn;
  /// <summary>
  /// Reset-to-factory button, wired in Start to resetToSystemDefaults.
  /// </summary>
  public Button resetSystemBtn;

  [Header("Prefab Input References:")]

  //Label Prefab:
  public GameObject labelPrefab;
  /// <summary>
  /// The dropdown and text field prefabs need their label Text at child 0 and their Dropdown or
  /// InputField at child 1, because the create methods read them by child index.
  /// </summary>
  public GameObject dropdownPrefab;
  public GameObject textFieldPrefab;
  /// <summary>
  /// The checkbox prefab needs a Toggle at child 0, with its label Text at that Toggle's child 1.
  /// </summary>
  public GameObject checkboxPrefab;
  /// <summary>
  /// Default color for labels and captions.
  /// </summary>
  public Color labelTextColor;

  [Header("Panel:")]

  // Headline
  public Text headlineLabel;

  [Header("Tabs (optional):")]
  //Tabs (Components)
  public List<Button> tabButtons;
  /// <summary>
  /// tabPanels[i] is opened by tabButtons[i], so both lists must have the same length and order;
  /// Awake throws if the counts differ.
  /// </summary>
  public List<AbstractConfigPanel> tabPanels;
  /// <summary>
  /// Number of tab buttons = number of tab panels.
  /// </summary>
  private int tabCount                                             = -1;
  /// <summary>
  /// Currently visible tab.
  /// </summary>
  private int activeIndex                                          = -1;

  /// <summary>
  /// Attributes managed by this config, to be saved in config.
  /// </summary>
  protected List<KeyValuePair<XmlAttribute, object>> xmlAttributes = null;
  /// <summary>
  /// Attached handler for external callbacks, e.g. applying changes at runtime or close the settings.
  /// </summary>
  public OnSaved delegateSaved = null;



  /// <summary>
  /// Singleton acces.
  /// </summary>
  public static ConfigCanvasController Instance
  {
    // Stays null until the first instance has run Awake.
    get
    {
      return instance;
    }
  }



  /// <summary>
  /// Early init of this object.
  /// </summary>
  protected virtual void Awake()
  {
    // Only the first instance to wake claims the singleton; any later one skips this block and
    // destroys its own GameObject.
    if (instance == null)
    {
      // Start indexes tabButtons with panel indices, so a count mismatch would fail there if it
      // were not caught here.
      if (tabButtons.Count != tabPanels.Count)
      {
          throw new ApplicationException("ConfigCanvas broken. Tabs do not match buttons");
      }
      instance = this;
      // Keeps the canvas and its panels when scenes change.
      DontDestroyOnLoad (gameObject);

      // tabCount stays -1 on duplicate instances, so their tab loops never run.
      tabCount = tabPanels.Count;

      if (headlineLabel != null)
      {
        // Rich-text bold tags are used, so the headline Text needs rich text enabled.
        headlineLabel.text = "<b>CONFIGURATOR - Unity 7M - " + Application.productName + "</b> v." + Application.version;
      }

      // The canvas starts hidden, and Unity delays Start until the object is first activated, so
      // button listeners are not attached before the first show.
      hide();
      return;
    }

    // Destroy if another singleton instance exists.
    Destroy(this.gameObject);
  }
    
    // Use this for initialization
    protected virtual void Start ()
    {
        //Submit button
        if (submitBtn != null)
            submitBtn.onClick.AddListener(save);

        //Reset button
        if (resetBtn != null)
            resetBtn.onClick.AddListener(reset);

        if (resetSystemBtn != null)
          resetSystemBtn.onClick.AddListener(resetToSystemDefaults);

        // Tabs
        for(int i=0; i<tabCount; i++)
        {
          // Copies the loop variable so each listener captures its own index; capturing i directly
          // would give every button the value tabCount.
          int index = i;
          tabButtons[i].onClick.AddListener(()=>changeTab(index));
        }

        // Created only when Start runs, so createTextDropdown and createCheckbox need the canvas
        // to have been shown once before panels build their components.
        xmlAttributes = new List<KeyValuePair<XmlAttribute, object>>();
    }

  /// <summary>
  /// Unity object event function.
  /// </summary>
  protected void OnEnable()
  {
    // Opens tab 0 when no tab is active, for example on first enable or after OnDisable has
    // cleared activeIndex.
    if (tabPanels != null && tabCount > 0 && activeIndex == -1)
    {
      changeTab(0);
    }
  }
  
  /// <summary>
  /// Unity object event function.
  /// </summary>
  protected void OnDisable()
  {
    // Clearing the active tab makes the next OnEnable return to the first tab.
    activeIndex = -1;
    for(int i=0; i<tabCount; i++)
    {
      tabPanels[i].gameObject.SetActive(false);
    }
  }
  


  /// <summary>
  /// Show or hide the config UI.
  /// </summary>
  public void toggle()
  {
    // activeInHierarchy is also false when a parent is inactive; show then only activates this
    // object and leaves the parent as it is.
    if (this.gameObject.activeInHierarchy)
    {
      hide();
    }
    else
    {
      show();
    }
  }

  /// <summary>
  /// Show the config UI.
  /// </summary>
  public virtual void show()
  {
    this.gameObject.SetActive(true);
  }

  /// <summary>
  /// Hide the config UI.
  /// </summary>
  public virtual void hide()
  {
    this.gameObject.SetActive(false);
  }





  #region COMPONENT CREATING




  #region TAB MANAGEMENT

  /// <summary>
  /// Change to tab with given index.
  /// </summary>
  /// <param name="index">Index of config tad.</param>
  public virtual void changeTab(int index)
  {
    // Reselecting the current tab does nothing.
    if (index == activeIndex)
    {
      return;
    }
    if (index >= tabCount)
    {
      throw new IndexOutOfRangeException("changeTab index");
    }
    // Exactly one panel ends up active, e.g. index 1 of 3 activates panel 1 and deactivates panels
    // 0 and 2.
    for(int i=0; i<tabCount; i++)
    {
      if(i == index)
        tabPanels[i].gameObject.SetActive(true);
      else
        tabPanels[i].gameObject.SetActive(false);
    }

    activeIndex = index;
  }

  /// <summary>
  /// Change to config tab with given name.
  /// </summary>
  /// <param name="tabName">Name of config tab (=gameObject name).</param>
  public virtual void changeTab(string tabName)
  {
    // Matches on the panel GameObject's name and hides every non-matching panel. If no name
    // matches, all panels are hidden and activeIndex keeps its old value.
    for(int i=0; i<tabCount; i++)
    {
      if(tabPanels[i].gameObject.name.Equals(tabName))
      {
        // An already active matching panel is left untouched.
        if (i != activeIndex)
        {
          tabPanels[i].gameObject.SetActive(true);
          activeIndex = i;
        }
      }
      else
        tabPanels[i].gameObject.SetActive(false);
    }
  }
  #endregion





  #region CONFIG COMPONENTS

  /// <summary>
  /// Create a config dropdown menu.
  /// </summary>
  /// <param name="attr">Attached config attribute.</param>
  /// <param name="optionList">Available options.</param>
  /// <param name="activeOption">Active option.</param>
  /// <param name="parent">Parent transform.</param>
  /// <param name="pos">Position</param>
  /// <returns>The created dropdown.</returns>
  public Dropdown createTextDropdown(XmlAttribute attr, List<string> optionList, string activeOption, Transform parent, Vector2 pos, string alternativeLabel = null)
  {
    GameObject dropDownObject = Instantiate (dropdownPrefab);
    // Attaches to the panel's transform before local position and scale are set, so both are
    // relative to the parent.
    dropDownObject.transform.SetParent (parent);

    // Set Object Position:
    (dropDownObject.GetComponent<RectTransform>()).localPosition = pos;
    (dropDownObject.GetComponent<RectTransform>()).localScale = new Vector3(1f, 1f, 1f);

    // The label shows the attribute's name unless an alternative label is passed.
    Text labelText = (dropDownObject.transform.GetChild(0)).GetComponent<Text>();
    // Enter Name to the Label:
    if (alternativeLabel == null)
    {
        labelText.text = attr.Name;
    }
    else
    {
        labelText.text = alternativeLabel;
    }

    // Set Label Text Color:
    if(labelText != null)
    {
        labelText.color = labelTextColor;
    }

    Dropdown dropdownScript = (dropDownObject.transform.GetChild(1)).GetComponent<Dropdown>();
    dropdownScript.AddOptions(optionList);
    // Selects the option whose text equals activeOption, e.g. options Low, High with activeOption
    // High gives 1; FindIndex returns -1 when nothing matches.
    dropdownScript.value = dropdownScript.options.FindIndex(x=>x.text.Equals(activeOption));

    // Stores the dropdown's caption Text rather than the Dropdown, so saving reads the displayed
    // option string.
    xmlAttributes.Add(new KeyValuePair<XmlAttribute,object>(attr, dropdownScript.transform.GetChild(0).GetComponent<Text>()));

    return dropdownScript;
  }

  /// <summary>
  /// Create a config textfield.
  /// </summary>
  /// <param name="attr">Attached config attribute</param>
  /// <param name="value">Current available value as text.</param>
  /// <param name="parent">Parent transform.</param>
  /// <param name="pos">Position.</param>
  /// <returns>The created textfield.</returns>
  public InputField createTextInput(XmlAttribute attr, string value, Transform parent, Vector2 pos, string alternativeLabel = null)
  {
    GameObject textFieldObject = Instantiate (textFieldPrefab);
    textFieldObject.transform.SetParent (parent);

    // Set Object Position:
    (textFieldObject.GetComponent<RectTransform>()).localPosition = pos;
    (textFieldObject.GetComponent<RectTransform>()).localScale = new Vector3(1f, 1f, 1f);

    Text labelText = (textFieldObject.transform.GetChild(0)).GetComponent<Text>();
    // Enter Name to the Label:
    if (alternativeLabel == null)
    {
        labelText.text = attr.Name;
    }
    else
    {
        labelText.text = alternativeLabel;
    }

    // Set Label Text Color:
    if(labelText != null)
    {
        labelText.color = labelTextColor;
    }

    InputField inputScript = (textFieldObject.transform.GetChild(1)).GetComponent<InputField>();
    inputScript.text = value;

    // Creates the list on demand, so text inputs can be built even before Start has run.
    if (xmlAttributes == null)
    {
        xmlAttributes =  new List<KeyValuePair<XmlAttribute, object>>();
    }
    // Stores the InputField's display Text, which saveInUserConfig reads as a Text entry.
    xmlAttributes.Add(new KeyValuePair<XmlAttribute, object>(attr, inputScript.textComponent));

    return inputScript;
  }

  /// <summary>
  /// Create a config checkbox (radiobutton).
  /// </summary>
  /// <param name="attr">Attached config attribute.</param>
  /// <param name="value">Current available value.</param>
  /// <param name="parent">Parent transform.</param>
  /// <param name="pos">Position.</param>
  /// <returns>The created checkbox.</returns>
  public Toggle createCheckbox(XmlAttribute attr, bool value, Transform parent, Vector2 pos, string alternativeLabel = null)
  {
    GameObject checkboxObject = Instantiate(checkboxPrefab);
    checkboxObject.transform.SetParent(parent);

    // Set Object Position:
    (checkboxObject.GetComponent<RectTransform>()).localPosition = pos;
    (checkboxObject.GetComponent<RectTransform>()).localScale = new Vector3(1f, 1f, 1f);

    Toggle checkboxScript = (checkboxObject.transform.GetChild(0)).GetComponent<Toggle>();
    // The toggle state is set before the label, from the bool value passed in.
    checkboxScript.isOn = value;

    Text labelText = (checkboxObject.transform.GetChild(0).GetChild(1)).GetComponent<Text>();
    // Enter Name to the Label:
    if (alternativeLabel == null)
    {
        labelText.text = attr.Name;
    }
    else
    {
        labelText.text = alternativeLabel;
    }

    // Set Label Text Color:
    if(labelText != null)
    {
        labelText.color = labelTextColor;
    }

    // Stores the Toggle itself, so saving writes its isOn state.
    xmlAttributes.Add(new KeyValuePair<XmlAttribute,object>(attr, checkboxScript));

    return checkboxScript;
  }

  /// <summary>
  /// Create a plain text label.
  /// </summary>
  /// <param name="label">Text.</param>
  /// <param name="parent">Parent transform.</param>
  /// <param name="pos">Position.</param>
  public void createLabel(string label, Transform parent, Vector2 pos)
  {
    GameObject labelObject = Instantiate (labelPrefab);
    labelObject.transform.SetParent (parent);

    (labelObject.GetComponent<RectTransform>()).localPosition = pos;
    (labelObject.GetComponent<RectTransform>()).localScale = new Vector3(1f, 1f, 1f);

    // Plain labels carry their Text on the prefab root and are not recorded in xmlAttributes, so
    // they are never saved.
    Text labelText = labelObject.GetComponent<Text>();
    labelText.text = label;
    // Set Label Text Color:
    if(labelText != null)
    {
      labelText.color = labelTextColor;
    }
  }

#endregion




  #endregion






  /// <summary>
  /// Write the values of the managed components into their attributes and save the user config.
  /// </summary>
  protected virtual void saveInUserConfig()
  {
    // Uses exact type checks, so entries whose component is a subclass of Text or Toggle, or any
    // other type, leave their attribute unchanged.
    foreach(KeyValuePair<XmlAttribute, object> entry in xmlAttributes)
    {
      if (entry.Value.GetType() == typeof(Text))
        entry.Key.Value = ((Text)entry.Value).text;
      else if (entry.Value.GetType() == typeof(Toggle))
        entry.Key.Value = ((Toggle)entry.Value).isOn.ToString().ToLower();
    }

    // All attribute values are written before the single save of the user config.
    XMLConfig.Instance.UserConfig.save();
  }

  /// <summary>
  /// Save data of each panel.
  /// </summary>
  protected virtual void save()
  {
    // Panels save first so that their values are in the config before it is written to storage.
    foreach(AbstractConfigPanel panel in tabPanels)
    {
        panel.save();
    }

    // delegateSaved is invoked only after the config has been written, so listeners see the saved
    // values.
    XMLConfig.Instance.UserConfig.save();

    // External save triggered.
    if (delegateSaved != null)
      delegateSaved();
  }

  /// <summary>
  /// Reset to last user config (all panels).
  /// </summary>
  protected virtual void reset()
  {
    // Only the panels are reset; the user config is not written here.
    foreach(AbstractConfigPanel panel in tabPanels)
    {
        panel.reset();
    }
  }

  /// <summary>
  /// Reset to factory settings (all panels).
  /// </summary>
  protected virtual void resetToSystemDefaults()
  {
    // The config is reset to factory values before any panel is notified.
    XMLConfig.Instance.resetToSystem();

    foreach(AbstractConfigPanel panel in tabPanels)
    {
        panel.resetToSystemDefaults();
    }
  }
}
}
