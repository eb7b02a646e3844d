/*
 * Defines data records and containers for collectible landscaping items (decorations and
 * obstacles) and for per-level item requirements. It also holds a binary-serializable set of five
 * fashion slots and static helpers for object layers, inspector list reordering and per-horse
 * decal colours. The decoration and obstacle containers are ScriptableObjects made from the asset
 * menu. Each keeps a list of records, and callers look one up by a linear search on its ID.
 * FashionSaveGame reads and writes its slots in one fixed order, and each slot stores only its
 * data ID string.
 */
using UnityEngine;
using System.Collections.Generic;
using RenneVan;

public static class SvnVersion
{
		public static string Version = "123456";
}
#region Unified Datas
/// <summary>
/// Adds a starting quantity and a sound entry to the shared collectible fields. Decoration and
/// obstacle records both inherit from it.
/// </summary>
public class LandscapingData : CollectibleData
{
	public int m_StartingQuantity;
	/// <summary>
	/// The sound is stored as the text name of an AudioID_Global member, not as the enum value, and
	/// it starts as the name of NONE.
	/// </summary>
	[EnumAttribute(typeof(AudioID_Global), true, "")]
	public string m_SFX = AudioID_Global.NONE.ToString();
}
public class CollectibleData
{
	public string m_ID;
	public bool m_3DIcon;
	public bool m_UnlockedStart;

	public ResourcesAsset m_Prefab = new ResourcesAsset();
	public ResourcesAsset m_Icon = new ResourcesAsset();
}
#endregion

#region Data Containers
[CreateAssetMenu(fileName = "DecorationData", menuName = "Datas/Create Decoration Data")]
public class DecorationDatas : ScriptableObject
{
	public const string DATA_PATH = "DecorationData";
	
	[System.Serializable]
	public class Data : LandscapingData
	{
		/// <summary>
		/// A new decoration covers a 1 by 1 tile footprint unless it is edited.
		/// </summary>
		public int m_TileSizeX = 1;
		public int m_TileSizeY = 1;
		public string m_IDFood = "None";
		public int m_FoodMin = 1;
		public int m_FoodMax = 3;
		public int m_ExpGiven = 25;
	}
	
	public List<Data> m_Items;

	/// <summary>
	/// Returns the first item whose m_ID equals i_ID by ordinal, case-sensitive string comparison,
	/// so only the earliest of several duplicate IDs can be found. It returns null when nothing
	/// matches, and it throws if m_Items itself is null.
	/// </summary>
	public CollectibleData GetData(string i_ID)
	{
		for(int i = 0; i < m_Items.Count; i++)
		{
			if(i_ID == m_Items[i].m_ID)
			{
				return m_Items[i];
			}
		}
		return null;
	}
}
[CreateAssetMenu(fileName = "LevelData", menuName = "Datas/Create Level Data")]
public class LevelData : ScriptableObject
{
	#region Constants
	public const string STR_HORSE3 = "Horse3";
	public const string STR_HORSE4 = "Horse4";
	public const string STR_NONE = "None";
	public const string STR_DECORATION = "Decoration";
	public const string STR_OBSTACLE = "Obstacle";
	public const string STR_FOOD = "Food";
	public const string STR_BRUSH = "Brush";
	public const string STR_FASHION = "Fashion";
	public const string DATA_PATH_LANDSCAPING = "LevelDataLandscaping";
	public const string DATA_PATH_NURTURING = "LevelDataNurturing";
	#endregion
	
	[System.Serializable]
	public class Data
	{
		public List<string> m_CategoryItem;
		public List<string> m_IDItem;
		public List<int> m_CountItem;
		public int m_ExpRequired;
		
		/// <summary>
		/// Fills the three lists in parallel with two entries each, so position i of category, ID
		/// and count together describes one required item. A new level therefore starts with two
		/// requirement slots of "None" and a count of 0.
		/// </summary>
		public Data()
		{
			List<string> category = new List<string>();
			category.Add(STR_NONE);
			category.Add(STR_NONE);
			this.m_CategoryItem = category;

			category = new List<string>();
            category.Add(STR_NONE);
            category.Add(STR_NONE);
            this.m_IDItem = category;
			
			List<int> count = new List<int>();
			count.Add(0);
			count.Add(0);
			this.m_CountItem = count;
		}
	}

	public List<Data> m_Items;
}
#endregion
[CreateAssetMenu(fileName = "ObstacleData", menuName = "Datas/Create Obstacle Data")]
public class ObstacleDatas : ScriptableObject
{
	public const string DATA_PATH = "ObstacleData";
	
	[System.Serializable]
	public class Data : LandscapingData
	{
		public int m_ExpOnCompletion = 5;
	}
	
	public List<Data> m_Items;
	
	/// <summary>
	/// Works the same way as the decoration lookup: the first exact, case-sensitive ID match wins,
	/// and a miss returns null.
	/// </summary>
	public CollectibleData GetData(string i_ID)
	{
		for(int i = 0; i < m_Items.Count; i++)
		{
			if(i_ID == m_Items[i].m_ID)
			{
				return m_Items[i];
			}
		}
		return null;
	}
}
[System.Serializable]
public class FashionSaveGame : DravatroSerialization.IDravatroSerializable
{
	public FashionItem m_Head = new FashionItem();
	public FashionItem m_Body = new FashionItem();
	public FashionItem m_Shoes = new FashionItem();
	public FashionItem m_SkinColor = new FashionItem();
	public FashionItem m_HairColor = new FashionItem();

	/// <summary>
	/// Reads the slots in exactly the order WriteBinary writes them. Changing the order or the
	/// number of slots in only one of the two methods would misread existing save data. The out
	/// arguments replace the instances created by the field initializers.
	/// </summary>
	public DravatroSerialization.IDravatroSerializable ReadBinary(System.IO.BinaryReader aInput)
	{
		DravatroSerialization.DravatroSerializerClass<FashionItem>.Read(aInput, out m_Head);
		DravatroSerialization.DravatroSerializerClass<FashionItem>.Read(aInput, out m_Body);
		DravatroSerialization.DravatroSerializerClass<FashionItem>.Read(aInput, out m_Shoes);
		DravatroSerialization.DravatroSerializerClass<FashionItem>.Read(aInput, out m_SkinColor);
		DravatroSerialization.DravatroSerializerClass<FashionItem>.Read(aInput, out m_HairColor);
		return this;
	}

	public void WriteBinary(System.IO.BinaryWriter aOutput)
	{
		DravatroSerialization.DravatroSerializerClass<FashionItem>.Write(aOutput, m_Head);
		DravatroSerialization.DravatroSerializerClass<FashionItem>.Write(aOutput, m_Body);
		DravatroSerialization.DravatroSerializerClass<FashionItem>.Write(aOutput, m_Shoes);
		DravatroSerialization.DravatroSerializerClass<FashionItem>.Write(aOutput, m_SkinColor);
		DravatroSerialization.DravatroSerializerClass<FashionItem>.Write(aOutput, m_HairColor);
	}
}
[System.Serializable]
public class FashionItem : DravatroSerialization.IDravatroSerializable
{
	public GameObject m_Object;
    public string m_DataID = string.Empty;
	
	public DravatroSerialization.IDravatroSerializable ReadBinary(System.IO.BinaryReader aInput)
	{
		// Only m_DataID is part of the binary form. m_Object is neither read nor written.
		DravatroSerialization.DravatroSerializer<string>.Read(aInput, ref m_DataID, false);
		return this;
	}

	public void WriteBinary(System.IO.BinaryWriter aOutput)
	{
		DravatroSerialization.DravatroSerializer<string>.Write(aOutput, m_DataID, false);
	}
}

public static class HelperFunctions
{
	private static string m_DownArrow = '▼'.ToString();
	private static string m_UpArrow = '▲'.ToString();
	/// <summary>
	/// Walks the hierarchy depth-first. It sets the layer on this transform, then recurses into
	/// each direct child that the Transform enumerator yields.
	/// </summary>
	public static void SetLayerRecursive(Transform i_GO, int i_Layer)
	{
		i_GO.gameObject.layer = i_Layer;
		foreach (Transform child in i_GO)
		{
			SetLayerRecursive (child, i_Layer);
		}
	}
	
	#region Drawers
    /// <summary>
    /// Draws up and down buttons for one list entry and swaps it with its neighbour when one is
    /// clicked. The position comes from IndexOf, so with duplicates the first occurrence moves. In
    /// a three-item list, index 0 shows only the down button, index 2 shows only the up button, and
    /// index 1 shows both.
    /// </summary>
    public static void DrawArrows<T>(ref List<T> i_Items, T i_Data)
    {
        int index = i_Items.IndexOf(i_Data);
		
        if (index != 0)
        {
            if (GUILayout.Button(m_UpArrow))
            {
                T swapData = i_Items[index];
                i_Items[index] = i_Items[index - 1];
                i_Items[index - 1] = swapData;
            }
        }
        if (index != i_Items.Count - 1)
        {
            if (GUILayout.Button(m_DownArrow))
            {
                T swapData = i_Items[index];
                i_Items[index] = i_Items[index + 1];
                i_Items[index + 1] = swapData;
            }
        }
    }
    #endregion
	/// <summary>
	/// Bella uses the base m_Color, while the other listed horses use their own decal fields. Any
	/// other HorseType falls through to new Color(), which is transparent black (0, 0, 0, 0).
	/// </summary>
	public static Color GetDecalColorFromID(FashionDatas.Data i_Data, HorseType i_HorseType)
	{
		switch(i_HorseType)
		{
		case HorseType.Bella :
				return i_Data.m_Color;
		case HorseType.Sparky :
				return i_Data.m_ColorDecalSparky;
		case HorseType.Jumper :
				return i_Data.m_ColorDecalJumper;
		case HorseType.Lucy :
				return i_Data.m_ColorDecalLucy;
		}

		return new Color();
	}
}
