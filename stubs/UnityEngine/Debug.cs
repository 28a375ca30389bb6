// Stand-in for Unity's Debug: messages go to standard output; errors are prefixed "ERROR: " and
// counted (Engine.ErrorCount), warnings prefixed "WARNING: ". No console window, no stack traces
// beyond an exception's own text, no context highlighting.
using System;

namespace UnityEngine
{
    public static class Debug
    {
        public static void Log(object message)
        {
            Console.WriteLine(Text(message));
        }

        public static void LogWarning(object message)
        {
            Console.WriteLine("WARNING: " + Text(message));
        }

        public static void LogError(object message)
        {
            Engine.CountError();
            Console.WriteLine("ERROR: " + Text(message));
        }

        public static void LogError(object message, Object context)
        {
            LogError(message);
        }

        static string Text(object message)
        {
            return message == null ? "Null" : message.ToString();
        }
    }
}
