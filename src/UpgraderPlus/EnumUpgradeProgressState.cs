/*
 * Progress stage of an upgrade, counting up from INVALID (0) to PIC_FW (4).
 */
namespace UpgraderPlus
{
    public enum EnumUpgradeProgressState
    {
        UPG_PROGRESS_INVALID,
        UPG_PROGRESS_IDLE,
        UPG_PROGRESS_SW_BIN,
        UPG_PROGRESS_ANT_FW,    
        UPG_PROGRESS_PIC_FW
    };
}
