// Stand-in for PlayMaker's FsmEvent: an event of a state machine, known by its name; transitions
// match events by name, so an FsmEvent of one FSM works on another that has an event of that name.
namespace HutongGames.PlayMaker
{
	public class FsmEvent
	{
		private readonly string m_name;

		internal FsmEvent(string p_name)
		{
			m_name = p_name;
		}

		public string Name
		{
			get { return m_name; }
		}
	}
}
