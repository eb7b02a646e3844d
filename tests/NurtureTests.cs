/*
 * Plays the stable as a player would, through presses, moves and releases. It checks the horses,
 * the camera, the tabs, list panels, food counts, the level bar, sounds and the save.
 * StartGame(true) keeps the tutorials, so their popups and the order they impose on the tabs are
 * tested; StartGame(false) unlocks them. ChooseHorse must run before any list helper, because
 * Panels reads the window's scroll content and Panel throws from First when an item is not listed.
 * PullOut only presses and moves; Feed, Brush and the tests add the release, so the state during a
 * drag can be checked.
 */
using System.Linq;
using RenneVan;
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.SceneManagement;
using UnityEngine.UI;
using Xunit;

// The stable from the start, with the taps, swipes and drags of a player (screen points from example/NurtureScene.cs).
public class NurtureTests : GameTest
{
	private const string c_Window = "Windows/NurturingWindow";
	private const string c_Tabs = c_Window + "/NurturingGroup/Tabs/";
	private static readonly Vector3 s_Horse = new Vector3(960f, 500f);
	private static readonly Vector3 s_Body = new Vector3(960f, 480f);
	private static readonly Vector3 s_Basket = new Vector3(1335f, 290f);

	private static NurtureManager Manager
	{
		get { return NurtureManager.Instance; }
	}

	private static NurturingWindow Window
	{
		get { return GameObject.Find(c_Window).GetComponent<NurturingWindow>(); }
	}

	private static GameplayManager Gameplay
	{
		get { return GameplayManager.Instance; }
	}

	// The game from the start; i_Tutorials false: a player who has done them (or skipped them).
	private static void StartGame(bool i_Tutorials)
	{
		SceneManager.LoadScene("Nurture");
		Wait(1f);
		if (!i_Tutorials)
		{
			TutorialManager.Instance.UnlockAll();
			// The popup may already be closed or missing, so it is closed only when it exists.
			if (GameObject.Find("Windows/TutorialPopup") != null)
			{
				Click("Windows/TutorialPopup/Close");
			}
		}
	}

	private static void Tap(Vector3 i_At)
	{
		Press(i_At);
		Release();
	}

	// Tapping the horse in front: the camera moves in and the last tab's list is built.
	private static void ChooseHorse()
	{
		Tap(s_Horse);
		Wait(1.5f);
	}

	private static void OpenTab(string i_Tab)
	{
		Click(c_Tabs + i_Tab);
		Wait(1f);
	}

	private static T[] Panels<T>() where T : BasePanel
	{
		// Only the panels under the scroll content of the open tab are returned; inactive ones are
		// skipped by default.
		return Window.m_ScrollRectContent.GetComponentsInChildren<T>();
	}

	private static string Item(BasePanel i_Panel)
	{
		return i_Panel.transform.Find("Icon").GetComponent<Image>().sprite.name;
	}

	private static T Panel<T>(string i_Item) where T : BasePanel
	{
		// Panels carry no ID, so they are matched by their icon sprite name.
		return Panels<T>().First(p => Item(p) == i_Item);
	}

	// A finger on a list item, pulled up out of the list, then on to i_To.
	private static void PullOut(BasePanel i_Panel, string i_Part, Vector3 i_To)
	{
		// i_Part names the child the press must land on, "BG" for food. A null i_Part presses the
		// panel itself, as brushes are pressed. The first move goes mostly upward, which lifts the
		// item out of the list; a sideways move only scrolls it.
		Press(new Vector3(300f, 100f), i_Part == null ? i_Panel.gameObject : i_Panel.transform.Find(i_Part).gameObject);
		MoveTo(new Vector3(310f, 250f), 5);
		MoveTo(i_To, 10);
	}

	// Rubbing back and forth over the horse's body for i_Seconds.
	private static void Rub(float i_Seconds)
	{
		// Each pass counts ten frame times, one for each step of its two five-step moves. For
		// example, 2.5 seconds keeps stroking until t reaches 2.5.
		for (float t = 0f; t < i_Seconds; t += 10 * Program.c_FrameTime)
		{
			// The stroke goes 60 pixels to the side opposite the pointer's current side of s_Body,
			// then back to s_Body.
			MoveTo(s_Body + (Input.mousePosition.x > s_Body.x ? Vector3.left : Vector3.right) * 60f, 5);
			MoveTo(s_Body, 5);
		}
	}

	private static void Feed(string i_Food)
	{
		PullOut(Panel<FoodPanel>(i_Food), "BG", s_Basket);
		Release();
		Wait(2.5f);
	}

	private static void Brush(string i_Brush, float i_Seconds)
	{
		PullOut(Panel<BrushPanel>(i_Brush), null, s_Body);
		Rub(i_Seconds);
		Release();
		Wait(2f);
	}

	private static string Count(string i_Food)
	{
		return Panel<FoodPanel>(i_Food).transform.Find("CountBG/Count").GetComponent<Text>().text;
	}

	private static bool DoorOpen(int i_Stall)
	{
		// The door counts as open only while layer 0 of its animator is in the Open state.
		return GameObject.Find("Stall" + i_Stall).GetComponentInChildren<NurtureCharacter>().m_Door.GetCurrentAnimatorStateInfo(0).IsName("Open");
	}

	private static string HorseState()
	{
		Animator l_Animator = Manager.CurrentHorse.m_Animator;
		// Only these animator states on layer 0 are recognised; any other state makes First throw
		// and fails the test.
		return new[] { "Selector", "Ready", "Idle", "Eager", "Eat", "Groom", "GroomSuccess", "Reaction" }.First(s => l_Animator.GetCurrentAnimatorStateInfo(0).IsName(s));
	}

	// The experience the level bar shows: the fraction of the way to the next level (50 points at level 1).
	private static float Bar()
	{
		LevelBar l_Bar = Window.m_LevelInfo.GetComponent<LevelBar>();
		// The fill fraction between the bar's minimum and maximum widths. With a minimum of 0 and
		// a maximum of 100, a width of 20 gives 0.2, which is 10 of level 1's 50 points, the gain
		// from one food.
		return (l_Bar.m_Bar.rectTransform.sizeDelta.x - l_Bar.m_BarSizeMin) / (l_Bar.m_BarSizeMax - l_Bar.m_BarSizeMin);
	}

	[Fact]
	public void StableOpensWithTheHorsesInTheirStallsAndTheSelectionTutorial()
	{
		StartGame(true);

		string[] l_Names = { "Jumper", "Bella", "Sparky", "Lucy" };
		// Stalls 2 and 3 are locked until levels 4 and 7, so only they show a padlock.
		string[] l_Locks = { "", "", "4", "7" };
		for (int i = 0; i < 4; ++i)
		{
			GameObject l_Stall = GameObject.Find("Stall" + i);
			Assert.Equal(Gameplay.m_HorseOrder[i], l_Stall.GetComponentInChildren<NurtureCharacter>().m_Type);
			Assert.Equal(l_Names[i], l_Stall.transform.Find("Sign").GetComponent<TMPro.TextMeshPro>().text);
			Assert.Equal(l_Locks[i], l_Stall.transform.Find("Padlock/Level").GetComponent<TMPro.TextMeshPro>().text);
			Assert.Equal(i >= 2, l_Stall.transform.Find("Padlock").GetComponent<SpriteRenderer>().enabled);
			Assert.False(DoorOpen(i));
		}
		Assert.Equal("Your stable", GameObject.Find("Windows/TutorialPopup/Scroll/Viewport/Content/PanelHelp(Clone)/Title").GetComponent<Text>().text);
		Assert.False(Window.m_NurturingGroup.activeSelf);
		Assert.Equal("1", GameObject.Find(c_Window + "/LevelInfo/Level").GetComponent<TMPro.TextMeshProUGUI>().text);
	}

	[Fact]
	public void ChoosingAHorseBySwipeAndTapOpensItsStallAndBackRemembersTheTab()
	{
		StartGame(false);
		// A leftward swipe of 200 pixels moves the stable view to the next horse, index 1, with
		// the camera near x = 3.
		Press(new Vector3(1200f, 950f));
		MoveTo(new Vector3(1000f, 950f), 5);
		Release();
		Wait(1f);
		Assert.Equal(1, NurtureManager.m_CurrentHorseIndex);
		Assert.Equal(3f, Camera.main.transform.position.x, 1);

		// A tap on the sky picks the horse in front.
		Tap(new Vector3(1500f, 950f));
		Wait(1.5f);
		Assert.True(Manager.m_InNurture);
		Assert.Equal(HorseType.Bella, Manager.CurrentHorse.m_Type);
		// Choosing a horse brings the camera in to z ≈ -3; leaving it takes the camera back to
		// about -6.
		Assert.Equal(-3f, Camera.main.transform.position.z, 1);
		Assert.True(DoorOpen(1));
		Assert.True(Window.m_NurturingGroup.activeSelf && Window.m_ScrollListGroup.activeSelf && Window.m_LevelInfo.activeSelf);
		// With no tab chosen yet, the first choice opens on Brush, which lists four brushes.
		Assert.Equal(NurtureManager.InteractionType.Brush, Manager.m_Interaction);
		Assert.Equal(4, Panels<BrushPanel>().Length);
		Assert.True(TutorialManager.Instance.IsTutorialComplete(TutorialId.HORSE_SELECTION));

		OpenTab("Feed");
		Program.RunFrames(1);
		// Escape is held for one frame; with a horse chosen, it leaves the horse and the
		// interaction goes back to None.
		Input.SetKey(KeyCode.Escape, true);
		Program.RunFrames(1);
		Input.SetKey(KeyCode.Escape, false);
		Wait(3f);
		Assert.False(Manager.m_InNurture);
		Assert.Equal(-6f, Camera.main.transform.position.z, 1);
		Assert.False(DoorOpen(1));
		Assert.False(Window.m_NurturingGroup.activeSelf || Window.m_ScrollListGroup.activeSelf);
		Assert.Equal(NurtureManager.InteractionType.None, Manager.m_Interaction);

		// Tapping the horse itself chooses it again, on the tab it was left on; the Back button leaves it too.
		ChooseHorse();
		// The Feed tab opened before leaving is restored, with its five foods.
		Assert.Equal(NurtureManager.InteractionType.Food, Manager.m_Interaction);
		Assert.Equal(5, Panels<FoodPanel>().Length);
		Click(c_Window + "/NurturingGroup/Back");
		Wait(3f);
		Assert.False(Manager.m_InNurture || Window.m_NurturingGroup.activeSelf);
	}

	[Fact]
	public void ALockedHorseIsNotChosen()
	{
		StartGame(false);
		for (int i = 0; i < 2; ++i)
		{
			Press(new Vector3(1200f, 950f));
			MoveTo(new Vector3(1000f, 950f), 5);
			Release();
			Wait(1f);
		}
		// Two swipes reach index 2, the first locked stall.
		Assert.Equal(2, NurtureManager.m_CurrentHorseIndex);

		Tap(s_Horse);
		// A tap on a locked horse plays the locked sound and neither chooses the horse nor opens
		// its door.
		Assert.True(AudioManager.Instance.IsPlaying(AudioID_Global.ui_item_locked));
		Wait(1.5f);
		Assert.False(Manager.m_InNurture);
		Assert.False(DoorOpen(2));
	}

	[Fact]
	public void TabsListTheirItemsInTutorialOrderWithLocksAndNewBadges()
	{
		StartGame(true);
		Click("Windows/TutorialPopup/Close");
		Gameplay.AddNotification("Apple", "Food");
		ChooseHorse();

		// Groom first: the other tabs wait for its tutorial.
		Assert.Equal(new[] { "Brush_Hard", "Sponge", "Brush_Soft", "Comb" }, Panels<BrushPanel>().Select(Item));
		// The lock text is read only where the lock is shown. Brush_Soft unlocks at level 2 and
		// Comb at level 5.
		Assert.Equal(new[] { "", "", "2", "5" }, Panels<BrushPanel>().Select(p => p.m_Lock.gameObject.activeSelf ? p.m_LockText.text : ""));
		// A locked panel's background uses the desaturated shader.
		Assert.Same(VisualModification.ShaderDesaturated, Panel<BrushPanel>("Comb").m_BG.material);
		OpenTab("Feed");
		// While the grooming tutorial is not done, the Feed tab click leaves the interaction on
		// Brush.
		Assert.Equal(NurtureManager.InteractionType.Brush, Manager.m_Interaction);

		string[] l_Order = { "Style", "Colour", "Feed" };
		NurtureManager.InteractionType[] l_Types = { NurtureManager.InteractionType.Fashion, NurtureManager.InteractionType.Skin, NurtureManager.InteractionType.Food };
		// The expected list sizes are six fashion items, four colours and five foods.
		int[] l_Counts = { 6, 4, 5 };
		for (int i = 0; i < l_Order.Length; ++i)
		{
			// Each pass first closes the tutorial popup that the last step raised, so the tab
			// click reaches its button.
			Wait(1f);
			Click("Windows/TutorialPopup/Close");
			OpenTab(l_Order[i]);
			Assert.Equal(l_Types[i], Manager.m_Interaction);
			Assert.Equal(l_Counts[i], Window.m_ScrollRectContent.GetComponentsInChildren<BasePanel>().Length);
		}
		Assert.Equal("2", Panel<FoodPanel>("Hay").m_LockText.text);
		Assert.True(Panel<FoodPanel>("Hay").m_Lock.gameObject.activeSelf);
		// Apple and carrot each start at 5.
		Assert.Equal(new[] { "5", "5" }, new[] { Count("Apple"), Count("Carrot") });

		// The NEW badges of the Feed tab and of the apple go once an apple is used.
		Assert.Equal(1, GameObject.Find(c_Tabs + "Feed/New").transform.childCount);
		Assert.Equal(1, Panel<FoodPanel>("Apple").m_PositionNew.childCount);
		Wait(1f);
		Click("Windows/TutorialPopup/Close");
		Feed("Apple");
		Assert.Equal(0, GameObject.Find(c_Tabs + "Feed/New").transform.childCount);
		Assert.Equal(0, Panel<FoodPanel>("Apple").m_PositionNew.childCount);
		// After feeding, the Back button is enabled again.
		Assert.True(Window.m_BackButton.enabled);
	}

	[Fact]
	public void FeedingByDragOrTapEatsOneFoodGivesExperienceAndIsSaved()
	{
		StartGame(false);
		ChooseHorse();
		OpenTab("Feed");

		PullOut(Panel<FoodPanel>("Apple"), "BG", s_Basket);
		// While food is dragged, the blocker covers the window and the horse waits in Eager.
		Assert.True(Window.m_Blocker.activeSelf);
		Assert.Equal("Eager", HorseState());
		Release();
		// The count drops on the release, before the eating animation plays.
		Assert.Equal("4", Count("Apple"));
		Assert.Equal("Eat", HorseState());
		Assert.True(AudioManager.Instance.IsPlaying(AudioID_Global.chr_horse_fed_anticipate));
		Wait(1f);
		Assert.True(AudioManager.Instance.IsPlaying(AudioID_Global.ui_xp_nurture_increase));
		Wait(2f);
		// One food adds 0.2 of the bar, which is 10 of level 1's 50 points.
		Assert.Equal(0.2f, Bar(), 2);
		Assert.Equal("Idle", HorseState());
		Assert.False(Window.m_Blocker.activeSelf);
		Assert.False(AudioManager.Instance.IsPlaying(AudioID_Global.chr_horse_fed_anticipate));

		// The second food panel, as the host's path names it.
		EventSystem.Click(Program.Find("Windows/NurturingWindow/ScrollListGroup/ScrollView/Viewport/Content/FoodPanel(Clone)#2/BG"));
		// A tap with no drag also feeds. The carrot count drops and the bar reaches 0.4.
		Wait(3f);
		Assert.Equal("4", Count("Carrot"));
		Assert.Equal(0.4f, Bar(), 2);
		Assert.False(AudioManager.Instance.IsPlaying(AudioID_Global.chr_horse_fed_anticipate));

		Restart();
		StartGame(false);
		ChooseHorse();
		OpenTab("Feed");
		// Counts and experience survive Restart, so both were saved.
		Assert.Equal(new[] { "4", "4" }, new[] { Count("Apple"), Count("Carrot") });
		Assert.Equal(0.4f, Bar(), 2);
	}

	[Fact]
	public void FoodDroppedAwayOrOnlyScrolledIsNotEatenAndTheLastOneSaysSo()
	{
		StartGame(false);
		ChooseHorse();
		OpenTab("Feed");

		// Dropped away from the basket: nothing eaten.
		PullOut(Panel<FoodPanel>("Apple"), "BG", new Vector3(500f, 800f));
		Release();
		Wait(2f);
		Assert.Equal("5", Count("Apple"));
		Assert.Equal("Idle", HorseState());
		// No FoodObject remains after a drop away from the basket.
		Assert.Null(Object.FindObjectOfType<FoodObject>());
		Assert.Equal(0f, Bar());

		// A sideways drag only scrolls the list.
		float l_Scroll = Window.m_ScrollRect.horizontalNormalizedPosition;
		Press(new Vector3(900f, 100f), Panel<FoodPanel>("Apple").transform.Find("BG").gameObject);
		MoveTo(new Vector3(500f, 110f), 8);
		// A sideways start creates no FoodObject; the scroll position checked after the release
		// shows that the list moved instead.
		Assert.Null(Object.FindObjectOfType<FoodObject>());
		Release();
		Assert.NotEqual(l_Scroll, Window.m_ScrollRect.horizontalNormalizedPosition);
		Assert.Equal("5", Count("Apple"));

		// The last food eaten: the message says there is none left, and the empty item can't be taken.
		Gameplay.ChangeItemCount(Gameplay.FoodDatas.GetData("Apple"), -4);
		Gameplay.ChangeItemCount(Gameplay.FoodDatas.GetData("Carrot"), -5);
		Feed("Apple");
		Assert.Equal("0", Count("Apple"));
		Assert.Equal("No more food", GameObject.Find("Windows/MessagePopup/Title").GetComponent<Text>().text);
		Click("Windows/MessagePopup/Resume");
		Wait(2f);
		PullOut(Panel<FoodPanel>("Apple"), "BG", s_Basket);
		// An item with a count of 0 cannot be pulled out, so no FoodObject is made.
		Assert.Null(Object.FindObjectOfType<FoodObject>());
		Release();
		Assert.Equal("0", Count("Apple"));
	}

	[Fact]
	public void BrushingUntilTheRubTimerRunsOutGivesExperienceAndLiftingEarlyCancels()
	{
		StartGame(false);
		ChooseHorse();

		PullOut(Panel<BrushPanel>("Brush_Hard"), null, s_Body);
		// One second of rubbing is too short, and releasing early cancels the grooming with no
		// experience.
		Rub(1f);
		Assert.Equal("Groom", HorseState());
		Release();
		Wait(2f);
		Assert.Equal("Idle", HorseState());
		Assert.Equal(0f, Bar());

		PullOut(Panel<BrushPanel>("Brush_Hard"), null, s_Body);
		// Two and a half seconds complete the grooming, which adds 0.1 of the bar, 5 of the 50
		// points.
		Rub(2.5f);
		Assert.Equal("GroomSuccess", HorseState());
		Assert.True(AudioManager.Instance.IsPlaying(AudioID_Global.chr_horse02_groomed_reaction) || AudioManager.Instance.IsPlaying(AudioID_Global.chr_horse01_groomed_reaction));
		Release();
		Wait(2f);
		Assert.Equal(0.1f, Bar(), 2);
		Assert.Null(Object.FindObjectOfType<BrushObject>());
	}

	[Fact]
	public void AWishShowsItsBubbleOpensItsTabAndOnlyItsActionCompletesIt()
	{
		// The fixed seed lets a wish come within the 62 seconds the loop waits.
		Random.InitState(1);
		StartGame(false);
		ChooseHorse();
		GameObject l_Bubble = GameObject.Find(c_Window).transform.Find("Wish").gameObject;
		for (int i = 0; i < 62 && Manager.m_CurrentWish == NurtureManager.WishType.None; ++i)
		{
			Wait(1f);
		}
		NurtureManager.WishType l_Wish = Manager.m_CurrentWish;
		Assert.NotEqual(NurtureManager.WishType.None, l_Wish);
		Assert.True(l_Bubble.activeSelf);
		Assert.Equal("Wish_" + l_Wish, GameObject.Find(c_Window + "/Wish/Icon").GetComponent<Image>().sprite.name);

		// The other action leaves the wish.
		if (l_Wish == NurtureManager.WishType.Food)
		{
			Brush("Brush_Hard", 2.5f);
		}
		else
		{
			OpenTab("Feed");
			Feed("Apple");
		}
		Assert.Equal(l_Wish, Manager.m_CurrentWish);
		float l_Before = Bar();

		Click(c_Window + "/Wish");
		Wait(1f);
		// The bubble opens the tab whose interaction has the same name as the wish.
		Assert.Equal(l_Wish.ToString(), Manager.m_Interaction.ToString());
		switch (l_Wish)
		{
			case NurtureManager.WishType.Food:
				Feed("Apple");
				// A wished-for food adds 0.4 instead of the usual 0.2.
				Assert.Equal(l_Before + 0.4f, Bar(), 2);
				break;
			case NurtureManager.WishType.Brush:
				Brush("Brush_Hard", 2.5f);
				// A wished-for brushing adds 0.3 instead of the usual 0.1.
				Assert.Equal(l_Before + 0.3f, Bar(), 2);
				break;
			default:
				// Any fashion wish is met by tapping the first fashion panel.
				EventSystem.Click(Panels<FashionPanel>()[0].gameObject);
				Wait(2.5f);
				break;
		}
		// The wish clears at once, but the bubble is checked only after a further second.
		Assert.Equal(NurtureManager.WishType.None, Manager.m_CurrentWish);
		Wait(1f);
		Assert.False(l_Bubble.activeSelf);
	}

	[Fact]
	public void TheBlockerCoversADragAndALevelUpEndsIt()
	{
		StartGame(false);
		ChooseHorse();
		PullOut(Panel<BrushPanel>("Brush_Hard"), null, s_Body);
		Rub(0.5f);
		Assert.True(Window.m_Blocker.activeSelf);

		// Fifty points during the drag raise the level-up popup. The brush object is removed and
		// the horse returns to Idle while the finger is still down.
		Gameplay.GainExperience(50);
		Wait(3.5f);
		Assert.NotNull(GameObject.Find("Windows/LevelUpPopup"));
		Wait(2f);
		Assert.Null(Object.FindObjectOfType<BrushObject>());
		Assert.Equal("Idle", HorseState());
		Release();
		Wait(1f);
		// The blocker goes only when the finger is released.
		Assert.False(Window.m_Blocker.activeSelf);
		Assert.Equal("2", GameObject.Find(c_Window + "/LevelInfo/Level").GetComponent<TMPro.TextMeshProUGUI>().text);
	}
}
