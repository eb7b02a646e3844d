namespace DaltaZo
{
	// The windows; each name is the name of its prefab in Resources/Windows.
	public class WindowID
	{
		public enum ID
		{
			NurturingWindow,
			LandscapingWindow,
			HUDNotificationWindow,
			LoadingWindow,
			LevelUpPopup,
			MessagePopup,
			HorseMessagePopup,
			ConfirmationPopup,
			SettingsPopup,
			CreditsWindow,
			TutorialPopup,
		}
	}
}
