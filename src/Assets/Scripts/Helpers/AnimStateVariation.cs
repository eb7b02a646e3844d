/*
 * Sets the named Animator float to a random whole number each time the state is entered.
 */
using UnityEngine;

public class AnimStateVariation : StateMachineBehaviour
{
    [AnimatorParameter]
    public string m_BlendName;
    [Tooltip("Inclusif value")]
    public int m_MinBlend = 0;
    [Tooltip("Inclusif value")]
    public int m_MaxBlend = 0;

    void Reset()
    {
        // do nothing
    }

    public override void OnStateEnter(Animator i_Animator, AnimatorStateInfo i_StateInfo, int i_LayerIndex)
    {
        // The +1 makes the max inclusive: with min 0 and max 2, this gives 0, 1 or 2.
        int blend = Random.Range(m_MinBlend, m_MaxBlend + 1);
        i_Animator.SetFloat(m_BlendName, blend);
    }
}
