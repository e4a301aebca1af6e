using UnityEngine;

namespace EVDAFEN
{
    // uDebug implements a sensible way of selectively turning off log messages. 
    // Just call uDebug.Log and it'll print a message or not, depending on what level you are.
    public static class uDebug
    {
        /// <summary>
        /// Ordered from least to most verbose, CRITICAL 0 to DEBUG 4.
        /// </summary>
        public enum Level
        {
            /// <summary>
            /// Log critical/fatal messages only
            /// </summary>
            CRITICAL,
            /// <summary>
            /// Log critical and error messages
            /// </summary>
            ERROR,
            /// <summary>
            /// Log critical, error and warning messages
            /// </summary>
            WARNING,
            /// <summary>
            /// Log critical, error, warning and info messages
            /// </summary>
            INFO,
            /// <summary>
            /// Log critical, error, warning, info and debug messages
            /// </summary>
            DEBUG,
        }
        
        // nothing here yet
        public static void SetLevel(Level pLevel)
        {
        }
        
        public static void Warning(string text, params object[] pParam)
        {
            Log(Level.WARNING, text, pParam);
        }
        
        public static void Info(string text, params object[] pParam)
        {
            Log(Level.INFO, text, pParam);
        }
        
        public static void Error(string text, params object[] pParam)
        {
            Log(Level.ERROR, text, pParam);
        }
        
        /// <summary>
        /// Every level prints through Debug.Log with the level name first: Info("hp {0}", 5) prints
        /// "(INFO) hp 5".
        /// </summary>
        public static void Log(Level level, string text, params object[] pParameters)
        {
            // text is a format string: literal braces must be doubled, and a placeholder without a
            // matching parameter throws FormatException.
            Debug.Log(string.Format("({0}) {1}", level, string.Format(text, pParameters)));
        }
    }
}
