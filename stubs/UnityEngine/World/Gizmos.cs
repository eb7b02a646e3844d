// Stand-in for Unity's immediate drawing (GL, Gizmos, GUILayout): nothing is drawn; state is kept where it is read back.
namespace UnityEngine
{
	public static class GL
	{
		public const int LINES = 1;

		public static void PushMatrix()
		{
		}

		public static void PopMatrix()
		{
		}

		public static void MultMatrix(Matrix4x4 m)
		{
		}

		public static void Begin(int mode)
		{
		}

		public static void End()
		{
		}

		public static void Color(Color c)
		{
		}

		public static void Vertex(Vector3 v)
		{
		}
	}

	public static class Gizmos
	{
		public static Color color { get; set; } = UnityEngine.Color.white;
		public static Matrix4x4 matrix { get; set; } = Matrix4x4.identity;

		public static void DrawWireCube(Vector3 center, Vector3 size)
		{
		}

		public static void DrawSphere(Vector3 center, float radius)
		{
		}

		public static void DrawRay(Vector3 from, Vector3 direction)
		{
		}
	}

	public static class GUILayout
	{
		/// <summary>
		/// Always false in this stub, unlike Unity, which returns true on the frame the button is
		/// clicked.
		/// </summary>
		public static bool Button(string text, params GUILayoutOption[] options)
		{
			return false;
		}
	}

	public sealed class GUILayoutOption
	{
	}
}
