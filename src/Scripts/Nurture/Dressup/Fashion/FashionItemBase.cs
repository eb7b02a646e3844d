/*
 * Base for a draggable fashion item: holds its data, spawns its worn object at the matching anchor
 * of a FashionCharacter, and handles the drag. CreateDragObject must run before OnDrag and
 * OnStopDrag, because both read m_DraggedItem. OnDrag moves the copy to the pointer and, for
 * colour items, highlights the hair or body by distance. OnStopDrag then applies a hair colour, an
 * item, a skin colour or a drop depending on where the copy ends. Losing focus or pausing mid-drag
 * replays the last drag event to finish it.
 */
using UnityEngine;
using UnityEngine.EventSystems;
using ZenviTro;
using DaltaZo;

public class FashionItemBase : MonoBehaviour
{
	#region /// ------  Public variables -------- ///

	/// <summary>
	/// Object spawned on the character by InstantiateGameItem and stored in the slot by
	/// TryEquipItem.
	/// </summary>
	[HideInInspector]
	public GameObject m_GameItem;

	/// <summary>
	/// Resource spawned as the worn object.
	/// </summary>
	public ResourcesAsset m_GameItemPath;

	public GameObject m_MenuItem;

	/// <summary>
	/// Copy that follows the pointer, set by CreateDragObject.
	/// </summary>
	[HideInInspector]
	public GameObject m_DraggedItem;

	[HideInInspector]
	public FashionDatas.Data m_Data;

	/// <summary>
	/// Marks a drag from the panel: UnequipObject then stops early, and OnStopDrag leaves the
	/// blocker on and resets this flag.
	/// </summary>
	[HideInInspector]
	public bool m_FromPanel;
	
	#endregion
	#region /// ------  Private variables -------- ///

	/// <summary>
	/// Last drag event, replayed by OnApplicationFocus and OnApplicationPause to end an interrupted
	/// drag.
	/// </summary>
	PointerEventData m_LastEventData;

	#endregion
	#region /// ------  Methods -------- ///

	public void InitObject(FashionDatas.Data i_Data)
	{
		m_Data = i_Data;
	}

	/// <summary>
	/// m_Data must be set by InitObject first, since GetBodyPosition switches on its type; the
	/// radius it returns is not used here.
	/// </summary>
	public virtual GameObject InstantiateGameItem(FashionCharacter i_Character)
	{
		float l_Radius = 0;
		m_GameItem = m_GameItemPath.Instantiate<GameObject>(GetBodyPosition(i_Character, ref l_Radius), Quaternion.identity);

		return m_GameItem;
	}

	public void Update()
	{

	}

	#region /// ------  Drag Methods -------- ///

	/// <summary>
	/// Turns on the nurturing window's blocker for the drag; OnStopDrag turns it off unless
	/// m_FromPanel is set.
	/// </summary>
	public virtual void OnBeginDrag(PointerEventData i_Data)
	{
		NurturingWindow l_Window = (NurturingWindow)WindowManager.Instance.GetWindow(WindowID.ID.NurturingWindow);
		l_Window.EnableBlocker(true);
	}

	public virtual void OnDrag(PointerEventData i_Data)
	{
		// The screen point gets the configured depth as z, so ScreenToWorldPoint places the copy
		// that far from the main camera.
		Vector3 l_Position = i_Data.position;
		l_Position.z = NurtureManager.Instance.ObjectsZPosition;
		l_Position = Camera.main.ScreenToWorldPoint(l_Position);

		m_DraggedItem.transform.position = l_Position;

		m_LastEventData = i_Data;

		if (m_Data.m_Type == FashionDatas.ItemType.Skin)
		{
			FashionCharacter l_Character = NurtureManager.Instance.CurrentHorse.GetComponent<FashionCharacter>();
			// Hair wins: a copy within range of both hair and body highlights only the hair.
			if(CompareHairRadiuses())
			{
				l_Character.HighlightHair(true);
				l_Character.HighlightBody(false);
			}
			else
			if(CompareBodyRadiuses())
			{
				l_Character.HighlightBody(true);
				l_Character.HighlightHair(false);
			}
			else
			{
				l_Character.HighlightBody(false);
				l_Character.HighlightHair(false);
			}
		}
	}

	public virtual void OnStopDrag(PointerEventData i_Data)
	{
        Vector3 l_Position = Vector3.zero;
		FashionCharacter l_Character = NurtureManager.Instance.CurrentHorse.GetComponent<FashionCharacter>();

        // Hair is tested first and only for skin-type data; nothing is applied while
        // FoodObject.m_InUse is set.
        if (m_Data.m_Type == FashionDatas.ItemType.Skin && CompareHairRadiuses() && !FoodObject.m_InUse)
        {
			l_Character.EquipHair(m_Data);
			TutorialManager.Instance.CompleteTutorial(TutorialId.COLORATION_MENU);
			FxManager.Instance.SpawnFX(NurtureManager.Instance.m_FXChangeSkinColor, 3f, NurtureManager.Instance.CurrentHorse.m_Spawner.transform.position, Quaternion.identity);
		}
        else
		if(CompareBodyRadiuses() && !FoodObject.m_InUse)
		{
			if (m_Data.m_Type != FashionDatas.ItemType.Skin)
			{
				// Passed as a drag, so dropping the worn item back on the character keeps it and
				// only restores its renderer.
				l_Character.TryEquipItem(m_Data, (FashionItemSkinned)this, false, true);
			}
			else
			{
				l_Character.EquipSkin(m_Data);
				TutorialManager.Instance.CompleteTutorial(TutorialId.COLORATION_MENU);
				FxManager.Instance.SpawnFX(NurtureManager.Instance.m_FXChangeSkinColor, 3f, NurtureManager.Instance.CurrentHorse.m_Spawner.transform.position, Quaternion.identity);
			}
		}
		else
		{
			// Dropped away from the character: FX at the drop point; worn items are removed,
			// colours stay.
			FxManager.Instance.SpawnFX(NurtureManager.Instance.m_FXDropItem, 3f, m_DraggedItem.transform.position, Quaternion.Euler(90, 0, 0));

			if (m_Data.m_Type != FashionDatas.ItemType.Skin)
			{
				l_Character.UnequipObject(m_Data, (FashionItemSkinned)this);
			}
		}

		if(!m_FromPanel)
		{
			NurturingWindow l_Window = (NurturingWindow)WindowManager.Instance.GetWindow(WindowID.ID.NurturingWindow);

			l_Window.EnableBlocker(false);
		}
		// Highlights are cleared whatever the outcome.
		l_Character.HighlightBody(false);
		l_Character.HighlightHair(false);
		m_FromPanel = false;
	}

	void OnApplicationFocus(bool i_Focus)
	{
		if (!i_Focus && !m_FromPanel && m_DraggedItem != null)
		{
			OnStopDrag(m_LastEventData);
		}
	}

	void OnApplicationPause(bool i_Pause)
	{
		if (i_Pause && !m_FromPanel && m_DraggedItem != null)
		{
			OnStopDrag(m_LastEventData);
		}
	}

	#endregion

	#region /// ------  Private methods -------- ///

	/// <summary>
	/// True when the copy is within m_HairDistance of the hair anchor or m_ManeDistance of the mane
	/// anchor. Example: 0.25 from the mane with a 0.3 radius gives true.
	/// </summary>
	bool CompareHairRadiuses()
	{
		FashionCharacter l_Character = NurtureManager.Instance.CurrentHorse.GetComponent<FashionCharacter>();

		if (Vector3.Distance(l_Character.m_HairPosition.position, m_DraggedItem.transform.position) < l_Character.m_HairDistance)
			return true;
		if (Vector3.Distance(l_Character.m_ManePosition.position, m_DraggedItem.transform.position) < l_Character.m_ManeDistance)
			return true;

		return false;
	}

	/// <summary>
	/// True when the copy is within range of the body, head, left shoe or right shoe anchor.
	/// </summary>
	bool CompareBodyRadiuses()
	{
		FashionCharacter l_Character = NurtureManager.Instance.CurrentHorse.GetComponent<FashionCharacter>();

		if (Vector3.Distance(l_Character.m_BodyPosition.position, m_DraggedItem.transform.position) < l_Character.m_BodyDistance)
			return true;
		if (Vector3.Distance(l_Character.m_HeadPosition.position, m_DraggedItem.transform.position) < l_Character.m_HeadDistance)
			return true;
		if (Vector3.Distance(l_Character.m_ShoesPositionLeft.position, m_DraggedItem.transform.position) < l_Character.m_ShoesDistanceLeft)
			return true;
		if (Vector3.Distance(l_Character.m_ShoesPositionRight.position, m_DraggedItem.transform.position) < l_Character.m_ShoesDistanceRight)
			return true;

		return false;
	}

	/// <summary>
	/// Returns the anchor and radius for the item type; Skin and Body share the body anchor. A
	/// missing anchor or an unlisted type gives Vector3.zero.
	/// </summary>
	Vector3 GetBodyPosition(FashionCharacter i_Character, ref float i_Radius)
	{
		switch (m_Data.m_Type)
		{
			case FashionDatas.ItemType.Skin:
				i_Radius = i_Character.m_BodyDistance;
				if (i_Character.m_BodyPosition != null)
				{
					return i_Character.m_BodyPosition.position;
				}
				break;
			case FashionDatas.ItemType.Head:
				i_Radius = i_Character.m_HeadDistance;
				if (i_Character.m_HeadPosition != null)
				{
					return i_Character.m_HeadPosition.position;
				}
				break;
			case FashionDatas.ItemType.Hooves:
				i_Radius = i_Character.m_ShoesDistance;
				if (i_Character.m_ShoesPosition != null)
				{
					return i_Character.m_ShoesPosition.position;
				}
				break;
			case FashionDatas.ItemType.Body:
				i_Radius = i_Character.m_BodyDistance;
				if (i_Character.m_BodyPosition != null)
				{
					return i_Character.m_BodyPosition.position;
				}
				break;
		}

		return Vector3.zero;
	}

	#endregion

	#endregion

	#region /// ------  Drag Object Methods -------- ///

	/// <summary>
	/// Spawns the data's prefab at the world point hit by the pointer raycast and keeps it as
	/// m_DraggedItem.
	/// </summary>
	public GameObject CreateDragObject(PointerEventData i_Data)
	{
        Vector3 l_Position = i_Data.position;
        l_Position.z = NurtureManager.Instance.ObjectsZPosition;
        l_Position = Camera.main.ScreenToWorldPoint(l_Position);

		GameObject l_DraggedItem = m_Data.m_Prefab.Instantiate(i_Data.pointerCurrentRaycast.worldPosition, Quaternion.identity);
		m_DraggedItem = l_DraggedItem;

		return l_DraggedItem;
	}

	#endregion
}
