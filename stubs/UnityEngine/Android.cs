// Stand-in for the Unity engine (UnityEngine): the Android bridge, which throws off a device as the engine does.
// Not the engine's code.
using System;

namespace UnityEngine
{
    /// <summary>
    /// Has no fields here, while the engine's jvalue carries one per Java value type (z, b, c, s,
    /// i, j, f, d, l).
    /// </summary>
    public struct jvalue
    {
    }

    public class AndroidJavaClass : IDisposable
    {
        public AndroidJavaClass(string className) { throw AndroidJNI.OffDevice(); }
        public IntPtr GetRawClass() { throw AndroidJNI.OffDevice(); }
        public void Dispose() { }
    }

    public static class AndroidJNI
    {
        internal static Exception OffDevice() { return new Exception("AndroidJavaClass is only supported on Android"); }

        public static IntPtr CallStaticObjectMethod(IntPtr clazz, IntPtr methodID, jvalue[] args) { throw OffDevice(); }
    }

    public static class AndroidJNIHelper
    {
        public static IntPtr GetMethodID<ReturnType>(IntPtr jclass, string methodName, object[] args, bool isStatic) { throw AndroidJNI.OffDevice(); }
        public static jvalue[] CreateJNIArgArray(object[] args) { throw AndroidJNI.OffDevice(); }
        public static ArrayType ConvertFromJNIArray<ArrayType>(IntPtr array) { throw AndroidJNI.OffDevice(); }
        public static void DeleteJNIArgArray(object[] args, jvalue[] jniArgs) { throw AndroidJNI.OffDevice(); }
    }
}
