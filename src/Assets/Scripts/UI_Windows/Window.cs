using System.Collections;
using UnityEngine;
using DaltaZo;

namespace ZenviTro
{
	// Base of every window and popup that WindowManager stacks under its root canvas.
	// Closing: the out step (Animator trigger or legacy clip named after m_AnimOut, when the prefab sets one),
	// then WindowClosed(), then WindowManager.FinalizeRemoveWindow(this), then Destroy.
	public class Window : MonoBehaviour
	{
		[Header("Window")]
		public int m_Layer = 0;							// sorting layer in WindowManager: windows below popups
		public bool m_CloseOnBackButton = false;		// popups that the back key simply closes
		public EnumAnimsWindow.IN m_AnimIn = EnumAnimsWindow.IN.None;
		public EnumAnimsWindow.OUT m_AnimOut = EnumAnimsWindow.OUT.None;

		private Animator m_WindowAnimator;
		private Animation m_WindowAnimation;
		private bool m_Closing = false;
		private bool m_Closed = false;

		protected virtual void Awake()
		{
			m_WindowAnimator = GetComponent<Animator>();
			m_WindowAnimation = GetComponent<Animation>();

			if (m_AnimIn != EnumAnimsWindow.IN.None)
			{
				if (m_WindowAnimator != null)
				{
					m_WindowAnimator.SetTrigger(m_AnimIn.ToString());
				}
				else if (m_WindowAnimation != null && m_WindowAnimation[m_AnimIn.ToString()] != null)
				{
					m_WindowAnimation.Play(m_AnimIn.ToString());
				}
			}
		}

		protected virtual void Update()
		{
		}

		public int GetLayer()
		{
			return m_Layer;
		}

		public virtual bool OnBackButton()
		{
			if (m_CloseOnBackButton && !m_Closing)
			{
				Close(false);
				return true;
			}

			return false;
		}

		// i_Immediate: skip the out step (WindowManager.RemoveWindow takes a window away at once);
		// false: the window closes itself and plays its out animation first.
		public void Close(bool i_Immediate)
		{
			if (m_Closed || (m_Closing && !i_Immediate))
			{
				return;
			}

			m_Closing = true;

			if (!i_Immediate && m_AnimOut != EnumAnimsWindow.OUT.None && gameObject.activeInHierarchy
				&& (m_WindowAnimator != null || m_WindowAnimation != null))
			{
				StartCoroutine(CloseAfterOutStep(m_AnimOut.ToString()));
			}
			else
			{
				FinishClose();
			}
		}

		protected virtual void WindowClosed()
		{
		}

		private IEnumerator CloseAfterOutStep(string i_Anim)
		{
			if (m_WindowAnimator != null)
			{
				m_WindowAnimator.SetTrigger(i_Anim);
				yield return null;

				// While the transition runs the out state is the next one, afterwards the current one.
				AnimatorStateInfo l_Info = m_WindowAnimator.GetNextAnimatorStateInfo(0);
				if (l_Info.length <= 0)
				{
					l_Info = m_WindowAnimator.GetCurrentAnimatorStateInfo(0);
				}
				yield return new WaitForSeconds(l_Info.length);
			}
			else if (m_WindowAnimation[i_Anim] != null)
			{
				m_WindowAnimation.Play(i_Anim);
				yield return new WaitForSeconds(m_WindowAnimation[i_Anim].clip.length);
			}

			FinishClose();
		}

		private void FinishClose()
		{
			if (m_Closed)
			{
				return;
			}

			m_Closed = true;
			WindowClosed();

			if (Singleton<WindowManager>.Exists())
			{
				Singleton<WindowManager>.Instance.FinalizeRemoveWindow(this);
			}

			Destroy(gameObject);
		}
	}
}
