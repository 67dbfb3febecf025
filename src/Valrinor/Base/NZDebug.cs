/*
 * Each call checks one static threshold and hands the message to Unity's Debug.Log, LogWarning,
 * LogError or LogException only if the threshold allows it; callers choose the method that matches
 * a message's severity.
 */
namespace Valrinor.Base
{
    /// <summary>
    /// The SDK's log, written to Unity's console. VERBOSE shows everything, DEBUG hides Verbose,
    /// Enter and Leave, ERROR shows only Error and Exception, NONE shows nothing.
    /// </summary>
    static class NZDebug
    {
        /// <summary>
        /// The checks compare enum order, so reordering these members changes what each level
        /// shows.
        /// </summary>
        public enum LogLevel
        {
            VERBOSE,
            DEBUG,
            ERROR,
            NONE,
        }

        /// <summary>
        /// A public static field read on every call, so a change takes effect at once.
        /// </summary>
        public static LogLevel logLevel = LogLevel.DEBUG;

        public static void Verbose(string message)
        {
            if (logLevel <= LogLevel.VERBOSE)
                UnityEngine.Debug.Log(message);
        }

        public static void Enter(string name)
        {
            Verbose("Enter : " + name);
        }

        public static void Leave(string name)
        {
            Verbose("Leave : " + name);
        }

        public static void Debug(string message)
        {
            if (logLevel <= LogLevel.DEBUG)
                UnityEngine.Debug.Log(message);
        }

        public static void Warning(string message)
        {
            // Warnings use Debug's threshold, not a level of their own.
            if (logLevel <= LogLevel.DEBUG)
                UnityEngine.Debug.LogWarning(message);
        }

        public static void Error(string message)
        {
            if (logLevel <= LogLevel.ERROR)
                UnityEngine.Debug.LogError(message);
        }

        public static void Exception(System.Exception e)
        {
            if (logLevel <= LogLevel.ERROR)
                UnityEngine.Debug.LogException(e);
        }
    }
}
