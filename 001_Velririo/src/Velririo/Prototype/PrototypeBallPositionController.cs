/*
 * Moves its object over the XZ plane with the arrow keys at 10 units per second, publishes the
 * result as BallPosition for the AI, and keeps GameCamera above it.
 */
using UnityEngine;

namespace Velririo.Prototype
{
	public class PrototypeBallPositionController : MonoBehaviour
	{

		public Vector3 BallPosition;
		public GameObject GameCamera;

		private float m_ballSpeed = 10.0f;

		private void Awake()
		{
		}

		private void Start()
		{
		}

		private void Update()
		{
			Vector3 arrowPos = transform.position;
			if (Input.GetKey(KeyCode.UpArrow))
			{
				arrowPos.z += m_ballSpeed * Time.deltaTime;
			}
			// Opposite keys held together cancel out.
			if (Input.GetKey(KeyCode.DownArrow))
			{
				arrowPos.z -= m_ballSpeed * Time.deltaTime;
			}
			if (Input.GetKey(KeyCode.RightArrow))
			{
				arrowPos.x += m_ballSpeed * Time.deltaTime;
			}
			if (Input.GetKey(KeyCode.LeftArrow))
			{
				arrowPos.x -= m_ballSpeed * Time.deltaTime;
			}

			transform.position = arrowPos;

			BallPosition = arrowPos;

			// Only the camera copy is raised to height 5; the ball and BallPosition keep their own
			// y.
			arrowPos.y = 5;
			GameCamera.transform.position = arrowPos;
		}

	}
}
