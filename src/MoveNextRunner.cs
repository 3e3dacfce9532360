/*
 * Holds an async state machine and advances it one step on each Run call.
 */
using System.Runtime.CompilerServices;

class MoveNextRunner<TStateMachine> where TStateMachine : IAsyncStateMachine
{
    public TStateMachine StateMachine;
    
    public void Run()
    {
        StateMachine.MoveNext();
    }
}
