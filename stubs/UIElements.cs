// Stand-in for Unity's UI Toolkit (UnityEngine.UIElements): a plain element tree with focus and events; no layout, no rendering.
using System;
using System.Collections.Generic;
using System.Globalization;
using System.Xml;

namespace UnityEngine.UIElements
{
    public class UIDocument : MonoBehaviour
    {
        public VisualTreeAsset visualTreeAsset;
        private VisualElement root;

        // Built on first read, so the order of Awake/OnEnable between scripts does not matter.
        public VisualElement rootVisualElement
        {
            get
            {
                if (root == null)
                {
                    root = visualTreeAsset != null ? visualTreeAsset.CloneTree() : new VisualElement();
                    root.ownPanel = new Panel();
                }
                return root;
            }
        }
    }

    public class VisualTreeAsset : ScriptableObject
    {
        internal XmlElement uxml;

        public VisualElement CloneTree()
        {
            // This gives a plain VisualElement, where Unity's CloneTree gives a TemplateContainer.
            VisualElement container = new VisualElement();
            AddChildren(container, uxml);
            return container;
        }

        private static void AddChildren(VisualElement parent, XmlElement xml)
        {
            foreach (XmlNode node in xml.ChildNodes)
            {
                if (node is not XmlElement x) continue;
                VisualElement e;
                switch (x.LocalName)
                {
                    case "Label": e = new Label(); break;
                    case "Button": e = new Button(); break;
                    case "Slider":
                        Slider slider = new Slider();
                        if (x.HasAttribute("low-value")) slider.lowValue = float.Parse(x.GetAttribute("low-value"), CultureInfo.InvariantCulture);
                        if (x.HasAttribute("high-value")) slider.highValue = float.Parse(x.GetAttribute("high-value"), CultureInfo.InvariantCulture);
                        if (x.HasAttribute("value")) slider.value = float.Parse(x.GetAttribute("value"), CultureInfo.InvariantCulture);
                        e = slider;
                        break;
                    // An unknown tag becomes a plain VisualElement. Attributes other than name,
                    // text and the slider's values are dropped, where Unity applies them, for
                    // example classes and inline style.
                    default: e = new VisualElement(); break;
                }
                if (x.HasAttribute("name")) e.name = x.GetAttribute("name");
                if (e is TextElement t && x.HasAttribute("text")) t.text = x.GetAttribute("text");
                parent.Add(e);
                AddChildren(e, x);
            }
        }
    }

    public interface IPanel
    {
        FocusController focusController { get; }
    }

    internal class Panel : IPanel
    {
        public FocusController focusController { get; } = new FocusController();
    }

    public class FocusController
    {
        public VisualElement focusedElement { get; internal set; }
    }

    public enum DisplayStyle { Flex, None }

    public struct Background
    {
        public Sprite sprite;
    }

    public struct StyleBackground
    {
        public Background value;

        public StyleBackground(Sprite v)
        {
            value = new Background { sprite = v };
        }
    }

    public interface IStyle
    {
        DisplayStyle display { get; set; }
        StyleBackground backgroundImage { get; set; }
    }

    internal class InlineStyle : IStyle
    {
        public DisplayStyle display { get; set; }
        public StyleBackground backgroundImage { get; set; }
    }

    public delegate void EventCallback<in TEventType>(TEventType evt);

    public class VisualElement
    {
        public string name;
        public bool visible = true;
        public IStyle style { get; } = new InlineStyle();
        public VisualElement parent { get; private set; }
        private readonly List<VisualElement> children = new List<VisualElement>();
        private readonly List<(Type type, Action<EventBase> callback)> callbacks = new List<(Type, Action<EventBase>)>();
        internal IPanel ownPanel;

        public IPanel panel => parent != null ? parent.panel : ownPanel;

        public void Add(VisualElement child)
        {
            child.parent?.children.Remove(child);
            child.parent = this;
            children.Add(child);
        }

        public VisualElement Q(string name = null) => Q<VisualElement>(name);

        // Depth first, this element included, as Unity's query does.
        public T Q<T>(string name = null) where T : VisualElement
        {
            if (this is T t && (name == null || this.name == name)) return t;
            foreach (VisualElement child in children)
            {
                T found = child.Q<T>(name);
                if (found != null) return found;
            }
            return null;
        }

        public void Focus()
        {
            // Any element in a panel takes focus here. Unity's Focus does nothing unless the
            // element is focusable, and a plain VisualElement is not focusable by default.
            if (panel != null) panel.focusController.focusedElement = this;
        }

        public void Blur()
        {
            if (panel != null && panel.focusController.focusedElement == this) panel.focusController.focusedElement = null;
        }

        public void RegisterCallback<TEventType>(EventCallback<TEventType> callback) where TEventType : EventBase
        {
            callbacks.Add((typeof(TEventType), evt => callback((TEventType)evt)));
        }

        // The event goes to this element, then bubbles up through its parents.
        public void SendEvent(EventBase evt)
        {
            if (evt.target == null) evt.target = this;
            // Here every event is dispatched at once and bubbles. Unity runs a trickle-down phase
            // first and does not bubble MouseEnterEvent or MouseLeaveEvent.
            for (VisualElement e = this; e != null; e = e.parent)
            {
                for (int i = 0; i < e.callbacks.Count; i++)
                {
                    if (e.callbacks[i].type == evt.GetType()) e.callbacks[i].callback(evt);
                }
            }
        }
    }

    public class TextElement : VisualElement
    {
        public string text = "";
    }

    public class Label : TextElement { }

    public class Button : TextElement
    {
        public event Action clicked;

        internal void Click() => clicked?.Invoke();
    }

    public class Slider : VisualElement
    {
        public float lowValue = 0f;
        public float highValue = 10f;
        private float current;

        public float value
        {
            get => current;
            set
            {
                float clamped = Math.Max(lowValue, Math.Min(highValue, value));
                if (clamped == current) return;
                ChangeEvent<float> evt = new ChangeEvent<float> { previousValue = current, newValue = clamped };
                current = clamped;
                // The ChangeEvent is sent even when the slider is in no panel. In that case
                // Unity's value setter only stores the value and sends no event.
                SendEvent(evt);
            }
        }

        public void RegisterValueChangedCallback(EventCallback<ChangeEvent<float>> callback) => RegisterCallback(callback);
    }

    public class EventBase
    {
        public VisualElement target { get; internal set; }
        public bool isDefaultPrevented { get; private set; }

        public void PreventDefault() => isDefaultPrevented = true;
    }

    public class ChangeEvent<T> : EventBase
    {
        public T previousValue { get; internal set; }
        public T newValue { get; internal set; }
    }

    public class MouseEnterEvent : EventBase { }

    public class MouseLeaveEvent : EventBase { }

    public class NavigationMoveEvent : EventBase
    {
        public enum Direction { None, Left, Up, Right, Down }

        public Direction direction { get; internal set; }
    }
}
