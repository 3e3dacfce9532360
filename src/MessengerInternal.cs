/*
 * Stores listeners per event type as one combined Delegate and refuses a listener whose delegate
 * type differs from the stored one, so each chain keeps a single signature. Removal drops the
 * event type once its chain is empty, which is exactly what OnBroadcasting tests in
 * REQUIRE_LISTENER mode. Callers read a chain back as a typed array through GetInvocationList.
 */
using System;
using System.Collections.Generic;
using System.Linq;

public enum MessengerMode
{
    DONT_REQUIRE_LISTENER,
    REQUIRE_LISTENER,
}

/// <summary>
/// The listener table behind Messenger: one delegate chain per event type, all of one signature.
/// </summary>
static class MessengerInternal
{
    private static readonly Dictionary<string, Delegate> eventTable = new Dictionary<string, Delegate>();
    public static readonly MessengerMode DEFAULT_MODE = MessengerMode.DONT_REQUIRE_LISTENER;

    public static void AddListener(string eventType, Delegate listenerBeingAdded)
    {
        eventTable.TryGetValue(eventType, out var current);
        // Example: with an Action<int> stored, adding an Action<string> under the same type throws
        // ListenerException and leaves the table unchanged.
        if (current != null && current.GetType() != listenerBeingAdded.GetType())
            throw new ListenerException(string.Format("Attempting to add listener with inconsistent signature for event type {0}. Current listeners have type {1} and listener being added has type {2}",
                eventType, current.GetType().Name, listenerBeingAdded.GetType().Name));
        eventTable[eventType] = Delegate.Combine(current, listenerBeingAdded);
    }

    public static void RemoveListener(string eventType, Delegate listenerBeingRemoved)
    {
        if (!eventTable.TryGetValue(eventType, out var current))
            return;
        // Delegate.Remove takes out the last occurrence of the listener; removing one never added
        // leaves the chain as it was.
        var rest = Delegate.Remove(current, listenerBeingRemoved);
        if (rest == null)
            eventTable.Remove(eventType);
        else
            eventTable[eventType] = rest;
    }

    /// <summary>
    /// The listeners of eventType that have the signature T; empty when there are none.
    /// </summary>
    public static T[] GetInvocationList<T>(string eventType)
    {
        if (eventTable.TryGetValue(eventType, out var d))
            return d.GetInvocationList().OfType<T>().ToArray();
        return new T[0];
    }

    public static void OnBroadcasting(string eventType, MessengerMode mode)
    {
        if (mode == MessengerMode.REQUIRE_LISTENER && !eventTable.ContainsKey(eventType))
            throw new BroadcastException(string.Format("Broadcasting message {0} but no listener found.", eventType));
    }
}

public class BroadcastException : Exception
{
    public BroadcastException(string msg) : base(msg)
    {
    }
}

public class ListenerException : Exception
{
    public ListenerException(string msg) : base(msg)
    {
    }
}
