/*
 * Sets a random Animator speed while the state is active and puts back the speed seen on entry
 * when the state exits.
 */
using UnityEngine;

public class AnimStateSpeed : StateMachineBehaviour
{
    public float m_MinSpeed = 0.95f;
    public float m_MaxSpeed = 1.05f;

    /// <summary>
    /// Saved on entry and written back on exit.
    /// </summary>
    private float m_PrevSpeed;

    public override void OnStateEnter(Animator i_Animator, AnimatorStateInfo i_StateInfo, int i_LayerIndex)
    {
        m_PrevSpeed = i_Animator.speed;

        // adjust speed
        float randSpeed = Random.Range(m_MinSpeed, m_MaxSpeed);
        i_Animator.speed = randSpeed;
    }

    public override void OnStateExit(Animator i_Animator, AnimatorStateInfo i_StateInfo, int i_LayerIndex)
    {
        // restore original speed
        i_Animator.speed = m_PrevSpeed;
    }
}
