/*
 * Tags which channel a terminal callback came through, such as ZING.
 */
namespace UpgraderPlus
{
    public enum CommunicationType
    {
        ZING = 0,
        FTP,
        TELNET,
        TEST
    };
}
