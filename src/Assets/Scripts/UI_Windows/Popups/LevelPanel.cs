/*
 * Fills one reward slot of a level-up popup with a 3D icon and an optional quantity label. Setup
 * reads the category, id and count at one index of a LevelData entry. It takes the prefab from the
 * matching GameplayManager data table, or from a serialized horse asset, and hands it to SetIcon.
 * SetIcon instantiates the prefab and lets its IconInfo place it under m_3DIcon.
 */
using UnityEngine;
using System.Collections.Generic;
using TMPro;

[RequireComponent( typeof( EventButton ) ) ]
public class LevelPanel : MonoBehaviour
{

    public Transform m_3DIcon;
    public TextMeshProUGUI m_Count;
    public GameObject m_CountObj;

    private static Dictionary<string, int> eq = null;

	public ResourcesAsset           m_Horse03;
	public ResourcesAsset           m_Horse04;

    public void Setup( LevelData.Data i_Data, int i_Index  )
    {
        // -1 marks "no quantity". Only Food, Obstacle and Decoration set a count, so Brush,
        // Fashion and horse entries hide the label.
        int count = -1;

        CollectibleData data = null;

        if( i_Data.m_CategoryItem[i_Index] != "None" )
        {
            switch( i_Data.m_CategoryItem[i_Index] )
            {
                case "Food":
                    data = Singleton<GameplayManager>.Instance.FoodDatas.GetData( i_Data.m_IDItem[i_Index] );
                    count = i_Data.m_CountItem[i_Index];
                    break;

                case "Brush":
                    data = Singleton<GameplayManager>.Instance.BrushDatas.GetData( i_Data.m_IDItem[i_Index] );
                    break;

                case "Fashion":
                    data = Singleton<GameplayManager>.Instance.FashionDatas.GetData( i_Data.m_IDItem[i_Index] );
                    break;

                case "Obstacle":
                    data = Singleton<GameplayManager>.Instance.ObstacleDatas.GetData( i_Data.m_IDItem[i_Index] );
                    count = i_Data.m_CountItem[i_Index];
                    break;

                case "Decoration":
                    data = Singleton<GameplayManager>.Instance.DecorDatas.GetData( i_Data.m_IDItem[i_Index] );
                    count = i_Data.m_CountItem[i_Index];
                    break;

				case "Horse3":
					SetIcon(m_Horse03);
					break;

			case "Horse4":
					SetIcon(m_Horse04);
                    break;
            }

            // Horse entries already set their icon in the switch and leave data null, as does any
            // category not listed.
            if( data != null )
                SetIcon( data.m_Prefab );
        }

        if( count != -1 )
        {
            m_Count.text = Singleton<LocalizationManager>.Instance.GetString( LocID.id_LevelUp_Quantity, count );
        }
        else
        {
            m_Count.text = string.Empty;
            m_CountObj.SetActive( false );
        }

    }

    public void SetupMaxLevel( string i_FoodID )
    {

		// The max-level reward always shows a quantity of 5 of the given food.
		int count = 5;

        CollectibleData data = Singleton<GameplayManager>.Instance.FoodDatas.GetData( i_FoodID );
        SetIcon( data.m_Prefab );
		m_Count.text = Singleton<LocalizationManager>.Instance.GetString( LocID.id_LevelUp_Quantity, count );
    }

    public void Remove()
    {
        this.gameObject.SetActive( false );
    }

    public void SetIcon( ResourcesAsset i_3dPrefab )
    {
        GameObject icon = i_3dPrefab.Instantiate<GameObject>();
        IconInfo info = icon.GetComponent<IconInfo>();
        if( info != null )
            info.Apply( m_3DIcon);
        else
            Debug.LogError("Object must have the IconInfo Component : " + icon);
    }
}
