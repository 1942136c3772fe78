using System;
using System.Collections.Generic;
using System.IO;
using System.Windows.Forms;
using System.Reflection;

namespace UpgraderPlus
{
    /// <summary>
    /// Base for a concrete terminal. UI events and communication callbacks arrive through the
    /// abstract Handle methods. The constructor fixes the home, local app-data and backup paths.
    /// </summary>
    public abstract class TerminalPlatform
    {
        // String to store storage folder name
        public const String STR_BACKUP_FOLDER_NAME = "Backup";

        
        // Configuration object
        protected UIConfiguration configuration;
        protected String platformName;
        protected StateUI currStateUI;

        public FileStream logFD;
        public String strHomeDirectory;
        public String strBackupDirectory;
        public String strLocalAppDataLocation;

        /// <summary>
        /// Event Handler for Upgrade Button
        /// </summary>
        /// <param name="componentsSelected"></param>
        public abstract void HandleUpgradeButtonClicked(List<String> componentsSelected);

        /// <summary>
        /// Event Handler for Restore Button
        /// </summary>
        public abstract void HandleRestoreButtonClicked(List<String> componentsSelected); 

        /// <summary>
        /// Event Handler for the Get Software Version menu clicked.
        /// </summary>
        public abstract void HandleGetVersionMenuClicked();

        /// <summary>
        /// Event Handler for the Reset Terminal menu clicked.
        /// </summary>
        public abstract void HandleResetTerminalMenuClicked();

        /// <summary>
        /// Event Handler for the About Menu clicked.
        /// </summary>
        public abstract void HandleAboutMenuClicked(string assemblyInfo);
        
        /// <summary>
        /// Event Handler for Configure
        /// </summary>
        public abstract void HandleUpdateIpMenuClicked();

        /// <summary>
        /// Communication object informs the termianl that there had been a communication error
        /// with the communication object, possibly due to misconfiguration, unavailability of 
        /// services at this time or other errors. 
        /// </summary>
        /// <param name="arg">The object with which the error had occurred</param>
        public abstract void HandleCommunicationError(CommunicationObject arg, CommunicationType communication);
        
        public abstract void HandleDataArrival(CommunicationObject data, CommunicationType communication);

        /// <summary>
        /// this abstract method is called when a communication object has 
        /// sent a command but the termianl does not get an answer within a 
        /// predetermined time.
        /// </summary>
        public abstract void HandleConnectionTimeout(CommunicationType communication);


        /// <summary>
        /// Method invoked when there had been no response, by terminal or remote, to a request sent.
        /// </summary>
        public abstract void HandleResponseTimeout(CommunicationType communication);


        /// <summary>
        /// this abstract method is called by the a communication class when it has
        /// established the requested connection with whatever platform the terminal exists in.
        /// </summary>
        /// <param name="communication"></param>
        public abstract void HandleConnectionEstablished(CommunicationType communication);

        /// <summary>
        /// The concrete terminal should nofity receipt of data via this method after
        /// there had been no error in the communication
        /// </summary>
        /// <param name="result">result of the comunication session</param>
        /// <param name="communication">communication that was used for the transfer</param>
        public abstract void HandleDataSent(CommunicationObject result, CommunicationType communication);

        /// <summary>
        /// Constructor for Terminal platform. Sets up the local home 
        /// and backup directories for upgrader data.
        /// </summary>
        public TerminalPlatform()
        {
            // NOTES: Assembly location is the working app directory
            // while Application properties is getting the temporary
            // user config and log file that will appear after an upgrade

            String assemblyLocation = Assembly.GetExecutingAssembly().Location;
            
            // Home is the folder of the running assembly: "C:\App\UpgraderPlus.exe" gives
            // "C:\App". With no separator in the path, LastIndexOf returns -1 and Substring
            // throws.
            int appPos = assemblyLocation.LastIndexOf(Path.DirectorySeparatorChar);
            strHomeDirectory = assemblyLocation.Substring(0,appPos);
            
            strLocalAppDataLocation = Application.LocalUserAppDataPath;
            
            
            // Both paths end in one separator so file names can be appended by plain
            // concatenation. An empty path would throw on the index here.
            if (strHomeDirectory[strHomeDirectory.Length-1] != Path.DirectorySeparatorChar)
            {
                strHomeDirectory = strHomeDirectory + Path.DirectorySeparatorChar;
            }
            
            if (strLocalAppDataLocation[strLocalAppDataLocation.Length-1] != Path.DirectorySeparatorChar)
            {
                strLocalAppDataLocation = strLocalAppDataLocation + Path.DirectorySeparatorChar;
            }
                        
            // Backup lives under per-user app data, not beside the program, and has no trailing
            // separator. The tests build the same path with Path.Combine.
            strBackupDirectory = strLocalAppDataLocation + STR_BACKUP_FOLDER_NAME;
        }

         /// <summary>
         /// Runs on the finalizer thread at no fixed time after the object becomes unreachable. It
         /// closes the shared log file.
         /// </summary>
         ~TerminalPlatform()
        {
            Logging.LogCloseFile();
        }



        public StateUI GetUIState()
        {
            return currStateUI;
        }

        public UIConfiguration GetConfiguration()
        {
            return configuration;
        }

        public String GetPlatformName()
        {
            return platformName;
        }

        /// <summary>
        /// If no UI state is set yet, the exception is swallowed and only a console line is
        /// written. Any exception from UpdateProgressBar is swallowed the same way.
        /// </summary>
        public void ReportProgress(int value)
        {
            try
            {
                currStateUI.UpdateProgressBar(value);
            }
            catch
            {
                Console.WriteLine("Current state uninitialized");
            }
        }
    }
}
