using System;
using System.Linq;

/// <summary>
/// Messenger.
/// </summary>
public static class Messenger
{
	/// <summary>
	/// Registers the listener.
	/// </summary>
	public static void AddListener(string eventType, Action handler)
	{
		MessengerInternal.AddListener(eventType, handler);
	}

	/// <summary>
	/// Registers the listener (with return type).
	/// </summary>
	public static void AddListener<TReturn>(string eventType, Func<TReturn> handler)
	{
		MessengerInternal.AddListener(eventType, handler);
	}

	/// <summary>
	/// Removes the listener.
	/// </summary>
	public static void RemoveListener(string eventType, Action handler)
	{
		MessengerInternal.RemoveListener(eventType, handler);
	}

	/// <summary>
	/// Removes the listener (with return type).
	/// </summary>
	public static void RemoveListener<TReturn>(string eventType, Func<TReturn> handler)
	{
		MessengerInternal.RemoveListener(eventType, handler);
	}

	/// <summary>
	/// Broadcast message to all listeners.
	/// </summary>
	public static void Broadcast(string eventType)
	{
		// Uses MessengerInternal.DEFAULT_MODE; pass a mode explicitly to use another one.
		Broadcast(eventType, MessengerInternal.DEFAULT_MODE);
	}

	/// <summary>
	/// Broadcast message to all listeners (with return type).
	/// </summary>
	public static void Broadcast<TReturn>(string eventType, Action<TReturn> returnCall)
	{
		Broadcast(eventType, returnCall, MessengerInternal.DEFAULT_MODE);
	}
	
	/// <summary>
	/// Broadcast with no argument.
	/// </summary>
    public static void Broadcast(string eventType, MessengerMode mode)
    {
        // The mode goes to MessengerInternal.OnBroadcasting before any handler runs.
        MessengerInternal.OnBroadcasting(eventType, mode);
		// A handler that throws stops the loop, so later handlers are not called.
		foreach (var handler in MessengerInternal.GetInvocationList<Action>(eventType))
		{
			handler();
		}
    }


	/// <summary>
	/// Broadcast with no argument (with return type).
	/// </summary>
    public static void Broadcast<TReturn>(string eventType, Action<TReturn> returnCall, MessengerMode mode)
    {
		MessengerInternal.OnBroadcasting(eventType, mode);
		// Select is lazy: each handler runs, and its result reaches returnCall, before the next
		// handler is invoked.
		foreach (var returnValue in MessengerInternal.GetInvocationList<Func<TReturn>>(eventType)
            .Select(del => del()).Cast<TReturn>())
		{
			returnCall(returnValue);
		}
    }
}

/// <summary>
/// With 1 argument.
/// </summary>
public static class Messenger<T>
{
	/// <summary>
	/// Registers the listener.
	/// </summary>
	public static void AddListener(string eventType, Action<T> handler)
	{
		MessengerInternal.AddListener(eventType, handler);
	}

	/// <summary>
	/// Registers the listener (with return type).
	/// </summary>
	public static void AddListener<TReturn>(string eventType, Func<T, TReturn> handler)
	{
		MessengerInternal.AddListener(eventType, handler);
	}

	/// <summary>
	/// Removes the listener.
	/// </summary>
	public static void RemoveListener(string eventType, Action<T> handler)
	{
		MessengerInternal.RemoveListener(eventType, handler);
	}

	/// <summary>
	/// Removes the listener (with return type).
	/// </summary>
	public static void RemoveListener<TReturn>(string eventType, Func<T, TReturn> handler)
	{
		MessengerInternal.RemoveListener(eventType, handler);
	}

	/// <summary>
	/// Broadcast the message with 1 argument.
	/// </summary>
	public static void Broadcast(string eventType, T arg1)
	{
		Broadcast(eventType, arg1, MessengerInternal.DEFAULT_MODE);
	}

	/// <summary>
	/// Broadcast the message with 1 argument (with return type).
	/// </summary>
	public static void Broadcast<TReturn>(string eventType, T arg1, Action<TReturn> returnCall)
	{
		Broadcast(eventType, arg1, returnCall, MessengerInternal.DEFAULT_MODE);
	}

	/// <summary>
	/// Broadcast the specified message, argument1 and mode.
	/// </summary>
	public static void Broadcast(string eventType, T arg1, MessengerMode mode)
	{
		// Same order as the no-argument form: OnBroadcasting first, then each Action<T> handler
		// with arg1.
		MessengerInternal.OnBroadcasting(eventType, mode);
		foreach (var handler in MessengerInternal.GetInvocationList<Action<T>>(eventType))
		{
			handler(arg1);
		}
	}

	/// <summary>
	/// Broadcast the specified message, arg1, return call and mode.
	/// </summary>
	public static void Broadcast<TReturn>(string eventType, T arg1, Action<TReturn> returnCall, MessengerMode mode)
	{
		MessengerInternal.OnBroadcasting(eventType, mode);
		// Every handler gets the same arg1. Results are passed to returnCall one at a time, as
		// each handler runs.
		foreach (var returnValue in MessengerInternal.GetInvocationList<Func<T, TReturn>>(eventType)
            .Select(del => del(arg1)).Cast<TReturn>())
		{
			returnCall(returnValue);
		}
	}
}
