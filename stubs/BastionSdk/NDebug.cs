// Stand-in for the host platform's debug log (TelnoLio.Addons.NDebug.Common): it writes to the console.
using System;

namespace TelnoLio.Addons.NDebug.Common
{
	public enum NDebugColor
	{
		Green,
		Red,
		Warning
	}

	public enum LogEventType
	{
		Message,
		Warning,
		Error,
		Alert
	}

	public static class NDebugCommon
	{
		public static void OutputDebugEvent(NDebugColor aColor, string aText, string aSource)
		{
			Console.WriteLine($"[{aColor}] {aSource}: {aText}");
		}

		public static void LogEvent(LogEventType aType, string aSource, string aText)
		{
			Console.WriteLine($"[{aType}] {aSource}: {aText}");
		}
	}
}
