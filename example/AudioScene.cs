// The audio objects a scene holds: the AudioManager with the master mixer's volume parameters and the player's options
// (both kept on load, made by the first scene), and one AudioHandler a bank (Resources/Audio/Banks/<AudioBankID>): the
// bank registers with the AudioManager while its scene lasts. And the host's `sound` command.
using System;
using System.Globalization;
using RenneVan;
using UnityEngine;

public static partial class Scenes
{
	/// <summary>
	/// Adds the audio objects a scene needs: the shared manager and options the first time, then
	/// one handler per bank of this scene.
	/// </summary>
	internal static void AddAudio(string i_Scene)
	{
		if (!AudioManager.Exists())
		{
			GameObject l_Object = new GameObject("AudioManager");
			// Built inactive so the parameter names are set before the AudioManager's Awake runs,
			// which Unity defers until the object is first activated.
			l_Object.SetActive(false);
			AudioManager l_Manager = l_Object.AddComponent<AudioManager>();
			l_Manager.m_MusicVolumeParameter = "MusicVolume";
			l_Manager.m_SFXVolumeParameter = "SFXVolume";
			l_Object.SetActive(true);
			new GameObject("OptionsManager").AddComponent<OptionsManager>();
		}
		// Only the scene named exactly "Landscaping" gets the Global, Landscaping and Music banks;
		// every other scene gets Global and Nurture.
		AudioBankID[] l_Banks = i_Scene == "Landscaping" ? new[] { AudioBankID.Global, AudioBankID.Landscaping, AudioBankID.Music } : new[] { AudioBankID.Global, AudioBankID.Nurture };
		foreach (AudioBankID l_Bank in l_Banks)
		{
			GameObject l_Object = new GameObject("AudioHandler " + l_Bank);
			// Inactive for the same reason: m_Resource must be set before the handler's Awake.
			l_Object.SetActive(false);
			l_Object.AddComponent<AudioHandler>().m_Resource = new ResourcesAsset { m_Path = "Audio/Banks/" + l_Bank };
			l_Object.SetActive(true);
		}
	}

	// `sound play|at|stop|pause|ask ID [S|PATH]`: the AudioManager's calls by the id's name, as the game makes them (play
	// following the object at PATH, at: from S seconds); ask prints whether it plays and loops.
	internal static void Sound(string i_Action, string i_ID, string i_Arg)
	{
		AudioManager l_Audio = AudioManager.Instance;
		switch (i_Action)
		{
			case "play":
				l_Audio.Play(i_ID, i_Arg.Length > 0 ? Program.Find(i_Arg).transform : null);
				break;
			case "at":
				// Invariant culture, so "0.5" parses the same on any locale.
				l_Audio.PlayAtTime(i_ID, null, float.Parse(i_Arg, CultureInfo.InvariantCulture));
				break;
			case "stop":
				l_Audio.Stop(i_ID);
				break;
			case "pause":
				l_Audio.Pause(i_ID);
				break;
			// volume and mute take a bank name instead of an event id; Enum.Parse throws on a name
			// AudioBankID lacks.
			case "volume":
				l_Audio.SetVolumeBank((AudioBankID)Enum.Parse(typeof(AudioBankID), i_ID), float.Parse(i_Arg, CultureInfo.InvariantCulture));
				break;
			case "mute":
				l_Audio.MuteBank((AudioBankID)Enum.Parse(typeof(AudioBankID), i_ID), i_Arg == "on");
				break;
			default:
				Console.WriteLine(i_ID + (l_Audio.IsPlaying(i_ID) ? " playing" : " not playing") + (l_Audio.IsLooping(i_ID) ? ", looping" : ""));
				break;
		}
	}
}
