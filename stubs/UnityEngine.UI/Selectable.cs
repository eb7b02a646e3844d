// Stand-in for Unity's Selectable, Button and Toggle: interactable controls whose pointer click fires their UnityEvent.
using System;
using UnityEngine.Events;
using UnityEngine.EventSystems;

namespace UnityEngine.UI
{
	public class Selectable : UIBehaviour
	{
		[SerializeField]
		private bool m_Interactable = true;

		public bool interactable
		{
			get { return m_Interactable; }
			// This stub only stores the flag, while Unity's setter also refreshes the transition
			// visuals and deselects the object if it stops being interactable while selected.
			set { m_Interactable = value; }
		}

		public virtual bool IsInteractable()
		{
			if (!m_Interactable)
			{
				return false;
			}
			for (Transform l_Transform = transform; l_Transform != null; l_Transform = l_Transform.parent)
			{
				CanvasGroup l_Group = l_Transform.GetComponent<CanvasGroup>();
				if (l_Group != null && l_Group.enabled)
				{
					if (!l_Group.interactable)
					{
						return false;
					}
					if (l_Group.ignoreParentGroups)
					{
						break;
					}
				}
			}
			return true;
		}
	}

	public class Button : Selectable, IPointerClickHandler
	{
		[Serializable]
		public class ButtonClickedEvent : UnityEvent
		{
		}

		[SerializeField]
		private ButtonClickedEvent m_OnClick = new ButtonClickedEvent();

		public ButtonClickedEvent onClick
		{
			get { return m_OnClick; }
			set { m_OnClick = value; }
		}

		public virtual void OnPointerClick(PointerEventData eventData)
		{
			if (eventData.button != PointerEventData.InputButton.Left || !IsActive() || !IsInteractable())
			{
				return;
			}
			m_OnClick.Invoke();
		}
	}

	public class Toggle : Selectable, IPointerClickHandler
	{
		[Serializable]
		public class ToggleEvent : UnityEvent<bool>
		{
		}

		[SerializeField]
		private bool m_IsOn;
		[SerializeField]
		private ToggleEvent m_OnValueChanged = new ToggleEvent();

		public ToggleEvent onValueChanged
		{
			get { return m_OnValueChanged; }
			set { m_OnValueChanged = value; }
		}

		public bool isOn
		{
			get { return m_IsOn; }
			set
			{
				if (m_IsOn == value)
				{
					return;
				}
				m_IsOn = value;
				m_OnValueChanged.Invoke(m_IsOn);
			}
		}

		public virtual void OnPointerClick(PointerEventData eventData)
		{
			if (eventData.button != PointerEventData.InputButton.Left || !IsActive() || !IsInteractable())
			{
				return;
			}
			isOn = !isOn;
		}
	}
}
