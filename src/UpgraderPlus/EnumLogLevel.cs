/*
 * Severity passed to Logging.LogMessage, from ERROR_REPORT (0) to DETAIL (3).
 */
namespace UpgraderPlus
{
    public enum EnumLogLevel
    {
        ERROR_REPORT =0,
        INFO = 1,
        VERBOSE = 2,
        DETAIL = 3
    };
}
