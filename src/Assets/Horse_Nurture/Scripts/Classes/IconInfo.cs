/*
 * Reparents an object as a UI icon using its stored local offset, rotation and scale. It also
 * moves the whole hierarchy to the UI layer and swaps the mesh material for a matching one under
 * Resources/IconMaterials.
 */
using UnityEngine;
using System;

[Serializable]
public class IconInfo : MonoBehaviour
{
	public Vector3 m_Offset;
	public Vector3 m_Rotation;
	public Vector3 m_Scale;

	public void Apply( Transform i_Parent )
	{
		transform.SetParent( i_Parent );
		transform.localPosition = m_Offset;
		transform.localEulerAngles = m_Rotation;
		transform.localScale = m_Scale;
		HelperFunctions.SetLayerRecursive( transform, LayerMask.NameToLayer( "UI" ) );

		MeshRenderer mr = GetComponentInChildren<MeshRenderer>();

		if ( mr == null )
			return;

		// For example, shared material "Saddle" loads "IconMaterials/Saddle_Icon"; assigning
		// .material changes only this renderer.
		string matID = mr.sharedMaterial.name + "_Icon";
		Material icon = Resources.Load<Material>( "IconMaterials/" + matID );

		if ( icon != null )
		{
			mr.material = icon;
		}
		else
		{
			UnityEngine.Debug.LogError( "Material " + matID + " in folder IconMaterials." );
		}
	}
}
