/*
 * Level passed to Logger.WriteEntry; the exception handlers here all log at Release.
 */
namespace SecurOs
{
    internal enum LoggerMsgLevel
    {
        Release = 1,
        Debug = 2,
    }
}
