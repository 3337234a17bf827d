/*
 * Smooths a remotely controlled player's transform using timestamped network states.
 * ReceivedTransform pushes each state onto the front of a fixed twenty-slot buffer, which it keeps
 * newest-first. Update renders the player a fixed delay behind network time: it interpolates
 * between the two buffered states around that moment. When even the newest state is too old, it
 * extrapolates from that state's velocity for a limited window and then holds. Both methods do
 * nothing until RunInterpolation(true) has been called.
 */
using System;
using UnityEngine;

public class NetworkPlayerInterpolation : MonoBehaviour
{		
	public enum InterpolationMode
	{
		INTERPOLATION,
		EXTRAPOLATION
	}
	
	
	private bool m_running = false;
	/// <summary>
	/// Render delay subtracted from network time, in the same units as the state timestamps; the
	/// 0.001 factor in Update treats them as milliseconds.
	/// </summary>
	private double m_interpolationBackTime = (200);
	private float m_extrapolationForwardTime = (250);   // (ms)
	private int m_statesCount = 0;
	private PlayerState[] m_bufferedStates = new PlayerState[20];
	public float ExtrapolationLerpSpeed = 12.0f;
	
	public void RunInterpolation(bool p_value)
	{
		m_running = p_value;
	}
	
	public void ReceivedTransform(PlayerState p_playerState)
	{
		if(m_running == false)
		{
			return;
		}

		if(p_playerState == null)
		{
			return;
		}

		// Moves every slot one place back, so the oldest state falls off the end and slot 0 is
		// free for the new one.
		for (int i = m_bufferedStates.Length-1; i >= 1; i--)
			m_bufferedStates[i] = m_bufferedStates[i-1];

		m_bufferedStates[0] = p_playerState;         
			
		m_statesCount = Mathf.Min(m_statesCount + 1, m_bufferedStates.Length);
		
		bool t_valid = true;
		// Filled slots must be non-increasing in timestamp from slot 0; a state arriving late,
		// such as 90 after 100, breaks this.
		for (int j = 0; j < m_statesCount -1; j++)
			if(m_bufferedStates[j].TimeStamp < m_bufferedStates[j+1].TimeStamp) 
            {
                Debug.Log("STATE INCONSISTENCY");
				t_valid = false;
			}
		
		if(t_valid == false)
		{
			// The comparator puts nulls before any state, so sorting ascending and then reversing
			// leaves the filled slots newest-first at the front and the nulls at the end; for
			// example 90, 100, 80 becomes 100, 90, 80.
			Array.Sort(m_bufferedStates, delegate(PlayerState x, PlayerState y)
			{
				if (x == null || y == null) return (x == null ? 0 : 1) - (y == null ? 0 : 1);
				return x.TimeStamp.CompareTo(y.TimeStamp);
			});
			Array.Reverse(m_bufferedStates);
		}
	}
	
	private void OnApplicationPause(bool p_isPaused)  
	{
		Debug.Log("APPLICATION PAUSED");
	}
	
	private void Update()
	{
		if(m_running == false)
		{
			return;
		}
		
		if (m_statesCount == 0)
			return;
			
		long t_currentTime = TimeManager.Instance.NetworkTime;
		
		// this is the time were rendering 
		long t_InterpolationTime = (long)(t_currentTime - m_interpolationBackTime); 

		// this is the latest time that we can render before we need to extrapolation our states
		long t_extrapolationTime = (long)(t_currentTime - m_interpolationBackTime - (m_extrapolationForwardTime));

		// the latest state is newer than the time we need to interpolate            
		if (m_bufferedStates[0].TimeStamp > t_InterpolationTime)                    
		{
            // Walks from newest to oldest and stops at the first state at or before the render
            // time. If there is none, it takes the last filled slot, and Lerp and Slerp clamp the
            // resulting negative fraction to that oldest state.
            for (int i = 0; i < m_statesCount; i++)
            {
                if (m_bufferedStates[i].TimeStamp <= t_InterpolationTime || i == m_statesCount - 1)
                {
					// The state is in between 
                    PlayerState t_rhs = m_bufferedStates[Mathf.Max(i - 1, 0)];
                    PlayerState t_lhs = m_bufferedStates[i];

                    // Fraction of the way from the older state to the newer one: with lhs 1000,
                    // rhs 1080 and render time 1040 it is 0.5. With a single buffered state both
                    // ends are slot 0, the gap is zero and the fraction stays 0.
                    double t_dif = (t_rhs.TimeStamp - t_lhs.TimeStamp);
                    float t_length = 0;

                    if (t_dif > 0.0001f)
                        t_length = (float)((t_InterpolationTime - t_lhs.TimeStamp) / (t_dif));

					// interpolation
					transform.position = Vector3.Lerp(t_lhs.Position, t_rhs.Position, t_length);
					transform.rotation = Quaternion.Slerp(t_lhs.Rotation, t_rhs.Rotation, t_length);

					break;
                }
            }
        }
        else
        {
			// the states are older than the needed to interpolate
			Vector3 t_remotePosition = m_bufferedStates[0].Position;

	 		// Extrapolates only while the newest state is less than m_extrapolationForwardTime
	 		// behind the render time; past that window the target holds at the last received
	 		// position.
	 		if(m_bufferedStates[0].TimeStamp > t_extrapolationTime)
			{
				// Seconds from the newest state to the render time: at network time 10000 with a
				// newest stamp of 9700, the render time is 9800, so the state is moved 0.1 s along
				// its velocity.
				float t_extrapolationLength = (float)(0.001 * (t_currentTime - m_interpolationBackTime - m_bufferedStates[0].TimeStamp));
				t_remotePosition = m_bufferedStates[0].Position + t_extrapolationLength*m_bufferedStates[0].Velocity;
			}
			
			// this makes the player smoothly lerp towards its position when its not extrapolating anymore
            transform.position = Vector3.Lerp(transform.position, t_remotePosition, ExtrapolationLerpSpeed * Time.deltaTime);
			
			transform.rotation = m_bufferedStates[0].Rotation;		
		}
	}
	
	/// <summary>
	/// Evaluates a cubic Bezier in the horizontal plane with four control points: the old position,
	/// the old position pushed ahead by old velocity times h, the new position pulled back by new
	/// velocity times h, and the new position. The expanded coefficients give the old x and z at
	/// parameter 0 and the new ones at 1. The same h also serves as the parameter, and the returned
	/// height is always 0.
	/// </summary>
	private Vector3 CubicSpline(Vector3 p_oldPosition, Vector3 p_oldVelocity, Vector3 p_newPosition, Vector3 p_newVelocity, float p_deltaTime)
	{
		float h = p_deltaTime;
		
		float xp0 = p_oldPosition.x;
		float yp0 = p_oldPosition.z;   

      	float xv0 = p_oldPosition.x + p_oldVelocity.x*h; 
      	float yv0 = p_oldPosition.z + p_oldVelocity.z*h; 

		float xv1 = p_newPosition.x - p_newVelocity.x*h;
      	float yv1 = p_newPosition.z - p_newVelocity.z*h;

      	float xp1 = p_newPosition.x;
       	float yp1 = p_newPosition.z;

		float ax = xp1 - 3*xv1 + 3*xv0 - xp0;
		float bx = 3*xv1 - 6*xv0 + 3*xp0; 
		float cx = 3*xv0 - 3*xp0; 
		float dx = xp0;

		float ay = yp1 - 3*yv1 + 3*yv0 - yp0; 
		float by = 3*yv1 - 6*yv0 + 3*yp0; 
		float cy = 3*yv0 - 3*yp0; 
		float dy = yp0;

		float t = h;

		float newx = ax*t*t*t + bx*t*t + cx*t + dx; 
		float newy = ay*t*t*t + by*t*t + cy*t + dy;
		
		return new Vector3(newx, 0, newy);
	}
}
