// Stand-in for the SmartFox client library's LogLevel: the levels a log listener can register for.
#nullable disable
namespace Sfs2X.Logging
{
	public enum LogLevel
	{
		DEBUG,
		INFO,
		WARN,
		ERROR
	}
}
