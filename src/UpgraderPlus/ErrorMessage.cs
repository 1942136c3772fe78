/*
 * Holds fixed texts shown to the user when an operation fails, and callers concatenate them into
 * one message. Most end with a space so the next piece can follow directly, while a few are
 * complete sentences ending in a period.
 */
using System;

namespace UpgraderPlus
{
    /// <summary>
    /// Error or exception messages to display to User
    /// </summary>
    public static class ErrorMessage
    {
        /// <summary>
        /// Because these are const, each string is copied into every referencing site at compile
        /// time, so editing one means rebuilding those callers.
        /// </summary>
        public const String CannotConnect = "Cannot connect to terminal. ";
        public const String ConnectionTimeout = "Connection timeout. ";
        public const String Disconnected = "Disconnected from terminal. ";
        public const String UnexpectedErrorOccured = "Unexpected Error Occurred ";
        public const String IncorrectLogin = "Incorrect Username or Password! ";
        public const String NoRestoreFile = "No Restore versions available. ";
        /// <summary>
        /// This entry and the next three end with a space, ready for a file name or path to be
        /// appended.
        /// </summary>
        public const String CannotOpenFile = "Unable to open file ";
        public const String CannotWriteFile = "Unable to write to file ";
        public const String CannotReadFile = "Unable to read file ";
        public const String CannotFindFile = "Unable to find the binary file ";
        public const String CannotFindProgram = "Unable to find upgrade program home directory ";
        /// <summary>
        /// Unlike most entries, this ends without a trailing space, so any text appended after it
        /// needs its own separator.
        /// </summary>
        public const String MoreThanOneBinary = "There is more than one binary file in the application's home directory.";
        public const String CannotOpenLogFile = "Unable to open log file ";
        public const String CannotWriteLogFile = "Error writing to log file ";
        public const String UpgradeNotPossible = "Upgrade not possible. ";
        public const String RestoreNotPossible = "Restore not possible. ";
        public const String ConflictDetected = "Release Series conflict detected. ";
        public const String ImageNotExist = "Image-file does not exist on terminal. ";
        public const String LogFileNotExist = "Log file doesn't exist. ";
        public const String UnableToReset = "Unable to reset Talrivo terminal.";
        public const String NoResponseTo = "No response to Mem Write request.";
        public const String UpgradeFailed = "Upgrade failed. ";
        public const String RestoreFailed = "Restored failed. ";
        public const String OperationFailed = "Operation failed. ";
        public const String VersionRequestFailed = "Software version request failed.";
        /// <summary>
        /// A prefix with a trailing space, so a code can be appended directly after it.
        /// </summary>
        public const String FailureCode = "Failure code : ";
        public const String UpgradeNotAllowed = "You will not be allowed to upgrade software.";
        public const String NotDefaultIP = "Terminal IP address is configured as non-default ";
        public const String WrongTerminal = "Wrong Terminal type!";
        public const String IncompatibleUpgrader = "You are trying to use Upgrader on an incompatible terminal.";
        /// <summary>
        /// The embedded newline splits this message over two lines when displayed.
        /// </summary>
        public const String TerminalHasNewerFirmware = "You are trying to use this Upgrader on a terminal\n that has newer firmware than this Upgrader. ";
        public const String UseNewerUpgrader = "Please use a newer Upgrader version.";
        public const String PICNotFound = "Unable to find pic-binary in home directory ";
        public const String ADUNotFound = "Unable to find ADU-binary IAC ";
        public const String ADUConflict = "ADU-Type conflict. ";
        public const String GPSFailure = "GPS bypass request failure.";
        /// <summary>
        /// Ends with a colon and a space so the command that drew the unknown reply can be
        /// appended.
        /// </summary>
        public const String UnknownZing = "Received unknown ZING response to command: ";
    }
}
