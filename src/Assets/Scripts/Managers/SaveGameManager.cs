/*
 * Stores the save game as one file of named binary blobs. Managers call Register with a key and
 * their load, save and reset callbacks. Register loads the key's blob at once, or resets when
 * there is none. SaveAllData asks every registered entry for a fresh blob and writes all blobs to
 * disk. The file is read lazily and only once, and it is written as an int count and then, for
 * each blob, a length-prefixed key string, an int length and the bytes.
 */
using System;
using System.Collections.Generic;
using System.IO;
using UnityEngine;

// The save game: one file of binary blobs, one per key. Each manager registers how it loads, saves and resets its blob.
// Blobs of keys that are not registered right now (the landscaping layout while in nurture) are kept as they were.
public class SaveGameManager : Singleton<SaveGameManager>
{
	private const string SAVE_FILE = "SaveGame.dat";

	private class Entry
	{
		public Action<BinaryReader> m_Load;
		public Action<BinaryWriter> m_Save;
	}

	/// <summary>
	/// Null until ReadFile first runs; afterwards it is the in-memory copy of the file and the
	/// source of every write.
	/// </summary>
	private Dictionary<string, byte[]> m_Blobs = null;
	private Dictionary<string, Entry> m_Entries = new Dictionary<string, Entry>();

	private static string SavePath
	{
		get
		{
			return Path.Combine(ApplicationManager.GetApplicationPersistentDirectory(), SAVE_FILE);
		}
	}

	public override void Awake()
	{
		m_DontDestroyOnLoad = true;
		base.Awake();
	}

	/// <summary>
	/// The reset callback is used only here: when the key has no blob or its blob fails to load. It
	/// is not kept in the entry.
	/// </summary>
	public void Register(string i_Key, Action<BinaryReader> i_Load, Action<BinaryWriter> i_Save, Action i_Reset)
	{
		ReadFile();
		Entry l_Entry = new Entry();
		l_Entry.m_Load = i_Load;
		l_Entry.m_Save = i_Save;
		m_Entries[i_Key] = l_Entry;

		byte[] l_Blob;
		if (!m_Blobs.TryGetValue(i_Key, out l_Blob))
		{
			i_Reset();
			return;
		}
		try
		{
			using (BinaryReader l_Reader = new BinaryReader(new MemoryStream(l_Blob)))
			{
				i_Load(l_Reader);
			}
		}
		catch (Exception e)
		{
			Debug.LogError("SaveGameManager: the saved data of " + i_Key + " could not be read, it starts anew: " + e.Message);
			// The bad blob is dropped so it is not written back if the key is unregistered before
			// the next save.
			m_Blobs.Remove(i_Key);
			i_Reset();
		}
	}

	public void Unregister(string i_Key)
	{
		m_Entries.Remove(i_Key);
	}

	public void SaveAllData()
	{
		ReadFile();
		foreach (KeyValuePair<string, Entry> l_Pair in m_Entries)
		{
			using (MemoryStream l_Stream = new MemoryStream())
			{
				using (BinaryWriter l_Writer = new BinaryWriter(l_Stream))
				{
					l_Pair.Value.m_Save(l_Writer);
				}
				// Registered keys get a fresh blob; keys not registered keep the blob last read or
				// saved.
				m_Blobs[l_Pair.Key] = l_Stream.ToArray();
			}
		}

		string l_Path = SavePath;
		Directory.CreateDirectory(Path.GetDirectoryName(l_Path));
		// The data is written to a temporary file and then swapped in, so an interrupted write
		// leaves the previous save intact.
		string l_TempPath = l_Path + ".tmp";
		using (BinaryWriter l_Writer = new BinaryWriter(File.Create(l_TempPath)))
		{
			l_Writer.Write(m_Blobs.Count);
			foreach (KeyValuePair<string, byte[]> l_Pair in m_Blobs)
			{
				l_Writer.Write(l_Pair.Key);
				l_Writer.Write(l_Pair.Value.Length);
				l_Writer.Write(l_Pair.Value);
			}
		}
		if (File.Exists(l_Path))
		{
			File.Replace(l_TempPath, l_Path, null);
		}
		else
		{
			File.Move(l_TempPath, l_Path);
		}
	}

	// Reads the save file once; a missing or damaged file is an empty save.
	private void ReadFile()
	{
		if (m_Blobs != null)
		{
			return;
		}
		m_Blobs = new Dictionary<string, byte[]>();
		string l_Path = SavePath;
		if (!File.Exists(l_Path))
		{
			return;
		}
		try
		{
			using (BinaryReader l_Reader = new BinaryReader(File.OpenRead(l_Path)))
			{
				int l_Count = l_Reader.ReadInt32();
				for (int i = 0; i < l_Count; i++)
				{
					string l_Key = l_Reader.ReadString();
					int l_Length = l_Reader.ReadInt32();
					m_Blobs[l_Key] = l_Reader.ReadBytes(l_Length);
				}
			}
		}
		catch (Exception e)
		{
			Debug.LogError("SaveGameManager: " + l_Path + " could not be read: " + e.Message);
			// A partly read dictionary is cleared, so a damaged file counts as empty and the next
			// save overwrites it.
			m_Blobs.Clear();
		}
	}
}
