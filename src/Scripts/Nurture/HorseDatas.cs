/*
 * Asset listing, per horse type, the landscaping and nurturing prefabs plus skin and hair data
 * ids.
 */
using System.Collections.Generic;

using UnityEngine;


[CreateAssetMenu]
public class HorseDatas : ScriptableObject
{
    [System.Serializable]
    public class Data
    {
        public HorseType m_Type;
        public ResourcesAsset m_PrefabLandscaping = new ResourcesAsset();
        public ResourcesAsset m_PrefabNurturing = new ResourcesAsset();
        public string m_SkinDataID;
        public string m_HairDataID;
    }

    public const string DATA_PATH = "HorseData";
    public List<Data> m_Items;

    /// <summary>
    /// Linear search returning the first entry whose m_Type matches, or null when none does.
    /// </summary>
    public Data GetData(HorseType i_Type)
    {
        for (int l_I = 0; l_I < m_Items.Count; ++l_I)
        {
            if (i_Type == m_Items[l_I].m_Type)
            {
                return m_Items[l_I];
            }
        }

        return null;
    }
}
