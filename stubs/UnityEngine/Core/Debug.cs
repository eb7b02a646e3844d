// Stand-in for Unity's Debug: log lines to the console; drawing calls do nothing.
using System;

namespace UnityEngine
{
	public enum LogType
	{
		Error = 0,
		Assert = 1,
		Warning = 2,
		Log = 3,
		Exception = 4,
	}

	public static class Debug
	{

		public static void Log(object message)
		{
			Write(LogType.Log, message, null);
		}

		public static void Log(object message, Object context)
		{
			Write(LogType.Log, message, context);
		}

		public static void LogWarning(object message)
		{
			Write(LogType.Warning, message, null);
		}

		public static void LogWarning(object message, Object context)
		{
			Write(LogType.Warning, message, context);
		}

		public static void LogError(object message)
		{
			Write(LogType.Error, message, null);
		}

		public static void LogError(object message, Object context)
		{
			Write(LogType.Error, message, context);
		}

		public static void LogException(Exception exception)
		{
			Write(LogType.Exception, exception, null);
		}

		public static void LogException(Exception exception, Object context)
		{
			Write(LogType.Exception, exception, context);
		}

		public static void Assert(bool condition)
		{
			if (!condition)
			{
				Write(LogType.Assert, "Assertion failed", null);
			}
		}

		public static void Assert(bool condition, object message)
		{
			if (!condition)
			{
				Write(LogType.Assert, message, null);
			}
		}

		/// <summary>
		/// This draws nothing here; Unity draws the ray in the Scene view.
		/// </summary>
		public static void DrawRay(Vector3 start, Vector3 dir, Color color = default(Color), float duration = 0f, bool depthTest = true)
		{
		}

		/// <summary>
		/// This does nothing here; Unity pauses the editor.
		/// </summary>
		public static void Break()
		{
		}

		private static void Write(LogType i_Type, object i_Message, Object i_Context)
		{
			string text = i_Message == null ? "Null" : i_Message.ToString();
			Application.RaiseLog(text, i_Type == LogType.Exception ? ((Exception)i_Message).StackTrace ?? "" : "", i_Type);
			switch (i_Type)
			{
				case LogType.Log:
					Console.WriteLine(text);
					break;
				case LogType.Warning:
					Console.WriteLine("Warning: " + text);
					break;
				default:
					Console.WriteLine(i_Type + ": " + text);
					break;
			}
		}
	}
}
