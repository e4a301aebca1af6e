// Engine stand-in: Unity's bridge to Android's Java classes. There is no Java VM here, so making
// one throws, as it does in Unity away from an Android device.
using System;

namespace UnityEngine
{
    public class AndroidJavaObject : IDisposable
    {
        public AndroidJavaObject(string className, params object[] args)
        {
            throw new InvalidOperationException("No Java VM: cannot create " + className);
        }

        public T Call<T>(string methodName, params object[] args) { throw new InvalidOperationException("No Java VM"); }
        public T CallStatic<T>(string methodName, params object[] args) { throw new InvalidOperationException("No Java VM"); }
        public T GetStatic<T>(string fieldName) { throw new InvalidOperationException("No Java VM"); }
        public void Dispose() { }
    }

    public class AndroidJavaClass : AndroidJavaObject
    {
        public AndroidJavaClass(string className) : base(className) { }
    }
}
