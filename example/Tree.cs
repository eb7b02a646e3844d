// The `tree` command: the hierarchy with each object's active flag and what a player would see of its components.
using System;
using System.Globalization;
using System.Text;
using TMPro;
using UnityEngine;
using UnityEngine.Audio;
using UnityEngine.UI;

public static class Tree
{
	/// <summary>
	/// Without a root, every parentless object is printed, inactive ones included because
	/// FindObjectsOfType is passed true.
	/// </summary>
	public static void Print(GameObject i_Root)
	{
		if (i_Root != null)
		{
			Print(i_Root.transform, 0);
			return;
		}
		foreach (Transform l_Transform in UnityEngine.Object.FindObjectsOfType<Transform>(true))
		{
			if (l_Transform.parent == null)
			{
				Print(l_Transform, 0);
			}
		}
	}

	private static void Print(Transform i_Transform, int i_Depth)
	{
		StringBuilder l_Line = new StringBuilder();
		// Two spaces of indent per depth. '+' or '-' shows the object's own active flag, not
		// whether it is active in the hierarchy.
		l_Line.Append(' ', i_Depth * 2).Append(i_Transform.gameObject.activeSelf ? "+ " : "- ").Append(i_Transform.name);
		foreach (Component l_Component in i_Transform.GetComponents<Component>())
		{
			// Every component that yields a state is appended in brackets on the object's line, in
			// component order.
			string l_State = State(l_Component);
			if (l_State != null)
			{
				l_Line.Append("  [").Append(l_State).Append(']');
			}
		}
		Console.WriteLine(l_Line.ToString());
		for (int i = 0; i < i_Transform.childCount; ++i)
		{
			Print(i_Transform.GetChild(i), i_Depth + 1);
		}
	}

	private static string State(Component i_Component)
	{
		// The first matching case wins. An enabled SkinnedMeshRenderer is caught before the
		// general Renderer case, while a disabled one falls through to it and prints "hidden".
		switch (i_Component)
		{
			case Text l_Text:
				return "text \"" + l_Text.text + "\"";
			case TMP_Text l_Text:
				return "text \"" + l_Text.text + "\"";
			case Toggle l_Toggle:
				return "toggle " + (l_Toggle.isOn ? "on" : "off");
			case EventToggle l_Toggle:
				return "toggle " + (l_Toggle.toggled ? "on" : "off");
			case Image l_Image:
				// Alpha is shown only below 1. An image with no sprite and full alpha yields null
				// and shows nothing.
				string l_Alpha = l_Image.color.a < 1f ? string.Format(CultureInfo.InvariantCulture, "alpha {0:0.##}", l_Image.color.a) : null;
				return l_Image.sprite != null ? "sprite " + l_Image.sprite.name + (l_Alpha != null ? " " + l_Alpha : "") : l_Alpha;
			case GridController l_Grid:
				return Scenes.LandscapingMap(l_Grid);
			case SkinnedMeshRenderer l_Skin when l_Skin.enabled:
				return Scenes.Look(l_Skin);
			case Renderer l_Renderer:
				return l_Renderer.enabled ? null : "hidden";
			case Slider l_Slider:
				return "slider " + l_Slider.value.ToString("0.##", CultureInfo.InvariantCulture);
			case AudioSource l_Source:
				// Only a source that is playing with a clip is described.
				if (!l_Source.isPlaying || l_Source.clip == null)
				{
					return null;
				}
				AudioMixerGroup l_Group = l_Source.outputAudioMixerGroup;
				// A mixer group at -80 dB or lower is marked muted.
				return string.Format(CultureInfo.InvariantCulture, "playing {0} vol {1:0.##} pitch {2:0.##} at {3:0.##}s{4}{5}",
					l_Source.clip.name, l_Source.volume, l_Source.pitch, l_Source.time, l_Group != null ? " to " + l_Group.name : "",
					l_Group != null && l_Group.volumeDecibels <= -80f ? " (muted)" : "");
			default:
				// Every other component goes to LandscapingState, which returns null for the ones
				// it does not describe.
				return Scenes.LandscapingState(i_Component);
		}
	}
}
