/*
 * Checks the asset viewer scene and a set of small components by building their scenes and input
 * in code. Touch writes simulated fingers to the input for one frame and Swipe chains three such
 * frames into a one-finger drag; OpenViewer loads the viewer and opens its info panel, whose texts
 * report the view position, zoom and rotation. The other tests create GameObjects, animator
 * controllers, meshes and scroll lists directly, run frames or wait in game time, then assert on
 * the effect. Viewer settings kept in static fields outlive a test, so the normalization test
 * resets its flag in finally.
 */
using System.Collections.Generic;
using System.Linq;
using TMPro;
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.SceneManagement;
using UnityEngine.UI;
using Xunit;

// The asset viewer, the mesh tools, asset bundles, iCloud, language visuals and the small components.
public class ViewerTests : GameTest
{

	private static string Text(string i_Path)
	{
		// Reads a UI Text found by its full hierarchy path.
		return GameObject.Find(i_Path).GetComponent<Text>().text;
	}

	// Fingers on the screen for one frame: new ones begin (with the device's tap count), held ones move; none given: all lift.
	private static void Touch(int i_Taps, params float[] i_XY)
	{
		Touch[] l_Held = Input.touches;
		// With no coordinates the array keeps the held count so that every finger can end;
		// otherwise there is one touch per x, y pair.
		Touch[] l_Touches = new Touch[i_XY.Length == 0 ? l_Held.Length : i_XY.Length / 2];
		for (int i = 0; i < l_Touches.Length; ++i)
		{
			// Index i reuses the held touch so its fingerId stays; a finger beyond the held ones
			// begins with fingerId i and the given tap count.
			Touch l_Touch = i < l_Held.Length ? l_Held[i] : new Touch { fingerId = i, phase = TouchPhase.Began, tapCount = i_Taps };
			if (i_XY.Length == 0)
			{
				l_Touch.phase = TouchPhase.Ended;
			}
			else
			{
				// Held fingers move; new ones keep Began for their first frame.
				l_Touch.phase = i < l_Held.Length ? TouchPhase.Moved : l_Touch.phase;
				l_Touch.position = new Vector2(i_XY[2 * i], i_XY[2 * i + 1]);
			}
			l_Touches[i] = l_Touch;
		}
		// The touches last one frame, the frame that RunFrames runs.
		Input.SetTouches(l_Touches);
		Program.RunFrames(1);
	}

	private static void Swipe(float i_FromX, float i_ToX, float i_Y = 500f)
	{
		// Begin, move and lift in three frames, then a second for the view to settle; from greater
		// than to is a drag to the left, which goes to the next model.
		Touch(1, i_FromX, i_Y);
		Touch(1, i_ToX, i_Y);
		Touch(1);
		Wait(1f);
	}

	private static AssetViewerManager OpenViewer()
	{
		SceneManager.LoadScene("AssetViewer");
		Wait(0.1f);
		// The settings menu and its Infos button open the info panel whose texts the tests read.
		Click("AssetViewer/Window/Menu/Settings");
		Click("AssetViewer/Window/Settings/Infos");
		return Object.FindObjectOfType<AssetViewerManager>();
	}

	[Fact]
	public void NormalizedPutsTheModelsInNameOrderInOneUnitBoxesInFrontOfTheCamera()
	{
		OpenViewer();
		Click("AssetViewer/Window/Settings/Normalized");
		Wait(1f);
		try
		{
			// Normalized, the first model's view centre is at 0.5 and one swipe to the left moves
			// it to 2.0.
			Assert.Equal("(0.50, 0.50)", Text("AssetViewer/Window/Infos/Position"));
			Assert.Equal("-1.70", Text("AssetViewer/Window/Infos/Zoom"));
			Swipe(1500f, 300f);
			Assert.Equal("(2.00, 0.50)", Text("AssetViewer/Window/Infos/Position"));
		}
		finally
		{
			// The setting is static, as in the game: the other tests start without it.
			AssetViewerManager.m_IsNormalizeModel = false;
		}
	}

	[Fact]
	public void ViewerLaysOutModelsInNameOrderAndSwipesBetweenThem()
	{
		AssetViewerManager l_Viewer = OpenViewer();
		// Models are ordered by name, not by child order.
		Assert.Equal(new[] { "Barn", "Horse", "Saddle" }, l_Viewer.ListAssetEllements.ConvertAll(e => e.m_GameObject.name));
		// Barn 4 wide, Horse 2.2, Saddle 0.8: each 4 from the one before it.
		Assert.Equal(new[] { 2f, 9.1f, 14.6f }, l_Viewer.ListAssetEllements.ConvertAll(e => Mathf.Round(e.m_TotalBounds.center.x * 10f) / 10f));
		// Trace: Barn spans 0 to 4, centre 2; Horse starts at 4 + 4 = 8, centre 9.1; Saddle starts
		// at 10.2 + 4 = 14.2, centre 14.6. The view starts on the barn.
		Assert.Equal("(2.00, 1.50)", Text("AssetViewer/Window/Infos/Position"));
		string l_Zoom = Text("AssetViewer/Window/Infos/Zoom");

		// A drag of 300 pixels is not enough to change model; one of 1200 is.
		Swipe(1500f, 1200f);
		Assert.Equal("(2.00, 1.50)", Text("AssetViewer/Window/Infos/Position"));
		Swipe(1500f, 300f);
		Assert.Equal("(9.10, 1.00)", Text("AssetViewer/Window/Infos/Position"));
		// The dropdown lists None, then the horse's animations.
		Assert.Equal(new[] { "None", "Walk", "Gallop" }, GameObject.Find("AssetViewer/Window/Animation/Name").GetComponent<Dropdown>().options.ConvertAll(o => o.text));
		Swipe(1500f, 300f);
		// At the last model a further swipe to the left stays on the saddle.
		Swipe(1500f, 300f);
		Assert.Equal("(14.60, 0.30)", Text("AssetViewer/Window/Infos/Position"));
		// Two swipes to the right bring back the barn with the zoom it started with.
		Swipe(300f, 1800f);
		Swipe(300f, 1800f);
		Assert.Equal("(2.00, 1.50)", Text("AssetViewer/Window/Infos/Position"));
		Assert.Equal(l_Zoom, Text("AssetViewer/Window/Infos/Zoom"));
	}

	[Fact]
	public void ModelFlagsCountEveryChildInactiveOnesToo()
	{
		// "101" with the first child (Saddle) inactive; "11", shorter than the children, with the last (Barn) inactive.
		foreach (string l_Flags in new[] { "101", "11" })
		{
			SceneManager.LoadScene("AssetViewer");
			AssetViewerManager l_Viewer = Object.FindObjectOfType<AssetViewerManager>();
			// A model is listed only when its child is active and its flag, matched by child index
			// counting inactive children, is 1; with "101" the inactive Saddle and the Horse
			// flagged 0 drop out.
			l_Viewer.m_AssetViewerSettings.m_ListActive = l_Flags;
			// Changed in the frame of the load, before the wait lets the viewer build its list.
			l_Viewer.m_RootViewer.transform.GetChild(l_Flags == "101" ? 0 : 2).gameObject.SetActive(false);
			Wait(0.1f);
			Assert.Equal(l_Flags == "101" ? new[] { "Barn" } : new[] { "Horse", "Saddle" }, l_Viewer.ListAssetEllements.ConvertAll(e => e.m_GameObject.name));
		}
	}

	[Fact]
	public void TwoFingersZoomAndPanDoubleTapResetsSliderRotates()
	{
		AssetViewerManager l_Viewer = OpenViewer();
		Transform l_Camera = l_Viewer.m_ViewerPosition;
		Vector3 l_Start = l_Camera.position;
		// A swipe at y 60 leaves the camera where it was.
		Swipe(1500f, 300f, 60f);
		Assert.Equal(l_Start, l_Camera.position);

		// Two fingers 120 pixels apart spread to 220 over five frames while both move 100 pixels
		// down.
		Touch(1, 900f, 500f, 1020f, 500f);
		for (int i = 1; i <= 5; ++i)
		{
			Touch(1, 900f - 10f * i, 500f - 20f * i, 1020f + 10f * i, 500f - 20f * i);
		}
		Touch(1);
		Wait(1f);
		// Spreading zooms in by at least 1.5 but not past −1.55; moving the fingers down raises
		// the camera by more than 0.5.
		Assert.InRange(l_Camera.position.z, l_Start.z + 1.5f, -1.55f);
		Assert.True(l_Camera.position.y > l_Start.y + 0.5f);
		// The zoom text is the camera z with two decimals.
		Assert.Equal(l_Camera.position.z.ToString("F2"), Text("AssetViewer/Window/Infos/Zoom"));

		// Tap and lift, then a tap with tapCount 2: the double tap puts the camera back where it
		// started.
		Touch(1, 960f, 540f);
		Touch(1);
		Touch(2, 960f, 540f);
		Touch(2);
		Wait(1f);
		Assert.True(Vector3.Distance(l_Start, l_Camera.position) < 0.001f);

		// A slider value of 0.25 reads as −90.00 and turns the first model by 90 degrees about y.
		GameObject.Find("AssetViewer/Window/Rotation").GetComponent<Slider>().value = 0.25f;
		Program.RunFrames(1);
		Assert.Equal("-90.00", Text("AssetViewer/Window/Infos/Rotation"));
		Assert.True(Quaternion.Angle(Quaternion.Euler(0f, 90f, 0f), l_Viewer.ListAssetEllements[0].m_Transform.rotation) < 0.01f);
	}

	[Fact]
	public void ControlsSwitchShaderWireframeBackgroundGridAndPlayAnimations()
	{
		AssetViewerManager l_Viewer = OpenViewer();
		Renderer l_Barn = GameObject.Find("AssetViewer/RootViewer/Barn").GetComponent<Renderer>();
		Renderer l_Body = GameObject.Find("AssetViewer/RootViewer/Horse/Body").GetComponent<Renderer>();
		Renderer l_Wire = GameObject.Find("AssetViewer/RootViewer/Horse/Body/Wire_Body").GetComponent<Renderer>();
		Assert.False(l_Wire.enabled);
		Click("AssetViewer/Window/Menu/Shaders");
		// Each click on Shader steps on: the viewer material with the unlit shader, then the
		// Lambert shader, then back to each renderer's own material instance.
		Click("AssetViewer/Window/Shaders/Shader");
		Assert.Same(l_Viewer.m_MatAssetViewer, l_Barn.sharedMaterial);
		Assert.Same(l_Viewer.m_Unlit, l_Barn.sharedMaterial.shader);
		Click("AssetViewer/Window/Shaders/Shader");
		Assert.Same(l_Viewer.m_Lambert, l_Body.sharedMaterial.shader);
		Click("AssetViewer/Window/Shaders/Shader");
		Assert.Equal("Barn (Instance)", l_Barn.sharedMaterial.name);

		// Wire adds the wireframe over the body; OnlyWire hides the body, with a wire alpha of
		// 0.2; clicking both again restores the body alone.
		Click("AssetViewer/Window/Shaders/Wire");
		Assert.True(l_Wire.enabled && l_Body.enabled);
		Click("AssetViewer/Window/Shaders/OnlyWire");
		Assert.True(l_Wire.enabled && !l_Body.enabled);
		Assert.Equal(0.2f, l_Wire.sharedMaterial.GetFloat("_V_WIRE_Alpha"));
		Click("AssetViewer/Window/Shaders/WireColor");
		Assert.Equal(Color.black, l_Wire.sharedMaterial.GetColor("_V_WIRE_Color"));
		Click("AssetViewer/Window/Shaders/OnlyWire");
		Click("AssetViewer/Window/Shaders/Wire");
		Assert.True(!l_Wire.enabled && l_Body.enabled);
		Click("AssetViewer/Window/Shaders/BGColor");
		Assert.Equal(Color.black, l_Viewer.m_ViewerCameraBackGround.backgroundColor);

		Click("AssetViewer/Window/Menu/Settings");
		// Each settings button changes one value, checked below; Grid turns off the drawing of the
		// grid.
		Click("AssetViewer/Window/Settings/Background");
		Click("AssetViewer/Window/Settings/GridSize");
		Click("AssetViewer/Window/Settings/GridGranule");
		Click("AssetViewer/Window/Settings/GridColor");
		Assert.True(l_Viewer.m_Background.activeSelf);
		Assert.Equal(10, AssetViewerCamera.m_GridSize);
		Assert.Equal(0.1f, AssetViewerCamera.m_Offset);
		Assert.Equal(Color.red, l_Viewer.m_AssetViewerCamera.m_LineColor);
		Click("AssetViewer/Window/Settings/Grid");
		Assert.False(AssetViewerCamera.m_IsDrawGrid);

		// One swipe to the left selects the horse, the model with animations.
		Swipe(1500f, 300f);
		AssetViewerWindow l_Window = l_Viewer.m_AssetViewerWindow;
		Animator l_Animator = GameObject.Find("AssetViewer/RootViewer/Horse").GetComponent<Animator>();
		Click("AssetViewer/Window/Menu/Animation");
		// Each click on the name dropdown selects the next animation, Walk and then Gallop.
		Click("AssetViewer/Window/Animation/Name");
		Click("AssetViewer/Window/Animation/Play");
		Wait(0.2f);
		Assert.Equal(Animator.StringToHash("Base Layer.Walk"), l_Animator.GetCurrentAnimatorStateInfo(0).fullPathHash);
		// The rotation slider is disabled while an animation plays and enabled again after Stop.
		Assert.False(l_Window.m_RotationSlider.enabled);
		Click("AssetViewer/Window/Animation/Name");
		Wait(0.2f);
		Assert.Equal(Animator.StringToHash("Base Layer.Gallop"), l_Animator.GetCurrentAnimatorStateInfo(0).fullPathHash);
		// Play again pauses by setting the animator speed to 0.
		Click("AssetViewer/Window/Animation/Play");
		Assert.Equal(0f, l_Animator.speed);
		Click("AssetViewer/Window/Animation/Stop");
		Wait(0.2f);
		// Stop returns the horse to its Empty state.
		Assert.Equal(Animator.StringToHash("Base Layer.Empty"), l_Animator.GetCurrentAnimatorStateInfo(0).fullPathHash);
		Assert.True(l_Window.m_RotationSlider.enabled);
		// The saddle has no animations, so Play is disabled and the dropdown is empty.
		Swipe(1500f, 300f);
		Assert.True(l_Window.m_PlayAnimation.disabled);
		Assert.Empty(l_Window.m_DropdownAnimationName.options);
	}

	/// <summary>
	/// A singleton whose GetBundles is reached through reflection by the DynamicCall below and adds
	/// "fences" to the scene's bundles.
	/// </summary>
	public class BundleUser : Singleton<BundleUser>
	{
		public List<string> GetBundles()
		{
			return new List<string> { "fences" };
		}
	}

	[Fact]
	public void BundlesForSceneLoadWithDependenciesCountedAndUnloaded()
	{
		AssetbundleForScene l_ForScene = ScriptableObject.CreateInstance<AssetbundleForScene>();
		l_ForScene.m_AssetbundleNames.Add("horses");
		l_ForScene.m_DynamicCalls.Add(new AssetbundleForScene.DynamicCall(typeof(BundleUser), typeof(BundleUser).GetMethod("GetBundles")));
		List<string> l_Names = l_ForScene.GetAllAssetbundleNames();
		// The names from the dynamic call come before the listed ones.
		Assert.Equal(new[] { "fences", "horses" }, l_Names);

		// Two frames make the manager ready before any load.
		AssetbundleManager l_Manager = new GameObject("Bundles").AddComponent<AssetbundleManager>();
		Program.RunFrames(2);
		Assert.True(l_Manager.IsReady);
		l_Names.ForEach(n => l_Manager.LoadAssetBundle(n));
		Program.RunFrames(2);
		Dictionary<string, AssetbundleManager.LoadedAssetbundle> l_Bundles = l_Manager.GetDebugAssetbundles();
		// "shared" is counted twice because both loaded bundles depend on it.
		Assert.Equal(new[] { 2, 1, 1 }, new[] { "shared", "fences", "horses" }.Select(n => l_Bundles[n].m_ReferencedCount));
		GameObject l_Pony = l_Manager.GetAssetBundle("horses").LoadAsset<GameObject>("Pony");
		Assert.Equal("Pony", l_Pony.name);
		Assert.Equal("Saddle", l_Manager.GetAssetBundle("shared").LoadAsset<GameObject>("Saddle").name);

		// Unloading with true also unloads the objects loaded from the bundle, so Pony compares
		// equal to null and shared drops to one reference.
		l_Manager.UnLoadAssetBundle("horses", true);
		Program.RunFrames(1);
		Assert.Null(l_Manager.GetAssetBundle("horses"));
		Assert.True(l_Pony == null);
		Assert.Equal(1, l_Bundles["shared"].m_ReferencedCount);
		// A download that fails leaves no entry to wait on: the unload of all below ends.
		l_Manager.LoadAssetBundle("missing");
		Program.RunFrames(1);
		Assert.False(l_Bundles.ContainsKey("missing"));
		AssetBundle l_Shared = l_Manager.GetAssetBundle("shared");
		// Unloading everything empties the dictionary and unloads shared, although other code
		// still holds its AssetBundle.
		l_Manager.UnLoadAllAssetBundle(false);
		Program.RunFrames(1);
		Assert.Empty(l_Bundles);
		Assert.True(l_Shared == null);
	}

	[Fact]
	public void ICloudIsUnavailableAndTheExampleOnlyStarts()
	{
		List<string> l_Log = new List<string>();
		Application.logMessageReceived += (i_Message, i_Stack, i_Type) => l_Log.Add(i_Message);
		new GameObject("iCloudExample").AddComponent<iCloudExample>();
		Program.RunFrames(2);
		iCloudManager l_Cloud = iCloudManager.Instance;
		Assert.Contains("==> Start testing iCloud example <==", l_Log);
		// Where iCloud is unavailable every query is false, the state is NOT_READY and the file
		// calls do nothing, writing no file.
		Assert.False(l_Cloud.IsiCloudAvailable() || l_Cloud.IsReady() || l_Cloud.IsSynching() || l_Cloud.Init(null));
		Assert.Equal(iCloudManager.CloudState.NOT_READY, l_Cloud.GetCurrentState());
		string l_File = Application.persistentDataPath + "/test.dat";
		Assert.False(l_Cloud.SaveFile(l_File) || l_Cloud.LoadFile(l_File) || l_Cloud.DeleteFile(l_File) || l_Cloud.SyncFiles() || l_Cloud.IsFileOnCloud(l_File));
		Assert.Empty(l_Cloud.GetFileList());
		Assert.False(System.IO.File.Exists(l_File));
	}

	private static TMP_Text Label(TMP_FontAsset i_Font, Material i_Material, params ReplaceTMPFont.ModifInfo[] i_Modifications)
	{
		GameObject l_Object = new GameObject("Label", typeof(RectTransform));
		// The object is created inactive so that the modifications are in place before
		// ReplaceTMPFont runs on activation.
		l_Object.SetActive(false);
		TMP_Text l_Text = l_Object.AddComponent<TextMeshProUGUI>();
		l_Text.font = i_Font;
		l_Text.fontSharedMaterial = i_Material;
		l_Text.fontSize = 36f;
		l_Object.AddComponent<ReplaceTMPFont>().m_LanguageModifications.AddRange(i_Modifications);
		l_Object.SetActive(true);
		return l_Text;
	}

	[Fact]
	public void LanguageVisualsSwapFontMaterialSizesAndTitle()
	{
		TMP_FontAsset l_Latin = ScriptableObject.CreateInstance<TMP_FontAsset>(), l_Japanese = ScriptableObject.CreateInstance<TMP_FontAsset>();
		// Two copies of the outline material: one replaces it for Japanese, the other is the
		// default for materials without a replacement.
		Material l_Outline = new Material(Shader.Find("TMP")) { name = "Outline" }, l_JapaneseOutline = new Material(l_Outline), l_JapaneseDefault = new Material(l_Outline);
		LocalizationManager l_Localization = LocalizationManager.Instance;
		l_Localization.m_Language = LanguageCode.JA;
		LocalizationManager.FontOverwrite l_Fonts = new LocalizationManager.FontOverwrite { m_TMPFont = l_Latin, m_DefaultReplacement = l_JapaneseDefault };
		l_Fonts.m_FontInfos.Add(new LocalizationManager.FontInfo { m_LanguageCode = LanguageCode.JA, m_NewTMPFont = l_Japanese });
		l_Localization.m_LanguageOverwriteFonts.Add(l_Fonts);
		l_Localization.m_MaterialOverwrite.Add(new LocalizationManager.MaterialOverwrite { m_Original = l_Outline, m_Replacement = l_JapaneseOutline });
		LocalizationManager.AvailableLanguage l_Japan = new LocalizationManager.AvailableLanguage { m_LanguageCode = LanguageCode.JA, m_YMove = 20f };
		l_Japan.m_TitleLogo.m_Path = "Icons/Title_JA";
		l_Localization.m_AvailableLanguages.Add(l_Japan);

		ReplaceTMPFont.ModifInfo l_English = new ReplaceTMPFont.ModifInfo { m_Language = LanguageCode.EN }, l_InJapanese = new ReplaceTMPFont.ModifInfo { m_Language = LanguageCode.JA };
		l_English.m_Modifications.Add(new ReplaceTMPFont.ModifInfo.SubInfo { m_Type = ReplaceTMPFont.ModifInfo.ModifType.FontSize, m_Value = 50f });
		// Types 1, 2 and 3 with values 10, 20 and 30, which the asserts read back as font size,
		// line spacing and y position.
		foreach (float l_Type in new[] { 1f, 2f, 3f })
		{
			l_InJapanese.m_Modifications.Add(new ReplaceTMPFont.ModifInfo.SubInfo { m_Type = (ReplaceTMPFont.ModifInfo.ModifType)l_Type, m_Value = 10f * l_Type });
		}
		// The width becomes 300 while the height keeps the 100 of a new RectTransform.
		l_InJapanese.m_Modifications.Add(new ReplaceTMPFont.ModifInfo.SubInfo { m_Type = ReplaceTMPFont.ModifInfo.ModifType.Width, m_Value = 300f });
		// The language is Japanese, so the English size 50 is ignored and the Japanese font and
		// outline material are swapped in.
		TMP_Text l_Title = Label(l_Latin, l_Outline, l_English, l_InJapanese);
		Assert.Same(l_Japanese, l_Title.font);
		Assert.Same(l_JapaneseOutline, l_Title.fontSharedMaterial);
		Assert.Equal(new[] { 10f, 20f, 30f }, new[] { l_Title.fontSize, l_Title.lineSpacing, ((RectTransform)l_Title.transform).anchoredPosition.y });
		Assert.Equal(new Vector2(300f, 100f), ((RectTransform)l_Title.transform).sizeDelta);
		// A material with no replacement in the list gets the default replacement of the font.
		Assert.Same(l_JapaneseDefault, Label(l_Latin, new Material(l_Outline) { name = "Plain" }).fontSharedMaterial);
		// A label already in the Japanese font keeps it, and with no Japanese entry its size stays
		// 36.
		TMP_Text l_Other = Label(l_Japanese, l_Outline, l_English);
		Assert.Same(l_Japanese, l_Other.font);
		Assert.Equal(36f, l_Other.fontSize);

		// The title logo loads the sprite at the language's path and moves up by m_YMove: 100 + 20
		// = 120.
		GameObject l_Logo = new GameObject("Logo", typeof(Image), typeof(ReplaceTitle));
		l_Logo.transform.position = new Vector3(0f, 100f, 0f);
		Program.RunFrames(1);
		Assert.Equal("Title_JA", l_Logo.GetComponent<Image>().sprite.name);
		Assert.Equal(120f, l_Logo.transform.position.y);
	}

	/// <summary>
	/// Its methods are private and are reached by name through the messages AnimatorCallback sends.
	/// </summary>
	public class Receiver : MonoBehaviour
	{
		public List<string> m_Calls = new List<string>();

		private void Entered()
		{
			m_Calls.Add("Entered");
		}

		private void Half()
		{
			m_Calls.Add("Half");
		}

		private void Ended()
		{
			m_Calls.Add("Ended");
		}

		private void Left()
		{
			m_Calls.Add("Left");
		}

		private void Looped()
		{
			m_Calls.Add("Looped");
		}
	}

	private static AnimatorStateDescription State(string i_Name, float i_Length, bool i_Loop, string i_To = null, string i_Trigger = null)
	{
		AnimatorStateDescription l_State = new AnimatorStateDescription { name = i_Name, length = i_Length, loop = i_Loop };
		if (i_To != null)
		{
			// A transition with a trigger leaves at once (exit time 0); one without leaves when
			// the state ends (exit time 1).
			l_State.transitions.Add(new AnimatorTransitionDescription { to = i_To, trigger = i_Trigger, exitTime = i_Trigger == null ? 1f : 0f });
		}
		return l_State;
	}

	private static AnimatorCallbackEvent Event(string i_State, AnimatorCallbackType i_Type, string i_Method, float i_Percentage = 0f)
	{
		// The hash of "Base Layer." plus the name matches the fullPathHash of the state.
		return new AnimatorCallbackEvent { m_StateHash = Animator.StringToHash("Base Layer." + i_State), m_EventType = i_Type, m_Method = i_Method, m_Percentage = i_Percentage };
	}

	[Fact]
	public void AnimatorCallbackSendsItsMessagesAtStatesStartEndAndPercentage()
	{
		GameObject l_Object = new GameObject("Popup");
		l_Object.SetActive(false);
		Animator l_Animator = l_Object.AddComponent<Animator>();
		RuntimeAnimatorController l_Controller = new RuntimeAnimatorController { defaultState = "In" };
		l_Controller.parameters.Add(new AnimatorParameterDescription { name = "Out" });
		l_Controller.parameters.Add(new AnimatorParameterDescription { name = "Back" });
		l_Controller.states.AddRange(new[] { State("In", 1.1f, false, "Idle"), State("Idle", 0.5f, true, "Out", "Out"), State("Out", 0.45f, false, "Idle", "Back") });
		l_Animator.runtimeAnimatorController = l_Controller;
		AnimatorCallback l_Callback = l_Object.AddComponent<AnimatorCallback>();
		l_Callback.m_Animator = l_Animator;
		l_Callback.m_Events.AddRange(new[] { Event("In", AnimatorCallbackType.EnterState, "Entered"), Event("In", AnimatorCallbackType.Percentage, "Half", 0.5f),
			Event("In", AnimatorCallbackType.EndAnim, "Ended"), Event("In", AnimatorCallbackType.ExitState, "Left"), Event("Idle", AnimatorCallbackType.StartAnim, "Looped"),
			Event("Out", AnimatorCallbackType.EndAnim, "Ended") });
		Receiver l_Receiver = l_Object.AddComponent<Receiver>();
		l_Object.SetActive(true);
		Wait(1f);
		// After 1 s of the 1.1 s In: entered, and half passed at 0.55 s.
		Assert.Equal(new[] { "Entered", "Half" }, l_Receiver.m_Calls);
		Wait(0.2f);
		// By 1.2 s In has ended and been left, and Idle has started; Ended arrives once although
		// it is listed for In and for Out.
		Assert.Equal(new[] { "Entered", "Half", "Ended", "Left", "Looped" }, l_Receiver.m_Calls.Distinct());
		Assert.Single(l_Receiver.m_Calls, "Ended");
		l_Receiver.m_Calls.Clear();
		l_Animator.SetTrigger("Out");
		Wait(1f);
		// The Out trigger leaves Idle at once, so Idle does not start again.
		Assert.DoesNotContain("Looped", l_Receiver.m_Calls);
		// Out held at its end, then left: its end came once
		l_Animator.SetTrigger("Back");
		Wait(0.2f);
		Assert.Single(l_Receiver.m_Calls, "Ended");
	}

	private static AnimationClip Clip(string i_Name, float i_Length)
	{
		return new AnimationClip { name = i_Name, length = i_Length };
	}

	private static T Behaviour<T>(AnimatorStateDescription i_State) where T : StateMachineBehaviour
	{
		T l_Behaviour = ScriptableObject.CreateInstance<T>();
		i_State.behaviours.Add(l_Behaviour);
		return l_Behaviour;
	}

	[Fact]
	public void AnimationHelpersSetParametersPlayInIdleOutAndVaryStates()
	{
		GameObject l_Panel = new GameObject("Panel");
		// The panel stays inactive until all its components are set, so play-on-enable sees the
		// finished setup.
		l_Panel.SetActive(false);
		MeshRenderer l_Child = new GameObject("Art").AddComponent<MeshRenderer>();
		l_Child.transform.SetParent(l_Panel.transform);
		RuntimeAnimatorController l_Controller = new RuntimeAnimatorController { defaultState = "Hidden" };
		foreach (string l_Trigger in new[] { "In", "Out" })
		{
			l_Controller.parameters.Add(new AnimatorParameterDescription { name = l_Trigger });
		}
		l_Controller.states.AddRange(new[] { State("Hidden", 1f, true, "Shown", "In"), State("Shown", 1f, true, "Hidden", "Out") });
		Animator[] l_Animators = { l_Panel.AddComponent<Animator>(), l_Child.gameObject.AddComponent<Animator>() };
		PlayAnimator l_PlayAnimator = l_Panel.AddComponent<PlayAnimator>();
		l_PlayAnimator.m_PlayOnEnable = true;
		for (int i = 0; i < 2; ++i)
		{
			l_Animators[i].runtimeAnimatorController = l_Controller;
			// Group numbers 0 and 1 let PlayOut_Group act on one animator alone.
			l_PlayAnimator.m_Anims.Add(new PlayAnimator.AnimInfo { m_Anim = l_Animators[i], m_AnimIn = "In", m_AnimOut = "Out", m_GroupNumber = i });
		}
		EventAnimator l_Events = l_Panel.AddComponent<EventAnimator>();
		l_Events.m_HideChildrenRendererAtStart = true;
		l_Events.m_Root = true;
		l_Events.m_FirstAnimator = new EventAnimator.AnimatorData { m_Animator = l_Animators[0], m_Parameter = "Speed", m_ParameterType = AnimatorControllerParameterType.Float, m_FloatValue = 2f };
		l_Events.m_Animators.Add(new EventAnimator.AnimatorData { m_DataID = 1, m_Animator = l_Animators[1], m_Parameter = "Level", m_ParameterType = AnimatorControllerParameterType.Int, m_IntValue = 3 });
		l_Events.m_Animators.Add(new EventAnimator.AnimatorData { m_DataID = 2, m_Animator = l_Animators[1], m_Parameter = "Open", m_ParameterType = AnimatorControllerParameterType.Bool, m_BoolValue = true });
		Animation l_Animation = l_Panel.AddComponent<Animation>();
		l_Animation.playAutomatically = false;
		l_Animation.clips.AddRange(new[] { Clip("PopIn", 0.5f), Clip("Idle", 1f), Clip("PopOut", 0.5f) });
		PlayAnimation l_PlayAnimation = l_Panel.AddComponent<PlayAnimation>();
		l_PlayAnimation.m_PlayOnEnable = true;
		PlayAnimation.AnimInfo l_Info = new PlayAnimation.AnimInfo();
		l_Info.FeedClips(l_Animation);
		l_PlayAnimation.m_Anims.Add(l_Info);
		l_Panel.SetActive(true);
		// The number selects the data entry with that id: Level gets 3, while Open, of entry 2,
		// stays false.
		l_Panel.SendMessage("PlayAnimator", 1);
		Wait(0.3f);
		// The child's renderer is hidden when the root starts.
		Assert.False(l_Child.enabled);
		Assert.Equal(2f, l_Animators[0].GetFloat("Speed"));
		Assert.Equal(3, l_Animators[1].GetInteger("Level"));
		Assert.False(l_Animators[1].GetBool("Open"));
		// Play-on-enable has moved both animators to Shown through the In trigger.
		Assert.All(l_Animators, a => Assert.Equal(Animator.StringToHash("Base Layer.Shown"), a.GetCurrentAnimatorStateInfo(0).fullPathHash));
		Assert.True(l_Animation.IsPlaying("PopIn"));
		Wait(0.3f);
		// PopIn lasts 0.5 s, so by 0.6 s Idle plays.
		Assert.True(l_Animation.IsPlaying("Idle"));
		l_PlayAnimator.PlayOut_Group(1);
		l_PlayAnimation.PlayOut();
		Wait(0.1f);
		Assert.True(l_Animation.IsPlaying("PopOut"));
		// Only group 1, the child, is sent back to Hidden.
		Assert.Equal(new[] { "Base Layer.Shown", "Base Layer.Hidden" }.Select(Animator.StringToHash), l_Animators.Select(a => a.GetCurrentAnimatorStateInfo(0).fullPathHash));
		l_PlayAnimation.PlayIn_Group(0);
		// PlayIn_Group plays PopIn again and Idle is queued after it.
		l_Animation.PlayQueued(l_Info.m_AnimIdle);
		Assert.True(l_Animation.IsPlaying("PopIn"));
		Wait(0.6f);
		Assert.True(l_Animation.IsPlaying("Idle"));
		l_Animation.CrossFade(l_Info.m_AnimOut, 0.2f);
		Assert.True(l_Animation.IsPlaying("PopOut"));

		GameObject l_Prop = new GameObject("Prop");
		l_Prop.SetActive(false);
		l_Prop.AddComponent<Receiver>();
		Animation l_Legacy = l_Prop.AddComponent<Animation>();
		l_Legacy.clip = Clip("Sway", 2f);
		AnimationRandomStart l_RandomStart = l_Prop.AddComponent<AnimationRandomStart>();
		l_RandomStart.m_MinSpeed = l_RandomStart.m_MaxSpeed = 1.5f;
		RuntimeAnimatorController l_Varied = new RuntimeAnimatorController { defaultState = "Start" };
		l_Varied.parameters.Add(new AnimatorParameterDescription { name = "Blink" });
		AnimatorStateDescription l_Begin = State("Start", 1f, false, "Wait"), l_Wait = State("Wait", 0.3f, false, "Loop"), l_Loop = State("Loop", 0.2f, false, "Loop");
		l_Varied.states.AddRange(new[] { l_Begin, l_Wait, l_Loop });
		AnimStateDelay l_Delay = Behaviour<AnimStateDelay>(l_Wait);
		l_Delay.m_MinDelay = l_Delay.m_MaxDelay = 0.3f;
		AnimStateStart l_Start = Behaviour<AnimStateStart>(l_Begin);
		l_Start.m_MinStart = l_Start.m_MaxStart = 0.5f;
		AnimStateSpeed l_Speed = Behaviour<AnimStateSpeed>(l_Loop);
		l_Speed.m_MinSpeed = l_Speed.m_MaxSpeed = 2f;
		AnimStateVariation l_Variation = Behaviour<AnimStateVariation>(l_Loop);
		l_Variation.m_BlendName = "Blend";
		l_Variation.m_MinBlend = l_Variation.m_MaxBlend = 2;
		Behaviour<AnimStateTriggerVariation>(l_Loop).m_TriggerName = "Blink";
		Animator l_Animator = l_Prop.AddComponent<Animator>();
		l_Animator.runtimeAnimatorController = l_Varied;
		l_Prop.SetActive(true);
		// Minimum and maximum equal give a fixed speed of 1.5; the start time stays within the 2 s
		// clip.
		Assert.Equal(1.5f, l_Legacy["Sway"].speed);
		Assert.InRange(l_Legacy["Sway"].time, 0f, 2f);
		Program.RunFrames(2);
		// Start begins at half of its 1 s length, so it ends about 0.5 s later.
		Assert.Equal(0.5f, l_Animator.GetCurrentAnimatorStateInfo(0).normalizedTime, 1);
		Wait(0.6f);
		// In Wait the animator is paused for the 0.3 s delay, then runs at speed 1 again.
		Assert.Equal(0f, l_Animator.speed);
		Wait(0.4f);
		Assert.Equal(1f, l_Animator.speed);
		Wait(0.5f);
		// In Loop the speed becomes 2, the Blend value 2 and the Blink trigger is set.
		Assert.Equal(Animator.StringToHash("Base Layer.Loop"), l_Animator.GetCurrentAnimatorStateInfo(0).fullPathHash);
		Assert.Equal(2f, l_Animator.speed);
		Assert.Equal(2f, l_Animator.GetFloat("Blend"));
		Assert.True(l_Animator.GetBool("Blink"));
	}

	[Fact]
	public void SmallComponentsDoTheirPartOnTheirObject()
	{
		Camera l_Camera = new GameObject("Camera").AddComponent<Camera>();
		l_Camera.transform.rotation = Quaternion.Euler(30f, 45f, 0f);
		FaceCamera l_Face = new GameObject("Sign").AddComponent<FaceCamera>();
		l_Face.m_Camera = l_Camera;
		GameObject l_Bubble = new GameObject("Bubble");
		// LookAtCamera runs first with an empty array and then with the bubble; both times the
		// sign itself also turns.
		foreach (GameObject[] l_Objects in new[] { new GameObject[0], new[] { l_Bubble } })
		{
			l_Face.m_GameObjects = l_Objects;
			l_Face.LookAtCamera();
		}
		Assert.Equal(l_Camera.transform.rotation, l_Face.transform.rotation);
		Assert.Equal(l_Camera.transform.rotation, l_Bubble.transform.rotation);

		Material l_Shared = new Material(Shader.Find("Standard")) { renderQueue = 2000 };
		GameObject l_Prop = new GameObject("Prop");
		l_Prop.SetActive(false);
		MeshRenderer l_Renderer = l_Prop.AddComponent<MeshRenderer>();
		l_Renderer.sharedMaterial = l_Shared;
		l_Prop.AddComponent<RenderQueueModifier>().m_RenderersLists = new[] { new RenderQueueModifier.RenderersList { m_Value = 3100, m_Renderers = new Renderer[] { l_Renderer } } };
		SortingLayerModifier l_Sorting = l_Prop.AddComponent<SortingLayerModifier>();
		l_Sorting.m_SortingLayer = "Foreground";
		l_Sorting.m_OrderInLayer = 5;
		l_Prop.AddComponent<ZWrite>();
		l_Prop.SetActive(true);
		Program.RunFrames(1);
		// The renderer gets its own material with queue 3100 while the shared material keeps 2000.
		Assert.Equal(3100, l_Renderer.sharedMaterial.renderQueue);
		Assert.Equal(2000, l_Shared.renderQueue);
		// ZWrite sets the material's _ZWrite to 1.
		Assert.Equal(1, l_Renderer.sharedMaterial.GetInt("_ZWrite"));
		Assert.Equal("Foreground", l_Renderer.sortingLayerName);
		Assert.Equal(5, l_Renderer.sortingOrder);

		ObjectManipulation l_Sway = l_Bubble.AddComponent<ObjectManipulation>();
		l_Sway.m_Manipulations.Add(new ObjectManipulation.Manipulation { m_Type = ObjectManipulation.Manipulation.Type.Position, m_Axis = ObjectManipulation.Manipulation.Axis.Y_Axis, m_Loop = true, m_Range1 = Vector2.one, m_Time = 1f, m_Speed = 10f });
		PoolManager.Instance.AddLoadedPrefabToPool(l_Bubble, "Bubble", null, 1);
		GameObject l_Pooled = PoolManager.Instance.GetObjectForType("Bubble", new Vector3(5f, 0f, 0f), Quaternion.identity, true);
		// Handed out at (5, 0, 0), the bubble is offset by the range of one at once and stays
		// there after a second.
		Assert.Equal(new Vector3(5f, 1f, 0f), l_Pooled.transform.position);
		Wait(1f);
		Assert.Equal(new Vector3(5f, 1f, 0f), l_Pooled.transform.position);
		// Handed out again where it was: the offset stays one, it isn't added to its place again.
		PoolManager.Instance.PoolObject(l_Pooled);
		Assert.Same(l_Pooled, PoolManager.Instance.GetObjectForType("Bubble", true));
		Assert.Equal(new Vector3(5f, 1f, 0f), l_Pooled.transform.position);
	}

	// A horizontal list 400 wide showing one of four 400 wide items (i_Vertical: 400 high, top to bottom); i_Row puts them under a row inside the content.
	private static ScrollRect List(bool i_Row, bool i_Vertical = false)
	{
		ScrollRect l_Scroll = new GameObject("List", typeof(RectTransform)).AddComponent<ScrollRect>();
		((RectTransform)l_Scroll.transform).sizeDelta = i_Vertical ? new Vector2(100f, 400f) : new Vector2(400f, 100f);
		l_Scroll.content = new GameObject("Content", typeof(RectTransform)).GetComponent<RectTransform>();
		l_Scroll.content.SetParent(l_Scroll.transform);
		l_Scroll.content.sizeDelta = i_Vertical ? new Vector2(100f, 1600f) : new Vector2(1600f, 100f);
		// With the pivot at the left and x −200 the content starts at the viewport's left edge, so
		// item i is centred at x 400 i and item 0 at the viewport centre.
		l_Scroll.content.pivot = i_Vertical ? new Vector2(0.5f, 1f) : new Vector2(0f, 0.5f);
		l_Scroll.content.localPosition = i_Vertical ? new Vector3(0f, 200f, 0f) : new Vector3(-200f, 0f, 0f);
		l_Scroll.vertical = i_Vertical;
		l_Scroll.horizontal = !i_Vertical;
		// Without inertia, movement after the release comes only from the snapping component.
		l_Scroll.inertia = false;
		Transform l_Parent = l_Scroll.content;
		if (i_Row)
		{
			l_Parent = new GameObject("Row", typeof(RectTransform)).transform;
			l_Parent.SetParent(l_Scroll.content, false);
		}
		for (int i = 0; i < 4; ++i)
		{
			GameObject l_Item = new GameObject("Item" + i, typeof(RectTransform), typeof(LayoutElement));
			l_Item.transform.SetParent(l_Parent, false);
			((RectTransform)l_Item.transform).sizeDelta = i_Vertical ? new Vector2(100f, 400f) : new Vector2(400f, 100f);
			l_Item.transform.localPosition = i_Vertical ? new Vector3(0f, -400f * i, 0f) : new Vector3(200f + 400f * i, 0f, 0f);
		}
		return l_Scroll;
	}

	[Fact]
	public void ScrollListsSnapTheNearestItemToTheCentre()
	{
		// A row, then a column: dragged past the middle of the first item, the third comes to the centre.
		foreach (bool l_Vertical in new[] { false, true })
		{
			ScrollRect l_Scroll = List(true, l_Vertical);
			ScrollRect_CenterItem l_Center = l_Scroll.gameObject.AddComponent<ScrollRect_CenterItem>();
			// A proportional gain of 0.2 with no other terms moves the list a fifth of the
			// remaining distance each step.
			l_Center.m_PID = new ScrollRect_CenterItem.PID(0.2f, 0f, 0f);
			l_Scroll.onValueChanged.AddListener(l_Center.onValueChanged);
			Input.SetMouseButton(0, true);
			Wait(1.6f);
			if (l_Vertical)
			{
				l_Scroll.verticalNormalizedPosition = 0.4f;
			}
			else
			{
				// 0.6 of the 1200 that can scroll is 720: the view centre sits at 920 in the
				// content, between item 1 at 600 and item 2 at 1000, and nearer item 2.
				l_Scroll.horizontalNormalizedPosition = 0.6f;
			}
			Program.RunFrames(1);
			Input.SetMouseButton(0, false);
			Wait(1f);
			Vector3 l_Item2 = l_Scroll.content.Find("Row/Item2").position;
			Assert.Equal(0f, l_Vertical ? l_Item2.y : l_Item2.x, 1);
		}

		// The drag below is sent through an event system set on the list.
		new GameObject("EventSystem").AddComponent<EventSystem>();
		ScrollRect l_Pages = List(false);
		ScrollRectHelper l_Helper = l_Pages.gameObject.AddComponent<ScrollRectHelper>();
		List<int> l_Changes = new List<int>();
		// Each change is stored as 10 × previous + current, so 23 means panel 2 to panel 3.
		l_Helper.m_OnPanelChanged = (i_Previous, i_Current) => l_Changes.Add(10 * i_Previous + i_Current);
		Program.RunFrames(1);
		// SetPanel(2) centres item 2 in one frame.
		l_Helper.SetPanel(2);
		Program.RunFrames(1);
		Assert.Equal(0f, l_Pages.content.Find("Item2").position.x, 1);
		EventSystem.SetUITarget(l_Pages.gameObject);
		Input.SetMousePosition(new Vector3(300f, 50f));
		Input.SetMouseButton(0, true);
		Program.RunFrames(1);
		// The mouse moves 150 pixels to the left over three frames, then releases, and the list
		// settles on the next panel.
		for (int i = 1; i <= 3; ++i)
		{
			Input.SetMousePosition(new Vector3(300f - 50f * i, 50f));
			Program.RunFrames(1);
		}
		Input.SetMouseButton(0, false);
		Wait(2f);
		Assert.Equal(3, l_Helper.CurrentPanel);
		Assert.Equal(new[] { 23 }, l_Changes);
		Assert.Equal(0f, l_Pages.content.Find("Item3").position.x, 0);
	}

	// A cube as Unity makes it: 24 vertices, 4 for each face; here its faces in two sub-meshes.
	private static Mesh Cube()
	{
		List<Vector3> l_Vertices = new List<Vector3>();
		List<int>[] l_Sub = { new List<int>(), new List<int>() };
		foreach (Vector3 l_N in new[] { Vector3.right, Vector3.left, Vector3.up, Vector3.down, Vector3.forward, Vector3.back })
		{
			// U and V are unit vectors at right angles to the normal, so the four corners at ±0.5
			// span the face.
			Vector3 l_U = new Vector3(l_N.y, l_N.z, l_N.x), l_V = Vector3.Cross(l_N, l_U);
			int l_First = l_Vertices.Count;
			l_Vertices.AddRange(new[] { (l_N - l_U - l_V) * 0.5f, (l_N + l_U - l_V) * 0.5f, (l_N + l_U + l_V) * 0.5f, (l_N - l_U + l_V) * 0.5f });
			// The up and down faces go to sub-mesh 1, the other four to sub-mesh 0.
			l_Sub[l_N.y != 0 ? 1 : 0].AddRange(new[] { l_First, l_First + 1, l_First + 2, l_First, l_First + 2, l_First + 3 });
		}
		return MakeMesh(l_Vertices, l_Sub);
	}

	// Quads sharing their edges in a row, or closed into a band (i_Ring); a fan of triangles around a centre vertex.
	private static Mesh Strip(int i_Quads, bool i_Ring)
	{
		List<Vector3> l_Vertices = new List<Vector3>();
		List<int> l_Triangles = new List<int>();
		// A band reuses its first column as the last, so 5 open quads give 12 vertices and 4
		// closed quads give 8.
		int l_Count = 2 * (i_Ring ? i_Quads : i_Quads + 1);
		for (int i = 0; i < l_Count / 2; ++i)
		{
			l_Vertices.Add(new Vector3(i, 0, 0));
			l_Vertices.Add(new Vector3(i, 1, 0));
		}
		for (int i = 0; i < i_Quads; ++i)
		{
			// In the band the modulo sends the last quad's far edge back to column 0; in an open
			// strip a + 2 never reaches the count.
			int a = 2 * i, b = (a + 2) % l_Count;
			l_Triangles.AddRange(new[] { a, a + 1, b + 1, a, b + 1, b });
		}
		return MakeMesh(l_Vertices, l_Triangles);
	}

	// A closed octahedron: its 6 corners shared by the 8 faces, every edge between two faces.
	private static Mesh Octahedron()
	{
		List<Vector3> l_Vertices = new List<Vector3> { Vector3.right, Vector3.up, Vector3.left, Vector3.down, Vector3.forward, Vector3.back };
		List<int> l_Triangles = new List<int>();
		for (int i = 0; i < 4; ++i)
		{
			// Each step adds one triangle at the front corner (4) and one at the back corner (5).
			l_Triangles.AddRange(new[] { i, (i + 1) % 4, 4, (i + 1) % 4, i, 5 });
		}
		return MakeMesh(l_Vertices, l_Triangles);
	}

	private static Mesh Fan(int i_Triangles)
	{
		List<Vector3> l_Vertices = new List<Vector3> { Vector3.zero };
		List<int> l_Triangles = new List<int>();
		for (int i = 0; i < i_Triangles; ++i)
		{
			l_Vertices.Add(Quaternion.Euler(0, 0, 360f * i / i_Triangles) * Vector3.right);
			// The last triangle wraps back to vertex 1.
			l_Triangles.AddRange(new[] { 0, i + 1, (i + 1) % i_Triangles + 1 });
		}
		return MakeMesh(l_Vertices, l_Triangles);
	}

	private static Mesh MakeMesh(List<Vector3> i_Vertices, params List<int>[] i_SubMeshes)
	{
		Mesh l_Mesh = new Mesh();
		l_Mesh.vertices = i_Vertices.ToArray();
		// The sub-mesh count is set before any sub-mesh is filled.
		l_Mesh.subMeshCount = i_SubMeshes.Length;
		for (int i = 0; i < i_SubMeshes.Length; ++i)
		{
			l_Mesh.SetTriangles(i_SubMeshes[i], i);
		}
		return l_Mesh;
	}

	[Fact]
	public void WireFrameGivesEveryTriangleRedGreenAndBlueCorners()
	{
		HashSet<Color> l_RGB = new HashSet<Color> { Color.red, Color.green, Color.blue };
		Mesh[] l_Sources = { Cube(), Strip(5, false), Strip(4, true), Octahedron(), Fan(5) };
		// Expected counts after conversion: the cube, open strip and octahedron keep theirs, the
		// band grows from 8 to 12 and the fan from 6 to 7.
		int[] l_VertexCounts = { 24, 12, 12, 6, 7 };
		for (int m = 0; m < l_Sources.Length; ++m)
		{
			GameObject l_Model = new GameObject("Model");
			Mesh l_Wire;
			// The first four meshes go through a MeshFilter and the fan through a
			// SkinnedMeshRenderer, the other argument being null.
			if (m < 4)
			{
				MeshFilter l_Filter = l_Model.AddComponent<MeshFilter>();
				l_Filter.sharedMesh = l_Sources[m];
				new ConvertMeshWireFrame().ConvertMeshToWireFrame(l_Filter, null);
				l_Wire = l_Filter.sharedMesh;
			}
			else
			{
				SkinnedMeshRenderer l_Skinned = l_Model.AddComponent<SkinnedMeshRenderer>();
				l_Skinned.sharedMesh = l_Sources[m];
				new ConvertMeshWireFrame().ConvertMeshToWireFrame(null, l_Skinned);
				l_Wire = l_Skinned.sharedMesh;
			}
			Assert.Equal(l_VertexCounts[m], l_Wire.vertexCount);
			Assert.Equal(l_Sources[m].subMeshCount, l_Wire.subMeshCount);
			int[] l_Old = l_Sources[m].triangles, l_New = l_Wire.triangles;
			Vector3[] l_OldVertices = l_Sources[m].vertices, l_NewVertices = l_Wire.vertices;
			Color[] l_Colors = l_Wire.colors;
			Assert.Equal(l_Old.Length, l_New.Length);
			for (int i = 0; i < l_New.Length; i += 3)
			{
				// Each triangle has one red, one green and one blue corner.
				Assert.True(l_RGB.SetEquals(new[] { l_Colors[l_New[i]], l_Colors[l_New[i + 1]], l_Colors[l_New[i + 2]] }));
				for (int k = i; k < i + 3; ++k)
				{
					// Corner k of each triangle keeps its position, so triangle order and winding
					// are preserved.
					Assert.Equal(l_OldVertices[l_Old[k]], l_NewVertices[l_New[k]]);
				}
			}
		}
	}
}
