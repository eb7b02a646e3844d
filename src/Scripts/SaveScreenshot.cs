/*
 * Saves a screenshot to the device album: the coroutine grabs the screen into a texture and writes
 * it as a PNG to a temporary file in the persistent directory, then requests Android's write
 * permission and asks CoreFunctionalities to save the file. Each failure path and the album result
 * end in SaveImageCallback, which deletes the temporary file, shows a localized popup and passes
 * this GameObject to the delegate given to TakeScreenshot.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using System.IO;

public class SaveScreenshot : MonoBehaviour 
{
	private System.Action<GameObject> m_ScreenshotCompleted;

	private Texture2D m_Screenshot;
	private string m_ImgFilename = string.Empty;

	/// <summary>
	/// Only one delegate is kept; a second call before the first finishes replaces it.
	/// </summary>
	public void TakeScreenshot (System.Action<GameObject> i_ScreenshotCompleted)
	{
		m_ScreenshotCompleted = i_ScreenshotCompleted;
		StartCoroutine(Screenshot()); 
	} 

	private IEnumerator Screenshot()
	{
		// Game time is frozen during the capture and restored at the end; WaitForEndOfFrame is not
		// affected by timeScale.
		Time.timeScale = 0;
		
		// ReadPixels must run after the frame has rendered, hence the end-of-frame waits.
		yield return new WaitForEndOfFrame();
		CreateTexture ();
		yield return new WaitForEndOfFrame();
		WriteTexture ();
		SaveTexture ();
		Destroy (m_Screenshot);

		Time.timeScale = 1;
	}

	private void CreateTexture ()
	{
		m_Screenshot = new Texture2D(Screen.width, Screen.height, TextureFormat.RGB24, false);
		// With no active RenderTexture, ReadPixels reads from the screen.
		RenderTexture.active = null;
	}

	private void WriteTexture ()
	{
		m_Screenshot.ReadPixels(new Rect(0, 0, Screen.width, Screen.height), 0, 0, false);
		m_Screenshot.Apply ();
	}

	private void SaveTexture ()
	{
		// Fixed name, so any earlier file is deleted and overwritten.
		m_ImgFilename = ApplicationManager.GetApplicationPersistentDirectory() + "/TempSaveFile.png";

		byte[] l_Bytes = m_Screenshot.EncodeToPNG ();

		bool l_Status = true;
		if (File.Exists (m_ImgFilename))
		{
			File.Delete (m_ImgFilename);
		}
		
		try
		{
		    File.WriteAllBytes (m_ImgFilename, l_Bytes);
		}
		catch (System.Exception ex)
		{
		    Debug.LogError ("Failed to save Image: " + ex.Message);
		    Debug.LogError (ex.StackTrace);
		    l_Status = false;
		}

		l_Bytes = null;

		if(l_Status)
		{
			Debug.Log ("Save Texture");
			// A false return is treated as failure; otherwise PermissionRequestCB continues the
			// chain.
			if (!CoreFunctionalities.Instance.RequestPermission ("android.permission.WRITE_EXTERNAL_STORAGE", PermissionRequestCB, true))
			{
				Debug.Log ("Save Texture RequestPermission");
				SaveImageCallback (false, "Permission granting error");
			}
		}
		else
		{
			SaveImageCallback (false, "Failed to save Image");
		}
	}

	private void PermissionRequestCB (string ao_Permission, bool ab_Granted)
	{
		Debug.Log ("Save Texture SaveImageToAlbum");
		if (ao_Permission == "android.permission.WRITE_EXTERNAL_STORAGE" && ab_Granted)
		{
			if (!CoreFunctionalities.Instance.SaveImageToAlbum (m_ImgFilename, SaveImageCallback))
			{
				SaveImageCallback (false, "no exact error");
			}
		}
		else
		{
			SaveImageCallback (false, "no exact error");
		}
	}

	protected void SaveImageCallback (bool ab_Result, string ao_Error)
	{
		Debug.Log ("Save Texture SaveImageCallback");
		File.Delete (m_ImgFilename);
		if (!ab_Result)
		{
			MessagePopup.Show(LocalizationManager.Instance.GetString(LocID.id_PopUp_Picture_Title),LocalizationManager.Instance.GetString(LocID.id_PopUp_Picture_Failed_Text),null);
		}
		else
		{
			MessagePopup.Show(LocalizationManager.Instance.GetString(LocID.id_PopUp_Picture_Title),LocalizationManager.Instance.GetString(LocID.id_PopUp_Picture_Success_Text),null);
		}

		if (m_ScreenshotCompleted != null)
		{
			m_ScreenshotCompleted.Invoke (gameObject);
		}
	}
}
