// Stand-in for PlayMaker's stock action IntCompare: sends equal, lessThan or greaterThan as integer1
// compares to integer2; finishes unless everyFrame.
namespace HutongGames.PlayMaker.Actions
{
	[ActionCategory(ActionCategory.Logic)]
	[Tooltip("Sends an event for how two integers compare.")]
	public class IntCompare : FsmStateAction
	{
		[RequiredField]
		public FsmInt integer1;

		[RequiredField]
		public FsmInt integer2;

		[Tooltip("Sent when integer1 equals integer2.")]
		public FsmEvent equal;

		[Tooltip("Sent when integer1 is less than integer2.")]
		public FsmEvent lessThan;

		[Tooltip("Sent when integer1 is greater than integer2.")]
		public FsmEvent greaterThan;

		public bool everyFrame;

		public override void Reset()
		{
			integer1 = 0;
			integer2 = 0;
			equal = null;
			lessThan = null;
			greaterThan = null;
			everyFrame = false;
		}

		public override void OnEnter()
		{
			Compare();
			if (!everyFrame)
			{
				Finish();
			}
		}

		public override void OnUpdate()
		{
			Compare();
		}

		private void Compare()
		{
			if (integer1.Value == integer2.Value)
			{
				Fsm.Event(equal);
				return;
			}
			if (integer1.Value < integer2.Value)
			{
				Fsm.Event(lessThan);
				return;
			}
			Fsm.Event(greaterThan);
		}
	}
}
