// Stand-in for the SmartFox client library's SFSArray: an ordered list of values (here only
// SFSObjects are added; the codec carries any value type).
#nullable disable
using System.Collections.Generic;

namespace Sfs2X.Entities.Data
{
	public class SFSArray : ISFSArray
	{
		// Read and written directly by WireCodec.
		internal readonly List<object> Items = new List<object>();

		public int Size() { return Items.Count; }
		public object GetElementAt(int index) { return Items[index]; }
		public void AddSFSObject(ISFSObject value) { Items.Add(value); }
	}
}
