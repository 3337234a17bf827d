// Stand-in for the SmartFox client library's ByteArray: a holder for a raw byte buffer.
#nullable disable
namespace Sfs2X.Util
{
	public class ByteArray
	{
		public byte[] Bytes { get; set; }

		public ByteArray()
		{
			Bytes = System.Array.Empty<byte>();
		}
	}
}
