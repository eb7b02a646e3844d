/*
 * Serializable data pairing a bone name with position, rotation and scale offsets, plus icon
 * placement offsets.
 */
using UnityEngine;

[System.Serializable]
public class ItemBoneInfo
{
    public string m_BoneName;
    public Vector3 m_Position = Vector3.zero;
    public Vector3 m_Rotation = Vector3.zero;
	public Vector3 m_Scale = Vector3.one;
}

[System.Serializable]
public class ItemIconInfo
{
	public Vector3 m_Offset;
	public Vector3 m_Rotation;
	public Vector3 m_Scale;
}
