/*
 * Holds fixed progress and status texts reported to the user while connecting, preparing,
 * upgrading or restoring a terminal. Entries ending in a space are meant to be joined with further
 * text, such as a version or another message. Entries ending in an ellipsis or a period read as
 * standalone lines.
 */
using System;
using System.Collections.Generic;

namespace UpgraderPlus
{
    /// <summary>
    /// Periodic progress information of the upgrader
    /// </summary>
    public static class InformationMessage
    {
        /// <summary>
        /// Ends with a colon and a space so a list of reasons can follow.
        /// </summary>
        public const String HereAreTheReasons = "Reasons for failure: ";
        public const String OperationCancelled = "Operation cancelled";
        /// <summary>
        /// This runs to several clauses, and its trailing space lets another sentence be appended.
        /// </summary>
        public const String UpgradeMayContinue = "Upgrade process may be continued if connectivity to the terminal is restored. ";
        public const String NoConfiguration = "No configuration found! ";
        public const String ApplicationExits = "Application will exit. ";
        public const String InitializationSuccessful = "Upgrader Initialization Successful. ";
        /// <summary>
        /// This entry and the next end with "version " so the version string can be appended
        /// directly.
        /// </summary>
        public const String RestoringVersion = "Restoring Talrivo terminal with version ";
        public const String UpgradingVersion = "Upgrading Talrivo terminal with version ";
        /// <summary>
        /// The texts from here to BackupSuccessful report preparation work done before uploading,
        /// namely cleanup and backup.
        /// </summary>
        public const String PreparingForUpgrade = "Preparing Terminal FileSystem for Upgrade.. ";
        public const String CleaningUp = "Cleaning up obsolete files";
        public const String BackingUp = "Backing up current Release ...";
        public const String BackupSuccessful = "Release Backup Successful !";
        public const String CheckingReadiness = "Checking Terminal Readiness ...";
        public const String WaitingForReadiness = "Waiting for Terminal Readiness ...";
        public const String RetrievingVersion = "Retrieving terminal software version. ";
        public const String VersionRetrieved = "Software version successfully retrieved. ";
        public const String UploadingSoftware = "Uploading software! Wait... ";
        public const String UpgradeCompleted = "Upgrade completed! ";
        /// <summary>
        /// Several texts such as this one end with "... " including a space, so more text can
        /// follow on the same line.
        /// </summary>
        public const String UpgradeInProgress = "Upgrade in Progress ... ";
        public const String UploadSuccess = "Successfully uploaded! Wait... ";
        public const String RestoreSuccess = "Successfully restored! Wait... ";
        public const String Connecting = "Connecting... ";
        public const String Connected = "Connected! ";
        public const String CheckingConnection = "Checking connection... ";
        /// <summary>
        /// Attempting and Continuing end with a space, ready for further text.
        /// </summary>
        public const String Attempting = "Attempting Upgrade ";
        public const String UpgradeBlocked = "Upgrade blocked. ";
        public const String Continuing = "Continuing Upgrade ";
        public const String UpgradeAfterRestart = "Upgrade will continue after Restart. ";
        public const String RecoveringImage = "Recovering Image. ";
        public const String UploadingImage = "Uploading Image file... ";
        public const String DownloadingImage = "Downloading terminal Image to PC...";
        public const String DiskReady = "Terminal Disk ready. ";
        public const String StackReady = "Terminal Protocol Stack ready. ";
        public const String ReceivedRelaseInfo = "Received Release Information. ";
        public const String Restarting = "Terminal is restarting... ";
        public const String Resetting = "Resetting terminal... ";
        public const String RetryVersionRequest = "Retry Software version request. ";
        /// <summary>
        /// TerminalMayNotWork has no trailing space, so any text joined after it needs a separator.
        /// </summary>
        public const String TerminalMayNotWork = "Upgrader functions may not work as intended";
        public const String ProceedWithCaution = "Proceed with caution. ";
        public const String CannotClose = "Application cannot be closed! ";
        /// <summary>
        /// The entries from here on concern the PIC and ADU firmware steps and the battery checks,
        /// as their texts state.
        /// </summary>
        public const String TerminalDisplaysNoSW = "The unit may display 'No Software' momentarily during the PIC Upgrade process. ";
        public const String TerminalNoRestart = "The Terminal DOES NOT automatically restart after PIC Upgrade. ";
        public const String BatteryDetected = "Battery detected. ";
        public const String PreparingForPICUpgrade = "Preparing for PIC-Upgrade... ";
        public const String UpgradingADU = "Upgrading ADU Firmware ...";            
        public const String ADUGetFlashInfo = "Getting ADU Flash Manager unit info ...";
        public const String RestartBeforePICReflash = "Restart terminal prior to PIC reflash.";
        public const String SendingPICReflash = "Sending PIC reflash command.";
        public const String FetchingPICInfo = "Fetching PIC Release Info ...";
        /// <summary>
        /// The last two entries end with two periods rather than the three used elsewhere.
        /// </summary>
        public const String RetrievingBinFiles = "Retrieving list of binary files..";
        public const String RetrievingWLAN = "Retrieving WLAN version info...";
    }
}
