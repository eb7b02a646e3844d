/*
 * The HUD icon shown when a DecorObject's food is ready. Initialize marks the decoration as
 * pending and adds CollectFood to its m_CollectFood, so pressing either the icon or the decoration
 * collects. CollectFood restarts the decoration's timer, grants a random amount of food, removes
 * the icon, plays sounds and unsubscribes.
 */
using System;
using RenneVan;
using UnityEngine;
using UnityEngine.EventSystems;

public class FoodNotification : HUDNotification, IPointerDownHandler, IEventSystemHandler
{
    private DecorObject m_DecorObject;

    public void Initialize(DecorObject i_TargetObject)
    {
        this.m_DecorObject = i_TargetObject;
        this.m_DecorObject.m_NotificationPending = true;
        this.m_DecorObject.m_CollectFood += this.CollectFood;
    }

    public void CollectFood()
    {
        this.m_DecorObject.m_InitiateRandom = true;
        this.m_DecorObject.m_NotificationPending = false;
        // Integer Random.Range excludes the maximum, hence the +1. With a minimum of 2 and a
        // maximum of 4, the amount is 2, 3 or 4.
        int amount = UnityEngine.Random.Range(this.m_DecorObject.Data.m_FoodMin, this.m_DecorObject.Data.m_FoodMax + 1);
        FoodDatas foodDatas = Singleton<GameplayManager>.Instance.FoodDatas;
        Singleton<GameplayManager>.Instance.ChangeItemCount(foodDatas.GetData(this.m_DecorObject.Data.m_IDFood), amount);
        HUDNotificationWindow.Instance.DeleteObject(this.m_DecorObject.transform);
        // m_SFXCollect must match an AudioID_Global member name, because Enum.Parse throws
        // otherwise.
        AudioID_Global audioSfx = (AudioID_Global)Enum.Parse(typeof(AudioID_Global), ((FoodDatas.Data)foodDatas.GetData(this.m_DecorObject.Data.m_IDFood)).m_SFXCollect);
        Singleton<AudioManager>.Instance.Play(AudioID_Global.ui_food_pickup, null);
        if (audioSfx != AudioID_Global.NONE)
        {
            Singleton<AudioManager>.Instance.Play(audioSfx, null);
        }
        // Unsubscribes so that later presses on the decoration do not collect this notification
        // again.
        this.m_DecorObject.m_CollectFood -= this.CollectFood;
    }

    public void OnPointerDown(PointerEventData i_Data)
    {
        // Stops a second collection when the decoration press has already collected the food.
        if (this.m_DecorObject.m_NotificationPending)
        {
            this.CollectFood();
        }
    }
}
