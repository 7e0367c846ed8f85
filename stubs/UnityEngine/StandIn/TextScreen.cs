// Part of the Unity engine stand-in (see README.md): the player's screen, as text. It lists what
// the active UI shows, each element with the hierarchy path the input device finds it by: texts,
// input fields, buttons and toggles with their state.
using System.Collections.Generic;
using System.Linq;
using System.Text;
using System.Text.RegularExpressions;
using TMPro;
using UnityEngine.EventSystems;
using UnityEngine.SceneManagement;
using UnityEngine.UI;

namespace UnityEngine.StandIn
{
    /// <summary>
    /// Renders the active UI as text and resolves the printed paths back to objects. Show walks
    /// each root's active hierarchy depth first and writes one line per input field, button, toggle
    /// or non-empty text. It does not descend below a described Selectable, so a button's child
    /// text appears only as its quoted label. PathOf and Find share one naming rule: a name
    /// repeated among siblings gets its zero-based index, so a path from Show can be passed to
    /// Find. Match tries the exact name first.
    /// </summary>
    public static class TextScreen
    {
        /// <summary>The screen: the scene and window, then one line per element of the active UI.</summary>
        public static string Show()
        {
            var scene = SceneManager.GetActiveScene();
            var selected = EventSystem.current == null ? null : EventSystem.current.currentSelectedGameObject;
            var screen = new StringBuilder();
            screen.Append("scene " + scene.buildIndex + " \"" + scene.name + "\", window " + Screen.Describe());
            screen.Append(selected == null || !selected.activeInHierarchy ? "" : ", selected " + PathOf(selected));
            foreach (var root in Lifecycle.RootObjects().ToList())
            {
                List(root, screen);
            }
            return screen.ToString();
        }

        static void List(GameObject go, StringBuilder screen)
        {
            if (!go.activeInHierarchy)
            {
                return;
            }
            string shown = Describe(go);
            if (shown != null)
            {
                screen.Append("\n" + PathOf(go) + "  " + shown);
                if (go.GetComponent<Selectable>() != null)
                {
                    return;
                }
            }
            foreach (Transform child in go.transform)
            {
                List(child.gameObject, screen);
            }
        }

        static string Describe(GameObject go)
        {
            var field = go.GetComponent<TMP_InputField>();
            if (field != null)
            {
                var background = go.GetComponent<Graphic>();
                return "input " + Quote(field.text) + State(field) + (field.isFocused ? " editing" : "")
                    + (background != null && background.color != Color.white ? " colour " + background.color : "");
            }
            var button = go.GetComponent<Button>();
            if (button != null)
            {
                return "button " + Quote(Label(go)) + State(button);
            }
            var toggle = go.GetComponent<Toggle>();
            if (toggle != null)
            {
                return "toggle " + (toggle.isOn ? "on " : "off ") + Quote(Label(go)) + State(toggle);
            }
            string text = TextOf(go);
            return string.IsNullOrEmpty(text) ? null : "text " + Quote(text);
        }

        static string State(Selectable selectable)
        {
            return selectable.interactable ? "" : " disabled";
        }

        static string TextOf(GameObject go)
        {
            var tmp = go.GetComponent<TMP_Text>();
            if (tmp != null && tmp.isActiveAndEnabled)
            {
                return tmp.text;
            }
            var text = go.GetComponent<Text>();
            return text != null && text.isActiveAndEnabled ? text.text : null;
        }

        static string Label(GameObject go)
        {
            return Lifecycle.Subtree(go).Where(g => g.activeInHierarchy).Select(TextOf).FirstOrDefault(t => !string.IsNullOrEmpty(t)) ?? "";
        }

        static string Quote(string text)
        {
            return "\"" + text.Replace("\n", "\\n") + "\"";
        }

        static IEnumerable<GameObject> Siblings(GameObject go)
        {
            var parent = go.transform.parent;
            return parent == null ? Lifecycle.RootObjects() : parent.Cast<Transform>().Select(t => t.gameObject);
        }

        /// <summary>The object's path from its root; a name that siblings share gets its index among them, as in "Item(Clone)[1]".</summary>
        public static string PathOf(GameObject go)
        {
            var namesakes = Siblings(go).Where(g => g.name == go.name).ToList();
            string name = namesakes.Count > 1 ? go.name + "[" + namesakes.IndexOf(go) + "]" : go.name;
            var parent = go.transform.parent;
            return parent == null ? name : PathOf(parent.gameObject) + "/" + name;
        }

        /// <summary>The active object at a path as the screen shows it; null if there is none.</summary>
        public static GameObject Find(string path)
        {
            IEnumerable<GameObject> candidates = Lifecycle.RootObjects().ToList();
            GameObject found = null;
            foreach (var part in path.Split('/'))
            {
                found = Match(candidates, part);
                if (found == null)
                {
                    return null;
                }
                candidates = found.transform.Cast<Transform>().Select(t => t.gameObject).ToList();
            }
            return found != null && found.activeInHierarchy ? found : null;
        }

        static GameObject Match(IEnumerable<GameObject> candidates, string part)
        {
            var exact = candidates.FirstOrDefault(g => g.name == part);
            if (exact != null)
            {
                return exact;
            }
            var indexed = Regex.Match(part, @"^(.*)\[(\d+)\]$");
            if (!indexed.Success)
            {
                return null;
            }
            return candidates.Where(g => g.name == indexed.Groups[1].Value).ElementAtOrDefault(int.Parse(indexed.Groups[2].Value));
        }
    }
}
