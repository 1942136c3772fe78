/*
 * The main window, which the platform object drives. Clicks and menu choices go out through the
 * platform field. The platform calls back, from any thread, to set the status, buttons, version
 * labels, progress bar, light and cursor. Each of those calls goes through RunOnUI, which queues
 * the change to the UI thread. Version strings are kept in fields, and ShowBoxContents repaints
 * the labels from them.
 */
using System;
using System.Collections.Generic;
using System.Drawing;
using System.Reflection;
using System.Windows.Forms;

namespace UpgraderPlus
{
    /// <summary>
    /// The main window: the Software box (box 1), the Upgrade and Restore buttons,
    /// the status line, the progress bar and the menus. Every public method may be
    /// called from any thread; the change is made on the UI thread.
    /// </summary>
    public class StateUI : Form
    {
        public const String STR_SOFTWARE_COMPONENT = "Software";

        /// <summary>
        /// This must be assigned before the user can click; every handler dereferences it.
        /// </summary>
        public TerminalPlatform platform;

        /// <summary>
        /// These are read and written on the calling thread. Only the labels that show them are
        /// updated on the UI thread.
        /// </summary>
        private String strCurrVersion = "";
        private String strNewVersion = "";

        private CheckBox chkSoftware = new CheckBox();
        private Label lblCurrVersion = new Label();
        private Label lblNewVersion = new Label();
        private CircularPanel pnlLight = new CircularPanel();
        private Button btnUpgrade = new Button();
        private Button btnRestore = new Button();
        private Label lblStatus = new Label();
        private ProgressBar prgUpload = new ProgressBar();

        #region UI_CONSTRUCTOR
        public StateUI()
        {
            Text = "UpgraderPlus";
            ClientSize = new Size(440, 250);
            FormBorderStyle = FormBorderStyle.FixedSingle;
            MaximizeBox = false;

            MenuStrip menu = new MenuStrip();
            ToolStripMenuItem mnuTools = new ToolStripMenuItem("Tools");
            // The handlers read platform at click time, so the field can be set after the
            // constructor runs.
            mnuTools.DropDownItems.Add("Get Software Version", null, delegate { platform.HandleGetVersionMenuClicked(); });
            mnuTools.DropDownItems.Add("Reset Terminal", null, delegate { platform.HandleResetTerminalMenuClicked(); });
            mnuTools.DropDownItems.Add("Configure Modem Interface", null, delegate { platform.HandleUpdateIpMenuClicked(); });
            ToolStripMenuItem mnuHelp = new ToolStripMenuItem("Help");
            mnuHelp.DropDownItems.Add("About", null, delegate
            {
                AssemblyName assembly = Assembly.GetExecutingAssembly().GetName();
                // The About text is the assembly name followed by its version.
                platform.HandleAboutMenuClicked(assembly.Name + " " + assembly.Version);
            });
            menu.Items.Add(mnuTools);
            menu.Items.Add(mnuHelp);

            GroupBox grpBox1 = new GroupBox();
            grpBox1.Text = "1";
            grpBox1.SetBounds(10, 35, 420, 90);
            chkSoftware.Text = STR_SOFTWARE_COMPONENT;
            chkSoftware.Checked = true;
            chkSoftware.SetBounds(10, 20, 100, 24);
            lblCurrVersion.SetBounds(120, 22, 230, 20);
            lblNewVersion.SetBounds(120, 52, 230, 20);
            pnlLight.Location = new Point(370, 30);
            grpBox1.Controls.AddRange(new Control[] { chkSoftware, lblCurrVersion, lblNewVersion, pnlLight });

            btnUpgrade.Text = "Upgrade";
            btnUpgrade.SetBounds(10, 135, 100, 28);
            // Both buttons start disabled; only EnableButtons turns them on.
            btnUpgrade.Enabled = false;
            // The selection is taken at click time; the list is empty when the Software box is
            // cleared.
            btnUpgrade.Click += delegate { platform.HandleUpgradeButtonClicked(GetComponentsSelected()); };
            btnRestore.Text = "Restore";
            btnRestore.SetBounds(120, 135, 100, 28);
            btnRestore.Enabled = false;
            btnRestore.Click += delegate { platform.HandleRestoreButtonClicked(GetComponentsSelected()); };

            lblStatus.Name = "lblStatus";
            lblStatus.SetBounds(10, 175, 420, 20);
            prgUpload.SetBounds(10, 205, 420, 20);
            prgUpload.Visible = false;

            Controls.AddRange(new Control[] { grpBox1, btnUpgrade, btnRestore, lblStatus, prgUpload, menu });
            MainMenuStrip = menu;
            // Shows the two labels with empty versions until SetBoxContents fills them.
            ShowBoxContents();
        }//end-constructor
        #endregion //UI_CONSTRUCTOR

        #region UI_UPDATES
        public void RunOnUI(MethodInvoker action)
        {
            try
            {
                // InvokeRequired is also false before the window handle exists, and then the
                // action runs at once on the calling thread. BeginInvoke does not wait, so callers
                // on other threads return before the change is made.
                if (InvokeRequired)
                {
                    BeginInvoke(action);
                }
                else
                {
                    action();
                }
            }
            catch (InvalidOperationException)
            {
                //Window closed.
            }
        }//end-RunOnUI()

        public void SetStatus(String strStatus)
        {
            // Logged at once on the caller's thread, even though the label changes later.
            Logging.LogMessage(EnumLogLevel.VERBOSE, "Status: " + strStatus);
            RunOnUI(delegate { lblStatus.Text = strStatus; });
        }

        public void disableRestoreButton()
        {
            RunOnUI(delegate { btnRestore.Enabled = false; });
        }

        public void EnableButtons(bool blnUpgrade, bool blnRestore)
        {
            RunOnUI(delegate
            {
                btnUpgrade.Enabled = blnUpgrade;
                btnRestore.Enabled = blnRestore;
            });
        }

        public String GetBoxContents(BoxNumber box, BoxsContent content)
        {
            // Only the content kind is used to pick the value: NEW_VERSION returns the new
            // version, and every other kind returns the current one.
            return content == BoxsContent.NEW_VERSION ? strNewVersion : strCurrVersion;
        }

        public void SetBoxContents(BoxNumber box, BoxsContent content, String strValue)
        {
            if (content == BoxsContent.NEW_VERSION)
            {
                strNewVersion = strValue;
            }
            else
            {
                strCurrVersion = strValue;
            }
            // The field changes now; the labels are repainted later on the UI thread.
            RunOnUI(ShowBoxContents);
        }

        private void ShowBoxContents()
        {
            lblCurrVersion.Text = "Current version: " + strCurrVersion;
            lblNewVersion.Text = "New version: " + strNewVersion;
        }

        public void UpdateProgressBar(int value)
        {
            // Values above Maximum (100 unless changed) are clamped instead of throwing.
            RunOnUI(delegate { prgUpload.Value = Math.Min(value, prgUpload.Maximum); });
        }

        public void ShowProgressBar(bool blnVisible)
        {
            RunOnUI(delegate
            {
                // Reset on both showing and hiding, so the next upload starts from an empty bar.
                prgUpload.Value = 0;
                prgUpload.Visible = blnVisible;
            });
        }

        public void SetCursor(CursorType enmCursor)
        {
            // Any value other than CT_BUSY restores the default cursor.
            RunOnUI(delegate { Cursor = enmCursor == CursorType.CT_BUSY ? Cursors.WaitCursor : Cursors.Default; });
        }

        public void SetLight(Color color)
        {
            RunOnUI(delegate { pnlLight.BackColor = color; });
        }

        public void ShowMessage(String strMessage, String strCaption, MessageBoxIcon icon)
        {
            Logging.LogMessage(EnumLogLevel.INFO, "Message: " + strMessage);
            // The box is owned by this window. A caller on a worker thread is not blocked while it
            // is open; a caller on the UI thread waits until it closes.
            RunOnUI(delegate { MessageBox.Show(this, strMessage, strCaption, MessageBoxButtons.OK, icon); });
        }
        #endregion //UI_UPDATES

        /// <summary>
        /// Returns ["Software"] when the box is checked, else an empty list.
        /// </summary>
        private List<String> GetComponentsSelected()
        {
            List<String> componentsSelected = new List<String>();
            if (chkSoftware.Checked)
            {
                componentsSelected.Add(STR_SOFTWARE_COMPONENT);
            }
            return componentsSelected;
        }
    }
}
