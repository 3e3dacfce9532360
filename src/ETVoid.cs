/*
 * Provides cached completed ETTask results and ETVoid, a fire-and-forget async return type whose
 * async methods are built by AsyncETVoidMethodBuilder. An ETVoid value is started and left running
 * by calling Coroutine. Awaiting it fails at once, because its awaiter reports completion and
 * GetResult throws.
 */
using System;
using System.Diagnostics;
using System.Runtime.CompilerServices;

///<summary>
///无GC的CompletedTask类.
///CompleteTask.True 内容为true的 Task
///CompleteTask.False 内容为false的 Task
///CompleteTask.Zero 内容为0的 Task
///</summary>
internal static class CompletedTasks
{
    /// <summary>
    /// Each field is created once and then shared by every caller that returns that constant
    /// result.
    /// </summary>
    public static readonly ETTask<bool> True = ETTask.FromResult(true);
    public static readonly ETTask<bool> False = ETTask.FromResult(false);
    public static readonly ETTask<int> Zero = ETTask.FromResult(0);
    public static readonly ETTask<int> MinusOne = ETTask.FromResult(-1);
    public static readonly ETTask<int> One = ETTask.FromResult(1);
}

[AsyncMethodBuilder(typeof(AsyncETVoidMethodBuilder))]
public struct ETVoid
{
    public void Coroutine()
    {
    }

    [DebuggerHidden]
    public Awaiter GetAwaiter()
    {
        return new Awaiter();
    }

    public struct Awaiter: ICriticalNotifyCompletion
    {
        [DebuggerHidden]
        public bool IsCompleted => true;

#pragma warning disable IDE0060 // Remove unused parameter
        [DebuggerHidden]
        public void GetResult()
        {
            throw new System.InvalidOperationException("ETAvoid can not await, use Coroutine method instead!");
        }

        [DebuggerHidden]
        public void OnCompleted(Action continuation)
        {
        }

        [DebuggerHidden]
        public void UnsafeOnCompleted(Action continuation)
        {
        }
#pragma warning restore IDE0060 // Remove unused parameter
    }
}
