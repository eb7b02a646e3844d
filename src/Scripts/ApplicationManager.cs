using UnityEngine;

// Where the application keeps its files.
public static class ApplicationManager
{
	public static string GetApplicationPersistentDirectory()
	{
		return Application.persistentDataPath;
	}
}
