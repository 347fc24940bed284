// Stands in for the engine's UI: canvas, events, pointer interfaces and the UI components the program uses.
using System;
using System.Collections.Generic;
using UnityEngine.Events;

namespace UnityEngine
{
    public class Canvas : Behaviour { }
}

namespace UnityEngine.Events
{
    public delegate void UnityAction();
    public delegate void UnityAction<T0>(T0 arg0);

    public class UnityEvent
    {
        readonly List<UnityAction> m_calls = new List<UnityAction>();
        public void AddListener(UnityAction call) => m_calls.Add(call);
        public void RemoveListener(UnityAction call) => m_calls.Remove(call);
        public void RemoveAllListeners() => m_calls.Clear();
        public int listenerCount => m_calls.Count;
        public void Invoke() { foreach (var c in m_calls.ToArray()) c(); }
    }

    public class UnityEvent<T0>
    {
        readonly List<UnityAction<T0>> m_calls = new List<UnityAction<T0>>();
        public void AddListener(UnityAction<T0> call) => m_calls.Add(call);
        public void RemoveListener(UnityAction<T0> call) => m_calls.Remove(call);
        public void RemoveAllListeners() => m_calls.Clear();
        public void Invoke(T0 arg0) { foreach (var c in m_calls.ToArray()) c(arg0); }
    }
}

namespace UnityEngine.EventSystems
{
    public class PointerEventData { }
    public interface IPointerEnterHandler { void OnPointerEnter(PointerEventData eventData); }
    public interface IPointerExitHandler { void OnPointerExit(PointerEventData eventData); }
}

namespace UnityEngine.UI
{
    public class Graphic : Behaviour
    {
        [SerializeField] Color m_Color = Color.white;
        public virtual Color color { get => m_Color; set => m_Color = value; }
        public RectTransform rectTransform => transform as RectTransform;
    }

    public class MaskableGraphic : Graphic { }

    public class Image : MaskableGraphic
    {
        [SerializeField] Sprite m_Sprite;
        public Sprite sprite { get => m_Sprite; set => m_Sprite = value; }
    }

    public class Selectable : Behaviour
    {
        [SerializeField] bool m_Interactable = true;
        public bool interactable { get => m_Interactable; set => m_Interactable = value; }
    }

    public class Button : Selectable
    {
        public class ButtonClickedEvent : UnityEvent { }
        public ButtonClickedEvent onClick { get; set; } = new ButtonClickedEvent();
    }

    public class Toggle : Selectable
    {
        public class ToggleEvent : UnityEvent<bool> { }
        [SerializeField] bool m_IsOn;
        public ToggleEvent onValueChanged { get; set; } = new ToggleEvent();
        public bool isOn
        {
            get => m_IsOn;
            set { if (m_IsOn == value) return; m_IsOn = value; onValueChanged.Invoke(value); }
        }
    }

    /// <summary>
    /// These four have empty bodies here, with none of Unity's values, events, scrolling or layout.
    /// </summary>
    public class Slider : Selectable { }
    public class InputField : Selectable { }
    public class ScrollRect : Behaviour { }
    public class LayoutElement : Behaviour { }

    public class Scrollbar : Selectable
    {
        [SerializeField] float m_Value;
        /// <summary>
        /// Clamps to 0 to 1 like Unity but raises no event, where Unity's Scrollbar invokes
        /// onValueChanged when the value changes.
        /// </summary>
        public float value { get => m_Value; set => m_Value = Mathf.Clamp01(value); }
    }

    public class CanvasScaler : Behaviour
    {
        [SerializeField] Vector2 m_ReferenceResolution = new Vector2(800f, 600f);
        public Vector2 referenceResolution { get => m_ReferenceResolution; set => m_ReferenceResolution = value; }
    }
}
