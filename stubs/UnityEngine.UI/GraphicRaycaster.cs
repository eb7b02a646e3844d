// Stand-in for Unity's GraphicRaycaster: the canvas' raycaster; its hit is the UI object the host names, when it lies under this canvas.
using System.Collections.Generic;
using UnityEngine.EventSystems;

namespace UnityEngine.UI
{
	public class GraphicRaycaster : BaseRaycaster
	{
		public override Camera eventCamera
		{
			get
			{
				Canvas l_Canvas = GetComponent<Canvas>();
				if (l_Canvas == null)
				{
					l_Canvas = GetComponentInParent<Canvas>();
				}
				if (l_Canvas == null || l_Canvas.renderMode == RenderMode.ScreenSpaceOverlay)
				{
					return null;
				}
				return l_Canvas.worldCamera;
			}
		}

		public override void Raycast(PointerEventData eventData, List<RaycastResult> resultAppendList)
		{
			GameObject l_Target = EventSystem.ResolveUITarget(EventSystem.UITarget);
			if (l_Target == null || l_Target.GetComponentInParent<GraphicRaycaster>() != this)
			{
				return;
			}
			RaycastResult l_Result = EventSystem.MakeResult(l_Target, eventData, false);
			l_Result.index = resultAppendList.Count;
			resultAppendList.Add(l_Result);
		}
	}
}
