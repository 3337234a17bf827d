/*
 * Moves a player toward the last target given to MoveTo at 5 units per second in local space, and
 * stops while it holds the ball or once within 0.1 of the target.
 */
using UnityEngine;

namespace Velririo.Prototype
{
	public class PrototypeTeamPlayer : MonoBehaviour
	{

		private float Speed = 5.0f;

		private PrototypeTeam m_team;
		public PrototypeTeam Team
		{
			get { return m_team; }
			set { m_team = value; }
		}

		private PrototypeFieldGrid m_grid;
		public PrototypeFieldGrid Grid
		{
			get { return m_grid; }
			set { m_grid = value; }
		}

		private bool m_hasBall;
		public bool HasBall
		{
			get { return m_hasBall; }
		}

		/// <summary>
		/// ContextMenu lets ball possession be toggled from the inspector.
		/// </summary>
		[ContextMenu("Receive Ball")]
		public void ReceiveBall()
		{
			m_hasBall = true;
		}
		[ContextMenu("Lose Ball")]
		public void LoseBall()
		{
			m_hasBall = false;
		}

		private Vector3 m_movePosition;
		public Vector3 MovePosition
		{
			get { return m_movePosition; }
		}

		public void MoveTo(Vector3 p_position)
		{
			// Only stores the target; Update does the moving, and before the first call the target
			// is the zero vector.
			m_movePosition = p_position;
		}

		private void Awake()
		{
		}

		private void Start()
		{
		}

		private void Update()
		{

			// At 60 frames per second one step is about 0.083, under the 0.1 stop radius, so the
			// player settles on the target.
			if (m_hasBall || Vector3.Distance(m_movePosition, transform.localPosition) < 0.1f)
			{
				return;
			}

			Vector3 direction = (m_movePosition - transform.localPosition).normalized;
			
			transform.localPosition += direction * Speed * Time.deltaTime;
		}
	}
}
