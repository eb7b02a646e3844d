// Stand-in for Unity's old UnityEngine.CrashLog namespace: the game only imports it, so it holds one empty type.
namespace UnityEngine.CrashLog
{
	internal static class CrashReporting
	{
	}
}
