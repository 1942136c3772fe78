/*
 * Starts the application. Settings.xml must sit beside the executable; without it an error box is
 * shown and the program returns before any window exists. Otherwise it builds the main window,
 * attaches the platform with the loaded settings, runs the message loop, and closes the log once
 * the window has closed.
 */
using System;
using System.IO;
using System.Windows.Forms;

namespace UpgraderPlus
{
    public static class Program
    {
        [STAThread]
        public static void Main()
        {
            Application.EnableVisualStyles();
            String strSettingsFile = Path.Combine(AppDomain.CurrentDomain.BaseDirectory, UIConfiguration.STR_SETTINGS_FILE_NAME);
            if (!File.Exists(strSettingsFile))
            {
                MessageBox.Show(InformationMessage.NoConfiguration + Environment.NewLine + InformationMessage.ApplicationExits,
                                "UpgraderPlus", MessageBoxButtons.OK, MessageBoxIcon.Error);
                return;
            }

            StateUI ui = new StateUI();
            // The platform is set before Application.Run because the menu and button handlers use
            // it as soon as the user clicks.
            ui.platform = new TalrivoPlatform(ui, UIConfiguration.Load(strSettingsFile));
            Application.Run(ui);
            Logging.LogCloseFile();
        }//end-Main()
    }
}
