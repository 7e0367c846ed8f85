// The UI elements scenes are made of, as Unity's editor creates them: a canvas, texts, buttons
// and input fields, each a GameObject with its components under a parent.
using TMPro;
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.UI;

namespace Example
{
    /// <summary>
    /// Builds UI objects the way the editor would: Object makes a RectTransform object under a
    /// parent, optionally inactive, and Add puts one component on it, the base of every other
    /// helper. Canvas and EventSystem make root objects, Text sets its string, and Button and
    /// InputField sit their control beside an Image, a button also getting a child text as its
    /// label.
    /// </summary>
    public static class Widgets
    {
        public static GameObject Object(Transform parent, string name, bool active = true)
        {
            var go = new GameObject(name, typeof(RectTransform));
            // False keeps the local values, so the object starts at its parent's origin.
            go.transform.SetParent(parent, false);
            // With active false, a component Add then puts on the object does not run Awake until
            // something activates it.
            go.SetActive(active);
            return go;
        }

        public static T Add<T>(Transform parent, string name, bool active = true) where T : Component
        {
            return Object(parent, name, active).AddComponent<T>();
        }

        public static Transform Canvas(string name)
        {
            var canvas = new GameObject(name, typeof(RectTransform), typeof(Canvas), typeof(GraphicRaycaster));
            return canvas.transform;
        }

        public static void EventSystem()
        {
            new GameObject("EventSystem", typeof(EventSystem));
        }

        public static TextMeshProUGUI Text(Transform parent, string name, string text = "")
        {
            var label = Add<TextMeshProUGUI>(parent, name);
            label.text = text;
            return label;
        }

        public static Button Button(Transform parent, string name, string label)
        {
            var button = Add<Image>(parent, name).gameObject.AddComponent<Button>();
            Text(button.transform, "Text", label);
            return button;
        }

        public static TMP_InputField InputField(Transform parent, string name)
        {
            return Add<Image>(parent, name).gameObject.AddComponent<TMP_InputField>();
        }
    }
}
