/*
 * Holds fixed step-by-step instructions shown to the user when an operation needs manual action,
 * such as checking connections, power cycling the terminal or restarting the program. Callers can
 * combine several of them, for example after PleaseDoTheFollowing, into one prompt.
 */
using System;

namespace UpgraderPlus
{
    /// <summary>
    /// Instructions of action to the user
    /// </summary>
    public static class InstructionMessage
    {

        /// <summary>
        /// Introduces an ordered list of the steps that follow, and ends with a space.
        /// </summary>
        public const String PleaseDoTheFollowing = "Please perform the following steps in the order ";
        public const String PleaseConfirmSelection = "Please confirm your selection ";
        /// <summary>
        /// Ends with a colon and a space so the release name can be appended.
        /// </summary>
        public const String DoYouWantToRestoreThis = "Do you want to proceed Restoring the Release: ";
        public const String DoYouWantToUpgradeThese = "Do you want to proceed upgrading the following items? ";
        public const String RestartUpgrader = "Close and restart Upgrader. ";
        /// <summary>
        /// Refers to menu paths by their displayed text, so these strings must be kept in step if
        /// those menus are renamed.
        /// </summary>
        public const String GoToMenuSoftwareVersion = "Select the menu: 'Tools -> Get Software Version' to check terminal connectivity.";
        public const String ProceedIfConnected = "Continue if connectivity is alright.";
        public const String CheckIP = "Please check and configure the correct terminal's IP address 'Tools -> Configure Modem Interface";
        public const String TryAgain = "Click 'OK' and try again. ";
        public const String EnterIP = "Please enter terminal's IP address.";
        public const String ExitOtherApplication = "Please exit all other Applications before reattempting Upgrade. ";
        public const String DoYouWantToCloseApplication = "Do you want to Close the Upgrader now? ";
        public const String RetryOperation = "Please retry operation. ";
        public const String RepeatProcess = "Repeat upgrade process. ";
        /// <summary>
        /// Ends with a colon and a space so the default IP address can be appended.
        /// </summary>
        public const String UseDefaultIP = "Re-attempt using the default IP address: ";
        public const String InstallProgram = "Please install the upgrade program on this Computer.";
        /// <summary>
        /// Parenthesised so it can trail another message.
        /// </summary>
        public const String SeeLogForDetails = "(See log file for details.) ";
        public const String PowerCycleTerminal = "Please power cycle the Talrivo terminal manually.";
        public const String RestartTerminal = "Power down and power up the terminal.";
        public const String CheckPower = "Make sure terminal is Powered up.";
        public const String CheckCable = "Check all cable connections.";
        public const String CheckConnection = "Please check connection";
        public const String CheckAllConnection = "Please recheck all terminal connections.";
        /// <summary>
        /// The checks from here to ClickOKWhenUp cover power, the battery and other Telnet sessions
        /// around a restart.
        /// </summary>
        public const String EnsurePluggedToPowerSource = "Make sure the terminal has DC-power cord connected. ";
        public const String EnsureNoBattery = "Make sure the Battery is NOT connected. ";
        public const String EnsureNoConnection = "Make sure there is other no active Telnet session to the TE.";
        public const String PowerUpTerminal = "Power-up the terminal manually by pressing the Power-button. ";
        public const String WaitForTerminal = "Wait until the the unit is Powered up. ";
        public const String ClickOKWhenUp = "Click 'OK' to continue when the unit is up. ";
        public const String ConnectCorrectTerminal = "Please Connect Correct Talrivo terminal and try again.";
        public const String ContactTechnicalSupport = "If it fails again, contact technical support.";
        /// <summary>
        /// DoNotInterrupt keeps a trailing space but PleaseWait does not, so any text joined after
        /// PleaseWait needs a separator.
        /// </summary>
        public const String DoNotInterrupt = "Please Do Not Interrupt ! ";
        public const String PleaseWait = "Please wait...";
        public const String EnsureOneBinary = "Please make sure there is only one binary file in the directory.";
        public const String WlanStatusRetry = "WLAN Status failure. Retrying...";
        public const String CloseActiveTelnetConnection = "Please Close all active Telnet connections to terminal. ";
        /// <summary>
        /// Notes for the PIC upgrade: it needs a manual power-up and no battery connected.
        /// </summary>
        public const String ManualRestartAfterPICUpgrade = "The user needs to manually Power-up the Unit following the PIC Upgrade when prompted. ";
        public const String RemoveBatteryAndRetry = "Remove the Battery and retry the PIC Upgrade. ";
        /// <summary>
        /// Ends with "in " so a folder path can be appended.
        /// </summary>
        public const String PICCopyFile = "Please copy PIC file in ";
    }
}
