/*
 * Basic FTP actions, numbered 0 (LIST) to 5 (CLOSE) in declaration order.
 */
namespace UpgraderPlus
{
    public enum FTPOperations
    {
        LIST = 0,
        PUT,
        GET,
        READ,
        DELETE,
        CLOSE
    };
}
