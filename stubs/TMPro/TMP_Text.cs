// Stand-in for TextMesh Pro's TMP_Text, TextMeshProUGUI and TextMeshPro: the text and its font settings, no mesh.
using UnityEngine;
using UnityEngine.UI;

namespace TMPro
{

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
	}

	public class TextMeshProUGUI : TMP_Text
	{
	}

	[RequireComponent(typeof(MeshRenderer))]
	public class TextMeshPro : TMP_Text
	{
	}
}
