/*
 * Shows a key/value row. initListElement names the row, sets the key's label id and the value
 * text, and places the row at a vertical offset. Each frame, Update keeps the row's scale at 1 and
 * its height equal to the taller of key and value.
 */
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;
using Eco.XML;

public class EcoListElement : MonoBehaviour {

    public EcoText key;
    public Text value;

    // Start is called before the first frame update
    void Start() {

    }

    // Update is called once per frame
    void Update() {
        if (GetComponent<RectTransform>().localScale.x != 1) {
            GetComponent<RectTransform>().localScale = new Vector3(1f, 1f, 1f);
        }
        // A multi-line key or value is what sets the row height.
        if (key.gameObject.GetComponent<RectTransform>().sizeDelta.y > value.gameObject.GetComponent<RectTransform>().sizeDelta.y) {
            GetComponent<RectTransform>().sizeDelta = new Vector2(GetComponent<RectTransform>().sizeDelta.x, key.gameObject.GetComponent<RectTransform>().sizeDelta.y);            
        } else {
            GetComponent<RectTransform>().sizeDelta = new Vector2(GetComponent<RectTransform>().sizeDelta.x, value.gameObject.GetComponent<RectTransform>().sizeDelta.y);
        }
    }

    public void initListElement(KeyValuePair<string,EcoLabel> kv, float posY) {
        this.name = kv.Key;

        // EcoText resolves labelId only in its own Start. The id must be set before that Start
        // runs, or the key text stays unchanged.
        this.key.labelId = kv.Key;
        this.value.text = kv.Value.getLabelText();

        // x is forced to 0, and the position is relative to whatever parent the row has at this
        // point.
        this.transform.localPosition = new Vector2(0, posY);
    }
}
