// Stand-in for UnityEngine.Event, the IMGUI event (Unity engine stand-in, see README.md): key
// events that input fields process, Event.KeyboardEvent built from Unity's key strings, and the
// key events of each frame, sent to OnGUI as Event.current and kept for PopEvent.
using System;
using System.Collections.Generic;
using System.Runtime.CompilerServices;
using UnityEngine.StandIn;

namespace UnityEngine
{
    public enum EventType
    {
        KeyDown = 4,
        KeyUp = 5,
        Used = 12
    }

    [Flags]
    public enum EventModifiers
    {
        None = 0,
        Shift = 1,
        Control = 2,
        Alt = 4,
        Command = 8,
        FunctionKey = 64
    }

    public sealed class Event
    {
        /// <summary>The keypad's key strings other than its digits "[0]" to "[9]".</summary>
        static readonly Dictionary<string, (KeyCode key, char character)> keypad = new Dictionary<string, (KeyCode, char)>
        {
            { "[.]", (KeyCode.KeypadPeriod, '.') },
            { "[/]", (KeyCode.KeypadDivide, '/') },
            { "[*]", (KeyCode.KeypadMultiply, '*') },
            { "[-]", (KeyCode.KeypadMinus, '-') },
            { "[+]", (KeyCode.KeypadPlus, '+') },
            { "[=]", (KeyCode.KeypadEquals, '=') },
            { "[enter]", (KeyCode.KeypadEnter, '\n') },
            { "[esc]", (KeyCode.Escape, '\0') }
        };

        static readonly Queue<Event> queued = new Queue<Event>();

        public EventType type { get; set; }

        public KeyCode keyCode { get; set; }

        public char character { get; set; }

        public EventModifiers modifiers { get; set; }

        public bool isKey
        {
            get { return type == EventType.KeyDown || type == EventType.KeyUp; }
        }

        /// <summary>The event OnGUI is being called for; null outside OnGUI.</summary>
        public static Event current { get; private set; }

        public void Use()
        {
            type = EventType.Used;
        }

        /// <summary>The event's type and key, as a log line shows them.</summary>
        public override string ToString()
        {
            return $"Event:{type} KeyCode:{keyCode}";
        }

        /// <summary>A key-down event from a key string: a single character ("a", "*"), a keypad key ("[5]", "[.]", "[enter]") or a KeyCode name ("backspace").</summary>
        public static Event KeyboardEvent(string key)
        {
            var e = new Event { type = EventType.KeyDown };
            string name = key.ToLowerInvariant();
            if (name.Length == 1)
            {
                e.character = name[0];
                e.keyCode = (KeyCode)name[0];
            }
            else if (name.Length == 3 && name[0] == '[' && char.IsDigit(name[1]) && name[2] == ']')
            {
                e.character = name[1];
                e.keyCode = KeyCode.Keypad0 + (name[1] - '0');
            }
            else if (keypad.TryGetValue(name, out var pad))
            {
                e.keyCode = pad.key;
                e.character = pad.character;
            }
            else if (Enum.TryParse(name, true, out KeyCode code))
            {
                e.keyCode = code;
            }
            return e;
        }

        /// <summary>Copies the next key event of the last frame into the given event; false when there is none left.</summary>
        public static bool PopEvent(Event outEvent)
        {
            if (queued.Count == 0)
            {
                return false;
            }
            var next = queued.Dequeue();
            outEvent.type = next.type;
            outEvent.keyCode = next.keyCode;
            outEvent.character = next.character;
            return true;
        }

        [ModuleInitializer]
        internal static void Install()
        {
            Host.Render += SendKeyEvents;
            Host.Resetting += queued.Clear;
        }

        /// <summary>After the frame's updates: OnGUI for each key pressed and released in this frame.</summary>
        static void SendKeyEvents()
        {
            queued.Clear();
            foreach (var key in InputState.down)
            {
                Send(EventType.KeyDown, key);
            }
            foreach (var key in InputState.up)
            {
                Send(EventType.KeyUp, key);
            }
        }

        static void Send(EventType type, KeyCode key)
        {
            if (key >= KeyCode.Mouse0)
            {
                return;
            }
            queued.Enqueue(new Event { type = type, keyCode = key });
            current = new Event { type = type, keyCode = key };
            try
            {
                Lifecycle.Broadcast("OnGUI");
            }
            finally
            {
                current = null;
            }
        }
    }
}
