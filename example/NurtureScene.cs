// The Nurture scene's root objects, as the scene file would hold them.
using UnityEngine;

public static partial class Scenes
{
	private static void BuildNurture()
	{
	}
}
