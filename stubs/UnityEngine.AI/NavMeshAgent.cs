// Stand-in for Unity's NavMeshAgent: the agent moves straight towards its destination at its speed, no mesh.
namespace UnityEngine.AI
{

	public class NavMeshAgent : Behaviour
	{
		[SerializeField]
		private float m_Speed = 3.5f;
		[SerializeField]
		private float m_AngularSpeed = 120f;
		[SerializeField]
		private float m_Acceleration = 8f;
		[SerializeField]
		private float m_StoppingDistance;
		[SerializeField]
		private bool m_UpdatePosition = true;
		[SerializeField]
		private bool m_UpdateRotation = true;
		private bool m_HasPath;
		private Vector3 m_Destination;
		private Vector3 m_Velocity;
		private Vector3 m_NextPosition;
		private bool m_NextPositionSet;

		public float speed { get { return m_Speed; } set { m_Speed = value; } }
		public float acceleration { get { return m_Acceleration; } set { m_Acceleration = value; } }
		public bool isStopped { get; set; }
		/// <summary>
		/// Always false here; in Unity it is true while a requested path is still being computed.
		/// </summary>
		public bool pathPending { get { return false; } }
		public Vector3 velocity { get { return m_Velocity; } set { m_Velocity = value; } }
		public Vector3 steeringTarget { get { return m_HasPath ? m_Destination : Position; } }

		public Vector3 destination
		{
			get { return m_HasPath ? m_Destination : Position; }
			set { SetDestination(value); }
		}

		public float remainingDistance
		{
			get { return m_HasPath ? Vector3.Distance(Position, m_Destination) : 0f; }
		}

		/// <summary>
		/// Takes any point and always returns true here, with no NavMesh; Unity returns false when
		/// the destination cannot be requested.
		/// </summary>
		public bool SetDestination(Vector3 target)
		{
			m_Destination = target;
			m_HasPath = true;
			return true;
		}

		public void ResetPath()
		{
			m_HasPath = false;
			m_Velocity = Vector3.zero;
		}

		private Vector3 Position
		{
			get { return m_NextPositionSet ? m_NextPosition : transform.position; }
		}

		private void OnDisable()
		{
			ResetPath();
			m_NextPositionSet = false;
		}

		private void Update()
		{
			float deltaTime = Time.deltaTime;
			Vector3 position = Position;
			Vector3 toTarget = m_HasPath ? m_Destination - position : Vector3.zero;
			float distance = toTarget.magnitude;
			if (!m_HasPath || isStopped || distance <= Mathf.Max(m_StoppingDistance, 0.0001f) || deltaTime <= 0f)
			{
				m_Velocity = Vector3.MoveTowards(m_Velocity, Vector3.zero, m_Acceleration * deltaTime);
				if (!m_HasPath || distance <= Mathf.Max(m_StoppingDistance, 0.0001f))
				{
					m_Velocity = Vector3.zero;
				}
				return;
			}
			Vector3 direction = toTarget / distance;
			float currentSpeed = Mathf.MoveTowards(m_Velocity.magnitude, m_Speed, m_Acceleration * deltaTime);
			float step = Mathf.Min(currentSpeed * deltaTime, distance - m_StoppingDistance);
			m_Velocity = direction * currentSpeed;
			position += direction * Mathf.Max(step, 0f);
			if (m_UpdatePosition)
			{
				transform.position = position;
				m_NextPositionSet = false;
			}
			else
			{
				m_NextPosition = position;
				m_NextPositionSet = true;
			}
			Vector3 flat = new Vector3(direction.x, 0f, direction.z);
			if (m_UpdateRotation && flat.sqrMagnitude > 1e-6f)
			{
				transform.rotation = Quaternion.RotateTowards(transform.rotation, Quaternion.LookRotation(flat), m_AngularSpeed * deltaTime);
			}
		}
	}
}
