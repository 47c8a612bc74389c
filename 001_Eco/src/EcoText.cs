/*
 * Shows the localized label for labelId on a Text or TextMeshProUGUI on the same object, once in
 * Start. getText returns the same lookup without touching the component.
 */
using UnityEngine;
using UnityEngine.UI;
using Eco.XML;

using TMPro;

public class EcoText : MonoBehaviour {
    public string labelId;

    // Start is called before the first frame update
    void Start() {
        setText();
    }

    // Update is called once per frame
    void Update() {

    }

    private void setText() {
        // A null or empty id leaves the component's existing text unchanged.
        if(labelId == null || labelId.Equals("")) {
            return;
        }

        if (GetComponent<Text>()) {
            this.gameObject.GetComponent<Text>().text = EcoLabelXMLParser.Instance.getLabelText(labelId);
        } else if (GetComponent<TextMeshProUGUI>()) {
            this.gameObject.GetComponent<TextMeshProUGUI>().text = EcoLabelXMLParser.Instance.getLabelText(labelId);
        }
    }

    public string getText() {
        if(labelId == null || labelId.Equals("")) {
            // A null or empty id is returned as it is, without a lookup.
            return labelId;
        }
        return EcoLabelXMLParser.Instance.getLabelText(labelId);
    }
}
