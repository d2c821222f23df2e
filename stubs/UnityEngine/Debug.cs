// Stand-in for Unity 3's Debug: log lines kept in Host.log and written to standard error.
using System;

namespace UnityEngine
{
	public class Debug
	{
		public static void Log(object message)
		{
			Write("Log: " + message);
		}

		public static void LogWarning(object message)
		{
			Write("Warning: " + message);
		}

		public static void LogError(object message)
		{
			Write("Error: " + message);
		}

		static void Write(string line)
		{
			Host.log.Add(line);
			Console.Error.WriteLine(line);
		}
	}
}
