// Stand-in for the SmartFox client library's ISFSObject: the typed key/value container interface.
#nullable disable
namespace Sfs2X.Entities.Data
{
	/// <summary>
	/// Covers part of the library's interface: ContainsKey, Double and Short accessors are absent.
	/// </summary>
	public interface ISFSObject
	{
		void PutInt(string key, int value);
		void PutLong(string key, long value);
		void PutFloat(string key, float value);
		void PutBool(string key, bool value);
		void PutUtfString(string key, string value);
		void PutByteArray(string key, Sfs2X.Util.ByteArray value);
		void PutSFSObject(string key, ISFSObject value);
		void PutSFSArray(string key, ISFSArray value);

		int GetInt(string key);
		long GetLong(string key);
		float GetFloat(string key);
		bool GetBool(string key);
		string GetUtfString(string key);
		Sfs2X.Util.ByteArray GetByteArray(string key);
		ISFSObject GetSFSObject(string key);
		ISFSArray GetSFSArray(string key);
	}
}
