// Stand-in for VRTK.VRTK_RadialMenu (VRTK stand-in, see README.md): a ring of buttons on the
// menu's panel, its first child. Each button has a slice of the circle, the first one centred at
// the top and the others clockwise; an angle (degrees clockwise from the top) picks the button of
// its slice to hover or click. The menu starts hidden: its panel is shrunk to nothing until shown.
using System;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.Events;

namespace VRTK
{
    public class VRTK_RadialMenu : MonoBehaviour
    {
        [Serializable]
        public class RadialMenuButton
        {
            public Sprite ButtonIcon;
            public UnityEvent OnClick = new UnityEvent();
        }

        public List<RadialMenuButton> buttons = new List<RadialMenuButton>();
        public bool executeOnUnclick;
        public bool hideOnRelease;
        public bool isShown;
        public List<GameObject> menuButtons = new List<GameObject>();

        protected int hoveredButton = -1;

        public void AddButton(RadialMenuButton newButton)
        {
            buttons.Add(newButton);
            RegenerateButtons();
        }

        /// <summary>Makes a child of the panel for each button, on the panel's rim at the middle of its slice.</summary>
        public virtual void RegenerateButtons()
        {
            RemoveAllButtons();
            var panel = (RectTransform)transform.GetChild(0);
            for (int i = 0; i < buttons.Count; i++)
            {
                var button = new GameObject("Button" + i, typeof(RectTransform));
                float angle = i * 360f / buttons.Count * Mathf.Deg2Rad;
                button.transform.SetParent(panel, false);
                button.transform.localPosition = new Vector3(Mathf.Sin(angle), Mathf.Cos(angle), 0f) * panel.rect.width / 2f;
                menuButtons.Add(button);
            }
        }

        public virtual void ShowMenu()
        {
            isShown = true;
            transform.GetChild(0).localScale = Vector3.one;
        }

        public virtual void HideMenu(bool force)
        {
            StopTouching();
            isShown = false;
            transform.GetChild(0).localScale = Vector3.zero;
        }

        public virtual void StopTouching()
        {
            hoveredButton = -1;
        }

        public virtual void HoverButton(float angle)
        {
            hoveredButton = ButtonAt(angle);
        }

        public virtual void ClickButton(float angle)
        {
            HoverButton(angle);
            if (!executeOnUnclick && hoveredButton >= 0)
            {
                buttons[hoveredButton].OnClick.Invoke();
            }
        }

        public virtual void UnClickButton(float angle)
        {
            int button = ButtonAt(angle);
            if (executeOnUnclick && button >= 0)
            {
                buttons[button].OnClick.Invoke();
            }
        }

        protected virtual void Awake()
        {
            RegenerateButtons();
            HideMenu(true);
        }

        protected virtual void RemoveAllButtons()
        {
            foreach (var button in menuButtons)
            {
                Destroy(button);
            }
            menuButtons.Clear();
        }

        int ButtonAt(float angle)
        {
            if (!isShown || buttons.Count == 0)
            {
                return -1;
            }
            float slice = 360f / buttons.Count;
            return (int)(Mathf.Repeat(angle + slice / 2f, 360f) / slice) % buttons.Count;
        }
    }
}
