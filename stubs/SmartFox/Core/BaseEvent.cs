// Stand-in for the SmartFox client library's BaseEvent and EventListenerDelegate: an event type
// name plus its parameters, handed to the listeners registered for that type.
#nullable disable
using System.Collections;

namespace Sfs2X.Core
{
	public delegate void EventListenerDelegate(BaseEvent evt);

	public class BaseEvent
	{
		public string Type { get; private set; }
		public IDictionary Params { get; private set; }

		public BaseEvent(string type, IDictionary args)
		{
			Type = type;
			Params = args ?? new Hashtable();
		}
	}
}
