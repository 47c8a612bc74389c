using UnityEngine;
using System;
using System.CodeDom;
using Debug = UnityEngine.Debug;


namespace Dradato.Unity.Debugging
{
	/// <summary>
	/// Abstract debug display.
  /// 
  /// Developers often use Debug Text Panels in their games; Basically a
  /// panel with some text lines and buttons. This class is suitable, if
  /// you need to display some fast visual info feedback in your game,
  /// without using UI related components like Canvas, UI.Text, etc.
	/// </summary>
	public abstract class AbstractDebugDisplay : MonoBehaviour
	{

    #region FIELDS

    [Range(10, 30)]                        public int fontSize      = 16;
    [Tooltip("Enter an even value.")]
    [Range( 200, 600)]                     public int displayWidth  = 300;
    [Range(10 ,  400)]                     public int displayHeight = 300;
    
    public DisplayAnchor   displayAnchor = DisplayAnchor.UpperRight;
    public Color           bgColor = new Color( 0, 0, 0, 0.8f );

    protected Rect               displayRect;
    protected AbstractDebugDisplay     previousDisplay;
    protected bool               isPreviousDisplayEnabled;
    protected Texture2D          background;
    protected float              screenWidth;
    protected float              screenHeight;

    #endregion

    #region ENUMS
    
    public enum DisplayAnchor { UpperLeft, UpperRight, LowerLeft, LowerRight };

    #endregion

    #region UNITY METHODS

    protected virtual void Start()
    {
      screenWidth  = Screen.width;
      screenHeight = Screen.height;

      recalcDisplayRect();
      initBackground();
    }
    
    protected virtual void OnValidate()
    {
      //
      // Note: 
      // 
      // Unity May Answer Weird To Calling This Methods, 
      // Before Scene Has Finished Loading (Screen.width,
      // Screen.height, etc.). So We Make Sure Here All
      // Necessary Calls Are There.
      //
      recalcDisplayRect();
      initBackground();
    }

    protected virtual void OnEnable()
    {
      //
      // - re-calculate rect for display height in pixels. 
      //
      // - Check If Background Texture Is Displaed,
      //   Otherwise It Vanishes When You Deactivate
      //   And Reactivate The GameObject
      //
      recalcDisplayRect();
      initBackground();
    }

    protected virtual void Update()
    {
      if( previousDisplay != null )
      {
        bool isEnabled = isPreviousDisplayEnabled;
        isPreviousDisplayEnabled = previousDisplay.enabled;

        // Recalculate Display Rect If Inheritance Of Another Display Might Have Changed
        if( isEnabled != previousDisplay.enabled )
          recalcDisplayRect();
      }
      else {
        isPreviousDisplayEnabled = false;
      }
    }

    protected virtual void OnGUI()
    {
      drawBackground();
    }

    #endregion

    #region INIT

    protected void initBackground()
    {
      if( background != null )
        DestroyImmediate( background );

      background = new Texture2D( displayWidth, displayHeight, TextureFormat.ARGB32, false );

      background.hideFlags = HideFlags.HideAndDontSave;
    }

    protected abstract void initRectangles();

    #endregion

    #region RECT CALCS

    protected void recalcDisplayRect()
    {
      float x = 0;
      float y = 0;

      switch( displayAnchor )
      {
        case DisplayAnchor.LowerLeft:
          y = screenHeight - displayHeight;
          break;
        
        case DisplayAnchor.LowerRight:
          y = screenHeight - displayHeight;
          x = screenWidth  - displayWidth;
          break;
        
        case DisplayAnchor.UpperRight:
          x = screenWidth - displayWidth;
          break;
        
        case DisplayAnchor.UpperLeft:
          break;
      }

      if( isPreviousDisplayEnabled && previousDisplay.displayAnchor == displayAnchor )
        y = ( displayAnchor == DisplayAnchor.LowerLeft || displayAnchor == DisplayAnchor.LowerRight )
          ? previousDisplay.displayRect.y - displayHeight
          : previousDisplay.displayRect.y + previousDisplay.displayHeight;
      
      // Re-Calc Display Rect
      displayRect = new Rect( x, y, displayWidth, displayHeight );
      initRectangles();
    }

    #endregion

    #region DRAWING

    protected void drawBackground()
    {
      if( background != null )
      {
        Color oldColor = GUI.color;
        GUI.color = bgColor;
        GUI.DrawTexture( displayRect, background );
        GUI.color = oldColor;
      }
    }

    #endregion
	}
}
