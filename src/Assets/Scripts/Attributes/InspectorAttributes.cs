/*
 * Attributes that carry settings for how the editor draws marked fields. Each one only stores its
 * constructor arguments in public fields for whatever reads it, and has no behaviour of its own.
 * Those without fields act purely as markers.
 */
using System;
using UnityEngine;

// The game's own inspector attributes: they only guide the editor, the values they mark are plain fields.
public class AnimatorParameterAttribute : PropertyAttribute
{
	/// <summary>
	/// Stays null when the parameterless constructor is used.
	/// </summary>
	public string m_AnimatorField;

	public AnimatorParameterAttribute()
	{
	}

	public AnimatorParameterAttribute(string i_AnimatorField)
	{
		m_AnimatorField = i_AnimatorField;
	}
}

public class FollowEnumAttribute : PropertyAttribute
{
	public Type m_EnumType;
	public int m_Offset;

	public FollowEnumAttribute(Type i_EnumType, int i_Offset)
	{
		m_EnumType = i_EnumType;
		m_Offset = i_Offset;
	}
}

public class EnumFlagsAttribute : PropertyAttribute
{
}

public class SortingLayerAttribute : PropertyAttribute
{
}

/// <summary>
/// Limited to methods, unlike the property attributes above, which Unity applies to serialized
/// fields.
/// </summary>
[AttributeUsage(AttributeTargets.Method)]
public class InspectorMethodAttribute : Attribute
{
}

namespace RenneVan
{
	public class EnumAttribute : PropertyAttribute
	{
		public Type m_EnumType;
		public bool m_AllowNone;
		public string m_Prefix;

		/// <summary>
		/// All three settings are fixed at construction; the fields are public, so a reader can
		/// still see them changed.
		/// </summary>
		public EnumAttribute(Type i_EnumType, bool i_AllowNone, string i_Prefix)
		{
			m_EnumType = i_EnumType;
			m_AllowNone = i_AllowNone;
			m_Prefix = i_Prefix;
		}
	}
}
