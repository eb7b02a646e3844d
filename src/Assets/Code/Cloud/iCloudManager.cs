/*
 * Defines the cloud-storage interface that clients drive. Three events report sync progress,
 * connection-state changes and per-file load/save results. A resolver delegate supplied to Init
 * chooses between the local and cloud copies when they conflict. Clients subscribe to the events
 * first and then call Init, passing files by full local path.
 */
using UnityEngine;

public class iCloudManager : Singleton<iCloudManager>
{
	// Different events that will signal the client callback:
	public enum SyncEvent {START, FILE_UPDATE, FILE_UPLOADED, FILE_WILLDOWNLOAD, FILE_CONFLICT_RESOLVED, ERROR, END};
	/// <summary>
	/// Subscribers receive the filename with every IO event, so they filter for their own files.
	/// </summary>
	public enum IOEvent {SAVE_SUCCESS, SAVE_FAIL, LOAD_SUCCESS, LOAD_FAIL, UNKNOWN}
	public enum CloudState {NOT_READY, CONNECTING, CONNECTED, UNAVAILABLE}
	// Kind of action that was requested when a conflict occurred.
	public enum ConflictAction {NONE, LOADING, SAVING, DELETING, CREATING}
	public enum ConflictResolve {TAKE_ICLOUD, TAKE_MINE}
	
	// Callbacks:
	public event CloudSyncState mo_CloudSyncEvent;
	public event CloudStateChangedCB mo_CloudStateChangeEvent;
	public event CloudFileIOCB mo_CloudFileIOEvent;
	
	// Library's client needs to return the desired conflict-resolution action taken.
	private ResolveConflictCB mo_ConflictCallback;
	
	// State of iCloud:
	private CloudState mo_CurrentCloudState;
	/// <summary>
	/// Exposed through IsSynching; a client uses it to ignore file updates while a sync is running.
	/// </summary>
	private bool mb_Syching;
	
	// Callback delegates typedefs:
	public delegate void CloudSyncState(SyncEvent ao_Event, string ao_Info);
	public delegate void CloudFileIOCB(IOEvent ao_IOEvent, string ao_Filename, string ao_Info);
	public delegate void CloudStateChangedCB(CloudState ao_State);
	/// <summary>
	/// Gets the conflicting file's name plus the paths of its local and cloud copies, and returns
	/// the copy to keep.
	/// </summary>
	public delegate ConflictResolve ResolveConflictCB(string ao_Filename, string ao_LocalFile,
	                                                  string ao_iCloudFilename, ConflictAction ao_ConflictingAction);
	
	
	/// <summary>
	/// A null resolver is rejected with an error log and a false result.
	/// </summary>
	public bool Init(ResolveConflictCB ao_ConflictCB)
	{
		if (ao_ConflictCB == null)
		{
			Debug.LogError("iCloudManager callbacks must not be null");
			return false;
		}

		return false;
	}


	public bool IsiCloudAvailable()
	{
		return false;
	}
	
	
	public bool IsReady()
	{
		return false;
	}
	
	
	public string[] GetFileList()
	{
		return new string[0];
	}



	/// <summary>
	/// Calls the base override, so the singleton base class's own teardown still runs.
	/// </summary>
	public override void OnDestroy()
	{
		base.OnDestroy();
	}
	
	
	public bool SaveFile(string ao_Filename)
	{
		return false;
	}
	
	
	public bool LoadFile(string ao_Filename) 
	{
		return false;
	}
	
	
	public bool DeleteFile(string ao_Filename)
	{
		return false;
	}
	
	
	public bool SyncFiles()
	{
		return false;
	}

	
	/// <summary>
	/// Returns the cached field without querying. Nothing shown assigns it, so it keeps the enum
	/// default NOT_READY, the member with value zero.
	/// </summary>
	public CloudState GetCurrentState()
	{
		return mo_CurrentCloudState;
	}

	
	public bool IsFileOnCloud(string ao_Filename)
	{
		return false;
	}

	
	public bool IsSynching()
	{
		return mb_Syching;
	}
	
	
	private void CloudSynced(string ao_JSONString)
	{
	}



	private void FileStateChangedFromCloud(string ao_JSONString)
	{
	}

	
	private void CloudStateChanged(string ao_JSONString)
	{
	}
	

	private void Conflict(string ao_JSONString)
	{
	}
	
	
	private void FileIO(string ao_JSONString)
	{
	}
}
