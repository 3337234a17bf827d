// Stand-in for the SmartFox client library's ISFSArray: the ordered list container interface.
#nullable disable
namespace Sfs2X.Entities.Data
{
	public interface ISFSArray
	{
		int Size();
		object GetElementAt(int index);
		void AddSFSObject(ISFSObject value);
	}
}
