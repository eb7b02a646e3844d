// Stand-in for Unity's Random: a seedable generator (xorshift128, as Unity's), float Range inclusive, int Range max exclusive.
using System;

namespace UnityEngine
{
	public static class Random
	{
		private static uint s_X;
		private static uint s_Y;
		private static uint s_Z;
		private static uint s_W;

		static Random()
		{
			ResetStatics();
		}

		public static void InitState(int seed)
		{
			// Mersenne-Twister style spreading of the seed over the four words
			s_X = (uint)seed;
			s_Y = s_X * 1812433253u + 1u;
			s_Z = s_Y * 1812433253u + 1u;
			s_W = s_Z * 1812433253u + 1u;
		}

		internal static void ResetStatics()
		{
			InitState((int)DateTime.Now.Ticks);
		}

		private static uint NextUInt()
		{
			uint l_T = s_X ^ (s_X << 11);
			s_X = s_Y;
			s_Y = s_Z;
			s_Z = s_W;
			s_W = s_W ^ (s_W >> 19) ^ l_T ^ (l_T >> 8);
			return s_W;
		}

		private static float NextFloat01()
		{
			// 0..1 inclusive on both ends
			return (NextUInt() & 0x7FFFFFu) / 8388607f;
		}

		public static float value
		{
			get { return NextFloat01(); }
		}

		public static float Range(float minInclusive, float maxInclusive)
		{
			return minInclusive + (maxInclusive - minInclusive) * NextFloat01();
		}

		public static int Range(int minInclusive, int maxExclusive)
		{
			if (minInclusive == maxExclusive)
			{
				return minInclusive;
			}
			if (minInclusive < maxExclusive)
			{
				return (int)(minInclusive + (long)(NextUInt() % (uint)((long)maxExclusive - minInclusive)));
			}
			return (int)(minInclusive - (long)(NextUInt() % (uint)((long)minInclusive - maxExclusive)));
		}

	}
}
