// Stand-in for the platform bridges: AndroidJavaClass/AndroidJavaObject (each call is logged and answers a blank
// Java object or the type's default; Settings.Secure's android_id is the player's device id), UnityEngine.iOS (named by an import only) and UnityEngine.Assertions.Assert.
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
            return Answer<T>(methodName, args);
        }

        public T GetStatic<T>(string fieldName)
        {
            return Answer<T>(fieldName, null);
        }

        public T CallStatic<T>(string methodName, params object[] args)
        {
            return Answer<T>(methodName, args);
        }

        T Answer<T>(string member, object[] args)
        {
            if (m_ClassName == "android.provider.Settings$Secure" && member == "getString" && args != null && args.Length == 2 && (string)args[1] == "android_id")
                return (T)(object)EngineSettings.DeviceId;
            Debug.Log("AndroidJavaObject " + m_ClassName + "." + member + ": no Java runtime here, returning " + (typeof(T) == typeof(AndroidJavaObject) ? "a blank object" : "default"));
            if (typeof(T) == typeof(AndroidJavaObject))
                return (T)(object)new AndroidJavaObject(m_ClassName + "." + member);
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
