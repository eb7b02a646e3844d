// Stand-in for Unity's Graphic, MaskableGraphic, Image and Text: what a UI element shows (colour, sprite, text), no drawing.
using UnityEngine.EventSystems;

namespace UnityEngine.UI
{
	[RequireComponent(typeof(RectTransform))]
	public abstract class Graphic : UIBehaviour
	{
		private static Material s_DefaultMaterial;

		[SerializeField]
		protected Material m_Material;
		[SerializeField]
		private Color m_Color = Color.white;
		[SerializeField]
		private bool m_RaycastTarget = true;

		public static Material defaultGraphicMaterial
		{
			get
			{
				if (s_DefaultMaterial == null)
				{
					s_DefaultMaterial = new Material();
					s_DefaultMaterial.name = "Default UI Material";
				}
				return s_DefaultMaterial;
			}
		}

		/// <summary>
		/// This setter only stores the colour. Unity's setter also marks the graphic's vertices
		/// dirty when the value changes.
		/// </summary>
		public virtual Color color
		{
			get { return m_Color; }
			set { m_Color = value; }
		}

		public virtual bool raycastTarget
		{
			get { return m_RaycastTarget; }
			set { m_RaycastTarget = value; }
		}

		public virtual Material material
		{
			get { return m_Material != null ? m_Material : defaultGraphicMaterial; }
			set { m_Material = value; }
		}

		public RectTransform rectTransform
		{
			get { return transform as RectTransform; }
		}

		public Canvas canvas
		{
			get { return GetComponentInParent<Canvas>(); }
		}

		internal static void ResetStatics()
		{
			s_DefaultMaterial = null;
		}
	}

	public abstract class MaskableGraphic : Graphic
	{
	}

	public class Image : MaskableGraphic
	{
		/// <summary>
		/// Only Simple exists here. Unity's Image.Type also has Sliced, Tiled and Filled.
		/// </summary>
		public enum Type
		{
			Simple
		}

		[SerializeField]
		private Sprite m_Sprite;
		[SerializeField]
		private Type m_Type = Type.Simple;

		public Sprite sprite
		{
			get { return m_Sprite; }
			set { m_Sprite = value; }
		}

		public Type type
		{
			get { return m_Type; }
			set { m_Type = value; }
		}
	}

	public class Text : MaskableGraphic
	{
		[SerializeField]
		protected string m_Text = string.Empty;
		[SerializeField]
		private Font m_Font;
		[SerializeField]
		private int m_FontSize = 14;

		public virtual string text
		{
			get { return m_Text; }
			set { m_Text = value ?? string.Empty; }
		}

		public Font font
		{
			get { return m_Font; }
			set { m_Font = value; }
		}

		public int fontSize
		{
			get { return m_FontSize; }
			set { m_FontSize = value; }
		}
	}
}
