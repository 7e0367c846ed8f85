/*
 * Each frame, also in edit mode, drains Unity's queued GUI events into e, logs each one and marks
 * it used.
 */
using System.Collections.Generic;
using UnityEngine;

[ExecuteAlways]
public class KeyboardEvents : MonoBehaviour
{
    public List<Event> events;
    public HashSet<Event> keyDownEvents;

    public bool listening;

    public Event e = new Event();

    private void Update()
    {
        while (Event.PopEvent(e))
        {
            Log(e);
            e.Use();
        }
    }

    public void Log(Event e)
    {
        Debug.Log(e);
    }
}
