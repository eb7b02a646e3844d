// The GameplayManager object that each scene holds, with its inspector fields (progression and save; kept on load, made
// by the first scene).
using System.Collections.Generic;
using UnityEngine;

public static partial class Scenes
{
	public static void AddGameplay()
	{
		if (GameplayManager.Exists())
		{
			return;
		}
		GameObject l_Object = new GameObject("GameplayManager");
		l_Object.SetActive(false);
		GameplayManager l_Manager = l_Object.AddComponent<GameplayManager>();
		l_Manager.m_IcoNew = new ResourcesAsset { m_Path = "UI/IcoNew" };
		l_Manager.m_SharedMaterials = new Material[0];
		l_Manager.m_HorseOrder = new List<HorseType> { HorseType.Jumper, HorseType.Bella, HorseType.Sparky, HorseType.Lucy };
		l_Object.SetActive(true);
	}
}
