using UnityEngine;


namespace Dradato.Unity.Debugging
{
	/// <summary>
	/// A simple tris display.
	/// </summary>
	[DisallowMultipleComponent]
  public class TrisDisplay : AbstractDebugDisplay 
  {
    #region FIELDS

    // Style
    private GUIStyle style;

    // Threshold To Save CPU Calculations
    private float timeThreshold;

    // Main Vars
    private int   trisCount;
    private int   vertCount;

    // Rects
    private Rect trisLabelRect, vertLabelRect;

    #endregion

    #region UNITY METHODS

    protected override void Start()
    {
      //
      // Set Previous display to fps - s0 we can place it right beneath it
      //
      previousDisplay = gameObject.GetComponent<FPSMEMDisplay>();

      base.Start();

      //
      // Delayed Init Because Style Is Initializes NeverTheLess,
      // So Calling This Before Start() Leads Nowhere (null).
      //
      if( style == null )
      {
        style = new GUIStyle();
        style.alignment = TextAnchor.UpperLeft;
        style.fontSize  = fontSize;
      }
    }

    protected override void OnEnable()
    {
      base.OnEnable();

      if( style != null )
        style.fontSize = fontSize;
    }

    protected override void Update()
    {
      base.Update();

      // Update Every Second
      timeThreshold += Time.deltaTime * 1500f;

      if( timeThreshold >= 1500f )
      {
        // Get All Relevant Meshes In Current Scene  (REST HOG, watch your step. ;)
        MeshFilter[] meshFilters = FindObjectsOfType<MeshFilter>();

        // Reset All Vars
        trisCount    = 0;
        vertCount    = 0;

        // Do It!!!
        foreach( var mf in meshFilters )
        {
          if( mf != null && mf.gameObject.activeInHierarchy && mf.sharedMesh != null )
          {
            //
            // NOTE: For Using sharedMesh Meshes Need To Be Readable (Import Settings)
            //
            if( mf.sharedMesh.isReadable && mf.sharedMesh.triangles != null ) {
              vertCount += mf.sharedMesh.vertexCount;
              trisCount += mf.sharedMesh.triangles.Length / 3;
            }
          }
        }

        // Reset Threshold
        timeThreshold = 0f;
      }
    }

    protected override void OnGUI()
    {
      base.OnGUI();

      style.normal.textColor = new Color32( 0, 144, 255, 255 );

      GUI.Label( trisLabelRect, "Current Triangles: "+ shortenString( trisCount ), style );
      GUI.Label( vertLabelRect, "Current Vertices: "+ shortenString( vertCount ), style );
    }

    #endregion

    #region RECT CALCS

    protected override void initRectangles()
    {
      trisLabelRect = new Rect(
        displayRect.x + 5,
        displayRect.y + 5,
        displayWidth,
        fontSize );

      vertLabelRect = new Rect(
        displayRect.x + 5,
        displayRect.y + 10 + fontSize,
        displayWidth,
        fontSize );
    }

    #endregion

    #region LOGIC

    private string shortenString( float value )
    {
      string suffix = "";
      float num     = value;

      if( num > 1000 ) {
        num /= 1000;
        suffix = "K";
      }
        
      if( num > 1000 ) {
        num /= 1000;
        suffix = "M";
      }

      return string.Format( "{0:0.00} {1}", num, suffix );
    }

    #endregion
  }
}
