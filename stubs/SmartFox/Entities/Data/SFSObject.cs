// Stand-in for the SmartFox client library's SFSObject: a key/value map of int, long, float, bool,
// utf string, byte array, nested SFSObject and SFSArray values. A getter of a missing key returns
// the type's default (0, false, null).
#nullable disable
using System.Collections.Generic;
using Sfs2X.Util;

namespace Sfs2X.Entities.Data
{
	public class SFSObject : ISFSObject
	{
		// Insertion-ordered entries; read and written directly by WireCodec.
		internal readonly List<KeyValuePair<string, object>> Entries = new List<KeyValuePair<string, object>>();

		internal void Put(string key, object value)
		{
			for (int i = 0; i < Entries.Count; i++)
			{
				if (Entries[i].Key == key)
				{
					Entries[i] = new KeyValuePair<string, object>(key, value);
					return;
				}
			}
			Entries.Add(new KeyValuePair<string, object>(key, value));
		}

		private T Get<T>(string key)
		{
			for (int i = 0; i < Entries.Count; i++)
			{
				if (Entries[i].Key == key)
				{
					return Entries[i].Value is T ? (T)Entries[i].Value : default(T);
				}
			}
			return default(T);
		}

		public void PutInt(string key, int value) { Put(key, value); }
		public void PutLong(string key, long value) { Put(key, value); }
		public void PutFloat(string key, float value) { Put(key, value); }
		public void PutBool(string key, bool value) { Put(key, value); }
		public void PutUtfString(string key, string value) { Put(key, value); }
		public void PutByteArray(string key, ByteArray value) { Put(key, value); }
		public void PutSFSObject(string key, ISFSObject value) { Put(key, value); }
		public void PutSFSArray(string key, ISFSArray value) { Put(key, value); }

		public int GetInt(string key) { return Get<int>(key); }
		public long GetLong(string key) { return Get<long>(key); }
		public float GetFloat(string key) { return Get<float>(key); }
		public bool GetBool(string key) { return Get<bool>(key); }
		public string GetUtfString(string key) { return Get<string>(key); }
		public ByteArray GetByteArray(string key) { return Get<ByteArray>(key); }
		public ISFSObject GetSFSObject(string key) { return Get<ISFSObject>(key); }
		public ISFSArray GetSFSArray(string key) { return Get<ISFSArray>(key); }
	}
}
