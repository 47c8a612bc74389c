/*
 * Runs the main scene, where two full-width panels, the calc view and the item view, slide
 * sideways so that one sits on screen at x 0 and the other is parked one panel width to the side.
 * Update keeps the parked positions and overlay sizes in step with the screen, snaps the hidden
 * panel after a resize and advances the slide each frame. toggleViews only sets target positions
 * and, when leaving the calc view, passes the four slider values to the item view;
 * animateViewToggle does the movement. Other handlers toggle overlays, save a screenshot, close a
 * pop-up and open the logo link.
 */
using Eco.XML;
using ZenmeTra.Logging;
using System;
using UnityEngine;
using UnityEngine.UI;

public class EcoMainSceneController : MonoBehaviour
{
    public EcoCalcViewController calcView;
    public EcoItemViewController itemView;
    // base calc view
    public GameObject calcBaseContainer;
    // privacy statement view item panel
    public GameObject privacyStatementContainerItemPanel;
    // privavy statement view calc panel
    public GameObject privacyStatementContainerCalcPanel;
    public GameObject noMailServicePopUp;

    public Button calcBtn, emailBtn, backBtn, baseBtn,privacyStatementBtnItemPanel,privacyStatementBtnCalcPanel;

    /// <summary>
    /// The closed positions are recomputed from the panel width in Start and in every Update, so
    /// these 1024 values only hold before the first frame.
    /// </summary>
    private Vector2 lastSize, open = new Vector2(0f, 0f), closedItemView = new Vector2(1024, 0), closedCalcView = new Vector2(-1024, 0);

    /// <summary>
    /// Target x positions the slide moves toward; both start at 0, which matches the calc panel's
    /// open start, so nothing moves until toggleViews runs.
    /// </summary>
    private float targetCalcPos, targetItemPos;
    string emailText, currentEmailText;
    /// <summary>
    /// isAnimating stays true while the calc panel is more than 0.01 from its target, and it blocks
    /// repositioning on resize.
    /// </summary>
    bool emailTextSet, isAnimating;

    void Awake()
    {

    }

    void Start()
    {
        lastSize = gameObject.GetComponent<RectTransform>().sizeDelta;
        closedItemView = new Vector2(gameObject.GetComponent<RectTransform>().sizeDelta.x, 0);
        // The calc view parks to the left at minus the width and the item view to the right at
        // plus the width.
        closedCalcView = new Vector2(gameObject.GetComponent<RectTransform>().sizeDelta.x * -1, 0);
        calcView.gameObject.GetComponent<RectTransform>().anchoredPosition = open;
        itemView.gameObject.GetComponent<RectTransform>().anchoredPosition = closedItemView;
    }

    // Update is called once per frame
    void Update()
    {
        if(Screen.width < 1024 && Screen.height >= 768)
        {
            Debug.LogError("w to small!");
        }
        else if(Screen.height < 768 && Screen.width >= 1024)
        {
            Debug.LogError("h to small!");
        }
        else if (Screen.height < 768 && Screen.width < 1024)
        {
            Debug.LogError("w and h to small!");
        }
        closedItemView = new Vector2(gameObject.GetComponent<RectTransform>().sizeDelta.x, 0);
        closedCalcView = new Vector2(gameObject.GetComponent<RectTransform>().sizeDelta.x * -1, 0);
        // The first child of each overlay container is sized to the full screen in pixels every
        // frame.
        calcBaseContainer.transform.GetChild(0).GetComponent<RectTransform>().sizeDelta = new Vector2(Screen.width, Screen.height);
        privacyStatementContainerItemPanel.transform.GetChild(0).GetComponent<RectTransform>().sizeDelta = new Vector2(Screen.width, Screen.height);
        privacyStatementContainerCalcPanel.transform.GetChild(0).GetComponent<RectTransform>().sizeDelta = new Vector2(Screen.width, Screen.height);
        // A resize during a slide is handled only after the slide ends, because lastSize is left
        // unchanged until then.
        if (lastSize != gameObject.GetComponent<RectTransform>().sizeDelta && !isAnimating)
        {
            lastSize = gameObject.GetComponent<RectTransform>().sizeDelta;
            updatePanelsPos();
        }

        // The email body label is fetched once; Instance creates the parser on demand, so this
        // runs on the first frame.
        if (!emailTextSet && EcoLabelXMLParser.Instance != null) {
            emailText = EcoLabelXMLParser.Instance.getLabelText("email_body");
            emailTextSet = true;
        }

        animateViewToggle();
        if (UnityEngine.Input.GetKey(KeyCode.Escape))
        {
            Application.Quit();
        }
    }

    //open calcBaseContainer viwe
    public void toggleCalcBaseView()
    {
        if (calcBaseContainer.activeSelf)
        {
            calcBaseContainer.SetActive(false);
        }
        else
        {
            calcBaseContainer.SetActive(true);
        }
        
    }

    //open privacyStatementContainerItemPanel-viwe
    public void togglePrivacyStatementViewItemPanel()
    {
        if (privacyStatementContainerItemPanel.activeSelf)
        {
            privacyStatementContainerItemPanel.SetActive(false);
        }
        else
        {
            privacyStatementContainerItemPanel.SetActive(true);
        }

    }

    //open PrivacyStatementContainerCalcPanel-viwe
    public void togglePrivacyStatementViewCalcPanel()
    {
        if (privacyStatementContainerCalcPanel.activeSelf)
        {
            privacyStatementContainerCalcPanel.SetActive(false);
        }
        else
        {
            privacyStatementContainerCalcPanel.SetActive(true);
        }

    }

    public void toggleDView()
    {
        if (calcBaseContainer.activeSelf)
        {
            calcBaseContainer.SetActive(false);
        }
        else
        {
            calcBaseContainer.SetActive(true);
        }
    }

    //Switch between CalcView and ItemView
    public void toggleViews()
    {
        if (calcView.gameObject.GetComponent<RectTransform>().anchoredPosition == open)
        {
            targetCalcPos = closedCalcView.x;
            targetItemPos = open.x;
            // Only leaving the calc view sends the inputs; going back just swaps the targets.
            clickCalcBtn();
        }
        else
        {
            targetCalcPos = open.x;
            targetItemPos = closedItemView.x;
        }
    }
    //Animates the Views while switching
    private void animateViewToggle()
    {
        // Only the calc panel's distance gates the slide, but both panels cover one width at the
        // same speed and so arrive together. At 3000 units per second and 60 frames per second,
        // each frame moves 50 units, so a 1024-wide panel needs about 21 frames.
        if (Math.Abs(calcView.gameObject.GetComponent<RectTransform>().anchoredPosition.x - targetCalcPos) > 0.01)
        {
            var newXPos = Mathf.MoveTowards(calcView.gameObject.GetComponent<RectTransform>().anchoredPosition.x, targetCalcPos, Time.deltaTime * 3000);
            var newXPosItem = Mathf.MoveTowards(itemView.gameObject.GetComponent<RectTransform>().anchoredPosition.x, targetItemPos, Time.deltaTime * 3000);
            calcView.gameObject.GetComponent<RectTransform>().anchoredPosition = new Vector2(newXPos, 0);
            itemView.gameObject.GetComponent<RectTransform>().anchoredPosition = new Vector2(newXPosItem, 0);
            isAnimating = true;

        } else
        {
            isAnimating = false;
        }
    }
    //Places the Views if CalcView is visible
    private void updatePanelsPos()
    {
        if (isAnimating)
        {
            return;
        }
        // The parked panel is placed directly at the new closed position; updating targetCalcPos
        // keeps the slide from pulling the calc panel back to the old width.
        if (calcView.gameObject.GetComponent<RectTransform>().anchoredPosition == open)
        {
            targetItemPos = closedItemView.x;
            itemView.gameObject.GetComponent<RectTransform>().anchoredPosition = closedItemView;             
        }

        else
        {
            targetCalcPos = closedCalcView.x;
            calcView.gameObject.GetComponent<RectTransform>().anchoredPosition = closedCalcView;
        }      
    }
    //Sends user inputs to ItemController and swtiches to ItemView
    private void clickCalcBtn()
    {
        // The first four children of setupContainer must each carry an EcoSlider, and their order
        // fixes the order of the four values passed on.
        itemView.sendInputsAndShowView(calcView.setupContainer.transform.GetChild(0).GetComponent<EcoSlider>().slider.value,
            calcView.setupContainer.transform.GetChild(1).GetComponent<EcoSlider>().slider.value,
            calcView.setupContainer.transform.GetChild(2).GetComponent<EcoSlider>().slider.value,
            calcView.setupContainer.transform.GetChild(3).GetComponent<EcoSlider>().slider.value);
    }

    //Captures a screenshot and opens the application's data folder in Explorer (only works on Windows desktop)
    public void clickEmail()
    {
        ScreenCapture.CaptureScreenshot(Application.dataPath + "/ECOCHECK.png");
        // Explorer's /root option gets a path with backslashes, so the forward slashes Unity uses
        // are replaced.
        var dataFolder = Application.dataPath.Replace("/", @"\");
        Debug.Log(dataFolder);
        System.Diagnostics.Process.Start(@"explorer.exe","/root," + dataFolder);
    }
    //Closes the PopUP
    public void closeMailPopUp()
    {
        noMailServicePopUp.SetActive(false);
    }
    //Opens browser with Logo Link-> Logo in DataPrivacyView
    public void clickLogo()
    {
        Application.OpenURL(EcoContentXMLParser.Instance.LogoLink.getLabelText(null));
    }
}
