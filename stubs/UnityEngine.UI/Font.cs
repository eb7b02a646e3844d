// Stand-in for Unity's Font: a placeholder asset that a Text names.
namespace UnityEngine
{
	public class Font : Object
	{
	}
}
