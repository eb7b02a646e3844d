// Stand-in for Unity's Time: simulated clocks advanced by Host.RunFrame (fixed steps on scaled time).
namespace UnityEngine
{
	public static class Time
	{
		private static double s_Time;
		private static double s_UnscaledTime;
		private static double s_FixedTime;
		private static double s_LevelLoadTime;
		private static float s_DeltaTime;
		private static float s_UnscaledDeltaTime;
		private static float s_SmoothDeltaTime;
		private static bool s_InFixedStep;
		private static int s_FrameCount;

		/// <summary>
		/// This stub accepts any value, negative ones too; Unity reports an error for a negative
		/// time scale.
		/// </summary>
		public static float timeScale { get; set; } = 1f;
		public static float fixedDeltaTime { get; set; } = 0.02f;

		public static float time
		{
			get { return (float)timeAsDouble; }
		}

		public static double timeAsDouble
		{
			get { return s_InFixedStep ? s_FixedTime : s_Time; }
		}

		public static float deltaTime
		{
			get { return s_InFixedStep ? fixedDeltaTime : s_DeltaTime; }
		}

		public static float unscaledTime
		{
			get { return (float)s_UnscaledTime; }
		}

		public static float unscaledDeltaTime
		{
			get { return s_UnscaledDeltaTime; }
		}

		/// <summary>
		/// In this stub it is the simulated unscaled clock and stays fixed within a frame; Unity's
		/// reads the real clock, which also advances during a frame.
		/// </summary>
		public static float realtimeSinceStartup
		{
			get { return (float)s_UnscaledTime; }
		}

		public static int frameCount
		{
			get { return s_FrameCount; }
		}

		internal static void BeginFrame(float i_DeltaTime)
		{
			s_FrameCount++;
			s_UnscaledDeltaTime = i_DeltaTime;
			s_UnscaledTime += i_DeltaTime;
			s_DeltaTime = i_DeltaTime * timeScale;
			s_Time += s_DeltaTime;
			s_SmoothDeltaTime = s_FrameCount == 1 ? s_DeltaTime : s_SmoothDeltaTime + (s_DeltaTime - s_SmoothDeltaTime) * 0.2f;
		}

		internal static bool NextFixedStep()
		{
			if (fixedDeltaTime <= 0f || s_FixedTime + fixedDeltaTime > s_Time + 0.00001)
			{
				return false;
			}
			s_FixedTime += fixedDeltaTime;
			s_InFixedStep = true;
			return true;
		}

		internal static void EndFixedSteps()
		{
			s_InFixedStep = false;
		}

		internal static void OnLevelLoaded()
		{
			s_LevelLoadTime = s_Time;
		}

		internal static void ResetStatics()
		{
			s_Time = 0;
			s_UnscaledTime = 0;
			s_FixedTime = 0;
			s_LevelLoadTime = 0;
			s_DeltaTime = 0f;
			s_UnscaledDeltaTime = 0f;
			s_SmoothDeltaTime = 0f;
			s_InFixedStep = false;
			s_FrameCount = 0;
			timeScale = 1f;
			fixedDeltaTime = 0.02f;
		}
	}
}
