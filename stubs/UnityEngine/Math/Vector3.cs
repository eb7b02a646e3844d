// Stand-in for Unity's Vector3: a 3D vector with Unity's helpers (left-handed, angles in degrees).
using System;
using System.Globalization;

namespace UnityEngine
{
	[Serializable]
	public struct Vector3 : IEquatable<Vector3>
	{
		public const float kEpsilon = 0.00001f;

		public float x;
		public float y;
		public float z;

		public Vector3(float x, float y, float z)
		{
			this.x = x;
			this.y = y;
			this.z = z;
		}

		public Vector3(float x, float y)
		{
			this.x = x;
			this.y = y;
			this.z = 0f;
		}

		public float this[int index]
		{
			get
			{
				switch (index)
				{
					case 0: return x;
					case 1: return y;
					case 2: return z;
					default: throw new IndexOutOfRangeException("Invalid Vector3 index!");
				}
			}
			set
			{
				switch (index)
				{
					case 0: x = value; break;
					case 1: y = value; break;
					case 2: z = value; break;
					default: throw new IndexOutOfRangeException("Invalid Vector3 index!");
				}
			}
		}

		public static Vector3 zero { get { return new Vector3(0f, 0f, 0f); } }
		public static Vector3 one { get { return new Vector3(1f, 1f, 1f); } }
		public static Vector3 up { get { return new Vector3(0f, 1f, 0f); } }
		public static Vector3 down { get { return new Vector3(0f, -1f, 0f); } }
		public static Vector3 left { get { return new Vector3(-1f, 0f, 0f); } }
		public static Vector3 right { get { return new Vector3(1f, 0f, 0f); } }
		public static Vector3 forward { get { return new Vector3(0f, 0f, 1f); } }
		public static Vector3 back { get { return new Vector3(0f, 0f, -1f); } }

		public float magnitude { get { return (float)Math.Sqrt(x * x + y * y + z * z); } }
		public float sqrMagnitude { get { return x * x + y * y + z * z; } }
		public Vector3 normalized { get { return Normalize(this); } }

		public void Set(float i_X, float i_Y, float i_Z)
		{
			x = i_X;
			y = i_Y;
			z = i_Z;
		}

		public void Normalize()
		{
			this = Normalize(this);
		}

		public void Scale(Vector3 scale)
		{
			x *= scale.x;
			y *= scale.y;
			z *= scale.z;
		}

		public static Vector3 Normalize(Vector3 value)
		{
			float l_Mag = value.magnitude;
			if (l_Mag > kEpsilon)
			{
				return value / l_Mag;
			}
			return zero;
		}

		public static Vector3 Scale(Vector3 a, Vector3 b)
		{
			return new Vector3(a.x * b.x, a.y * b.y, a.z * b.z);
		}

		public static float Dot(Vector3 lhs, Vector3 rhs)
		{
			return lhs.x * rhs.x + lhs.y * rhs.y + lhs.z * rhs.z;
		}

		public static Vector3 Cross(Vector3 lhs, Vector3 rhs)
		{
			return new Vector3(lhs.y * rhs.z - lhs.z * rhs.y, lhs.z * rhs.x - lhs.x * rhs.z, lhs.x * rhs.y - lhs.y * rhs.x);
		}

		public static float Distance(Vector3 a, Vector3 b)
		{
			return (a - b).magnitude;
		}

		public static float SqrMagnitude(Vector3 vector)
		{
			return vector.sqrMagnitude;
		}

		public static float Angle(Vector3 from, Vector3 to)
		{
			float l_Denominator = (float)Math.Sqrt(from.sqrMagnitude * to.sqrMagnitude);
			if (l_Denominator < 1e-15f)
			{
				return 0f;
			}
			float l_Dot = Mathf.Clamp(Dot(from, to) / l_Denominator, -1f, 1f);
			return (float)Math.Acos(l_Dot) * Mathf.Rad2Deg;
		}

		public static Vector3 ClampMagnitude(Vector3 vector, float maxLength)
		{
			float l_Sqr = vector.sqrMagnitude;
			if (l_Sqr > maxLength * maxLength)
			{
				return vector / (float)Math.Sqrt(l_Sqr) * maxLength;
			}
			return vector;
		}

		public static Vector3 Lerp(Vector3 a, Vector3 b, float t)
		{
			t = Mathf.Clamp01(t);
			return new Vector3(a.x + (b.x - a.x) * t, a.y + (b.y - a.y) * t, a.z + (b.z - a.z) * t);
		}

		public static Vector3 LerpUnclamped(Vector3 a, Vector3 b, float t)
		{
			return new Vector3(a.x + (b.x - a.x) * t, a.y + (b.y - a.y) * t, a.z + (b.z - a.z) * t);
		}

		public static Vector3 MoveTowards(Vector3 current, Vector3 target, float maxDistanceDelta)
		{
			Vector3 l_Delta = target - current;
			float l_Dist = l_Delta.magnitude;
			if (l_Dist <= maxDistanceDelta || l_Dist == 0f)
			{
				return target;
			}
			return current + l_Delta / l_Dist * maxDistanceDelta;
		}

		public static Vector3 SmoothDamp(Vector3 current, Vector3 target, ref Vector3 currentVelocity, float smoothTime)
		{
			return SmoothDamp(current, target, ref currentVelocity, smoothTime, float.PositiveInfinity, Time.deltaTime);
		}

		public static Vector3 SmoothDamp(Vector3 current, Vector3 target, ref Vector3 currentVelocity, float smoothTime, float maxSpeed, float deltaTime)
		{
			// Critically damped spring (Game Programming Gems 4, 1.10), clamped to maxSpeed * smoothTime, no overshoot.
			smoothTime = Mathf.Max(0.0001f, smoothTime);
			float l_Omega = 2f / smoothTime;
			float l_X = l_Omega * deltaTime;
			float l_Exp = 1f / (1f + l_X + 0.48f * l_X * l_X + 0.235f * l_X * l_X * l_X);
			Vector3 l_Change = current - target;
			Vector3 l_OriginalTarget = target;
			l_Change = ClampMagnitude(l_Change, maxSpeed * smoothTime);
			target = current - l_Change;
			Vector3 l_Temp = (currentVelocity + l_Omega * l_Change) * deltaTime;
			currentVelocity = (currentVelocity - l_Omega * l_Temp) * l_Exp;
			Vector3 l_Output = target + (l_Change + l_Temp) * l_Exp;
			if (Dot(l_OriginalTarget - current, l_Output - l_OriginalTarget) > 0f)
			{
				l_Output = l_OriginalTarget;
				currentVelocity = deltaTime > 0f ? (l_Output - l_OriginalTarget) / deltaTime : zero;
			}
			return l_Output;
		}

		public static Vector3 Project(Vector3 vector, Vector3 onNormal)
		{
			float l_Sqr = Dot(onNormal, onNormal);
			if (l_Sqr < Mathf.Epsilon)
			{
				return zero;
			}
			return onNormal * Dot(vector, onNormal) / l_Sqr;
		}

		public static Vector3 Min(Vector3 lhs, Vector3 rhs)
		{
			return new Vector3(Math.Min(lhs.x, rhs.x), Math.Min(lhs.y, rhs.y), Math.Min(lhs.z, rhs.z));
		}

		public static Vector3 Max(Vector3 lhs, Vector3 rhs)
		{
			return new Vector3(Math.Max(lhs.x, rhs.x), Math.Max(lhs.y, rhs.y), Math.Max(lhs.z, rhs.z));
		}

		public static Vector3 operator +(Vector3 a, Vector3 b) { return new Vector3(a.x + b.x, a.y + b.y, a.z + b.z); }
		public static Vector3 operator -(Vector3 a, Vector3 b) { return new Vector3(a.x - b.x, a.y - b.y, a.z - b.z); }
		public static Vector3 operator -(Vector3 a) { return new Vector3(-a.x, -a.y, -a.z); }
		public static Vector3 operator *(Vector3 a, float d) { return new Vector3(a.x * d, a.y * d, a.z * d); }
		public static Vector3 operator *(float d, Vector3 a) { return new Vector3(a.x * d, a.y * d, a.z * d); }
		public static Vector3 operator /(Vector3 a, float d) { return new Vector3(a.x / d, a.y / d, a.z / d); }

		public static bool operator ==(Vector3 lhs, Vector3 rhs)
		{
			return (lhs - rhs).sqrMagnitude < kEpsilon * kEpsilon;
		}

		public static bool operator !=(Vector3 lhs, Vector3 rhs)
		{
			return !(lhs == rhs);
		}

		public static implicit operator Vector2(Vector3 v) { return new Vector2(v.x, v.y); }
		public static implicit operator Vector3(Vector2 v) { return new Vector3(v.x, v.y, 0f); }

		public bool Equals(Vector3 other)
		{
			return x == other.x && y == other.y && z == other.z;
		}

		public override bool Equals(object other)
		{
			return other is Vector3 && Equals((Vector3)other);
		}

		public override int GetHashCode()
		{
			return x.GetHashCode() ^ (y.GetHashCode() << 2) ^ (z.GetHashCode() >> 2);
		}

		public override string ToString()
		{
			return ToString("F2");
		}

		public string ToString(string format)
		{
			CultureInfo l_Culture = CultureInfo.InvariantCulture;
			return "(" + x.ToString(format, l_Culture) + ", " + y.ToString(format, l_Culture) + ", " + z.ToString(format, l_Culture) + ")";
		}
	}
}
