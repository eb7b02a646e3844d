/*
 * Parents an accessory object under a given transform and applies a local position, rotation and
 * scale offset chosen by pet ID from m_PosInfos, falling back to zero position, zero rotation and
 * unit scale. m_Transform is cached in Awake, so AddInBone must not run before Awake.
 */
using UnityEngine;
using System;
using System.Collections.Generic;

public class Fashion : MonoBehaviour
{
	[HideInInspector]
	public Transform m_Transform;
	public string m_Bone;

	/// <summary>
	/// Per-pet placement entry; an entry added without edits keeps the identity offset.
	/// </summary>
	[Serializable]
	public class PosInfo
	{
        public string m_PetID;
        public Vector3 m_Position = Vector3.zero;
        public Vector3 m_Rotation = Vector3.zero;
        public Vector3 m_Scale = Vector3.one;
    }
    public List<PosInfo> m_PosInfos = new List<PosInfo>();

    private void Awake()
    {
        m_Transform = transform;
    }

    public void AddInBone( Transform i_Parent, string i_Pet )
    {
        m_Transform.SetParent( i_Parent );

        PosInfo infos = null;

        // The loop does not break, so if several entries share an ID the last one wins.
        foreach (PosInfo info in m_PosInfos)
        {
            if (info.m_PetID == i_Pet)
                infos = info;
        }
        if (infos == null)
            infos = new PosInfo();

        m_Transform.localPosition = infos.m_Position;
        m_Transform.localEulerAngles = infos.m_Rotation;
        m_Transform.localScale = infos.m_Scale;
    }

    public Vector3 GetPositionOfItemFromType(string type)
    {
        Vector3 l_Position = new Vector3(0,0,0);
        // Returns the last matching entry's position, or Vector3.zero when no entry matches.
        foreach (PosInfo info in m_PosInfos)
        {
            if (info.m_PetID == type)
                l_Position = info.m_Position;
        }

        return l_Position;

    } 

	public void Remove()
	{
		Destroy( gameObject );
	}
}
