// Stand-in for Unity's Mathf: float maths helpers (angles in degrees where Unity uses them).
using System;

namespace UnityEngine
{
	public static class Mathf
	{
		public const float PI = (float)Math.PI;
		public const float Infinity = float.PositiveInfinity;
		public const float Deg2Rad = PI / 180f;
		public const float Rad2Deg = 180f / PI;
		/// <summary>
		/// Always the smallest denormal here; Unity uses the smallest normal float on platforms
		/// that flush denormals to zero.
		/// </summary>
		public static readonly float Epsilon = float.Epsilon;

		public static float Tan(float f) { return (float)Math.Tan(f); }
		public static float Sqrt(float f) { return (float)Math.Sqrt(f); }
		public static float Abs(float f) { return Math.Abs(f); }
		public static int Abs(int value) { return Math.Abs(value); }
		public static float Floor(float f) { return (float)Math.Floor(f); }
		public static float Round(float f) { return (float)Math.Round(f, MidpointRounding.ToEven); }
		public static int CeilToInt(float f) { return (int)Math.Ceiling(f); }
		public static int FloorToInt(float f) { return (int)Math.Floor(f); }
		public static int RoundToInt(float f) { return (int)Math.Round(f, MidpointRounding.ToEven); }
		public static float Sign(float f) { return f >= 0f ? 1f : -1f; }

		public static float Min(float a, float b) { return a < b ? a : b; }
		public static int Min(int a, int b) { return a < b ? a : b; }
		public static float Max(float a, float b) { return a > b ? a : b; }
		public static int Max(int a, int b) { return a > b ? a : b; }

		public static float Max(params float[] values)
		{
			float l_Max = values.Length > 0 ? values[0] : 0f;
			for (int i = 1; i < values.Length; i++)
			{
				// Math.Max spreads a NaN; Unity's comparison loop skips a NaN after the first
				// value.
				l_Max = Math.Max(l_Max, values[i]);
			}
			return l_Max;
		}

		public static float Clamp(float value, float min, float max)
		{
			if (value < min)
			{
				return min;
			}
			return value > max ? max : value;
		}

		public static int Clamp(int value, int min, int max)
		{
			if (value < min)
			{
				return min;
			}
			return value > max ? max : value;
		}

		public static float Clamp01(float value)
		{
			return Clamp(value, 0f, 1f);
		}

		public static float Lerp(float a, float b, float t)
		{
			return a + (b - a) * Clamp01(t);
		}

		public static float LerpUnclamped(float a, float b, float t)
		{
			return a + (b - a) * t;
		}

		public static float MoveTowards(float current, float target, float maxDelta)
		{
			if (Abs(target - current) <= maxDelta)
			{
				return target;
			}
			return current + Sign(target - current) * maxDelta;
		}

		public static float SmoothDamp(float current, float target, ref float currentVelocity, float smoothTime)
		{
			return SmoothDamp(current, target, ref currentVelocity, smoothTime, Infinity, Time.deltaTime);
		}

		public static float SmoothDamp(float current, float target, ref float currentVelocity, float smoothTime, float maxSpeed, float deltaTime)
		{
			// Critically damped spring, clamped to maxSpeed * smoothTime, no overshoot.
			smoothTime = Max(0.0001f, smoothTime);
			float l_Omega = 2f / smoothTime;
			float l_X = l_Omega * deltaTime;
			float l_Exp = 1f / (1f + l_X + 0.48f * l_X * l_X + 0.235f * l_X * l_X * l_X);
			float l_OriginalTarget = target;
			float l_MaxChange = maxSpeed * smoothTime;
			float l_Change = Clamp(current - target, -l_MaxChange, l_MaxChange);
			target = current - l_Change;
			float l_Temp = (currentVelocity + l_Omega * l_Change) * deltaTime;
			currentVelocity = (currentVelocity - l_Omega * l_Temp) * l_Exp;
			float l_Output = target + (l_Change + l_Temp) * l_Exp;
			if (l_OriginalTarget - current > 0f == l_Output > l_OriginalTarget)
			{
				l_Output = l_OriginalTarget;
				// A zero deltaTime gives velocity 0 here; Unity divides unguarded, giving NaN.
				currentVelocity = deltaTime > 0f ? (l_Output - l_OriginalTarget) / deltaTime : 0f;
			}
			return l_Output;
		}

	}
}
