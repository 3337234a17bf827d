// Stand-in for PlayMaker's stock action PlayAnimation: plays a clip on the target's Animation; when the
// clip no longer plays, sends finishEvent and finishes; stopOnExit stops the clip on leaving the state.
using UnityEngine;

namespace HutongGames.PlayMaker.Actions
{
	[ActionCategory(ActionCategory.Animation)]
	[Tooltip("Plays a clip of the target's Animation and waits for it to end.")]
	public class PlayAnimation : FsmStateAction
	{
		[RequiredField]
		[CheckForComponent(typeof(Animation))]
		[Tooltip("The object whose Animation plays the clip.")]
		public FsmOwnerDefault gameObject;

		[Tooltip("The clip's name.")]
		public FsmString animName;

		[Tooltip("Sent when the clip has stopped playing.")]
		public FsmEvent finishEvent;

		[Tooltip("Stops the clip when the state is left.")]
		public bool stopOnExit;

		private Animation m_animation;

		public override void Reset()
		{
			gameObject = null;
			animName = null;
			finishEvent = null;
			stopOnExit = false;
		}

		public override void OnEnter()
		{
			GameObject go = Fsm.GetOwnerDefaultTarget(gameObject);
			m_animation = go != null ? go.animation : null;
			if (m_animation == null || string.IsNullOrEmpty(animName.Value) || m_animation[animName.Value] == null)
			{
				Finish();
				return;
			}
			m_animation.Play(animName.Value);
		}

		public override void OnUpdate()
		{
			if (m_animation == null || !m_animation.IsPlaying(animName.Value))
			{
				Fsm.Event(finishEvent);
				Finish();
			}
		}

		public override void OnExit()
		{
			if (stopOnExit && m_animation != null && !string.IsNullOrEmpty(animName.Value))
			{
				m_animation.Stop(animName.Value);
			}
		}
	}
}
