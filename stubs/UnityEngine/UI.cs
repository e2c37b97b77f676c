// Stand-in for Unity's UI and events: the values that the scripts set and read, and the listeners
// that the scene wires to buttons and toggles. Nothing is drawn.
using System;
using System.Collections.Generic;
using UnityEngine.Events;

namespace UnityEngine.Events
{
    public delegate void UnityAction();
    public delegate void UnityAction<T0>(T0 arg0);

    public abstract class UnityEventBase
    {
        internal readonly List<Delegate> calls = new List<Delegate>();
    }

    public class UnityEvent : UnityEventBase
    {
        public void AddListener(UnityAction call) { calls.Add(call); }
        public void Invoke() { foreach (UnityAction call in calls.ToArray()) call(); }
    }

    public class UnityEvent<T0> : UnityEventBase
    {
        public void AddListener(UnityAction<T0> call) { calls.Add(call); }
        public void Invoke(T0 arg0) { foreach (UnityAction<T0> call in calls.ToArray()) call(arg0); }
    }
}

namespace UnityEngine.UI
{
    public class Text : Component { public string text = ""; }

    public class InputField : Component { public string text = ""; }

    public class Image : Component
    {
        public Sprite sprite;
        public Color color = new Color(1, 1, 1, 1);
    }

    public class Button : Component
    {
        public bool interactable = true;
        public UnityEvent onClick = new UnityEvent();
    }

    public class Toggle : Component
    {
        bool on;
        public UnityEvent<bool> onValueChanged = new UnityEvent<bool>();
        public bool isOn
        {
            get { return on; }
            set { if (on != value) { on = value; onValueChanged.Invoke(value); } }
        }
    }

    public class Dropdown : Component
    {
        public class OptionData { public string text; }

        int selected;
        public List<OptionData> options = new List<OptionData>();
        // As in Unity, the value stays within the options.
        public int value
        {
            get { return selected; }
            // Setting value here notifies nothing, because this stub has no onValueChanged event,
            // unlike Unity's Dropdown, which raises onValueChanged when the value changes. With
            // three options, 5 becomes 2 and -1 becomes 0.
            set { selected = Math.Max(0, Math.Min(value, options.Count - 1)); }
        }
    }
}
