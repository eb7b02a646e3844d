/*
 * Holds the brush definitions as a ScriptableObject asset and looks one up by ID for callers such
 * as BrushObject.
 */
using UnityEngine;
using System;
using System.Collections.Generic;
using DravatroSerialization;
using RenneVan;

[CreateAssetMenu( fileName = "BrushData", menuName = "Datas/Create Brush Data" )]
public class BrushDatas : ScriptableObject
{

	public const string DATA_PATH = "BrushData";
	[Serializable]
	public class Data : CollectibleData
	{
		/// <summary>
		/// Experience granted when a rub with this brush completes.
		/// </summary>
		public int m_ExpGain;
		public ResourcesAsset m_FX = new ResourcesAsset();

		[Enum(typeof(RenneVan.AudioID_Global), true, "")]
		public string m_SFX = "NONE";
	}

    public List<Data> m_Items;

	public CollectibleData GetData( string i_ID )
	{
		// Scans linearly and returns the first entry whose ID matches, or null when none does.
		for(int i=0; i<m_Items.Count; i++) {
			if ( i_ID == m_Items[i].m_ID ) {
				return m_Items[i];
			}
		}
		return ( null );
	}
}
