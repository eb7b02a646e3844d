/*
 * List item for a horse colour skin: a tap equips it on the current horse, and an upward drag
 * pulls a coloured 3D object out of the list. InitPanelDelay sets up the lock state, the fashion
 * item and the new-item icon. Drag creates the dragged object once AllowDrag accepts the motion.
 * DragEnd tears it down and turns horizontal scrolling back on; it also runs on focus loss, on
 * pause and through LevelUpPopup.m_CancelActions.
 */
using UnityEngine;
using UnityEngine.UI;
using UnityEngine.EventSystems;
using System.Collections;
using TMPro;
using RenneVan;

public class SkinPanel : BasePanel
{

    private FashionDatas.Data m_Data;

    [SerializeField]
    private Image m_Icon;
    [SerializeField]
    private TextMeshProUGUI m_Level;
    [SerializeField]
    private Image m_Color;

    private FashionItemBase m_Fashion;

    private GameObject m_3DObject;

    private ScrollRect m_ScrollRect;
	
    private GameObject     m_ObjMenu;
    private static GameObject     m_PaintBrush;
    private static GameObject     m_PaintBrushColor;

    private PointerEventData m_LastEventData = null;

    public void InitPanel( FashionDatas.Data i_Data, ScrollRect i_ScrollRect, bool i_DoDelay = true )
    {
        StartCoroutine( InitPanelDelay( i_Data, i_ScrollRect, i_DoDelay ) );
    }

    public IEnumerator InitPanelDelay( FashionDatas.Data i_Data, ScrollRect i_ScrollRect, bool i_DoDelay = true )
    {
        if( i_DoDelay )
            yield return null;

        m_Data = i_Data;
        m_ScrollRect = i_ScrollRect;

        m_Color.color = i_Data.m_Color;

        int unlockLevel = Singleton<GameplayManager>.Instance.LevelUnlocked( m_Data );
        // A level of 0 or below counts as unlocked. Otherwise the lock shows the level needed and
        // the background is desaturated.
        if( unlockLevel <= 0 )
         {
            m_Lock.gameObject.SetActive( false );
            m_BG.material = VisualModification.ShaderRegular;
         }
         else
         {
            m_Lock.gameObject.SetActive( true );
            m_Level.text = unlockLevel.ToString();
            m_BG.material = VisualModification.ShaderDesaturated;
        }


        GameObject objfashion = m_Data.m_Prefab.Instantiate<GameObject>( Vector3.zero, Quaternion.identity );
        m_Fashion = objfashion.GetComponent<FashionItemBase>();
        m_Fashion.InitObject( m_Data );

        m_Icon.gameObject.SetActive( true );

        // The new-item marker appears only for ids with a pending notification; RemoveNotification
        // clears both the notification and the marker.
        if( Singleton<GameplayManager>.Instance.m_Notifications.ContainsKey( m_Data.m_ID ) )
        {
            m_IconNew = Singleton<GameplayManager>.Instance.m_IcoNew.Instantiate( m_PositionNew.position, Quaternion.identity );
            m_IconNew.transform.SetParent( m_PositionNew );
            m_IconNew.transform.localScale = Vector3.one;
        }
    }

    public void RemoveNotification()
    {
        if( Singleton<GameplayManager>.Instance.RemoveNewNotification( m_Data.m_ID ) )
        {
            if( m_OnNotificationClear != null )
                m_OnNotificationClear();

            if( m_IconNew != null )
                Destroy( m_IconNew );
        }
    }

    public override void Tap() 
	{
		if (m_Lock.gameObject.activeSelf)
		    return;

		RemoveNotification();

		FashionCharacter horse = Singleton<NurtureManager>.Instance.CurrentHorse.GetComponent<FashionCharacter>();

		Singleton<TutorialManager>.Instance.CompleteTutorial(TutorialId.COLORATION_MENU);
		horse.EquipSkin(m_Data);
		Singleton<FxManager>.Instance.SpawnFX(Singleton<NurtureManager>.Instance.m_FXChangeSkinColor, 3f, Singleton<NurtureManager>.Instance.CurrentHorse.m_Spawner.transform.position, Quaternion.identity);
	}

    public override void DragStart( PointerEventData i_Data )
    {
        // A locked panel plays the locked sound and skips base.DragStart, so m_StartPosition stays
        // zero and Drag never creates an object.
        if( m_Lock.gameObject.activeSelf )
        {
            Singleton<AudioManager>.Instance.Play( AudioID_Global.ui_item_locked );
            return;
        }

        Singleton<AudioManager>.Instance.Play( AudioID_Global.ui_item_snaptofinger );

        base.DragStart( i_Data );
    }

    public override bool Drag( PointerEventData i_Data )
    {
        if( m_Lock.gameObject.activeSelf )
            return false;

        // A zero start position means no drag has started on this panel. The object is created
        // once per drag, and CancelAction is then subscribed so the level-up popup can end the
        // drag.
        if( m_3DObject == null && AllowDrag( i_Data.position ) && m_StartPosition != Vector3.zero )
        {
            CreateObject( i_Data );
            LevelUpPopup.m_CancelActions += CancelAction;
        }

        if( m_3DObject == null )
            return false;

        // Kept so that focus loss or pause can end the drag with the last known pointer data.
        m_LastEventData = i_Data;
        m_Fashion.OnDrag( i_Data );

        return true;
    }

    public override void DragEnd( PointerEventData i_Data )
    {
        base.DragEnd( i_Data );

        // These steps run on every end, even when no object was created. Removing CancelAction is
        // harmless when it was never added, because removing an absent delegate leaves a C# event
        // unchanged.
        m_ScrollRect.horizontal = true;

        m_StartPosition = Vector3.zero;

        LevelUpPopup.m_CancelActions -= CancelAction;

        if( m_3DObject == null )
            return;

        if( m_Fashion.m_DraggedItem != null )
            Destroy( m_Fashion.m_DraggedItem );

        m_Fashion.OnStopDrag( i_Data );

        // Moves the object back to the Default layer from the RenderOverUI layer set in
        // CreateObject.
        HelperFunctions.SetLayerRecursive( m_3DObject.transform, LayerMask.NameToLayer( "Default" ) );

        m_3DObject = null;
    }

    void OnApplicationFocus( bool i_Focus )
    {
        // Losing focus or pausing mid-drag ends the drag, so the dragged object is not left over
        // the UI.
        if( !i_Focus && m_StartPosition != Vector3.zero )
            DragEnd( m_LastEventData );
    }

    void OnApplicationPause( bool i_Pause )
    {
        if( i_Pause && m_StartPosition != Vector3.zero )
            DragEnd( m_LastEventData );
    }

     public void CreateObject( PointerEventData i_Data )
     {
         RemoveNotification();

         // Horizontal scrolling is off while the object is dragged, so the list does not move
         // under the finger.
         m_ScrollRect.horizontal = false;

         m_3DObject = m_Fashion.CreateDragObject( i_Data );

         // The child named "paint" is tinted with the skin colour.
         m_3DObject.transform.FindChild( "paint" ).GetComponent<SpriteRenderer>().color = m_Data.m_Color;
         HelperFunctions.SetLayerRecursive( m_3DObject.transform, LayerMask.NameToLayer( "RenderOverUI" ) );
     }

    public void OnDestroy()
    {
        // The game object of an unequipped skinned item is destroyed with the panel; an equipped
        // one is left in place.
        if( m_Fashion != null && m_Fashion is FashionItemSkinned && !( m_Fashion as FashionItemSkinned ).m_Equipped )
            Destroy( m_Fashion.m_GameItem );

        if( m_Fashion != null )
            Destroy( m_Fashion.gameObject );

        LevelUpPopup.m_CancelActions -= CancelAction;
    }

    public void CancelAction()
    {
        DragEnd( null );
    }
}
