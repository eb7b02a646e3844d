/*
 * Base for HUD notifications: an animator and the ID of its out parameter.
 */
using UnityEngine;

public class HUDNotification : MonoBehaviour
{
    public Animator m_Animator;
    [AnimatorParameter("m_Animator")]
    public int m_Out;
}
