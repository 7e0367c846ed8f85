/*
 * Adds listener helpers to EventTrigger, which keeps its callbacks in entries keyed by event type.
 * AddListener reuses the first entry for a type or creates one. RemoveListener and the typed
 * RemoveAllListeners act only on that first matching entry and do nothing when none exists. The
 * untyped RemoveAllListeners clears the callbacks of every entry but keeps the entries themselves.
 * A null trigger or a null callback throws ArgumentNullException.
 */
using UnityEngine.Events;
using UnityEngine.EventSystems;

public static class EventTriggerExtensions
{
    public static void AddListener(this EventTrigger eventTrigger, EventTriggerType triggerType, UnityAction<BaseEventData> call)
    {
        if (eventTrigger == null) throw new System.ArgumentNullException(nameof(eventTrigger));
        if (call == null) throw new System.ArgumentNullException(nameof(call));

        // Find returns the first entry whose eventID matches, so any later entry with the same
        // type is never touched.
        var trigger = eventTrigger.triggers.Find(e => e.eventID == triggerType);
        if (trigger == null)
        {
            trigger = new EventTrigger.Entry
            {
                eventID = triggerType
            };
            eventTrigger.triggers.Add(trigger);
        }
        trigger.callback.AddListener(call);
    }

    public static void RemoveListener(this EventTrigger eventTrigger, EventTriggerType triggerType, UnityAction<BaseEventData> call)
    {
        if (eventTrigger == null) throw new System.ArgumentNullException(nameof(eventTrigger));
        if (call == null) throw new System.ArgumentNullException(nameof(call));

        var trigger = eventTrigger.triggers.Find(e => e.eventID == triggerType);
        trigger?.callback.RemoveListener(call);
    }

    public static void RemoveAllListeners(this EventTrigger eventTrigger)
    {
        if(eventTrigger == null) throw new System.ArgumentNullException(nameof(eventTrigger));

        foreach(var entry in eventTrigger.triggers)
        {
            entry?.callback.RemoveAllListeners();
        }
    }

    public static void RemoveAllListeners(this EventTrigger eventTrigger, EventTriggerType triggerType)
    {
        if (eventTrigger == null) throw new System.ArgumentNullException(nameof(eventTrigger));

        var trigger = eventTrigger.triggers.Find(e => e.eventID == triggerType);
        trigger?.callback.RemoveAllListeners();
    }
}
