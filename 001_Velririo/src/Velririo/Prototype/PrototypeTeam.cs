/*
 * Holds a team's players, links itself and its opponent into the AI controller on the same object,
 * and each frame marks itself attacking if any player holds the ball, defending otherwise.
 */
using UnityEngine;

namespace Velririo.Prototype
{
	public class PrototypeTeam : MonoBehaviour
	{

		public PrototypeTeamPlayer[] PlayerList;
		public PrototypeTeam OpposingTeam;
		
		private PrototypeTeamState m_teamState;
		public PrototypeTeamState TeamState
		{
			get { return m_teamState; }
		}

		private PrototypeAiController m_aiController;

		private void Awake()
		{
			// AI
			m_aiController = GetComponent<PrototypeAiController>();
			// This needs a PrototypeAiController on the same GameObject.
			m_aiController.MyTeam = this;
			m_aiController.OtherTeam = OpposingTeam;

		}

		private void Start()
		{
			foreach (PrototypeTeamPlayer player in PlayerList)
			{
				player.Team = this;
			}

		}

		private void Update()
		{

			// State is rebuilt from scratch every frame, so NONE and KICKOFF are never set here.
			m_teamState = PrototypeTeamState.DEFENDING;
			foreach (PrototypeTeamPlayer player in PlayerList)
			{
				if (player.HasBall)
				{
					m_teamState = PrototypeTeamState.ATTACKING;
				}
			}
		}
	}
}
