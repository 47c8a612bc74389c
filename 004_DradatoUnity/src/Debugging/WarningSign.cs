using ZenmeTra.Logging;
using UnityEngine;
using UnityEngine.UI;


namespace Dradato.Unity.Debugging
{
	/// <summary>
	/// Warning sign.
  /// 
  /// Adds A Red Warning Sign To The UI Canvas Where The Component Is Attached,
  /// If Some Setup Error Is Recognized. Hover The Red Sign To Get A Hint For
  /// What Can Be Wrong.
	/// </summary>
  [RequireComponent( typeof( RectTransform ) )]
	public class WarningSign : MonoBehaviour
	{
    #region FIELDS

    public Image iconImage, backgroundImage;

    public bool isXMLValidationNeeded = true;
    public bool isRunningBackroundAllowed = false;
    private Text txt;

    private RectTransform rectTransform;
    private bool isMouseOver;

    #endregion

    #region METHODS

    private void Awake()
    {
      rectTransform = GetComponent<RectTransform>();

      txt = GetComponentInChildren<Text>();
      txt.hideFlags = HideFlags.HideAndDontSave;
    }

    private void Start()
    {
      iconImage.enabled       = false;
      txt.enabled             = false;
      backgroundImage.enabled = false;
    }

    /// <summary>
    /// Checks is warning should be shown
    /// </summary>
    /// <returns><c>true</c>, if warning enabled was checked, <c>false</c> otherwise.</returns>
    protected virtual bool checkWarningEnabled()
    {
      // run in background is true
      if( Application.runInBackground && !isRunningBackroundAllowed )
        return true;
    
      // don't show if no errors have occurred.
      return false;
    }

    //
    // Default Warning Output Improt Checks
    // Use in extended Class !
    //

    /// <summary>
    /// Gets the warnings message
    /// </summary>
    /// <returns>The warning message.</returns>
    protected virtual string getWarningMessage()
    {
      string msg = "";

      // run in background is true
      if( Application.runInBackground && !isRunningBackroundAllowed )
        msg = msg +"Application 'Run In Background' is ON. This can cause instability and unforeseeable behaviour.\n";

      return msg;
    }

    //
    // Update - Enable/Disable Warning Sign, Check Mouse Hover Status
    //

    private void Update()
    {
      isMouseOver                  = false;
      txt.enabled                  = false;
      backgroundImage.enabled      = false;
      iconImage.enabled            = false;

      if( !checkWarningEnabled() )
        return;

      //
      // Warning Sign Is Enabled
      //
      iconImage.enabled = true;

      txt.text = getWarningMessage();

      if( RectTransformUtility.RectangleContainsScreenPoint( rectTransform, Input.mousePosition ) )
        isMouseOver = true;

      txt.enabled             = isMouseOver;
      backgroundImage.enabled = isMouseOver;
    }

    #endregion
	}
}
