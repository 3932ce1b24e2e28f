// Stand-in for Unity's Java bridge: references to objects and classes on the device's Java side, called by name.
using System;
using AndroidDevice;

namespace UnityEngine
{
    public class AndroidJavaObject : IDisposable
    {
        internal Type javaClass;
        internal object javaObject;

        public AndroidJavaObject(string className, params object[] args)
        {
            javaClass = Java.FindClass(className);
            javaObject = Java.New(javaClass, args);
        }

        internal AndroidJavaObject(Type javaClass, object javaObject)
        {
            this.javaClass = javaClass;
            this.javaObject = javaObject;
        }

        internal AndroidJavaObject(object javaObject) : this(javaObject.GetType(), javaObject)
        {
        }

        public void Call(string methodName, params object[] args)
        {
            Java.Call(javaClass, javaObject, methodName, args);
        }

        public T Call<T>(string methodName, params object[] args)
        {
            return Java.Result<T>(Java.Call(javaClass, javaObject, methodName, args));
        }

        public void CallStatic(string methodName, params object[] args)
        {
            Java.Call(javaClass, null, methodName, args);
        }

        public T CallStatic<T>(string methodName, params object[] args)
        {
            return Java.Result<T>(Java.Call(javaClass, null, methodName, args));
        }

        public T GetStatic<T>(string fieldName)
        {
            return Java.Result<T>(Java.GetStatic(javaClass, fieldName));
        }

        // Lets go of this reference; the Java object lives on while the Java side holds it.
        public void Dispose()
        {
            // This stub only clears its fields, whereas Unity's Dispose also releases the JNI
            // reference it holds.
            javaClass = null;
            javaObject = null;
        }
    }

    public class AndroidJavaClass : AndroidJavaObject
    {
        public AndroidJavaClass(string className) : base(Java.FindClass(className), null)
        {
        }
    }
}
