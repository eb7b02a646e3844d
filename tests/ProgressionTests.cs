using System.IO;
using TMPro;
using UnityEngine;
using UnityEngine.UI;
using Xunit;
using DaltaZo;
using ZenviTro;

// Progression and save: experience and levels, level-up rewards, inventory and unlocks, new game and continue, max level.
public class ProgressionTests : GameTest
{
	private GameplayManager m_Gameplay;

	// The nurture scene's manager and, in its window, the level bar as the window prefab holds it.
	private LevelBar StartNurture()
	{
		Scenes.AddGameplay();
		new GameObject("NurtureManager").AddComponent<NurtureManager>();
		Wait(0.1f);
		m_Gameplay = GameplayManager.Instance;
		GameObject l_Object = new GameObject("LevelBar");
		l_Object.SetActive(false);
		LevelBar l_Bar = l_Object.AddComponent<LevelBar>();
		l_Bar.m_Level = new GameObject("Level").AddComponent<TextMeshProUGUI>();
		l_Bar.m_Bar = new GameObject("Bar").AddComponent<Image>();
		l_Bar.m_AnimatorFX = l_Object.AddComponent<Animator>();
		l_Bar.m_FXTip = new GameObject("Tip");
		l_Bar.m_LevelUpTrigger = "LevelUp";
		l_Bar.m_ExpGainTrigger = "Gain";
		l_Object.SetActive(true);
		return l_Bar;
	}

	private CollectibleData Item(string i_ID)
	{
		return m_Gameplay.FoodDatas.GetData(i_ID) ?? m_Gameplay.DecorDatas.GetData(i_ID) ?? m_Gameplay.ObstacleDatas.GetData(i_ID)
			?? m_Gameplay.BrushDatas.GetData(i_ID) ?? m_Gameplay.FashionDatas.GetData(i_ID);
	}

	private static LevelUpPopup Popup()
	{
		return (LevelUpPopup)WindowManager.Instance.GetWindow(WindowID.ID.LevelUpPopup);
	}

	[Fact]
	public void ExperienceFillsTheBarAndReachesTheNextLevel()
	{
		LevelBar l_Bar = StartNurture();
		Assert.Equal("1", l_Bar.m_Level.text);
		Assert.Equal(245f, l_Bar.m_Bar.rectTransform.sizeDelta.x);
		m_Gameplay.GainExperience(30);
		Wait(2f);
		Assert.Equal(245f + 0.6f * (512f - 245f), l_Bar.m_Bar.rectTransform.sizeDelta.x, 1);
		Assert.Null(Popup());
		m_Gameplay.GainExperience(30);
		Wait(3f);
		Assert.Equal(2, m_Gameplay.GetCurrentLevelNurturing());
		Assert.Equal("2", l_Bar.m_Level.text);
		Assert.NotNull(Popup());
	}

	[Fact]
	public void LevelUpPopupShowsAndGivesTheLevelsRewards()
	{
		LevelBar l_Bar = StartNurture();
		m_Gameplay.GainExperience(50);
		Wait(3f);
		LevelUpPopup l_Popup = Popup();
		Assert.Equal("Level up!", l_Popup.m_TitleText.text);
		Assert.Equal("2", l_Popup.m_NurturingLevelText.text);
		Assert.Equal("x2", l_Popup.m_Panels[0].m_Count.text);
		Assert.Equal("x1", l_Popup.m_Panels[1].m_Count.text);
		Assert.Equal(7, m_Gameplay.GetItemCount(Item("Flowers")));
		Assert.True(m_Gameplay.IsItemUnlocked(Item("Jump_Water")));
		Assert.True(m_Gameplay.HasNotificationOfType("Obstacle"));
		UnityEngine.EventSystems.EventSystem.Click(l_Popup.m_Collect);
		Wait(1f);
		Assert.Null(Popup());
		Assert.True(TutorialManager.Instance.IsTutorialComplete(TutorialId.LEVEL_UP));
	}

	[Fact]
	public void ClickingTheLevelShowsTheNextLevelWithoutGivingIt()
	{
		LevelBar l_Bar = StartNurture();
		GameObject l_Icon = new GameObject("Icon");
		l_Icon.transform.SetParent(l_Bar.transform);
		EventButton l_Button = l_Icon.AddComponent<EventButton>();
		l_Button.m_Target = l_Bar.gameObject;
		l_Button.m_Method = "OnClickLevelIcon";
		UnityEngine.EventSystems.EventSystem.Click(l_Icon);
		LevelUpPopup l_Popup = Popup();
		Assert.Equal("Horse level", l_Popup.m_TitleText.text);
		Assert.True(l_Popup.m_Back.activeSelf);
		Assert.False(l_Popup.m_Collect.activeSelf);
		Assert.Equal("x2", l_Popup.m_Panels[0].m_Count.text);
		Assert.Equal(5, m_Gameplay.GetItemCount(Item("Flowers")));
		Assert.False(m_Gameplay.IsItemUnlocked(Item("Jump_Water")));
		UnityEngine.EventSystems.EventSystem.Click(l_Popup.m_Back);
		Wait(1f);
		Assert.Null(Popup());
		Assert.False(TutorialManager.Instance.IsTutorialComplete(TutorialId.LEVEL_UP));
	}

	[Fact]
	public void InventoryCountsUnlocksAndNotifications()
	{
		StartNurture();
		CollectibleData l_Apple = Item("Apple"), l_Hay = Item("Hay");
		m_Gameplay.ChangeItemCount(l_Apple, 200);
		Assert.Equal(99, m_Gameplay.GetItemCount(l_Apple));
		Assert.False(m_Gameplay.IsItemUnlocked(l_Hay));
		Assert.Equal(2, m_Gameplay.LevelUnlocked(l_Hay));
		m_Gameplay.ChangeItemCount(l_Hay, 1);
		Assert.True(m_Gameplay.IsItemUnlocked(l_Hay));
		Assert.Equal(0, m_Gameplay.LevelUnlocked(l_Hay));
		Assert.False(m_Gameplay.AllFoodConsumed());
		foreach (FoodDatas.Data l_Food in m_Gameplay.FoodDatas.m_Items)
		{
			m_Gameplay.ChangeItemCount(l_Food, -500);
			Assert.Equal(0, m_Gameplay.GetItemCount(l_Food));
		}
		Assert.True(m_Gameplay.AllFoodConsumed());
		int l_Fashion = 0, l_Brushes = 0, l_Horses = 0;
		m_Gameplay.m_OnUnlockFashion += i_Scroll => l_Fashion++;
		m_Gameplay.m_OnUnlockGroomingTools += i_Scroll => l_Brushes++;
		m_Gameplay.m_OnUnlockHorse += () => l_Horses++;
		m_Gameplay.UnlockObject(Item("Head_Hat"));
		m_Gameplay.UnlockObject(Item("Comb"));
		Assert.True(m_Gameplay.IsItemUnlocked(Item("Head_Hat")) && m_Gameplay.IsItemUnlocked(Item("Comb")));
		Assert.Equal(4, m_Gameplay.m_HorseUnlockLevel[(int)HorseType.Sparky]);
		m_Gameplay.UnlockHorse(2);
		Assert.Equal(0, m_Gameplay.m_HorseUnlockLevel[(int)HorseType.Sparky]);
		Assert.Equal(new[] { 1, 1, 1 }, new[] { l_Fashion, l_Brushes, l_Horses });
		m_Gameplay.AddNotification("Comb", "Brush");
		Assert.True(m_Gameplay.HasNotificationOfType("Brush"));
		Assert.True(m_Gameplay.RemoveNewNotification("Comb"));
		Assert.False(m_Gameplay.HasNotificationOfType("Brush"));
		Assert.False(m_Gameplay.RemoveNewNotification("Comb"));
	}

	[Fact]
	public void NewGameStartsFromTheDataAndContinuesFromTheSave()
	{
		LevelBar l_Bar = StartNurture();
		Assert.Equal(5, m_Gameplay.GetItemCount(Item("Apple")));
		Assert.Equal(0, m_Gameplay.GetItemCount(Item("CarrotPatch")));
		Assert.Equal(3, m_Gameplay.LevelUnlocked(Item("CarrotPatch")));
		Assert.Equal(3, m_Gameplay.LevelUnlocked(Item("Head_Hat")));
		Assert.Equal(7, m_Gameplay.m_HorseUnlockLevel[(int)HorseType.Lucy]);
		m_Gameplay.GainExperience(60);
		Wait(3f);
		UnityEngine.EventSystems.EventSystem.Click(Popup().m_Collect);
		Wait(1f);
		m_Gameplay.ChangeItemCount(Item("Apple"), -2);
		m_Gameplay.m_Fashion[1].m_Head.m_DataID = "Head_Flower";
		m_Gameplay.m_RatedApp = true;
		Restart();
		Assert.True(File.Exists(Path.Combine(m_DataFolder, "SaveGame.dat")));
		l_Bar = StartNurture();
		Assert.Equal(2, m_Gameplay.GetCurrentLevelNurturing());
		Assert.Equal("2", l_Bar.m_Level.text);
		Assert.Equal(245f + 10f / 75f * (512f - 245f), l_Bar.m_Bar.rectTransform.sizeDelta.x, 1);
		Assert.Equal(3, m_Gameplay.GetItemCount(Item("Apple")));
		Assert.Equal(7, m_Gameplay.GetItemCount(Item("Flowers")));
		Assert.True(m_Gameplay.IsItemUnlocked(Item("Jump_Water")));
		Assert.Equal("Head_Flower", m_Gameplay.m_Fashion[1].m_Head.m_DataID);
		Assert.Equal("Obstacle", m_Gameplay.m_Notifications["Jump_Water"]);
		Assert.True(m_Gameplay.m_RatedApp);
		Assert.False(m_Gameplay.m_ShowCurrentLevelNurturingPopup);
		Assert.Null(Popup());
	}
}
