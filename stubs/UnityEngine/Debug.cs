// Stands in for the Unity engine's Debug and its logger.
using System;

namespace UnityEngine
{
	public class Logger
	{
		public bool logEnabled = true;
	}

	public static class Debug
	{
		public static readonly Logger logger = new Logger();
		static void Write(string kind, object message)
		{
			// Writes to standard error here, not to Unity's console and log file.
			if (logger.logEnabled) Console.Error.WriteLine(kind + message);
		}
		public static void Log(object message) => Write("", message);
		public static void LogWarning(object message) => Write("Warning: ", message);
		public static void LogError(object message) => Write("Error: ", message);
		public static void LogFormat(string format, params object[] args) => Write("", string.Format(format, args));
	}
}
