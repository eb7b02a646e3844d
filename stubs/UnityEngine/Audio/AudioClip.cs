// Stand-in for Unity's AudioClip: a silent clip of a given length (1 s unless its JSON gives "length").
namespace UnityEngine
{
	public class AudioClip : Object
	{
		[SerializeField]
		private float m_Length = 1f;
		[SerializeField]
		private int m_Frequency = 44100;
		[SerializeField]
		private int m_Channels = 2;

		// Settable here (read-only in Unity) so a clip's JSON can give its length.
		public float length
		{
			get { return m_Length; }
			set { m_Length = value; }
		}

		public int frequency
		{
			get { return m_Frequency; }
		}

		public int channels
		{
			get { return m_Channels; }
		}

		public int samples
		{
			get { return (int)(m_Length * m_Frequency); }
		}
	}
}
