/*
 * Destroys its object once counted frame time reaches TimeToDestroy, detaching it from its parent
 * first; counting runs from the start unless StartCountdown is cleared.
 */
using UnityEngine;

public class AutoDestroy : MonoBehaviour 
{

public bool StartCountdown=true;
public float TimeToDestroy = 1;
float _time;
bool _playDeathAnimation;
	
	// Update is called once per frame
	void Update () 
	{
		Countdown();
	}
	
	/// <summary>
	/// Counted time is kept, so after 0.8 s has been counted, Destroy(0.5f) fires on the next
	/// Update.
	/// </summary>
	public void Destroy(float p_timeToDestroy = 0, bool p_playDeathAnimation = false)
	{
		TimeToDestroy = p_timeToDestroy;
		StartCountdown = true;	
		_playDeathAnimation = p_playDeathAnimation;
	}
	
	public void Countdown()
	{
		if(!StartCountdown)
		{
			return;	
		}
		
		if(_time >= TimeToDestroy)
		{
			transform.parent = null;
			if(!_playDeathAnimation)
			{
				DestroyObject(gameObject);
			}else{
			
			}
		}else{
			_time += Time.deltaTime;	
		}
	}
	
}
