// Stand-in for Unity's UnityEngine.Debug: the console is stdout (Unity is not available on this machine).
using System;
using System.Linq;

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
            Console.WriteLine("ERROR: " + Text(message));
        }

        public static void LogException(Exception exception)
        {
            string stack = exception.StackTrace == null ? "" : Environment.NewLine + string.Join(Environment.NewLine,
                exception.StackTrace.Split(Environment.NewLine).Where(line => !line.Contains(" System.Reflection.")));
            Console.WriteLine("EXCEPTION: " + exception.GetType().Name + ": " + exception.Message + stack);
        }

        // Pauses the editor in Unity; nothing to pause here.
        public static void Break()
        {
        }

        private static string Text(object message)
        {
            return message == null ? "Null" : message.ToString();
        }
    }
}
