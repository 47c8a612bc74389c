/*
 * A shared, lazily created holder of the fixed theme colours, read through Instance by
 * EcoColorDraw. The values are set in code and have no setters.
 */
using UnityEngine;

public class EcoColorPalette
{
  private static EcoColorPalette instance;
  public static EcoColorPalette Instance{
    get{
      if(instance == null){
        instance = new EcoColorPalette();
      }
      return instance;
    }
  }
  
  private Color32 lightBlue = new Color32(90, 200, 250, 255);
  public Color32 LightBlue{ get { return lightBlue; } }
  
  private Color32 darkBlue = new Color32(0, 20, 100, 255);
  public Color32 DarkBlue{ get { return darkBlue; } }
  
  private Color32 grey = new Color32(51, 51, 51, 255);
  public Color32 Grey{ get { return grey; } }

  private Color32 lightGrey = new Color32(240, 240, 240, 255);
  public Color32 LightGrey{ get { return lightGrey; } }

  private Color32 white = new Color32(255, 255, 255, 255);
  public Color32 White{ get { return white; } }
  
  /// <summary>
  /// This is white with zero alpha, so anything given this colour becomes invisible.
  /// </summary>
  private Color32 transparent = new Color32(255, 255, 255, 0);
  public Color32 Transparent{ get { return transparent; } }



}
