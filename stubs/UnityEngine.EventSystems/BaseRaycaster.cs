// Stand-in for Unity's BaseRaycaster and PhysicsRaycaster: what lies under a screen point, UI first, then colliders by distance.
using System.Collections.Generic;

namespace UnityEngine.EventSystems
{
	public abstract class BaseRaycaster : UIBehaviour
	{
		public abstract void Raycast(PointerEventData eventData, List<RaycastResult> resultAppendList);

		public abstract Camera eventCamera { get; }

		internal virtual int SortPriority
		{
			get { return 0; }
		}
	}

	public class PhysicsRaycaster : BaseRaycaster
	{
		[SerializeField]
		protected LayerMask m_EventMask = -1;

		public LayerMask eventMask
		{
			get { return m_EventMask; }
			set { m_EventMask = value; }
		}

		public override Camera eventCamera
		{
			// With no Camera on the same object this gives null, and Raycast adds nothing; Unity's
			// PhysicsRaycaster falls back to Camera.main.
			get { return GetComponent<Camera>(); }
		}

		internal override int SortPriority
		{
			get { return 1; }
		}

		public override void Raycast(PointerEventData eventData, List<RaycastResult> resultAppendList)
		{
			Camera l_Camera = eventCamera;
			if (l_Camera == null)
			{
				return;
			}
			Ray l_Ray = l_Camera.ScreenPointToRay(new Vector3(eventData.position.x, eventData.position.y, 0f));
			float l_Distance = l_Camera.farClipPlane - l_Camera.nearClipPlane;
			RaycastHit[] l_Hits = Physics.RaycastAll(l_Ray, l_Distance, l_Camera.cullingMask & (int)m_EventMask);
			System.Array.Sort(l_Hits, (a, b) => a.distance.CompareTo(b.distance));
			foreach (RaycastHit l_Hit in l_Hits)
			{
				RaycastResult l_Result = new RaycastResult();
				l_Result.gameObject = l_Hit.collider.gameObject;
				l_Result.module = this;
				l_Result.distance = l_Hit.distance;
				l_Result.worldPosition = l_Hit.point;
				l_Result.worldNormal = l_Hit.normal;
				l_Result.screenPosition = eventData.position;
				l_Result.index = resultAppendList.Count;
				resultAppendList.Add(l_Result);
			}
		}
	}
}
