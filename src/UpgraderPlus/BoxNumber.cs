namespace UpgraderPlus
{
    /// <summary>
    /// Number of boxes that are there on the UI
    /// will serve the purpose of example so that user knows
    /// how to index the box via a command
    /// </summary>
    public enum BoxNumber { BOX1=1, BOX2, BOX3, BOX4 };
}
