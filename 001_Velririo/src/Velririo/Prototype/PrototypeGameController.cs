/*
 * Scene-wide singleton holding the ball object and the teams; when it wakes it tints the first
 * team's players magenta and the second team's cyan.
 */
using UnityEngine;

namespace Velririo.Prototype
{
	public class PrototypeGameController : MonoBehaviour
	{
		private static PrototypeGameController m_instance;
		
		/// <summary>
		/// Returns the cached controller, otherwise the first one found in the scene, otherwise a
		/// new persistent GameController object that has no Ball or Teams set.
		/// </summary>
		public static PrototypeGameController Instance
		{
			get 
			{
				if(m_instance == null)
				{
					m_instance = FindObjectOfType(typeof(PrototypeGameController)) as PrototypeGameController;
					if (m_instance == null)
					{
						GameObject obj = new GameObject("GameController");
						DontDestroyOnLoad(obj);
						m_instance = obj.AddComponent<PrototypeGameController>();
					}
				}
				
				return m_instance;
			}
		}

		public GameObject Ball;
		
		public PrototypeTeam[] Teams;

		private void Awake()
		{
			// A controller created on demand has no teams to colour.
			if (Teams == null || Teams.Length < 2)
			{
				return;
			}

			// Set team colors
			foreach (PrototypeTeamPlayer player in Teams[0].PlayerList)
			{
				player.renderer.material.color = Color.magenta;
			}
			// Teams past the second are left uncoloured.
			foreach (PrototypeTeamPlayer player in Teams[1].PlayerList)
			{
				player.renderer.material.color = Color.cyan;
			}
		}

		private void Start()
		{
		}

		private void Update()
		{

		}


	}
}
