// Stand-in for the Unity engine (UnityEngine), used so the project's scripts run without Unity.
// This file: UnityEngine.UI controls. They only hold their state; nothing is drawn.
using System;
using UnityEngine.Events;

namespace UnityEngine.UI
{
    public abstract class Graphic : MonoBehaviour
    {
        public Color color { get; set; } = new Color(1f, 1f, 1f, 1f);

        public RectTransform rectTransform { get { return transform as RectTransform; } }
    }

    public class Image : Graphic
    {
        public Sprite sprite { get; set; }
    }

    public class Text : Graphic
    {
        public string text { get; set; } = "";
        public int fontSize { get; set; } = 14;
    }

    public class Shadow : MonoBehaviour
    {
        public Color effectColor { get; set; } = new Color(0f, 0f, 0f, 0.5f);
    }

    public class Outline : Shadow { }

    public class Selectable : MonoBehaviour
    {
        public bool interactable { get; set; } = true;
    }

    public class Button : Selectable
    {
        public class ButtonClickedEvent : UnityEvent { }

        ButtonClickedEvent onClickEvent = new ButtonClickedEvent();

        /// <summary>The host presses the button with onClick.Invoke().</summary>
        public ButtonClickedEvent onClick { get { return onClickEvent; } set { onClickEvent = value; } }
    }

    /// <summary>value is kept within minValue..maxValue and rounded when wholeNumbers is set (also when those change).</summary>
    public class Slider : Selectable
    {
        float min = 0f, max = 1f, current;
        bool whole;

        public float minValue { get { return min; } set { min = value; Set(current); } }
        public float maxValue { get { return max; } set { max = value; Set(current); } }
        public bool wholeNumbers { get { return whole; } set { whole = value; Set(current); } }
        public float value { get { return current; } set { Set(value); } }

        void Set(float v)
        {
            if (v < min) v = min;
            if (v > max) v = max;
            if (whole) v = (float)Math.Round(v);
            current = v;
        }
    }
}
