using UnityEngine;

// Tiny interface between low level TeamPlayer script and animation
// events. Piped events using method SendMessage. Searches up the
// GameObject heirarchy until it finds a TeamPlayer component to
// pipe the event to.
public class AnimationEventListener : MonoBehaviour {

	public enum TeamPlayerAnimationEvent
	{
		None,
		Pass,
		Kick
	}
	
	private TeamPlayer m_eventReceiver;

	void Awake()
	{
		// Checks this object and at most two ancestors, three levels in all, before giving up.
		int tries = 2;
		Transform finder = transform;
		while( m_eventReceiver == null && finder != null && tries-- >= 0 )
		{
			m_eventReceiver = finder.GetComponent<TeamPlayer>();
			finder = finder.parent;
		}

		if( m_eventReceiver == null )
		{
			Debug.LogWarning( "Could not find TeamPlayer script while searching for an Animation Event target." );
		}
	}

	public void SendAnimationEvent( TeamPlayerAnimationEvent p_event )
	{
		bool isSinglePlayer = GameController.Instance.IsSinglePlayer;
		// In multiplayer only the local team's animations trigger passes and kicks, so remote
		// players' actions are not applied twice.
		if( !isSinglePlayer && m_eventReceiver.CurrentTeam != GameController.Instance.PlayerTeam )
		{
			return;
		}

		switch( p_event )
		{
		case TeamPlayerAnimationEvent.Pass:
			m_eventReceiver.Pass();
			break;
		case TeamPlayerAnimationEvent.Kick:
			m_eventReceiver.ReleaseKick();
			break;
		}
	}
}
