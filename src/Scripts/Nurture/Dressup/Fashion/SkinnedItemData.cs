/*
 * Stores a skinned mesh's bone names in order and later rebinds the mesh, by name, to the matching
 * transforms of another skeleton.
 */
using System.Collections.Generic;
using UnityEngine;

public class SkinnedItemData : MonoBehaviour
{
    #region Public Fields
    public List<string> m_SkinnedBones = new List<string>();
    #endregion Public Fields

    #region Public Methods
    /// <summary>
    /// Fills the bones array in stored order; unmatched names stay null, and with duplicate names
    /// the later transform wins. Example: ["Hip","Neck"] puts Hip at 0, Neck at 1. Finally moves
    /// this object to the root's parent.
    /// </summary>
    public void AddInRoot(Transform i_Root, List<Transform> i_AllBones)
	{
		SkinnedMeshRenderer l_Renderer = GetComponent<SkinnedMeshRenderer>();

		if (l_Renderer != null)
		{
			Transform[] l_Bones = new Transform[m_SkinnedBones.Count];
			foreach (Transform Bone in i_AllBones)
			{
				int index = m_SkinnedBones.IndexOf(Bone.name);
				if(index != -1)
				{
					l_Bones[index] = Bone;
				}
			}

			l_Renderer.bones = l_Bones;
			l_Renderer.rootBone = i_Root;
		}

		transform.SetParent(i_Root.parent);

	}

	/// <summary>
	/// Records the mesh's bone names in order for later use by AddInRoot.
	/// </summary>
	public void UpdateBones(SkinnedMeshRenderer i_Mesh)
	{
		m_SkinnedBones.Clear();
		foreach(Transform Bone in i_Mesh.bones)
		{
			this.m_SkinnedBones.Add(Bone.name);
		}
	}
	#endregion Public Methods
}
