using System;

namespace UpgraderPlus
{
    /// <summary>
    /// Each value is its command plus 4096 (0x1000), so 4241 answers ANT_FW_INFO 145. Keep both
    /// enums in step when adding a pair.
    /// </summary>
    public enum ZINGResponses
    {
        //Version Information..
        //System response cmds - 4097 - 4224
        VERSION_RESPONSE = 4100,
        RESET_RESPONSE = 4109,

        // Responses to commands sent when the gps is in bypass mode.

        GPS_BYPASS_MODE_RESPONSE = 4901,
        GPS_TEST_DATA_RESPONSE = 4902,

        CHKDSK_RESPONSE = 4120,
        HALT_GPRS_STACK_RESPONSE = 4121,
		
		/****
        * NEW RESPONSES AS OF BINARY 2.30.30
        * ****/

        //returns the current PIC software release
        PIC_REL_INFO_CNF = 4225,

        //WLAN revision request
        WLAN_VERSION_CNF = 5146,

        //Not ZING, just another Mem_Write response
        MEM_WRITE_CNF = 4102,

        //Antenna Update IAC 
        UPGRADE_ANT_FW_CNF = 4240,

        //returns unit info for the current antenna..
        ANT_FW_INFO_CNF = 4241,

        //returns manual info of the required pic type for upgrade..
        RELEASE_INFO_CNF = 4242
    }
}
