// Part of the Unity engine stand-in (see README.md): the player's input device, standing in for
// the keyboard, the mouse pointing at the UI and the file dialogs' user. It takes commands, one a
// line, from standard input (or from tests) and applies each between frames.
using System;
using System.Collections.Concurrent;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Linq;
using System.Runtime.CompilerServices;
using System.Threading;
using TMPro;
using UnityEngine.EventSystems;

namespace UnityEngine.StandIn
{
    /// <summary>
    /// Applies input commands as text between frames. Queued commands come from Listen or Enqueue,
    /// and the BeforeFrame hook takes one per frame. A queued "wait" holds back the queue until
    /// that much unscaled time has passed. Execute instead applies a command at once under the
    /// main-thread context. A click does no raycast from a screen position: the object is looked up
    /// by path, and the pointer events go straight to it. Enter and exit events run along the
    /// parent chain, then down, up and click are sent in one call.
    /// </summary>
    public static class InputDevice
    {
        public const string Help = "commands: show | click <path> | type <path> <text> | key <KeyCode> | hold <KeyCode> | release <KeyCode>"
            + " | mouse <dx> <dy> | choose <path> | choose cancel | wait <seconds> | quit";

        static readonly ConcurrentQueue<string> pending = new ConcurrentQueue<string>();
        static float waitUntil;
        static EventSystem pointerSystem;
        static PointerEventData pointer;
        static GameObject pointerOver;

        [ModuleInitializer]
        internal static void Install()
        {
            Host.BeforeFrame += ApplyNext;
            Host.Resetting += Reset;
        }

        static void Reset()
        {
            pending.Clear();
            waitUntil = 0f;
            pointerSystem = null;
            pointer = null;
            pointerOver = null;
        }

        /// <summary>Reads commands from the reader, one a line, on a thread of its own; the frame loop applies them.</summary>
        public static void Listen(TextReader reader)
        {
            new Thread(() =>
            {
                string line;
                while ((line = reader.ReadLine()) != null)
                {
                    pending.Enqueue(line);
                }
            }) { IsBackground = true, Name = "Input device" }.Start();
        }

        /// <summary>Queues a command; the frame loop applies one before each frame and prints what it shows.</summary>
        public static void Enqueue(string command)
        {
            pending.Enqueue(command);
        }

        static void ApplyNext()
        {
            if (Time.unscaledTime >= waitUntil && pending.TryDequeue(out var line))
            {
                var output = Apply(line, true);
                if (output.Length > 0)
                {
                    Console.WriteLine(output);
                }
            }
        }

        /// <summary>Applies a command at once, between frames, and returns what it shows ("wait" runs the frames).</summary>
        public static string Execute(string command)
        {
            return Host.BetweenFrames(() => Apply(command, false));
        }

        static string Apply(string line, bool queued)
        {
            var words = line.Trim().Split(' ', 2, StringSplitOptions.RemoveEmptyEntries);
            if (words.Length == 0)
            {
                return "";
            }
            string argument = words.Length > 1 ? words[1].Trim() : "";
            try
            {
                switch (words[0])
                {
                    case "show":
                        return TextScreen.Show();
                    case "click":
                        return Click(argument);
                    case "type":
                        return Type(argument);
                    case "key":
                        InputState.Tap(Key(argument));
                        return "";
                    case "hold":
                        InputState.Press(Key(argument));
                        return "";
                    case "release":
                        InputState.Release(Key(argument));
                        return "";
                    case "mouse":
                        var delta = argument.Split(' ', StringSplitOptions.RemoveEmptyEntries).Select(Number).ToArray();
                        InputState.MoveMouse(delta[0], delta[1]);
                        return "";
                    case "choose":
                        FileDialogAnswers.Give(argument == "cancel" ? null : argument);
                        return "";
                    case "wait":
                        if (queued)
                        {
                            waitUntil = Time.unscaledTime + Number(argument);
                        }
                        else
                        {
                            Host.RunFor(Number(argument));
                        }
                        return "";
                    case "quit":
                        Application.Quit();
                        return "";
                    default:
                        return Help;
                }
            }
            catch (Exception e) when (e is FormatException || e is ArgumentException || e is IndexOutOfRangeException)
            {
                return "? " + line + "\n" + Help;
            }
        }

        static float Number(string text)
        {
            return float.Parse(text, CultureInfo.InvariantCulture);
        }

        static KeyCode Key(string name)
        {
            return Enum.Parse<KeyCode>(name, true);
        }

        static string Click(string path)
        {
            var target = TextScreen.Find(path);
            if (target == null)
            {
                return "no active object at " + path;
            }
            return Click(target) ? "" : "no EventSystem";
        }

        /// <summary>A pointer click through the EventSystem: the pointer enters the object, then presses and releases on it.</summary>
        static bool Click(GameObject target)
        {
            var eventSystem = EventSystem.current;
            if (eventSystem == null)
            {
                return false;
            }
            if (pointerSystem != eventSystem)
            {
                pointerSystem = eventSystem;
                pointer = new PointerEventData(eventSystem);
                pointerOver = null;
            }
            pointer.hovered.RemoveAll(g => g == null);
            MoveTo(target);
            pointer.pointerCurrentRaycast = new RaycastResult { gameObject = target, module = target.GetComponentInParent<BaseRaycaster>() };

            if (ExecuteEvents.GetEventHandler<ISelectHandler>(target) != eventSystem.currentSelectedGameObject)
            {
                eventSystem.SetSelectedGameObject(null, pointer);
            }
            var pressed = ExecuteEvents.ExecuteHierarchy(target, pointer, ExecuteEvents.pointerDownHandler)
                ?? ExecuteEvents.GetEventHandler<IPointerClickHandler>(target);
            pointer.pointerPress = pressed;
            pointer.eligibleForClick = true;
            // Unity's StandaloneInputModule sends initializePotentialDrag to this handler on press
            // and later drag events. Here pointerDrag is only set and then cleared, so no drag or
            // drop events are sent.
            pointer.pointerDrag = ExecuteEvents.GetEventHandler<IDragHandler>(target);

            ExecuteEvents.Execute(pressed, pointer, ExecuteEvents.pointerUpHandler);
            if (pressed != null && pressed == ExecuteEvents.GetEventHandler<IPointerClickHandler>(target))
            {
                ExecuteEvents.Execute(pressed, pointer, ExecuteEvents.pointerClickHandler);
            }
            pointer.eligibleForClick = false;
            pointer.pointerPress = null;
            pointer.pointerDrag = null;
            return true;
        }

        /// <summary>Moves the pointer onto the object: exit for the objects it leaves, enter for those it enters.</summary>
        static void MoveTo(GameObject target)
        {
            var before = Chain(pointerOver);
            var after = Chain(target);
            foreach (var left in before.Where(g => !after.Contains(g)))
            {
                ExecuteEvents.Execute(left, pointer, ExecuteEvents.pointerExitHandler);
                pointer.hovered.Remove(left);
            }
            pointerOver = target;
            pointer.pointerEnter = target;
            foreach (var entered in after.Where(g => !before.Contains(g)))
            {
                ExecuteEvents.Execute(entered, pointer, ExecuteEvents.pointerEnterHandler);
                pointer.hovered.Add(entered);
            }
        }

        static List<GameObject> Chain(GameObject go)
        {
            var chain = new List<GameObject>();
            for (var t = go == null ? null : go.transform; t != null; t = t.parent)
            {
                chain.Add(t.gameObject);
            }
            return chain;
        }

        /// <summary>Clicks the field (which selects it and its text), types the text (Backspace for none) and presses Return.</summary>
        static string Type(string argument)
        {
            var words = argument.Split(' ');
            for (int i = 1; i <= words.Length; i++)
            {
                var target = TextScreen.Find(string.Join(" ", words.Take(i)));
                var field = target == null ? null : target.GetComponent<TMP_InputField>();
                if (field != null)
                {
                    if (!Click(target))
                    {
                        return "no EventSystem";
                    }
                    string text = string.Join(" ", words.Skip(i));
                    if (text.Length == 0)
                    {
                        field.ProcessEvent(new Event { type = EventType.KeyDown, keyCode = KeyCode.Backspace });
                    }
                    foreach (char c in text)
                    {
                        field.ProcessEvent(new Event { type = EventType.KeyDown, character = c });
                    }
                    field.ProcessEvent(new Event { type = EventType.KeyDown, keyCode = KeyCode.Return, character = '\n' });
                    return "";
                }
            }
            return "no active input field at " + argument;
        }
    }

    /// <summary>The answers the user gave ahead to the next file dialogs: a path, or null for cancel.</summary>
    public static class FileDialogAnswers
    {
        static readonly ConcurrentQueue<string> answers = new ConcurrentQueue<string>();

        [ModuleInitializer]
        internal static void Install()
        {
            Host.Resetting += answers.Clear;
        }

        public static void Give(string path)
        {
            answers.Enqueue(path);
        }

        /// <summary>Takes the answer to a dialog being opened; false if the user gave none.</summary>
        public static bool TryTake(out string path)
        {
            return answers.TryDequeue(out path);
        }
    }
}
