/*
 * Resizes its object's font size, width, height and/or localScale each frame. It multiplies values
 * recorded in Awake by a factor taken from screen height. Optional caps come from reference rects,
 * from twice the original font size, or from maxScaleValue.
 */
using UnityEngine;
using UnityEngine.UI;

using TMPro;

public class EcoScaler : MonoBehaviour {
    public bool scaleFontSize = true;

    public bool scaleWidth;
    public RectTransform maxWidthRef;

    public bool scaleHeight;
    public bool WithoutMaxHeight;
    public RectTransform maxHeightRef;

    public bool scaleScale;
    public bool maxScale;
    public float maxScaleValue = 2f;

    private float scale;

    /// <summary>
    /// Only the references whose flag is set in Awake are recorded. A flag turned on later scales
    /// from 0.
    /// </summary>
    private float scaleFontSizeRef;

    private float scaleWidthRef;

    private float scaleHeightRef;

    private float scaleScaleRef;

    void Awake() {
        if (scaleFontSize) {
            if (GetComponent<Text>()) {
                scaleFontSizeRef = GetComponent<Text>().fontSize;
            } else if (GetComponent<TextMeshProUGUI>()) {
                scaleFontSizeRef = GetComponent<TextMeshProUGUI>().fontSize;
            }
        }

        if (scaleWidth) {
            scaleWidthRef = GetComponent<RectTransform>().sizeDelta.x;
        }

        if (scaleHeight) {
            scaleHeightRef = GetComponent<RectTransform>().sizeDelta.y;
        }

        if (scaleScale) {
            scaleScaleRef = GetComponent<RectTransform>().localScale.x;
        }
    }

    // Update is called once per frame
    void Update() {
        // The factor is 1 at a screen height of 769. At 1080 it is 855 / 544, about 1.572.
        scale = (Screen.height - 165 - 60) / 544f;

        if (scaleFontSize) {
            // With a reference size of 20 at height 1080, round(31.43) gives 31, under the cap of
            // 40.
            int fsize = (int)System.Math.Round(scaleFontSizeRef * scale);

            if (fsize > scaleFontSizeRef * 2) {
                fsize = (int)(scaleFontSizeRef * 2);
            }

            // A Text component takes priority over TextMeshProUGUI when both are present.
            if (GetComponent<Text>()) {
                GetComponent<Text>().fontSize = fsize;
            } else if (GetComponent<TextMeshProUGUI>()) {
                GetComponent<TextMeshProUGUI>().fontSize = fsize;
            }
        }

        if (scaleWidth) {
            float value = scaleWidthRef * scale;

            // Width is capped at maxWidthRef's width only when that reference is set.
            if(maxWidthRef != null && value > maxWidthRef.sizeDelta.x) {
                value = maxWidthRef.sizeDelta.x;
            }

            GetComponent<RectTransform>().sizeDelta = new Vector2(value, GetComponent<RectTransform>().sizeDelta.y);
        }

        // WithoutMaxHeight picks between this capped branch and the uncapped one below.
        if (scaleHeight && !WithoutMaxHeight) {
            float value = scaleHeightRef * scale;

            if (maxHeightRef != null && value > maxHeightRef.sizeDelta.y) {
                value = maxHeightRef.sizeDelta.y;
            }

            GetComponent<RectTransform>().sizeDelta = new Vector2(GetComponent<RectTransform>().sizeDelta.x, value);
        }

        if (scaleHeight && WithoutMaxHeight) {
            float value = scaleHeightRef * scale;

            GetComponent<RectTransform>().sizeDelta = new Vector2(GetComponent<RectTransform>().sizeDelta.x, value);
        }

        if (scaleScale) {
            float value = scaleScaleRef * scale;
            // localScale is capped only when maxScale is set.
            if(maxScale && value > maxScaleValue) {
                value = maxScaleValue;
            }
            GetComponent<RectTransform>().localScale = new Vector2(value, value);
        }
    }
}
