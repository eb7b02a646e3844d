// Stand-in for Unity's Matrix4x4: a 4x4 float matrix (mRowColumn fields, column-major index), TRS, inverse, point transforms.
using System;
using System.Globalization;

namespace UnityEngine
{
	[Serializable]
	public struct Matrix4x4 : IEquatable<Matrix4x4>
	{
		public float m00, m10, m20, m30;
		public float m01, m11, m21, m31;
		public float m02, m12, m22, m32;
		public float m03, m13, m23, m33;

		public Matrix4x4(Vector4 column0, Vector4 column1, Vector4 column2, Vector4 column3)
		{
			m00 = column0.x; m10 = column0.y; m20 = column0.z; m30 = column0.w;
			m01 = column1.x; m11 = column1.y; m21 = column1.z; m31 = column1.w;
			m02 = column2.x; m12 = column2.y; m22 = column2.z; m32 = column2.w;
			m03 = column3.x; m13 = column3.y; m23 = column3.z; m33 = column3.w;
		}

		public float this[int row, int column]
		{
			get { return this[row + column * 4]; }
			set { this[row + column * 4] = value; }
		}

		public float this[int index]
		{
			get
			{
				switch (index)
				{
					case 0: return m00;
					case 1: return m10;
					case 2: return m20;
					case 3: return m30;
					case 4: return m01;
					case 5: return m11;
					case 6: return m21;
					case 7: return m31;
					case 8: return m02;
					case 9: return m12;
					case 10: return m22;
					case 11: return m32;
					case 12: return m03;
					case 13: return m13;
					case 14: return m23;
					case 15: return m33;
					default: throw new IndexOutOfRangeException("Invalid matrix index!");
				}
			}
			set
			{
				switch (index)
				{
					case 0: m00 = value; break;
					case 1: m10 = value; break;
					case 2: m20 = value; break;
					case 3: m30 = value; break;
					case 4: m01 = value; break;
					case 5: m11 = value; break;
					case 6: m21 = value; break;
					case 7: m31 = value; break;
					case 8: m02 = value; break;
					case 9: m12 = value; break;
					case 10: m22 = value; break;
					case 11: m32 = value; break;
					case 12: m03 = value; break;
					case 13: m13 = value; break;
					case 14: m23 = value; break;
					case 15: m33 = value; break;
					default: throw new IndexOutOfRangeException("Invalid matrix index!");
				}
			}
		}

		public static Matrix4x4 zero { get { return new Matrix4x4(); } }

		public static Matrix4x4 identity
		{
			get
			{
				Matrix4x4 l_M = new Matrix4x4();
				l_M.m00 = 1f;
				l_M.m11 = 1f;
				l_M.m22 = 1f;
				l_M.m33 = 1f;
				return l_M;
			}
		}

		public Matrix4x4 inverse { get { return Inverse(this); } }

		public Vector4 GetColumn(int index)
		{
			return new Vector4(this[0, index], this[1, index], this[2, index], this[3, index]);
		}

		public Vector3 MultiplyPoint3x4(Vector3 point)
		{
			return new Vector3(
				m00 * point.x + m01 * point.y + m02 * point.z + m03,
				m10 * point.x + m11 * point.y + m12 * point.z + m13,
				m20 * point.x + m21 * point.y + m22 * point.z + m23);
		}

		public Vector3 MultiplyVector(Vector3 vector)
		{
			return new Vector3(
				m00 * vector.x + m01 * vector.y + m02 * vector.z,
				m10 * vector.x + m11 * vector.y + m12 * vector.z,
				m20 * vector.x + m21 * vector.y + m22 * vector.z);
		}

		public static Matrix4x4 Scale(Vector3 vector)
		{
			Matrix4x4 l_M = identity;
			l_M.m00 = vector.x;
			l_M.m11 = vector.y;
			l_M.m22 = vector.z;
			return l_M;
		}

		public static Matrix4x4 TRS(Vector3 pos, Quaternion q, Vector3 s)
		{
			Vector3 l_Right = q * Vector3.right;
			Vector3 l_Up = q * Vector3.up;
			Vector3 l_Forward = q * Vector3.forward;
			Matrix4x4 l_M = new Matrix4x4();
			l_M.m00 = l_Right.x * s.x; l_M.m01 = l_Up.x * s.y; l_M.m02 = l_Forward.x * s.z; l_M.m03 = pos.x;
			l_M.m10 = l_Right.y * s.x; l_M.m11 = l_Up.y * s.y; l_M.m12 = l_Forward.y * s.z; l_M.m13 = pos.y;
			l_M.m20 = l_Right.z * s.x; l_M.m21 = l_Up.z * s.y; l_M.m22 = l_Forward.z * s.z; l_M.m23 = pos.z;
			l_M.m33 = 1f;
			return l_M;
		}

		public static Matrix4x4 Inverse(Matrix4x4 m)
		{
			// Gauss-Jordan elimination with partial pivoting; a singular matrix gives zero, as Unity does.
			double[,] l_A = new double[4, 8];
			for (int l_Row = 0; l_Row < 4; l_Row++)
			{
				for (int l_Col = 0; l_Col < 4; l_Col++)
				{
					l_A[l_Row, l_Col] = m[l_Row, l_Col];
				}
				l_A[l_Row, l_Row + 4] = 1.0;
			}
			for (int l_Col = 0; l_Col < 4; l_Col++)
			{
				int l_Pivot = l_Col;
				for (int l_Row = l_Col + 1; l_Row < 4; l_Row++)
				{
					if (Math.Abs(l_A[l_Row, l_Col]) > Math.Abs(l_A[l_Pivot, l_Col]))
					{
						l_Pivot = l_Row;
					}
				}
				if (Math.Abs(l_A[l_Pivot, l_Col]) < 1e-12)
				{
					return zero;
				}
				if (l_Pivot != l_Col)
				{
					for (int k = 0; k < 8; k++)
					{
						double l_Tmp = l_A[l_Col, k];
						l_A[l_Col, k] = l_A[l_Pivot, k];
						l_A[l_Pivot, k] = l_Tmp;
					}
				}
				double l_Div = l_A[l_Col, l_Col];
				for (int k = 0; k < 8; k++)
				{
					l_A[l_Col, k] /= l_Div;
				}
				for (int l_Row = 0; l_Row < 4; l_Row++)
				{
					if (l_Row != l_Col)
					{
						double l_Factor = l_A[l_Row, l_Col];
						if (l_Factor != 0.0)
						{
							for (int k = 0; k < 8; k++)
							{
								l_A[l_Row, k] -= l_Factor * l_A[l_Col, k];
							}
						}
					}
				}
			}
			Matrix4x4 l_Result = new Matrix4x4();
			for (int l_Row = 0; l_Row < 4; l_Row++)
			{
				for (int l_Col = 0; l_Col < 4; l_Col++)
				{
					l_Result[l_Row, l_Col] = (float)l_A[l_Row, l_Col + 4];
				}
			}
			return l_Result;
		}

		public static Matrix4x4 Perspective(float fov, float aspect, float zNear, float zFar)
		{
			// OpenGL-style projection as Unity's Camera.projectionMatrix (camera looks down -z in view space).
			float l_Cot = 1f / (float)Math.Tan(fov * Mathf.Deg2Rad * 0.5f);
			float l_Depth = zNear - zFar;
			Matrix4x4 l_M = new Matrix4x4();
			l_M.m00 = l_Cot / aspect;
			l_M.m11 = l_Cot;
			l_M.m22 = (zFar + zNear) / l_Depth;
			l_M.m23 = 2f * zFar * zNear / l_Depth;
			l_M.m32 = -1f;
			return l_M;
		}

		public static Matrix4x4 operator *(Matrix4x4 lhs, Matrix4x4 rhs)
		{
			Matrix4x4 l_M = new Matrix4x4();
			for (int l_Row = 0; l_Row < 4; l_Row++)
			{
				for (int l_Col = 0; l_Col < 4; l_Col++)
				{
					l_M[l_Row, l_Col] = lhs[l_Row, 0] * rhs[0, l_Col] + lhs[l_Row, 1] * rhs[1, l_Col] + lhs[l_Row, 2] * rhs[2, l_Col] + lhs[l_Row, 3] * rhs[3, l_Col];
				}
			}
			return l_M;
		}

		public static Vector4 operator *(Matrix4x4 lhs, Vector4 vector)
		{
			return new Vector4(
				lhs.m00 * vector.x + lhs.m01 * vector.y + lhs.m02 * vector.z + lhs.m03 * vector.w,
				lhs.m10 * vector.x + lhs.m11 * vector.y + lhs.m12 * vector.z + lhs.m13 * vector.w,
				lhs.m20 * vector.x + lhs.m21 * vector.y + lhs.m22 * vector.z + lhs.m23 * vector.w,
				lhs.m30 * vector.x + lhs.m31 * vector.y + lhs.m32 * vector.z + lhs.m33 * vector.w);
		}

		/// <summary>
		/// Exact comparison of all 16 floats; Unity compares column by column with Vector4 ==,
		/// which counts two columns as equal when their difference is shorter than 1e-5.
		/// </summary>
		public static bool operator ==(Matrix4x4 lhs, Matrix4x4 rhs)
		{
			return lhs.Equals(rhs);
		}

		public static bool operator !=(Matrix4x4 lhs, Matrix4x4 rhs)
		{
			return !lhs.Equals(rhs);
		}

		public bool Equals(Matrix4x4 other)
		{
			for (int i = 0; i < 16; i++)
			{
				if (this[i] != other[i])
				{
					return false;
				}
			}
			return true;
		}

		public override bool Equals(object other)
		{
			return other is Matrix4x4 && Equals((Matrix4x4)other);
		}

		public override int GetHashCode()
		{
			return GetColumn(0).GetHashCode() ^ (GetColumn(1).GetHashCode() << 2) ^ (GetColumn(2).GetHashCode() >> 2) ^ (GetColumn(3).GetHashCode() >> 1);
		}

		public override string ToString()
		{
			CultureInfo l_Culture = CultureInfo.InvariantCulture;
			string l_Text = "";
			for (int l_Row = 0; l_Row < 4; l_Row++)
			{
				l_Text += this[l_Row, 0].ToString("F5", l_Culture) + "\t" + this[l_Row, 1].ToString("F5", l_Culture) + "\t" + this[l_Row, 2].ToString("F5", l_Culture) + "\t" + this[l_Row, 3].ToString("F5", l_Culture) + "\n";
			}
			return l_Text;
		}
	}
}
