/*
 * Spawns one animated character at a random spawn point, routes its taps to
 * LandscapingManager.TapPaula and hands its input to the camera. Every ten seconds, unless racing,
 * it has an even chance of firing an idle-variation trigger. The animator, racing flag and spawn
 * pose are static, so ResetPosition can return the character to its spawn pose without an
 * instance, and a second spawner would overwrite them.
 */
using System;
using System.Collections.Generic;
using UnityEngine;

public class PaulaSpawner : MonoBehaviour
{
    public List<Transform> m_SpawnPoints = new List<Transform>();
    public GameObject m_PaulaPrefab;
    public static Animator m_Paula;

    public static bool m_Racing;

    private float m_TimerIdleVariation;
    private const float m_TimerCooldown = 10f;

    private static Vector3 m_InstantiatedPosition;
    private static Quaternion m_InstantiatedRotation;

    public void Start()
    {
        // Integer Random.Range excludes the upper bound, so this always gives a valid index when
        // the list holds at least one point.
        int index = UnityEngine.Random.Range(0, this.m_SpawnPoints.Count);
        m_Paula = UnityEngine.Object.Instantiate(this.m_PaulaPrefab, this.m_SpawnPoints[index].position, Quaternion.Euler(-30f, 230f, 0f)).GetComponent<Animator>();
        m_Paula.transform.localScale = Vector3.one;
        m_Paula.GetComponent<FingerInput>().Tap_Evt += Singleton<LandscapingManager>.Instance.TapPaula;
        Singleton<LandscapingCamera>.Instance.SetInput(m_Paula.GetComponent<FingerInput>());
        // The first idle variation is considered one full cooldown after spawning.
        this.m_TimerIdleVariation = PaulaSpawner.m_TimerCooldown;

        // The spawn pose is saved for ResetPosition.
        m_InstantiatedPosition = m_Paula.transform.position;
        m_InstantiatedRotation = m_Paula.transform.rotation;
    }

    public void Update()
    {
        // Racing freezes the idle timer.
        if (m_Racing)
        {
            return;
        }
        this.m_TimerIdleVariation -= Time.deltaTime;
        if (this.m_TimerIdleVariation <= 0f)
        {
            // Random.Range(0, 2) returns 0 or 1, so the trigger fires on about half of the
            // expiries.
            if (UnityEngine.Random.Range(0, 2) == 1)
            {
                m_Paula.SetTrigger("IdleDifferents");
            }
            // The timer restarts whether or not the trigger fired.
            this.m_TimerIdleVariation = PaulaSpawner.m_TimerCooldown;
        }
    }

    /// <summary>
    /// Start must have run first, because m_Paula is set there.
    /// </summary>
    public static void ResetPosition()
    {
        m_Paula.transform.position = m_InstantiatedPosition;
        m_Paula.transform.rotation = m_InstantiatedRotation;
    }
}
