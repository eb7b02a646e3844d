// Stand-in for Unity's AnimatorStateInfo: what the Animator reports about its current or next state (all zero when none).
namespace UnityEngine
{
	/// <summary>
	/// Unity's AnimatorStateInfo also has shortNameHash, tagHash, speedMultiplier and IsTag; this
	/// stub exposes none of them.
	/// </summary>
	public struct AnimatorStateInfo
	{
		private int m_FullPathHash;
		private int m_ShortNameHash;
		private int m_TagHash;
		private float m_NormalizedTime;
		private float m_Length;
		private float m_Speed;
		private float m_SpeedMultiplier;
		private bool m_Loop;

		internal AnimatorStateInfo(int i_FullPathHash, int i_ShortNameHash, int i_TagHash, float i_NormalizedTime, float i_Length, float i_Speed, float i_SpeedMultiplier, bool i_Loop)
		{
			m_FullPathHash = i_FullPathHash;
			m_ShortNameHash = i_ShortNameHash;
			m_TagHash = i_TagHash;
			m_NormalizedTime = i_NormalizedTime;
			m_Length = i_Length;
			m_Speed = i_Speed;
			m_SpeedMultiplier = i_SpeedMultiplier;
			m_Loop = i_Loop;
		}

		public int fullPathHash
		{
			get { return m_FullPathHash; }
		}

		public float normalizedTime
		{
			get { return m_NormalizedTime; }
		}

		public float length
		{
			get { return m_Length; }
		}

		public float speed
		{
			get { return m_Speed; }
		}

		public bool loop
		{
			get { return m_Loop; }
		}

		public bool IsName(string name)
		{
			int hash = Animator.StringToHash(name);
			return m_FullPathHash != 0 && (hash == m_FullPathHash || hash == m_ShortNameHash);
		}
	}
}
