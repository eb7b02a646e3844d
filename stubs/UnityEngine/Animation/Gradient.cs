// Stand-in for Unity's Gradient: colour keys and alpha keys, evaluated by blending between the keys (or stepping, in Fixed mode).
using System;

namespace UnityEngine
{
	public enum GradientMode
	{
		Blend,
		Fixed
	}

	[Serializable]
	public struct GradientColorKey
	{
		public Color color;
		public float time;

		public GradientColorKey(Color col, float time)
		{
			color = col;
			this.time = time;
		}
	}

	[Serializable]
	public struct GradientAlphaKey
	{
		public float alpha;
		public float time;

		public GradientAlphaKey(float alpha, float time)
		{
			this.alpha = alpha;
			this.time = time;
		}
	}

	/// <summary>
	/// Unlike Unity's Gradient, this stub has no colorKeys or alphaKeys properties and no SetKeys,
	/// so code cannot change the keys; they stay white and fully opaque unless an asset's JSON sets
	/// m_ColorKeys and m_AlphaKeys.
	/// </summary>
	[Serializable]
	public class Gradient
	{
		[SerializeField]
		private GradientColorKey[] m_ColorKeys = { new GradientColorKey(Color.white, 0f), new GradientColorKey(Color.white, 1f) };
		[SerializeField]
		private GradientAlphaKey[] m_AlphaKeys = { new GradientAlphaKey(1f, 0f), new GradientAlphaKey(1f, 1f) };
		[SerializeField]
		private GradientMode m_Mode;

		public GradientMode mode
		{
			get { return m_Mode; }
			set { m_Mode = value; }
		}

		public Color Evaluate(float time)
		{
			Color color = Color.white;
			int count = m_ColorKeys.Length;
			if (count > 0)
			{
				int next = Next(count, i => m_ColorKeys[i].time, time);
				if (next == 0 || next == count || m_Mode == GradientMode.Fixed)
				{
					color = m_ColorKeys[next == count ? count - 1 : next].color;
				}
				else
				{
					GradientColorKey left = m_ColorKeys[next - 1];
					GradientColorKey right = m_ColorKeys[next];
					color = Color.Lerp(left.color, right.color, Fraction(left.time, right.time, time));
				}
			}
			float alpha = 1f;
			count = m_AlphaKeys.Length;
			if (count > 0)
			{
				int next = Next(count, i => m_AlphaKeys[i].time, time);
				if (next == 0 || next == count || m_Mode == GradientMode.Fixed)
				{
					alpha = m_AlphaKeys[next == count ? count - 1 : next].alpha;
				}
				else
				{
					GradientAlphaKey left = m_AlphaKeys[next - 1];
					GradientAlphaKey right = m_AlphaKeys[next];
					alpha = left.alpha + (right.alpha - left.alpha) * Fraction(left.time, right.time, time);
				}
			}
			return new Color(color.r, color.g, color.b, alpha);
		}

		// The index of the first key at or after the time (the count when past the last key).
		private static int Next(int i_Count, Func<int, float> i_TimeOf, float i_Time)
		{
			int index = 0;
			while (index < i_Count && i_TimeOf(index) < i_Time)
			{
				index++;
			}
			return index;
		}

		private static float Fraction(float i_From, float i_To, float i_Time)
		{
			return i_To > i_From ? (i_Time - i_From) / (i_To - i_From) : 1f;
		}
	}
}
