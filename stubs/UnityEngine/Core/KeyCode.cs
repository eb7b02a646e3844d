// Stand-in for Unity's KeyCode: the keys (Unity's values).
namespace UnityEngine
{
	public enum KeyCode
	{
		None = 0,
		Clear = 12,
		Pause = 19,
		Escape = 27,
		Space = 32,
		A = 97,
		B = 98,
		D = 100,
		K = 107,
		N = 110,
		O = 111,
		T = 116,
		X = 120,
		Y = 121,
		Z = 122,
		Delete = 127,
		Insert = 277,
		End = 279,
		F2 = 283,
		F3 = 284,
		F5 = 286,
	}
}
