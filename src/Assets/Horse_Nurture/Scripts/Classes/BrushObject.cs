/*
 * Drives a brush that the pointer drags over the current horse. Each frame it follows the pointer,
 * raycasts forward against m_Mask, and starts or cancels a rub on NurtureManager's current horse,
 * with FX triggers and looping sounds. InitObject must run first, because Update does nothing
 * while m_FX is null. A rub ends either in RubCompleted, which gives the reward and tears down, or
 * in OnStopDrag, which cancels and tears down. Both start the Destroy coroutine, and m_Destroying
 * makes every later callback return early.
 */
using UnityEngine;
using System;
using System.Collections;
using UnityEngine.EventSystems;

public class BrushObject : MonoBehaviour
{
    [SerializeField]
    private LayerMask m_Mask;

    private Animator m_FX;

    private PointerEventData m_Pointer;

    [HideInInspector]
    public bool m_Destroying = false;

    /// <summary>
    /// Counts down each frame, and OnDrag resets it to 0.2 s, so rubbing only counts while the
    /// pointer has moved within that window.
    /// </summary>
    private float m_TimerDrag = 0.1f;
    /// <summary>
    /// Grace period after the brush leaves the horse or stops moving. CancelRub is called only once
    /// this has run down from 0.5 s, and it is reset to 0.5 s on every frame that rubbing
    /// continues.
    /// </summary>
    private float m_TimerCancelRub = 0.5f;

    private BrushDatas.Data m_Data = null;

    public void InitObject( BrushDatas.Data i_Data )
    {
        m_FX = i_Data.m_FX.Instantiate<Animator>( transform.position, Quaternion.identity );
        m_FX.transform.SetParent( transform );
        m_FX.transform.localPosition = Vector3.zero;

        m_Data = i_Data;

		// Closing the nurturing window ends the drag; Destroy removes this handler again after its
		// delay.
		NurturingWindow.m_OnClose += OnStopDrag;
    }

    public void Update()
    {
        if (m_FX == null || m_Destroying )
            return;

        m_TimerDrag -= Time.deltaTime;

        if ( m_Pointer != null )
        {
            Vector3 pos = m_Pointer.position;
            // ScreenToWorldPoint reads z as the distance from the camera, so this sets the depth
            // the brush sits at.
            pos.z = NurtureManager.Instance.ObjectsZPosition;
            pos = Camera.main.ScreenToWorldPoint( pos );

            transform.position = pos;

            m_FX.transform.position = transform.position;
        }

        if (m_TimerDrag > 0 && Physics.Raycast(transform.position, Vector3.forward, 50, m_Mask))
        {
            NurtureManager.Instance.CurrentHorse.BeginRub( RubCompleted );

            m_TimerCancelRub = 0.5f;

            m_FX.SetTrigger( "ON" );
			// Enum.Parse throws unless m_SFX names an AudioID_Global member. The IsPlaying check
			// keeps the looping sound from restarting every frame.
			if(!RenneVan.AudioManager.Instance.IsPlaying((RenneVan.AudioID_Global)Enum.Parse(typeof(RenneVan.AudioID_Global), m_Data.m_SFX ))) {
                RenneVan.AudioManager.Instance.Play( m_Data.m_SFX );
			}

			if(!RenneVan.AudioManager.Instance.IsPlaying(RenneVan.AudioID_Global.ui_grooming_posfeedback)) {
				RenneVan.AudioManager.Instance.Play(RenneVan.AudioID_Global.ui_grooming_posfeedback);
			}
        }
        else
        {
            m_TimerCancelRub -= Time.deltaTime;

            m_FX.SetTrigger( "OFF" );
            StopSFX();

            if (m_TimerCancelRub <= 0)
            {
                NurtureManager.Instance.CurrentHorse.CancelRub();
            }
        }
    }

    public void StopSFX()
    {
        if ( RenneVan.AudioManager.Instance.IsPlaying( (RenneVan.AudioID_Global)Enum.Parse( typeof( RenneVan.AudioID_Global ), m_Data.m_SFX ) ) ) {
            RenneVan.AudioManager.Instance.Stop( m_Data.m_SFX );
        }
        if ( RenneVan.AudioManager.Instance.IsPlaying( RenneVan.AudioID_Global.ui_grooming_posfeedback ) ) {
            RenneVan.AudioManager.Instance.Stop( RenneVan.AudioID_Global.ui_grooming_posfeedback );
        }
    }

    public void DragStart( PointerEventData i_Data )
    {
        m_Pointer = i_Data;
    }

    public void OnDrag( PointerEventData i_Data )
    {
        if (m_Destroying)
            return;
       

        m_TimerDrag = 0.2f;
    }

    public void OnStopDrag()
    {
        if ( m_Destroying )
            return;
        StopSFX();
		
        NurtureManager.Instance.CurrentHorse.CancelRub();

        FxManager.Instance.SpawnFX( NurtureManager.Instance.m_FXDropItem, 3.0f, transform.position, Quaternion.Euler( 90, 0, 0 ) );

        m_TimerCancelRub = 0.5f;
        m_TimerDrag = 0.2f;

        m_FX.SetTrigger( "OFF" );
        StartCoroutine( Destroy() );
    }

    public void RubCompleted()
    {
        if (m_Destroying)
            return;

        if ( RenneVan.AudioManager.Instance.IsPlaying( (RenneVan.AudioID_Global)Enum.Parse( typeof( RenneVan.AudioID_Global ), m_Data.m_SFX ) ) ) {
            RenneVan.AudioManager.Instance.Stop( m_Data.m_SFX );
        }
        

        RenneVan.AudioManager.Instance.Play( RenneVan.AudioID_Global.ui_grooming_posfeedback_end );

		TutorialManager.Instance.CompleteTutorial(TutorialId.GROOM_MENU);

        m_FX.SetTrigger( "Complete" );
        StartCoroutine( Destroy() );

        if (NurtureManager.Instance.CompleteWish( NurtureManager.WishType.Brush ))
        {
            // With a pending brush wish the wish bonus is added, e.g. m_ExpGain 10 plus
            // m_WishAddedExpBrush 5 gives 15.
            GameplayManager.Instance.GainExperience( m_Data.m_ExpGain + NurtureManager.Instance.m_WishAddedExpBrush);
        }
        else
        {
            GameplayManager.Instance.GainExperience( m_Data.m_ExpGain);
        }
    }

    public IEnumerator Destroy()
    {
        m_Destroying = true;

        m_FX.gameObject.transform.parent = null;
        // Moved out of view while the detached FX plays its final animation during the 1.5 s wait.
        transform.position = new Vector3( 1000, 1000, 1000 );

        yield return new WaitForSeconds(1.5f);

		NurturingWindow.m_OnClose -= OnStopDrag;
        Destroy( m_FX.gameObject );
        Destroy( m_FX );

        Destroy( gameObject );
    }
}
