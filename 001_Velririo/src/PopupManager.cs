/*
 * Shows popups by type. Each PopupConfig maps a PopupType to a prefab, which Start loads from
 * Resources at Path when none was set in the inspector. The Show helpers build a PopupInfo;
 * ShowPopup finds the config for its type, has WindowsManager create the window, and passes the
 * info to the window's PopupControl. Closing goes through WindowsManager.Close and then raises
 * EventClosePopup. The singleton is found in the scene, or created on first access.
 */
using UnityEngine;
using System;

public class PopupManager : MonoBehaviour
{
	public enum PopupType
	{
		CONFIRMATION,
		ALERT,
		ERROR,
		CUSTOM,
		LOADING,
		PAUSE,
		TUTORIAL,
		SETTINGS
	}

	[Serializable]
	public class PopupConfig
	{
		public string Name;
		public PopupType Type;
		public string Path;
		public GameObject Prefab;
	}

	/// <summary>
	/// Searched in order, and the first config of a type wins, so a later config with the same type
	/// is never shown.
	/// </summary>
	public PopupConfig[] PopupConfigs;

	public System.Action EventPopupConfirmed;
	public System.Action EventPopupNotConfirmed;
	public System.Action EventClosePopup;

	private GameObject _currentPopup;
	public GameObject CurrentPopup
	{
		get
		{
			return _currentPopup;
		}
	}

	#region Singleton Code
	private static PopupManager m_Instance;
	
	public static PopupManager Instance {
		get {
			if (m_Instance == null) {
				// A PopupManager already in the scene is used if there is one; otherwise a new
				// GameObject that survives scene loads is created with a fresh component.
				m_Instance = FindObjectOfType(typeof(PopupManager)) as PopupManager;
				if (m_Instance == null) {
					GameObject go = new GameObject("PopupManager");
					DontDestroyOnLoad(go);
					m_Instance = go.AddComponent<PopupManager>();
				}
			}
			return m_Instance;
		}
	}
	#endregion

	// Use this for initialization
	void Start ()
	{
		LoadPopups ();
	}

	void Update()
	{
		// The test keys are for development builds only.
		if (!Debug.isDebugBuild)
		{
			return;
		}

		if (Input.GetKeyDown(KeyCode.P))
		{
			// Test confirmation whose buttons call ClosePopup and Test2 on this object, so
			// pressing the second button shows the same popup again.
			ShowConfirmation("Alo?", "ClosePopup", "Test2", gameObject);
		}

		if (Input.GetKeyDown(KeyCode.C))
		{
			ClosePopup();
		}

		if (Input.GetKeyDown(KeyCode.U))
		{
			UnloadPopups();
		}
	}

	void Test2()
	{
		ShowConfirmation("Alo?", "ClosePopup", "Test2", gameObject);
	}

	public void ClosePopup()
	{
		// The window is closed before listeners hear EventClosePopup.
		WindowsManager.Instance.Close();
		if (EventClosePopup != null)
		{
			EventClosePopup();
		}
	}

	public void LoadPopups ()
	{
		foreach (PopupConfig popupConfig in PopupConfigs)
		{
			if (popupConfig.Prefab == null)
			{
				// Resources.Load gives null when nothing is at Path, and Prefab then stays null.
				popupConfig.Prefab = Resources.Load (popupConfig.Path) as GameObject;
			}
		}
	}

	public void UnloadPopups ()
	{
		foreach (PopupConfig popupConfig in PopupConfigs)
		{
			// Only drops the references; LoadPopups fills them again from Path.
			popupConfig.Prefab = null;
		}
	}

	private void PopupConfirmed ()
	{
		// Listeners run before the popup closes here, while PopupNotConfirmed closes first and
		// calls its listeners afterwards.
		if (EventPopupConfirmed != null)
		{
			EventPopupConfirmed();
		}
		Debug.Log ("Teste Confirmed");
		ClosePopup ();
	}

	private void PopupNotConfirmed ()
	{
		ClosePopup ();
		Debug.Log ("Teste Not Confirmed");
		if (EventPopupNotConfirmed != null)
		{
			EventPopupNotConfirmed();
		}
	}

	public void ShowPopup (PopupInfo popupInfo)
	{
		ShowPopup (popupInfo.Type);
		// If the type has no config, no window was made and _currentPopup is null.
		if (_currentPopup != null)
		{
			PopupControl currentPopupControl = _currentPopup.GetComponent<PopupControl>();
			if (currentPopupControl)
			{
				currentPopupControl.SetInfo(popupInfo);
			}
		}
	}

	public void ShowPopup (PopupType p_type)
	{
		PopupConfig popupOfType = null;
		foreach (PopupConfig popupConfig in PopupConfigs)
		{
			if (popupConfig.Type == p_type)
			{
				popupOfType = popupConfig;
				break;
			}
		}
		
		if (popupOfType != null)
		{
			
			// WindowsManager makes the new window its current one and orders it on top of the
			// stack.
			_currentPopup = WindowsManager.Instance.CreateWindow(popupOfType.Prefab);
			_currentPopup.SetActive(true);
		}
		else
		{
			_currentPopup = null;
			Debug.LogWarning("PopupType " + p_type + " could not be found!");
		}
	}

	public void ShowConfirmation (string p_message, string p_title)
	{
		PopupInfo popup = new PopupInfo(PopupType.CONFIRMATION, p_title, p_message);
		
		ShowPopup (popup);
	}

	public void ShowConfirmation (string p_message, string p_confirmedMethod, string p_notConfirmedMethod, GameObject p_target)
	{
		// The title is empty. Both buttons call methods by name on the same target object.
		PopupInfo popup = new PopupInfo(PopupType.CONFIRMATION, string.Empty, p_message);
		popup.ButtonOneTarget = p_target;
		popup.ButtonOneFunctionToInvoke = p_confirmedMethod;
		popup.ButtonTwoTarget = p_target;
		popup.ButtonTwoFunctionToInvoke = p_notConfirmedMethod;
		
		ShowPopup (popup);
	}

	public void ShowAlert (string p_message, string p_title)
	{
		PopupInfo popup = new PopupInfo (PopupType.ALERT, p_title, p_message);

		ShowPopup (popup);
	}

	public void ShowError (string p_message, string p_title)
	{
		PopupInfo popup = new PopupInfo(PopupType.ERROR, p_title, p_message);

		ShowPopup (popup);
	}

	public void ShowGenericPopup (string p_title, string p_message)
	{
		// Built with the parameterless constructor and filled field by field, with the CUSTOM
		// type.
		PopupInfo popup = new PopupInfo();
		popup.Type = PopupType.CUSTOM;
		popup.Title = p_title;
		popup.Message = p_message;

		ShowPopup (popup);
	}

	public void ShowTutorial (string p_message, string p_title)
	{
		PopupInfo popup = new PopupInfo(PopupType.TUTORIAL, p_title, p_message);
		
		ShowPopup (popup);
	}
}
