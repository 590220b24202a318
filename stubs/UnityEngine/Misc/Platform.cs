// Stand-in for the platform bridges: AndroidJavaClass/AndroidJavaObject (each call is logged and answers the
// type's default, as off Android), UnityEngine.iOS (named by an import only) and UnityEngine.Assertions.Assert.
using System;

namespace UnityEngine
{
    public class AndroidJavaObject : IDisposable
    {
        readonly string m_ClassName;

        public AndroidJavaObject(string className, params object[] args)
        {
            m_ClassName = className;
        }

        public T Call<T>(string methodName, params object[] args)
        {
            Debug.Log("AndroidJavaObject " + m_ClassName + "." + methodName + ": no Java runtime here, returning default");
            return default(T);
        }

        public T GetStatic<T>(string fieldName)
        {
            Debug.Log("AndroidJavaObject " + m_ClassName + "." + fieldName + ": no Java runtime here, returning default");
            return default(T);
        }

        public T CallStatic<T>(string methodName, params object[] args)
        {
            Debug.Log("AndroidJavaObject " + m_ClassName + "." + methodName + ": no Java runtime here, returning default");
            return default(T);
        }

        public void Dispose()
        {
        }
    }

    public class AndroidJavaClass : AndroidJavaObject
    {
        public AndroidJavaClass(string className) : base(className)
        {
        }
    }
}

namespace UnityEngine.iOS
{
    /// <summary>The iOS device bridge; the code only imports its namespace.</summary>
    public static class Device
    {
    }
}

namespace UnityEngine.Assertions
{
    public class AssertionException : Exception
    {
        public AssertionException(string message, string userMessage) : base(userMessage != null ? message + "\n" + userMessage : message)
        {
        }
    }

    public static class Assert
    {
        public static void IsTrue(bool condition, string message = null)
        {
            if (!condition) throw new AssertionException("Value was False", message);
        }

        public static void IsNotNull(object value, string message = null)
        {
            if (value == null || (value is Object && (Object)value == null)) throw new AssertionException("Value was Null", message);
        }

        public static void AreEqual<T>(T expected, T actual, string message = null)
        {
            if (!Equals(expected, actual)) throw new AssertionException("Values are not equal.\nExpected: " + expected + " == " + actual, message);
        }
    }
}
