// Stand-in for Unity's Input: mouse, keys and touches set by the host (Input.Set...); down/up flags last one frame.
using System.Collections.Generic;

namespace UnityEngine
{
	public enum TouchPhase
	{
		Began = 0,
		Moved = 1,
		Stationary = 2,
		Ended = 3,
		Canceled = 4,
	}

	/// <summary>
	/// Empty in this stub, so every Touch's type stays the default value 0; Unity's TouchType has
	/// Direct, Indirect and Stylus.
	/// </summary>
	public enum TouchType
	{
	}

	public struct Touch
	{
		public int fingerId { get; set; }
		public Vector2 position { get; set; }
		public Vector2 deltaPosition { get; set; }
		public float deltaTime { get; set; }
		public int tapCount { get; set; }
		public TouchPhase phase { get; set; }
		public TouchType type { get; set; }
	}

	public static class Input
	{
		private static Vector3 s_MousePosition;
		private static readonly bool[] s_Mouse = new bool[3];
		private static readonly bool[] s_MouseDown = new bool[3];
		private static readonly bool[] s_MouseUp = new bool[3];
		private static readonly HashSet<KeyCode> s_Keys = new HashSet<KeyCode>();
		private static readonly HashSet<KeyCode> s_KeysDown = new HashSet<KeyCode>();
		private static readonly HashSet<KeyCode> s_KeysUp = new HashSet<KeyCode>();
		private static Touch[] s_Touches = new Touch[0];
		private static Vector2 s_ScrollDelta;

		public static Vector3 mousePosition
		{
			get { return s_MousePosition; }
		}

		public static int touchCount
		{
			get { return s_Touches.Length; }
		}

		public static Touch[] touches
		{
			get { return (Touch[])s_Touches.Clone(); }
		}

		public static Touch GetTouch(int index)
		{
			if (index < 0 || index >= s_Touches.Length)
			{
				throw new UnityException("Index out of bounds.");
			}
			return s_Touches[index];
		}

		public static bool GetMouseButton(int button)
		{
			return button >= 0 && button < 3 && s_Mouse[button];
		}

		public static bool GetMouseButtonDown(int button)
		{
			return button >= 0 && button < 3 && s_MouseDown[button];
		}

		public static bool GetMouseButtonUp(int button)
		{
			return button >= 0 && button < 3 && s_MouseUp[button];
		}

		public static bool GetKey(KeyCode key)
		{
			return s_Keys.Contains(key);
		}

		public static bool GetKeyDown(KeyCode key)
		{
			return s_KeysDown.Contains(key);
		}

		public static void SetMousePosition(Vector3 i_Position)
		{
			s_MousePosition = i_Position;
		}

		public static void SetMouseButton(int i_Button, bool i_Pressed)
		{
			if (s_Mouse[i_Button] == i_Pressed)
			{
				return;
			}
			s_Mouse[i_Button] = i_Pressed;
			if (i_Pressed)
			{
				s_MouseDown[i_Button] = true;
			}
			else
			{
				s_MouseUp[i_Button] = true;
			}
		}

		public static void SetKey(KeyCode i_Key, bool i_Pressed)
		{
			if (i_Pressed && s_Keys.Add(i_Key))
			{
				s_KeysDown.Add(i_Key);
			}
			else if (!i_Pressed && s_Keys.Remove(i_Key))
			{
				s_KeysUp.Add(i_Key);
			}
		}

		public static void SetTouches(Touch[] i_Touches)
		{
			s_Touches = i_Touches == null ? new Touch[0] : (Touch[])i_Touches.Clone();
		}

		// After each frame: down/up flags end; Began/Moved touches become Stationary, Ended/Canceled ones go.
		internal static void EndFrame()
		{
			for (int i = 0; i < 3; i++)
			{
				s_MouseDown[i] = false;
				s_MouseUp[i] = false;
			}
			s_KeysDown.Clear();
			s_KeysUp.Clear();
			s_ScrollDelta = Vector2.zero;
			List<Touch> remaining = new List<Touch>();
			foreach (Touch touch in s_Touches)
			{
				if (touch.phase == TouchPhase.Ended || touch.phase == TouchPhase.Canceled)
				{
					continue;
				}
				Touch next = touch;
				next.phase = TouchPhase.Stationary;
				next.deltaPosition = Vector2.zero;
				remaining.Add(next);
			}
			s_Touches = remaining.ToArray();
		}

		internal static void ResetStatics()
		{
			s_MousePosition = Vector3.zero;
			for (int i = 0; i < 3; i++)
			{
				s_Mouse[i] = false;
				s_MouseDown[i] = false;
				s_MouseUp[i] = false;
			}
			s_Keys.Clear();
			s_KeysDown.Clear();
			s_KeysUp.Clear();
			s_Touches = new Touch[0];
			s_ScrollDelta = Vector2.zero;
		}
	}
}
