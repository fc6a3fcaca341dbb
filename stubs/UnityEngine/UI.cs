// Stand-in for Unity's UI (UnityEngine.UI and UnityEngine.EventSystems): the controls keep their
// state and fire their events; nothing is drawn.
using System;
using System.Collections.Generic;
using UnityEngine.Events;
using UnityEngine.EventSystems;

namespace UnityEngine.EventSystems
{
    public class UIBehaviour : MonoBehaviour
    {
        public virtual bool IsActive() => isActiveAndEnabled;
    }
}

namespace UnityEngine
{
    public struct UIVertex
    {
        public Vector3 position;
        public Color color;
    }
}

namespace UnityEngine.UI
{
    public class Graphic : UIBehaviour
    {
        public Color color = Color.white;
        /// <summary>
        /// The body is empty here. In Unity this marks the graphic's mesh for a rebuild, and that
        /// rebuild is what later runs ModifyMesh on mesh effects such as Shadow.
        /// </summary>
        public virtual void SetVerticesDirty() { }
    }

    public class Text : Graphic
    {
        public string text = "";
    }

    public class Image : Graphic
    {
        public float fillAmount = 1f;
    }

    public class RawImage : Graphic { }

    public class Selectable : UIBehaviour
    {
        public bool interactable = true;
    }

    public class Button : Selectable
    {
        public class ButtonClickedEvent : UnityEvent { }
        public ButtonClickedEvent onClick = new ButtonClickedEvent();
    }

    public class Toggle : Selectable
    {
        public class ToggleEvent : UnityEvent<bool> { }
        public ToggleEvent onValueChanged = new ToggleEvent();
        bool m_IsOn;

        /// <summary>A change calls onValueChanged.</summary>
        public bool isOn
        {
            get => m_IsOn;
            set { if (m_IsOn == value) return; m_IsOn = value; onValueChanged.Invoke(value); }
        }
    }

    public class Slider : Selectable
    {
        public class SliderEvent : UnityEvent<float> { }
        public SliderEvent onValueChanged = new SliderEvent();
        public float minValue = 0f;
        public float maxValue = 1f;
        float m_Value;

        /// <summary>Kept between minValue and maxValue; a change calls onValueChanged.</summary>
        public float value
        {
            get => m_Value;
            set
            {
                var v = Math.Clamp(value, minValue, maxValue);
                if (m_Value == v) return;
                m_Value = v;
                onValueChanged.Invoke(v);
            }
        }
    }

    public class Dropdown : Selectable
    {
        public class DropdownEvent : UnityEvent<int> { }
        public class OptionData
        {
            public string text;
        }
        public DropdownEvent onValueChanged = new DropdownEvent();
        public List<OptionData> options = new List<OptionData>();
        int m_Value;

        /// <summary>As in Unity: ignored without options, kept within them; a change calls
        /// onValueChanged.</summary>
        public int value
        {
            get => m_Value;
            set
            {
                if (value == m_Value || options.Count == 0) return;
                m_Value = Math.Clamp(value, 0, options.Count - 1);
                onValueChanged.Invoke(m_Value);
            }
        }
    }

    public class InputField : Selectable
    {
        public string text = "";
    }

    public class ScrollRect : UIBehaviour
    {
        public float verticalNormalizedPosition = 1f;
    }

    public class VertexHelper
    {
        readonly List<UIVertex> stream = new List<UIVertex>();
        public void GetUIVertexStream(List<UIVertex> verts) { verts.Clear(); verts.AddRange(stream); }
        public void Clear() => stream.Clear();
        public void AddUIVertexTriangleStream(List<UIVertex> verts) => stream.AddRange(verts);
    }

    public class Shadow : UIBehaviour
    {
        public Color effectColor = new Color(0f, 0f, 0f, 0.5f);
        public Vector2 effectDistance = new Vector2(1f, -1f);
        public Graphic graphic => GetComponent<Graphic>();

        /// <summary>
        /// This is empty here, so no shadow vertices are ever made. Unity's Shadow.ModifyMesh reads
        /// the vertex stream and calls ApplyShadow with effectColor and effectDistance.
        /// </summary>
        public virtual void ModifyMesh(VertexHelper vh) { }

        /// <summary>Turns verts[start..end) into copies shifted by (x, y) in color, and appends the
        /// unshifted vertices after them.</summary>
        protected void ApplyShadow(List<UIVertex> verts, Color color, int start, int end, float x, float y)
        {
            for (int i = start; i < end; i++)
            {
                var vt = verts[i];
                verts.Add(vt);
                vt.position = vt.position + new Vector3(x, y, 0);
                // The color is set exactly as given. Unity, with useGraphicAlpha on by default,
                // also scales its alpha by the vertex's own alpha.
                vt.color = color;
                verts[i] = vt;
            }
        }
    }

    public class ObjectPool<T> where T : new()
    {
        readonly Stack<T> stack = new Stack<T>();
        readonly Action<T> onGet, onRelease;

        public ObjectPool(Action<T> actionOnGet, Action<T> actionOnRelease) { onGet = actionOnGet; onRelease = actionOnRelease; }

        public T Get()
        {
            var item = stack.Count > 0 ? stack.Pop() : new T();
            onGet?.Invoke(item);
            return item;
        }

        public void Release(T item)
        {
            onRelease?.Invoke(item);
            stack.Push(item);
        }
    }
}
