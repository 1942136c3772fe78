/*
 * Helpers that turn values into text for log and status lines. Enum names come from ToString.
 */
using System;

namespace UpgraderPlus
{
    public static class Utility
    {
        public static String SearchAndReplace(String strSource, String strFind, String strReplace)
        {
            // Replaces every occurrence with an ordinal match. An empty strFind throws
            // ArgumentException.
            return strSource.Replace(strFind, strReplace);
        }

        /// <summary>
        /// Name and number of a ZING command, for the log.
        /// </summary>
        public static String ZingInfo(ZINGCommands enmCommand)
        {
            // A command whose value is 5 appears as its name followed by " (5)".
            return enmCommand.ToString() + " (" + (int)enmCommand + ")";
        }

        public static String Util_SwUpgPrepStateString(EnumUpgradePrepState enmState)
        {
            // A value with no named member comes out as its number.
            return enmState.ToString();
        }

        public static String CurrentUpgradeState(FTPCommands enmCommand)
        {
            return enmCommand.ToString();
        }
    }
}
