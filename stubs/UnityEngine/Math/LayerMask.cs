// Stand-in for Unity's LayerMask: a bit mask of layers, with the project's named layer table.
using System;
using System.Collections.Generic;

namespace UnityEngine
{
	[Serializable]
	public struct LayerMask
	{
		private static readonly string[] s_LayerNames = BuildLayerNames();

		[SerializeField] private int m_Mask;

		public int value
		{
			get { return m_Mask; }
			set { m_Mask = value; }
		}

		public static implicit operator int(LayerMask mask)
		{
			return mask.m_Mask;
		}

		public static implicit operator LayerMask(int intVal)
		{
			LayerMask l_Mask = new LayerMask();
			l_Mask.m_Mask = intVal;
			return l_Mask;
		}

		/// <summary>
		/// Names are fixed here; Unity reads them from the project's Tags and Layers settings.
		/// </summary>
		private static string[] BuildLayerNames()
		{
			string[] l_Names = new string[32];
			l_Names[0] = "Default";
			l_Names[1] = "TransparentFX";
			l_Names[2] = "Ignore Raycast";
			l_Names[4] = "Water";
			l_Names[5] = "UI";
			l_Names[8] = "RenderOverUI";
			l_Names[9] = "FashionEquipment";
			l_Names[10] = "Horse";
			l_Names[11] = "Decoration";
			l_Names[12] = "Ground";
			l_Names[13] = "Obstacle";
			l_Names[14] = "Track";
			return l_Names;
		}

		public static int NameToLayer(string layerName)
		{
			if (layerName == null)
			{
				return -1;
			}
			for (int i = 0; i < s_LayerNames.Length; i++)
			{
				if (s_LayerNames[i] == layerName)
				{
					return i;
				}
			}
			return -1;
		}

		public static int GetMask(params string[] layerNames)
		{
			int l_Mask = 0;
			// Null layerNames fails here with NullReferenceException; Unity throws
			// ArgumentNullException.
			foreach (string l_Name in layerNames)
			{
				int l_Layer = NameToLayer(l_Name);
				if (l_Layer != -1)
				{
					l_Mask |= 1 << l_Layer;
				}
			}
			return l_Mask;
		}
	}
}
