/*
 * Component that sends Messenger events from inspector-set values or method arguments, either with
 * no argument, a string, or a double. Each variant posts to a different typed channel.
 */
using UnityEngine;

public class MessengerBehaviour : MonoBehaviour
{

    public string eventType;

    public string stringArg;

    public double doubleArg;

    void Start()
    {
    }

    void OnDestroy()
    {
    }

    public void Broadcast()
    {
        Messenger.Broadcast(eventType);
    }

    public void Broadcast(string arg)
    {
        Messenger<string>.Broadcast(eventType, arg);
    }

    public void Broadcast(double arg)
    {
        // Double broadcasts reach only Messenger<double> listeners, not the float channel used by
        // LuaMessenger.
        Messenger<double>.Broadcast(eventType, arg);
    }

    public void BroadcastWithString()
    {
        Messenger<string>.Broadcast(eventType, stringArg);
    }

    public void BroadcastWithString(string eventType)
    {
        // The eventType parameter shadows the field, so the passed name is used with the stored
        // stringArg.
        Messenger<string>.Broadcast(eventType, stringArg);
    }

    public void BroadcastWithString(string eventType, string stringArg)
    {
        // Both parameters shadow the fields, so neither stored value is used.
        Messenger<string>.Broadcast(eventType, stringArg);
    }

    public void BroadcastWithDouble()
    {
        Messenger<double>.Broadcast(eventType, doubleArg);
    }
    
}
