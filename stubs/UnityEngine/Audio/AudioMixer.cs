// Stand-in for Unity's AudioMixer, AudioMixerGroup and AudioMixerSnapshot: the mixer keeps the exposed parameters its JSON
// lists ("parameters":{"volume":0}), knows its snapshots ("snapshots":["Main"]) and groups ("groups":["Master","Music"]), and which
// exposed parameter is a group's volume ("groupVolumes":{"Music":"MusicVolume"}).
using System.Collections.Generic;
using System.Text.Json;

namespace UnityEngine.Audio
{
	public class AudioMixer : Object
	{
		public string parameters;
		public string groupVolumes;
		public List<string> snapshots = new List<string> { "Snapshot" };
		public List<string> groups = new List<string> { "Master" };

		private Dictionary<string, float> m_Initial;
		private Dictionary<string, string> m_GroupVolumes;
		private Dictionary<string, float> m_Values;
		private readonly Dictionary<string, AudioMixerSnapshot> m_Snapshots = new Dictionary<string, AudioMixerSnapshot>();
		internal AudioMixerSnapshot CurrentSnapshot;

		// The exposed parameters, read from the JSON object the asset gives as "parameters" (the loader hands it over as text).
		private Dictionary<string, float> Initial
		{
			get
			{
				if (m_Initial == null)
				{
					m_Initial = new Dictionary<string, float>();
					if (!string.IsNullOrEmpty(parameters))
					{
						using (JsonDocument document = JsonDocument.Parse(parameters))
						{
							foreach (JsonProperty property in document.RootElement.EnumerateObject())
							{
								m_Initial[property.Name] = property.Value.GetSingle();
							}
						}
					}
				}
				return m_Initial;
			}
		}

		private Dictionary<string, float> Values
		{
			get
			{
				if (m_Values == null)
				{
					m_Values = new Dictionary<string, float>(Initial);
				}
				return m_Values;
			}
		}

		// The level in dB of the group's volume parameter; 0 when the group has none.
		internal float GroupVolume(string i_Group)
		{
			if (m_GroupVolumes == null)
			{
				m_GroupVolumes = new Dictionary<string, string>();
				if (!string.IsNullOrEmpty(groupVolumes))
				{
					using (JsonDocument document = JsonDocument.Parse(groupVolumes))
					{
						foreach (JsonProperty property in document.RootElement.EnumerateObject())
						{
							m_GroupVolumes[property.Name] = property.Value.GetString();
						}
					}
				}
			}
			return m_GroupVolumes.TryGetValue(i_Group, out string parameter) && Values.TryGetValue(parameter, out float value) ? value : 0f;
		}

		public bool SetFloat(string name, float value)
		{
			if (name == null || !Values.ContainsKey(name))
			{
				return false;
			}
			Values[name] = value;
			return true;
		}

		public bool GetFloat(string name, out float value)
		{
			value = 0f;
			return name != null && Values.TryGetValue(name, out value);
		}

		public AudioMixerSnapshot FindSnapshot(string name)
		{
			if (snapshots == null || !snapshots.Contains(name))
			{
				return null;
			}
			if (!m_Snapshots.TryGetValue(name, out AudioMixerSnapshot snapshot))
			{
				snapshot = new AudioMixerSnapshot();
				snapshot.name = name;
				snapshot.Mixer = this;
				m_Snapshots[name] = snapshot;
			}
			return snapshot;
		}
	}

	// A group asset's JSON names its mixer: {"m_AudioMixer": "Audio/Master"}.
	public class AudioMixerGroup : Object
	{
		[SerializeField]
		private AudioMixer m_AudioMixer;

		public AudioMixer audioMixer
		{
			get { return m_AudioMixer; }
			internal set { m_AudioMixer = value; }
		}

		// Stand-in only (for the host's view): the group's volume in dB, as its mixer's volume parameter for it holds.
		public float volumeDecibels
		{
			get { return m_AudioMixer != null ? m_AudioMixer.GroupVolume(name) : 0f; }
		}
	}

	public class AudioMixerSnapshot : Object
	{
		internal AudioMixer Mixer;

		public AudioMixer audioMixer
		{
			get { return Mixer; }
		}

		public void TransitionTo(float timeToReach)
		{
			if (Mixer != null)
			{
				Mixer.CurrentSnapshot = this;
			}
		}
	}
}
