// What the finger does to the track in TrackCreator mode.
public enum DrawState
{
	/// <summary>
	/// Passed with InteractionState to state-change handlers; LandscapingCamera ignores it.
	/// </summary>
	Drawing,
	Erasing,
}
