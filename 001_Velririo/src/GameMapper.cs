/*
 * Persistent singleton that turns the inspector-filled definition lists into enum-keyed
 * dictionaries in Awake and builds Resources paths from enum names. It uses them to load character
 * prefabs, cutscenes, goal textures, lightmaps, stadium assets and voice clips. The goal-texture
 * methods read GameFlowController's teams and side to choose each goal's texture. Most loaders
 * return an instantiated copy of the asset, while lightmaps and stadium music are returned as
 * loaded.
 */
using UnityEngine;
using System;
using System.Collections.Generic;

public class GameMapper : MonoBehaviour
{
#region Enums
	public static GameMapper Instance;

	[Serializable]
	public class TeamDefinition
	{
		public TeamName Team;
		public CharacterName CaptainA;
		public CharacterName CaptainB;

		public float Speed;
		public float Shooting;
		public float Passing;
		public float Tackle;
	}

	[Serializable]
	public class CountryDefinition
	{
		public CountryName Country;
		public Color FGColor;
		public Color BGColor;		
	}

	[Serializable]
	public class CupDefinition
	{
		public TeamName MyTeam;
		public List<TeamName> Matches;
	}

	[Serializable]
	public class StadiumDefinition
	{
		public Stadium MyStadium;
		public Color ShadowColor;
		public Color AmbientLight;
	}

	/// <summary>
	/// Enum names are used directly in asset paths and localization keys, so renaming a value
	/// changes the files and keys it looks for.
	/// </summary>
	public enum CharacterName
	{
		None = 0,

		Ben,
		Rook,
		Mordecai,
		Rigby,
		Finn,
		Jake,
		Gumball,
		Darwin,
		Minion,
		Goalkeeper
	}

	/// <summary>
	/// GetRandomCountry assumes the values run consecutively from None = 0. Here Length is 37, so
	/// it picks from 1 to 36.
	/// </summary>
	public enum CountryName
	{
		None = 0,

		Algeria,
		Argentina,
		Australia,
		Belgium,
		Bosnia,
		Brazil,
		Cameroon,
		Chile,
		Colombia,
		CostaRica,
		Croatia,
		Ecuador,
		England,
		France,
		Germany,
		Ghana,
		Greece,
		Honduras,
		Iran,
		Italy,
		IvoryCoast,
		Japan,
		Mexico,
		Netherlands,
		Nigeria,
		Portugal,
		Russia,
		SouthKorea,
		Spain,
		Switzerland,
		UnitedStates,
		Uruguay,
		Egypt,
		SaudiArabia,
		Venezuela,
		Peru,
    }

	public enum Stadium
	{
		None = 0,

		Amazonas,
		Sampa,
		Rio
	}

	public enum TeamName
	{
		None = 0,
		
		Ben10,		
		RegularShow,		
		AdventureTime,
		Gumball		
	}
#endregion

	/// <summary>
	/// BasePath is the Resources folder for team and character assets. LightmapPath is the folder
	/// for each stadium's lightmaps, field texture and music.
	/// </summary>
	public string BasePath = "characters/";
	public string LightmapPath = "lightmaps/";
	public int TexturesPerLightmap = 8;
	public Material CharacterShadowMaterial;
	
	private Dictionary<TeamName, TeamDefinition> m_teamDictionary;
	private Dictionary<CountryName, CountryDefinition> m_countryDictionary;
	private Dictionary<TeamName, CupDefinition> m_cupDictionary;
	private Dictionary<Stadium, StadiumDefinition> m_stadiumDictionary;

	public List<TeamDefinition> TeamDefinitions;
	public List<CountryDefinition> CountryDefinitions;
	public List<CupDefinition> CupDefinitions;
	public List<StadiumDefinition> StadiumDefinitions;

	void Awake()
	{
		// Create singleton
		if (Instance == null)
		{
			Instance = this;
			DontDestroyOnLoad(this.gameObject);
		}
		else if (Instance != this)
			Destroy(gameObject);
		
		// Dictionary.Add throws on a duplicate key, so each definition list must have at most one
		// entry per team, country, cup team or stadium.
		m_teamDictionary = new Dictionary<TeamName, TeamDefinition>();
		for (int i = 0; i < TeamDefinitions.Count; ++i)
		{			
			m_teamDictionary.Add(TeamDefinitions[i].Team, TeamDefinitions[i]);
		}
		
		m_countryDictionary = new Dictionary<CountryName, CountryDefinition>();
		for (int i = 0; i < CountryDefinitions.Count; ++i)
		{			
			m_countryDictionary.Add(CountryDefinitions[i].Country, CountryDefinitions[i]);
		}
		
		m_cupDictionary = new Dictionary<TeamName, CupDefinition>();
		for (int i = 0; i < CupDefinitions.Count; ++i)
		{			
			m_cupDictionary.Add(CupDefinitions[i].MyTeam, CupDefinitions[i]);
		}

		m_stadiumDictionary = new Dictionary<Stadium, StadiumDefinition>();
		for (int i = 0; i < StadiumDefinitions.Count; ++i)
		{
			m_stadiumDictionary.Add(StadiumDefinitions[i].MyStadium, StadiumDefinitions[i]);
		}
	}

	/// <summary>
	/// Indexer lookup throws KeyNotFoundException for a country with no definition, such as None.
	/// GetTeamDefinition and the stadium colour getters behave the same way, unlike
	/// GetCupDefinition.
	/// </summary>
	public CountryDefinition GetCountryDefinition(CountryName p_country)
	{
		return m_countryDictionary[p_country];
	}
	
	public TeamDefinition GetTeamDefinition(TeamName p_team)
	{
		return m_teamDictionary[p_team];
	}

	/// <summary>
	/// For example, Ben10 gives the key "team_name_ben10".
	/// </summary>
	public static string GetLocalizedTeamName(TeamName p_team)
	{
		return Localization.Get("team_name_"+p_team.ToString().ToLower());
	}

	public GameObject GetCaptain(TeamName p_team, CharacterName p_captain)
	{
		return LoadPrefab(p_team, p_captain);
	}
	
	/// <summary>
	/// Chooses CaptainA when primary and CaptainB otherwise, from the team's definition.
	/// </summary>
	public GameObject GetCaptain(TeamName p_team, bool p_primary = true)
	{
		if(p_primary) return LoadPrefab(p_team, m_teamDictionary[p_team].CaptainA);
		else return LoadPrefab(p_team, m_teamDictionary[p_team].CaptainB);
	}
	
	public GameObject GetMinion(TeamName p_team)
	{
		return LoadPrefab(p_team, CharacterName.Minion);
	}
	
	public GameObject GetGoalKeeper(TeamName p_team)
	{
		return LoadPrefab(p_team, CharacterName.Goalkeeper);
	}
	
	/// <summary>
	/// For example, Ben10 with Ben gives "characters/Ben10/Ben_prefab". The asset must exist,
	/// because Resources.Load returns null for a missing path.
	/// </summary>
	private GameObject LoadPrefab(TeamName p_team, CharacterName p_name)
	{
		string assetPath = BasePath + p_team.ToString() + "/" + p_name.ToString() + "_prefab";
		
		return Instantiate(Resources.Load<GameObject>(assetPath)) as GameObject;
	}

	public GameObject LoadCutscenePrefab(TeamName p_team, CharacterName p_name)
	{
		string assetPath = BasePath + p_team.ToString() + "/" + p_name.ToString() + "_cutscene";
		
		return Instantiate(Resources.Load<GameObject>(assetPath)) as GameObject;
	}

	/// <summary>
	/// When both sides use the same team, the opponent's goal gets the "_B" texture and the
	/// player's gets "_A". Here that means "_B" when the opponent is on the left. Only Team is
	/// compared, not the captain.
	/// </summary>
	public Texture GetLeftTeamGoalTexture()
	{
		if (GameFlowController.Instance != null)	
		{
			TeamName team;
			CharacterName captain;

			bool teamIsSame = (GameFlowController.Instance.PlayerTeam.Team == GameFlowController.Instance.OpponentTeam.Team);

			if (GameFlowController.Instance.PlayerIsLeftTeam)
			{
				team = GameFlowController.Instance.PlayerTeam.Team;
				captain = GameFlowController.Instance.PlayerTeam.Captain;
			}
			else
			{
				team = GameFlowController.Instance.OpponentTeam.Team;
				captain = GameFlowController.Instance.OpponentTeam.Captain;
			}

			return GetGoalTexture(team, captain, teamIsSame && !GameFlowController.Instance.PlayerIsLeftTeam);
		}

		return null;
	}
	
	/// <summary>
	/// Mirrors the left-goal method: the opponent is on the right when the player is left, and gets
	/// "_B" if the teams match.
	/// </summary>
	public Texture GetRightTeamGoalTexture()
	{
		if (GameFlowController.Instance != null)
		{
			TeamName team;
			CharacterName captain;
			
			bool teamIsSame = (GameFlowController.Instance.PlayerTeam.Team == GameFlowController.Instance.OpponentTeam.Team);
			
			if (GameFlowController.Instance.PlayerIsLeftTeam)
			{
				team = GameFlowController.Instance.OpponentTeam.Team;
				captain = GameFlowController.Instance.OpponentTeam.Captain;
			}
			else
			{
				team = GameFlowController.Instance.PlayerTeam.Team;
				captain = GameFlowController.Instance.PlayerTeam.Captain;
			}
			
			return GetGoalTexture(team, captain, teamIsSame && GameFlowController.Instance.PlayerIsLeftTeam);
		}
		
		return null;
	}

	/// <summary>
	/// For example, Gumball with Darwin and alt gives "characters/Gumball/goal_textures/Darwin_B".
	/// </summary>
	private Texture GetGoalTexture(TeamName p_team, CharacterName p_char, bool p_altVersion = false)
	{
		string altVersion = string.Empty;
		if(p_altVersion) altVersion = "_B";
		else altVersion = "_A";

		string assetPath = BasePath + p_team.ToString() + "/goal_textures/" + p_char.ToString() + altVersion;

		return Instantiate(Resources.Load<Texture>(assetPath)) as Texture;
	}
	
	/// <summary>
	/// Returns null for a team with no cup, rather than throwing like the other lookups.
	/// </summary>
	public CupDefinition GetCupDefinition(TeamName p_team)
	{
		if(m_cupDictionary.ContainsKey(p_team))
			return m_cupDictionary[p_team];

		return null;
	}

	/// <summary>
	/// Random.Range with ints excludes its maximum, so starting at 1 never returns None.
	/// </summary>
	public CountryName GetRandomCountry()
	{
		var values = Enum.GetValues(typeof(CountryName));
		return (CountryName)UnityEngine.Random.Range(1, values.Length);
	}
	
	/// <summary>
	/// Loads TexturesPerLightmap entries; with 8 and Rio that is "lightmaps/Rio/LightmapFar-0" to
	/// "-7". Near maps are loaded only on request and stay null otherwise, and a missing file
	/// leaves a null texture in its slot.
	/// </summary>
	public LightmapData[] LoadLightmaps(Stadium p_stadium, bool p_fetchNearMaps = false)
	{
		LightmapData[] NewLightmaps = new LightmapData[TexturesPerLightmap];
		string assetName = LightmapPath + p_stadium.ToString();

		for (int i = 0; i < TexturesPerLightmap; ++i)
		{
			NewLightmaps[i] = new LightmapData();

			NewLightmaps[i].lightmapFar = Resources.Load("" + assetName + "/LightmapFar-" + i, typeof(Texture2D)) as Texture2D;

			if (p_fetchNearMaps)
				NewLightmaps[i].lightmapNear = Resources.Load(assetName + "/LightmapNear-" + i, typeof(Texture2D)) as Texture2D;
		}
		
		return NewLightmaps;
	}

	/// <summary>
	/// Stadium music is stored next to the lightmaps, at "lightmaps/&lt;Stadium&gt;/bgm".
	/// </summary>
	public AudioClip LoadStadiumMusic(Stadium p_stadium)
	{
		string assetName = LightmapPath + p_stadium.ToString();
		return Resources.Load(assetName + "/bgm", typeof(AudioClip)) as AudioClip;
	}

	public Color GetStadiumShadowColor(Stadium p_stadium)
	{
		return m_stadiumDictionary[p_stadium].ShadowColor;
	}

	public Color GetStadiumAmbientColor(Stadium p_stadium)
	{
		return m_stadiumDictionary[p_stadium].AmbientLight;
	}

	public Texture GetStadiumGrassTexture(Stadium p_stadium)
	{
		string assetPath = LightmapPath + p_stadium.ToString() + "/field";
		
		return Instantiate(Resources.Load<Texture>(assetPath)) as Texture;
	}

	public AudioClip GetTeamNameVO(TeamName p_team, string p_lang)
	{
		string assetPath = BasePath + p_team.ToString() + "/vo_" + p_lang.ToLower();
		
		return Instantiate(Resources.Load<AudioClip>(assetPath)) as AudioClip;
	}

	/// <summary>
	/// For example, Spanish with a type named Goal gives "vo/spanish/goal", all in lower case.
	/// </summary>
	public AudioClip GetCommonVO(VoiceOverController.Type p_type, string p_lang)
	{
		string assetPath = "vo/"+p_lang.ToLower()+"/"+p_type.ToString().ToLower();
		
		return Instantiate(Resources.Load<AudioClip>(assetPath)) as AudioClip;
	}
}
