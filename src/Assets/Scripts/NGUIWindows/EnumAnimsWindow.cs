/*
 * Names the window intro and outro animation kinds, with None as -1.
 */
using UnityEngine;

namespace DaltaZo
{
	public class EnumAnimsWindow
	{
		public enum IN
		{
			None = -1,
			WindowIN = 0,
			PopupIN,
			MainMenuIN,
		};
		
		public enum OUT
		{			
			None = -1,
			WindowOUT = 0,
			PopupOUT,
			MainMenuOUT,
		};
	}
}
