// Stand-in for PlayMaker's stock action Wait: after `time` seconds of game time it finishes and sends
// finishEvent.
using UnityEngine;

namespace HutongGames.PlayMaker.Actions
{
	[ActionCategory(ActionCategory.Time)]
	[Tooltip("Finishes after a time in seconds of game time.")]
	public class Wait : FsmStateAction
	{
		[RequiredField]
		public FsmFloat time;

		public FsmEvent finishEvent;

		private float m_timer;

		public override void Reset()
		{
			time = 1f;
			finishEvent = null;
		}

		public override void OnEnter()
		{
			if (time.Value <= 0f)
			{
				Fsm.Event(finishEvent);
				Finish();
				return;
			}
			m_timer = 0f;
		}

		public override void OnUpdate()
		{
			m_timer += Time.deltaTime;
			if (m_timer >= time.Value)
			{
				Finish();
				Fsm.Event(finishEvent);
			}
		}
	}
}
