/*
 * Drives the stable scene through GameTest's input helpers and checks the horse, its list panels,
 * the saved FashionSaveGame entries, sounds and FX against FashionDatas. Each test starts the
 * Nurture scene with StartGame, then picks the horse in front and a tab with ChooseHorse before
 * any list helper runs. That order matters because Item, Colour and Checked search the open
 * NurturingWindow and throw from First when an item is not listed. Worn and Look read a horse's
 * hierarchy directly, so they also work on stall horses and on horses in the Landscaping scene.
 * The saved look is read at slot HorseType.Jumper, the horse in Stall0.
 */
using System.IO;
using System.Linq;
using RenneVan;
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.SceneManagement;
using UnityEngine.UI;
using Xunit;

// The stable's second half from the start: dressing, colouring, the saved look, the photo, and the way to the landscaping
// mode and back (screen points from example/NurtureScene.cs; in front of a horse, for a dragged item its head is at
// (1475, 775), its mane at (1240, 725) and the sky at (500, 900); a hat it wears is at (1300, 695)).
public class NurtureStyleTests : GameTest
{
	private const string c_Window = "Windows/NurturingWindow";
	/// <summary>
	/// s_Horse is the tap that chooses the horse in front, and s_Body is the drop point on its
	/// body; the other points are the ones the class comment lists.
	/// </summary>
	private static readonly Vector3 s_Horse = new Vector3(960f, 500f);
	private static readonly Vector3 s_Body = new Vector3(960f, 480f);
	private static readonly Vector3 s_Head = new Vector3(1475f, 775f);
	private static readonly Vector3 s_Mane = new Vector3(1240f, 725f);
	private static readonly Vector3 s_Away = new Vector3(500f, 900f);
	private static readonly Vector3 s_Hat = new Vector3(1300f, 695f);

	private static GameplayManager Gameplay
	{
		get { return GameplayManager.Instance; }
	}

	/// <summary>
	/// Holds a value only after ChooseHorse has made a horse current.
	/// </summary>
	private static NurtureCharacter Horse
	{
		get { return NurtureManager.Instance.CurrentHorse; }
	}

	private static void StartGame()
	{
		// UnlockAll runs before the popup is closed, so no tutorial holds back the Style and
		// Colour tabs that these tests open.
		SceneManager.LoadScene("Nurture");
		Wait(1f);
		TutorialManager.Instance.UnlockAll();
		Click("Windows/TutorialPopup/Close");
	}

	// A horse chosen by a tap on the one in front, then a tab.
	private static void ChooseHorse(string i_Tab)
	{
		Press(s_Horse);
		Release();
		Wait(1.5f);
		Click(c_Window + "/NurturingGroup/Tabs/" + i_Tab);
		Wait(1f);
	}

	private static FashionDatas.Data Data(string i_ID)
	{
		// The explicit cast throws InvalidCastException when the entry found is not a
		// FashionDatas.Data.
		return (FashionDatas.Data)Gameplay.FashionDatas.GetData(i_ID);
	}

	private static FashionPanel Item(string i_ID)
	{
		// A panel is matched by an instantiated child of its Icon named after the ID plus
		// "(Clone)". GetComponentsInChildren skips inactive panels by default, so only the open
		// tab's items are found.
		return GameObject.Find(c_Window).GetComponentsInChildren<FashionPanel>().First(p => p.transform.Find("Icon/" + i_ID + "(Clone)") != null);
	}

	private static SkinPanel Colour(string i_ID)
	{
		// Colour panels are matched by swatch, not by ID: the Color image must equal the data's
		// m_Color exactly. If two entries share a colour, the first panel in hierarchy order wins.
		return GameObject.Find(c_Window).GetComponentsInChildren<SkinPanel>().First(p => p.transform.Find("Color").GetComponent<Image>().color == Data(i_ID).m_Color);
	}

	private static string Icon(BasePanel i_Panel)
	{
		// Brush and food panels are told apart by this sprite name.
		return i_Panel.transform.Find("Icon").GetComponent<Image>().sprite.name;
	}

	private static void TapItem(BasePanel i_Panel)
	{
		// The one-second wait lets the equip or colour change finish before the caller asserts.
		EventSystem.Click(i_Panel.gameObject);
		Wait(1f);
	}

	// A list item pulled up out of the list and dropped at i_To.
	private static void DragItem(BasePanel i_Panel, Vector3 i_To)
	{
		// The press lands at (300, 100) on the panel's own object. The first five steps go mostly
		// upward to (310, 250), which pulls the item out of the list rather than scrolling it. Ten
		// more steps then carry it to i_To before the release.
		Press(new Vector3(300f, 100f), i_Panel.gameObject);
		MoveTo(new Vector3(310f, 250f), 5);
		MoveTo(i_To, 10);
		Release();
		Wait(1f);
	}

	// A finger on what the horse wears at i_From, dragged to i_To.
	private static void DragWorn(Vector3 i_From, Vector3 i_To)
	{
		// No target object is given, so whatever lies under i_From on screen is picked up.
		Press(i_From);
		MoveTo(i_To, 10);
		Release();
		Wait(1f);
	}

	private static bool Checked(string i_ID)
	{
		// This reads activeSelf, so the mark counts as shown even if one of its parents is hidden.
		return Item(i_ID).transform.Find("Check").gameObject.activeSelf;
	}

	private static SkinnedMeshRenderer Worn(GameObject i_Horse, string i_ID)
	{
		// Transform.Find with a name and no slash searches direct children only, so the worn item
		// must sit right under the horse. A null result lets the tests assert that the item was
		// removed.
		Transform l_Item = i_Horse.transform.Find(i_ID + "_Worn(Clone)");
		return l_Item != null ? l_Item.GetComponent<SkinnedMeshRenderer>() : null;
	}

	// The worn item's mesh is bound to the horse's own bones, by the names the item lists.
	private static void AssertOnSkeleton(GameObject i_Horse, string i_ID, params string[] i_Bones)
	{
		SkinnedMeshRenderer l_Mesh = Worn(i_Horse, i_ID);
		Assert.NotNull(l_Mesh);
		Assert.True(l_Mesh.enabled);
		// The mesh must be rooted at the horse's own Root child, not at a copy of it.
		Assert.Same(i_Horse.transform.Find("Root"), l_Mesh.rootBone);
		// Assert.Equal compares the sequences in order, so the bones must also follow the order
		// the caller lists.
		Assert.Equal(i_Bones, l_Mesh.bones.Select(b => b.name));
		// IsChildOf is also true for the transform itself, so every bone must be i_Horse or lie
		// below it.
		Assert.All(l_Mesh.bones, b => Assert.True(b.IsChildOf(i_Horse.transform)));
	}

	// The coat, its decal and the mane, as the horse's model shows them.
	private static Color[] Look(GameObject i_Horse)
	{
		// sharedMaterials does not create per-renderer copies the way materials does. Slot 0 holds
		// the coat and its decal, slot 1 the mane, giving the order [coat, decal, mane] that the
		// asserts compare.
		Material[] l_Materials = i_Horse.transform.Find("Model").GetComponent<SkinnedMeshRenderer>().sharedMaterials;
		return new[] { l_Materials[0].GetColor("_Color"), l_Materials[0].GetColor("_DecalColor"), l_Materials[1].GetColor("_Color") };
	}

	private static bool Playing(AudioID_Global i_ID)
	{
		return AudioManager.Instance.IsPlaying(i_ID);
	}

	private static int Count(string i_Name)
	{
		// FindObjectsOfType skips inactive objects by default, so this counts only active objects
		// with exactly this name, such as FX clones.
		return Object.FindObjectsOfType<Transform>().Count(t => t.name == i_Name);
	}

	[Fact]
	public void DressingByTapOrDragWearsTheItemOnTheHorsesBonesAndTapOrDragOffTakesItOff()
	{
		// The fixed seed makes the horse's sequence of wishes repeat from run to run.
		Random.InitState(5);
		StartGame();
		ChooseHorse("Style");
		// Waits up to 300 one-second steps for a Fashion wish. Any other wish is dropped by
		// leaving with Back and choosing the horse again, after which the loop keeps waiting.
		for (int i = 0; i < 300 && NurtureManager.Instance.m_CurrentWish != NurtureManager.WishType.Fashion; ++i)
		{
			if (NurtureManager.Instance.m_CurrentWish != NurtureManager.WishType.None)
			{
				Click(c_Window + "/NurturingGroup/Back");
				Wait(3f);
				ChooseHorse("Style");
			}
			Wait(1f);
		}
		Assert.Equal(NurtureManager.WishType.Fashion, NurtureManager.Instance.m_CurrentWish);
		GameObject l_Horse = Horse.gameObject;

		EventSystem.Click(Item("Head_Flower").gameObject);
		// Sound and FX are checked after a single frame, before the one-second wait.
		Program.RunFrames(1);
		Assert.True(Playing(AudioID_Global.ui_item_equip) && Playing(AudioID_Global.chr_horse_styled_head));
		Assert.Equal(1, Count("ItemEquip(Clone)"));
		Wait(1f);
		AssertOnSkeleton(l_Horse, "Head_Flower", "Skull");
		Assert.True(Checked("Head_Flower"));
		Assert.Equal("Head_Flower", Gameplay.m_Fashion[(int)HorseType.Jumper].m_Head.m_DataID);
		// Equipping the wished-for item clears the wish.
		Assert.Equal(NurtureManager.WishType.None, NurtureManager.Instance.m_CurrentWish);

		// Tapped again: it comes off.
		EventSystem.Click(Item("Head_Flower").gameObject);
		Program.RunFrames(1);
		Assert.True(Playing(AudioID_Global.ui_item_remove));
		Wait(1f);
		Assert.Null(Worn(l_Horse, "Head_Flower"));
		Assert.False(Checked("Head_Flower"));
		// An empty string, not null, marks an empty slot in the save.
		Assert.Equal("", Gameplay.m_Fashion[(int)HorseType.Jumper].m_Head.m_DataID);

		// Dragged onto the horse, then pulled off it.
		DragItem(Item("Hooves_Boots"), s_Body);
		// Boots dropped on the body still bind to all four leg bones, since the item's slot
		// decides where it goes.
		AssertOnSkeleton(l_Horse, "Hooves_Boots", "Leg_FL", "Leg_FR", "Leg_BL", "Leg_BR");
		Assert.True(Checked("Hooves_Boots"));
		// The blanket is dropped at the head point yet binds to Spine, so any point on the horse
		// dresses the item's own slot.
		DragItem(Item("Body_Blanket"), s_Head);
		AssertOnSkeleton(l_Horse, "Body_Blanket", "Spine");
		DragWorn(s_Body, s_Away);
		Assert.Null(Worn(l_Horse, "Body_Blanket"));
		Assert.False(Checked("Body_Blanket"));
		Assert.Equal("", Gameplay.m_Fashion[(int)HorseType.Jumper].m_Body.m_DataID);
		// Pulling the blanket off leaves the boots worn and saved, because each slot is kept on
		// its own.
		Assert.Equal("Hooves_Boots", Gameplay.m_Fashion[(int)HorseType.Jumper].m_Shoes.m_DataID);
	}

	[Fact]
	public void ANewItemReplacesTheOneInItsSlotAndADropAwayFromTheHorseLeavesTheLookAsItWas()
	{
		StartGame();
		// The hat is unlocked before the tab is opened so that its panel is in the list.
		Gameplay.UnlockObject(Data("Head_Hat"));
		ChooseHorse("Style");
		GameObject l_Horse = Horse.gameObject;

		// The flower is put on by a tap first, so the hat dropped next replaces it in the same
		// head slot.
		TapItem(Item("Head_Flower"));
		DragItem(Item("Head_Hat"), s_Body);
		AssertOnSkeleton(l_Horse, "Head_Hat", "Skull");
		Assert.Null(Worn(l_Horse, "Head_Flower"));
		Assert.True(Checked("Head_Hat"));
		Assert.False(Checked("Head_Flower"));
		Assert.Equal("Head_Hat", Gameplay.m_Fashion[(int)HorseType.Jumper].m_Head.m_DataID);

		// Dropped in the sky: nothing is worn, the drop FX shows; a worn item let go on the horse stays on.
		DragItem(Item("Body_Blanket"), s_Away);
		Assert.Null(Worn(l_Horse, "Body_Blanket"));
		Assert.Equal(1, Count("DropItem(Clone)"));
		Assert.Equal("", Gameplay.m_Fashion[(int)HorseType.Jumper].m_Body.m_DataID);
		// The hat is grabbed where it sits on the head and let go on the body, so it is not
		// removed.
		DragWorn(s_Hat, s_Body);
		AssertOnSkeleton(l_Horse, "Head_Hat", "Skull");
		Assert.True(Checked("Head_Hat"));
	}

	[Fact]
	public void ATappedColourOrPaintDroppedOnTheBodyOrManeColoursTheHorse()
	{
		StartGame();
		ChooseHorse("Colour");
		GameObject l_Horse = Horse.gameObject;
		FashionDatas.Data l_Grey = Data("Skin_Grey");
		FashionDatas.Data l_Black = Data("Skin_Black");
		// The mane colour is kept so the first assert can show that a tap recolours only the coat
		// and its decal.
		Color l_Hair = Look(l_Horse)[2];

		EventSystem.Click(Colour("Skin_Grey").gameObject);
		Program.RunFrames(1);
		Assert.True(Playing(AudioID_Global.chr_horse_styled_color) && Playing(AudioID_Global.ui_item_equip));
		Assert.Equal(1, Count("ChangeSkinColor(Clone)"));
		// A Jumper's decal comes from m_ColorDecalJumper, not from m_Color.
		Assert.Equal(new[] { l_Grey.m_Color, l_Grey.m_ColorDecalJumper, l_Hair }, Look(l_Horse));

		DragItem(Colour("Skin_Black"), s_Mane);
		// Black dropped on the mane changes only the hair; the grey coat and decal stay.
		Assert.Equal(new[] { l_Grey.m_Color, l_Grey.m_ColorDecalJumper, l_Black.m_ColorHair }, Look(l_Horse));
		// Two ChangeSkinColor FX are counted because the one from the earlier tap is still active.
		Assert.Equal(2, Count("ChangeSkinColor(Clone)"));
		DragItem(Colour("Skin_Black"), s_Body);
		Assert.Equal(new[] { l_Black.m_Color, l_Black.m_ColorDecalJumper, l_Black.m_ColorHair }, Look(l_Horse));
		DragItem(Colour("Skin_Grey"), s_Away);
		// Grey dropped in the sky leaves all three colours black and shows the drop FX instead.
		Assert.Equal(new[] { l_Black.m_Color, l_Black.m_ColorDecalJumper, l_Black.m_ColorHair }, Look(l_Horse));
		Assert.Equal(1, Count("DropItem(Clone)"));
		Assert.Equal(1, Count("Skin_Grey(Clone)"));

		FashionSaveGame l_Saved = Gameplay.m_Fashion[(int)HorseType.Jumper];
		// Coat and hair are saved in separate slots, both Skin_Black after the drops on the body
		// and the mane.
		Assert.Equal(new[] { "Skin_Black", "Skin_Black" }, new[] { l_Saved.m_SkinColor.m_DataID, l_Saved.m_HairColor.m_DataID });
		Assert.True(TutorialManager.Instance.IsTutorialComplete(TutorialId.COLORATION_MENU));
	}

	[Fact]
	public void ANewColourShowsNewUntilItIsUsed()
	{
		StartGame();
		// The notification is added under "Fashion" before the unlock, and its badge appears on
		// the Landscaping HUD's Nurture button.
		Gameplay.AddNotification("Skin_Pink", "Fashion");
		Gameplay.UnlockObject(Data("Skin_Pink"));
		Click(c_Window + "/Landscaping");
		Wait(2f);
		Assert.NotNull(GameObject.Find("Windows/LandscapingWindow/Modes/Nurture/New/IcoNew(Clone)"));
		Click("Windows/LandscapingWindow/Modes/Nurture");
		Wait(2f);
		ChooseHorse("Colour");
		// A new colour badges the Style tab button, and the next asserts check that the badge
		// clears once the colour is used.
		Assert.NotNull(GameObject.Find(c_Window + "/NurturingGroup/Tabs/Style/New/IcoNew(Clone)"));
		Assert.NotNull(Colour("Skin_Pink").transform.Find("New/IcoNew(Clone)"));
		Assert.Null(Colour("Skin_Grey").transform.Find("New/IcoNew(Clone)"));
		TapItem(Colour("Skin_Pink"));
		// Tapping the pink colour clears its own badge and the tab's. The Landscaping HUD badge is
		// checked after the scene change that follows.
		Assert.Null(Colour("Skin_Pink").transform.Find("New/IcoNew(Clone)"));
		Assert.Null(GameObject.Find(c_Window + "/NurturingGroup/Tabs/Style/New/IcoNew(Clone)"));
		Click(c_Window + "/Landscaping");
		Wait(2f);
		Assert.Null(GameObject.Find("Windows/LandscapingWindow/Modes/Nurture/New/IcoNew(Clone)"));
	}

	[Fact]
	public void TheLookIsSavedAndEachHorseWearsItAgainInBothModes()
	{
		StartGame();
		ChooseHorse("Style");
		TapItem(Item("Head_Flower"));
		Click(c_Window + "/NurturingGroup/Tabs/Colour");
		Wait(1f);
		TapItem(Colour("Skin_Black"));
		DragItem(Colour("Skin_Grey"), s_Mane);
		// The look is captured before Restart so that it can be compared after the save is loaded
		// again.
		Color[] l_Look = Look(Horse.gameObject);

		Restart();
		StartGame();
		GameObject l_Jumper = GameObject.Find("Stall0/Jumper(Clone)");
		AssertOnSkeleton(l_Jumper, "Head_Flower", "Skull");
		Assert.Equal(l_Look, Look(l_Jumper));
		// Bella in Stall1 wears nothing, because the saved look belongs only to the Jumper's slot.
		Assert.Null(Worn(GameObject.Find("Stall1/Bella(Clone)"), "Head_Flower"));

		Click(c_Window + "/Landscaping");
		Wait(2f);
		// The Landscaping scene builds its own horses, so the saved look must be applied to them
		// as well.
		GameObject l_Racer = LandscapingManager.Instance.m_HorseList.First(h => h.m_Type == HorseType.Jumper).gameObject;
		AssertOnSkeleton(l_Racer, "Head_Flower", "Skull");
		Assert.Equal(l_Look, Look(l_Racer));
		GameObject l_Bella = LandscapingManager.Instance.m_HorseList.First(h => h.m_Type == HorseType.Bella).gameObject;
		Assert.Null(Worn(l_Bella, "Head_Flower"));
		// With no saved look, Bella shows grey from the Skin_Grey data.
		Assert.Equal(new[] { Data("Skin_Grey").m_Color, Data("Skin_Grey").m_Color, Data("Skin_Grey").m_ColorHair }, Look(l_Bella));

		// Back in the stable, the item put back on is taken off as any other.
		Click("Windows/LandscapingWindow/Modes/Nurture");
		Wait(2f);
		ChooseHorse("Style");
		Assert.True(Checked("Head_Flower"));
		// The flower is grabbed at the hat point and dropped in the sky, which removes it and
		// empties the saved head slot.
		DragWorn(s_Hat, s_Away);
		Assert.Null(Worn(Horse.gameObject, "Head_Flower"));
		Assert.Equal("", Gameplay.m_Fashion[(int)HorseType.Jumper].m_Head.m_DataID);
	}

	[Fact]
	public void AHorseWithNoSavedLookHasTheDefaultColoursOfItsHorseData()
	{
		// Bella's decal is her coat's colour, the others' their own decal of that colour.
		StartGame();
		foreach (HorseDatas.Data l_Data in Gameplay.HorseDatas.m_Items)
		{
			FashionDatas.Data l_Skin = Data(l_Data.m_SkinDataID);
			// Each horse is found in the stall whose number is its index in m_HorseOrder.
			GameObject l_Horse = GameObject.Find("Stall" + Gameplay.m_HorseOrder.IndexOf(l_Data.m_Type) + "/" + l_Data.m_Type + "(Clone)");
			// The expected decal colour comes from HelperFunctions.GetDecalColorFromID, which
			// picks the decal for the given horse type.
			Assert.Equal(new[] { l_Skin.m_Color, HelperFunctions.GetDecalColorFromID(l_Skin, l_Data.m_Type), Data(l_Data.m_HairDataID).m_ColorHair }, Look(l_Horse));
		}
	}

	[Fact]
	public void ThePhotoIsTakenWithoutTheWindowAndSavedToTheAlbumOrARefusedPermissionSaysItFailed()
	{
		StartGame();
		ChooseHorse("Groom");
		GameObject l_Window = GameObject.Find(c_Window);
		string l_Photo = c_Window + "/NurturingGroup/Photo";

		// EventSystem.Click runs in the current frame, so the window is checked hidden at once,
		// still hidden one frame later, and shown again after the second frame.
		EventSystem.Click(GameObject.Find(l_Photo));
		Assert.False(l_Window.activeSelf);
		Assert.True(Playing(AudioID_Global.ui_takepicture));
		Program.RunFrames(1);
		Assert.False(l_Window.activeSelf);
		Program.RunFrames(1);
		Assert.True(l_Window.activeSelf);
		// Time.timeScale is back at 1 after the shot.
		Assert.Equal(1f, Time.timeScale);
		Assert.Equal("The picture was saved to your album.", GameObject.Find("Windows/MessagePopup/Message").GetComponent<Text>().text);
		string[] l_Album = Directory.GetFiles(CoreFunctionalities.AlbumFolder);
		Assert.Single(l_Album);
		// The first four bytes are the standard PNG signature.
		Assert.Equal(new byte[] { 0x89, (byte)'P', (byte)'N', (byte)'G' }, File.ReadAllBytes(l_Album[0]).Take(4));
		// The temporary PNG in persistentDataPath is gone once the copy is in the album.
		Assert.False(File.Exists(Path.Combine(Application.persistentDataPath, "TempSaveFile.png")));
		Click("Windows/MessagePopup/Resume");
		Wait(1f);

		// With permission refused, the window still comes back and the failure message shows. The
		// album still holds only the first photo.
		CoreFunctionalities.PermissionAnswer = false;
		Click(l_Photo);
		Wait(0.5f);
		Assert.True(l_Window.activeSelf);
		Assert.Equal("The picture could not be saved.", GameObject.Find("Windows/MessagePopup/Message").GetComponent<Text>().text);
		Assert.Single(Directory.GetFiles(CoreFunctionalities.AlbumFolder));
	}

	[Fact]
	public void BackOnTheStableViewSavesAndOpensTheLandscapingHudWhoseNurtureButtonBringsTheStableBack()
	{
		StartGame();
		// The Flowers count is read before any reward, so the later assert can expect two more.
		int l_Flowers = Gameplay.GetItemCount(Gameplay.DecorDatas.GetData("Flowers"));
		ChooseHorse("Groom");
		// Fifty points fill level 1, so the level-up popup appears and its reward is collected.
		Gameplay.GainExperience(50);
		Wait(3.5f);
		Click("Windows/LevelUpPopup/LevelUp/Collect");
		Wait(1f);
		Click(c_Window + "/NurturingGroup/Back");
		Wait(3f);
		string l_Save = Path.Combine(Application.persistentDataPath, "SaveGame.dat");
		// Leaving the horse with Back does not write the save file.
		Assert.False(File.Exists(l_Save));

		// Escape is held for exactly one frame. On the stable view it writes the save and starts
		// loading the Landscaping scene.
		Input.SetKey(KeyCode.Escape, true);
		Program.RunFrames(1);
		Input.SetKey(KeyCode.Escape, false);
		Assert.True(File.Exists(l_Save));
		Assert.NotNull(GameObject.Find("Windows/LoadingWindow"));
		Wait(2f);
		Assert.Equal("Landscaping", SceneManager.GetActiveScene().name);
		Assert.NotNull(GameObject.Find("Windows/LandscapingWindow"));
		Assert.NotNull(GameObject.Find("Windows/HUDNotificationWindow"));
		Assert.Null(GameObject.Find(c_Window));
		Assert.Null(GameObject.Find("Windows/LoadingWindow"));

		// The nurture level's reward is in the decorations list; a landscaping level brings hay and a brush to the stable.
		Click("Windows/LandscapingWindow/Modes/Decorations");
		Wait(1f);
		// The Flowers entry shows the count from before plus the two from the nurture level's
		// reward.
		Assert.Equal((l_Flowers + 2).ToString(), GameObject.Find("Windows/LandscapingWindow/List/Scroll/Content/Flowers/BG/CountBG/Count").GetComponent<Text>().text);
		Click("Windows/LandscapingWindow/Edit/Done");
		Gameplay.GainExperience(50);
		Wait(3.5f);
		Click("Windows/LevelUpPopup/LevelUp/Collect");
		Wait(1f);

		Click("Windows/LandscapingWindow/Modes/Nurture");
		Assert.NotNull(GameObject.Find("Windows/LoadingWindow"));
		Wait(2f);
		Assert.Equal("Nurture", SceneManager.GetActiveScene().name);
		Assert.Null(GameObject.Find("Windows/LandscapingWindow"));
		ChooseHorse("Groom");
		// The nurture level stays at 2 across both scene changes.
		Assert.Equal("2", GameObject.Find(c_Window + "/LevelInfo/Level").GetComponent<TMPro.TextMeshProUGUI>().text);
		Assert.False(GameObject.Find(c_Window).GetComponentsInChildren<BrushPanel>().First(p => Icon(p) == "Brush_Soft").m_Lock.gameObject.activeSelf);
		Click(c_Window + "/NurturingGroup/Tabs/Feed");
		Wait(1f);
		FoodPanel l_Hay = GameObject.Find(c_Window).GetComponentsInChildren<FoodPanel>().First(p => Icon(p) == "Hay");
		Assert.False(l_Hay.m_Lock.gameObject.activeSelf);
		// Hay is unlocked with a count of 3.
		Assert.Equal("3", l_Hay.transform.Find("CountBG/Count").GetComponent<Text>().text);
	}
}
