/*
 * Builds the calculation input screen from parsed content. Start fills the title, subtitle and
 * info texts, creates one slider per configured slider entry and sets the privacy statement texts.
 * Each frame, Update stretches the first child to the screen width minus 60 pixels. That same rect
 * is handed to each slider's EcoScaler as its width reference.
 */
using System.Collections.Generic;
using UnityEngine;
using TMPro;
using UnityEngine.UI;

using Eco.XML;
    
public class EcoCalcViewController : MonoBehaviour
{
	public TextMeshProUGUI title;
	public TextMeshProUGUI subtitle;
	public TextMeshProUGUI infoText;

	public GameObject setupSliderPrefab;
	public GameObject setupContainer;

	public Text privacyStatementTitle;
	public TextMeshProUGUI privacyStatementInfo;

	void Start ()
	{
		initText ();
		initSliders ();
		setPrivacyStatementContent ();
	}

	void Update ()
	{
		float w = Screen.width - 60;

		transform.GetChild (0).GetComponent<RectTransform> ().sizeDelta = new Vector2 (w, transform.GetChild (0).GetComponent<RectTransform> ().sizeDelta.y);
	}

	void initText ()
	{
		// Only the keys title, subtitle and info are used. Other entries are ignored, and a
		// missing key leaves that text unchanged.
		foreach (KeyValuePair<string, EcoLabel> i in EcoContentXMLParser.Instance.CalcView.Infos) {
			if (i.Key.Equals ("title")) {
				title.text = i.Value.getLabelText ();
			} else if (i.Key.Equals ("subtitle")) {
				subtitle.text = i.Value.getLabelText ();
			} else if (i.Key.Equals ("info")) {
				infoText.text = i.Value.getLabelText ();
			}
		}
	}

	void initSliders ()
	{
		float dy = 0;

		foreach (Eco.EcoSliderValues sliderValues in EcoContentXMLParser.Instance.CalcView.Sliders) {
			GameObject g = Instantiate (setupSliderPrefab);
			g.GetComponent<EcoSlider> ().initSlider(sliderValues);

			if (g.GetComponent<EcoScaler> ()) {
				g.GetComponent<EcoScaler> ().maxWidthRef = transform.GetChild (0).GetComponent<RectTransform> ();
			}

			g.transform.SetParent (setupContainer.transform);
			g.transform.localPosition = new Vector2 (0, dy);

			// Each new slider starts 120 units below the previous one.
			dy -= 120;
		}

		// Chains the sliders vertically. The first child has its relative positioning switched
		// off, and each later child uses its predecessor as reference object. Every child of the
		// container is chained, including any that existed before.
		for (int i = 0; i < setupContainer.transform.childCount; i++) {
			if (i == 0) {
				setupContainer.transform.GetChild (i).GetComponent<EcoRelativPositioning> ().enabled = false;
			} else {
				setupContainer.transform.GetChild (i).GetComponent<EcoRelativPositioning> ().referenceObj = setupContainer.transform.GetChild (i - 1).gameObject;
			}
		}

	}

	void setPrivacyStatementContent ()
	{
		privacyStatementTitle.text = EcoContentXMLParser.Instance.PrivacyStatementContent["title"].getLabelText();
		privacyStatementInfo.text = EcoContentXMLParser.Instance.PrivacyStatementContent["info"].getLabelText();  
	}

}
