// Stand-in for Unity's SystemInfo: a plain mid-range phone.
namespace UnityEngine
{
	public enum DeviceType
	{
		Unknown = 0,
		Handheld = 1,
		Console = 2,
		Desktop = 3,
	}

	public static class SystemInfo
	{
		public static string deviceUniqueIdentifier
		{
			get { return "standin-device"; }
		}

		public static string deviceModel
		{
			get { return "Stand-in"; }
		}

		public static string deviceName
		{
			get { return "Stand-in"; }
		}

		public static DeviceType deviceType
		{
			get { return DeviceType.Handheld; }
		}

		public static string operatingSystem
		{
			get { return "Android OS (stand-in)"; }
		}

		public static int systemMemorySize
		{
			get { return 4096; }
		}

		public static int graphicsMemorySize
		{
			get { return 1024; }
		}

		public static int processorCount
		{
			get { return System.Environment.ProcessorCount; }
		}

		public static bool supportsGyroscope
		{
			get { return false; }
		}

		public static bool supportsAccelerometer
		{
			get { return false; }
		}

		public static bool supportsRenderTextures
		{
			get { return true; }
		}

		public static int maxTextureSize
		{
			get { return 4096; }
		}
	}
}
