// Stand-in for UnityEngine.Debug: writes to the console and raises Application.logMessageReceived.
using System;
using System.Diagnostics;

namespace UnityEngine
{
    public static class Debug
    {
        static readonly object s_Lock = new object();

        internal static void Write(LogType type, string message, string stackTrace)
        {
            lock (s_Lock)
            {
                string prefix = type == LogType.Log ? "" : "[" + type + "] ";
                Console.Out.WriteLine(prefix + message);
                if (type == LogType.Exception && !string.IsNullOrEmpty(stackTrace))
                    Console.Out.WriteLine(stackTrace);
            }
            Application.RaiseLog(message, stackTrace ?? string.Empty, type);
        }

        static string Trace()
        {
            if (!Application.HasLogHandlers)
                return string.Empty;
            return new StackTrace(2, false).ToString();
        }

        public static void Log(object message)
        {
            Write(LogType.Log, Convert.ToString(message), Trace());
        }

        /// <summary>
        /// The context argument is ignored here, as in the other overloads that take one; Unity
        /// uses it to link the logged message to that object in the Editor.
        /// </summary>
        public static void Log(object message, Object context)
        {
            Write(LogType.Log, Convert.ToString(message), Trace());
        }

        public static void LogFormat(string format, params object[] args)
        {
            Write(LogType.Log, Format(format, args), Trace());
        }

        public static void LogFormat(Object context, string format, params object[] args)
        {
            Write(LogType.Log, Format(format, args), Trace());
        }

        public static void LogWarning(object message)
        {
            Write(LogType.Warning, Convert.ToString(message), Trace());
        }

        public static void LogWarning(object message, Object context)
        {
            Write(LogType.Warning, Convert.ToString(message), Trace());
        }

        public static void LogWarningFormat(string format, params object[] args)
        {
            Write(LogType.Warning, Format(format, args), Trace());
        }

        public static void LogWarningFormat(Object context, string format, params object[] args)
        {
            Write(LogType.Warning, Format(format, args), Trace());
        }

        public static void LogError(object message)
        {
            Write(LogType.Error, Convert.ToString(message), Trace());
        }

        public static void LogError(object message, Object context)
        {
            Write(LogType.Error, Convert.ToString(message), Trace());
        }

        public static void LogErrorFormat(string format, params object[] args)
        {
            Write(LogType.Error, Format(format, args), Trace());
        }

        public static void LogErrorFormat(Object context, string format, params object[] args)
        {
            Write(LogType.Error, Format(format, args), Trace());
        }

        public static void LogException(Exception exception)
        {
            LogException(exception, null);
        }

        public static void LogException(Exception exception, Object context)
        {
            if (exception == null)
                return;
            Write(LogType.Exception, exception.GetType().FullName + ": " + exception.Message, exception.StackTrace);
        }

        public static void Assert(bool condition)
        {
            if (!condition)
                Write(LogType.Assert, "Assertion failed", Trace());
        }

        public static void Assert(bool condition, object message)
        {
            if (!condition)
                Write(LogType.Assert, Convert.ToString(message), Trace());
        }

        static string Format(string format, object[] args)
        {
            if (args == null || args.Length == 0)
                return format;
            try
            {
                return string.Format(format, args);
            }
            catch (FormatException)
            {
                return format;
            }
        }
    }
}
