// Stand-in for the Unity engine (UnityEngine), used so the project's scripts run without Unity.
// This file: TMPro (TextMesh Pro texts). They only hold their state; nothing is drawn.
using UnityEngine.UI;

namespace TMPro
{
    public abstract class TMP_Text : Graphic
    {
        public string text { get; set; } = "";
        public float fontSize { get; set; } = 36f;
    }

    public class TextMeshProUGUI : TMP_Text { }
}
