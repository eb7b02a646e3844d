/*
 * Detaches itself in Awake, then copies the linked horse's world position and rotation every
 * frame. Trigger contacts reach the horse only while it is on the track.
 */
using UnityEngine;

public class HorseColliderFollower : MonoBehaviour
{
    public LandscapingHorse m_LinkedHorse;

    private void Awake()
    {
        base.transform.SetParent(null);
    }

    private void Update()
    {
        base.transform.rotation = this.m_LinkedHorse.transform.rotation;
        base.transform.position = this.m_LinkedHorse.transform.position;
    }

    public void OnTriggerEnter(Collider i_Collider)
    {
        if (!this.m_LinkedHorse.IsOnTrack)
        {
            return;
        }
        this.m_LinkedHorse.TriggerEnter(i_Collider);
    }
}
