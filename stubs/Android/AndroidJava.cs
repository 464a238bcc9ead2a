// Stands in for Unity's Java bridge (AndroidJavaObject, AndroidJavaClass, AndroidJavaProxy): the device side is not
// here, so each construction, Call/CallStatic/Get/GetStatic is recorded in AndroidJavaObject.Calls and printed;
// calls answer with nothing (a Java object for Get/GetStatic/Call of AndroidJavaObject). A test can play the Java side
// calling back through AndroidJavaProxy.Invoke.
using System;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;
using StubSupport;

namespace UnityEngine
{
    public class AndroidJavaCall
    {
        public string ClassName;
        public string Kind;
        public string Method;
        public object[] Args;

        public override string ToString()
        {
            if (Kind == "get" || Kind == "getstatic")
            {
                return ClassName + "." + Method + " (" + Kind + ")";
            }
            return ClassName + (Kind == "new" ? " new(" : "." + Method + "(") + string.Join(", ", Args.Select(Format)) + ")" + (Kind == "callstatic" ? " (static)" : "");
        }

        static string Format(object arg)
        {
            if (arg is string)
            {
                return "\"" + arg + "\"";
            }
            if (arg is AndroidJavaObject)
            {
                return "<" + ((AndroidJavaObject)arg).m_ClassName + ">";
            }
            if (arg is AndroidJavaProxy)
            {
                return "<proxy " + ((AndroidJavaProxy)arg).javaInterface.m_ClassName + ">";
            }
            return arg == null ? "null" : Convert.ToString(arg, System.Globalization.CultureInfo.InvariantCulture);
        }
    }

    public class AndroidJavaObject : IDisposable
    {
        public static readonly List<AndroidJavaCall> Calls = new List<AndroidJavaCall>();

        internal readonly string m_ClassName;

        public AndroidJavaObject(string className, params object[] args)
        {
            m_ClassName = className;
            Record("new", null, args);
        }

        internal AndroidJavaObject(string className, bool quiet)
        {
            m_ClassName = className;
        }

        public void Call(string methodName, params object[] args)
        {
            Record("call", methodName, args);
        }

        public T Call<T>(string methodName, params object[] args)
        {
            Record("call", methodName, args);
            return Answer<T>(methodName);
        }

        public void CallStatic(string methodName, params object[] args)
        {
            Record("callstatic", methodName, args);
        }

        public T CallStatic<T>(string methodName, params object[] args)
        {
            Record("callstatic", methodName, args);
            return Answer<T>(methodName);
        }

        public T Get<T>(string fieldName)
        {
            Record("get", fieldName, new object[0]);
            return Answer<T>(fieldName);
        }

        public T GetStatic<T>(string fieldName)
        {
            Record("getstatic", fieldName, new object[0]);
            return Answer<T>(fieldName);
        }

        /// <summary>
        /// Dispose does nothing here; Unity's Dispose releases the Java object's reference.
        /// </summary>
        public void Dispose()
        {
        }

        T Answer<T>(string member)
        {
            if (typeof(T) == typeof(AndroidJavaObject))
            {
                // Each Java object answer is a new placeholder and is never null, even where Unity
                // would return null for a null Java result.
                return (T)(object)new AndroidJavaObject(m_ClassName + "." + member, true);
            }
            // Every other return type gives its default here, not the Java method's or field's
            // value as in Unity.
            return default(T);
        }

        void Record(string kind, string member, object[] args)
        {
            AndroidJavaCall call = new AndroidJavaCall { ClassName = m_ClassName, Kind = kind, Method = member, Args = args ?? new object[0] };
            Calls.Add(call);
            SdkRunner.Print("[Android] " + call);
        }
    }

    public class AndroidJavaClass : AndroidJavaObject
    {
        /// <summary>
        /// Here the class is neither looked up nor recorded; Unity's constructor finds the Java
        /// class.
        /// </summary>
        public AndroidJavaClass(string className) : base(className, true)
        {
        }
    }

    public class AndroidJavaProxy
    {
        public readonly AndroidJavaClass javaInterface;

        public AndroidJavaProxy(string javaInterface)
        {
            this.javaInterface = new AndroidJavaClass(javaInterface);
        }

        // What the Java side does to call the interface: the C# method of that name is run.
        public virtual AndroidJavaObject Invoke(string methodName, object[] args)
        {
            MethodInfo method = GetType().GetMethods(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic)
                .FirstOrDefault(m => m.Name == methodName && m.GetParameters().Length == args.Length);
            if (method == null)
            {
                throw new MissingMethodException(GetType().Name, methodName);
            }
            return method.Invoke(this, args) as AndroidJavaObject;
        }
    }
}
