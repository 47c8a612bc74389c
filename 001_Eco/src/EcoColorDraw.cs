/*
 * Applies one palette colour, chosen in the inspector, to this object's graphic once at Start.
 */
using UnityEngine;
using UnityEngine.UI;
using TMPro;
    
public class EcoColorDraw : MonoBehaviour
{
  Color32 currentColor;
  public enum EcoColor { lightBlue, darkBlue, grey, transparent};
  public EcoColor color;

	void Start ()
	{
    if(color == EcoColor.lightBlue){
      currentColor = EcoColorPalette.Instance.LightBlue;
    }
    if(color == EcoColor.darkBlue){
      currentColor = EcoColorPalette.Instance.DarkBlue;
    }
    if(color == EcoColor.grey){
      currentColor = EcoColorPalette.Instance.Grey;
    }
    if(color == EcoColor.transparent){
      currentColor = EcoColorPalette.Instance.Transparent;
    }

    // Only the first matching target is coloured, in the order Text, TextMeshPro, an Image without
    // Outline, then an Outline without Image. An object with both Image and Outline is left
    // unchanged.
    if(GetComponent<Text>()){
      GetComponent<Text>().color = currentColor;
    }
    else if (GetComponent<TextMeshProUGUI>()){
      GetComponent<TextMeshProUGUI>().color = currentColor;
    }
    else if (GetComponent<Image>() && !GetComponent<Outline>()){
      GetComponent<Image>().color = currentColor;
    }
    else if (!GetComponent<Image>() && GetComponent<Outline>()){
      GetComponent<Outline>().effectColor = currentColor;
    }

	}
	
	void Update ()
	{
		
	}

  
}
