namespace UpgraderPlus
{
    public enum CursorType
    {
        CT_NORMAL = (int)0x00000,
        CT_BUSY   = ((int)0x00001),
    };
}
