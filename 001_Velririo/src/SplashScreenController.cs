using UnityEngine;

/// <summary>
/// The splash shown at start; Done once it has been shown for Duration seconds.
/// </summary>
public class SplashScreenController : MonoBehaviour
{
	public float Duration = 2;

	private float m_elapsed;

	public bool Done
	{
		get { return m_elapsed >= Duration; }
	}

	void Update()
	{
		m_elapsed += Time.deltaTime;
	}
}
