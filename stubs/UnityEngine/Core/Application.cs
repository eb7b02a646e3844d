// Stand-in for Unity's Application: folders from Host, an Android-like mobile platform, quit and URLs do nothing.
using System;
using System.IO;

namespace UnityEngine
{
	public enum RuntimePlatform
	{
		OSXEditor = 0,
		OSXPlayer = 1,
		WindowsPlayer = 2,
		WindowsEditor = 7,
		IPhonePlayer = 8,
		Android = 11,
		LinuxPlayer = 13,
		LinuxEditor = 16,
	}

	public enum SystemLanguage
	{
		Afrikaans = 0,
		Arabic = 1,
		Basque = 2,
		Belarusian = 3,
		Bulgarian = 4,
		Catalan = 5,
		Chinese = 6,
		Czech = 7,
		Danish = 8,
		Dutch = 9,
		English = 10,
		Estonian = 11,
		Faroese = 12,
		Finnish = 13,
		French = 14,
		German = 15,
		Greek = 16,
		Hebrew = 17,
		Icelandic = 19,
		Indonesian = 20,
		Italian = 21,
		Japanese = 22,
		Korean = 23,
		Latvian = 24,
		Lithuanian = 25,
		Norwegian = 26,
		Polish = 27,
		Portuguese = 28,
		Romanian = 29,
		Russian = 30,
		SerboCroatian = 31,
		Slovak = 32,
		Slovenian = 33,
		Spanish = 34,
		Swedish = 35,
		Thai = 36,
		Turkish = 37,
		Ukrainian = 38,
		Vietnamese = 39,
		ChineseSimplified = 40,
		ChineseTraditional = 41,
		Unknown = 42,
		Hungarian = 18,
	}

	public enum NetworkReachability
	{
		NotReachable = 0,
		ReachableViaCarrierDataNetwork = 1,
		ReachableViaLocalAreaNetwork = 2,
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

		public static string temporaryCachePath
		{
			get { return Path.Combine(Host.DataFolder, "Cache"); }
		}

		public static RuntimePlatform platform { get; set; } = RuntimePlatform.Android;
		public static bool isEditor
		{
			get { return false; }
		}

		public static bool isMobilePlatform
		{
			get { return platform == RuntimePlatform.Android || platform == RuntimePlatform.IPhonePlayer; }
		}

		public static bool isPlaying
		{
			get { return true; }
		}

		public static bool isFocused { get; internal set; } = true;
		public static int targetFrameRate { get; set; } = -1;
		public static bool runInBackground { get; set; }
		public static string version { get; set; } = "1.0";
		public static string identifier { get; set; } = "com.horsegame";
		public static string productName { get; set; } = "HorseGame";
		public static string companyName { get; set; } = "HorseGame";
		public static string unityVersion
		{
			get { return "2017.4"; }
		}

		public static SystemLanguage systemLanguage { get; set; } = SystemLanguage.English;
		public static NetworkReachability internetReachability { get; set; } = NetworkReachability.NotReachable;

		public static void Quit()
		{
			Host.QuitRequested = true;
		}

		public static void OpenURL(string url)
		{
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
