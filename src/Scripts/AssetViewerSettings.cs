using UnityEngine;
//<summary>
//set the asset viewer  settings 
//<summary>


public class AssetViewerSettings : ScriptableObject {

	// How the asset viewer orders its models; m_SelectOrder holds one of these.
	public enum SelectOrder
	{
		NONE,
		NAME,
		INVERSE_NAME,
	}

	/// <summary>
	/// Holds a SelectOrder value as an int.
	/// </summary>
	public int m_SelectOrder;

    public bool m_IsBuild;

    //The distance between the two AI
    public float m_DistanceBetweenObj = 4f;

    public string m_ListActive = string.Empty;


}
