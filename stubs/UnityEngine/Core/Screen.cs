// Stand-in for Unity's Screen: a fixed size set by the host (Screen.SetSize), default 1920x1080.
namespace UnityEngine
{
	public enum ScreenOrientation
	{
		Portrait = 1,
		PortraitUpsideDown = 2,
		LandscapeLeft = 3,
		LandscapeRight = 4,
		AutoRotation = 5,
		Landscape = 3,
	}

	public static class Screen
	{
		private static int s_Width = 1920;
		private static int s_Height = 1080;

		public static int width
		{
			get { return s_Width; }
		}

		public static int height
		{
			get { return s_Height; }
		}

		public static float dpi { get; set; } = 326f;
		public static ScreenOrientation orientation { get; set; } = ScreenOrientation.LandscapeLeft;
		public static bool fullScreen { get; set; } = true;
		public static int sleepTimeout { get; set; }
		public static bool autorotateToPortrait { get; set; }
		public static bool autorotateToPortraitUpsideDown { get; set; }
		public static bool autorotateToLandscapeLeft { get; set; } = true;
		public static bool autorotateToLandscapeRight { get; set; } = true;

		public static Rect safeArea
		{
			get { return new Rect(0f, 0f, s_Width, s_Height); }
		}

		public static void SetSize(int i_Width, int i_Height)
		{
			s_Width = i_Width;
			s_Height = i_Height;
		}

		public static void SetResolution(int width, int height, bool fullscreen)
		{
			SetSize(width, height);
		}

		internal static void ResetStatics()
		{
			s_Width = 1920;
			s_Height = 1080;
			orientation = ScreenOrientation.LandscapeLeft;
		}
	}

	public static class SleepTimeout
	{
		public const int NeverSleep = -1;
		public const int SystemSetting = -2;
	}
}
