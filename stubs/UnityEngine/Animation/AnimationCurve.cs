// Stand-in for Unity's AnimationCurve and Keyframe: keys with tangents, evaluated by cubic Hermite interpolation, clamped outside.
using System;
using System.Collections.Generic;

namespace UnityEngine
{
	[Serializable]
	public struct Keyframe
	{
		[SerializeField]
		private float m_Time;
		[SerializeField]
		private float m_Value;
		[SerializeField]
		private float m_InTangent;
		[SerializeField]
		private float m_OutTangent;

		public Keyframe(float time, float value) : this(time, value, 0f, 0f)
		{
		}

		public Keyframe(float time, float value, float inTangent, float outTangent)
		{
			m_Time = time;
			m_Value = value;
			m_InTangent = inTangent;
			m_OutTangent = outTangent;
		}

		public float time
		{
			get { return m_Time; }
			set { m_Time = value; }
		}

		public float value
		{
			get { return m_Value; }
			set { m_Value = value; }
		}

		public float inTangent
		{
			get { return m_InTangent; }
			set { m_InTangent = value; }
		}

		public float outTangent
		{
			get { return m_OutTangent; }
			set { m_OutTangent = value; }
		}
	}

	[Serializable]
	public class AnimationCurve
	{
		[SerializeField]
		private List<Keyframe> m_Keys = new List<Keyframe>();

		public AnimationCurve()
		{
		}

		public AnimationCurve(params Keyframe[] keys)
		{
			this.keys = keys;
		}

		public Keyframe[] keys
		{
			get { return m_Keys.ToArray(); }
			set
			{
				m_Keys.Clear();
				if (value != null)
				{
					m_Keys.AddRange(value);
				}
				m_Keys.Sort((i_A, i_B) => i_A.time.CompareTo(i_B.time));
			}
		}

		public int length
		{
			get { return m_Keys.Count; }
		}

		public Keyframe this[int index]
		{
			get { return m_Keys[index]; }
		}

		public float Evaluate(float time)
		{
			int count = m_Keys.Count;
			if (count == 0)
			{
				return 0f;
			}
			// Outside the keys this always clamps to the end values, while Unity follows
			// preWrapMode and postWrapMode, whose default clamping gives the same result.
			if (count == 1 || time <= m_Keys[0].time)
			{
				return m_Keys[0].value;
			}
			if (time >= m_Keys[count - 1].time)
			{
				return m_Keys[count - 1].value;
			}
			int next = 1;
			while (m_Keys[next].time < time)
			{
				next++;
			}
			Keyframe left = m_Keys[next - 1];
			Keyframe right = m_Keys[next];
			float span = right.time - left.time;
			if (span <= 0f || float.IsInfinity(left.outTangent) || float.IsInfinity(right.inTangent))
			{
				return left.value;
			}
			float t = (time - left.time) / span;
			float t2 = t * t;
			float t3 = t2 * t;
			float h00 = 2f * t3 - 3f * t2 + 1f;
			float h10 = t3 - 2f * t2 + t;
			float h01 = -2f * t3 + 3f * t2;
			float h11 = t3 - t2;
			return h00 * left.value + h10 * span * left.outTangent + h01 * right.value + h11 * span * right.inTangent;
		}

		public static AnimationCurve Linear(float timeStart, float valueStart, float timeEnd, float valueEnd)
		{
			float slope = timeEnd != timeStart ? (valueEnd - valueStart) / (timeEnd - timeStart) : 0f;
			return new AnimationCurve(new Keyframe(timeStart, valueStart, 0f, slope), new Keyframe(timeEnd, valueEnd, slope, 0f));
		}
	}
}
