// Stand-in for Unity's Screen: a fixed size set by the host (Screen.SetSize), default 1920x1080.
namespace UnityEngine
{
	public enum ScreenOrientation
	{
		LandscapeLeft = 3,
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
		/// <summary>
		/// Setting this only stores the value; width and height stay as they are.
		/// </summary>
		public static ScreenOrientation orientation { get; set; } = ScreenOrientation.LandscapeLeft;

		internal static void ResetStatics()
		{
			s_Width = 1920;
			s_Height = 1080;
			orientation = ScreenOrientation.LandscapeLeft;
		}
	}
}
