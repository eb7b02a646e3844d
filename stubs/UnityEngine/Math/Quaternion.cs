// Stand-in for Unity's Quaternion: rotations, Euler angles in degrees applied Z, then X, then Y (Unity's order).
using System;
using System.Globalization;

namespace UnityEngine
{
	[Serializable]
	public struct Quaternion : IEquatable<Quaternion>
	{
		public const float kEpsilon = 0.000001f;

		public float x;
		public float y;
		public float z;
		public float w;

		public Quaternion(float x, float y, float z, float w)
		{
			this.x = x;
			this.y = y;
			this.z = z;
			this.w = w;
		}

		public static Quaternion identity { get { return new Quaternion(0f, 0f, 0f, 1f); } }

		public Vector3 eulerAngles
		{
			get { return ToEuler(this); }
			set { this = Euler(value); }
		}

		public Quaternion normalized { get { return Normalize(this); } }

		public static Quaternion Normalize(Quaternion q)
		{
			float l_Mag = (float)Math.Sqrt(Dot(q, q));
			if (l_Mag < Mathf.Epsilon)
			{
				return identity;
			}
			return new Quaternion(q.x / l_Mag, q.y / l_Mag, q.z / l_Mag, q.w / l_Mag);
		}

		public static float Dot(Quaternion a, Quaternion b)
		{
			return a.x * b.x + a.y * b.y + a.z * b.z + a.w * b.w;
		}

		public static Quaternion AngleAxis(float angle, Vector3 axis)
		{
			Vector3 l_Axis = axis.normalized;
			if (l_Axis.sqrMagnitude == 0f)
			{
				return identity;
			}
			float l_Half = angle * Mathf.Deg2Rad * 0.5f;
			float l_S = (float)Math.Sin(l_Half);
			return new Quaternion(l_Axis.x * l_S, l_Axis.y * l_S, l_Axis.z * l_S, (float)Math.Cos(l_Half));
		}

		public static Quaternion Euler(float x, float y, float z)
		{
			return AngleAxis(y, Vector3.up) * AngleAxis(x, Vector3.right) * AngleAxis(z, Vector3.forward);
		}

		public static Quaternion Euler(Vector3 euler)
		{
			return Euler(euler.x, euler.y, euler.z);
		}

		private static Vector3 ToEuler(Quaternion i_Q)
		{
			Quaternion q = Normalize(i_Q);
			float l_M00 = 1f - 2f * (q.y * q.y + q.z * q.z);
			float l_M02 = 2f * (q.x * q.z + q.w * q.y);
			float l_M10 = 2f * (q.x * q.y + q.w * q.z);
			float l_M11 = 1f - 2f * (q.x * q.x + q.z * q.z);
			float l_M12 = 2f * (q.y * q.z - q.w * q.x);
			float l_M20 = 2f * (q.x * q.z - q.w * q.y);
			float l_M22 = 1f - 2f * (q.x * q.x + q.y * q.y);
			float l_SinX = Mathf.Clamp(-l_M12, -1f, 1f);
			float l_X = (float)Math.Asin(l_SinX);
			float l_Y;
			float l_Z;
			if (Math.Abs(l_SinX) < 0.999999f)
			{
				l_Y = (float)Math.Atan2(l_M02, l_M22);
				l_Z = (float)Math.Atan2(l_M10, l_M11);
			}
			else
			{
				l_Y = (float)Math.Atan2(-l_M20, l_M00);
				l_Z = 0f;
			}
			return new Vector3(WrapDegrees(l_X * Mathf.Rad2Deg), WrapDegrees(l_Y * Mathf.Rad2Deg), WrapDegrees(l_Z * Mathf.Rad2Deg));
		}

		private static float WrapDegrees(float i_Angle)
		{
			float l_Result = i_Angle % 360f;
			if (l_Result < 0f)
			{
				l_Result += 360f;
			}
			if (l_Result >= 360f - 0.00001f)
			{
				l_Result = 0f;
			}
			return l_Result;
		}

		public static Quaternion LookRotation(Vector3 forward)
		{
			return LookRotation(forward, Vector3.up);
		}

		public static Quaternion LookRotation(Vector3 forward, Vector3 upwards)
		{
			Vector3 l_Forward = forward.normalized;
			if (l_Forward.sqrMagnitude == 0f)
			{
				// This stub returns identity with no message; Unity also logs that the look
				// rotation viewing vector is zero.
				return identity;
			}
			Vector3 l_Right = Vector3.Cross(upwards, l_Forward);
			if (l_Right.sqrMagnitude < 1e-10f)
			{
				// forward parallel to up: turn from forward to the wanted direction
				return FromToRotation(Vector3.forward, l_Forward);
			}
			l_Right.Normalize();
			Vector3 l_Up = Vector3.Cross(l_Forward, l_Right);
			return FromBasis(l_Right, l_Up, l_Forward);
		}

		internal static Quaternion FromBasis(Vector3 i_Right, Vector3 i_Up, Vector3 i_Forward)
		{
			// columns of the rotation matrix: right, up, forward
			float l_M00 = i_Right.x, l_M01 = i_Up.x, l_M02 = i_Forward.x;
			float l_M10 = i_Right.y, l_M11 = i_Up.y, l_M12 = i_Forward.y;
			float l_M20 = i_Right.z, l_M21 = i_Up.z, l_M22 = i_Forward.z;
			float l_Trace = l_M00 + l_M11 + l_M22;
			Quaternion l_Q;
			if (l_Trace > 0f)
			{
				float l_S = (float)Math.Sqrt(l_Trace + 1f) * 2f;
				l_Q = new Quaternion((l_M21 - l_M12) / l_S, (l_M02 - l_M20) / l_S, (l_M10 - l_M01) / l_S, 0.25f * l_S);
			}
			else if (l_M00 > l_M11 && l_M00 > l_M22)
			{
				float l_S = (float)Math.Sqrt(1f + l_M00 - l_M11 - l_M22) * 2f;
				l_Q = new Quaternion(0.25f * l_S, (l_M01 + l_M10) / l_S, (l_M02 + l_M20) / l_S, (l_M21 - l_M12) / l_S);
			}
			else if (l_M11 > l_M22)
			{
				float l_S = (float)Math.Sqrt(1f + l_M11 - l_M00 - l_M22) * 2f;
				l_Q = new Quaternion((l_M01 + l_M10) / l_S, 0.25f * l_S, (l_M12 + l_M21) / l_S, (l_M02 - l_M20) / l_S);
			}
			else
			{
				float l_S = (float)Math.Sqrt(1f + l_M22 - l_M00 - l_M11) * 2f;
				l_Q = new Quaternion((l_M02 + l_M20) / l_S, (l_M12 + l_M21) / l_S, 0.25f * l_S, (l_M10 - l_M01) / l_S);
			}
			return Normalize(l_Q);
		}

		public static Quaternion FromToRotation(Vector3 fromDirection, Vector3 toDirection)
		{
			Vector3 l_From = fromDirection.normalized;
			Vector3 l_To = toDirection.normalized;
			if (l_From.sqrMagnitude == 0f || l_To.sqrMagnitude == 0f)
			{
				return identity;
			}
			float l_Dot = Vector3.Dot(l_From, l_To);
			if (l_Dot < -0.999999f)
			{
				Vector3 l_Axis = Vector3.Cross(Vector3.right, l_From);
				if (l_Axis.sqrMagnitude < 1e-6f)
				{
					l_Axis = Vector3.Cross(Vector3.up, l_From);
				}
				return AngleAxis(180f, l_Axis);
			}
			Vector3 l_Cross = Vector3.Cross(l_From, l_To);
			return Normalize(new Quaternion(l_Cross.x, l_Cross.y, l_Cross.z, 1f + l_Dot));
		}

		public static Quaternion Inverse(Quaternion rotation)
		{
			float l_Sqr = Dot(rotation, rotation);
			if (l_Sqr < Mathf.Epsilon)
			{
				return identity;
			}
			return new Quaternion(-rotation.x / l_Sqr, -rotation.y / l_Sqr, -rotation.z / l_Sqr, rotation.w / l_Sqr);
		}

		public static float Angle(Quaternion a, Quaternion b)
		{
			float l_Dot = Math.Min(Math.Abs(Dot(a, b)), 1f);
			return l_Dot > 1f - kEpsilon ? 0f : (float)Math.Acos(l_Dot) * 2f * Mathf.Rad2Deg;
		}

		public static Quaternion Lerp(Quaternion a, Quaternion b, float t)
		{
			return LerpUnclamped(a, b, Mathf.Clamp01(t));
		}

		public static Quaternion LerpUnclamped(Quaternion a, Quaternion b, float t)
		{
			if (Dot(a, b) < 0f)
			{
				b = new Quaternion(-b.x, -b.y, -b.z, -b.w);
			}
			Quaternion l_Q = new Quaternion(a.x + (b.x - a.x) * t, a.y + (b.y - a.y) * t, a.z + (b.z - a.z) * t, a.w + (b.w - a.w) * t);
			return Normalize(l_Q);
		}

		public static Quaternion SlerpUnclamped(Quaternion a, Quaternion b, float t)
		{
			a = Normalize(a);
			b = Normalize(b);
			float l_Dot = Dot(a, b);
			if (l_Dot < 0f)
			{
				b = new Quaternion(-b.x, -b.y, -b.z, -b.w);
				l_Dot = -l_Dot;
			}
			if (l_Dot > 0.9995f)
			{
				return LerpUnclamped(a, b, t);
			}
			double l_Theta = Math.Acos(Math.Min(1f, l_Dot));
			double l_Sin = Math.Sin(l_Theta);
			float l_WA = (float)(Math.Sin((1.0 - t) * l_Theta) / l_Sin);
			float l_WB = (float)(Math.Sin(t * l_Theta) / l_Sin);
			return new Quaternion(a.x * l_WA + b.x * l_WB, a.y * l_WA + b.y * l_WB, a.z * l_WA + b.z * l_WB, a.w * l_WA + b.w * l_WB);
		}

		public static Quaternion RotateTowards(Quaternion from, Quaternion to, float maxDegreesDelta)
		{
			float l_Angle = Angle(from, to);
			if (l_Angle == 0f)
			{
				return to;
			}
			return SlerpUnclamped(from, to, Math.Min(1f, maxDegreesDelta / l_Angle));
		}

		public static Quaternion operator *(Quaternion lhs, Quaternion rhs)
		{
			return new Quaternion(
				lhs.w * rhs.x + lhs.x * rhs.w + lhs.y * rhs.z - lhs.z * rhs.y,
				lhs.w * rhs.y + lhs.y * rhs.w + lhs.z * rhs.x - lhs.x * rhs.z,
				lhs.w * rhs.z + lhs.z * rhs.w + lhs.x * rhs.y - lhs.y * rhs.x,
				lhs.w * rhs.w - lhs.x * rhs.x - lhs.y * rhs.y - lhs.z * rhs.z);
		}

		public static Vector3 operator *(Quaternion rotation, Vector3 point)
		{
			float l_X2 = rotation.x * 2f;
			float l_Y2 = rotation.y * 2f;
			float l_Z2 = rotation.z * 2f;
			float l_XX = rotation.x * l_X2;
			float l_YY = rotation.y * l_Y2;
			float l_ZZ = rotation.z * l_Z2;
			float l_XY = rotation.x * l_Y2;
			float l_XZ = rotation.x * l_Z2;
			float l_YZ = rotation.y * l_Z2;
			float l_WX = rotation.w * l_X2;
			float l_WY = rotation.w * l_Y2;
			float l_WZ = rotation.w * l_Z2;
			return new Vector3(
				(1f - (l_YY + l_ZZ)) * point.x + (l_XY - l_WZ) * point.y + (l_XZ + l_WY) * point.z,
				(l_XY + l_WZ) * point.x + (1f - (l_XX + l_ZZ)) * point.y + (l_YZ - l_WX) * point.z,
				(l_XZ - l_WY) * point.x + (l_YZ + l_WX) * point.y + (1f - (l_XX + l_YY)) * point.z);
		}

		public static bool operator ==(Quaternion lhs, Quaternion rhs)
		{
			return Dot(lhs, rhs) > 1f - kEpsilon;
		}

		public static bool operator !=(Quaternion lhs, Quaternion rhs)
		{
			return !(lhs == rhs);
		}

		public bool Equals(Quaternion other)
		{
			return x == other.x && y == other.y && z == other.z && w == other.w;
		}

		public override bool Equals(object other)
		{
			return other is Quaternion && Equals((Quaternion)other);
		}

		public override int GetHashCode()
		{
			return x.GetHashCode() ^ (y.GetHashCode() << 2) ^ (z.GetHashCode() >> 2) ^ (w.GetHashCode() >> 1);
		}

		public override string ToString()
		{
			CultureInfo l_Culture = CultureInfo.InvariantCulture;
			return "(" + x.ToString("F5", l_Culture) + ", " + y.ToString("F5", l_Culture) + ", " + z.ToString("F5", l_Culture) + ", " + w.ToString("F5", l_Culture) + ")";
		}
	}
}
