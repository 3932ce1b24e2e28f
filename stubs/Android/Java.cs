// Stand-in for the Java side of the Android device as Unity's Java bridge reaches it: the Java classes the game names
// are C# classes marked with their Java name, whose public members the bridge calls by name.
using System;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;
using System.Runtime.CompilerServices;
using System.Runtime.ExceptionServices;
using UnityEngine;

// The tests look at the device's state (bound services, the store's purchases).
[assembly: InternalsVisibleTo("Tests")]

namespace AndroidDevice
{
    [AttributeUsage(AttributeTargets.Class)]
    internal class JavaClassAttribute : Attribute
    {
        public readonly string name;

        public JavaClassAttribute(string name)
        {
            this.name = name;
        }
    }

    internal static class Java
    {
        static readonly Dictionary<string, Type> classes = typeof(Java).Assembly.GetTypes()
            .Where(t => t.IsDefined(typeof(JavaClassAttribute), false))
            .ToDictionary(t => t.GetCustomAttribute<JavaClassAttribute>().name);

        internal static Type FindClass(string name)
        {
            Type type;
            // Missing classes here, like missing constructors, methods and fields below, throw
            // .NET exceptions, whereas Unity's bridge raises AndroidJavaException.
            if (!classes.TryGetValue(name, out type)) throw new TypeLoadException("java.lang.ClassNotFoundException: " + name);
            return type;
        }

        internal static object New(Type type, object[] args)
        {
            args = Unwrap(args);
            foreach (ConstructorInfo constructor in type.GetConstructors()) {
                if (Fits(constructor.GetParameters(), args)) return Run(constructor, null, args);
            }
            throw new MissingMethodException("java.lang.NoSuchMethodError: " + type.Name + ".<init>");
        }

        internal static object Call(Type type, object target, string name, object[] args)
        {
            args = Unwrap(args);
            BindingFlags flags = BindingFlags.Public | (target == null ? BindingFlags.Static : BindingFlags.Instance);
            foreach (MethodInfo method in type.GetMethods(flags)) {
                if (method.Name == name && Fits(method.GetParameters(), args)) return Run(method, target, args);
            }
            throw new MissingMethodException("java.lang.NoSuchMethodError: " + type.Name + "." + name);
        }

        internal static object GetStatic(Type type, string name)
        {
            FieldInfo field = type.GetField(name, BindingFlags.Public | BindingFlags.Static);
            if (field == null) throw new MissingFieldException("java.lang.NoSuchFieldError: " + type.Name + "." + name);
            return field.GetValue(null);
        }

        // A Java return value as the C# type asked for: Java objects come back wrapped, values as they are.
        internal static T Result<T>(object value)
        {
            if (typeof(T) == typeof(AndroidJavaObject)) return (T)(object)(value == null ? null : new AndroidJavaObject(value));
            if (value == null) return default(T);
            return (T)Convert.ChangeType(value, typeof(T));
        }

        // Arguments as the Java side gets them: the objects behind AndroidJavaObjects; values and proxies as they are.
        static object[] Unwrap(object[] args)
        {
            object[] unwrapped = new object[args.Length];
            for (int i = 0; i < args.Length; i++) {
                AndroidJavaObject reference = args[i] as AndroidJavaObject;
                unwrapped[i] = reference != null ? reference.javaObject : args[i];
            }
            return unwrapped;
        }

        static bool Fits(ParameterInfo[] parameters, object[] args)
        {
            if (parameters.Length != args.Length) return false;
            for (int i = 0; i < args.Length; i++) {
                Type type = parameters[i].ParameterType;
                // Any primitive argument fits any primitive parameter, and Run converts it, so an
                // int reaches a long parameter. Unity instead builds the JNI signature from the
                // arguments' own C# types, so an int there matches only an int parameter.
                if (args[i] == null ? type.IsValueType : !(type.IsInstanceOfType(args[i]) || (type.IsPrimitive && args[i].GetType().IsPrimitive))) return false;
            }
            return true;
        }

        static object Run(MethodBase method, object target, object[] args)
        {
            ParameterInfo[] parameters = method.GetParameters();
            for (int i = 0; i < args.Length; i++) {
                if (args[i] != null && parameters[i].ParameterType.IsPrimitive) args[i] = Convert.ChangeType(args[i], parameters[i].ParameterType);
            }
            try {
                ConstructorInfo constructor = method as ConstructorInfo;
                return constructor != null ? constructor.Invoke(args) : method.Invoke(target, args);
            } catch (TargetInvocationException e) {
                ExceptionDispatchInfo.Capture(e.InnerException).Throw();
                throw;
            }
        }
    }
}
