// Stand-in for TextMesh Pro's TMP_Text, TextMeshProUGUI and TextMeshPro: the text and its font settings, no mesh.
using UnityEngine;
using UnityEngine.UI;

namespace TMPro
{
	public enum TextAlignmentOptions
	{
		TopLeft = 257,
		Top = 258,
		TopRight = 260,
		Left = 513,
		Center = 514,
		Right = 516,
		BottomLeft = 1025,
		Bottom = 1026,
		BottomRight = 1028,
		Midline = 4610,
		Justified = 520
	}

	public abstract class TMP_Text : MaskableGraphic
	{
		[SerializeField]
		protected string m_Text = string.Empty;
		[SerializeField]
		protected TMP_FontAsset m_FontAsset;
		[SerializeField]
		protected Material m_SharedMaterial;
		[SerializeField]
		protected float m_FontSize = 36f;
		[SerializeField]
		protected float m_LineSpacing;
		[SerializeField]
		protected TextAlignmentOptions m_TextAlignment = TextAlignmentOptions.TopLeft;
		[SerializeField]
		protected bool m_EnableAutoSizing;
		[SerializeField]
		protected bool m_IsRichText = true;

		public virtual string text
		{
			get { return m_Text; }
			set { m_Text = value ?? string.Empty; }
		}

		public TMP_FontAsset font
		{
			get { return m_FontAsset; }
			set { m_FontAsset = value; }
		}

		public virtual Material fontSharedMaterial
		{
			get
			{
				if (m_SharedMaterial == null)
				{
					if (m_FontAsset != null && m_FontAsset.material != null)
					{
						return m_FontAsset.material;
					}
					m_SharedMaterial = new Material();
					m_SharedMaterial.name = (m_FontAsset != null ? m_FontAsset.name : "LiberationSans SDF") + " Material";
				}
				return m_SharedMaterial;
			}
			set { m_SharedMaterial = value; }
		}

		public float fontSize
		{
			get { return m_FontSize; }
			set { m_FontSize = value; }
		}

		public float lineSpacing
		{
			get { return m_LineSpacing; }
			set { m_LineSpacing = value; }
		}

		public TextAlignmentOptions alignment
		{
			get { return m_TextAlignment; }
			set { m_TextAlignment = value; }
		}

		public bool enableAutoSizing
		{
			get { return m_EnableAutoSizing; }
			set { m_EnableAutoSizing = value; }
		}

		public bool richText
		{
			get { return m_IsRichText; }
			set { m_IsRichText = value; }
		}

		public void ForceMeshUpdate()
		{
		}
	}

	public class TextMeshProUGUI : TMP_Text
	{
	}

	[RequireComponent(typeof(MeshRenderer))]
	public class TextMeshPro : TMP_Text
	{
	}
}
