/*
 * Drives the game through its scenes and checks progression, rewards and saving by what the player
 * would see. StartNurture loads the nurture scene, closes its first tutorial and caches the
 * gameplay singleton in m_Gameplay, which Item and the asserts then read. Experience is added
 * directly with GainExperience, and fixed waits in game time give the bar animation and the
 * level-up popups time to appear before the level bar, popup texts and inventory are read. The
 * save tests switch mode to write SaveGame.dat, call Restart and start the scene again, so the
 * second StartNurture continues from that file.
 */
using System.IO;
using UnityEngine;
using Xunit;
using UnityEngine.EventSystems;
using UnityEngine.SceneManagement;
using RenneVan;
using DaltaZo;
using ZenviTro;

// Progression and save: experience and levels, level-up rewards, inventory and unlocks, new game and continue, max level.
public class ProgressionTests : GameTest
{
	/// <summary>
	/// Assigned only in StartNurture, so every test calls StartNurture before using Item or the
	/// gameplay asserts; until then it is null.
	/// </summary>
	private GameplayManager m_Gameplay;

	// The game from the start (the nurture scene and its window), the first tutorial read and closed.
	private LevelBar StartNurture()
	{
		SceneManager.LoadScene("Nurture");
		// One second lets the scene load and its tutorial popup appear before the close button is
		// looked up by its hierarchy path.
		Wait(1f);
		EventSystem.Click(GameObject.Find("Windows/TutorialPopup/Close"));
		Wait(0.5f);
		// Read after the scene load, so each test gets the instance of the scene it just loaded.
		m_Gameplay = GameplayManager.Instance;
		// The level bar of the nurturing window; tests read its level text and the width of its
		// fill image.
		return GameObject.Find("Windows/NurturingWindow/LevelInfo").GetComponent<LevelBar>();
	}

	private static void Click(GameObject i_Object)
	{
		// Every click is followed by a second of game time so that closing animations and the next
		// popup finish before the next assert.
		EventSystem.Click(i_Object);
		Wait(1f);
	}

	private CollectibleData Item(string i_ID)
	{
		// Tries each data list in turn and ?? keeps the first non-null result, so an id found in
		// two lists resolves to the earlier one (food, then decor, obstacles, brushes, fashion);
		// an unknown id gives null.
		return m_Gameplay.FoodDatas.GetData(i_ID) ?? m_Gameplay.DecorDatas.GetData(i_ID) ?? m_Gameplay.ObstacleDatas.GetData(i_ID)
			?? m_Gameplay.BrushDatas.GetData(i_ID) ?? m_Gameplay.FashionDatas.GetData(i_ID);
	}

	private static LevelUpPopup Popup()
	{
		// Tests treat a null result as no level-up popup open.
		return (LevelUpPopup)WindowManager.Instance.GetWindow(WindowID.ID.LevelUpPopup);
	}

	// The button that goes to the other mode, through the loading window.
	private static void SwitchMode(string i_Button)
	{
		EventSystem.Click(GameObject.Find(i_Button));
		// Three seconds cover the loading window between the modes; in the save tests this switch
		// is what writes SaveGame.dat.
		Wait(3f);
	}

	private static LevelUpPopup WaitPopup()
	{
		// Four seconds are enough for the bar to fill and for the next queued popup to open before
		// it is read.
		Wait(4f);
		return Popup();
	}

	// Collects the level-up popups as they come; the levels they showed.
	private static string CollectAll()
	{
		string l_Levels = "";
		// Stops at the first wait that finds no popup, or a popup whose level-up group is hidden,
		// such as the max-level congratulation; that last popup is left open for the caller.
		for (LevelUpPopup l_Popup = WaitPopup(); l_Popup != null && l_Popup.m_LevelUpGroup.activeSelf; l_Popup = WaitPopup())
		{
			// Reads the landscaping level text when that group is shown and the nurturing one
			// otherwise, so one loop serves both modes; levels 2 to 8 then the max popup give "2 3
			// 4 5 6 7 8 MAX".
			l_Levels += (l_Popup.m_LandscapingLevel.activeSelf ? l_Popup.m_LandscapingLevelText : l_Popup.m_NurturingLevelText).text + " ";
			Click(l_Popup.m_Collect);
		}
		// Trim drops the trailing space; when no popup came the result is an empty string.
		return l_Levels.Trim();
	}

	[Fact]
	public void ExperienceFillsTheBarAndReachesTheNextLevel()
	{
		LevelBar l_Bar = StartNurture();
		Assert.Equal("1", l_Bar.m_Level.text);
		// 245 is the fill width at zero experience and 512 the full width used in every bar assert
		// of this file.
		Assert.Equal(245f, l_Bar.m_Bar.rectTransform.sizeDelta.x);
		// 30 of the 50 that level 1 needs, as the asserts below trace.
		m_Gameplay.GainExperience(30);
		Assert.True(AudioManager.Instance.IsPlaying(AudioID_Global.ui_xp_nurture_increase));
		Wait(2f);
		// 30 / 50 = 0.6, so 245 + 0.6 × 267 = 405.2, compared to one decimal.
		Assert.Equal(245f + 0.6f * (512f - 245f), l_Bar.m_Bar.rectTransform.sizeDelta.x, 1);
		Assert.Null(Popup());
		// 60 in total passes the 50 of level 1, so the popup for level 2 opens.
		m_Gameplay.GainExperience(30);
		Wait(3f);
		Assert.Equal(2, m_Gameplay.GetCurrentLevelNurturing());
		Assert.Equal("2", l_Bar.m_Level.text);
		Assert.NotNull(Popup());
	}

	[Fact]
	public void ASecondGainDuringTheLevelUpKeepsTheLevelUp()
	{
		LevelBar l_Bar = StartNurture();
		// 50 is exactly enough for level 2; the 15 gained half a second later arrives while that
		// level up is still playing.
		m_Gameplay.GainExperience(50);
		Wait(0.5f);
		m_Gameplay.GainExperience(15);
		Wait(4f);
		Assert.Equal("2", Popup().m_NurturingLevelText.text);
		// Flowers go from the new-game 5 to 7 through the x2 reward of level 2.
		Assert.Equal(7, m_Gameplay.GetItemCount(Item("Flowers")));
		Click(Popup().m_Collect);
		Wait(2f);
		Assert.Equal("2", l_Bar.m_Level.text);
		// The 15 carry into level 2, which needs 75: 245 + 0.2 × 267 = 298.4.
		Assert.Equal(245f + 15f / 75f * (512f - 245f), l_Bar.m_Bar.rectTransform.sizeDelta.x, 1);
	}

	[Fact]
	public void ALevelUpWhilePopupsAreBlockedStillMovesTheBar()
	{
		LevelBar l_Bar = StartNurture();
		// With popups blocked the level and bar still move; the popup is only flagged as pending
		// in m_ShowCurrentLevelNurturingPopup.
		m_Gameplay.m_BlockLevelUpPopup = true;
		m_Gameplay.GainExperience(65);
		Wait(4f);
		Assert.Null(Popup());
		Assert.Equal("2", l_Bar.m_Level.text);
		Assert.Equal(245f + 15f / 75f * (512f - 245f), l_Bar.m_Bar.rectTransform.sizeDelta.x, 1);
		Assert.True(m_Gameplay.m_ShowCurrentLevelNurturingPopup);
	}

	[Fact]
	public void ARewardOfTwoLevelsUnlocksAtTheFirst()
	{
		// Changes the landscaping level data before the scene starts, so entry 7 also lists Comb
		// and Head_Hat, which other levels already unlock.
		LevelData l_Data = Resources.Load<LevelData>("Data/LevelDataLandscaping");
		l_Data.m_Items[7].m_CategoryItem.AddRange(new[] { "Brush", "Fashion" });
		l_Data.m_Items[7].m_IDItem.AddRange(new[] { "Comb", "Head_Hat" });
		l_Data.m_Items[7].m_CountItem.AddRange(new[] { 0, 0 });
		StartNurture();
		// With the items listed at two levels, the asserts expect the earlier level, 5 and 3, to
		// be kept.
		Assert.Equal(5, m_Gameplay.LevelUnlocked(Item("Comb")));
		Assert.Equal(3, m_Gameplay.LevelUnlocked(Item("Head_Hat")));
		// The horse third in m_HorseOrder unlocks at level 4.
		Assert.Equal(4, m_Gameplay.m_HorseUnlockLevel[(int)m_Gameplay.m_HorseOrder[2]]);
	}

	[Fact]
	public void LevelUpPopupShowsAndGivesTheLevelsRewards()
	{
		StartNurture();
		m_Gameplay.GainExperience(50);
		Wait(3f);
		LevelUpPopup l_Popup = Popup();
		// A real level up: the title says "Level up!" and the panels show the reward counts of
		// level 2.
		Assert.Equal("Level up!", l_Popup.m_TitleText.text);
		Assert.Equal("2", l_Popup.m_NurturingLevelText.text);
		Assert.Equal("x2", l_Popup.m_Panels[0].m_Count.text);
		Assert.Equal("x1", l_Popup.m_Panels[1].m_Count.text);
		Assert.Equal(7, m_Gameplay.GetItemCount(Item("Flowers")));
		Assert.True(m_Gameplay.IsItemUnlocked(Item("Jump_Water")));
		// The obstacle notification exists at once, but the new icon on the landscaping button
		// only appears after Collect.
		Assert.True(m_Gameplay.HasNotificationOfType("Obstacle"));
		Assert.Null(GameObject.Find("Windows/NurturingWindow/Landscaping/New/IcoNew(Clone)"));
		Click(l_Popup.m_Collect);
		Assert.NotNull(GameObject.Find("Windows/NurturingWindow/Landscaping/New/IcoNew(Clone)"));
		Assert.Null(Popup());
		// Collecting the first level up completes the level-up tutorial.
		Assert.True(TutorialManager.Instance.IsTutorialComplete(TutorialId.LEVEL_UP));
	}

	[Fact]
	public void ClickingTheLevelShowsTheNextLevelWithoutGivingIt()
	{
		LevelBar l_Bar = StartNurture();
		// Clicking the level icon opens the same popup as a preview of the next level: a Back
		// button instead of Collect, the same counts, but nothing is given or unlocked and the
		// tutorial stays open.
		Click(l_Bar.m_Icon.gameObject);
		LevelUpPopup l_Popup = Popup();
		Assert.Equal("Horse level", l_Popup.m_TitleText.text);
		Assert.True(l_Popup.m_Back.activeSelf);
		Assert.False(l_Popup.m_Collect.activeSelf);
		Assert.Equal("x2", l_Popup.m_Panels[0].m_Count.text);
		Assert.Equal(5, m_Gameplay.GetItemCount(Item("Flowers")));
		Assert.False(m_Gameplay.IsItemUnlocked(Item("Jump_Water")));
		Click(l_Popup.m_Back);
		Assert.Null(Popup());
		Assert.False(TutorialManager.Instance.IsTutorialComplete(TutorialId.LEVEL_UP));
	}

	[Fact]
	public void InventoryCountsUnlocksAndNotifications()
	{
		StartNurture();
		CollectibleData l_Apple = Item("Apple"), l_Hay = Item("Hay");
		m_Gameplay.ChangeItemCount(l_Apple, 200);
		// Adding 200 to the new-game 5 is capped at 99.
		Assert.Equal(99, m_Gameplay.GetItemCount(l_Apple));
		Assert.False(m_Gameplay.IsItemUnlocked(l_Hay));
		// A locked item reports the level that unlocks it; once one is owned it counts as unlocked
		// and reports 0.
		Assert.Equal(2, m_Gameplay.LevelUnlocked(l_Hay));
		m_Gameplay.ChangeItemCount(l_Hay, 1);
		Assert.True(m_Gameplay.IsItemUnlocked(l_Hay));
		Assert.Equal(0, m_Gameplay.LevelUnlocked(l_Hay));
		Assert.False(m_Gameplay.AllFoodConsumed());
		foreach (FoodDatas.Data l_Food in m_Gameplay.FoodDatas.m_Items)
		{
			m_Gameplay.ChangeItemCount(l_Food, -500);
			// Removing 500 stops at 0, never below.
			Assert.Equal(0, m_Gameplay.GetItemCount(l_Food));
		}
		Assert.True(m_Gameplay.AllFoodConsumed());
		int l_Fashion = 0, l_Brushes = 0, l_Horses = 0;
		// One counter per unlock event; unlocking one hat, one comb and one horse must raise each
		// exactly once.
		m_Gameplay.m_OnUnlockFashion += i_Scroll => l_Fashion++;
		m_Gameplay.m_OnUnlockGroomingTools += i_Scroll => l_Brushes++;
		m_Gameplay.m_OnUnlockHorse += () => l_Horses++;
		m_Gameplay.UnlockObject(Item("Head_Hat"));
		m_Gameplay.UnlockObject(Item("Comb"));
		Assert.True(m_Gameplay.IsItemUnlocked(Item("Head_Hat")) && m_Gameplay.IsItemUnlocked(Item("Comb")));
		Assert.Equal(4, m_Gameplay.m_HorseUnlockLevel[(int)HorseType.Sparky]);
		m_Gameplay.UnlockHorse(2);
		// UnlockHorse(2) unlocks Sparky here, whose unlock level drops from 4 to 0.
		Assert.Equal(0, m_Gameplay.m_HorseUnlockLevel[(int)HorseType.Sparky]);
		Assert.Equal(new[] { 1, 1, 1 }, new[] { l_Fashion, l_Brushes, l_Horses });
		m_Gameplay.AddNotification("Comb", "Brush");
		Assert.True(m_Gameplay.HasNotificationOfType("Brush"));
		// RemoveNewNotification returns true only when it removed an entry, so the second call for
		// the same id gives false.
		Assert.True(m_Gameplay.RemoveNewNotification("Comb"));
		Assert.False(m_Gameplay.HasNotificationOfType("Brush"));
		Assert.False(m_Gameplay.RemoveNewNotification("Comb"));
	}

	[Fact]
	public void NewGameStartsFromTheDataAndContinuesFromTheSave()
	{
		LevelBar l_Bar = StartNurture();
		// New-game values come from the data: 5 apples, the carrot patch locked until 3, the hat
		// until 3 and Lucy until 7.
		Assert.Equal(5, m_Gameplay.GetItemCount(Item("Apple")));
		Assert.Equal(0, m_Gameplay.GetItemCount(Item("CarrotPatch")));
		Assert.Equal(3, m_Gameplay.LevelUnlocked(Item("CarrotPatch")));
		Assert.Equal(3, m_Gameplay.LevelUnlocked(Item("Head_Hat")));
		Assert.Equal(7, m_Gameplay.m_HorseUnlockLevel[(int)HorseType.Lucy]);
		// 60 passes the 50 of level 1 and leaves 10 into level 2.
		m_Gameplay.GainExperience(60);
		Wait(3f);
		Click(Popup().m_Collect);
		m_Gameplay.ChangeItemCount(Item("Apple"), -2);
		m_Gameplay.m_Fashion[1].m_Head.m_DataID = "Head_Flower";
		m_Gameplay.m_RatedApp = true;
		string l_Save = Path.Combine(m_DataFolder, "SaveGame.dat");
		// Nothing is saved before the first mode switch.
		Assert.False(File.Exists(l_Save));
		SwitchMode("Windows/NurturingWindow/Landscaping");
		Assert.True(File.Exists(l_Save));
		// 5 − 2 − 1 = 2 is read after the restart, so this change, made after the switch, is kept
		// as well.
		m_Gameplay.ChangeItemCount(Item("Apple"), -1);
		Restart();
		l_Bar = StartNurture();
		Assert.Equal(2, m_Gameplay.GetCurrentLevelNurturing());
		Assert.Equal("2", l_Bar.m_Level.text);
		// 10 of the 75 of level 2: 245 + 35.6 = 280.6.
		Assert.Equal(245f + 10f / 75f * (512f - 245f), l_Bar.m_Bar.rectTransform.sizeDelta.x, 1);
		Assert.Equal(2, m_Gameplay.GetItemCount(Item("Apple")));
		Assert.Equal(7, m_Gameplay.GetItemCount(Item("Flowers")));
		Assert.True(m_Gameplay.IsItemUnlocked(Item("Jump_Water")));
		Assert.Equal("Head_Flower", m_Gameplay.m_Fashion[1].m_Head.m_DataID);
		Assert.Equal("Obstacle", m_Gameplay.m_Notifications["Jump_Water"]);
		Assert.NotNull(GameObject.Find("Windows/NurturingWindow/Landscaping/New/IcoNew(Clone)"));
		Assert.True(m_Gameplay.m_RatedApp);
		// After continuing, no level-up popup is pending or open.
		Assert.False(m_Gameplay.m_ShowCurrentLevelNurturingPopup);
		Assert.Null(Popup());
	}

	[Fact]
	public void ASaveDamagedPartwayStartsACleanNewGame()
	{
		StartNurture();
		m_Gameplay.GainExperience(60);
		Wait(3f);
		Click(Popup().m_Collect);
		SwitchMode("Windows/NurturingWindow/Landscaping");
		// The second Restart below starts from this save after it is damaged.
		Restart();
		// The 4 bytes before the first "Apple" of the GameplayManager part become 1000.
		string l_Path = Path.Combine(m_DataFolder, "SaveGame.dat");
		byte[] l_Save = File.ReadAllBytes(l_Path);
		// Latin1 maps every byte to one char, so indices in the string are byte offsets in the
		// file.
		string l_Text = System.Text.Encoding.Latin1.GetString(l_Save);
		// The search for Apple starts at the GameplayManager name, so an Apple stored earlier in
		// the file is skipped; +1 steps over the 5 byte to the A.
		int l_Apple = l_Text.IndexOf("\u0005Apple", l_Text.IndexOf("GameplayManager")) + 1;
		System.BitConverter.GetBytes(1000).CopyTo(l_Save, l_Apple - 4);
		File.WriteAllBytes(l_Path, l_Save);
		System.Collections.Generic.List<string> l_Log = new System.Collections.Generic.List<string>();
		// Hooked before the second start so the load message is caught; the log type prefix lets
		// the next assert reject any logged exception.
		Application.logMessageReceived += (i_Message, i_Stack, i_Type) => l_Log.Add(i_Type + " " + i_Message);
		LevelBar l_Bar = StartNurture();
		Assert.Contains(l_Log, l => l.Contains("GameplayManager could not be read, it starts anew"));
		Assert.DoesNotContain(l_Log, l => l.StartsWith("Exception"));
		// Only the damaged gameplay part restarts: level 1, five apples and flowers, Jump_Water
		// locked and an empty head slot, as in a new game.
		Assert.Equal(1, m_Gameplay.GetCurrentLevelNurturing());
		Assert.Equal("1", l_Bar.m_Level.text);
		Assert.Equal(5, m_Gameplay.GetItemCount(Item("Apple")));
		Assert.Equal(5, m_Gameplay.GetItemCount(Item("Flowers")));
		Assert.False(m_Gameplay.IsItemUnlocked(Item("Jump_Water")));
		Assert.Equal("", m_Gameplay.m_Fashion[1].m_Head.m_DataID);
	}

	[Fact]
	public void MaxLevelCongratulatesOnceThenAlternatesFoodsAndAsksForARating()
	{
		StartNurture();
		SwitchMode("Windows/NurturingWindow/Landscaping");
		// Landscaping shows its own tutorial popup on first entry, which is closed first.
		Click(GameObject.Find("Windows/TutorialPopup/Close"));
		// 1270 takes landscaping from 1 to its maximum, one popup per level; level 9 is shown as
		// MAX.
		m_Gameplay.GainExperience(1270);
		Assert.Equal("2 3 4 5 6 7 8 MAX", CollectAll());
		Assert.Equal(9, m_Gameplay.GetCurrentLevelLandscaping());
		// The sum is 0 only when both Sparky and Lucy are unlocked.
		Assert.Equal(0, m_Gameplay.m_HorseUnlockLevel[(int)HorseType.Sparky] + m_Gameplay.m_HorseUnlockLevel[(int)HorseType.Lucy]);
		Assert.Equal(4, LandscapingManager.Instance.m_HorseList.Count);
		Assert.True(m_Gameplay.IsItemUnlocked(Item("Hooves_Ribbons")) && m_Gameplay.IsItemUnlocked(Item("Comb")));
		Assert.Null(Popup());
		SwitchMode("Windows/LandscapingWindow/Modes/Nurture");
		// The third stall's padlock is hidden once its horse is unlocked.
		Assert.False(GameObject.Find("Stall3/Padlock").GetComponent<SpriteRenderer>().enabled);
		// 1125 takes nurture to level 9 in the same way.
		m_Gameplay.GainExperience(1125);
		Assert.Equal("2 3 4 5 6 7 8 MAX", CollectAll());
		LevelUpPopup l_Popup = Popup();
		// Reaching the maximum of nurture adds a congratulation popup with its own Ok button after
		// the MAX popup.
		Assert.True(l_Popup.m_LevelMaxGroup.activeSelf);
		Assert.Equal("Congratulations!", l_Popup.m_TitleMaxText.text);
		Click(l_Popup.m_LevelMaxGroup.transform.Find("Ok").gameObject);
		Assert.Null(Popup());
		// Past the maximum each 250 gives another MAX popup with a food reward that alternates:
		// hay +5, then oats +5, then hay again, ending at hay +10.
		int l_Hay = m_Gameplay.GetItemCount(Item("Hay")), l_Oats = m_Gameplay.GetItemCount(Item("Oats"));
		m_Gameplay.GainExperience(250);
		Assert.Equal("MAX", CollectAll());
		Assert.Equal(l_Hay + 5, m_Gameplay.GetItemCount(Item("Hay")));
		// The rating flag stays false until a rating is answered yes; it is true only after the
		// third gain past the maximum.
		Assert.False(m_Gameplay.m_RatedApp);
		CoreFunctionalities.RateDialogAnswer = true;
		m_Gameplay.GainExperience(250);
		Assert.Equal("MAX", CollectAll());
		Assert.Equal(l_Oats + 5, m_Gameplay.GetItemCount(Item("Oats")));
		Assert.Equal(l_Hay + 5, m_Gameplay.GetItemCount(Item("Hay")));
		Assert.False(m_Gameplay.m_RatedApp);
		m_Gameplay.GainExperience(250);
		Assert.Equal("MAX", CollectAll());
		// Nurture counts on past the maximum: 9 + 3 gains = 12.
		Assert.Equal(12, m_Gameplay.GetCurrentLevelNurturing());
		Assert.Equal(l_Hay + 10, m_Gameplay.GetItemCount(Item("Hay")));
		Assert.True(m_Gameplay.m_RatedApp);
		Assert.Null(Popup());
	}
}
