/*
 * Extension overloads let an Animation play, queue or cross-fade a clip given as an AnimationClip
 * object. Each one forwards the clip's name to the matching string-based Animation method.
 */
using UnityEngine;

public static class AnimationExtensions
{
    public static void Play(this Animation i_Animation, AnimationClip i_AnimationClip)
    {
        // A null component or clip turns the call into a no-op instead of throwing.
        if(i_Animation != null && i_AnimationClip != null)
        {
            i_Animation.Play(i_AnimationClip.name);
        }
    }


    public static void PlayQueued(this Animation i_Animation, AnimationClip i_AnimationClip)
    {
        if(i_Animation != null && i_AnimationClip != null)
        {
            i_Animation.PlayQueued(i_AnimationClip.name);
        }
    }

    public static void CrossFade(this Animation i_Animation, AnimationClip i_AnimationClip, float i_FadeLength)
    {
        if (i_Animation != null && i_AnimationClip != null)
        {
            i_Animation.CrossFade(i_AnimationClip.name, i_FadeLength);
        }
    }
    
}
