using UnityEngine;

/// <summary>
/// The match clock: counts play time while started, tells when the ending warning starts and when
/// time is up, and shows the time left as m:ss. In an online match the server's clock sets the time
/// left.
/// </summary>
public class Clock : MonoBehaviour
{
	private float m_duration;
	private float m_warning;
	private float m_elapsed;
	private bool m_running;

	public void SetUp(float p_duration, float p_warning)
	{
		m_duration = p_duration;
		m_warning = p_warning;
		m_elapsed = 0f;
		m_running = false;
	}

	public void StartClock()
	{
		m_running = true;
	}

	public void StopClock()
	{
		m_running = false;
	}

	public void EndGame()
	{
		m_running = false;
	}

	public bool TimesUp()
	{
		return m_elapsed >= m_duration;
	}

	public bool GameIsEnding()
	{
		return m_elapsed >= m_duration - m_warning;
	}

	public string GetFormatedTime()
	{
		int seconds = Mathf.CeilToInt(Mathf.Max(0f, m_duration - m_elapsed));
		return (seconds / 60) + ":" + (seconds % 60).ToString("00");
	}

	void Start()
	{
		if (NetworkManager.Instance != null)
		{
			NetworkManager.Instance.onGameClockResponse += OnGameClock;
		}
	}

	void OnDestroy()
	{
		if (NetworkManager.Instance != null)
		{
			NetworkManager.Instance.onGameClockResponse -= OnGameClock;
		}
	}

	private void OnGameClock(long p_gameTime)
	{
		m_elapsed = m_duration - p_gameTime / 1000f;
	}

	void Update()
	{
		if (m_running)
		{
			m_elapsed += Time.deltaTime;
		}
	}
}
