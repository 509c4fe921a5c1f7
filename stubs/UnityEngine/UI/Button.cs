// Plain stand-in for the engine's UnityEngine.UI.Button.
using System;
using UnityEngine.Events;

namespace UnityEngine.UI
{
    /// <summary>
    /// onClick listeners; a press (SendMessage "Press", as a click does) calls them when the button
    /// is active and interactable.
    /// </summary>
    public class Button : Selectable
    {
        [Serializable]
        public class ButtonClickedEvent : UnityEvent
        {
        }

        [SerializeField] private ButtonClickedEvent m_OnClick = new ButtonClickedEvent();

        public ButtonClickedEvent onClick
        {
            get { return m_OnClick; }
            set { m_OnClick = value; }
        }

        private void Press()
        {
            if (!IsActive() || !IsInteractable())
            {
                return;
            }
            m_OnClick.Invoke();
        }
    }
}
