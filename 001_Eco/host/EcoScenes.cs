/*
 * The player's part for Eco, as Unity does it from the project's scenes and prefabs: builds the
 * Loading scene, builds the Main scene when the loading controller asks for it (objects,
 * components, child layout and button wiring that Eco's scripts look up) and registers the
 * Resources prefabs Prefabs/Display1 and Prefabs/Display3. Each scene is built under an inactive
 * root and then activated, so the scripts' Awake sees the values set here, as Unity's serialized
 * fields.
 */
using System;
using System.Reflection;
using System.Collections.Generic;
using TMPro;
using UnityEngine;
using UnityEngine.Events;
using UnityEngine.SceneManagement;
using UnityEngine.UI;

/// <summary>
/// Builds Eco's scene objects in code and fills in the fields that the Eco scripts read.
/// buildLoading runs first: it registers the two display prefabs, subscribes buildMain to the Main
/// scene request and starts the loading controller. buildMain lays out the whole canvas, and the
/// private helpers (obj, text, tmp, button, overlay, prefab) make each child and attach its label
/// or click listener. The canvas size comes from Screen when the scene is built, and afterwards
/// only resize changes it. resize looks the canvas up by the name "Canvas".
/// </summary>
public static class EcoScenes
{
    /// <summary>
    /// These names are also the scene roots' object names; EcoPlayer.start runs frames until the
    /// active scene name equals MAIN.
    /// </summary>
    public const string LOADING = "Loading";
    public const string MAIN = "Main";

    /// <summary>The overlays and popups whose visibility the screen print reports.</summary>
    public static readonly HashSet<string> Panels = new HashSet<string> { "CalcBase", "PrivacyItem", "PrivacyCalc", "MailPopUp", "PopUp" };

    /// <summary>Registers the prefabs and builds the Loading scene; the Main scene follows on request.</summary>
    public static void buildLoading()
    {
        // Both prefabs are registered before the loading scene exists; variant 1 gets the LED
        // buttons N1 to N3, variant 3 gets the N label and next/previous buttons instead.
        Resources.Register("Prefabs/Display1", display(1));
        Resources.Register("Prefabs/Display3", display(3));
        // Only a request for MAIN builds anything; requests for any other name are ignored.
        SceneManager.SceneRequested += name => { if (name == MAIN) buildMain(); };
        SceneManager.ActiveSceneName = LOADING;

        GameObject root = new GameObject(LOADING);
        // The root stays inactive so that adding the controller does not wake it before
        // mainSceneName is set.
        root.SetActive(false);
        EcoLoadingSceneController loading = root.AddComponent<EcoLoadingSceneController>();
        // mainSceneName is a private instance field, so it is set through reflection; if the field
        // is not found, GetField returns null and SetValue throws a NullReferenceException.
        typeof(EcoLoadingSceneController).GetField("mainSceneName", BindingFlags.NonPublic | BindingFlags.Instance).SetValue(loading, MAIN);
        // Activating the root wakes the loading controller with its scene name already in place.
        root.SetActive(true);
    }

    public static void buildMain()
    {
        GameObject canvas = new GameObject("Canvas");
        // Everything below is built while the canvas is inactive, so no controller's Awake runs
        // before its fields are filled.
        canvas.SetActive(false);
        canvas.GetComponent<RectTransform>().sizeDelta = new Vector2(Screen.width, Screen.height);
        EcoMainSceneController main = canvas.AddComponent<EcoMainSceneController>();

        // Calc view: child 0 is the content that the sliders' width follows.
        EcoCalcViewController calc = obj("CalcView", canvas).AddComponent<EcoCalcViewController>();
        GameObject content = obj("Content", calc.gameObject);
        // The content is 60 less than the screen's width, so a 1920-wide screen gives 1860; resize
        // does not update it later.
        content.GetComponent<RectTransform>().sizeDelta = new Vector2(Screen.width - 60, 900);
        calc.title = tmp("Title", content, null, 48f);
        calc.title.gameObject.AddComponent<EcoScaler>();
        color(calc.title.gameObject, EcoColorDraw.EcoColor.darkBlue);
        calc.subtitle = tmp("Subtitle", content, null, 30f);
        calc.infoText = tmp("Info", content, null, 20f);
        calc.setupContainer = obj("Setup", content);
        // The slider prefab is its own root and is not a child of the canvas.
        calc.setupSliderPrefab = sliderPrefab();
        main.calcView = calc;
        // CalcBtn and BackBtn both call toggleViews, so together they switch between the calc view
        // and the item view.
        main.calcBtn = button("CalcBtn", calc.gameObject, "calc_btn", main.toggleViews);
        color(main.calcBtn.gameObject, EcoColorDraw.EcoColor.lightBlue);
        main.privacyStatementBtnCalcPanel = button("PrivacyBtnCalc", calc.gameObject, "privacy_statement_btn", main.togglePrivacyStatementViewCalcPanel);

        // Item view: header buttons, the item views' container and the pump menu.
        EcoItemViewController items = obj("ItemView", canvas).AddComponent<EcoItemViewController>();
        main.itemView = items;
        GameObject header = obj("Header", items.gameObject);
        color(header.AddComponent<Image>().gameObject, EcoColorDraw.EcoColor.grey);
        main.backBtn = button("BackBtn", header, "back_btn", main.toggleViews);
        // CostBtn and InfoBtn share toggleCostInfo, so either one toggles the cost and info
        // panels.
        items.costBtn = button("CostBtn", header, "cost_btn", items.toggleCostInfo);
        items.infoBtn = button("InfoBtn", header, "info_btn", items.toggleCostInfo);
        main.baseBtn = button("BaseBtn", header, "calc_base_btn", main.toggleCalcBaseView);
        main.emailBtn = button("EmailBtn", header, "email_btn", main.clickEmail);
        main.privacyStatementBtnItemPanel = button("PrivacyBtnItem", header, "privacy_statement_btn", main.togglePrivacyStatementViewItemPanel);
        items.itemViewContainer = obj("Items", items.gameObject);
        items.itemViewPrefab = itemViewPrefab();

        EcoMenuController menu = obj("MenuBar", items.gameObject).AddComponent<EcoMenuController>();
        menu.itemView = items;
        // Mask, Viewport and Menu are nested in that order, and the menu field holds the innermost
        // object.
        menu.menu = obj("Menu", obj("Viewport", obj("Mask", menu.gameObject)));
        // Each lambda captures menu: MoreLeft passes false and MoreRight passes true.
        menu.moreL = button("MoreLeft", menu.gameObject, null, () => menu.clickMore(false));
        menu.moreR = button("MoreRight", menu.gameObject, null, () => menu.clickMore(true));
        menu.menuElementPrefab = menuItemPrefab();

        // Overlays: each has a panel at child 0 that is sized to the screen.
        GameObject panel = overlay("CalcBase", canvas, "CloseCalcBaseBtn", main.toggleCalcBaseView);
        items.calcBaseTitle = text("Title", panel, null);
        items.calcBaseInfo = tmp("Info", panel, null, 20f);
        // The controller's toggle needs the container, which is reached as the panel's parent.
        main.calcBaseContainer = panel.transform.parent.gameObject;

        panel = overlay("PrivacyItem", canvas, "ClosePrivacyItemBtn", main.togglePrivacyStatementViewItemPanel);
        items.privacyStatementTitle = text("Title", panel, null);
        items.privacyStatementInfo = tmp("Info", panel, null, 20f);
        // The logo button is kept in no field; its only behaviour is the clickLogo listener.
        button("LogoBtn", panel, null, main.clickLogo);
        main.privacyStatementContainerItemPanel = panel.transform.parent.gameObject;

        panel = overlay("PrivacyCalc", canvas, "ClosePrivacyCalcBtn", main.togglePrivacyStatementViewCalcPanel);
        calc.privacyStatementTitle = text("Title", panel, null);
        calc.privacyStatementInfo = tmp("Info", panel, null, 20f);
        button("LogoBtn", panel, null, main.clickLogo);
        main.privacyStatementContainerCalcPanel = panel.transform.parent.gameObject;

        // The mail popup is not built through overlay, so it has no Panel child and its children
        // sit directly under it.
        main.noMailServicePopUp = obj("MailPopUp", canvas);
        text("Text", main.noMailServicePopUp, "no_mail_service_text");
        button("CloseMailBtn", main.noMailServicePopUp, "close_btn", main.closeMailPopUp);
        main.noMailServicePopUp.SetActive(false);
        // This listener is added after clickEmail, so a press runs clickEmail first and then shows
        // the popup.
        main.emailBtn.onClick.AddListener(() => main.noMailServicePopUp.SetActive(true));

        // This one activation wakes every controller under the canvas, with all references already
        // set.
        canvas.SetActive(true);
    }

    /// <summary>Keeps the root canvas at the screen size, as Unity's canvas does.</summary>
    public static void resize(int width, int height)
    {
        // Screen is updated first, so anything that reads Screen during the next frame sees the
        // new size.
        Screen.SetSize(width, height);
        GameObject canvas = GameObject.Find("Canvas");
        // Before Main is built, Find finds no Canvas, and only Screen changes.
        if (canvas) canvas.GetComponent<RectTransform>().sizeDelta = new Vector2(width, height);
    }

    static GameObject sliderPrefab()
    {
        // The slider row is 900 by 100.
        GameObject root = prefab("SliderPrefab", 900, 100);
        EcoSlider slider = root.AddComponent<EcoSlider>();
        EcoScaler scale = root.AddComponent<EcoScaler>();
        // The scaler widens the row but leaves font sizes alone.
        scale.scaleFontSize = false;
        scale.scaleWidth = true;
        root.AddComponent<EcoRelativPositioning>();
        slider.title = text("Title", root, null);
        slider.note = text("Note", root, null);
        slider.valueNote = text("Value", root, null);
        slider.slider = obj("Slider", root).AddComponent<Slider>();
        slider.handle = obj("Handle", slider.slider.gameObject).AddComponent<Image>();
        // The handle and the active image both get a 1x1 sprite from blankSprite.
        slider.handle.sprite = blankSprite();
        slider.activeImg = blankSprite();
        return root;
    }

    static GameObject menuItemPrefab()
    {
        GameObject root = prefab("MenuItemPrefab", 162.8f, 60);
        root.AddComponent<Image>();
        EcoMenuItem item = root.AddComponent<EcoMenuItem>();
        // The click listener is wired on the prefab itself, so every menu item made from it calls
        // its own EcoMenuItem.click.
        root.AddComponent<Button>().onClick.AddListener(item.click);
        item.title = text("Title", root, null);
        return root;
    }

    static GameObject tablePrefab()
    {
        GameObject root = prefab("TablePrefab", 400, 100);
        EcoTable table = root.AddComponent<EcoTable>();
        root.AddComponent<EcoRelativPositioning>();
        table.keys = tmp("Keys", root, null, 18f);
        table.values = tmp("Values", root, null, 18f);
        // Values gets horizontal relative positioning with Keys as its reference object.
        EcoRelativPositioning next = table.values.gameObject.AddComponent<EcoRelativPositioning>();
        next.horizontalPositioning = true;
        next.referenceObj = table.keys.gameObject;
        return root;
    }

    static GameObject itemViewPrefab()
    {
        GameObject root = prefab("ItemViewPrefab", 1890, 855);
        EcoItemView view = root.AddComponent<EcoItemView>();
        // itemTitles starts with Title at index 0, and PumpTitle is appended as index 1; itemImgs
        // starts empty and later receives PumpImg at index 0 and InfoImg at index 1.
        view.itemTitles = new List<TextMeshProUGUI> { tmp("Title", root, null, 40f) };
        view.itemSubtitles = new List<TextMeshProUGUI> { tmp("Subtitle", root, null, 24f) };
        view.itemImgs = new List<Image>();
        button("WebsiteBtn", root, null, view.openWebsite);
        view.tablePrefab = tablePrefab();

        // Cost: child 0 holds the calculated values, child 1 the picture and the display (child 2).
        view.costContainer = obj("Cost", root);
        // These canvas groups give the cost panel and its values an alpha, which the screen print
        // reports as group lines.
        view.costContainer.AddComponent<CanvasGroup>();
        GameObject values = obj("Values", view.costContainer);
        values.AddComponent<CanvasGroup>();
        // Each of these nine title texts is named after its own label id.
        foreach (string title in new[] { "existing_pump_title", "eco_pump_title", "power_year_title", "money_year_title", "hours_day_title", "saving_title", "total_saving_title", "noise_title", "payback_title" })
        {
            tmp(title, values, title, 20f);
        }
        // The value texts carry unit label ids; TotalSaving and NoiseLevel get none.
        view.powerYearExistingPump = tmp("PowerYearExisting", values, "power_year_unit", 24f);
        view.powerYearEcoPump = tmp("PowerYearEco", values, "power_year_unit", 24f);
        view.moneyYearExistingPump = tmp("MoneyYearExisting", values, "money_year_unit", 24f);
        view.moneyYearEcoPump = tmp("MoneyYearEco", values, "money_year_unit", 24f);
        view.hoursDayExistingPump = tmp("HoursDayExisting", values, "hours_day_unit", 24f);
        view.hoursDayEcoPump = tmp("HoursDayEco", values, "hours_day_unit", 24f);
        view.powerYearSaving = tmp("PowerYearSaving", values, "power_year_unit", 24f);
        view.moneyYearSaving = tmp("MoneyYearSaving", values, "money_year_unit", 24f);
        view.totalSaving = tmp("TotalSaving", values, null, 24f);
        view.noiseLevel = tmp("NoiseLevel", values, null, 24f);
        view.payBack = tmp("PayBack", values, "payback_unit", 24f);
        view.costSliderExistingPump = obj("CostSliderExisting", values).AddComponent<Slider>();
        view.costSliderEcoPump = obj("CostSliderEco", values).AddComponent<Slider>();
        view.timeSliderExistingPump = obj("TimeSliderExisting", values).AddComponent<Slider>();
        view.timeSliderEcoPump = obj("TimeSliderEco", values).AddComponent<Slider>();
        view.savingSlider = obj("SavingSlider", values).AddComponent<Slider>();
        GameObject displayPanel = obj("DisplayPanel", view.costContainer);
        view.itemImgs.Add(obj("PumpImg", displayPanel).AddComponent<Image>());
        view.itemTitles.Add(tmp("PumpTitle", displayPanel, null, 24f));

        // Info: the text on the left, tech data and materials tables on the right.
        view.infoContainer = obj("InfoPanel", root);
        // The info panel starts at alpha 0, while the cost panel keeps its default alpha, so cost
        // is the visible side at first.
        view.infoContainer.AddComponent<CanvasGroup>().alpha = 0;
        GameObject infoBox = obj("InfoBox", obj("InfoLeft", view.infoContainer));
        view.itemImgs.Add(obj("InfoImg", infoBox).AddComponent<Image>());
        view.infoText = tmp("InfoText", infoBox, null, 20f);
        GameObject infoRight = obj("InfoRight", view.infoContainer);
        view.techDataContainer = obj("TechData", infoRight);
        tmp("Title", view.techDataContainer, "tech_data_title", 24f);
        view.materialsContainer = obj("Materials", infoRight);
        view.materialsContainer.AddComponent<EcoRelativPositioning>().horizontalPositioning = true;
        tmp("Title", view.materialsContainer, "materials_title", 24f);

        // Popup: child 0 no higher speed or no saving, child 1 no lower speed, child 3 close.
        view.popUpContainer = obj("PopUp", root);
        tmp("NoMoreText", view.popUpContainer, "popup_no_more_saving_text", 24f);
        tmp("NoLowerText", view.popUpContainer, "popup_no_lower_n_text", 24f);
        obj("Background", view.popUpContainer).AddComponent<Image>();
        // Background is added before the close button, so the close button ends up as the fourth
        // child; it gets no listener here.
        button("PopUpCloseBtn", view.popUpContainer, "close_btn", null);
        // The popup is built hidden.
        view.popUpContainer.SetActive(false);

        view.noOptContainer = obj("NoOpt", root);
        // A null name puts the text and its label on NoOpt itself instead of on a new child.
        tmp(null, view.noOptContainer, "no_opt_text", 24f);
        view.noOptContainer.AddComponent<CanvasGroup>().alpha = 0;
        return root;
    }

    static GameObject display(int variant)
    {
        GameObject root = prefab("Display" + variant, 300, 400);
        EcoItemDisplay display = root.AddComponent<EcoItemDisplay>();
        display.displayNText = text("NText", root, null);
        display.displayPText = text("PText", root, null);
        display.up = button("UpBtn", root, null, null);
        display.down = button("DownBtn", root, null, null);
        // Variant 3 returns early, so hasLEDs keeps its default and no N buttons, LEDs or info
        // button are made.
        if (variant == 3)
        {
            display.nText = text("NLabel", root, "display_n_text");
            display.nextNBtn = button("NextNBtn", root, null, null);
            display.prevBtn = button("PrevNBtn", root, null, null);
            return root;
        }
        display.hasLEDs = true;
        display.n1 = button("N1Btn", root, null, null);
        display.n2 = button("N2Btn", root, null, null);
        display.n3 = button("N3Btn", root, null, null);
        foreach (Button n in new[] { display.n1, display.n2, display.n3 })
        {
            // These buttons have no caption, so the LED text becomes child 0 of each button, and
            // it starts hidden.
            text("LED", n.gameObject, null).text = "LED";
            n.transform.GetChild(0).gameObject.SetActive(false);
        }
        display.info = button("DisplayInfoBtn", root, null, null);
        return root;
    }

    static GameObject overlay(string name, GameObject canvas, string closeName, UnityAction close)
    {
        // The container takes the overlay's name, which the screen print matches against Panels.
        GameObject container = obj(name, canvas);
        GameObject panel = obj("Panel", container);
        button(closeName, panel, "close_btn", close);
        container.SetActive(false);
        return panel;
    }

    static GameObject prefab(string name, float width, float height)
    {
        GameObject root = new GameObject(name);
        // The size is set after MakePrefab, on the object that was passed to it.
        Engine.MakePrefab(root);
        root.GetComponent<RectTransform>().sizeDelta = new Vector2(width, height);
        return root;
    }

    static GameObject obj(string name, GameObject parent)
    {
        GameObject go = new GameObject(name);
        go.transform.SetParent(parent.transform);
        return go;
    }

    static Text text(string name, GameObject parent, string labelId)
    {
        Text t = obj(name, parent).AddComponent<Text>();
        label(t.gameObject, labelId);
        return t;
    }

    static TextMeshProUGUI tmp(string name, GameObject parent, string labelId, float fontSize)
    {
        // When name is null, tmp puts the component on the parent and no child is made.
        GameObject go = name == null ? parent : obj(name, parent);
        TextMeshProUGUI t = go.AddComponent<TextMeshProUGUI>();
        t.fontSize = fontSize;
        label(go, labelId);
        return t;
    }

    static void label(GameObject go, string labelId)
    {
        // Without a label id no EcoText is added, so the text keeps whatever the code sets.
        if (labelId != null) go.AddComponent<EcoText>().labelId = labelId;
    }

    /// <summary>A button with an image and, where it has a label, its caption at child 0.</summary>
    static Button button(string name, GameObject parent, string labelId, UnityAction onClick)
    {
        GameObject go = obj(name, parent);
        go.AddComponent<Image>();
        Button b = go.AddComponent<Button>();
        if (onClick != null) b.onClick.AddListener(onClick);
        // A caption is added only when a label id is given, so its Text is then the button's first
        // child.
        if (labelId != null) text("Text", go, labelId);
        return b;
    }

    static void color(GameObject go, EcoColorDraw.EcoColor c)
    {
        go.AddComponent<EcoColorDraw>().color = c;
    }

    static Sprite blankSprite()
    {
        // A 1x1 RGB texture without mipmaps gives a sprite that covers the whole texture, with its
        // pivot at the corner.
        Texture2D tex = new Texture2D(1, 1, TextureFormat.RGB24, false);
        return Sprite.Create(tex, new Rect(0, 0, 1, 1), Vector2.zero);
    }
}
