/*
 * Checks the order in which OldFsm and SelvarexFsm run their enter, exit and update callbacks,
 * using a log that each test state writes to. OldState can name a state to move to from inside its
 * update, so the first test can see a change requested mid-update; SelvarexState only logs. Each
 * assertion compares the whole log, so an extra or reordered callback fails the test.
 */
using System.Collections.Generic;
using Xunit;

namespace Velririo.Tests
{
	public class FsmTests
	{
		private sealed class OldState : OldFsm<List<string>>.StateBase
		{
			private readonly string m_name;
			/// <summary>
			/// When set, every OnUpdate asks the machine to move to this state.
			/// </summary>
			public OldFsm<List<string>>.StateBase Next;

			public OldState(string p_name) { m_name = p_name; }
			public override void OnEnterState() { _owner.Add("enter " + m_name); }
			public override void OnExitState() { _owner.Add("exit " + m_name); }

			public override void OnUpdate()
			{
				_owner.Add("update " + m_name);
				if (Next != null)
				{
					_fsm.SetNextState(Next);
				}
			}
		}

		private sealed class SelvarexState : SelvarexFsm<List<string>>.StateBase
		{
			private readonly string m_name;

			public SelvarexState(string p_name) { m_name = p_name; }
			public override void OnEnterState() { _owner.Add("enter " + m_name); }
			public override void OnExitState() { _owner.Add("exit " + m_name); }
			public override void Update() { _owner.Add("update " + m_name); }
		}

		[Fact]
		public void OldFsmEntersAStateSetDuringUpdateInTheSameUpdateAndPauseStopsOnlyUpdates()
		{
			List<string> log = new List<string>();
			OldState idle = new OldState("idle");
			OldState run = new OldState("run");
			idle.Next = run;
			OldFsm<List<string>> fsm = new OldFsm<List<string>>(log, new OldFsm<List<string>>.StateBase[] { idle, run }, idle);

			// The initial state is only entered on this first Update. Idle's update then asks for
			// run, and run is entered before Update returns, but run gets no update of its own in
			// that call.
			fsm.Update();
			Assert.Equal(new[] { "enter idle", "update idle", "exit idle", "enter run" }, log);
			Assert.Same(idle, fsm.PreviousState);

			log.Clear();
			// While paused, the pending change to idle still happens, but no OnUpdate runs, so no
			// update line appears.
			fsm.Pause();
			fsm.SetNextState(idle);
			fsm.Update();
			Assert.Equal(new[] { "exit run", "enter idle" }, log);

			log.Clear();
			fsm.Resume();
			// ForceState switches states at once, without an Update call.
			fsm.ForceState(run);
			Assert.Equal(new[] { "exit idle", "enter run" }, log);
		}

		[Fact]
		public void SelvarexFsmDefersNextStateButSetStateChangesAtOnce()
		{
			List<string> log = new List<string>();
			SelvarexState a = new SelvarexState("a");
			SelvarexState b = new SelvarexState("b");
			SelvarexFsm<List<string>> fsm = new SelvarexFsm<List<string>>(log, new SelvarexFsm<List<string>>.StateBase[] { a, b }, a);

			// This only queues b. The constructor does not enter the initial state a, so
			// CurrentState stays null.
			fsm.SetNextState(b);
			Assert.Null(fsm.CurrentState);
			// SetState enters a at once and drops the queued b.
			fsm.SetState(a);
			Assert.Equal(new[] { "enter a" }, log);
			Assert.Null(fsm.NextState);

			fsm.SetNextState(b);
			fsm.Pause();
			// While paused, Update still applies the queued change from a to b but logs no update
			// line.
			fsm.Update();
			Assert.Equal(new[] { "enter a", "exit a", "enter b" }, log);
			Assert.Same(a, fsm.PreviousState);
		}
	}
}
