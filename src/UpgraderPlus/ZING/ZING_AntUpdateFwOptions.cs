namespace UpgraderPlus
{
    public enum ZING_AntUpdateFwOptions
    {
        /// <summary>
        /// Starts at 1, so the options that follow are 2, 3 and 4.
        /// </summary>
        SPFW_REQUESTUNITINFO_CMD = 1,   //NOTE - DO NOT SET THIS OPTION!!!
        SPFW_DOWNLOADFILE_CMD,
        SPFW_SENDEXIT_CMD,
        SPFW_SENDRESET_CMD
    };
}
