// The build's identity, used to find its asset bundles on the server.
public static class ApplicationSettings
{
	/// <summary>
	/// First folder of the server bundle path.
	/// </summary>
	private const string BUNDLE_NAME = "com.dravatro.horses";

	/// <summary>
	/// Version folder of the server bundle path.
	/// </summary>
	public static string GetSVNVersion()
	{
		return SvnVersion.Version;
	}

	public static string GetBundleName()
	{
		return BUNDLE_NAME;
	}
}
