// Stand-in for NGUI's UIPlayAnimation: on a click it plays a clip of a target Animation (enabling the
// target first if asked), and when the clip has stopped it can disable the target and calls back.
using AnimationOrTween;
using UnityEngine;

/// <summary>Plays clipName (or the default clip) on target when clicked (trigger OnClick). When the
/// clip has stopped, the target's object is disabled if disableWhenFinished matches the direction
/// played, then callWhenFinished is sent to eventReceiver. The stand-in's clips are timing only, so
/// Reverse plays the clip as Forward does; the direction still decides the disable condition.</summary>
public class UIPlayAnimation : MonoBehaviour
{
	public Animation target;
	public string clipName;
	public Trigger trigger = Trigger.OnClick;
	public Direction playDirection = Direction.Forward;
	public EnableCondition ifDisabledOnPlay = EnableCondition.DoNothing;
	public DisableCondition disableWhenFinished = DisableCondition.DoNotDisable;
	public GameObject eventReceiver;
	public string callWhenFinished;

	private Direction m_lastPlayed = Direction.Reverse;

	private void OnClick()
	{
		if (enabled && trigger == Trigger.OnClick)
		{
			Play();
		}
	}

	private void Play()
	{
		Animation targetAnimation = target != null ? target : GetComponentInChildren<Animation>();
		Direction direction = playDirection;
		if (direction == Direction.Toggle)
		{
			direction = m_lastPlayed == Direction.Forward ? Direction.Reverse : Direction.Forward;
		}
		if (targetAnimation == null)
		{
			Debug.LogWarning("UIPlayAnimation on " + name + " has no Animation to play.");
			return;
		}
		GameObject targetObject = targetAnimation.gameObject;
		if (!targetObject.activeInHierarchy)
		{
			if (ifDisabledOnPlay != EnableCondition.EnableThenPlay)
			{
				return;
			}
			targetObject.SetActive(true);
			if (!targetObject.activeInHierarchy)
			{
				return;
			}
		}
		m_lastPlayed = direction;
		string clip = clipName;
		if (string.IsNullOrEmpty(clip))
		{
			clip = targetAnimation.clip != null ? targetAnimation.clip.name : null;
		}
		bool playing = clip != null && targetAnimation.Play(clip);
		PlayWatcher watcher = targetObject.GetComponent<PlayWatcher>();
		if (watcher == null)
		{
			watcher = targetObject.AddComponent<PlayWatcher>();
		}
		watcher.Watch(this, targetAnimation, playing ? clip : null, direction);
	}

	/// <summary>What to do once the clip played in p_direction has stopped.</summary>
	internal void Finish(Animation p_animation, Direction p_direction)
	{
		if (disableWhenFinished != DisableCondition.DoNotDisable && (int)disableWhenFinished == (int)p_direction && p_animation != null)
		{
			p_animation.gameObject.SetActive(false);
		}
		if (eventReceiver != null && !string.IsNullOrEmpty(callWhenFinished))
		{
			eventReceiver.SendMessage(callWhenFinished, SendMessageOptions.DontRequireReceiver);
		}
	}

	/// <summary>Added to the target's object (whose Update runs as long as its animation can advance):
	/// watches the last clip played there by a UIPlayAnimation and, when it has stopped, lets that
	/// UIPlayAnimation finish. A new play on the same object replaces the one watched, whose finish is
	/// then dropped. A clip that could not play counts as stopped at once.</summary>
	internal sealed class PlayWatcher : MonoBehaviour
	{
		private UIPlayAnimation m_player;
		private Animation m_animation;
		private string m_clip;
		private Direction m_direction;

		internal void Watch(UIPlayAnimation p_player, Animation p_animation, string p_clip, Direction p_direction)
		{
			m_player = p_player;
			m_animation = p_animation;
			m_clip = p_clip;
			m_direction = p_direction;
		}

		private void Update()
		{
			if ((object)m_player == null)
			{
				return;
			}
			if (m_clip != null && m_animation != null && m_animation.IsPlaying(m_clip))
			{
				return;
			}
			UIPlayAnimation player = m_player;
			Animation played = m_animation;
			m_player = null;
			m_animation = null;
			player.Finish(played, m_direction);
		}
	}
}
