/*
 * Chooses between a normal and a busy cursor, as bit values.
 */
namespace UpgraderPlus
{
    public enum CursorType
    {
        CT_NORMAL = 0x00000,
        CT_BUSY   = 0x00001,
    };
}
