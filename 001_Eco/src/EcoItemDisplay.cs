/*
 * Holds inspector references to the speed and power labels and to the stepping, speed-choice and
 * info buttons for two layout variants; it has no logic of its own.
 */
using UnityEngine;
using UnityEngine.UI;

public class EcoItemDisplay : MonoBehaviour
{
  public int nIndex = 2;
  public Button up;
  public Button down;
  public Text displayNText;
  public Text displayPText;

  [Header ("Variant 1")]
  public Button n1;
  public Button n2;
  public Button n3;
  public bool hasLEDs;

  [Header ("Variant 2")]
  public Text nText;
  public Button nextNBtn;
  public Button prevBtn;

  [Header ("Extra")]
  public Button info;

	void Update () {

	}

}
