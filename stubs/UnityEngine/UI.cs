// Stands in for Unity's engine: the UI controls (UnityEngine.UI) and their persistent events (UnityEngine.Events).
using System;
using System.Collections.Generic;
using UnityEngine.Events;

namespace UnityEngine.Events
{
    // Listeners as a scene file keeps them: a target object and a method name, called by reflection.
    [Serializable]
    public class UnityEventBase
    {
        [SerializeField] List<Object> m_Targets = new List<Object>();
        [SerializeField] List<string> m_Methods = new List<string>();

        // host's part: what the editor sets in the scene
        public void AddPersistentListener(Object target, string methodName)
        {
            m_Targets.Add(target);
            m_Methods.Add(methodName);
        }

        /// <summary>
        /// Only persistent listeners, found by method name, are called in this stub; Unity's events
        /// also take runtime delegates through AddListener and RemoveListener, which this stub
        /// lacks.
        /// </summary>
        protected void Call(params object[] args)
        {
            for (int i = 0; i < m_Targets.Count; i++)
                if (m_Targets[i]) Engine.Call(m_Targets[i], Engine.Method(m_Targets[i].GetType(), m_Methods[i], args.Length), args);
        }
    }

    [Serializable]
    public class UnityEvent : UnityEventBase
    {
        public void Invoke() => Call();
    }

    [Serializable]
    public class UnityEvent<T0> : UnityEventBase
    {
        public void Invoke(T0 arg0) => Call(arg0);
    }
}

namespace UnityEngine.UI
{
    public class Image : MonoBehaviour
    {
        [SerializeField] Sprite m_Sprite;

        public Sprite sprite { get => m_Sprite; set => m_Sprite = value; }
    }

    public class Text : MonoBehaviour
    {
        [SerializeField] string m_Text = "";

        public string text { get => m_Text; set => m_Text = value; }
    }

    public struct SpriteState
    {
        public Sprite highlightedSprite { get; set; }
        public Sprite pressedSprite { get; set; }
        public Sprite selectedSprite { get; set; }
        public Sprite disabledSprite { get; set; }
    }

    public class Selectable : MonoBehaviour
    {
        [SerializeField] bool m_Interactable = true;

        public bool interactable { get => m_Interactable; set => m_Interactable = value; }
    }

    public class Button : Selectable
    {
        [Serializable]
        public class ButtonClickedEvent : UnityEvent { }

        [SerializeField] SpriteState m_SpriteState;
        [SerializeField] ButtonClickedEvent m_OnClick = new ButtonClickedEvent();

        public SpriteState spriteState { get => m_SpriteState; set => m_SpriteState = value; }
        public ButtonClickedEvent onClick => m_OnClick;
    }

    /// <summary>
    /// An empty body here, unlike Unity, whose Toggle carries an isOn state and an onValueChanged
    /// event.
    /// </summary>
    public class Toggle : Selectable { }

    public class Dropdown : Selectable
    {
        [Serializable]
        public class OptionData
        {
            [SerializeField] string m_Text;

            public OptionData() { }
            public OptionData(string text) => m_Text = text;

            public string text { get => m_Text; set => m_Text = value; }
        }

        [Serializable]
        public class DropdownEvent : UnityEvent<int> { }

        [SerializeField] List<OptionData> m_Options = new List<OptionData>();
        [SerializeField] int m_Value;
        [SerializeField] DropdownEvent m_OnValueChanged = new DropdownEvent();

        public List<OptionData> options { get => m_Options; set => m_Options = value; }
        public DropdownEvent onValueChanged => m_OnValueChanged;
        public int value { get => m_Value; set => Set(value, true); }

        public void SetValueWithoutNotify(int input) => Set(input, false);

        void Set(int input, bool sendCallback)
        {
            if (input == m_Value || m_Options.Count == 0) return;
            m_Value = Mathf.Clamp(input, 0, m_Options.Count - 1);
            if (sendCallback) m_OnValueChanged.Invoke(m_Value);
        }

        public void ClearOptions()
        {
            m_Options.Clear();
            m_Value = 0;
        }

        public void AddOptions(List<string> options)
        {
            foreach (string option in options) m_Options.Add(new OptionData(option));
        }
    }
}
