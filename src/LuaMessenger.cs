/*
 * Static facade that exposes the Messenger event bus to Lua through XLua. Each argument type is
 * routed to its own generic Messenger channel, so a listener registered through one typed method
 * only hears broadcasts sent through the matching typed method.
 */
using System;
using XLua;

using MessengerInt = Messenger<int>;
using MessengerFloat = Messenger<float>;
using MessengerString = Messenger<string>;

[LuaCallCSharp(GenFlag.No)]
public class LuaMessenger
{
	
	public static void Broadcast(string eventType)
	{
		Messenger.Broadcast(eventType);
	}
	
	public static void Broadcast(string eventType, string arg1)
	{
		// String and string are the same type, so listeners added with AddListenerWithString
		// receive this.
		Messenger<String>.Broadcast(eventType, arg1);
	}

    public static void BroadcastWithFloat(string eventType, float arg1)
    {
        // This goes to the float channel, which is separate from the int channel used by
        // BroadcastWithInt.
        Messenger<float>.Broadcast(eventType, arg1);
    }
	
    public static void BroadcastWithInt(string eventType, int arg1)
    {
        Messenger<int>.Broadcast(eventType, arg1);
    }
    
    /// <summary>
    /// No-argument listeners are kept apart from every typed channel, even under the same
    /// eventType.
    /// </summary>
    public static void AddListener(string eventType, Action action)
	{
		Messenger.AddListener(eventType, action);
	}

	public static void RemoveListener(string eventType, Action action)
	{
		Messenger.RemoveListener(eventType, action);
	}
	
	public static void AddListenerWithString(string eventType, Action<string> action)
	{
		Messenger<string>.AddListener(eventType, action);
	}

	public static void RemoveListenerWithString(string eventType, Action<string> action)
	{
		Messenger<string>.RemoveListener(eventType, action);
	}
	
	public static void AddListenerWithFloat(string eventType, Action<float> action)
	{
		Messenger<float>.AddListener(eventType, action);
	}

	public static void RemoveListenerWithFloat(string eventType, Action<float> action)
	{
		Messenger<float>.RemoveListener(eventType, action);
	}
	
	public static void AddListenerWithInt(string eventType, Action<int> action)
	{
		Messenger<int>.AddListener(eventType, action);
	}

	public static void RemoveListenerWithInt(string eventType, Action<int> action)
	{
		Messenger<int>.RemoveListener(eventType, action);
	}
}
