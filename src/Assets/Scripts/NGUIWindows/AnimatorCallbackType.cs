// When an AnimatorCallbackEvent sends its message: at a percentage of the state, at its start or end, on entering or leaving it.
public enum AnimatorCallbackType
{
	Percentage,
	StartAnim,
	EndAnim,
	EnterState,
	ExitState,
}
