/*
 * Runs a round-trip test of cloud file storage. Start subscribes to the manager's sync, state and
 * file-IO events and passes ResolveConflict to Init. When a sync ends, the stale local test file
 * is removed. The file is then loaded from the cloud if it exists there; otherwise a fresh
 * random-number file is written and saved, unless a download is still pending. File-IO results for
 * the test file clear the pending download name, and a successful load shows the content through
 * ShowOutput.
 */
using System;
using System.IO;
using UnityEngine;
using UnityEngine.UI;



public class iCloudExample : Singleton<iCloudExample>
{
	/// <summary>
	/// Set once a test file exists locally, either freshly written or loaded.
	/// </summary>
	private bool mb_TouchTestEnabled;
	private Text m_TextCtrl;

	private string mo_CloudFilename = string.Empty;
	/// <summary>
	/// Holds the name from FILE_WILLDOWNLOAD while that download is outstanding. It is cleared only
	/// when a later IO event's filename equals mo_CloudFilename exactly.
	/// </summary>
	private string mo_IncomingFile = string.Empty;
	private System.Random mo_TestRand = new System.Random();
	
	void Start()
	{
		Debug.Log("==> Start testing iCloud example <==");
		// Handlers are attached before Init, so events raised once Init runs reach this object.
		Singleton<iCloudManager>.Instance.mo_CloudSyncEvent += CloudSyncEvents;
		Singleton<iCloudManager>.Instance.mo_CloudStateChangeEvent += CloudState;
		Singleton<iCloudManager>.Instance.mo_CloudFileIOEvent += CloudFileIOEvent;
		Singleton<iCloudManager>.Instance.Init(ResolveConflict);
	}


	private void CloudSyncEvents(iCloudManager.SyncEvent ao_Event, string ao_Info)
	{
		Debug.Log("==> iCloudExample.CloudSyncEvents(): event: " + ao_Event.ToString() + " (" + ao_Info + ")");
		if (ao_Event == iCloudManager.SyncEvent.END)
		{
			Debug.Log("==> iCloudExample.CloudSyncEvents(): Finished synching.. launching file IO test");
			mo_CloudFilename = Application.persistentDataPath + "/test.dat";
			// Erase trash leftovers of older tests:
			if (File.Exists(mo_CloudFilename))
			{
				Debug.Log("==> iCloudExample.CloudSyncEvents(): Erasing last test file...");
				File.Delete(mo_CloudFilename);
			}
			
			// Test existence of the file:
			if (Singleton<iCloudManager>.Instance.IsFileOnCloud(mo_CloudFilename))
				Singleton<iCloudManager>.Instance.LoadFile(mo_CloudFilename);
			else
			{
				// A non-empty name means a cloud copy is about to arrive, so no new file is
				// written; the later IO event will load and show it instead.
				if (string.IsNullOrEmpty(mo_IncomingFile))
				{
					// The upper bound is exclusive, so nRand falls in 0 to 999999.
					int nRand = mo_TestRand.Next(1000000);
					Debug.Log("==> iCloudExample.CloudSyncEvents(): New file: random = " + nRand);
					File.WriteAllText(mo_CloudFilename, "Random number = " + nRand);
					Singleton<iCloudManager>.Instance.SaveFile(mo_CloudFilename);
					mb_TouchTestEnabled = true;
					ShowOutput();
				}
				else
					Debug.Log("==> iCloudExample.CloudSyncEvents(): Will wait for incoming file = " + mo_IncomingFile);
			}
		}
		else if (ao_Event == iCloudManager.SyncEvent.FILE_UPDATE && !Singleton<iCloudManager>.Instance.IsSynching())
		{
			// Some new files popped in... reload the file.
			Debug.Log("==> iCloudExample.CloudSyncEvents(): Received update from iCloud");
			Singleton<iCloudManager>.Instance.LoadFile(mo_CloudFilename);
		}
		else if (ao_Event == iCloudManager.SyncEvent.FILE_WILLDOWNLOAD)
		{
			Debug.Log("==> iCloudExample.CloudSyncEvents(): Incoming file: " + ao_Info);
			mo_IncomingFile = ao_Info;
		}
		else if (ao_Event == iCloudManager.SyncEvent.FILE_CONFLICT_RESOLVED)
		{
			// Conflict was resolved, reload the file.
			Debug.Log("==> iCloudExample.CloudSyncEvents(): Reload resolved file...");
			Singleton<iCloudManager>.Instance.LoadFile(mo_CloudFilename);
		}
	}
	
	
	private void CloudFileIOEvent(iCloudManager.IOEvent ao_Event, string ao_Filename, string ao_Info)
	{
		// Events for other files are ignored.
		if (ao_Filename == mo_CloudFilename)
		{
			Debug.Log("==> iCloudExample.CloudFileIOEvent(): " + ao_Event.ToString() + " (" + ao_Info + ")");
			if (mo_IncomingFile == mo_CloudFilename)
			{
				Debug.Log("==> iCloudExample.CloudFileIOEvent(): will clean incoming filename string");
				mo_IncomingFile = string.Empty;
			}
			
			// SAVE_SUCCESS and the failure events only log; the display refreshes only on
			// LOAD_SUCCESS.
			if (ao_Event == iCloudManager.IOEvent.LOAD_SUCCESS)
			{
				mb_TouchTestEnabled = true;
				ShowOutput();
			}
		}
	}


	private void CloudState(iCloudManager.CloudState ao_NewState)
	{
		Debug.Log("==> iCloudExample.CloudState(): iCloud state changed: " + ao_NewState.ToString());
	}


	/// <summary>
	/// Receives the logical name plus two separate paths, so both copies can be read before
	/// choosing. The requested action is not used.
	/// </summary>
	private iCloudManager.ConflictResolve ResolveConflict(string ao_Filename, string ao_LocalFilename, string ao_CloudFilename
	                                                      , iCloudManager.ConflictAction ao_ConflictAction)
	{
		Debug.Log("==> iCloudExample.ResolveConflict(): iCloud conflict with '" + ao_Filename + "'");

		// Read both versions and log them; the cloud version is always taken
		string localContent = File.ReadAllText(ao_LocalFilename);
		string cloudContent = File.ReadAllText(ao_CloudFilename);
		Debug.Log("==> iCloudExample.ResolveConflict(): Local: " + localContent + "\nCloud: " + cloudContent);

		return iCloudManager.ConflictResolve.TAKE_ICLOUD;
	}


	public void SetOutputText(Text ao_TextCtrl)
	{
		m_TextCtrl = ao_TextCtrl;
		// Refreshes at once, so a control assigned after the file was loaded still shows its
		// content.
		ShowOutput();
	}
	
	
	private void ShowOutput()
	{
		if (!string.IsNullOrEmpty(mo_CloudFilename) && File.Exists(mo_CloudFilename))
		{
			string sTest = File.ReadAllText(mo_CloudFilename);
			Debug.Log("==> iCloudExample.ShowOutput(): File content: " + sTest);
			if (m_TextCtrl != null)
				m_TextCtrl.text = sTest.Substring("Random number = ".Length);
		}
	}
}
