// Stand-in for Unity's Application: folders from Host, an Android-like mobile platform, quit and URLs do nothing.
using System;
using System.IO;

namespace UnityEngine
{
	public enum RuntimePlatform
	{
		Android = 11,
	}

	public enum SystemLanguage
	{
		English = 10,
	}

	public static class Application
	{
		public delegate void LogCallback(string condition, string stackTrace, LogType type);

		public static event LogCallback logMessageReceived;

		public static string persistentDataPath
		{
			get
			{
				Directory.CreateDirectory(Host.DataFolder);
				return Host.DataFolder;
			}
		}

		public static string dataPath
		{
			get { return AppContext.BaseDirectory.TrimEnd('/', '\\'); }
		}

		public static string streamingAssetsPath
		{
			get { return Path.Combine(dataPath, "StreamingAssets"); }
		}

		/// <summary>
		/// This is settable and starts as Android on any machine; Unity's platform is read-only and
		/// reports the real player.
		/// </summary>
		public static RuntimePlatform platform { get; set; } = RuntimePlatform.Android;

		public static bool isPlaying
		{
			get { return true; }
		}

		public static bool isFocused { get; internal set; } = true;
		public static int targetFrameRate { get; set; } = -1;

		public static SystemLanguage systemLanguage { get; set; } = SystemLanguage.English;

		public static void Quit()
		{
			Host.QuitRequested = true;
		}

		internal static void RaiseLog(string i_Text, string i_Stack, LogType i_Type)
		{
			LogCallback handler = logMessageReceived;
			if (handler != null)
			{
				handler(i_Text, i_Stack, i_Type);
			}
		}

		internal static void ResetStatics()
		{
			targetFrameRate = -1;
			isFocused = true;
			platform = RuntimePlatform.Android;
			systemLanguage = SystemLanguage.English;
			logMessageReceived = null;
		}
	}
}
