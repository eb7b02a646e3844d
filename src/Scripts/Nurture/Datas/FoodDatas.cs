/*
 * Food item asset: collectibles with starting quantity, experience gain, an effect asset and sound
 * names, looked up by ID.
 */
using UnityEngine;

using System.Collections.Generic;

using RenneVan;

[CreateAssetMenu(fileName = "FoodData", menuName = "Datas/Create Food Data")]
public class FoodDatas : ScriptableObject
{
	public const string DATA_PATH = "FoodData";

	[System.Serializable]
	public class Data : CollectibleData
    {
        public int m_StartingQuantity = 0;
		public int m_ExpGain;

		public ResourcesAsset m_FX = new ResourcesAsset();

		/// <summary>
		/// The sound is kept as the name of an AudioID_Global member, defaulting to NONE.
		/// </summary>
		[Enum(typeof(AudioID_Global), true, "")]
		public string m_SFXCollect = RenneVan.AudioID_Global.NONE.ToString();

		[Enum(typeof(AudioID_Global), true, "")]
		public string m_SFXEat = RenneVan.AudioID_Global.NONE.ToString();
    }

	public List<Data> m_Items;

	/// <summary>
	/// Returns the first entry with a matching ID, or null.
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
