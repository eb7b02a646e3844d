// Stand-in for Unity's Transform: the hierarchy, local TRS and world values computed through the parents.
using System;
using System.Collections;
using System.Collections.Generic;

namespace UnityEngine
{
	public class Transform : Component, IEnumerable
	{
		private Transform m_Parent;
		internal List<Transform> Children = new List<Transform>();
		private Vector3 m_LocalPosition = Vector3.zero;
		private Quaternion m_LocalRotation = Quaternion.identity;
		private Vector3 m_LocalScale = Vector3.one;

		public bool hasChanged { get; set; } = true;

		public Transform parent
		{
			get { return m_Parent; }
			set { SetParent(value, true); }
		}

		public Transform root
		{
			get
			{
				Transform current = this;
				while (current.m_Parent != null)
				{
					current = current.m_Parent;
				}
				return current;
			}
		}

		public int childCount
		{
			get { return Children.Count; }
		}

		public Vector3 localPosition
		{
			get { return m_LocalPosition; }
			set
			{
				m_LocalPosition = value;
				hasChanged = true;
			}
		}

		public Quaternion localRotation
		{
			get { return m_LocalRotation; }
			set
			{
				m_LocalRotation = Quaternion.Normalize(value);
				hasChanged = true;
			}
		}

		public Vector3 localScale
		{
			get { return m_LocalScale; }
			set
			{
				m_LocalScale = value;
				hasChanged = true;
			}
		}

		public Vector3 localEulerAngles
		{
			get { return m_LocalRotation.eulerAngles; }
			set { localRotation = Quaternion.Euler(value); }
		}

		public Vector3 position
		{
			get { return m_Parent == null ? m_LocalPosition : m_Parent.TransformPoint(m_LocalPosition); }
			set { localPosition = m_Parent == null ? value : m_Parent.InverseTransformPoint(value); }
		}

		public Quaternion rotation
		{
			get { return m_Parent == null ? m_LocalRotation : m_Parent.rotation * m_LocalRotation; }
			set { localRotation = m_Parent == null ? value : Quaternion.Inverse(m_Parent.rotation) * value; }
		}

		public Vector3 eulerAngles
		{
			get { return rotation.eulerAngles; }
			set { rotation = Quaternion.Euler(value); }
		}

		/// <summary>
		/// This stub multiplies the local scales and ignores rotations; Unity derives lossyScale
		/// from the world matrix, so the two differ under a rotated, non-uniformly scaled parent.
		/// </summary>
		public Vector3 lossyScale
		{
			get { return m_Parent == null ? m_LocalScale : Vector3.Scale(m_Parent.lossyScale, m_LocalScale); }
		}

		public Vector3 forward
		{
			get { return rotation * Vector3.forward; }
			set { rotation = Quaternion.LookRotation(value); }
		}

		public Vector3 right
		{
			get { return rotation * Vector3.right; }
			set { rotation = Quaternion.FromToRotation(Vector3.right, value); }
		}

		public Vector3 up
		{
			get { return rotation * Vector3.up; }
			set { rotation = Quaternion.FromToRotation(Vector3.up, value); }
		}

		public Matrix4x4 localToWorldMatrix
		{
			get
			{
				Matrix4x4 local = Matrix4x4.TRS(m_LocalPosition, m_LocalRotation, m_LocalScale);
				return m_Parent == null ? local : m_Parent.localToWorldMatrix * local;
			}
		}

		public Matrix4x4 worldToLocalMatrix
		{
			get { return localToWorldMatrix.inverse; }
		}

		public void SetParent(Transform p)
		{
			SetParent(p, true);
		}

		public void SetParent(Transform parent, bool worldPositionStays)
		{
			if (parent == m_Parent)
			{
				return;
			}
			for (Transform current = parent; current != null; current = current.m_Parent)
			{
				if (current == this)
				{
					Debug.LogError("Cannot make " + name + " a child of itself or of one of its children");
					return;
				}
			}
			Vector3 worldPosition = position;
			Quaternion worldRotation = rotation;
			Vector3 worldScale = lossyScale;
			bool wasActive = gameObject.activeInHierarchy;
			if (m_Parent != null)
			{
				m_Parent.Children.Remove(this);
			}
			m_Parent = parent;
			if (parent != null)
			{
				parent.Children.Add(this);
			}
			if (worldPositionStays)
			{
				position = worldPosition;
				rotation = worldRotation;
				Vector3 parentScale = parent == null ? Vector3.one : parent.lossyScale;
				localScale = new Vector3(Divide(worldScale.x, parentScale.x), Divide(worldScale.y, parentScale.y), Divide(worldScale.z, parentScale.z));
			}
			hasChanged = true;
			if (wasActive != gameObject.activeInHierarchy)
			{
				Host.Sync(gameObject);
			}
		}

		private static float Divide(float i_Value, float i_By)
		{
			return i_By == 0f ? i_Value : i_Value / i_By;
		}

		public Transform GetChild(int index)
		{
			if (index < 0 || index >= Children.Count)
			{
				throw new UnityException("Transform child out of bounds");
			}
			return Children[index];
		}

		public Transform Find(string n)
		{
			Transform current = this;
			foreach (string part in n.Split('/'))
			{
				Transform next = null;
				foreach (Transform child in current.Children)
				{
					if (child.name == part)
					{
						next = child;
						break;
					}
				}
				if (next == null)
				{
					return null;
				}
				current = next;
			}
			return current;
		}

		public Transform FindChild(string n)
		{
			return Find(n);
		}

		public void SetSiblingIndex(int index)
		{
			// This stub leaves a root transform as it is; Unity reorders it among the scene's root
			// objects.
			if (m_Parent == null)
			{
				return;
			}
			m_Parent.Children.Remove(this);
			m_Parent.Children.Insert(Math.Max(0, Math.Min(index, m_Parent.Children.Count)), this);
		}

		public bool IsChildOf(Transform parent)
		{
			for (Transform current = this; current != null; current = current.m_Parent)
			{
				if (current == parent)
				{
					return true;
				}
			}
			return false;
		}

		public Vector3 TransformPoint(Vector3 position)
		{
			Vector3 result = m_LocalRotation * Vector3.Scale(m_LocalScale, position) + m_LocalPosition;
			return m_Parent == null ? result : m_Parent.TransformPoint(result);
		}

		public Vector3 TransformPoint(float x, float y, float z)
		{
			return TransformPoint(new Vector3(x, y, z));
		}

		public Vector3 InverseTransformPoint(Vector3 position)
		{
			Vector3 local = m_Parent == null ? position : m_Parent.InverseTransformPoint(position);
			return InverseScale(Quaternion.Inverse(m_LocalRotation) * (local - m_LocalPosition));
		}

		public Vector3 TransformDirection(Vector3 direction)
		{
			return rotation * direction;
		}

		public Vector3 TransformDirection(float x, float y, float z)
		{
			return TransformDirection(new Vector3(x, y, z));
		}

		public Vector3 InverseTransformDirection(Vector3 direction)
		{
			return Quaternion.Inverse(rotation) * direction;
		}

		private Vector3 InverseScale(Vector3 i_Value)
		{
			return new Vector3(Divide(i_Value.x, m_LocalScale.x), Divide(i_Value.y, m_LocalScale.y), Divide(i_Value.z, m_LocalScale.z));
		}

		public void Translate(Vector3 translation)
		{
			Translate(translation, Space.Self);
		}

		public void Translate(Vector3 translation, Space relativeTo)
		{
			position += relativeTo == Space.World ? translation : TransformDirection(translation);
		}

		public void Translate(float x, float y, float z, Space relativeTo = Space.Self)
		{
			Translate(new Vector3(x, y, z), relativeTo);
		}

		public void Translate(Vector3 translation, Transform relativeTo)
		{
			position += relativeTo == null ? translation : relativeTo.TransformDirection(translation);
		}

		public void RotateAround(Vector3 point, Vector3 axis, float angle)
		{
			Quaternion turn = Quaternion.AngleAxis(angle, axis);
			position = point + turn * (position - point);
			rotation = turn * rotation;
		}

		public IEnumerator GetEnumerator()
		{
			return Children.ToArray().GetEnumerator();
		}

		// RectTransform replacing this Transform in place (AddComponent<RectTransform>).
		internal void TakeOver(Transform i_Old)
		{
			m_LocalPosition = i_Old.m_LocalPosition;
			m_LocalRotation = i_Old.m_LocalRotation;
			m_LocalScale = i_Old.m_LocalScale;
			m_Parent = i_Old.m_Parent;
			if (m_Parent != null)
			{
				int index = m_Parent.Children.IndexOf(i_Old);
				m_Parent.Children[index] = this;
			}
			Children = i_Old.Children;
			foreach (Transform child in Children)
			{
				child.m_Parent = this;
			}
			i_Old.Children = new List<Transform>();
			i_Old.m_Parent = null;
		}
	}
}
