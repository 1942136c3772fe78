namespace UpgraderPlus
{
    public enum EnumUpgradeState
    {
        UPG_STATE_INVALID,
        /// <summary>
        /// Values run 1 to 4 here; INVALID at 0 is what an unassigned field holds.
        /// </summary>
        UPG_STATE_IDLE,         //IDLE - N/A Not Upgraded Yet..
        UPG_STATE_BIN_DONE,     //Completed Binary Upgrade
        UPG_STATE_ANT_DONE,     //Completed Antenna Upgrade
        UPG_STATE_PIC_DONE     //Completed PIC Upgrade
    };
}
