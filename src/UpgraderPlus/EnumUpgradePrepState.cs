namespace UpgraderPlus
{
    public enum EnumUpgradePrepState
    {
        /// <summary>
        /// INVALID is 0, so a field that was never assigned reads INVALID.
        /// </summary>
        UPG_PREP_INVALID,
        UPG_PREP_IDLE,
        UPG_PREP_FS_READY,       // FS ready.. Ready to Upgrade
        UPG_PREP_STACK_READY,    
        UPG_PREP_ALL_DONE
    };
}
