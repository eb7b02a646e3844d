// Stand-in for Unity's RectTransformUtility: screen points onto a RectTransform's plane through the canvas camera (or none).
namespace UnityEngine
{
	public static class RectTransformUtility
	{
		public static Ray ScreenPointToRay(Camera cam, Vector2 screenPos)
		{
			if (cam != null)
			{
				return cam.ScreenPointToRay(new Vector3(screenPos.x, screenPos.y, 0f));
			}
			return new Ray(new Vector3(screenPos.x, screenPos.y, -100f), Vector3.forward);
		}

		public static bool ScreenPointToWorldPointInRectangle(RectTransform rect, Vector2 screenPoint, Camera cam, out Vector3 worldPoint)
		{
			worldPoint = Vector3.zero;
			Ray l_Ray = ScreenPointToRay(cam, screenPoint);
			Vector3 l_Normal = rect.rotation * Vector3.back;
			float l_Denominator = Vector3.Dot(l_Ray.direction, l_Normal);
			if (Mathf.Abs(l_Denominator) < 1e-6f)
			{
				return false;
			}
			float l_Distance = Vector3.Dot(rect.position - l_Ray.origin, l_Normal) / l_Denominator;
			if (l_Distance < 0f)
			{
				return false;
			}
			worldPoint = l_Ray.origin + l_Ray.direction * l_Distance;
			return true;
		}

		public static bool ScreenPointToLocalPointInRectangle(RectTransform rect, Vector2 screenPoint, Camera cam, out Vector2 localPoint)
		{
			localPoint = Vector2.zero;
			Vector3 l_World;
			if (!ScreenPointToWorldPointInRectangle(rect, screenPoint, cam, out l_World))
			{
				return false;
			}
			Vector3 l_Local = rect.InverseTransformPoint(l_World);
			localPoint = new Vector2(l_Local.x, l_Local.y);
			return true;
		}

		public static Vector2 WorldToScreenPoint(Camera cam, Vector3 worldPoint)
		{
			if (cam == null)
			{
				return new Vector2(worldPoint.x, worldPoint.y);
			}
			Vector3 l_Screen = cam.WorldToScreenPoint(worldPoint);
			return new Vector2(l_Screen.x, l_Screen.y);
		}
	}
}
