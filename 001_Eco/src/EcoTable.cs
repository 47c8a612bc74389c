/*
 * Renders a two-column TextMeshPro table. initTable appends each key's looked-up label and its
 * value to two texts, pads the shorter side with blank lines so rows stay aligned, then parents
 * and positions the table. Each frame, Update keeps the table's scale at 1 and its height equal to
 * the taller column.
 */
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;
using Eco.XML;

using TMPro;

public class EcoTable : MonoBehaviour {

    public TextMeshProUGUI keys;
    public TextMeshProUGUI values;

    // Start is called before the first frame update
    void Start() {

    }

    // Update is called once per frame
    void Update() {
        if (GetComponent<RectTransform>().localScale.x != 1) {
            GetComponent<RectTransform>().localScale = new Vector3(1f, 1f, 1f);
        }
        if (keys.gameObject.GetComponent<RectTransform>().sizeDelta.y > values.gameObject.GetComponent<RectTransform>().sizeDelta.y) {
            GetComponent<RectTransform>().sizeDelta = new Vector2(GetComponent<RectTransform>().sizeDelta.x, keys.gameObject.GetComponent<RectTransform>().sizeDelta.y);
        } else {
            GetComponent<RectTransform>().sizeDelta = new Vector2(GetComponent<RectTransform>().sizeDelta.x, values.gameObject.GetComponent<RectTransform>().sizeDelta.y);
        }
    }

    public void initTable(Dictionary<string, EcoLabel> d, GameObject parent, Vector2 pos) {
        keys.text = "";
        values.text = "";

        // Rows follow the dictionary's enumeration order.
        foreach (KeyValuePair<string, EcoLabel> kv in d) { 
            keys.text += EcoLabelXMLParser.Instance.getLabelText(kv.Key) + "\n";
            values.text += kv.Value.getLabelText() + "\n";

            // A one-line key with a three-line value gives a difference of 2. Two newlines are
            // added to keys, so the next key starts level with the next value.
            int lineDiff = Mathf.Abs(EcoLabelXMLParser.Instance.getLabelText(kv.Key).Split('\n').Length - kv.Value.getLabelText().Split('\n').Length);
            if (lineDiff > 0) {
                int lengthKey = EcoLabelXMLParser.Instance.getLabelText(kv.Key).Split('\n').Length;
                int lengthValue = kv.Value.getLabelText().Split('\n').Length;

                if (lengthKey < lengthValue) {
                    for(int i = 0; i < lineDiff; i++) {
                        keys.text += "\n";
                    }
                } else {
                    for (int i = 0; i < lineDiff; i++) {
                        values.text += "\n";
                    }
                }
            }
        }

        // SetParent keeps the world position by default, so the local position set next is what
        // places the table.
        this.transform.SetParent(parent.transform);
        this.transform.localPosition = pos;
    }
}
