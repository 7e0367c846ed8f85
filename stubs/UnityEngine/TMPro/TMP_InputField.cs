// Stand-in for TextMeshPro's TMP_InputField (Unity engine stand-in, see README.md). Selecting or
// pressing the field starts an edit (onSelect) with the whole text selected, so typing replaces
// it; key events typed into it change the text (onValueChanged, as does setting text, but not
// SetTextWithoutNotify); the edit ends on deselect or DeactivateInputField (onEndEdit) and Return
// submits it (onSubmit, then onEndEdit).
using System;
using UnityEngine;
using UnityEngine.Events;
using UnityEngine.EventSystems;
using UnityEngine.UI;

namespace TMPro
{
    public class TMP_InputField : Selectable
    {
        [Serializable]
        public class OnChangeEvent : UnityEvent<string>
        {
        }

        [Serializable]
        public class SubmitEvent : UnityEvent<string>
        {
        }

        [Serializable]
        public class SelectionEvent : UnityEvent<string>
        {
        }

        [SerializeField] string m_Text = "";
        [SerializeField] OnChangeEvent m_OnValueChanged;
        [SerializeField] SubmitEvent m_OnEndEdit;
        [SerializeField] SubmitEvent m_OnSubmit;
        [SerializeField] SelectionEvent m_OnSelect;

        bool editing;
        bool allSelected;

        public OnChangeEvent onValueChanged
        {
            get { return m_OnValueChanged; }
            set { m_OnValueChanged = value; }
        }

        public SubmitEvent onEndEdit
        {
            get { return m_OnEndEdit; }
            set { m_OnEndEdit = value; }
        }

        public SubmitEvent onSubmit
        {
            get { return m_OnSubmit; }
            set { m_OnSubmit = value; }
        }

        public SelectionEvent onSelect
        {
            get { return m_OnSelect; }
            set { m_OnSelect = value; }
        }

        public string text
        {
            get { return m_Text; }
            set { SetText(value, true); }
        }

        /// <summary>Whether an edit is going on: the field was selected and the edit has not ended.</summary>
        public bool isFocused
        {
            get { return editing; }
        }

        public void SetTextWithoutNotify(string input)
        {
            SetText(input, false);
        }

        void SetText(string value, bool sendCallback)
        {
            value = value ?? "";
            if (value == m_Text)
            {
                return;
            }
            m_Text = value;
            if (sendCallback)
            {
                m_OnValueChanged.Invoke(m_Text);
            }
        }

        public override void OnSelect(BaseEventData eventData)
        {
            base.OnSelect(eventData);
            m_OnSelect.Invoke(m_Text);
            ActivateInputField();
        }

        public override void OnPointerDown(PointerEventData eventData)
        {
            base.OnPointerDown(eventData);
            ActivateInputField();
        }

        public override void OnDeselect(BaseEventData eventData)
        {
            DeactivateInputField();
            base.OnDeselect(eventData);
        }

        public void ActivateInputField()
        {
            if (!editing && IsActive() && IsInteractable())
            {
                editing = true;
                allSelected = true;
            }
        }

        public void DeactivateInputField(bool clearSelection = false)
        {
            if (!editing)
            {
                return;
            }
            editing = false;
            m_OnEndEdit.Invoke(m_Text);
        }

        /// <summary>Types one key event into the field: Backspace deletes the selection or the last character, Return submits, a character replaces the selection or is added.</summary>
        public void ProcessEvent(Event e)
        {
            if (e.type != EventType.KeyDown || !IsInteractable())
            {
                return;
            }
            bool replace = allSelected;
            allSelected = false;
            switch (e.keyCode)
            {
                case KeyCode.Backspace:
                    text = replace || m_Text.Length == 0 ? "" : m_Text.Substring(0, m_Text.Length - 1);
                    return;
                case KeyCode.Return:
                case KeyCode.KeypadEnter:
                    m_OnSubmit.Invoke(m_Text);
                    DeactivateInputField();
                    return;
            }
            if (e.character != '\0' && !char.IsControl(e.character))
            {
                text = (replace ? "" : m_Text) + e.character;
            }
        }

        public void ForceLabelUpdate()
        {
        }
    }
}
