// Stand-in for the Unity engine (UnityEngine), used so the project's scripts run without Unity.
// This file: UnityEngine.UI controls. They only hold their state; nothing is drawn.
using System;
using System.Collections.Generic;
using UnityEngine.Events;
using UnityEngine.EventSystems;

namespace UnityEngine.UI
{
    /// <summary>Collects vertices (position, colour, uv) and triangles and fills a mesh with them.</summary>
    public class VertexHelper
    {
        readonly List<Vector3> positions = new List<Vector3>();
        readonly List<Color32> colors = new List<Color32>();
        readonly List<Vector2> uvs = new List<Vector2>();
        readonly List<int> indices = new List<int>();

        public int currentVertCount { get { return positions.Count; } }

        public void Clear()
        {
            positions.Clear();
            colors.Clear();
            uvs.Clear();
            indices.Clear();
        }

        public void AddVert(Vector3 position, Color32 color, Vector2 uv0)
        {
            positions.Add(position);
            colors.Add(color);
            uvs.Add(uv0);
        }

        public void AddTriangle(int idx0, int idx1, int idx2) { indices.AddRange(new[] { idx0, idx1, idx2 }); }

        /// <summary>
        /// Unity's FillMesh also clears the mesh first, rejects 65000 or more vertices, sets
        /// normals and tangents, and recalculates the bounds; this stub does none of these.
        /// </summary>
        public void FillMesh(Mesh mesh)
        {
            mesh.vertices = positions.ToArray();
            mesh.uv = uvs.ToArray();
            mesh.colors32 = colors.ToArray();
            mesh.triangles = indices.ToArray();
        }
    }

    /// <summary>Nothing rebuilds or draws a graphic's mesh: OnPopulateMesh is only there to be overridden.</summary>
    public abstract class Graphic : UIBehaviour
    {
        public Color color { get; set; } = new Color(1f, 1f, 1f, 1f);

        public RectTransform rectTransform { get { return transform as RectTransform; } }

        protected virtual void OnPopulateMesh(VertexHelper vh) { vh.Clear(); }
    }

    public abstract class MaskableGraphic : Graphic { }

    public class Image : MaskableGraphic
    {
        public Sprite sprite { get; set; }
    }

    public class Text : MaskableGraphic
    {
        public string text { get; set; } = "";
        public int fontSize { get; set; } = 14;
        public Font font { get; set; }
        public FontStyle fontStyle { get; set; }
        public bool supportRichText { get; set; } = true;
    }

    public abstract class BaseMeshEffect : UIBehaviour { }

    public class Shadow : BaseMeshEffect
    {
        public Color effectColor { get; set; } = new Color(0f, 0f, 0f, 0.5f);
    }

    public class Outline : Shadow { }

    /// <summary>
    /// allSelectables holds the enabled selectables of live objects. The FindSelectableOn methods
    /// take the nearest interactable one whose world position lies in that direction (y up).
    /// </summary>
    public class Selectable : UIBehaviour
    {
        public static List<Selectable> allSelectables { get; } = new List<Selectable>();

        public bool interactable { get; set; } = true;

        protected virtual void OnEnable() { allSelectables.Add(this); }

        protected virtual void OnDisable() { allSelectables.Remove(this); }

        public virtual void Select()
        {
            if (EventSystem.current != null) EventSystem.current.currentSelectedGameObject = gameObject;
        }

        public Selectable FindSelectableOnLeft() { return FindSelectable(new Vector3(-1f, 0f, 0f)); }
        public Selectable FindSelectableOnRight() { return FindSelectable(new Vector3(1f, 0f, 0f)); }
        public Selectable FindSelectableOnUp() { return FindSelectable(new Vector3(0f, 1f, 0f)); }
        public Selectable FindSelectableOnDown() { return FindSelectable(new Vector3(0f, -1f, 0f)); }

        Selectable FindSelectable(Vector3 direction)
        {
            Selectable best = null;
            float bestDistance = float.MaxValue;
            foreach (Selectable other in allSelectables)
            {
                if (other == this || !other.interactable) continue;
                Vector3 offset = other.transform.position - transform.position;
                float along = offset.x * direction.x + offset.y * direction.y;
                if (along <= 0f) continue;
                // Candidates are ranked by centre distance alone; Unity rotates the direction by
                // the object's rotation, measures from its rect's edge and keeps the highest dot
                // over squared distance, so a farther but better-aligned selectable can win there.
                float distance = Vector3.Distance(other.transform.position, transform.position);
                if (distance < bestDistance)
                {
                    best = other;
                    bestDistance = distance;
                }
            }
            return best;
        }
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

namespace UnityEngine.UI
{
    /// <summary>Setting isOn to a new value raises onValueChanged.</summary>
    public class Toggle : Selectable
    {
        public class ToggleEvent : UnityEvent<bool> { }

        bool on;

        public ToggleEvent onValueChanged = new ToggleEvent();

        public bool isOn
        {
            get { return on; }
            set
            {
                if (on == value) return;
                on = value;
                onValueChanged.Invoke(value);
            }
        }
    }

    /// <summary>Keeps its text; the characterValidation is only carried (the host types valid text).</summary>
    public class InputField : Selectable
    {
        public enum CharacterValidation
        {
            None,
            Integer,
            Decimal
        }

        public string text { get; set; } = "";
        public Text textComponent { get; set; }
        public CharacterValidation characterValidation { get; set; }

        /// <summary>
        /// Empty in this stub; in Unity it gives the field input focus.
        /// </summary>
        public void ActivateInputField() { }
    }

    /// <summary>Setting value to a new index (kept within the options) raises onValueChanged.</summary>
    public class Dropdown : Selectable
    {
        public class OptionData
        {
            public OptionData(string text) { this.text = text; }
            public string text { get; set; }
        }

        public class DropdownEvent : UnityEvent<int> { }

        int current;

        public List<OptionData> options { get; set; } = new List<OptionData>();

        public DropdownEvent onValueChanged { get; set; } = new DropdownEvent();

        public int value
        {
            get { return current; }
            set
            {
                // Unity returns before clamping when the value equals the current one or there are
                // no options; here clamping comes first, so with three options and current 2,
                // setting 5 gives 2 and raises no event, where Unity raises it with 2.
                int v = Math.Clamp(value, 0, Math.Max(0, options.Count - 1));
                if (v == current) return;
                current = v;
                onValueChanged.Invoke(v);
            }
        }

        public void AddOptions(List<string> texts)
        {
            foreach (string text in texts) options.Add(new OptionData(text));
        }
    }
}
