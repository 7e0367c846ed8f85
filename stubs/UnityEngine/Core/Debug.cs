// Stand-in for UnityEngine.Debug (Unity engine stand-in, see README.md): log lines go to standard
// output and into the player's log, where tests read them.
using System;
using UnityEngine.StandIn;

namespace UnityEngine
{
    public enum LogType
    {
        Error = 0,
        Assert = 1,
        Warning = 2,
        Log = 3,
        Exception = 4
    }

    public static class Debug
    {
        public static void Log(object message)
        {
            Host.Write(LogType.Log, message);
        }

        /// <summary>
        /// This and the other context overloads ignore the context object. Unity uses it to link
        /// the console entry to that object.
        /// </summary>
        public static void Log(object message, Object context)
        {
            Host.Write(LogType.Log, message);
        }

        public static void LogFormat(string format, params object[] args)
        {
            Host.Write(LogType.Log, string.Format(format, args));
        }

        public static void LogWarning(object message)
        {
            Host.Write(LogType.Warning, message);
        }

        public static void LogWarning(object message, Object context)
        {
            Host.Write(LogType.Warning, message);
        }

        public static void LogError(object message)
        {
            Host.Write(LogType.Error, message);
        }

        public static void LogError(object message, Object context)
        {
            Host.Write(LogType.Error, message);
        }

        public static void LogErrorFormat(string format, params object[] args)
        {
            Host.Write(LogType.Error, string.Format(format, args));
        }

        public static void LogException(Exception exception)
        {
            Host.Write(LogType.Exception, exception);
        }

        public static void LogException(Exception exception, Object context)
        {
            Host.Write(LogType.Exception, exception);
        }
    }
}
