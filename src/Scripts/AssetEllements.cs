/*
 * Wraps one model in the asset viewer. The constructor splits its renderers into wireframe ones,
 * hidden at once, and mesh ones whose materials it keeps for restoring. It keeps the animator only
 * when there are clips. FixPositionModels places a list of models, chosen by
 * AssetViewerManager.m_IsNormalizeModel: either side by side along x by their own bounds, or
 * scaled into given master boxes. It records each model's resting position. The properties give
 * zoom and pan from master or total bounds, chosen by the same flag, plus the per-model offsets.
 */
using System.Collections.Generic;
using UnityEngine;
using System.Linq;

public class AssetEllements
{
	public GameObject m_GameObject;
	public Transform m_Transform;
	public Bounds m_MasterBounds;
	public Bounds m_TotalBounds;
	public float m_ZoomDistance;
	public float m_AddZoomDistance;
	public Vector2 m_AddTranslateDistance;
	public Animator m_Animator;
	public bool m_IsPlaying;
	public List<Renderer> m_ListRendererWireFrame;
	public List<Renderer> m_ListRenderer;
	public List<List<Material>> m_ListMaterialRenderer;
	public Vector3 m_OriginePosition;
	
	public AssetEllements (Transform i_Transform, Bounds i_MasterBounds, Bounds i_Bounds)
	{
		m_GameObject = i_Transform.gameObject;
		m_Transform = i_Transform;
		m_TotalBounds = i_Bounds;
		m_MasterBounds = i_MasterBounds;
		m_ZoomDistance = 0;
		m_AddZoomDistance = 0;
		m_OriginePosition = new Vector3();
		m_AddTranslateDistance = new Vector2();
		m_ListRenderer = new List<Renderer> ();
		m_ListRendererWireFrame = new List<Renderer>();
		m_ListMaterialRenderer = new List<List<Material>> ();
		
		foreach (Renderer l_renderer in m_Transform.GetComponentsInChildren<Renderer>())
		{
			// A renderer counts as wireframe when its name without the first five characters is
			// its parent's name, as Wire_Body under Body. It also counts when it has its parent's
			// name and starts with Wire_. All other renderers are mesh renderers.
			if (l_renderer.transform.name.Length >= 5 && l_renderer.transform.parent.name == l_renderer.transform.name.Substring (5, l_renderer.transform.name.Length-5))
			{
				m_ListRendererWireFrame.Add (l_renderer);
				l_renderer.enabled = false;
			}
			else if (l_renderer.transform.parent.name == l_renderer.transform.name && l_renderer.transform.name.Length >= 5 && l_renderer.transform.name.Substring (0, 5)=="Wire_")
			{
				m_ListRendererWireFrame.Add (l_renderer);
				l_renderer.enabled = false;
			}
			else
			{
				m_ListRenderer.Add (l_renderer);
				List<Material> l_ListMaterial = new List<Material> ();
				foreach (Material l_material in l_renderer.materials)
					l_ListMaterial.Add (l_material);
				m_ListMaterialRenderer.Add (l_ListMaterial);
			}
		}
		
		AnimationData (m_GameObject.GetComponent<Animator> ());
	}
	
	public float MinZoom
	{
		// Minus the z of the bounds' front face, with a 0.05 margin: a center z of 1 and an extent
		// of 0.5 give -1.55.
		get { return -(m_TotalBounds.center.z + m_TotalBounds.extents.z + 0.05f); }
	}
	public float TotalZoom
	{
		get { return m_ZoomDistance + m_AddZoomDistance; }
	}
	public float TotalTranslateX
	{
		get 
		{
			if (AssetViewerManager.m_IsNormalizeModel)
				return m_MasterBounds.center.x + m_AddTranslateDistance.x;
			else
				return m_TotalBounds.center.x + m_AddTranslateDistance.x;
		}
	}
	public float TotalTranslateY
	{
		get 
		{
			if (AssetViewerManager.m_IsNormalizeModel)
				return m_MasterBounds.center.y + m_AddTranslateDistance.y;
			else
				return m_TotalBounds.center.y + m_AddTranslateDistance.y;
		}
	}
	public Bounds ParentBounds
	{
		get 
		{ 
			if (!AssetViewerManager.m_IsNormalizeModel)
				return m_TotalBounds;
			else
				return m_MasterBounds;
		}
	}
	public Bounds RotateBounds
	{
		get { return m_TotalBounds; }
	}
	
	private void AnimationData(Animator i_Animator)
	{
		// The animator is kept only when its controller holds at least one clip, so
		// GetAnimationListName returns null for a model with nothing to play.
		if(i_Animator!= null && i_Animator.runtimeAnimatorController != null && i_Animator.runtimeAnimatorController.animationClips.Length >0)
			m_Animator = i_Animator;
	}
	
	public List<string> GetAnimationListName()
	{
		if(m_Animator!= null)
		{
			List<string> l_List = new List<string>();
			// Index 0 is the no-animation entry, so clip k of the controller sits at index k + 1.
			l_List.Add ("None");
			foreach(AnimationClip l_Clip in m_Animator.runtimeAnimatorController.animationClips)
			{
				l_List.Add(l_Clip.name);
			}
			return l_List;
		}
		return null;	
	}
	
	public static void FixPositionModels(List<AssetEllements> i_ListElements, float i_DistanceBetween)
	{
		if (i_ListElements.Count > 0)
		{
			if (AssetViewerManager.m_IsNormalizeModel)
			{
				// The boxes were given in child order: each element takes the one of its place in the sorted list.
				List<Bounds> l_Boxes = i_ListElements.Select (e => e.m_MasterBounds).OrderBy (b => b.center.x).ToList ();
				for (int i = 0; i < i_ListElements.Count; i++)
				{
					i_ListElements[i].m_MasterBounds = l_Boxes[i];
					i_ListElements[i].UseMasterBounds ();
				}
			}
			else
			{
				// Models are laid left to right from x 0. With sizes 2 and 3 and a gap of 1, the
				// first spans 0 to 2 and the second starts at 3, centred at 4.5.
				float l_Distance = 0;
				foreach (AssetEllements l_Asset in i_ListElements)
				{
					l_Asset.UseTotalBounds (l_Distance);
					l_Distance += l_Asset.m_TotalBounds.size.x + i_DistanceBetween;
				}
			}
		}
	}

	public void ShowWireMeshShader(bool i_IsShow)
	{
		if(i_IsShow)
		{
			foreach (Renderer l_Render in m_ListRendererWireFrame)
			{
				l_Render.enabled = true;
			}
		}
		else
		{
			foreach (Renderer l_Render in m_ListRendererWireFrame)
			{
				l_Render.enabled = false;
			}
		}
	}

	public void ShowMeshShader(bool i_IsShow)
	{
		if(i_IsShow)
		{
			foreach (Renderer l_Render in m_ListRenderer)
			{
				l_Render.enabled = true;
			}
		}
		else
		{
			foreach (Renderer l_Render in m_ListRenderer)
			{
				l_Render.enabled = false;
			}
		}
	}
	
	/// <summary>
	/// Modes 0 and 1 put the shared material, set to the unlit or the lambert shader, in every
	/// slot. Mode 2 restores the materials kept at construction. Any other value does nothing.
	/// </summary>
	public void ChangeShader(int i_KindShader, Material assetviewer, Shader unlit, Shader lambert)
	{
		switch (i_KindShader)
		{
			case 0:
				ChangeShaderMaterial(assetviewer, unlit);
				break;
			case 1:
				ChangeShaderMaterial(assetviewer, lambert);
				break;
			case 2:
				for (int i = 0; i < m_ListRenderer.Count; i++)
				{
					Renderer l_Render = m_ListRenderer[i];
					Material[] l_array = l_Render.materials;
					// Slot counts still match the kept lists, because modes 0 and 1 replace slots
					// without adding any.
					for (int j = 0; j < l_Render.materials.Length; j++)
					{
						l_array[j] = m_ListMaterialRenderer[i][j];
					}
					l_Render.materials = l_array;
				}
				break;
		}
	}
	
	private void ChangeShaderMaterial(Material i_Material, Shader i_Shader)
	{
		// The shader is set on the shared material itself, so every renderer using it, in any
		// model, changes with it.
		i_Material.shader = i_Shader;
		for (int i = 0; i < m_ListRenderer.Count; i++)
		{
			Renderer l_Render = m_ListRenderer[i];
			Material[] l_array = l_Render.materials;
			for (int j = 0; j < l_Render.materials.Length; j++)
			{
				l_array[j] = i_Material;
			}
			// Renderer.materials returns a copy of the array, so the edited array has to be
			// assigned back.
			l_Render.materials = l_array;
		}
	}
	
	public void SetOriginePosModel()
	{
		m_Transform.position = m_OriginePosition;
		// Returns to the position the last layout recorded, turned to the viewer's idle rotation.
		m_Transform.rotation = AssetViewerManager.m_RotateIdle;
	}
	
	public void SetPosNextModel()
	{
		m_AddZoomDistance = 0;
		m_AddTranslateDistance.Set (0,0);
	}
	
	private void UseTotalBounds(float i_Distance)
	{
		Vector3 l_Delta = m_Transform.position - m_TotalBounds.center;
		// Keeps the pivot's offset from the bounds center while moving the bounds so their left
		// side sits at i_Distance, their bottom at y 0 and their center at z 0.
		m_Transform.position = new Vector3 (i_Distance + l_Delta.x + m_TotalBounds.size.x * 0.5f, l_Delta.y + m_TotalBounds.size.y * 0.5f, l_Delta.z);
		m_TotalBounds.center = new Vector3 (i_Distance + m_TotalBounds.size.x * 0.5f, m_TotalBounds.size.y * 0.5f, 0);
		m_OriginePosition.Set (m_Transform.position.x, m_Transform.position.y, m_Transform.position.z);
	}
	
	private void UseMasterBounds()
	{
		float l_MaxBoundsValue = Mathf.Max (m_TotalBounds.size.x, m_TotalBounds.size.y, m_TotalBounds.size.z);
		
		// Scales so the largest side becomes 1: bounds of size (2, 4, 1) divide the scale by 4.
		m_Transform.localScale = m_Transform.localScale / l_MaxBoundsValue;

		// The bounds are measured again at the new scale, starting from the pivot with no size, so
		// the pivot is always inside them.
		Bounds l_Bounds = new Bounds (m_Transform.position, Vector3.zero);
		foreach (var l_renderer in m_Transform.GetComponentsInChildren<Renderer>())
		{
			l_Bounds.Encapsulate (l_renderer.bounds);
		}
		m_TotalBounds = l_Bounds;

		Vector3 l_Delta = m_Transform.position - m_TotalBounds.center;

		// Centers x and z on the master box and lowers the model by half the height left under 1,
		// which puts its bottom 0.5 below the master center. A height of 0.4 lowers it by 0.3.
		float l_AddToModelCenter = ( 1f - m_TotalBounds.size.y  ) * 0.5f;

		m_Transform.position = new Vector3 (m_MasterBounds.center.x + l_Delta.x, m_MasterBounds.center.y + l_Delta.y - l_AddToModelCenter, m_MasterBounds.center.z + l_Delta.z);
		m_TotalBounds.center = new Vector3 (m_MasterBounds.center.x, m_MasterBounds.center.y - l_AddToModelCenter, m_MasterBounds.center.z);
		m_OriginePosition.Set (m_Transform.position.x, m_Transform.position.y, m_Transform.position.z);
	}
}
