// Stand-in for UnityEngine.Event, the IMGUI event (Unity engine stand-in, see README.md): the key
// events that input fields process.
namespace UnityEngine
{
    public enum EventType
    {
        KeyDown = 4,
        KeyUp = 5
    }

    public sealed class Event
    {
        public EventType type { get; set; }

        public KeyCode keyCode { get; set; }

        public char character { get; set; }
    }
}
