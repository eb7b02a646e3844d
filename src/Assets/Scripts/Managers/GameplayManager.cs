/*
 * Keeps the player's progress across the landscaping and nurturing modes: an experience track for
 * each mode, item stock, unlock levels, horse unlocks, fashion slots and pending new-item
 * notifications. Awake and Start load the catalogs and per-level tables from Resources, and Start
 * then registers load, save and reset handlers with the save manager. Most queries use the
 * landscaping table when a LandscapingManager exists and fall back to the nurturing table
 * otherwise. Level-up rewards flow through CollectRewards into ChangeItemCount, UnlockObject and
 * UnlockHorse, which update the dictionaries and fire change callbacks. ResetData builds the
 * starting state from the catalogs, and SaveGame and LoadGame stream every field in one fixed
 * order.
 */
using System;
using System.IO;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;
using RenneVan;
public class GameplayManager : Singleton < GameplayManager >
{
	/// <summary>
	/// Catalog assets are loaded once in Awake and exposed read-only through the properties below.
	/// ResetData and CollectRewards look items up in them.
	/// </summary>
	private FashionDatas m_FashionDatas;
	private DecorationDatas m_DecorDatas;
	private ObstacleDatas m_ObstacleDatas;
	private HorseDatas m_HorseDatas;
	private FoodDatas m_FoodDatas;
	private BrushDatas m_BrushDatas;
	/// <summary>
	/// Folder prefix for the Resources paths used in Awake and Start. Those calls spell the full
	/// path out as literals, so renaming the folder means editing them too.
	/// </summary>
	public const string RESSOURCES_PATH = "Data/";
	public ResourcesAsset m_IcoNew;
	/// <summary>
	/// Per-level tables for each mode. Entry k holds the experience needed to reach level k + 2 and
	/// the rewards granted there, as parallel category, ID and count lists.
	/// </summary>
	private LevelData m_DataLandscaping;
	private LevelData m_DataNurturing;
	
	/// <summary>
	/// Progress of each mode, starting at level 1. Only the track whose scene manager exists gains
	/// experience.
	/// </summary>
	private GameplayManager.LevelExperience m_LandscapingLevel = new GameplayManager.LevelExperience();
	private GameplayManager.LevelExperience m_NurturingLevel = new GameplayManager.LevelExperience();
	/// <summary>
	/// Set when a track levels up and cleared by LevelPopupShown. Both flags are saved, so a
	/// pending popup survives a restart.
	/// </summary>
	[HideInInspector]
	public bool m_ShowCurrentLevelLandscapingPopup;
	[HideInInspector]
	public bool m_ShowCurrentLevelNurturingPopup;
	
	
	/// <summary>
	/// Stock of placeable items keyed by item ID, kept between 0 and 99 by ChangeItemCount. An ID
	/// missing from these tables is never counted.
	/// </summary>
	private Dictionary<string, int> m_DecorAvailableCounts = new Dictionary<string, int>();
	private Dictionary<string, int> m_ObstacleAvailableCounts = new Dictionary<string, int>();
	private Dictionary<string, int> m_FoodAvailableCounts = new Dictionary<string, int>();
	public bool m_MaxLevelPopupShown = false;
	
	public Action m_OnObjectCountChange;
	
	/// <summary>
	/// Unlock tables keyed by item ID. 0 means unlocked; any other value is the level at which the
	/// item is granted. ResetData fills in every catalog ID, and IsItemUnlocked and LevelUnlocked
	/// index the tables directly.
	/// </summary>
	private Dictionary<string, int> m_FoodUnlockLevel = new Dictionary<string, int>();
	private Dictionary<string, int> m_ObstacleUnlockLevel = new Dictionary<string, int>();
	private Dictionary<string, int> m_DecorationUnlockLevel =  new Dictionary<string, int>();	
	private Dictionary<string, int> m_BrushUnlockLevel = new Dictionary<string, int>();
	
	
	private Dictionary<string, int> m_FashionUnlockLevel = new Dictionary<string, int>();
	/// <summary>
	/// Same scheme, keyed by the integer value of a HorseType taken from m_HorseOrder.
	/// </summary>
	public Dictionary<int, int> m_HorseUnlockLevel = new Dictionary<int, int>();
	
	public Action<bool> m_OnUnlockFashion;
	public Action<bool> m_OnUnlockGroomingTools;
	public Action m_OnUnlockHorse;
	
	/// <summary>
	/// Items granted but not yet seen, mapping item ID to its category name. The first category
	/// recorded for an ID is the one kept.
	/// </summary>
	public Dictionary<string,string> m_Notifications = new Dictionary<string,string>();
	
	
	/// <summary>
	/// Fashion save slots, keyed 0 to 3 as ResetData creates them.
	/// </summary>
	public Dictionary<int, FashionSaveGame> m_Fashion= new Dictionary<int, FashionSaveGame>();
	
	public List<Material> m_HorseMaterials = new List<Material>();
	/// <summary>
	/// Four horse types in unlock order. Indexes 2 and 3 are the horses granted by the Horse3 and
	/// Horse4 rewards, and ResetData reads all four entries.
	/// </summary>
	public List<HorseType> m_HorseOrder = new List<HorseType>();
	/// <summary>
	/// Distinct food IDs in the order they first appear among landscaping rewards, built in Start.
	/// The first four feed the repeating max-level rewards.
	/// </summary>
	public List<string> m_MaxLevelFoodOrder = new List<string>();
	
	/// <summary>
	/// Colors of m_SharedMaterials as captured in Start, written back on quit so the materials
	/// regain the colors they had at Start.
	/// </summary>
	private Dictionary<Material,Color> m_ListOfMaterialsToRestore = new Dictionary<Material, Color>() ;
	public bool m_RatedApp = false;
	
	public bool m_BlockLevelUpPopup = false;
	private RenneVan.AudioID_Global m_CurrentSegment;
	private bool m_StopCurrentMusic;
	
	public FashionDatas FashionDatas
	{
		get
		{
			return m_FashionDatas;
		}
	}
	public DecorationDatas DecorDatas
	{
		get
		{
			return m_DecorDatas;
		}
	}
	public ObstacleDatas ObstacleDatas
	{
		get
		{
			return m_ObstacleDatas;
		}
	}
	public FoodDatas FoodDatas
	{
		get
		{
			return m_FoodDatas;
		}
	}
	public BrushDatas BrushDatas
	{
		get
		{
			return m_BrushDatas;
		}
	}
	public HorseDatas HorseDatas
	{
		get
		{
			return m_HorseDatas;
		}
	}
	
	/// <summary>
	/// Experience goes to whichever mode's manager is present. If both managers exist, both tracks
	/// receive the same amount, each with its own sound.
	/// </summary>
	public void GainExperience(int i_Exp)
	{
		if (Singleton<LandscapingManager>.Exists())
		{
			
			Singleton<AudioManager>.Instance.Play(AudioID_Global.ui_xp_landscape_increase);
			m_LandscapingLevel.AddExperience(i_Exp);
			
		}
		if (Singleton<NurtureManager>.Exists())
		{
			Singleton<AudioManager>.Instance.Play(AudioID_Global.ui_xp_nurture_increase);
			m_NurturingLevel.AddExperience(i_Exp);
		} 
		
		
	}
	
	private void OnApplicationQuit()
	{
		// Every material in m_SharedMaterials must have been recorded in Start. A material added
		// to the array later has no entry, and the dictionary lookup throws.
		foreach (Material material in m_SharedMaterials)
		{
			material.color = m_ListOfMaterialsToRestore[material];
		}
		Singleton<SaveGameManager>.Instance.SaveAllData();
	}
	public Material[] m_SharedMaterials;
	/// <summary>
	/// Catalogs load in Awake so that other objects' Start methods can already read them through
	/// the properties.
	/// </summary>
	public override void Awake()
	{
			Singleton<GameplayManager>.m_DontDestroyOnLoad = true;
			m_FashionDatas = Resources.Load<FashionDatas>("Data/FashionData");
			m_DecorDatas = Resources.Load<DecorationDatas>("Data/DecorationData");
			m_ObstacleDatas = Resources.Load<ObstacleDatas>("Data/ObstacleData");
			m_HorseDatas = Resources.Load<HorseDatas>("Data/HorseData");
			m_FoodDatas = Resources.Load<FoodDatas>("Data/FoodData");
			m_BrushDatas = Resources.Load<BrushDatas>("Data/BrushData");
		base.Awake();
	}
	/// <summary>
	/// Registration comes last so the level tables and the food order are ready when the save
	/// manager calls the handlers. ResetData reads both tables.
	/// </summary>
	private void Start()
	{
		m_DataLandscaping = Resources.Load<LevelData>(("Data/LevelDataLandscaping"));
		m_DataNurturing = Resources.Load<LevelData>(("Data/LevelDataNurturing"));
		foreach (Material material in m_SharedMaterials)
		{
			// A material listed twice in m_SharedMaterials makes Add throw.
			m_ListOfMaterialsToRestore.Add(material,material.color);
		}
		// Walks every reward slot of every landscaping level. A food ID is added only on its first
		// appearance, so the list keeps first-appearance order without duplicates.
		for (int l = 0; l < m_DataLandscaping.m_Items.Count; l++)
		{
			for (int i = 0; i < m_DataLandscaping.m_Items[l].m_CategoryItem.Count; i++)
			{
				if (m_DataLandscaping.m_Items[l].m_CategoryItem[i] == "Food")
				{
					if(!m_MaxLevelFoodOrder.Contains(m_DataLandscaping.m_Items[l].m_IDItem[i]))
					{
						m_MaxLevelFoodOrder.Add(m_DataLandscaping.m_Items[l].m_IDItem[i]);
					}
				}
			}
		}
		
		// The class name is the key this state is saved under; LoadGame, SaveGame and ResetData
		// are the handlers.
		Singleton<SaveGameManager>.Instance.Register(GetType().Name,LoadGame,SaveGame,ResetData);
	}
	/// <summary>
	/// Invokes the callback at once with the current level and the fraction toward the next one, so
	/// a new listener shows progress without waiting for the next gain. Example: level 3 with 30
	/// experience and 200 needed for level 4 gives (3, 0.15).
	/// </summary>
	public void RegisterLandscapingCallback(Action<int, float> i_Callback)
	{
		m_LandscapingLevel.m_OnAddedExperience += i_Callback;
		i_Callback.Invoke(m_LandscapingLevel.m_Level, (float)m_LandscapingLevel.m_Experience/(float)this.GetThresholdForLevel(m_LandscapingLevel.m_Level + 1));
	}
	public void UnregisterLandscapingCallback(Action<int, float> i_Callback)
	{
		m_LandscapingLevel.m_OnAddedExperience -= i_Callback;
	}
	/// <summary>
	/// Experience needed to go from i_Level - 1 to i_Level, read from entry i_Level - 2 of the
	/// active table; landscaping wins when both managers exist. A level outside the table, below 2
	/// or above Count + 1, gets the last entry's value. The result is 0 when neither manager
	/// exists. Example: with 10 entries, level 2 reads entry 0 and level 15 reads entry 9.
	/// </summary>
	public int GetThresholdForLevel(int i_Level)
	{
		if(Singleton<LandscapingManager>.Exists())
		{
		for (int i = 0; i < m_DataLandscaping.m_Items.Count; i++)
		{
			if(i == i_Level - 2)
				{
					return m_DataLandscaping.m_Items[i].m_ExpRequired;	
				}
		}
		return m_DataLandscaping.m_Items[m_DataLandscaping.m_Items.Count - 1].m_ExpRequired;
		}
		if (Singleton<NurtureManager>.Exists())
		{
			for (int i = 0; i < m_DataNurturing.m_Items.Count; i++)
			{
				if(i == i_Level - 2)
				{
					return m_DataNurturing.m_Items[i].m_ExpRequired;	
				}
			}
			return m_DataNurturing.m_Items[m_DataNurturing.m_Items.Count - 1].m_ExpRequired;
		}
		return 0; 
	}
	/// <summary>
	/// Alternates between two food pairs by the parity of the distance from GetMaxLevel, so
	/// consecutive levels give different pairs. m_MaxLevelFoodOrder needs at least four entries.
	/// </summary>
	public List<string> GetMaxLevelFoodIDs(int  i_Level)
	{
		var foodIDs = new  List<string>();
		int diff = GetMaxLevel() - i_Level;
		// Mathf.Abs is needed because a C# remainder keeps the sign of the dividend. With a max
		// level of 9, level 10 gives diff -1 and -1 % 2 = -1, which becomes 1 and picks entries 0
		// and 1. Level 11 gives -2, remainder 0, and picks entries 2 and 3.
		if (Mathf.Abs(diff % 2) == 1)
		{
				foodIDs.Add (m_MaxLevelFoodOrder[0]);
				foodIDs.Add (m_MaxLevelFoodOrder[1]);
		}
		else
		{
				foodIDs.Add (m_MaxLevelFoodOrder[2]);
				foodIDs.Add (m_MaxLevelFoodOrder[3]);
		}
		return foodIDs;
	}
	/// <summary>
	/// Table count minus one, from the landscaping table when its manager exists and from the
	/// nurturing table otherwise. With 10 entries this is 9.
	/// </summary>
	public int GetMaxLevel()
	{
		if (Singleton<LandscapingManager>.Exists())
		{
			return m_DataLandscaping.m_Items.Count - 1; 
		} 
		return m_DataNurturing.m_Items.Count - 1; 
		
	}
	/// <summary>
	/// True once i_Level - 2 runs past the active table, that is, above Count + 1. With 10 entries,
	/// level 11 is false and level 12 is true. Each mode is checked only if its manager exists, and
	/// the result is false when neither does.
	/// </summary>
	public bool IsLevelMax(int i_Level)
	{
		if (Singleton<LandscapingManager>.Exists() && i_Level - 2 >= m_DataLandscaping.m_Items.Count)
		{
			return true;
		}
		if (Singleton<NurtureManager>.Exists() && i_Level - 2 >= m_DataNurturing.m_Items.Count)
		{
			return true;
		}
		return false;
	}
	/// <summary>
	/// Checks both tracks whatever manager exists. Each track must reach at least Count + 1 of its
	/// own table, so with 10 landscaping entries the landscaping track needs level 11.
	/// </summary>
	public bool AreBothLevelMax()
	{
		if (m_LandscapingLevel.m_Level - 1 >= m_DataLandscaping.m_Items.Count && m_NurturingLevel.m_Level - 1 >= m_DataNurturing.m_Items.Count)
		{
			return true;
		}
		return false;
	}
	/// <summary>
	/// Same immediate sync as RegisterLandscapingCallback. The threshold still comes from
	/// GetThresholdForLevel, which reads whichever table the present manager selects.
	/// </summary>
	public void RegisterNurturingCallback(Action<int, float> i_Callback)
	{
		m_NurturingLevel.m_OnAddedExperience += i_Callback;
		i_Callback.Invoke(m_NurturingLevel.m_Level, (float)m_NurturingLevel.m_Experience/(float)this.GetThresholdForLevel(m_NurturingLevel.m_Level + 1));
	}
	public void UnregisterNurturingCallback(Action<int, float> i_Callback)
	{
		m_NurturingLevel.m_OnAddedExperience -= i_Callback;
	}
	public int GetCurrentLevelLandscaping()
	{
		return m_LandscapingLevel.m_Level;
	}
	public int GetCurrentLevelNurturing()
	{
		return m_NurturingLevel.m_Level;
	}
	/// <summary>
	/// Returns the loaded list itself, so a caller that edits it changes the table used by every
	/// method here.
	/// </summary>
	public List<LevelData.Data> GetLevelData()
	{
		if (Singleton<LandscapingManager>.Exists())
		{
			return m_DataLandscaping.m_Items;
		}
		return m_DataNurturing.m_Items;
	}
	/// <summary>
	/// Adds i_Count (negative to spend) to the stock of a decoration, obstacle or food, clamped to
	/// 0..99: 97 + 5 gives 99, and 2 - 5 gives 0. An ID not in the table, or any other item type,
	/// changes no count.
	/// </summary>
	public void ChangeItemCount(CollectibleData i_Data, int i_Count)
	{
		if (i_Data is DecorationDatas.Data)
		{
			if (m_DecorAvailableCounts.ContainsKey(i_Data.m_ID))
			{
				m_DecorAvailableCounts[i_Data.m_ID] = Mathf.Clamp(m_DecorAvailableCounts[i_Data.m_ID]+i_Count,0,99);
			}
		}
		else if (i_Data is ObstacleDatas.Data)
		{
			if (m_ObstacleAvailableCounts.ContainsKey(i_Data.m_ID))
			{
				m_ObstacleAvailableCounts[i_Data.m_ID] = Mathf.Clamp(m_ObstacleAvailableCounts[i_Data.m_ID]+i_Count,0,99);
			}
		}
		else if (i_Data is FoodDatas.Data)
		{
			if (m_FoodAvailableCounts.ContainsKey(i_Data.m_ID))
			{
				m_FoodAvailableCounts[i_Data.m_ID] = Mathf.Clamp(m_FoodAvailableCounts[i_Data.m_ID] + i_Count,0,99);
			}
		}
		
		// Any positive grant also unlocks the item. This is the only way the counted types get
		// unlocked here.
		if(i_Count >0)
		{
			Singleton<GameplayManager>.Instance.UnlockObject(i_Data);
	    }
		// Listeners hear of every call, even one that changed no count.
		if (m_OnObjectCountChange != null)
		{
			m_OnObjectCountChange();
		}
	}
	public int GetItemCount(CollectibleData i_Data)
	{
		if (i_Data is DecorationDatas.Data)
		{
			if (m_DecorAvailableCounts.ContainsKey(i_Data.m_ID))
			{
				return m_DecorAvailableCounts[i_Data.m_ID];
			}
		}
		else if (i_Data is ObstacleDatas.Data)
		{
			if (m_ObstacleAvailableCounts.ContainsKey(i_Data.m_ID))
			{
				return m_ObstacleAvailableCounts[i_Data.m_ID];
			}
		}
		else if (i_Data is FoodDatas.Data)
		{
			if (m_FoodAvailableCounts.ContainsKey(i_Data.m_ID))
			{
				return m_FoodAvailableCounts[i_Data.m_ID];
			}
		}
		return 0;
	}
	/// <summary>
	/// An item counts as unlocked only when its unlock level is 0. Its ID must be in the matching
	/// table, which ResetData fills from the catalogs, or the indexer throws. Types outside the
	/// five handled here report false.
	/// </summary>
	public bool IsItemUnlocked(CollectibleData i_Data)
	{
		if (i_Data is FashionDatas.Data)
		{
			if (m_FashionUnlockLevel[i_Data.m_ID] == 0)
			{
				return  true;
				
			}
		}
		
		
		else if (i_Data is BrushDatas.Data)
		{
			if (m_BrushUnlockLevel[i_Data.m_ID] == 0)
			{
				return  true;
			}
		}
		else if (i_Data is FoodDatas.Data)
		{
			if (m_FoodUnlockLevel[i_Data.m_ID] == 0)
			{
				return true;
			}
		}
		
		
		else if (i_Data is ObstacleDatas.Data)
		{
			if (m_ObstacleUnlockLevel[i_Data.m_ID] == 0)
			{
				return true;
			}
		}
		
		
		
		else if (i_Data is DecorationDatas.Data)
		{
			if (m_DecorationUnlockLevel[i_Data.m_ID] == 0)
			{
				return true;
			}
		}
		return false;
	}
	/// <summary>
	/// Returns the level at which the item unlocks, or 0 once it is unlocked. Only fashion
	/// tolerates an unknown ID, returning 0; an unknown ID of the other types throws, and an
	/// unhandled type gives -1.
	/// </summary>
	public int LevelUnlocked(CollectibleData i_Data)
	{
		if (i_Data is FashionDatas.Data)
		{
			if(m_FashionUnlockLevel.ContainsKey(i_Data.m_ID))
			{
				return m_FashionUnlockLevel[i_Data.m_ID];
			}
			return 0;
		}
		if (i_Data is BrushDatas.Data)
		{
			return m_BrushUnlockLevel[i_Data.m_ID];
		}
		if (i_Data is FoodDatas.Data)
		{
			return m_FoodUnlockLevel[i_Data.m_ID];
		}
		if (i_Data is ObstacleDatas.Data)
		{
			return m_ObstacleUnlockLevel[i_Data.m_ID];
		}
		if(i_Data is DecorationDatas.Data)
		{
			return m_DecorationUnlockLevel[i_Data.m_ID];
		}
		return -1;
	}
	/// <summary>
	/// Hands out the rewards for reaching i_Level, stored in entry i_Level - 2 of the active table,
	/// so i_Level must be between 2 and Count + 1. The category, ID and count lists share indexes,
	/// so slot it of each describes one reward.
	/// </summary>
	public void CollectRewards(int i_Level)
	{
		LevelData data = Singleton<LandscapingManager>.Exists() ? m_DataLandscaping : m_DataNurturing;
		for(int it=0;it<data.m_Items[i_Level-2].m_CategoryItem.Count;it++)
		{

			if (it < data.m_Items.Count)
			{
				// Slots marked None grant nothing.
				if(data.m_Items[i_Level-2].m_CategoryItem[it] != "None")
				{
					switch (data.m_Items[i_Level-2].m_CategoryItem[it])
					{
						case "Food":
							// Stocked items go through ChangeItemCount, which also unlocks them
							// when the count is positive. The cast throws if GetData returns
							// another data type for the ID.
							FoodDatas.Data foodData = (FoodDatas.Data)Singleton<GameplayManager>.Instance.FoodDatas.GetData(data.m_Items[i_Level-2].m_IDItem[it]);
							Singleton<GameplayManager>.Instance.ChangeItemCount(foodData, data.m_Items[i_Level-2].m_CountItem[it]);
							AddNotification(foodData.m_ID, "Food");
							break;
						case "Obstacle":
							ObstacleDatas.Data obstacleData = (ObstacleDatas.Data)Singleton<GameplayManager>.Instance.ObstacleDatas.GetData(data.m_Items[i_Level-2].m_IDItem[it]);
							Singleton<GameplayManager>.Instance.ChangeItemCount(obstacleData, data.m_Items[i_Level-2].m_CountItem[it]);
							AddNotification(obstacleData.m_ID, "Obstacle");
							break;
						case "Decoration":
							DecorationDatas.Data decorationData = (DecorationDatas.Data)Singleton<GameplayManager>.Instance.DecorDatas.GetData(data.m_Items[i_Level-2].m_IDItem[it]);
							Singleton<GameplayManager>.Instance.ChangeItemCount(decorationData, data.m_Items[i_Level-2].m_CountItem[it]);
							AddNotification(decorationData.m_ID, "Decoration");
							break;
						case "Fashion":
							// Fashion and brush items carry no stock, so they are unlocked
							// directly.
							FashionDatas.Data fashionData = (FashionDatas.Data)Singleton<GameplayManager>.Instance.FashionDatas.GetData(data.m_Items[i_Level-2].m_IDItem[it]);
							Singleton<GameplayManager>.Instance.UnlockObject(fashionData);
							AddNotification(fashionData.m_ID, "Fashion");
							break;
						case "Brush":
							BrushDatas.Data brushData = (BrushDatas.Data)Singleton<GameplayManager>.Instance.BrushDatas.GetData(data.m_Items[i_Level-2].m_IDItem[it]);
							Singleton<GameplayManager>.Instance.UnlockObject(brushData);
							AddNotification(brushData.m_ID, "Brush");
							break;
						// Horse rewards map to fixed positions in m_HorseOrder and add no
						// notification.
						case "Horse3":
							Singleton<GameplayManager>.Instance.UnlockHorse(2);
							break;
						case "Horse4":
							Singleton<GameplayManager>.Instance.UnlockHorse(3);
							break;
					}
				}
			 }
	    }
	}
	
	/// <summary>
	/// An ID that is already pending keeps its first category, and the call then does nothing.
	/// </summary>
	public void AddNotification(string i_ID,string i_Type)
	{
		if (!m_Notifications.ContainsKey(i_ID))
		{
			m_Notifications.Add(i_ID,i_Type);
		}
	}				
	/// <summary>
	/// Scans all pending notifications until one of the given category is found.
	/// </summary>
	public bool HasNotificationOfType(string i_Type)
	{
		foreach (var notification in m_Notifications)
		{
			if (notification.Value == i_Type)
			{
				return true;
			}
		}
		return false;	
	}
	public bool RemoveNewNotification(string i_ID)
	{
		if (m_Notifications.ContainsKey(i_ID))
		{
			m_Notifications.Remove(i_ID);
			return true;
		}
		return false;
	}
	
		
	/// <summary>
	/// Past the last table entry there are no authored rewards. Each such level grants 5 of each
	/// food from GetMaxLevelFoodIDs, with a notification for each.
	/// </summary>
	public void CollectRewardsMaxLevel(int i_Level)
	{
		var rewardsIDs = GetMaxLevelFoodIDs(i_Level);
		int count = 5;
		foreach (var foodID in rewardsIDs)
		{
				 FoodDatas.Data foodData = (FoodDatas.Data)Singleton<GameplayManager>.Instance.FoodDatas.GetData(foodID);
				AddNotification(foodData.m_ID,"Food");
				 Singleton<GameplayManager>.Instance.ChangeItemCount(foodData, count);
		}
		
	}
	/// <summary>
	/// Writing 0 marks the item unlocked, adding the ID if it is missing. Fashion and brush unlocks
	/// raise their callbacks with false; food, obstacle and decoration unlocks raise none.
	/// </summary>
	public void UnlockObject(CollectibleData i_Data)
	{
		if (i_Data is FashionDatas.Data)
		{
			m_FashionUnlockLevel[i_Data.m_ID] = 0;
			if (m_OnUnlockFashion != null)
			{
				m_OnUnlockFashion(false);
			}
		}
		else if (i_Data is BrushDatas.Data)
		{
			m_BrushUnlockLevel[i_Data.m_ID] = 0;
			if (m_OnUnlockGroomingTools != null)
			{
				m_OnUnlockGroomingTools(false);
			}
		}
		else if (i_Data is FoodDatas.Data)
		{
			m_FoodUnlockLevel[i_Data.m_ID] = 0;
		}
		else if (i_Data is ObstacleDatas.Data)
		{
			m_ObstacleUnlockLevel[i_Data.m_ID] = 0;
		}
		else if (i_Data is DecorationDatas.Data)
		{
			m_DecorationUnlockLevel[i_Data.m_ID] = 0;
		}
	}
	/// <summary>
	/// i_Horse indexes m_HorseOrder. The HorseType value taken from it is both the key into
	/// m_HorseUnlockLevel and the index into the horse catalog.
	/// </summary>
	public void UnlockHorse(int i_Horse)
	{
		if (Singleton<LandscapingManager>.Exists())
		{
			// Only a horse still locked is spawned, so granting the reward again does not spawn a
			// second one. Spawning is tried with the flag true first and retried with false if
			// that fails.
			if (m_HorseUnlockLevel[(int)m_HorseOrder[i_Horse]] > 0)
			{
				if (!Singleton<LandscapingManager>.Instance.SpawnInQuadrant(m_HorseDatas.m_Items[(int)m_HorseOrder[i_Horse]], -1, true))
				{
					Singleton<LandscapingManager>.Instance.SpawnInQuadrant(m_HorseDatas.m_Items[(int)m_HorseOrder[i_Horse]], -1, false);
				}
			}
		}
		
		// The unlock is recorded even outside landscaping, where no horse is spawned.
		Singleton<GameplayManager>.Instance.m_HorseUnlockLevel[(int)m_HorseOrder[i_Horse]] = 0;
		if (m_OnUnlockHorse != null)
		{
			m_OnUnlockHorse();
		}
	}
	/// <summary>
	/// True when every food in the catalog has a stock of 0, and also when the catalog is empty.
	/// Each catalog ID must be in m_FoodAvailableCounts, or the lookup throws.
	/// </summary>
	public bool AllFoodConsumed()
	{
		foreach (FoodDatas.Data data in FoodDatas.m_Items)
		{
			if (m_FoodAvailableCounts[data.m_ID] > 0)
			{
				return false;
			}
		}
		return true;
	}
	/// <summary>
	/// Clears the pending popup of the mode in use; nurturing is assumed whenever no
	/// LandscapingManager exists.
	/// </summary>
	public void LevelPopupShown()
	{
		if (Singleton<LandscapingManager>.Exists())
		{
			m_ShowCurrentLevelLandscapingPopup = false;
		}
		else
		{
			m_ShowCurrentLevelNurturingPopup  = false;
		}
	}
	public void ResetData()
	{
		// What a save read only in part has filled goes first.
		m_LandscapingLevel = new GameplayManager.LevelExperience();
		// Each table is replaced with a new dictionary rather than cleared.
		m_NurturingLevel = new GameplayManager.LevelExperience();
		m_DecorAvailableCounts = new Dictionary<string, int>();
		m_ObstacleAvailableCounts = new Dictionary<string, int>();
		m_FoodAvailableCounts = new Dictionary<string, int>();
		m_DecorationUnlockLevel = new Dictionary<string, int>();
		m_ObstacleUnlockLevel = new Dictionary<string, int>();
		m_FoodUnlockLevel = new Dictionary<string, int>();
		m_FashionUnlockLevel = new Dictionary<string, int>();
		m_BrushUnlockLevel = new Dictionary<string, int>();
		m_Notifications = new Dictionary<string, string>();
		m_RatedApp = m_MaxLevelPopupShown = m_ShowCurrentLevelLandscapingPopup = m_ShowCurrentLevelNurturingPopup = false;
		// A decoration with no starting stock stays locked until the first nurturing level whose
		// rewards list its ID. The unlock level is the table index + 2, so an item found in entry
		// 3 unlocks at level 5. Items with starting stock, or never rewarded, get 0 and start
		// unlocked. Duplicate catalog IDs make Add throw.
		foreach (DecorationDatas.Data decorationData in DecorDatas.m_Items)
		{
			if (decorationData.m_StartingQuantity == 0)
			{
				foreach (LevelData.Data levelData in m_DataNurturing.m_Items)
				{
					foreach (string itemID in levelData.m_IDItem)
					{
						if (itemID == decorationData.m_ID)
						{
							m_DecorationUnlockLevel.Add(decorationData.m_ID, m_DataNurturing.m_Items.IndexOf(levelData) + 2);
							break;
						}
					}
					if (m_DecorationUnlockLevel.ContainsKey(decorationData.m_ID))
					{
						break;
					}
				}
			}
			if (!m_DecorationUnlockLevel.ContainsKey(decorationData.m_ID))
			{
				m_DecorationUnlockLevel.Add(decorationData.m_ID, 0);
			}
			m_DecorAvailableCounts.Add(decorationData.m_ID, decorationData.m_StartingQuantity);
		}
		// Obstacles follow the same rule, also searched in the nurturing table.
		foreach (ObstacleDatas.Data obstacleData in ObstacleDatas.m_Items)
		{
			if (obstacleData.m_StartingQuantity == 0)
			{
				foreach (LevelData.Data levelData in m_DataNurturing.m_Items)
				{
					foreach (string itemID in levelData.m_IDItem)
					{
						if (itemID == obstacleData.m_ID)
						{
							m_ObstacleUnlockLevel.Add(obstacleData.m_ID, m_DataNurturing.m_Items.IndexOf(levelData) + 2);
							break;
						}
					}
					if (m_ObstacleUnlockLevel.ContainsKey(obstacleData.m_ID))
					{
						break;
					}
				}
			}
			if (!m_ObstacleUnlockLevel.ContainsKey(obstacleData.m_ID))
			{
				m_ObstacleUnlockLevel.Add(obstacleData.m_ID, 0);
			}
			m_ObstacleAvailableCounts.Add(obstacleData.m_ID, obstacleData.m_StartingQuantity);
		}
		// Food follows the same rule, but is searched in the landscaping table.
		foreach (FoodDatas.Data foodData in FoodDatas.m_Items)
		{
			if (foodData.m_StartingQuantity == 0)
			{
				foreach (LevelData.Data levelData in m_DataLandscaping.m_Items)
				{
					foreach (string itemID in levelData.m_IDItem)
					{
						if (itemID == foodData.m_ID)
						{
							m_FoodUnlockLevel.Add(foodData.m_ID, m_DataLandscaping.m_Items.IndexOf(levelData) + 2);
							break;
						}
					}
					if (m_FoodUnlockLevel.ContainsKey(foodData.m_ID))
					{
						break;
					}
				}
			}
			if (!m_FoodUnlockLevel.ContainsKey(foodData.m_ID))
			{
				m_FoodUnlockLevel.Add(foodData.m_ID, 0);
			}
			m_FoodAvailableCounts.Add(foodData.m_ID, foodData.m_StartingQuantity);
		}
		// Brushes and fashion items are searched in the landscaping table whatever their starting
		// quantity, since they carry no stock. Items that are never rewarded start unlocked.
		foreach (BrushDatas.Data brushData in BrushDatas.m_Items)
		{
			foreach (LevelData.Data levelData in m_DataLandscaping.m_Items)
			{
				foreach (string itemID in levelData.m_IDItem)
				{
					if (itemID == brushData.m_ID)
					{
						m_BrushUnlockLevel.Add(brushData.m_ID, m_DataLandscaping.m_Items.IndexOf(levelData) + 2);
						break;
					}
				}
				if (m_BrushUnlockLevel.ContainsKey(brushData.m_ID))
				{
					break;
				}
			}
			if (!m_BrushUnlockLevel.ContainsKey(brushData.m_ID))
			{
				m_BrushUnlockLevel.Add(brushData.m_ID, 0);
			}
		}
		foreach (FashionDatas.Data fashionData in FashionDatas.m_Items)
		{
			foreach (LevelData.Data levelData in m_DataLandscaping.m_Items)
			{
				foreach (string itemID in levelData.m_IDItem)
				{
					if (itemID == fashionData.m_ID)
					{
						m_FashionUnlockLevel.Add(fashionData.m_ID, m_DataLandscaping.m_Items.IndexOf(levelData) + 2);
						break;
					}
				}
				if (m_FashionUnlockLevel.ContainsKey(fashionData.m_ID))
				{
					break;
				}
			}
			if (!m_FashionUnlockLevel.ContainsKey(fashionData.m_ID))
			{
				m_FashionUnlockLevel.Add(fashionData.m_ID, 0);
			}
		}
		// The last landscaping level holding a Horse3 or Horse4 category sets that horse's unlock
		// level, because the break only ends the scan of one level. Within a single level, only
		// the first of the two categories found is used, and the value stays 0 when neither
		// appears.
		int horse3UnlockLevel = 0;
		int horse4UnlockLevel = 0;
		foreach (HorseDatas.Data horseData in HorseDatas.m_Items)
		{
			foreach (LevelData.Data levelData in m_DataLandscaping.m_Items)
			{
				foreach (string category in levelData.m_CategoryItem)
				{
					if (category == "Horse3")
					{
						horse3UnlockLevel = m_DataLandscaping.m_Items.IndexOf(levelData) + 2;
						break;
					}
					if (category == "Horse4")
					{
						horse4UnlockLevel = m_DataLandscaping.m_Items.IndexOf(levelData) + 2;
						break;
					}
				}
			}
		}
		// The first two horses in m_HorseOrder start unlocked. m_HorseOrder must hold four
		// distinct types, or the initializer throws.
		m_HorseUnlockLevel = new Dictionary<int, int>
		{
			{
				(int)m_HorseOrder[0],
				0
			},
			{
				(int)m_HorseOrder[1],
				0
			},
			{
				(int)m_HorseOrder[2],
				horse3UnlockLevel
			},
			{
				(int)m_HorseOrder[3],
				horse4UnlockLevel
			}
		};
		// Four fresh fashion slots, keyed 0 to 3.
		m_Fashion = new Dictionary<int, FashionSaveGame>
		{
			{
				0, new FashionSaveGame()
			},
			{
				1, new FashionSaveGame()
			},
			{
				2, new FashionSaveGame()
			},
			{
				3, new FashionSaveGame()
			}
		};
	}
	#region saveGestionnements
	/// <summary>
	/// Writes every saved field in a fixed order that LoadGame reads back one for one. Adding,
	/// removing or reordering a field here needs the same change in LoadGame, or saves are read
	/// into the wrong fields.
	/// </summary>
	private void SaveGame(BinaryWriter ao_OutputStream )
	{
		
		DravatroSerialization.DravatroSerializer<Dictionary<int, int>, int, int>.Write(ao_OutputStream, m_HorseUnlockLevel);
		DravatroSerialization.DravatroSerializerClass<GameplayManager.LevelExperience>.Write(ao_OutputStream, m_LandscapingLevel);
		DravatroSerialization.DravatroSerializerClass<GameplayManager.LevelExperience>.Write(ao_OutputStream, m_NurturingLevel);
		DravatroSerialization.DravatroSerializer<Dictionary<string, int>, string, int>.Write(ao_OutputStream, m_DecorAvailableCounts);
		DravatroSerialization.DravatroSerializer<Dictionary<string, int>, string, int>.Write(ao_OutputStream, m_ObstacleAvailableCounts);
		DravatroSerialization.DravatroSerializer<Dictionary<string, int>, string, int>.Write(ao_OutputStream, m_FoodAvailableCounts);
		DravatroSerialization.DravatroSerializer<Dictionary<string, int>, string, int>.Write(ao_OutputStream, m_DecorationUnlockLevel);
		DravatroSerialization.DravatroSerializer<Dictionary<string, int>, string, int>.Write(ao_OutputStream, m_ObstacleUnlockLevel);
		DravatroSerialization.DravatroSerializer<Dictionary<string, int>, string, int>.Write(ao_OutputStream, m_FoodUnlockLevel);
		DravatroSerialization.DravatroSerializer<Dictionary<string, int>, string, int>.Write(ao_OutputStream, m_FashionUnlockLevel);
		DravatroSerialization.DravatroSerializer<Dictionary<string, int>, string, int>.Write(ao_OutputStream, m_BrushUnlockLevel);
		DravatroSerialization.DravatroSerializerClass<Dictionary<int, FashionSaveGame>, int, FashionSaveGame>.Write(ao_OutputStream, m_Fashion);
		DravatroSerialization.DravatroSerializer<bool>.Write(ao_OutputStream, m_RatedApp, false);
		DravatroSerialization.DravatroSerializer<Dictionary<string, string>, string, string>.Write(ao_OutputStream, m_Notifications);
		DravatroSerialization.DravatroSerializer<bool>.Write(ao_OutputStream, m_MaxLevelPopupShown, false);
		DravatroSerialization.DravatroSerializer<bool>.Write(ao_OutputStream, m_ShowCurrentLevelLandscapingPopup, false);
		DravatroSerialization.DravatroSerializer<bool>.Write(ao_OutputStream, m_ShowCurrentLevelNurturingPopup, false);
	}
	/// <summary>
	/// Reads the fields back in the order SaveGame wrote them. The two tracks and the fashion slots
	/// are assigned through out rather than filled in place, and ReadBinary restores only the level
	/// and experience. Callbacks attached to the previous track objects are therefore not on the
	/// loaded ones.
	/// </summary>
	public void LoadGame(BinaryReader ao_InputStream)
	{
		DravatroSerialization.DravatroSerializer<Dictionary<int, int>, int, int>.Read(ao_InputStream, ref m_HorseUnlockLevel);
		DravatroSerialization.DravatroSerializerClass<GameplayManager.LevelExperience>.Read(ao_InputStream, out m_LandscapingLevel);
		DravatroSerialization.DravatroSerializerClass<GameplayManager.LevelExperience>.Read(ao_InputStream, out m_NurturingLevel);
		DravatroSerialization.DravatroSerializer<Dictionary<string, int>, string, int>.Read(ao_InputStream, ref m_DecorAvailableCounts);
		DravatroSerialization.DravatroSerializer<Dictionary<string, int>, string, int>.Read(ao_InputStream, ref m_ObstacleAvailableCounts);
		DravatroSerialization.DravatroSerializer<Dictionary<string, int>, string, int>.Read(ao_InputStream, ref m_FoodAvailableCounts);
		DravatroSerialization.DravatroSerializer<Dictionary<string, int>, string, int>.Read(ao_InputStream, ref m_DecorationUnlockLevel);
		DravatroSerialization.DravatroSerializer<Dictionary<string, int>, string, int>.Read(ao_InputStream, ref m_ObstacleUnlockLevel);
		DravatroSerialization.DravatroSerializer<Dictionary<string, int>, string, int>.Read(ao_InputStream, ref m_FoodUnlockLevel);
		DravatroSerialization.DravatroSerializer<Dictionary<string, int>, string, int>.Read(ao_InputStream, ref m_FashionUnlockLevel);
		DravatroSerialization.DravatroSerializer<Dictionary<string, int>, string, int>.Read(ao_InputStream, ref m_BrushUnlockLevel);
		DravatroSerialization.DravatroSerializerClass<Dictionary<int, FashionSaveGame>, int, FashionSaveGame>.Read(ao_InputStream, out m_Fashion);
		DravatroSerialization.DravatroSerializer<bool>.Read(ao_InputStream, ref m_RatedApp, false);
		DravatroSerialization.DravatroSerializer<Dictionary<string, string>, string, string>.Read(ao_InputStream, ref m_Notifications);
		DravatroSerialization.DravatroSerializer<bool>.Read(ao_InputStream, ref m_MaxLevelPopupShown, false);
		DravatroSerialization.DravatroSerializer<bool>.Read(ao_InputStream, ref m_ShowCurrentLevelLandscapingPopup, false);
		DravatroSerialization.DravatroSerializer<bool>.Read(ao_InputStream, ref m_ShowCurrentLevelNurturingPopup, false);
	}
	/// <summary>
	/// Two colors serialized in order, first then second. ReadBinary fills this value and returns
	/// it as the interface.
	/// </summary>
	public struct ColorPair : DravatroSerialization.IDravatroSerializable
	{
		public ColorPair(Color i_Color1, Color i_Color2)
		{
			this.m_Color1 = i_Color1;
			this.m_Color2 = i_Color2;
		}
		public DravatroSerialization.IDravatroSerializable ReadBinary(BinaryReader aInput)
		{
			DravatroSerialization.DravatroSerializer<Color>.Read(aInput, ref this.m_Color1, false);
			DravatroSerialization.DravatroSerializer<Color>.Read(aInput, ref this.m_Color2, false);
			return this;
		}
		public void WriteBinary(BinaryWriter aOutput)
		{
			DravatroSerialization.DravatroSerializer<Color>.Write(aOutput, this.m_Color1, false);
			DravatroSerialization.DravatroSerializer<Color>.Write(aOutput, this.m_Color2, false);
		}
		public Color m_Color1;
		public Color m_Color2;
	}
	/// <summary>
	/// Level and experience of one mode. m_Experience is progress within the current level, not a
	/// lifetime total, and only these two ints are saved; the callback is not.
	/// </summary>
	public class LevelExperience : DravatroSerialization.IDravatroSerializable
	{
		public DravatroSerialization.IDravatroSerializable ReadBinary(BinaryReader aInput)
		{
			DravatroSerialization.DravatroSerializer<int>.Read(aInput, ref this.m_Level, false);
			DravatroSerialization.DravatroSerializer<int>.Read(aInput, ref this.m_Experience, false);
			return this;
		}
		public void WriteBinary(BinaryWriter aOutput)
		{
			DravatroSerialization.DravatroSerializer<int>.Write(aOutput, this.m_Level, false);
			DravatroSerialization.DravatroSerializer<int>.Write(aOutput, this.m_Experience, false);
		}
		/// <summary>
		/// Adds experience and levels up while the carried experience covers the next threshold,
		/// keeping the remainder. Example: at level 1 with 0 experience and entries needing 100,
		/// 120 and 200, adding 250 reaches level 2 with 150, then level 3 with 30, stops below 200
		/// and reports (3, 0.15).
		/// </summary>
		public void AddExperience(int i_Experience)
		{
			this.m_Experience += i_Experience;
			// Level numbers passed to GetThresholdForLevel are capped at Count + 1, whose
			// threshold is the last entry. Past that point the level keeps rising, and each
			// further level costs that same last amount.
			int maxLevel = Singleton<LandscapingManager>.Exists()? GameplayManager.Instance.m_DataLandscaping.m_Items.Count + 1 :GameplayManager.Instance.m_DataNurturing.m_Items.Count + 1;
			int threshold =GameplayManager.Instance.GetThresholdForLevel(Mathf.Clamp(this.m_Level + 1, 0, maxLevel));
			while (this.m_Experience >= threshold)
			{
				if (Singleton<LandscapingManager>.Exists())
				{
					// Set for each level gained. As a single bool, it records only that some
					// level-up happened, not how many.
					GameplayManager.Instance.m_ShowCurrentLevelLandscapingPopup = true;
				}
				else
				{
					GameplayManager.Instance.m_ShowCurrentLevelNurturingPopup = true;
				}
				this.m_Level++;
				this.m_Experience -= threshold;
				threshold =GameplayManager.Instance.GetThresholdForLevel(Mathf.Clamp(this.m_Level + 1, 0, maxLevel));
			}
			// Listeners get the new level and the fraction toward the next level, using the
			// threshold computed last.
			if (this.m_OnAddedExperience != null)
			{
				this.m_OnAddedExperience(this.m_Level, ((float)this.m_Experience) / ((float)threshold));
			}
		}
		/// <summary>
		/// Tracks start at level 1. Level 2 is the first one reached, through table entry 0.
		/// </summary>
		public int m_Level = 1;
		public int m_Experience;
		public Action<int, float> m_OnAddedExperience;
	}
	#endregion
	/// <summary>
	/// Serializable so that Unity can store instances of this class inside other serialized fields.
	/// </summary>
	[Serializable]
	public class MusicSequence
	{
		[RenneVan.Enum(typeof(AudioID_Global), false, "")]
		public string m_AudioID;
	}
	public enum MusicType
	{
		NONE,
		Landscaping,
		Nurturing,
		Racing
	}
}
