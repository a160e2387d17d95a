/*
 * Holds a settable global data path and logger severity levels, numbered from 0 up to fatal at 4.
 */
namespace Vulcan.Utils
{
	public static class Constants
	{
		public static string ApplicationDataPath;
	}
	
	public enum LoggerSeverityLevel
	{
		LSL_FATAL = 4,
		LSL_ERROR = 3,
		LSL_WARNING = 2,
		LSL_INFO = 1,
		LSL_Logger = 0

	}
}
