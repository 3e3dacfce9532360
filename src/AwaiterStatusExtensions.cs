/*
 * Turns an AwaiterStatus into the four boolean checks that awaiters use, and each check is a
 * single comparison marked for inlining.
 */
using System.Runtime.CompilerServices;

public static class AwaiterStatusExtensions
{
    [MethodImpl(MethodImplOptions.AggressiveInlining)]
    public static bool IsCompleted(this AwaiterStatus status)
    {
        // Any state other than Pending counts as completed, so Canceled and Faulted also return
        // true here.
        return status != AwaiterStatus.Pending;
    }

    [MethodImpl(MethodImplOptions.AggressiveInlining)]
    public static bool IsCompletedSuccessfully(this AwaiterStatus status)
    {
        return status == AwaiterStatus.Succeeded;
    }

    [MethodImpl(MethodImplOptions.AggressiveInlining)]
    public static bool IsCanceled(this AwaiterStatus status)
    {
        return status == AwaiterStatus.Canceled;
    }

    [MethodImpl(MethodImplOptions.AggressiveInlining)]
    public static bool IsFaulted(this AwaiterStatus status)
    {
        return status == AwaiterStatus.Faulted;
    }
}
