// The landscaping modes. From 0 with no gaps: LandscapingCamera.m_Modes is indexed by it.
public enum InteractionState
{
	/// <summary>
	/// Adding a member needs a matching LayerMask in LandscapingCamera.m_Modes.
	/// </summary>
	None = 0,
	TrackCreator,
	PlacingDecorations,
	PlacingObstacles,
}
