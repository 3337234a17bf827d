/*
 * Owns the single game profile for the session: it finds or creates the controller object, loads
 * the profile from PlayerPrefs as JSON, and saves it locally and, when the profile service has
 * loaded a profile, to that service as well. Data is the shared access point, and its setter
 * copies values into the serialized profile rather than swapping the object. Awake picks a
 * starting language from the system language before any profile is loaded, and Update saves on a
 * timer once the tutorial is done. Callers change Data fields, then call SaveProfile.
 */
using UnityEngine;

using LitJson;

public class GameProfileController : MonoBehaviour
{
    /// <summary>
    /// Returns the cached controller, else one found in the scene, else a new GameObject, kept
    /// across scene loads, with the component added.
    /// </summary>
    public static GameProfileController Instance
    {
        get
        {
            if (m_Instance == null)
            {
                m_Instance = FindObjectOfType(typeof(GameProfileController)) as GameProfileController;
                if (m_Instance == null)
                {
                    GameObject controllerObject = new GameObject("GameProfileController");
                    DontDestroyOnLoad(controllerObject);
                    m_Instance = controllerObject.AddComponent<GameProfileController>();
                }
            }

            return m_Instance;
        }
    }
    
    /// <summary>
    /// m_staticData is static, so once the first controller's serialized profile is cached, every
    /// later controller reads that same object.
    /// </summary>
    public GameProfile Data
    {
        get
        {
            if (m_staticData == null)
            {
                m_staticData = m_data;
            }
            return m_staticData;
        }
        // The incoming profile's values are copied into m_data, so the ScriptableObject that
        // readers already hold stays the same one; value must not be null.
        set
        {
            m_data.UpdateProfile(value);
            m_staticData = m_data;
        }
    }
    
    public bool Music
    {
        get { return this.Data.Music; }
        set { this.Data.Music = value; }
    }

    public bool Sound
    {
        get { return this.Data.Sound; }
        set { this.Data.Sound = value; }
    }

    public string Region
    {
        get { return this.Data.Region; }
        set { this.Data.Region = value; }
    }

    public bool VoiceOvers
    {
        get { return this.Data.VoiceOvers; }
        set { this.Data.VoiceOvers = value; }
    }

    public int Language
    {
        get { return Data.SelectedLanguage; }
        set { Data.SelectedLanguage = value; }
    }
    
    private void DebugLog(string p_text)
    {
        Debug.Log(p_text);
    }
    
    private static GameProfileController m_Instance;
    private static GameProfile m_staticData;
    [SerializeField]
    private GameProfile m_data;

    private float m_timer;
    private static bool m_started = false;
    /// <summary>
    /// Set while a cloud save waits, so further requests in that time add no second routine.
    /// </summary>
    private bool m_cloudSaveWaiting;

    private int m_initialLanguage;
    
    /// <summary>
    /// Maps a locale code to a language index, e.g. pt-BR to 2; codes not listed leave Language
    /// unchanged.
    /// </summary>
    private void SetLanguage(string p_language)
    {
        switch (p_language)
        {
            case "en-US":
            case "en-IN":
                Language = 0;
                break;
            case "en-GB":
                Language = 1;
                break;
            case "es-US":
                Language = 3;
                break;
            case "es-ES":
                Language = 5;
                break;
            case "pt-BR":
                Language = 2;
                break;
            case "pt-PT":
                Language = 18;
                break;
        }
    }

    /// <summary>
    /// A profile loaded from the profile service (a logged-in player) is saved there too.
    /// </summary>
    public void SaveProfile()
    {
        SaveProfileLocal();
        if (CNProfileController.ProfileLoaded)
        {
            SaveProfileCloud();
        }
    }

    public void SaveProfileLocal()
    {
        string serializedProfile = JsonMapper.ToJson(Data);

        PlayerPrefs.SetString("GameProfile", serializedProfile);

        PlayerPrefs.Save();
    }

    /// <summary>
    /// The profile service is sent one save at a time (one made while another is on its way is
    /// dropped), so a save waits for the one on its way and sends the profile as it is by then.
    /// </summary>
    public void SaveProfileCloud()
    {
        if (!m_cloudSaveWaiting)
        {
            m_cloudSaveWaiting = true;
            CNProfileController.Instance.StartCoroutine(SaveProfileCloudRoutine());
        }
    }

    private System.Collections.IEnumerator SaveProfileCloudRoutine()
    {
        while (CNProfileController.Instance.Saving)
        {
            yield return null;
        }
        // The flag is cleared before sending, so a save asked for after this point starts a new
        // wait rather than being dropped.
        m_cloudSaveWaiting = false;
        CNProfileController.Instance.SaveUserInformation(false);
    }

    void Awake()
    {
        // A controller that is not the singleton skips language detection but stays in the scene.
        if (Instance != this)
        {
            return;
        }

        SystemLanguage language = Application.systemLanguage;

        // Runs only on a first launch with no stored Language key, and only on systems not set to
        // English.
        if (!PlayerPrefs.HasKey("Language") && language != SystemLanguage.English)
        {
            string strLanguage = "English";

            // The enum name serves as the language name, e.g. SystemLanguage.Portuguese gives
            // Portuguese.
            strLanguage = language.ToString();

            Localization.language = strLanguage;

            if (Localization.knownLanguages != null)
            {
                // Looks the name up among the known languages; a match's index becomes the
                // profile's language, and a later duplicate entry would win.
                for (int i = 0; i < Localization.knownLanguages.GetLength(0); ++i)
                {
                    if (strLanguage.Equals(Localization.knownLanguages[i]))
                    {
                        m_initialLanguage = i;
                        Language = m_initialLanguage;
                    }
                }
            }
        }
    }

    void Start()
    {
        OnLevelWasLoaded();
        
        OmnitureWrapper.GetSystemLanguage();
    }

    private void OnLevelWasLoaded()
    {
        Debug.Log("[LOADING LEVEL]: " + Application.loadedLevelName);
    }

    public void LoadProfileLocal()
    {
        DebugLog("Loading Profile...");

        // A missing or empty entry starts a new profile, which is saved at once so the next load
        // finds it.
        if (!PlayerPrefs.HasKey("GameProfile") || string.IsNullOrEmpty(PlayerPrefs.GetString("GameProfile")))
        {
            DebugLog("Profile not found.");

            Data.Reset();
            // Reset keeps SelectedLanguage, so the index found in Awake is written again; index 0
            // is skipped.
            if (m_initialLanguage != 0)
            {
                Language = m_initialLanguage;
            }
            SaveProfileLocal();

            return;
        }

        string serializedProfile = PlayerPrefs.GetString("GameProfile");
        try
        {
            // Parsed into a new GameProfile, then copied into the serialized one through the Data
            // setter.
            Data = JsonMapper.ToObject<GameProfile>(serializedProfile);
        }
        catch (System.Exception ex)
        {
            DebugLog(ex.Message);
            DebugLog("Invalid Data:");
            DebugLog(serializedProfile);
            // Unreadable JSON is replaced by a fresh profile, which overwrites the stored entry.
            Data.Reset();
            SaveProfileLocal();
        }

        DebugLog("Profile Loaded!");
        DebugLog(serializedProfile);
    }

    private void Update()
    {  
        // Nothing is saved on a timer until the tutorial is complete; a missing profile is reported below.
        if (Data != null && !Data.TutorialComplete)
        {
            return;
        }

        m_timer += Time.deltaTime;
        // The threshold is 1000 times the current frame's time: at 60 frames per second, about
        // 0.0167 s a frame, a save comes roughly every 16.7 s, and slower frame rates stretch the
        // gap.
        if (m_timer > (Time.deltaTime * 1000))
        {
            if (Data == null)
            {
                DebugLog("Data == null. Can't be saved.");
                return;
            }

            // The seconds played since the last save are added to those of earlier sessions.
            Data.PlayTime += m_timer;
            m_timer = 0;

            // Always saves locally, and also to the profile service when a profile has been loaded
            // there.
            SaveProfile();
        }
    }
}


/// <summary>
/// Each achievement is its own bit, so several combine into one int: HatTricker | KeeperOfDistance
/// is 8 | 256 = 264.
/// </summary>
[System.Flags]
public enum Achievement
{
    None = 0,
    IAmNumberOne                                                                                                        = (1 << 0),
    WeAreTheChampionsWeb                                                                                                = (1 << 1),
    WeAreTheChampionsMobile                                                                                             = (1 << 2),
    HatTricker                                                                                                          = (1 << 3),
    StarvingForGoals                                                                                                    = (1 << 4),
    CopatoonLegend                                                                                                      = (1 << 5),
    TheBallIsMine                                                                                                       = (1 << 6),
    ItsDangerousToGoAlone                                                                                               = (1 << 7),
    KeeperOfDistance                                                                                                    = (1 << 8),
    TheresNoPressure                                                                                                    = (1 << 9),
}
