/*
 * Timeline signal marker that carries a string payload.
 */
using UnityEngine.Timeline;

public class SignalEmitterWithString : SignalEmitter
{
    public string param;
}
