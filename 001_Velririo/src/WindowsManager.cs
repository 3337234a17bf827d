/*
 * Keeps a stack of UI windows under UIRootPanel, newest last, with one shared background placed
 * behind the top window. Reorder gives each window a z of (index + 1) * m_offsetZ and moves the
 * background next to the top window. Close plays the top window's tween backwards before
 * DestroyCurrentWindow removes it and makes the window below current, while CloseAll destroys
 * every window at once. Lock and Unlock switch the background's BoxCollider on and off.
 */
using UnityEngine;
using System.Collections.Generic;
	
public class WindowsManager : MonoBehaviour
{
	public Transform UIRootPanel;
	public GameObject Background;

	// Params
	private float m_offsetZ = -30f;
	private GameObject _background;


	// Private vars
	private List<GameObject> m_listWindows;
	private GameObject m_currentWindow;
	
	public GameObject CurrentWindow
	{
		get
		{
			return m_currentWindow;
		}
	}

	private BoxCollider m_colliderBlock;

	#region Singleton Code
	private static WindowsManager m_Instance;
	
	public static WindowsManager Instance {
		get {
			if (m_Instance == null) {
				m_Instance = FindObjectOfType(typeof(WindowsManager)) as WindowsManager;
				if (m_Instance == null) {
					GameObject go = new GameObject("WindowsManager");
					DontDestroyOnLoad(go);
					m_Instance = go.AddComponent<WindowsManager>();
				}
			}
			return m_Instance;
		}
	}
	#endregion
	
	void Awake ()
	{
		m_listWindows = new List<GameObject>();
		CreateBackground();
	}

	private void CreateBackground()
	{
		_background = Instantiate (Background) as GameObject;
		// The scale is saved before parenting and set again afterwards, because reparenting
		// changes localScale to keep the world scale.
		Vector3 scale = _background.transform.localScale;
		_background.transform.parent = UIRootPanel;
		_background.transform.localScale = scale;
		_background.SetActive (false);

		if (_background)
		{
			m_colliderBlock = _background.GetComponent<BoxCollider>();
		}
	}

	public GameObject CreateWindow (GameObject p_windowPrefab)
	{
		if(UIRootPanel == null)
		{
			Debug.LogWarning("Need to set UIRootPanel on WindowManager");
			return null;
		}
		
		GameObject instanceWindow = Instantiate(p_windowPrefab) as GameObject;
		// Same scale handling as the background: keep the prefab's local scale under UIRootPanel.
		Vector3 scale = instanceWindow.transform.localScale;
		instanceWindow.transform.parent = UIRootPanel;
		instanceWindow.transform.localScale = scale;
		
		m_listWindows.Add(instanceWindow);
		m_currentWindow = instanceWindow;
		
		Reorder();
		
		return instanceWindow;
	}
	
	public void Lock()
	{
		if(m_colliderBlock != null)
		{
			m_colliderBlock.enabled = true;
		}
	}
	
	public void Unlock()
	{
		if(m_colliderBlock != null)
		{
			m_colliderBlock.enabled = false;
		}
	}
	
	private void Reorder()
	{
		for (int i = 0; i < m_listWindows.Count; i++)
		{
			Vector3 pos = m_listWindows[i].transform.localPosition;
			pos.z = (i + 1)* m_offsetZ;
			m_listWindows[i].transform.localPosition = pos;
			
			TweenPosition tween = m_listWindows[i].GetComponent(typeof(TweenPosition)) as TweenPosition;
			if(tween)
			{
				// Pins the tween's z to the stack depth, so a running position tween cannot pull
				// the window off its layer.
				tween.from.z = pos.z;
				tween.to.z = pos.z;
			}
		}
		if(_background != null && m_currentWindow != null)
		{
			Vector3 bgPos = _background.transform.localPosition;
			// With 2 windows, the top one is at -60 and the background at -59, between it and the
			// window at -30.
			bgPos.z = m_listWindows.Count * m_offsetZ + 1;	// Offset by 1 from the topmost window
			_background.transform.localPosition = bgPos;
			_background.SetActive(true);
		}
		else
		{
			// Runs when no window is current, for example after the last one is destroyed.
			_background.SetActive(false);
		}
	}
	
	/// <summary>
	/// Close instantly destroying all windows.
	/// </summary>
	public void CloseAll()
	{
		foreach (GameObject window in m_listWindows)
		{
			window.transform.parent = null;
			Destroy(window);
		}
		m_listWindows.Clear();
		m_currentWindow = null;

		if (_background)
		{
			_background.SetActive(false);
		}
	}

	/// <summary>
	/// Close the current window.
	/// </summary>
	/// <param name="p_closeImmediately">If set to <c>true</c> close immediately.</param>
	public void Close(bool p_closeImmediately = false)
	{
		if(m_currentWindow == null)
		{
			return;
		}
		
		if(_background)
		{
			// Moves the background to sit behind the window that will be on top next. When the
			// closing window is at index 2, that gives 2 * -30 + 1 = -59, next to index 1 at -60.
			// At index 0 no window stays open, so the background is hidden.
			int index = m_listWindows.IndexOf(m_currentWindow);
			Vector3 bgPos = _background.transform.localPosition;
			if(index > 0)
			{
				bgPos.z = index * m_offsetZ + 1;
				_background.transform.localPosition = bgPos;
			}
			else
			{
				_background.SetActive(false);
			}
		}
		
		UITweener tween = m_currentWindow.GetComponent(typeof(UITweener)) as UITweener;
		// With a tween and no immediate close, the tween plays backwards and names
		// DestroyCurrentWindow as the method to call when it finishes. Otherwise the window is
		// removed right away.
		if(tween && !p_closeImmediately)
		{
			tween.Play(false);
			tween.eventReceiver = this.gameObject;
			tween.callWhenFinished = "DestroyCurrentWindow";
		}
		else
		{
			DestroyCurrentWindow();
		}
		
		// When a tween is running, the closing window is still in the list at this point, so
		// Reorder counts it until DestroyCurrentWindow orders the stack again.
		Reorder();
	}
	
	private void DestroyCurrentWindow()
	{
		if(m_currentWindow != null)
		{
			m_listWindows.Remove(m_currentWindow);
			
			// Make the follow call so the image pops do not get destroyed as well when windows are closed
			m_currentWindow.transform.parent = null;
			
			Destroy(m_currentWindow);
			
			if(m_listWindows.Count > 0)
			{
				// The last remaining entry, the window that was below, becomes current.
				m_currentWindow = m_listWindows[m_listWindows.Count - 1];
			}
			else
			{
				m_currentWindow = null;
			}
			Reorder();
		}
	}
}
