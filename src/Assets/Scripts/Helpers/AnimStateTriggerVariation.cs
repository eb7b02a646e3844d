/*
 * Fires a trigger on entering the state, then skips a random number of later entries before firing
 * it again.
 */
using UnityEngine;

public class AnimStateTriggerVariation : StateMachineBehaviour
{
    [AnimatorParameter]
    public string m_TriggerName;
    [Tooltip("Inclusif value")]
    public int m_MinLoop = 0;
    [Tooltip("Inclusif value")]
    public int m_MaxLoop = 0;

    private int m_CurrentLoop = 0;

    public override void OnStateEnter(Animator i_Animator, AnimatorStateInfo i_StateInfo, int i_LayerIndex)
    {
        if (m_CurrentLoop <= 0)
        {
            i_Animator.SetTrigger(m_TriggerName);
            // The int Random.Range excludes its max, hence the +1: with min 1 and max 2, either 1
            // or 2 later entries are skipped.
            m_CurrentLoop = Random.Range(m_MinLoop, m_MaxLoop + 1);
        }
        else
        {
            m_CurrentLoop--;
        }
    }
}
