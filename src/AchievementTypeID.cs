/// <summary>
/// Holds an ID enum for achievement types: NONE is 0, Type_01 is 2 and Type_02 is 3.
/// </summary>
public class AchievementTypeID
{
	public enum ID
	{
		NONE = 0,
		Type_01 = 2,
		Type_02,
	}
}
