using UnityEngine;
using System.Collections.Generic;

public class AnimStateStart : StateMachineBehaviour
{
    public float m_MinStart = 0f;
    public float m_MaxStart = 1f;

    // hack for filter when animation played many times
    private List<string> m_Animators = new List<string>();

    public override void OnStateEnter(Animator i_Animator, AnimatorStateInfo i_StateInfo, int i_LayerIndex)
    {
        // hack dirty for filter when animation played many times
        if(!m_Animators.Contains(i_Animator.name))
        {
            m_Animators.Add(i_Animator.name);

            float randStartTime = Random.Range(m_MinStart, m_MaxStart);
            i_Animator.Play(i_StateInfo.fullPathHash, i_LayerIndex, randStartTime);
        }
    }
}
