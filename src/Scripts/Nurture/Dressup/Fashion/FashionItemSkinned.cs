/*
 * Adds skinned-mesh handling to the base drag item. After the worn object is spawned, this class
 * routes its FingerInput drag events to this component and binds its mesh to the character's
 * skeleton. While the item is dragged, the worn mesh stays hidden.
 */
using UnityEngine;
using UnityEngine.EventSystems;

using RenneVan;

public class FashionItemSkinned : FashionItemBase
{
	#region /// ------  Public variables -------- ///

	[HideInInspector]
	public bool m_Equipped = false;

	[HideInInspector]
	public FingerInput m_FingerInput;
	
	[HideInInspector]
	public SkinnedMeshRenderer m_SkinnedRenderer;

	#endregion

	#region /// ------  Methods -------- ///

	/// <summary>
	/// The old FingerInput is unsubscribed first, so a respawned item does not keep handlers on the
	/// old object or receive events twice.
	/// </summary>
	public override GameObject InstantiateGameItem(FashionCharacter i_Character)
	{
		base.InstantiateGameItem(i_Character);

		if(m_FingerInput != null)
		{
			m_FingerInput.BeginDrag_Evt -= OnBeginDrag;
			m_FingerInput.Drag_Evt -= OnDrag;
			m_FingerInput.EndDrag_Evt -= OnStopDrag;
		}

		m_FingerInput = m_GameItem.GetComponentInChildren<FingerInput>();
		m_FingerInput.BeginDrag_Evt += OnBeginDrag;
		m_FingerInput.Drag_Evt += OnDrag;
		m_FingerInput.EndDrag_Evt += OnStopDrag;

		return m_GameItem;
	}

	/// <summary>
	/// Destroys the drag copy, since the item now sits on the character. It then reparents the worn
	/// object under the root, rebinds its renderer to every transform below the root, and marks it
	/// equipped.
	/// </summary>
	public void AddSkinnedInRoot(Transform i_Root)
	{
		if (m_DraggedItem != null)
		{
			Destroy(m_DraggedItem);
		}

		m_GameItem.transform.SetParent(i_Root);

		m_SkinnedRenderer = m_GameItem.GetComponentInChildren<SkinnedMeshRenderer>();
		m_SkinnedRenderer.GetComponent<SkinnedItemData>().AddInRoot(i_Root, new System.Collections.Generic.List<Transform>(i_Root.GetComponentsInChildren<Transform>()));

		m_GameItem.gameObject.SetActive(true);
		m_Equipped = true;
	}

	#region /// ------  Drag Methods -------- ///

	/// <summary>
	/// Hides the worn mesh so only the drag copy shows; TryEquipItem re-enables it when the copy is
	/// dropped back on the same item.
	/// </summary>
	public override void OnBeginDrag(PointerEventData i_Data)
	{
		base.OnBeginDrag(i_Data);

		AudioManager.Instance.Play(AudioID_Global.ui_item_snaptofinger);

		CreateDragObject(i_Data);
		m_SkinnedRenderer = m_GameItem.GetComponentInChildren<SkinnedMeshRenderer>();
		FxManager.Instance.SpawnFX(NurtureManager.Instance.m_FXItemUnequip, 3f, NurtureManager.Instance.GetFXPosition(FashionDatas.ItemType.Skin));
		if (m_SkinnedRenderer != null)
		{
			m_SkinnedRenderer.enabled = false;
		}
	}

	#endregion

	#endregion
}
