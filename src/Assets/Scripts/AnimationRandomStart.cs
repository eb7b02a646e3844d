/*
 * On wake, gives the legacy Animation's default clip a random playback speed and, optionally, a
 * random start time, so that copies do not play in sync.
 */
using UnityEngine;

public class AnimationRandomStart : MonoBehaviour
{
    public float m_MinSpeed = 1;
    public float m_MaxSpeed = 1;
    public bool m_RandomFrameStart = true;

    void Awake()
    {
        float initStart = Random.Range(0, this.GetComponent<Animation>().clip.length);
        // With the default min and max both at 1, the speed stays 1.
        float speedTime = Random.Range(m_MinSpeed, m_MaxSpeed);
        this.GetComponent<Animation>()[this.GetComponent<Animation>().clip.name].speed = speedTime;

        if (m_RandomFrameStart)
            this.GetComponent<Animation>()[this.GetComponent<Animation>().clip.name].time = initStart;
    }
}
