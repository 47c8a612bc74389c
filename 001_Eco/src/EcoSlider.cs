/*
 * Wraps a UI Slider for one input. initSlider sets the range, start value, number format and label
 * texts from EcoSliderValues and its Id. Each frame, Update displays the snapped value, using a
 * comma decimal under German or French system language. Dragging and releasing swap the handle
 * sprite.
 */
using UnityEngine;
using UnityEngine.UI;
using Eco;
using Eco.XML;

public class EcoSlider : MonoBehaviour {
    public Text title;
    public Text note;
    public Text valueNote;

    public Image handle;
    public Slider slider;

    public Sprite activeImg;
    public Sprite inactiveImg;

    private EcoSliderValues sliderValues;

    private string digitFormat;
    private int decimals;

    // Start is called before the first frame update
    void Start() {
        // The handle's current sprite overwrites inactiveImg, replacing any value set in the
        // Inspector.
        inactiveImg = handle.sprite;
    }

    // Update is called once per frame
    void Update() {
        if (GetComponent<RectTransform>().localScale.x != 1) {
            GetComponent<RectTransform>().localScale = new Vector2(1, 1);
        }
        // Update needs initSlider to have run, since digitFormat and sliderValues are unset before
        // that.
        string digitString = string.Format(digitFormat, snapToCustomStep());
        if(Application.systemLanguage == SystemLanguage.German || Application.systemLanguage == SystemLanguage.French) {
            // For example, "12.50" becomes "12,50".
            digitString = digitString.Replace('.', ',');
        }

        valueNote.text = digitString;
    }

    public void initSlider(EcoSliderValues values) {
        this.sliderValues = values;
        this.name = sliderValues.Id;
        this.slider.maxValue = sliderValues.Max;
        this.slider.minValue = sliderValues.Min;
        this.slider.wholeNumbers = sliderValues.WholeStep;
        this.slider.value = sliderValues.StartValue;

        // Ids containing "runtime" show 0 decimals, those containing "price" show 1, and all
        // others show 2.
        digitFormat = "{0:0.00}";
        decimals = 2;

        // Runtime ids share "runtime_title" and choose the note by "hours" or "months". Any other
        // id, such as "power", uses "power_title" and "power_title_note".
        if (sliderValues.Id.Contains("runtime")) {
            digitFormat = "{0:0}";
            decimals = 0;
            this.title.text = EcoLabelXMLParser.Instance.getLabelText("runtime_title");
            if (sliderValues.Id.Contains("hours")) {
                this.note.text = EcoLabelXMLParser.Instance.getLabelText("runtime_title_note_hours");                
            } else if (sliderValues.Id.Contains("months")) {
                this.note.text = EcoLabelXMLParser.Instance.getLabelText("runtime_title_note_months");                
            }
        } else {
            if (sliderValues.Id.Contains("price")) {
                digitFormat = "{0:0.0}";
                decimals = 1;
            }
            this.title.text = EcoLabelXMLParser.Instance.getLabelText(sliderValues.Id + "_title");
            this.note.text = EcoLabelXMLParser.Instance.getLabelText(sliderValues.Id + "_title_note");
        }
    }

    /// <summary>
    /// Without custom steps, the value is just rounded. With custom steps, the nearest one is found
    /// by a linear search, and the first wins on ties. Steps {1, 5, 10} at 6.8 give distances 5.8,
    /// 1.8 and 3.2, so the result is 5. An empty step array gives 0.
    /// </summary>
    public float snapToCustomStep() {
        if (!this.sliderValues.CustomSteps) {
            return (float)System.Math.Round(this.slider.value, decimals);
        }

        float minValue = 0;
        float result = 0;
        for (int i = 0; i < this.sliderValues.CustomSnapSteps.Length; i++) {
            if (i == 0 || Mathf.Abs(this.sliderValues.CustomSnapSteps[i] - this.slider.value) < minValue) {
                minValue = Mathf.Abs(this.sliderValues.CustomSnapSteps[i] - this.slider.value);
                result = this.sliderValues.CustomSnapSteps[i];
            }
        }

        // The value is written back so the handle jumps to the step. This happens every frame
        // through Update.
        this.slider.value = (float)System.Math.Round(result, decimals);

        return (float)System.Math.Round(result, decimals);
    }

    public void onDragSlider() {
        handle.sprite = this.activeImg;
    }

    public void onReleaseSlider() {
        handle.sprite = this.inactiveImg;
    }
}
