using System;
using System.Runtime.CompilerServices;
using UnityEngine;

/// <summary>
/// Runs an async ETVoid method: it starts at once, and each await resumes it through one
/// MoveNextRunner that holds the boxed state machine. An exception is logged, since nobody awaits.
/// </summary>
public struct AsyncETVoidMethodBuilder
{
    private Action moveNext;

    public static AsyncETVoidMethodBuilder Create()
    {
        return new AsyncETVoidMethodBuilder();
    }

    public ETVoid Task => default(ETVoid);

    public void Start<TStateMachine>(ref TStateMachine stateMachine) where TStateMachine : IAsyncStateMachine
    {
        stateMachine.MoveNext();
    }

    public void SetException(Exception exception)
    {
        Debug.LogError(exception);
    }

    public void SetResult()
    {
    }

    public void AwaitOnCompleted<TAwaiter, TStateMachine>(ref TAwaiter awaiter, ref TStateMachine stateMachine)
        where TAwaiter : INotifyCompletion where TStateMachine : IAsyncStateMachine
    {
        awaiter.OnCompleted(GetMoveNext(ref stateMachine));
    }

    public void AwaitUnsafeOnCompleted<TAwaiter, TStateMachine>(ref TAwaiter awaiter, ref TStateMachine stateMachine)
        where TAwaiter : ICriticalNotifyCompletion where TStateMachine : IAsyncStateMachine
    {
        awaiter.UnsafeOnCompleted(GetMoveNext(ref stateMachine));
    }

    private Action GetMoveNext<TStateMachine>(ref TStateMachine stateMachine) where TStateMachine : IAsyncStateMachine
    {
        if (moveNext == null)
        {
            // Set before the copy, so the boxed state machine's builder already knows its runner.
            var runner = new MoveNextRunner<TStateMachine>();
            moveNext = runner.Run;
            runner.StateMachine = stateMachine;
        }
        return moveNext;
    }

    public void SetStateMachine(IAsyncStateMachine stateMachine)
    {
    }
}
