// Stand-in for Unity's Java bridge: a C# object implementing a Java interface, whose methods the Java side calls by
// name (Java objects arrive as AndroidJavaObject), and the bridge's JNI thread calls.
using System;
using System.Reflection;
using System.Runtime.ExceptionServices;

namespace UnityEngine
{
    public class AndroidJavaProxy
    {
        readonly string javaInterface;

        public AndroidJavaProxy(string javaInterface)
        {
            this.javaInterface = javaInterface;
        }

        // The Java side calling the interface method methodName with Java objects and values.
        internal object Invoke(string methodName, params object[] javaArgs)
        {
            foreach (MethodInfo method in GetType().GetMethods(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic)) {
                ParameterInfo[] parameters = method.GetParameters();
                if (method.Name != methodName || parameters.Length != javaArgs.Length) continue;
                object[] args = new object[javaArgs.Length];
                for (int i = 0; i < args.Length; i++) {
                    bool wrap = parameters[i].ParameterType == typeof(AndroidJavaObject) && javaArgs[i] != null;
                    args[i] = wrap ? new AndroidJavaObject(javaArgs[i]) : javaArgs[i];
                }
                try {
                    return method.Invoke(this, args);
                } catch (TargetInvocationException e) {
                    ExceptionDispatchInfo.Capture(e.InnerException).Throw();
                }
            }
            throw new MissingMethodException("No such proxy method: " + javaInterface + "." + methodName);
        }
    }

    public static class AndroidJNI
    {
        // Every thread of this process reaches the Java side directly: attaching and detaching have nothing to do.
        public static int AttachCurrentThread()
        {
            return 0;
        }

        public static int DetachCurrentThread()
        {
            return 0;
        }
    }
}
