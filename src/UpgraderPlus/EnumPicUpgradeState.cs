namespace UpgraderPlus
{
    public enum EnumPicUpgradeState
    {
        PIC_UPG_STATE_PREP_INVALID = 0,
        PIC_UPG_STATE_PREP_INIT_CONNECT,          // CALLED BY UpgradePrep()
        PIC_UPG_STATE_PREP_UNAME_SENT,
        PIC_UPG_STATE_PREP_PASSWD_SENT,
        PIC_UPG_STATE_PREP_LOGGEDIN,
        PIC_UPG_STATE_PREP_CHECK_BATT,
        PIC_UPG_STATE_PREP_CHK_IMG,
        PIC_UPG_STATE_PREP_BKUP_IMG,
        PIC_UPG_STATE_PREP_CREATE_XIMG,
        PIC_UPG_STATE_PREP_REBOOT,
        /// <summary>
        /// Main upgrade states start at 10, right after the prep states, so adding a prep state
        /// shifts every value from here on.
        /// </summary>
        PIC_UPG_STATE_INIT_CONNECT,               // CALLED BY Upgrade()
        PIC_UPG_STATE_UNAME_SENT,
        PIC_UPG_STATE_PASSWD_SENT,
        PIC_UPG_STATE_LOGGEDIN,
        PIC_UPG_STATE_RECOVER_IMG,                //unplug battery to boot to image prompt...
        PIC_UPG_STATE_CHECK_BATT,
        PIC_UPG_STATE_BATT_REBOOT_WAIT,           //wait for 15 to reboot PIC
        PIC_UPG_STATE_REFLASH_SENT,
        PIC_UPG_STATE_WAIT_RESET                 //wait for watchdog to reset terminal.
    };
}
