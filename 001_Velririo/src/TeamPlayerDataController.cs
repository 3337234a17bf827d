/*
 * Keeps one persistent instance that maps a game type to captain, goalkeeper and minion tuning
 * assets. Awake keeps the first instance across scene loads and removes the component from any
 * later duplicate. The static getters read from that instance, and None or any unlisted value
 * falls back to the multiplayer set.
 */
using UnityEngine;

public class TeamPlayerDataController : MonoBehaviour 
{
	public enum GameType
	{
		None,
		WebSingle,
		MobileSingle,
		Multiplayer,
	}

	[System.Serializable]
	public class TeamData
	{
		public TeamPlayerData CaptainData;
		public TeamPlayerData GoalkeeperData;
		public TeamPlayerData MinionData;
	}

	private static TeamPlayerDataController m_instance;
	public static TeamPlayerDataController Instance
	{
		// This is null until the first instance wakes, so the static getters must not run before
		// that Awake.
		get { return m_instance; }
	}

	public TeamData WebSinglePlayerData;
	public TeamData MobileSinglePlayerData;
	public TeamData MultiplayerData;

	void Awake()
	{
		if( m_instance == null )
		{
			DontDestroyOnLoad( gameObject );
			m_instance = this;
		}
		else
		{
			// Destroy(this) removes only this component, not its GameObject, so the duplicate
			// object stays in the scene.
			Destroy( this );
		}
	}

	public static TeamPlayerData GetCaptainData( GameType p_type )
	{
		switch( p_type )
		{
		case GameType.WebSingle:
			return Instance.WebSinglePlayerData.CaptainData;
		case GameType.MobileSingle:
			return Instance.MobileSinglePlayerData.CaptainData;
		case GameType.Multiplayer:
			return Instance.MultiplayerData.CaptainData;
		default:
			return Instance.MultiplayerData.CaptainData;
		}
	}

	public static TeamPlayerData GetGoalkeeperData( GameType p_type )
	{
		switch( p_type )
		{
		case GameType.WebSingle:
			return Instance.WebSinglePlayerData.GoalkeeperData;
		case GameType.MobileSingle:
			return Instance.MobileSinglePlayerData.GoalkeeperData;
		case GameType.Multiplayer:
			return Instance.MultiplayerData.GoalkeeperData;
		default:
			return Instance.MultiplayerData.GoalkeeperData;
		}
	}

	public static TeamPlayerData GetMinionData( GameType p_type )
	{
		switch( p_type )
		{
		case GameType.WebSingle:
			return Instance.WebSinglePlayerData.MinionData;
		case GameType.MobileSingle:
			return Instance.MobileSinglePlayerData.MinionData;
		case GameType.Multiplayer:
			return Instance.MultiplayerData.MinionData;
		default:
			return Instance.MultiplayerData.MinionData;
		}
	}
}
