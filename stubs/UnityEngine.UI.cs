// Plain stand-in for Unity's UI (UnityEngine.UI, UnityEngine.Events): components that hold the
// values the scripts read and write, and a click event the host invokes. Called members only.
using System;
using System.Collections.Generic;

namespace UnityEngine.Events
{
    public class UnityEvent
    {
        readonly List<Action> listeners = new List<Action>();
        public void AddListener(Action call) { listeners.Add(call); }
        public void Invoke() { foreach (Action call in listeners) call(); }
    }
}

namespace UnityEngine.UI
{
    public class Text : Behaviour
    {
        public string text = "";
    }

    public class Button : Behaviour
    {
        public Events.UnityEvent onClick = new Events.UnityEvent();
    }

    public class Slider : Behaviour
    {
        public float value;
    }

    public class Image : Behaviour
    {
        public Sprite sprite;
    }

    public class Dropdown : Behaviour
    {
        public List<OptionData> options = new List<OptionData>();
        public int value;

        public class OptionData
        {
            public string text;
            public OptionData(string text) { this.text = text; }
        }
    }
}
