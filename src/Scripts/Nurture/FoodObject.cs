/*
 * Drives one draggable food item in the nurture scene. InitObject binds it to the current horse
 * and queues its FoodConsumed callback with that horse. OnDrag follows the pointer and highlights
 * the basket within reach. OnStopDrag either feeds the horse or drops the item with an effect.
 * Feeding snaps the item to the mouth, restores the model transform, removes one from the saved
 * item count and sets the shared m_InUse flag. When the horse later invokes FoodConsumed,
 * experience is granted and the item is moved far away, then destroyed with its effect three
 * seconds later.
 */
using System.Collections;

using UnityEngine;
using UnityEngine.EventSystems;


public class FoodObject : MonoBehaviour
{
    private GameObject m_FX;
    public Transform m_Children;
    private Vector3 m_ChildrenPosition;
    private Quaternion m_ChildrenRotation;
    private Vector3 m_ChildrenScale;
    private bool m_BasketHighlighted = false;

    /// <summary>
    /// Shared by every food object; it is set when an item is fed and cleared by NurtureCharacter
    /// when its last queued callback is consumed or dropped, so a second item released at the mouth
    /// meanwhile is discarded.
    /// </summary>
    public static bool m_InUse = false;
    public NurtureCharacter m_Horse;
    /// <summary>
    /// Set when feeding uses up the last food, so the popup is deferred until FoodConsumed runs
    /// after the eat.
    /// </summary>
    public bool m_ShowNoMoreFoodPopup = false;

    private FoodDatas.Data m_Data;

    private System.Action m_UpdatePanelCallback;

    /// <summary>
    /// Caches the child model's prefab transform, then zeroes it so the model sits at the object's
    /// origin while dragged; OnStopDrag restores the cached values once the item reaches the mouth.
    /// </summary>
    public void Start()
    {
        // save transform to keep model children position after reset
        m_ChildrenPosition = m_Children.transform.localPosition;
        m_ChildrenRotation = m_Children.transform.localRotation;
        m_ChildrenScale = m_Children.transform.localScale;

        // reset to clear prefab transform
        m_Children.transform.localPosition = Vector3.zero;
        m_Children.transform.localRotation = Quaternion.identity;
        m_Children.transform.localScale = Vector3.one;
    }

    /// <summary>
    /// Must run before any drag, since OnDrag and OnStopDrag read m_Horse and m_Data; also hooks
    /// window close so the item is destroyed if the window closes first.
    /// </summary>
    public void InitObject(FoodDatas.Data i_Data, System.Action i_UpdatePanelCallback)
    {
        m_Data = i_Data;
        m_UpdatePanelCallback = i_UpdatePanelCallback;

        // set horse
        m_Horse = Singleton<NurtureManager>.Instance.CurrentHorse.GetComponent<NurtureCharacter>();

        Singleton<NurtureManager>.Instance.CurrentHorse.PickupFood(FoodConsumed);
        NurturingWindow.m_OnClose += Destroy;
    }

    public void OnDrag(PointerEventData i_Data)
    {
        Vector3 l_Pos = i_Data.position;
        // ScreenToWorldPoint treats z as distance from the camera, so the item moves on a plane at
        // the manager's ObjectsZPosition depth.
        l_Pos.z = Singleton<NurtureManager>.Instance.ObjectsZPosition;
        l_Pos = Camera.main.ScreenToWorldPoint(l_Pos);
        transform.position = l_Pos;

        // Same reach test as OnStopDrag, plus m_InUse, so the basket only lights up when a release
        // would actually feed.
        if (Vector3.Distance(m_Horse.m_Mouth.position, transform.position) < m_Horse.m_MouthDistance && !m_InUse)
        {
            HighlightBasket(true);
        }
        else
        {
            HighlightBasket(false);
        }
    }

    public void OnStopDrag(bool i_Forced = false)
    {
        HighlightBasket(false);

        // i_Forced skips the distance check and feeds wherever the item is.
        if (i_Forced || Vector3.Distance(m_Horse.m_Mouth.position, transform.position) < m_Horse.m_MouthDistance)
        {
            if (!m_InUse)
            {

                transform.position = m_Horse.m_Mouth.position;

                //// reset transform form model
                m_Children.transform.localPosition = m_ChildrenPosition;
                m_Children.transform.localRotation = m_ChildrenRotation;
                m_Children.transform.localScale = m_ChildrenScale;

                Singleton<NurtureManager>.Instance.CurrentHorse.GiveFood();
                Singleton<TutorialManager>.Instance.CompleteTutorial(TutorialId.FOOD_READY);
                Singleton<RenneVan.AudioManager>.Instance.Play(m_Data.m_SFXEat);
                
                // Set after the eat trigger; from here until the horse clears it, further items
                // released in reach are discarded.
                m_InUse = true;

                // remove item from saved amount
                Singleton<GameplayManager>.Instance.ChangeItemCount(m_Data, -1);

                // Checked after the decrement, so the flag is set by the item that used up the
                // last food.
                if (Singleton<GameplayManager>.Instance.AllFoodConsumed())
                {
                    m_ShowNoMoreFoodPopup = true;
                }
            }
            else
            {
                // Another item is still being eaten, so this one is dropped with the effect
                // instead.
                Singleton<FxManager>.Instance.SpawnFX(Singleton<NurtureManager>.Instance.m_FXDropItem, 3f, transform.position, Quaternion.Euler(90, 0, 0));
                Destroy();
            }
        }
        else
        {
            // Released out of reach: plays the drop effect and removes the item, which also
            // unregisters its callback from the horse.
            Singleton<FxManager>.Instance.SpawnFX(Singleton<NurtureManager>.Instance.m_FXDropItem, 3f, transform.position, Quaternion.Euler(90, 0, 0));
            Destroy();
        }
    }

    /// <summary>
    /// Also runs on window close; Unity defers the object's removal to the end of the frame, so the
    /// horse callback and close handler are still removed afterwards.
    /// </summary>
    public void Destroy()
    {
        Destroy(gameObject);
        Singleton<NurtureManager>.Instance.CurrentHorse.DropFood(FoodConsumed);
        NurturingWindow.m_OnClose -= Destroy;
    }

    public void FoodConsumed()
    {
        // Kept in m_FX so DestroyFX can remove the effect later.
        m_FX = m_Data.m_FX.Instantiate(Singleton<NurtureManager>.Instance.CurrentHorse.GetComponent<NurtureCharacter>().m_Mouth.position, Quaternion.identity);

        // A pending food wish adds the manager's bonus, e.g. m_ExpGain 10 plus m_WishAddedExpFood
        // 5 gives 15; otherwise only m_ExpGain is granted.
        if (Singleton<NurtureManager>.Instance.CompleteWish(NurtureManager.WishType.Food))
        {
            Singleton<GameplayManager>.Instance.GainExperience(m_Data.m_ExpGain + Singleton<NurtureManager>.Instance.m_WishAddedExpFood);
        }
        else
        {
            Singleton<GameplayManager>.Instance.GainExperience(m_Data.m_ExpGain);
        }

        // Moved away rather than destroyed, because the DestroyFX coroutine started below runs on
        // this object and would stop with it.
        gameObject.transform.position = new Vector3(1000.0f, 1000.0f, 1000.0f);

        if (m_ShowNoMoreFoodPopup)
        {
            MessagePopup.Show(Singleton<LocalizationManager>.Instance.GetString(LocID.id_PopUp_NoMoreFood_Title),
                Singleton<LocalizationManager>.Instance.GetString(LocID.id_PopUp_NoMoreFood_Text),
                null);

            m_ShowNoMoreFoodPopup = false;
        }

        StartCoroutine(DestroyFX());
        m_UpdatePanelCallback.Invoke();
        // Closing the window no longer destroys this item; its horse callback is removed by
        // NurtureCharacter.FoodConsumed after this returns.
        NurturingWindow.m_OnClose -= Destroy;

        Singleton<TutorialManager>.Instance.CompleteTutorial(TutorialId.FEED_MENU);
    }

    /// <summary>
    /// Writes the basket material only when the value changes; m_BasketHighlighted remembers the
    /// last value this item set.
    /// </summary>
    public void HighlightBasket(bool i_Highlighted)
    {
        if (m_BasketHighlighted == i_Highlighted)
        {
            return;
        }

        m_BasketHighlighted = i_Highlighted;

        m_Horse.m_BasketMaterial.SetFloat("_HighlightToggle", m_BasketHighlighted ? 1.0f : 0.0f);
        m_Horse.m_BasketMaterial.SetColor("_HighlightColor", Singleton<NurtureManager>.Instance.m_ColorHighlight);
    }

    /// <summary>
    /// Gives the eat effect three seconds before removing it together with this object.
    /// </summary>
    public IEnumerator DestroyFX()
    {
        yield return new WaitForSeconds(3);
        Destroy(m_FX);
        Destroy(this.gameObject);
    }
}
