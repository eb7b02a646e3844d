/*
 * Drives the game's window manager, popups, settings, credits, tutorials and localization through
 * their public calls and simulated input, then checks the outcome by reading the scene under the
 * "Windows" object. The helpers wrap the common steps: Open adds a window and runs one frame,
 * Escape presses and releases the back key over two frames, Text reads a label by path, and Stack
 * lists the root's window children in sibling order. Most assertions compare that list, so window
 * order in the scene is what gets tested. Where a window closes with an out step, the tests check
 * it is still listed right after the action and gone only after a wait.
 */
using System.Collections.Generic;
using System.Linq;
using DaltaZo;
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.UI;
using Xunit;
using ZenviTro;

// The window stack, its popups and the tutorials, opened and clicked as the game does.
public class WindowTests : GameTest
{
	/// <summary>
	/// Reads the singleton anew on each use, so after Restart the tests reach whatever instance is
	/// current then.
	/// </summary>
	private static WindowManager Windows
	{
		get { return WindowManager.Instance; }
	}

	/// <summary>
	/// The layer defaults to -1; the first test shows windows opened on layer 0 sit below
	/// default-layer ones, and windows on one layer stack in opening order.
	/// </summary>
	private static void Open(WindowID.ID i_ID, int i_Layer = -1)
	{
		Windows.AddWindow(i_ID, i_Layer);
		Program.RunFrames(1);
	}

	/// <summary>
	/// Key-down and key-up land in separate frames; the window reacting may still need more time to
	/// leave.
	/// </summary>
	private static void Escape()
	{
		Input.SetKey(KeyCode.Escape, true);
		Program.RunFrames(1);
		Input.SetKey(KeyCode.Escape, false);
		Program.RunFrames(1);
	}

	private static string Text(string i_Path)
	{
		// GameObject.Find returns null for a wrong path, so a bad path fails with an exception
		// rather than an assertion.
		return GameObject.Find(i_Path).GetComponent<Text>().text;
	}

	// The windows under the root, bottom to top.
	private static string[] Stack()
	{
		GameObject l_Windows = GameObject.Find("Windows");
		// With no root nothing is open, so an empty array lets Assert.Empty pass.
		if (l_Windows == null)
		{
			return new string[0];
		}
		Transform l_Root = l_Windows.transform;
		// Only direct children carrying a Window component count, so nested objects and other
		// children are skipped. Example: children SettingsPopup and MessagePopup give {
		// "SettingsPopup", "MessagePopup" }.
		return Enumerable.Range(0, l_Root.childCount).Select(i => l_Root.GetChild(i)).Where(t => t.GetComponent<Window>() != null).Select(t => t.name).ToArray();
	}

	[Fact]
	public void WindowsStackByLayerThenTimeAndClose()
	{
		// Layers -1, 0, -1, 0: both layer-0 message popups go to the bottom in opening order, the
		// two default-layer windows above them.
		Open(WindowID.ID.SettingsPopup);
		Open(WindowID.ID.MessagePopup, 0);
		Open(WindowID.ID.HorseMessagePopup);
		Open(WindowID.ID.MessagePopup, 0);
		Transform l_Root = GameObject.Find("Windows").transform;
		Assert.NotNull(l_Root.GetComponent<Canvas>().worldCamera);
		Assert.Same(l_Root.GetComponent<Canvas>().worldCamera, Windows.UICamera);
		Assert.Equal(new[] { "MessagePopup", "MessagePopup", "SettingsPopup", "HorseMessagePopup" }, Stack());
		Assert.Equal(2, Windows.GetWindows(WindowID.ID.MessagePopup).Length);
		// GetWindow gives child 1, the later of the two message popups and the higher one in the
		// stack.
		Assert.Same(l_Root.GetChild(1).GetComponent<Window>(), Windows.GetWindow(WindowID.ID.MessagePopup));
		// WindowOpen is true when any listed ID is open: the credits are not, the settings are.
		Assert.True(Windows.WindowOpen(WindowID.ID.CreditsWindow, WindowID.ID.SettingsPopup));
		Assert.False(Windows.WindowOpen(WindowID.ID.CreditsWindow));

		// One message popup leaves within a frame; for the settings the test waits half a second
		// before checking.
		Windows.RemoveWindow(WindowID.ID.MessagePopup);
		Program.RunFrames(1);
		Assert.Equal(new[] { "MessagePopup", "SettingsPopup", "HorseMessagePopup" }, Stack());
		Windows.RemoveWindows(WindowID.ID.SettingsPopup);
		Wait(0.5f);
		Assert.Equal(new[] { "MessagePopup", "HorseMessagePopup" }, Stack());

		Open(WindowID.ID.CreditsWindow);
		// CloseAllWindows empties the stack within one frame, and GetWindow then returns null.
		Windows.CloseAllWindows();
		Program.RunFrames(1);
		Assert.Empty(Stack());
		Assert.Null(Windows.GetWindow(WindowID.ID.MessagePopup));
	}

	[Fact]
	public void BackButtonGoesToTheTopWindowFirst()
	{
		Open(WindowID.ID.SettingsPopup);
		// Both popups end up above the settings in call order.
		MessagePopup.Show("A", "a");
		HorseMessagePopup.Show("B", "b");
		Program.RunFrames(1);
		Assert.Equal(new[] { "SettingsPopup", "MessagePopup", "HorseMessagePopup" }, Stack());
		// Each popup plays its out step, then goes.
		Escape();
		Assert.Equal(new[] { "SettingsPopup", "MessagePopup", "HorseMessagePopup" }, Stack());
		Wait(0.5f);
		Assert.Equal(new[] { "SettingsPopup", "MessagePopup" }, Stack());
		// Two presses with no wait between them still close both remaining windows.
		Escape();
		Escape();
		Wait(0.5f);
		Assert.Empty(Stack());

		// The credits take the back key: they close and the settings come back.
		Open(WindowID.ID.CreditsWindow);
		Escape();
		// No wait here: the settings are back right after the press.
		Assert.Equal(new[] { "SettingsPopup" }, Stack());
	}

	[Fact]
	public void MessagePopupsShowTextsAndIconAndResumeCloses()
	{
		foreach (WindowID.ID l_ID in new[] { WindowID.ID.MessagePopup, WindowID.ID.HorseMessagePopup })
		{
			ResourcesAsset l_Icon = new ResourcesAsset { m_Path = "UI/HorseIcon3" };
			if (l_ID == WindowID.ID.MessagePopup)
			{
				MessagePopup.Show("No more food", "You have none. Grow more.", l_Icon);
			}
			else
			{
				HorseMessagePopup.Show("No more food", "You have none. Grow more.", l_Icon);
			}
			Program.RunFrames(1);
			string l_Path = "Windows/" + l_ID;
			Assert.Equal("No more food", Text(l_Path + "/Title"));
			// The message comes back with a break inserted after the first sentence, so the
			// expected string differs from the one passed in.
			Assert.Equal("You have none. \n \nGrow more.", Text(l_Path + "/Message"));
			// The icon's first child must sit at its IconInfo offset and on the layer named UI.
			Transform l_Icon3D = GameObject.Find(l_Path + "/Icon").transform.GetChild(0);
			IconInfo l_Info = l_Icon3D.GetComponent<IconInfo>();
			Assert.Equal(l_Info.m_Offset, l_Icon3D.localPosition);
			Assert.Equal(LayerMask.NameToLayer("UI"), l_Icon3D.gameObject.layer);

			Click(l_Path + "/Resume");
			// Right after Resume the popup is still listed; it leaves only after the wait.
			Assert.Equal(new[] { l_ID.ToString() }, Stack());
			Wait(0.5f);
			Assert.Empty(Stack());
		}
	}

	[Fact]
	public void ConfirmationRunsTheChosenActionWhenItGoes()
	{
		List<string> l_Runs = new List<string>();
		Open(WindowID.ID.SettingsPopup);
		foreach (string l_Button in new[] { "Accept", "Cancel" })
		{
			// LoadPopup returns true when it opens and runs the setup; a second call while one is
			// pending returns false and its lambda never runs, as the final list check confirms.
			Assert.True(ConfirmationPopup.LoadPopup(p =>
			{
				p.SetInfoPopup("Quit?", "Leave the game.");
				p.callback_Accept = () => l_Runs.Add("accept");
				p.callback_Cancel = () => l_Runs.Add("cancel");
			}));
			Assert.False(ConfirmationPopup.LoadPopup(p => l_Runs.Add("second")));
			Program.RunFrames(2);
			Assert.Equal("Quit?", Text("Windows/ConfirmationPopup/Title"));
			Assert.Equal("Leave the game.", Text("Windows/ConfirmationPopup/Message"));
			// "Quit" is not passed in by the test, so the accept label comes from the popup
			// itself.
			Assert.Equal("Quit", Text("Windows/ConfirmationPopup/Accept/Label"));
			EventSystem.Click(GameObject.Find("Windows/ConfirmationPopup/" + l_Button));
			// The action runs when the popup goes, not at the click: after clicking Accept the
			// count is 0, after Cancel it is 1, that one being the earlier accept.
			Assert.Equal(l_Button == "Accept" ? 0 : 1, l_Runs.Count);
			Program.RunFrames(1);
			// One frame later the popup is gone and the chosen action has run.
			Assert.Equal(new[] { "SettingsPopup" }, Stack());
		}
		Assert.Equal(new[] { "accept", "cancel" }, l_Runs);
	}

	[Fact]
	public void SettingsTogglesKeptHelpCreditsAndBack()
	{
		Open(WindowID.ID.SettingsPopup);
		Assert.Equal(new[] { "Settings", "Help", "Credits" }, new[] { Text("Windows/SettingsPopup/Title"), Text("Windows/SettingsPopup/Help/Label"), Text("Windows/SettingsPopup/Credits/Label") });
		Assert.True(GameObject.Find("Windows/SettingsPopup/Music").GetComponent<EventToggle>().toggled);
		// Music turns off alone; sound stays on.
		Click("Windows/SettingsPopup/Music");
		Assert.False(OptionsManager.Instance.MusicActive);
		Assert.True(OptionsManager.Instance.SoundsActive);

		// The music choice survives Restart.
		Restart();
		Open(WindowID.ID.SettingsPopup);
		Assert.False(GameObject.Find("Windows/SettingsPopup/Music").GetComponent<EventToggle>().toggled);
		Assert.True(GameObject.Find("Windows/SettingsPopup/Sound").GetComponent<EventToggle>().toggled);
		Click("Windows/SettingsPopup/Sound");
		Assert.False(OptionsManager.Instance.SoundsActive);

		// Help replaces the settings with the tutorial popup, one page per entry in m_Helps.
		Click("Windows/SettingsPopup/Help");
		Wait(0.5f);
		TutorialData l_Data = Resources.Load<TutorialData>(TutorialData.DATA_PATH);
		Assert.Equal(new[] { "TutorialPopup" }, Stack());
		Assert.Equal(l_Data.m_Helps.Count, GameObject.Find("Windows/TutorialPopup/Scroll/Viewport/Content").transform.childCount);
		Click("Windows/TutorialPopup/Close");
		Wait(0.5f);

		Open(WindowID.ID.SettingsPopup);
		Click("Windows/SettingsPopup/Credits");
		Wait(0.5f);
		Assert.Equal(new[] { "CreditsWindow" }, Stack());
		// Escape from the credits brings the settings back; their Back button then closes them.
		Escape();
		Click("Windows/SettingsPopup/Back");
		Wait(0.5f);
		Assert.Empty(Stack());
	}

	[Fact]
	public void CreditsScrollToTheEndThenSettingsOpen()
	{
		Open(WindowID.ID.CreditsWindow);
		CreditsWindow l_Credits = (CreditsWindow)Windows.GetWindow(WindowID.ID.CreditsWindow);
		// After 20 seconds the text is between m_StartPos and m_EndPos, after 45 still rising with
		// the window open, and by 47.5 at rest with the settings back.
		Wait(20f);
		float l_Y = l_Credits.m_Credits.localPosition.y;
		Assert.InRange(l_Y, l_Credits.m_StartPos.y, l_Credits.m_EndPos.y);
		Wait(25f);
		Assert.True(l_Credits.m_Credits.localPosition.y > l_Y);
		Assert.Equal(new[] { "CreditsWindow" }, Stack());
		Wait(2.5f);
		// Precision 0 compares both values rounded to whole units.
		Assert.Equal(l_Credits.m_EndPos.y, l_Credits.m_Credits.localPosition.y, 0);
		Assert.Equal(new[] { "SettingsPopup" }, Stack());
	}

	[Fact]
	public void TutorialPagesPageAndSnapAndCloseCompletes()
	{
		List<TutorialId> l_Completed = new List<TutorialId>();
		List<TutorialId> l_Callbacks = new List<TutorialId>();
		TutorialManager.Instance.m_OnTutorialComplete += l_Completed.Add;
		// With 0.2 as the third argument, no window is up after one frame but one is after half a
		// second.
		TutorialManager.Instance.ShowTutorial(TutorialId.EDIT_OBJECTS, false, 0.2f, l_Callbacks.Add);
		Program.RunFrames(1);
		Assert.Empty(Stack());
		Wait(0.5f);
		string l_Path = "Windows/TutorialPopup/";
		Assert.Equal("Decorate", Text(l_Path + "Scroll/Viewport/Content/PanelHelp(Clone)/Title"));
		// Two pages: two indicators, the first lit, and on page one Previous is disabled with a
		// fully transparent arrow.
		Assert.Equal(2, GameObject.Find(l_Path + "Indicators").transform.childCount);
		Assert.True(GameObject.Find(l_Path + "Indicators").transform.GetChild(0).Find("On").gameObject.activeSelf);
		Assert.False(GameObject.Find(l_Path + "Previous").GetComponent<EventButton>().enabled);
		Assert.Equal(0f, GameObject.Find(l_Path + "Previous/Arrow").GetComponent<Image>().color.a);

		ScrollRect l_Scroll = GameObject.Find(l_Path + "Scroll").GetComponent<ScrollRect>();
		// Next scrolls over time: 0.2 seconds in the position is partway, two seconds later it
		// rests near 1, lighting the second indicator and hiding the Next arrow.
		Click(l_Path + "Next");
		Wait(0.2f);
		float l_Half = l_Scroll.horizontalNormalizedPosition;
		Wait(2f);
		Assert.InRange(l_Half, 0.1f, 0.95f);
		Assert.InRange(l_Scroll.horizontalNormalizedPosition, 0.99f, 1f);
		Assert.True(GameObject.Find(l_Path + "Indicators").transform.GetChild(1).Find("On").gameObject.activeSelf);
		Assert.Equal(0f, GameObject.Find(l_Path + "Next/Arrow").GetComponent<Image>().color.a);
		Assert.Equal(1f, GameObject.Find(l_Path + "Previous/Arrow").GetComponent<Image>().color.a);
		Click(l_Path + "Previous");
		Wait(2f);
		Assert.InRange(l_Scroll.horizontalNormalizedPosition, 0f, 0.01f);

		// Completion is recorded only on close, and both the manager event and the callback get
		// the ID exactly once.
		Assert.False(TutorialManager.Instance.IsTutorialComplete(TutorialId.EDIT_OBJECTS));
		Click(l_Path + "Close");
		Wait(0.5f);
		Assert.Empty(Stack());
		Assert.True(TutorialManager.Instance.IsTutorialComplete(TutorialId.EDIT_OBJECTS));
		Assert.Equal(new[] { TutorialId.EDIT_OBJECTS }, l_Completed);
		Assert.Equal(new[] { TutorialId.EDIT_OBJECTS }, l_Callbacks);

		// Complete: not again unless forced. A single page hides the arrows and the scrolling.
		TutorialManager.Instance.ShowTutorial(TutorialId.EDIT_OBJECTS, false);
		Wait(0.5f);
		Assert.Empty(Stack());
		TutorialManager.Instance.ShowTutorial(TutorialId.MOVE_CAMERA, false);
		Wait(0.5f);
		Transform l_Popup = Windows.GetWindow(WindowID.ID.TutorialPopup).transform;
		Assert.False(l_Popup.Find("Previous").gameObject.activeSelf || l_Popup.Find("Next").gameObject.activeSelf);
		// One page leaves horizontal scrolling off and no indicators.
		Assert.False(GameObject.Find(l_Path + "Scroll").GetComponent<ScrollRect>().horizontal);
		Assert.Equal(0, GameObject.Find(l_Path + "Indicators").transform.childCount);
		Escape();
		// Escape with no wait already marks the tutorial complete.
		Assert.True(TutorialManager.Instance.IsTutorialComplete(TutorialId.MOVE_CAMERA));
	}

	[Fact]
	public void TutorialStaysCompleteAfterSaveAndReload()
	{
		TutorialManager.Instance.ShowTutorial(TutorialId.GROOM_MENU, false);
		Wait(0.5f);
		Click("Windows/TutorialPopup/Close");
		// Saving before Restart keeps the completion; afterwards an unforced show opens nothing,
		// not even the window root.
		SaveGameManager.Instance.SaveAllData();

		Restart();
		Assert.True(TutorialManager.Instance.IsTutorialComplete(TutorialId.GROOM_MENU));
		Assert.False(TutorialManager.Instance.IsTutorialComplete(TutorialId.STYLE_MENU));
		TutorialManager.Instance.ShowTutorial(TutorialId.GROOM_MENU, false);
		Wait(0.5f);
		Assert.Null(GameObject.Find("Windows"));
	}

	[Fact]
	public void EveryLocIDHasItsText()
	{
		foreach (LocID l_ID in System.Enum.GetValues(typeof(LocID)))
		{
			// A result equal to the enum name counts as a missing text.
			Assert.NotEqual(l_ID.ToString(), LocalizationManager.Instance.GetString(l_ID));
		}
		Assert.Equal("Settings", LocalizationManager.Instance.GetString(LocID.id_Settings_Title));
		// The argument is filled into the text: 3 gives "x3".
		Assert.Equal("x3", LocalizationManager.Instance.GetString(LocID.id_LevelUp_Quantity, 3));
	}
}
