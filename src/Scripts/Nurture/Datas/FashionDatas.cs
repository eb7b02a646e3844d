/*
 * Fashion item asset: a list of collectibles, each with a slot type and tint colors, searched by
 * ID.
 */
using System.Collections.Generic;

using UnityEngine;

[CreateAssetMenu(fileName = "FashionData", menuName = "Datas/Create Fashion Data", order = 0)]
public class FashionDatas : ScriptableObject
{
	public const string DATA_PATH = "FashionData";

	public enum ItemType
	{
		Skin,
		Head,
		Body,
		Hooves
	}

	[System.Serializable]
	public class Data : CollectibleData
	{
		public ItemType m_Type = ItemType.Skin;
		public bool		m_FromHorseData = false;

		public Color m_Color = Color.white;
		public Color m_ColorDecalJumper = Color.white;
		public Color m_ColorDecalSparky = Color.white;
		public Color m_ColorDecalLucy = Color.white;
		public Color m_ColorHair = Color.white;
	}

	public List<Data> m_Items;

	/// <summary>
	/// Linear, case-sensitive scan returning the first entry whose ID matches, so later duplicates
	/// are never reached; returns null if none matches.
	/// </summary>
	public CollectibleData GetData(string i_ID)
	{
		for (int i = 0; i < m_Items.Count; i++)
		{
			if(i_ID == m_Items[i].m_ID)
				return m_Items[i];
		}
		return null;
	}
}
