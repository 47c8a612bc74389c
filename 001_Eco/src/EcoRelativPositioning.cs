/*
 * Each frame, places this rect just right of, or just below, referenceObj, separated by a space
 * that grows with screen height above 1080. It does nothing while referenceObj is null.
 */
using UnityEngine;

public class EcoRelativPositioning : MonoBehaviour
{
    public GameObject referenceObj;
    public bool horizontalPositioning;
    public float space = 7f;
    public bool relativeToScreenSize;

    private float currentSpace;

    // Start is called before the first frame update
    void Start()
    {
        currentSpace = space;
    }

    // Update is called once per frame
    void Update()
    {
        if(referenceObj == null) {
            return;
        }

        // At a height of 1440 the factor is 1.333, so space 7 becomes 9.33. Heights up to 1080 use
        // space unchanged.
        if(relativeToScreenSize && (Screen.height / 1080f) > 1) {
            currentSpace = space * (Screen.height / 1080f);
        } else {
            currentSpace = space;
        }

        if (horizontalPositioning) {
            // Both objects' local positions and sizeDelta are combined, so the offset only lines
            // up when they share a parent.
            this.gameObject.GetComponent<RectTransform>().localPosition = new Vector2(referenceObj.GetComponent<RectTransform>().localPosition.x + referenceObj.GetComponent<RectTransform>().sizeDelta.x + currentSpace, this.gameObject.GetComponent<RectTransform>().localPosition.y);
        } else {
            this.gameObject.GetComponent<RectTransform>().localPosition = new Vector2(this.gameObject.GetComponent<RectTransform>().localPosition.x, referenceObj.GetComponent<RectTransform>().localPosition.y - referenceObj.GetComponent<RectTransform>().sizeDelta.y - currentSpace);
        }
    }
}
