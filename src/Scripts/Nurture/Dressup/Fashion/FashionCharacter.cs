/*
 * Keeps the outfit and colours of one horse character and applies them to its meshes and
 * materials. Start loads the saved head, body, shoe, skin and hair slots from the GameplayManager
 * fashion entry for this horse type. It rebuilds each stored item silently through PreEquipItem
 * and sets the skin and hair colours, using the horse's own data when no colour is stored.
 * TryEquipItem is the shared equip path: it finds the slot with GetBodyPart, then equips, unequips
 * or restores depending on whether that ID is already worn and whether the call came from a drag.
 */
using UnityEngine;

public class FashionCharacter : MonoBehaviour
{
	#region Constants
	/// <summary>
	/// Default drop radius in world units for the head, body and shoe anchors; mane and hair use
	/// 0.3 instead.
	/// </summary>
	private const float RADIUS_DRAG = 1f;
	#endregion Constants

	#region Editor Fields
	/// <summary>
	/// Selects the entry read from GameplayManager.m_Fashion and HorseDatas, and which decal colour
	/// EquipSkin applies.
	/// </summary>
	[SerializeField]
	private HorseType m_Type;

	/// <summary>
	/// Skeleton root: worn skinned items are reparented under it and rebound to its bones by
	/// AddSkinnedInRoot.
	/// </summary>
	[SerializeField]
	private Transform m_Root = null;

    /// <summary>
    /// Body material whose _Color, _DecalColor and highlight properties are written by EquipSkin
    /// and HighlightBody.
    /// </summary>
    [SerializeField]
    private Material m_Material = null;

    /// <summary>
    /// Hair material coloured by EquipHair and highlighted by HighlightHair.
    /// </summary>
    public Material m_MaterialHair;
    #endregion Editor Fields

    #region Private Variables
    /// <summary>
    /// Fetched in Start; when absent, TryEquipItem skips notifying it and GetBodyPart uses zero
    /// positions.
    /// </summary>
    private NurtureCharacter m_NurtureCharacter = null;

    /// <summary>
    /// Slot state, replaced in Start by the saved entries for this horse type; each slot holds the
    /// worn data ID and the spawned object.
    /// </summary>
    private FashionItem m_Head = new FashionItem();
    private FashionItem m_Body = new FashionItem();
    private FashionItem m_Shoes = new FashionItem();
    private FashionItem m_SkinColor = new FashionItem();
    private FashionItem m_HairColor = new FashionItem();
    #endregion Private Variables
    #region Public Fields
    /// <summary>
    /// Anchors that FashionItemBase measures a dragged item against; drop tests use the left and
    /// right shoe anchors, while spawning uses m_ShoesPosition.
    /// </summary>
    public Transform m_HeadPosition;
    public Transform m_BodyPosition;
    public Transform m_ShoesPosition;
    public Transform m_ShoesPositionLeft;
    public Transform m_ShoesPositionRight;
    public Transform m_ManePosition = null;
    public Transform m_HairPosition = null;

    /// <summary>
    /// Drop radii paired with the anchors: a dragged item counts as over a part when its distance
    /// to that anchor is below the value.
    /// </summary>
    public float m_HeadDistance = RADIUS_DRAG;
    public float m_BodyDistance = RADIUS_DRAG;
    public float m_ShoesDistance = RADIUS_DRAG;
    public float m_ShoesDistanceLeft = RADIUS_DRAG;
    public float m_ShoesDistanceRight = RADIUS_DRAG;
    public float m_ManeDistance = 0.3f;
    public float m_HairDistance = 0.3f;

    /// <summary>
    /// Current highlight state, kept so the highlight methods only write to the material when the
    /// state changes.
    /// </summary>
    public bool m_BodyHighlighted = false;
    public bool m_HairHighlighted = false;
	#endregion Public Fields

	#region Methods

	public void Start()
	{
		// Slots must be loaded before the equips below, because PreEquipItem and TryEquipItem
		// write into them.
		m_Head = GameplayManager.Instance.m_Fashion[(int)m_Type].m_Head;
		m_Body = GameplayManager.Instance.m_Fashion[(int)m_Type].m_Body;
		m_Shoes = GameplayManager.Instance.m_Fashion[(int)m_Type].m_Shoes;
		m_SkinColor = GameplayManager.Instance.m_Fashion[(int)m_Type].m_SkinColor;
		m_HairColor = GameplayManager.Instance.m_Fashion[(int)m_Type].m_HairColor;

		// Fetched before any equip so TryEquipItem and EquipSkin can use it.
		m_NurtureCharacter = GetComponent<NurtureCharacter>();

		// Rebuilds each worn item from its stored data ID.
		if (m_Head.m_DataID != string.Empty)
		{
			PreEquipItem(m_Head);
		}
		if (m_Body.m_DataID != string.Empty)
		{
			PreEquipItem(m_Body);
		}
		if (m_Shoes.m_DataID != string.Empty)
		{
			PreEquipItem(m_Shoes);
		}
		// A missing skin ID or one set to "default" uses the skin ID from the horse's own data.
		// m_FromHorseData then makes EquipSkin take its decal colour from HelperFunctions.
		if (m_SkinColor.m_DataID != string.Empty && m_SkinColor.m_DataID != "default")
		{
			FashionDatas.Data l_ColorData = (FashionDatas.Data)GameplayManager.Instance.FashionDatas.GetData(m_SkinColor.m_DataID);
			l_ColorData.m_FromHorseData = false;
			EquipSkin(l_ColorData);
		}
		else
		{
			FashionDatas.Data l_ColorData = (FashionDatas.Data)GameplayManager.Instance.FashionDatas.GetData(GameplayManager.Instance.HorseDatas.GetData(m_Type).m_SkinDataID);
			l_ColorData.m_FromHorseData = true;
			EquipSkin(l_ColorData);
		}
		// Hair falls back the same way, to the hair ID in the horse's data.
		if (m_HairColor.m_DataID != string.Empty)
		{
			FashionDatas.Data l_ColorData = (FashionDatas.Data)GameplayManager.Instance.FashionDatas.GetData(m_HairColor.m_DataID);
			EquipHair(l_ColorData);
		}
		else
		{
			FashionDatas.Data l_ColorData = (FashionDatas.Data)GameplayManager.Instance.FashionDatas.GetData(GameplayManager.Instance.HorseDatas.GetData(m_Type).m_HairDataID);
			EquipHair(l_ColorData);
		}
	}

	/// <summary>
	/// Spawns the item's prefab only to obtain a FashionItemSkinned, then force-equips it with no
	/// effects or wish completion. The spawned game item is stored in the slot and the helper
	/// instance is destroyed. IDs for which GetData returns null are skipped.
	/// </summary>
	public void PreEquipItem(FashionItem i_Item)
	{
		FashionDatas.Data l_Data = (FashionDatas.Data)GameplayManager.Instance.FashionDatas.GetData(i_Item.m_DataID);

		if (l_Data != null)
		{
			FashionItemSkinned l_Item = l_Data.m_Prefab.Instantiate().GetComponent<FashionItemSkinned>();
			l_Item.InitObject(l_Data);
			TryEquipItem(l_Data, l_Item, true);
			i_Item.m_Object = l_Item.m_GameItem;
			// The game item was already reparented under m_Root by AddSkinnedInRoot, so it stays
			// on the character.
			Destroy(l_Item.gameObject);
		}
	}

	/// <summary>
	/// Three outcomes. A different ID, or a forced call, replaces the slot's object. A second
	/// request for the worn ID unequips it when it does not come from a drag. When it does come
	/// from a drag, the call only shows the worn mesh again and drops the drag copy. Example: the
	/// slot holds hatA; dragging hatB onto it destroys hatA's object and equips hatB; dragging hatA
	/// back only re-enables hatA's renderer. Always returns true.
	/// </summary>
	public bool TryEquipItem(FashionDatas.Data i_Data, FashionItemSkinned i_FashionPositionData, bool i_ForceEquip = false, bool i_FromDrag = false)
	{
		Vector3 l_BodyPosition = Vector3.zero;
		FashionItem l_BodyPart = GetBodyPart(i_Data, ref l_BodyPosition);

		if (l_BodyPart.m_DataID != i_Data.m_ID || i_ForceEquip)
		{
			// The check keeps the object when it is the one being equipped again, as in a forced
			// re-equip.
			if (l_BodyPart.m_Object != null && l_BodyPart.m_Object != i_FashionPositionData.m_GameItem)
			{
				Destroy(l_BodyPart.m_Object);
			}

			i_FashionPositionData.InstantiateGameItem(this);

			l_BodyPart.m_DataID = i_Data.m_ID;
			l_BodyPart.m_Object = i_FashionPositionData.m_GameItem;

			i_FashionPositionData.m_GameItem.SetActive(true);
			i_FashionPositionData.AddSkinnedInRoot(m_Root);

			if (m_NurtureCharacter != null)
			{
				m_NurtureCharacter.EquipItem(i_Data.m_Type);
			}

			// Forced equips, as used by PreEquipItem, spawn no FX and complete no wish.
			if (!i_ForceEquip)
			{
				FxManager.Instance.SpawnFX(NurtureManager.Instance.m_FXItemEquip, 3f, NurtureManager.Instance.GetFXPosition(i_Data.m_Type));
				NurtureManager.Instance.CompleteWish(NurtureManager.WishType.Fashion);
			}
		}
		else if (!i_FromDrag)
		{
			FxManager.Instance.SpawnFX(NurtureManager.Instance.m_FXItemUnequip, 3f, NurtureManager.Instance.GetFXPosition(i_Data.m_Type));
			UnequipObject(i_Data, i_FashionPositionData);
		}
		else
		{
			// OnBeginDrag hid this renderer; the item stays worn, so it is shown again.
			l_BodyPart.m_Object.GetComponentInChildren<SkinnedMeshRenderer>().enabled = true;
			Destroy(i_FashionPositionData.m_DraggedItem);
		}

		if (NurtureManager.Exists())
		{
			NurtureManager.Instance.UpdateFashionPanels();
		}

		return true;
	}

	/// <summary>
	/// Removes the drag copy. Unless the drag started in the panel, it then destroys the worn
	/// object, clears the slot ID, completes the fashion wish, plays the remove sound and marks the
	/// item unequipped.
	/// </summary>
	public void UnequipObject(FashionDatas.Data i_Data, FashionItemSkinned i_FashionPositionData)
	{
		Vector3 l_BodyPosition = Vector3.zero;
		FashionItem l_BodyPart = GetBodyPart(i_Data, ref l_BodyPosition);

		if (i_FashionPositionData.m_DraggedItem != null)
		{
			Destroy(i_FashionPositionData.m_DraggedItem);
		}

		// A drag from the panel has put nothing on the character, so there is nothing to remove.
		if(i_FashionPositionData.m_FromPanel)
			return ;

		Destroy(l_BodyPart.m_Object);
		l_BodyPart.m_DataID = string.Empty;

		NurtureManager.Instance.CompleteWish(NurtureManager.WishType.Fashion);

		RenneVan.AudioManager.Instance.Play(RenneVan.AudioID_Global.ui_item_remove);

		i_FashionPositionData.m_Equipped = false;

		if (NurtureManager.Exists())
		{
			NurtureManager.Instance.UpdateFashionPanels();
		}
	}

	/// <summary>
	/// True only when this type's slot holds this data's ID; types without a slot give false.
	/// </summary>
	public bool EquippedOnCharacter(FashionDatas.Data i_Data)
	{
		Vector3 l_BodyPosition = Vector3.zero;
		FashionItem l_BodyPart = GetBodyPart(i_Data, ref l_BodyPosition);

		if (l_BodyPart != null && l_BodyPart.m_DataID == i_Data.m_ID)
		{
			return true;
		}

		return false;
	}

	/// <summary>
	/// Maps the item type to its slot: Head, Body, Hooves and Skin; every other type returns null,
	/// so callers reading fields must expect that.
	/// </summary>
	public FashionItem GetBodyPart(FashionDatas.Data i_Data, ref Vector3 i_BodyPosition)
	{
		Vector3 l_Position = Vector3.zero;

		switch (i_Data.m_Type)
		{
			case FashionDatas.ItemType.Head:
				l_Position = m_NurtureCharacter != null ? m_HeadPosition.position : Vector3.zero;
				return m_Head;
			case FashionDatas.ItemType.Body:
				l_Position = m_NurtureCharacter != null ? m_BodyPosition.position : Vector3.zero;
				return m_Body;
			case FashionDatas.ItemType.Hooves:
				l_Position = m_NurtureCharacter != null ? m_ShoesPosition.position : Vector3.zero;
				return m_Shoes;
			case FashionDatas.ItemType.Skin:
				l_Position = m_NurtureCharacter != null ? m_BodyPosition.position : Vector3.zero;
				return m_SkinColor;
		}

		return null;
	}

	

	/// <summary>
	/// Sets the hair colour and stores the ID. Only in nurture mode does it also play the colour
	/// sound and notify the nurture character.
	/// </summary>
	public void EquipHair(FashionDatas.Data data)
	{
		m_MaterialHair.SetColor("_Color", data.m_ColorHair);

		m_HairColor.m_DataID = data.m_ID;

		if (NurtureManager.Exists())
		{
			if (NurtureManager.Instance.m_InNurture)
			{
				//==========================Colorize sound===========================
				RenneVan.AudioManager.Instance.Play(RenneVan.AudioID_Global.chr_horse_styled_color);
				m_NurtureCharacter.EquipSkin();
			}
		}
	}

	/// <summary>
	/// Sets the body colour, then the decal colour. The decal comes from HelperFunctions for
	/// horse-data defaults, otherwise from the field for this horse type, with Bella reusing the
	/// main colour. Other horse types leave _DecalColor as it was.
	/// </summary>
	public void EquipSkin(FashionDatas.Data data)
	{
		m_Material.SetColor("_Color", data.m_Color);

		if(data.m_FromHorseData)
		{
			m_Material.SetColor("_DecalColor", HelperFunctions.GetDecalColorFromID(data, m_Type));
		}
		else
		{
			switch(m_Type)
			{
				case HorseType.Sparky:
					m_Material.SetColor("_DecalColor", data.m_ColorDecalSparky);
					break;

				case HorseType.Jumper:
					m_Material.SetColor("_DecalColor", data.m_ColorDecalJumper);
					break;

				case HorseType.Lucy:
					m_Material.SetColor("_DecalColor", data.m_ColorDecalLucy);
					break;

				case HorseType.Bella:
					m_Material.SetColor("_DecalColor", data.m_Color);
					break;
			}
		}

		m_SkinColor.m_DataID = data.m_ID;

		if (NurtureManager.Exists())
		{
			if (NurtureManager.Instance.m_InNurture)
			{
				//==========================Colorize sound===========================
				RenneVan.AudioManager.Instance.Play(RenneVan.AudioID_Global.chr_horse_styled_color);
				m_NurtureCharacter.EquipSkin();
			}
		}
	}

	public void HighlightBody(bool i_Highlighted)
	{
		// OnDrag calls this every frame, so unchanged states return without touching the material.
		if(m_BodyHighlighted == i_Highlighted)
			return ;

		m_BodyHighlighted = i_Highlighted;
        m_Material.SetFloat("_HighlightToggle", m_BodyHighlighted ? 1f : 0f);
        m_Material.SetColor("_HighlightColor", NurtureManager.Instance.m_ColorHighlight);
	}

	public void HighlightHair(bool i_Highlighted)
	{
		if(m_HairHighlighted == i_Highlighted)
			return ;

		m_HairHighlighted = i_Highlighted;
		m_MaterialHair.SetFloat("_HighlightToggle", m_HairHighlighted ? 1f : 0f);
		m_MaterialHair.SetColor("_HighlightColor", NurtureManager.Instance.m_ColorHighlight);
    }
	#endregion Methods
}
