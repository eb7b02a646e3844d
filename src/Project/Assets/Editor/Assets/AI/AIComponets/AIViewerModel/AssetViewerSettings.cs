using UnityEngine;
//<summary>
//set the asset viewer  settings 
//<summary>


public class AssetViewerSettings : ScriptableObject {

	public int m_SelectOrder;

    public bool m_IsBuild;

    //The distance between the two AI
    public float m_DistanceBetweenObj = 4f;

    public string m_ListActive = string.Empty;


}
