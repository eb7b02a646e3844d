// The Nurture scene's root objects, as the scene file would hold them.
// The stable: four stalls 3 m apart along x (stall i at x = 3i), the horses facing +x, the camera looking along +z from
// 6 m (choosing a horse) or 3 m (caring for it) in front. On the 1920x1080 screen, in the stable the horse in front is
// around (960, 500) and the sky above the stalls around y = 950; in front of a horse its body is at (960, 480) and its
// basket at (1335, 290).
using System.Collections.Generic;
using System.Globalization;
using DaltaZo;
using UnityEngine;
using UnityEngine.EventSystems;
using ZenviTro;

public static partial class Scenes
{
	private static void BuildNurture()
	{
		AddGameplay();
		AddAudio("Nurture");
		new GameObject("EventSystem").AddComponent<EventSystem>();

		GameObject l_Rig = Object.Instantiate(Resources.Load<GameObject>("Nurture/StableCamera"));
		l_Rig.name = "StableCamera";
		GameObject l_Stall = Resources.Load<GameObject>("Nurture/Stall");

		GameObject l_ManagerObject = new GameObject("NurtureManager");
		l_ManagerObject.SetActive(false);
		NurtureManager l_Manager = l_ManagerObject.AddComponent<NurtureManager>();
		l_Manager.m_ScrollCamera = l_Rig.GetComponentInChildren<ScrollCamera>();
		for (int i = 0; i < 4; ++i)
		{
			GameObject l_Object = Object.Instantiate(l_Stall, new Vector3(3f * i, 0f, 0f), Quaternion.identity);
			l_Object.name = "Stall" + i;
			l_Manager.m_Stalls.Add(l_Object.GetComponent<HorseSpawner>());
		}
		l_Manager.m_FXDropItem = new ResourcesAsset { m_Path = "FX/DropItem" };
		l_Manager.m_FXItemEquip = new ResourcesAsset { m_Path = "FX/ItemEquip" };
		l_Manager.m_FXItemUnequip = new ResourcesAsset { m_Path = "FX/ItemUnequip" };
		l_Manager.m_FXChangeSkinColor = new ResourcesAsset { m_Path = "FX/ChangeSkinColor" };
		l_ManagerObject.SetActive(true);

		// The game opens its window through the LoadingWindow, which loads the scene again once the kept managers have
		// started; from the landscaping mode the LoadingWindow is already there.
		if (Object.FindObjectOfType<LoadingWindow>() == null && Object.FindObjectOfType<NurturingWindow>() == null)
		{
			LoadingWindow.m_NextScene = SceneID.ID.Nurture;
			LoadingWindow.m_NextWindow = WindowID.ID.NurturingWindow;
			WindowManager.Instance.AddWindow(WindowID.ID.LoadingWindow);
		}
	}

	// What the tree shows of a skinned mesh: the bones it is bound to, and the colours of its materials (a horse's coat with
	// its decal, its mane).
	public static string Look(SkinnedMeshRenderer i_Skin)
	{
		string Colour(Color i_Colour)
		{
			return string.Format(CultureInfo.InvariantCulture, "({0:0.##}, {1:0.##}, {2:0.##})", i_Colour.r, i_Colour.g, i_Colour.b);
		}
		List<string> l_Parts = new List<string>();
		if (i_Skin.bones.Length > 0)
		{
			l_Parts.Add("on " + string.Join(" ", System.Array.ConvertAll(i_Skin.bones, b => b.name)));
		}
		foreach (Material l_Material in i_Skin.sharedMaterials)
		{
			if (l_Material.HasProperty("_Color"))
			{
				l_Parts.Add(l_Material.name + " " + Colour(l_Material.GetColor("_Color")) + (l_Material.HasProperty("_DecalColor") ? " decal " + Colour(l_Material.GetColor("_DecalColor")) : ""));
			}
		}
		return l_Parts.Count > 0 ? string.Join(", ", l_Parts) : null;
	}
}
