// Stand-in for the native device plugin CoreFunctionalities (Android permissions, photo album, rate-this-app dialog):
// a plain stand-in that answers at once through the game's callbacks. Permissions answer PermissionAnswer (granted unless
// a test sets it), an image is copied to persistentDataPath/Album/, and the rate dialog answers RateDialogAnswer (cancel
// unless a test sets it).
using System;
using System.IO;
using UnityEngine;

public class CoreFunctionalities
{
	private static CoreFunctionalities s_Instance;

	public static bool RateDialogAnswer { get; set; }

	public static bool PermissionAnswer { get; set; } = true;

	public static CoreFunctionalities Instance
	{
		get
		{
			if (s_Instance == null)
			{
				s_Instance = new CoreFunctionalities();
			}
			return s_Instance;
		}
	}

	public static string AlbumFolder
	{
		get { return Path.Combine(Application.persistentDataPath, "Album"); }
	}

	public bool RequestPermission(string i_Permission, Action<string, bool> i_Callback, bool i_ShowRationale)
	{
		if (i_Callback != null)
		{
			i_Callback(i_Permission, PermissionAnswer);
		}
		return true;
	}

	public bool SaveImageToAlbum(string i_ImagePath, Action<bool, string> i_Callback)
	{
		if (!File.Exists(i_ImagePath))
		{
			return false;
		}
		bool saved = true;
		string error = string.Empty;
		try
		{
			Directory.CreateDirectory(AlbumFolder);
			string baseName = Path.GetFileNameWithoutExtension(i_ImagePath);
			string extension = Path.GetExtension(i_ImagePath);
			string target = Path.Combine(AlbumFolder, baseName + extension);
			for (int i = 1; File.Exists(target); i++)
			{
				target = Path.Combine(AlbumFolder, baseName + "_" + i + extension);
			}
			File.Copy(i_ImagePath, target);
		}
		catch (Exception exception)
		{
			saved = false;
			error = exception.Message;
		}
		if (i_Callback != null)
		{
			i_Callback(saved, error);
		}
		return true;
	}

	public bool ShowRateThisAppDialog(string i_Title, string i_Message, string i_Ok, string i_Cancel, Action<bool> i_Callback)
	{
		if (i_Callback != null)
		{
			i_Callback(RateDialogAnswer);
		}
		return true;
	}

	internal static void ResetStatics()
	{
		s_Instance = null;
		RateDialogAnswer = false;
		PermissionAnswer = true;
	}
}
