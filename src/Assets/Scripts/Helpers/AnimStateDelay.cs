/*
 * On state entry, pauses the whole Animator for a random number of seconds and then restores its
 * earlier speed, using a coroutine run on a MonoBehaviour of the same object.
 */
using UnityEngine;
using System.Collections;

public class AnimStateDelay : StateMachineBehaviour
{
    public float m_MinDelay = 0.5f;
    public float m_MaxDelay = 1f;

    public override void OnStateEnter(Animator i_Animator, AnimatorStateInfo i_StateInfo, int i_LayerIndex)
    {
        MonoBehaviour monoBehaviour = i_Animator.GetComponent<MonoBehaviour>();
        float delay = Random.Range(m_MinDelay, m_MaxDelay);

        monoBehaviour.StartCoroutine(Delay(i_Animator, delay));
    }

    IEnumerator Delay(Animator i_Animator, float i_Delay)
    {
        // delay (stop speed)
        float prevSpeed = i_Animator.speed;
        // Speed 0 pauses every layer of this Animator, not only this state.
        i_Animator.speed = 0.0f;

        yield return new WaitForSeconds(i_Delay);

        // restore original speed
        i_Animator.speed = prevSpeed;
    }
}
