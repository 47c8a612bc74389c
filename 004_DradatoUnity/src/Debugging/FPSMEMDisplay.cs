/*
 * Draws a panel with two labels and two scrolling bar graphs, one for smoothed frame rate and one
 * for reserved memory against system memory. The base class places displayRect and calls
 * initRectangles, which here splits the panel into a label row and graph strip per metric; the
 * graph textures are rebuilt when that strip size changes. Update smooths frame time every frame
 * and, after each 1000 ms of accumulated time, records the peak and scrolls each graph left by two
 * pixels, painting a new column at the right edge. OnGUI then draws background, labels and graphs.
 */
using UnityEngine;
using UnityEngine.Profiling;


namespace Dradato.Unity.Debugging
{
  /// <summary>
  /// FPS/MEM Display
  /// </summary>
  [HelpURL("https://dev.example/wiki/Unity_InGame_FPS")]
  [DisallowMultipleComponent]
  public class FPSMEMDisplay : AbstractDebugDisplay
  {

    #region FIELDS

    [Header("Graph Colors:")]
    public Color
      lines    = new Color32(  0, 144, 255, 255 ),
      good     = Color.green,
      avarage  = Color.yellow,
      critical = Color.red;

    /// <summary>
    /// timeDelta holds smoothed seconds per frame; timeThreshold collects milliseconds since the
    /// last graph update.
    /// </summary>
    private float timeDelta;
    private float timeThreshold;
    private float currentMilliSecPerFrame;

    // FPS Config
    private float currentFps = 1;
    /// <summary>
    /// -1 marks a peak as not yet set.
    /// </summary>
    private float peakMinFps = -1;        // Recent peak low
    private float peakMaxFps = -1;        // Recent peak high

    // RAM Config
    private uint currentMemMB;

    // Style
    private GUIStyle style;

    // Graph Textures
    private Texture2D fpsGraph;
    private Texture2D memGraph;

    // All rects
    private Rect fpsGraphRect, fpsLabelRect;
    private Rect memGraphRect, memLabelRect;

    // Pixel dimensions of the graphs rect
    private int
      graphWidth,
      graphHeight;

    #endregion

    #region UNITY METHODS

    protected override void Start()
    {
      base.Start();

      // Built once here; OnEnable only refreshes fontSize once the style exists.
      if( style == null )
      {
        style = new GUIStyle();
        style.alignment = TextAnchor.UpperLeft;
        style.fontSize  = fontSize;
      }

      initTextures();
    }

    protected override void OnEnable()
    {
      // The old size must be read before base.OnEnable, because it calls recalcDisplayRect and
      // thus initRectangles, which overwrites graphWidth and graphHeight; comparing afterwards
      // tells whether textures need rebuilding.
      var oldGraphWidth  = graphWidth;
      var oldGraphHeight = graphHeight;

      base.OnEnable();

      if( style != null )
        style.fontSize = fontSize;

      // RE-Calculate Height Of Graph In Pixels
      if( fpsGraph == null || oldGraphWidth != graphWidth || oldGraphHeight != graphHeight )
        initTextures();
    }

    protected override void OnValidate()
    {
      var oldGraphWidth  = graphWidth;
      var oldGraphHeight = graphHeight;

      base.OnValidate();

      // RE-Calculate Height Of Graph In Pixels
      if( oldGraphWidth != graphWidth || oldGraphHeight != graphHeight )
        initTextures();
    }

    protected override void Update()
    {
      //
      // Super Implementation
      //
      base.Update();

      //
      // FPS
      //
      timeDelta     += ( Time.deltaTime - timeDelta ) * 0.1f;
      timeThreshold += Time.deltaTime * (1000f);        // Convert from seconds to milliseconds

      // Each frame moves timeDelta 10% toward the latest delta: from 0.020 s with a 0.030 s frame
      // it becomes 0.021 s, about 47.6 FPS.
      currentFps = ( 1.0f / timeDelta );

      // Takes the first reading, then any lower one; it is never reset, so it holds the lowest
      // since start.
      if( currentFps < peakMinFps || peakMinFps == -1 )
        peakMinFps = currentFps;

      currentMilliSecPerFrame = (timeDelta) * 1000f;

      //
      // RAM
      //
      currentMemMB = (uint)( Profiler.GetTotalReservedMemoryLong() / 1024 / 1024 );

      // Update Graph Background Colors Every Second
      if( timeThreshold >= 1000f )
      {
        // Sampled only at graph updates, so spikes between updates are not recorded.
        if( currentFps > peakMaxFps )
          peakMaxFps = currentFps;

        updateFPSGraph();
        updateMEMGraph();

        timeThreshold = 0;
      }
    }

    protected override void OnGUI()
    {
      base.OnGUI();

      drawFPS();
      drawMEM();
      
      // Draw Graphs
      GUI.DrawTexture( fpsGraphRect, fpsGraph );
      GUI.DrawTexture( memGraphRect, memGraph );
    }

    #endregion

    #region LOGIC

    private Color fpsColor()
    {
      // Below 20 is critical, from 20 up to 30 average, 30 and above good.
      if( currentFps < 20 )
        return critical;

      if( currentFps < 30 )
        return avarage;

      return good;
    }

    private Color memColor()
    {
      // systemMemorySize is in MB; with 8192 MB, below 4096 is good and below 6144 average.
      int maxMemoryMB = SystemInfo.systemMemorySize;

      if( currentMemMB < maxMemoryMB * 0.50f )
        return good;

      if( currentMemMB < maxMemoryMB * 0.75f )
        return avarage;

      return critical;
    }

    #endregion

    #region RECT CALCS

    protected override void initRectangles()
    {
      graphWidth  = displayWidth;
      // Half the panel minus a label row: displayHeight 300 and fontSize 16 give 150 - 26 = 124
      // pixels.
      graphHeight = ( displayHeight /2 ) - ( fontSize + 10 );

      // FPS
      fpsLabelRect = new Rect(
          displayRect.x + 5,
          displayRect.y,
          displayWidth,
          fontSize );

      // The graph starts 5 pixels below its label's top edge plus one font height.
      fpsGraphRect = new Rect(
          displayRect.x,
          displayRect.y + fontSize + 5,
          graphWidth,
          graphHeight );

      // MEMORY
      memLabelRect = new Rect(
          displayRect.x + 5,
          displayRect.y + graphHeight + fontSize + 10,
          displayWidth,
          fontSize );

      // With graphHeight 124 and fontSize 16 the memory label sits 150 pixels down and its graph
      // 166.
      memGraphRect = new Rect(
          displayRect.x,
          displayRect.y + graphHeight + fontSize *2 + 10,
          graphWidth,
          graphHeight );
    }

    #endregion

    #region DRAWING

    private void initTextures()
    {
      // Old textures are destroyed first so repeated rebuilds do not leave hidden textures behind.
      if( fpsGraph != null )
        DestroyImmediate( fpsGraph );
      if( memGraph != null )
        DestroyImmediate( memGraph );

      //
      // Init FPS Graph - Texture
      //
      fpsGraph = new Texture2D( graphWidth, graphHeight, TextureFormat.ARGB32, false );

      // Hidden and unsaved, so it is released only by the explicit DestroyImmediate above.
      fpsGraph.hideFlags = HideFlags.HideAndDontSave;

      Color[] blank = new Color[ graphWidth * graphHeight ];

      for( int i = 0; i < blank.Length; ++i )
        blank[i] = Color.clear;

      fpsGraph.SetPixels( blank );

      for( int c = 0; c < graphWidth; ++c )
      {
        // Row 0 is the bottom line and graphHeight/2 the middle; with the 60 FPS scale the middle
        // marks 30 FPS.
        fpsGraph.SetPixel( c, graphHeight /2, lines );        // Draw Middle Line
        fpsGraph.SetPixel( c, 0,              lines );        // Draw Lower Line
      }

      fpsGraph.Apply();

      //
      // Init MEM Graph - Texture
      //
      memGraph = new Texture2D( graphWidth, graphHeight, TextureFormat.ARGB32, false );

      memGraph.hideFlags = HideFlags.HideAndDontSave;

      blank = new Color[ graphWidth * graphHeight ];

      for( int i = 0; i < blank.Length; ++i )
        blank[i] = Color.clear;

      memGraph.SetPixels( blank );

      for( int c = 0; c < graphWidth; ++c )
      {
        memGraph.SetPixel( c, graphHeight /2, lines );        // Draw Middle Line
        memGraph.SetPixel( c, 0, lines );                     // Draw Lower Line
      }

      memGraph.Apply();
    }

    private void updateGraphTexture( Texture2D tex, Color currentColor, int drawHeight )
    {
      Color color = Color.clear;

      // Steps over two-pixel columns; every pair but the last copies the pair to its right,
      // scrolling history left, and the last pair is repainted.
      for( int x = 0; x < graphWidth; x += 2 )
      {
        if( x < graphWidth - 2 ) {
          tex.SetPixels( x, 0, 2, graphHeight, tex.GetPixels( x + 2, 0, 2, graphHeight ) );
          continue;
        }
        
        for( var y = 0; y < graphHeight; ++y )
        {
          color = Color.clear;

          // Fills from the bottom up to drawHeight; the guide rows are then painted over the bar.
          if( y < drawHeight )
            color = currentColor;

          if( y == ( graphHeight /2 ) || y == 0 )
            color = lines;

          tex.SetPixel( x,     y, color );
          tex.SetPixel( x + 1, y, color );
        }
      }

      // Uploads the pixel changes so the drawn texture shows them.
      tex.Apply();
    }

    private void updateFPSGraph()
    {
      const int maxFPS  = 60;

      // 60 FPS fills the strip: 45 FPS with graphHeight 124 gives 93; higher rates just fill every
      // row.
      int y = Mathf.RoundToInt( currentFps / (float)maxFPS * graphHeight );

      updateGraphTexture( fpsGraph, fpsColor(), y );
    }

    private void updateMEMGraph()
    {
      int maxMemMB  = SystemInfo.systemMemorySize;

      // 2048 of 8192 MB with graphHeight 124 gives 31.
      int y = Mathf.RoundToInt( (float)currentMemMB / (float)maxMemMB * graphHeight );

      updateGraphTexture( memGraph, memColor(), y );
    }

    private void drawFPS()
    {
      style.normal.textColor = fpsColor();

      // The "0." format rounds FPS and peaks to whole numbers.
      GUI.Label( fpsLabelRect, string.Format( "{0:0.} FPS ({1:0.0} ms) \tMin/Max: {2:0.}/{3:0.} FPS", currentFps, currentMilliSecPerFrame, peakMinFps, peakMaxFps ), style );
    }

    private void drawMEM()
    {
      int maxMemoryMB = SystemInfo.systemMemorySize;
      
      style.normal.textColor = memColor();

      GUI.Label( memLabelRect, string.Format( "RAM Used:{0:0} MB / Max:{1:0} MB", currentMemMB, maxMemoryMB ), style );
    }

    #endregion
  }
}
