namespace UpgraderPlus
{
    /// <summary>
    /// Values are explicit and out of order. Each command pairs with a response 4096 higher, for
    /// example VERSION_CMD 4 and VERSION_RESPONSE 4100.
    /// </summary>
    public enum ZINGCommands
    {
        RESET_DONE = 0,
        VERSION_CMD = 4,
        RESET_CMD = 13,

        // Commands used when the gps is in bypass mode.
        GPS_BYPASS_MODE_CMD = 805,
        GPS_TEST_DATA_CMD = 806,

        CHKDSK_CMD = 24,
        HALT_GPRS_STACK = 25,
		
		/****
        * NEW COMMANDS AS OF BINARY 2.30.30
        * ****/
        //Mem_write Upgrade BIN file
        MEM_WRITE = 6,

        //returns the current PIC software release
        PIC_REL_INFO = 129,

        //WLAN revision request
        WLAN_VERSION_REQ = 1050,

        //Must now set this and response state to 0x90 to 0x92
        UPGRADE_ANT_FW = 144,

        //returns unit info for the current antenna..
        ANT_FW_INFO = 145,

        //returns manual info of the required pic type for upgrade..
        RELEASE_INFO = 146
    }
}
