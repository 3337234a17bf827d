// The host's part for the Velririo.Prototype scene: it creates the scene's objects (camera, grid view,
// ball, the two prototype teams with their AI, the game controller) and fills their inspector fields.
using UnityEngine;
using Velririo.Prototype;

namespace Host
{
	public static class PrototypeScene
	{
		public const string Name = "prototype";
		public const int PlayersPerTeam = 4;

		/// <summary>
		/// Every object that gets a component is created inactive, so its components do not run
		/// Awake or OnEnable until all fields and cross-references are set; the final loop then
		/// activates them with the game controller last.
		/// </summary>
		public static void Build()
		{
			GameObject camera = new GameObject("Main Camera");
			// The MainCamera tag is what lets Camera.main find this camera.
			camera.tag = "MainCamera";
			camera.AddComponent<Camera>();

			// The grid view stays active with no components; it only serves as the drawer's parent
			// object.
			GameObject gridView = new GameObject("GridView");
			GameObject drawer = Inactive("FieldGridDrawer");
			drawer.AddComponent<PrototypeFieldGridDrawer>().GridViewParent = gridView;

			GameObject ball = Inactive("Ball");
			ball.transform.position = new Vector3(30f, 0f, 15f);
			ball.AddComponent<PrototypeBallPositionController>().GameCamera = camera;

			PrototypeTeam left = Team("TeamA", false, 5f);
			PrototypeTeam right = Team("TeamB", true, 35f);
			// Each team points at the other, so both must exist before either link is set.
			left.OpposingTeam = right;
			right.OpposingTeam = left;

			GameObject controller = Inactive("GameController");
			PrototypeGameController game = controller.AddComponent<PrototypeGameController>();
			game.Ball = ball;
			game.Teams = new PrototypeTeam[] { left, right };

			foreach (GameObject go in new GameObject[] { drawer, ball, left.gameObject, right.gameObject, controller })
			{
				go.SetActive(true);
			}
		}

		private static GameObject Inactive(string p_name)
		{
			GameObject go = new GameObject(p_name);
			go.SetActive(false);
			return go;
		}

		private static PrototypeTeam Team(string p_name, bool p_rightSide, float p_startX)
		{
			GameObject go = Inactive(p_name);
			go.AddComponent<PrototypeAiController>().RightSide = p_rightSide;
			PrototypeTeam team = go.AddComponent<PrototypeTeam>();
			team.PlayerList = new PrototypeTeamPlayer[PlayersPerTeam];
			for (int i = 0; i < PlayersPerTeam; i++)
			{
				GameObject player = new GameObject(p_name + "_player" + i);
				player.AddComponent<MeshRenderer>();
				player.transform.parent = go.transform;
				// Players alternate between two columns and step 7 along z; for TeamA (startX 5)
				// they sit at local (5,0,5), (10,0,12), (5,0,19), (10,0,26).
				player.transform.localPosition = new Vector3(p_startX + 5f * (i % 2), 0f, 5f + 7f * i);
				team.PlayerList[i] = player.AddComponent<PrototypeTeamPlayer>();
			}
			return team;
		}
	}
}
