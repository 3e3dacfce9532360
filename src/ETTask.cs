/*
 * A task that is finished from construction. FromResult wraps a value, the awaiter is the task
 * itself, and both completion methods run the continuation immediately on the caller's stack, so
 * an await on it continues without waiting for anything. Status is set only in the constructor.
 */
using System;
using System.Runtime.CompilerServices;

public enum AwaiterStatus
{
    Pending,
    Succeeded,
    Faulted,
    Canceled,
}

public static class ETTask
{
    public static ETTask<T> FromResult<T>(T result)
    {
        return new ETTask<T>(result);
    }
}

/// <summary>
/// A finished task holding its result; awaiting it continues at once.
/// </summary>
public class ETTask<T> : ICriticalNotifyCompletion
{
    private readonly T result;

    public ETTask(T result)
    {
        this.result = result;
        Status = AwaiterStatus.Succeeded;
    }

    public AwaiterStatus Status { get; private set; }

    public bool IsCompleted => Status.IsCompleted();

    public ETTask<T> GetAwaiter()
    {
        return this;
    }

    public T GetResult()
    {
        return result;
    }

    public void OnCompleted(Action continuation)
    {
        continuation();
    }

    public void UnsafeOnCompleted(Action continuation)
    {
        continuation();
    }
}
