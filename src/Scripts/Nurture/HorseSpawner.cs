/*
 * Spawns the nurturing prefab for a horse type at this stall. It then keeps the door name and
 * padlock level text in step with the horse's unlock level, refreshing whenever the gameplay
 * manager raises its unlock event.
 */
using UnityEngine;

using TMPro;

public class HorseSpawner : MonoBehaviour
{
    public Animator m_DoorFrame;
    public Animator m_Door;
    public TextMeshPro m_DoorText;
    public SpriteRenderer m_Padlock;
    public TextMeshPro m_PadLockText;

    [HideInInspector]
    public HorseType m_Type;

    public Transform m_Basket;

    // Use this for initialization
    void Start()
    {
        // Puts the padlock text at sorting order 10 so it draws in front of lower-ordered
        // renderers.
        m_PadLockText.GetComponent<Renderer>().sortingOrder = 10;
    }

    /// <summary>
    /// Uses the first data entry of the type. The horse is parented to this stall and gets this
    /// stall's basket as its mouth, so food reach is measured to the basket. Returns null, without
    /// subscribing, when no entry matches.
    /// </summary>
    public GameObject SpawnHorse(HorseType i_Type)
    {
        foreach (HorseDatas.Data l_Item in Singleton<GameplayManager>.Instance.HorseDatas.m_Items)
        {
            if (l_Item.m_Type == i_Type)
            {
                m_Type = i_Type;
                Singleton<GameplayManager>.Instance.m_OnUnlockHorse += UpdateText;

                GameObject l_Horse = l_Item.m_PrefabNurturing.Instantiate(transform.position, Quaternion.Euler(new Vector3(0, 90, 0)));
                l_Horse.GetComponent<NurtureCharacter>().m_Spawner = this;
                l_Horse.GetComponent<NurtureCharacter>().m_Mouth = m_Basket;
                l_Horse.transform.SetParent(gameObject.transform);

                UpdateText();
                return l_Horse;
            }
        }

        return null;
    }

    public void UpdateText()
    {
        // Builds the key from the type's integer value, e.g. 2 gives id_Horse_02; Enum.Parse
        // throws if LocID has no such member.
        m_DoorText.text = Singleton<LocalizationManager>.Instance.GetString((LocID)System.Enum.Parse(typeof(LocID), "id_Horse_0" + ((int)m_Type)));

        // Level 0 hides the padlock; any other level is shown as text.
        if (Singleton<GameplayManager>.Instance.m_HorseUnlockLevel[(int)m_Type] == 0)
        {
            m_Padlock.enabled = false;
            m_PadLockText.text = string.Empty;
        }
        else
        {
            m_PadLockText.text = Singleton<GameplayManager>.Instance.m_HorseUnlockLevel[(int)m_Type].ToString();
        }
    }

    public void OnDestroy()
    {
        // Unsubscribes only while the manager still exists.
        if (Singleton<GameplayManager>.Exists())
            Singleton<GameplayManager>.Instance.m_OnUnlockHorse -= UpdateText;
    }
}
