// Stand-in for Unity's Dropdown: options, the chosen index (clamped) shown in its caption; a click picks the next option (no pop-up list).
using System;
using System.Collections.Generic;
using UnityEngine.Events;
using UnityEngine.EventSystems;

namespace UnityEngine.UI
{
	public class Dropdown : Selectable, IPointerClickHandler
	{
		[Serializable]
		public class OptionData
		{
			[SerializeField]
			private string m_Text;
			[SerializeField]
			private Sprite m_Image;

			public OptionData()
			{
			}

			public OptionData(string text)
			{
				m_Text = text;
			}

			public string text
			{
				get { return m_Text; }
				set { m_Text = value; }
			}

			public Sprite image
			{
				get { return m_Image; }
				set { m_Image = value; }
			}
		}

		[Serializable]
		public class DropdownEvent : UnityEvent<int>
		{
		}

		[SerializeField]
		private Text m_CaptionText;
		[SerializeField]
		private int m_Value;
		[SerializeField]
		private List<OptionData> m_Options = new List<OptionData>();
		[SerializeField]
		private DropdownEvent m_OnValueChanged = new DropdownEvent();

		public Text captionText
		{
			get { return m_CaptionText; }
			set { m_CaptionText = value; RefreshShownValue(); }
		}

		public List<OptionData> options
		{
			get { return m_Options; }
			set { m_Options = value; RefreshShownValue(); }
		}

		public DropdownEvent onValueChanged
		{
			get { return m_OnValueChanged; }
			set { m_OnValueChanged = value; }
		}

		public int value
		{
			get { return m_Value; }
			set
			{
				if (value == m_Value || m_Options.Count == 0)
				{
					return;
				}
				m_Value = Mathf.Clamp(value, 0, m_Options.Count - 1);
				RefreshShownValue();
				m_OnValueChanged.Invoke(m_Value);
			}
		}

		private void Start()
		{
			RefreshShownValue();
		}

		public void RefreshShownValue()
		{
			if (m_CaptionText == null)
			{
				return;
			}
			if (m_Options.Count > 0 && m_Value >= 0 && m_Value < m_Options.Count)
			{
				m_CaptionText.text = m_Options[m_Value].text ?? string.Empty;
			}
			else
			{
				m_CaptionText.text = string.Empty;
			}
		}

		public virtual void OnPointerClick(PointerEventData eventData)
		{
			if (eventData.button != PointerEventData.InputButton.Left || !IsActive() || !IsInteractable() || m_Options.Count == 0)
			{
				return;
			}
			value = (m_Value + 1) % m_Options.Count;
		}
	}
}
