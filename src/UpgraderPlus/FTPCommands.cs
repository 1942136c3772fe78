/*
 * Identifies the FTP step being requested; NO_ACTION_CMD is 0 and each later member counts up by
 * one.
 */
namespace UpgraderPlus
{
    public enum FTPCommands
    {
        NO_ACTION_CMD = 0,
        GET_IMG_CMD,
        SEARCH_ALL_BIN_FILE,
        CD_TO_BIN_FOLDER,
        DELETE_OLD_BIN_FILE,
        CLS_INI_PROCEED_RAWFTP,
        CLOSE_CONNECTION,
        GET_LOG_CMD,
        UPGRADE_PIC_SA_CMD,
        UPGRADE_ANTENNA_IAC_CMD
    };
}
