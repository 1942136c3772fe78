using System;

namespace UpgraderPlus
{
    /// <summary>
    /// Type of content of a particular box
    /// </summary>
    public enum BoxsContent { NEW_VERSION, CURRENT_VERSION };
}
