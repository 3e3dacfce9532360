/*
 * Keeps one multicast delegate per message name. Adding combines onto it, removing subtracts and
 * drops the name once nothing remains, and sending invokes the chain synchronously in the order
 * added.
 */
using System;
using System.Collections.Generic;

/// <summary>
/// Hands each sent message to the listeners registered under its name.
/// </summary>
public class MessageCenter : Singleton<MessageCenter>
{
    private readonly Dictionary<string, Action<Message>> listeners = new Dictionary<string, Action<Message>>();

    public void AddListener(string name, Action<Message> listener)
    {
        listeners.TryGetValue(name, out var current);
        // An absent name leaves current null, and null plus a listener is just that listener.
        listeners[name] = current + listener;
    }

    public void RemoveListener(string name, Action<Message> listener)
    {
        if (listeners.TryGetValue(name, out var current))
        {
            current -= listener;
            if (current == null)
                listeners.Remove(name);
            else
                listeners[name] = current;
        }
    }

    public void SendMessage(Message message)
    {
        if (listeners.TryGetValue(message.Name, out var current))
            current(message);
    }
}
