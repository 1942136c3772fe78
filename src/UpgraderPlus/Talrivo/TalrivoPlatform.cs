/*
 * Runs the Talrivo terminal's upgrade, restore, version and reset actions from the main window. UI
 * handlers either start a ZING request or pass the work to the software object. A ZING request
 * stores its command in enmZINGCommand and then connects; HandleConnectionEstablished sends that
 * command, and HandleDataArrival picks the next step from the response code. The public flags and
 * states carry progress from one callback to the next, and the retry flags are cleared at the
 * start of each upgrade or restore so every failing step gets one more try. Work that follows a
 * ZING response starts on the UI thread only after the receive thread has ended.
 */
using System;
using System.Collections.Generic;
using System.Drawing;
using System.IO;
using System.Net;
using System.Text;
using System.Threading;
using System.Windows.Forms;

namespace UpgraderPlus
{
    /// <summary>
    /// The Talrivo terminal: carries the ZING and FTP answers of the terminal to the
    /// upgradable software and to the main window.
    /// </summary>
    public class TalrivoPlatform : TerminalPlatform
    {
        #region GLOBAL_DECLARATIONS
        /// <summary>
        /// Becomes platformName, which titles every message box; the About dialog shows it too.
        /// </summary>
        public const String STR_PLATFORM_NAME = "Talrivo";
        /// <summary>
        /// Appended to strLocalAppDataLocation and opened in Append mode, so the log keeps growing
        /// across runs; FileShare.Read lets other programs read it while it is open.
        /// </summary>
        public const String STR_LOG_FILE_NAME = "UpgraderPlus.log";
        // Time given to the receive thread of a timed-out request to end.
        private const int ZING_RETRY_DELAY = 500;

        /// <summary>
        /// One ZingSender serves every ZING request; SendZingRequest disconnects it before each new
        /// request, so only one ZING exchange runs at a time.
        /// </summary>
        public ZingSender sckzing;
        /// <summary>
        /// Gets the same host as sckzing whenever the address is changed in
        /// HandleUpdateIpMenuClicked.
        /// </summary>
        public FtpSender ftp;
        /// <summary>
        /// FTP results and upgrade steps are forwarded to this object from the callbacks below.
        /// </summary>
        public UpgradableTalrivoSoftware software;

        //Terminal files.
        public String binFilePrefix = "thip2m_";
        /// <summary>
        /// FindNewBinary cuts binFilePrefix.Length characters off a matched name, so this pattern
        /// has to begin with that prefix: "thip2m_2_30_31_0.bin" loses its extension and the
        /// 7-character prefix, leaving "2_30_31_0".
        /// </summary>
        public String binFilePattern = "thip2m_*.bin";
        public String imageDirectoryName = "bin";
        public String imagePointerFileName = "image";

        /// <summary>
        /// If this is empty, SendZingRequest asks for an address and sends nothing.
        /// </summary>
        public String strIPAddress;
        public String strImagePointerFile;
        public String strCurrentExecutable = "";

        //Upgrade states.
        public ZINGCommands enmZINGCommand;
        /// <summary>
        /// HandleCommunicationError retries an FTP failure only while this holds GET_IMG_CMD or
        /// SEARCH_ALL_BIN_FILE.
        /// </summary>
        public FTPCommands enmFTPCommand = FTPCommands.NO_ACTION_CMD;
        /// <summary>
        /// Set to FS_READY by a CHKDSK response or STACK_READY by a HALT_GPRS_STACK response just
        /// before software.Upgrade is queued.
        /// </summary>
        public EnumUpgradePrepState upgPrepState = EnumUpgradePrepState.UPG_PREP_INVALID;
        /// <summary>
        /// RESET_RESPONSE treats UPG_STATE_BIN_DONE as a finished upgrade and sets this back to
        /// IDLE.
        /// </summary>
        public EnumUpgradeState currUpgradeState = EnumUpgradeState.UPG_STATE_IDLE;

        /// <summary>
        /// Set by a version response and cleared by DisableFTPbuttons after any reset response.
        /// </summary>
        public bool blnIsOkToFTP;
        /// <summary>
        /// Set on a connection timeout or a ZING communication error, and cleared once a connection
        /// is made.
        /// </summary>
        public bool blnConnectionDown;
        /// <summary>
        /// While set, HandleDataSent sends uploads to RestoreUploadComplete and CHKDSK/stack
        /// responses start no upgrade step; a reset response or a final FTP failure clears it.
        /// </summary>
        public bool blnIsRestoreInProgress;
        /// <summary>
        /// Allows one repeat of a timed-out version request; it is re-armed on every Get Version
        /// click and on each window show.
        /// </summary>
        public bool blnRetryVersionFetch;
        public bool blnHasImageFile;
        public bool blnDeletionsPending;
        public bool blnGPSBypassModeRspRecvd;

        //Terminal modes, from the settings.
        public bool blnFactoryUpgradeMode;
        public bool blnBootRomMode;
        public bool blnOldBootRom;

        /// <summary>
        /// The Upgrade button is enabled after a version response only when exactly one binary was
        /// found.
        /// </summary>
        private bool blnNewBinaryFound;
        /// <summary>
        /// Allows one repeat of the WLAN version request per upgrade click.
        /// </summary>
        private bool blnWlanStatusRetried;
        /// <summary>
        /// Allows one FTP retry; any FTP success clears it, and so does the start of an upgrade or
        /// restore.
        /// </summary>
        private bool blnFTPRetried;
        #endregion

        #region PLATFORM_CONSTRUCTOR
        /// <summary>
        /// The order matters: logging is opened before the first LogMessage, and software must
        /// exist before FindNewBinary calls SetNewVersion. The version request waits for Shown so
        /// that its status and message boxes have a window.
        /// </summary>
        public TalrivoPlatform(StateUI ui, UIConfiguration config)
        {
            platformName = STR_PLATFORM_NAME;
            currStateUI = ui;
            configuration = config;
            strIPAddress = config.IPAddress;
            blnFactoryUpgradeMode = config.FactoryUpgradeMode;
            blnBootRomMode = config.BootRomMode;
            blnOldBootRom = config.OldBootRom;

            logFD = new FileStream(strLocalAppDataLocation + STR_LOG_FILE_NAME, FileMode.Append, FileAccess.Write, FileShare.Read);
            Logging.LogOpenFile(logFD, config.LogLevel);
            LogMessage(EnumLogLevel.INFO, ">> TalrivoPlatform() Home: " + strHomeDirectory + " Backup: " + strBackupDirectory);

            // Does nothing if the backup folder already exists.
            Directory.CreateDirectory(strBackupDirectory);

            sckzing = new ZingSender(strIPAddress, this);
            ftp = new FtpSender(strIPAddress, config.FtpUser, config.FtpPassword, this);
            software = new UpgradableTalrivoSoftware(this);

            FindNewBinary();

            //Ask the terminal for its version once the window is up.
            currStateUI.Shown += delegate { HandleGetVersionMenuClicked(); };
            LogMessage(EnumLogLevel.INFO, InformationMessage.InitializationSuccessful);
        }//end-constructor

        /// <summary>
        /// The new version comes from the one binary in the home directory.
        /// </summary>
        private void FindNewBinary()
        {
            LogMessage(EnumLogLevel.VERBOSE, ">> FindNewBinary()");
            String[] binaries = Directory.GetFiles(strHomeDirectory, binFilePattern);
            // Exactly one match is required; with none or several, no new version is set and
            // blnNewBinaryFound stays false, so Upgrade stays disabled.
            if (binaries.Length == 1)
            {
                String strVersion = Path.GetFileNameWithoutExtension(binaries[0]).Substring(binFilePrefix.Length);
                software.SetNewVersion(strVersion);
                currStateUI.SetBoxContents(BoxNumber.BOX1, BoxsContent.NEW_VERSION, Utility.SearchAndReplace(strVersion, "_", "."));
                blnNewBinaryFound = true;
                return;
            }

            // Zero matches gives the missing-file text; two or more gives the more-than-one text.
            String strReason = (binaries.Length == 0) ? ErrorMessage.CannotFindFile + binFilePattern
                               : ErrorMessage.MoreThanOneBinary + Environment.NewLine + InstructionMessage.EnsureOneBinary;
            // Only a warning: the constructor goes on, and the version is still requested when the
            // window is shown.
            currStateUI.ShowMessage(strReason + Environment.NewLine + ErrorMessage.UpgradeNotAllowed, platformName, MessageBoxIcon.Warning);
        }//end-FindNewBinary()
        #endregion //PLATFORM_CONSTRUCTOR

        #region UI_EVENTS
        /// <summary>
        /// Any selection without the software component is ignored without a word. Once the user
        /// confirms, the upgrade begins with a WLAN version request, and HandleWlanVersionStatus
        /// handles its answer.
        /// </summary>
        public override void HandleUpgradeButtonClicked(List<String> componentsSelected)
        {
            LogMessage(EnumLogLevel.VERBOSE, ">> HandleUpgradeButtonClicked()");
            if (!componentsSelected.Contains(StateUI.STR_SOFTWARE_COMPONENT))
            {
                return;
            }

            // The version in the question is read back from the box that FindNewBinary filled.
            DialogResult result = MessageBox.Show(InstructionMessage.PleaseConfirmSelection + Environment.NewLine + Environment.NewLine +
                                                  InstructionMessage.DoYouWantToUpgradeThese + Environment.NewLine + "- " + StateUI.STR_SOFTWARE_COMPONENT + " " +
                                                  currStateUI.GetBoxContents(BoxNumber.BOX1, BoxsContent.NEW_VERSION),
                                                  platformName, MessageBoxButtons.YesNo, MessageBoxIcon.Question);
            if (result != DialogResult.Yes)
            {
                currStateUI.SetStatus(InformationMessage.OperationCancelled);
                return;
            }

            // Cleared here so each upgrade gets its own single WLAN retry and FTP retry.
            blnWlanStatusRetried = false;
            blnFTPRetried = false;
            software.ZingReq_SendWlanVersionReq();
        }//end-HandleUpgradeButtonClicked()

        public override void HandleRestoreButtonClicked(List<String> componentsSelected)
        {
            LogMessage(EnumLogLevel.VERBOSE, ">> HandleRestoreButtonClicked()");
            if (componentsSelected.Contains(StateUI.STR_SOFTWARE_COMPONENT))
            {
                blnFTPRetried = false;
                // The restore steps run in the software object; their results come back through
                // HandleDataSent and the reset response.
                software.RestorePrep();
            }
        }//end-HandleRestoreButtonClicked()

        public override void HandleGetVersionMenuClicked()
        {
            LogMessage(EnumLogLevel.VERBOSE, ">> HandleGetVersionMenuClicked()");
            // Arms one retry, so a version request from the menu may be sent twice before it
            // fails.
            blnRetryVersionFetch = true;
            GetCurrentSoftwareVersion();
        }

        public override void HandleResetTerminalMenuClicked()
        {
            LogMessage(EnumLogLevel.VERBOSE, ">> HandleResetTerminalMenuClicked()");
            ResetTerminal();
        }

        public override void HandleAboutMenuClicked(string assemblyInfo)
        {
            LogMessage(EnumLogLevel.VERBOSE, ">> HandleAboutMenuClicked()");
            MessageBox.Show(platformName + Environment.NewLine + assemblyInfo, platformName, MessageBoxButtons.OK, MessageBoxIcon.Information);
        }

        /// <summary>
        /// Edits the terminal's IP address; a valid one is used at once and saved in the settings.
        /// </summary>
        public override void HandleUpdateIpMenuClicked()
        {
            LogMessage(EnumLogLevel.VERBOSE, ">> HandleUpdateIpMenuClicked()");
            // Built in code: one text box holding the current address and an OK button, which is
            // also the Enter key.
            Form dlgModem = new Form();
            dlgModem.Text = "Configure Modem Interface";
            dlgModem.ClientSize = new Size(260, 80);
            dlgModem.FormBorderStyle = FormBorderStyle.FixedDialog;
            dlgModem.StartPosition = FormStartPosition.CenterParent;
            TextBox txtIPAddress = new TextBox();
            txtIPAddress.Text = strIPAddress;
            txtIPAddress.SetBounds(10, 10, 240, 20);
            Button btnOK = new Button();
            btnOK.Text = "OK";
            btnOK.DialogResult = DialogResult.OK;
            btnOK.SetBounds(175, 45, 75, 26);
            dlgModem.Controls.AddRange(new Control[] { txtIPAddress, btnOK });
            dlgModem.AcceptButton = btnOK;

            // Closing the dialog any way other than OK leaves the address unchanged.
            if (dlgModem.ShowDialog(currStateUI) != DialogResult.OK)
            {
                return;
            }

            String strNewIPAddress = txtIPAddress.Text.Trim();
            IPAddress address;
            if (strNewIPAddress.Split('.').Length != 4 || !IPAddress.TryParse(strNewIPAddress, out address))
            {
                MessageBox.Show(InstructionMessage.EnterIP, platformName, MessageBoxButtons.OK, MessageBoxIcon.Warning);
                return;
            }

            // Both senders take the new host at once and the settings are saved, so the next
            // request and the next start both use it.
            strIPAddress = strNewIPAddress;
            sckzing.UpdateHost(strIPAddress);
            ftp.UpdateHost(strIPAddress);
            configuration.IPAddress = strIPAddress;
            configuration.Save();
            LogMessage(EnumLogLevel.INFO, "Terminal IP address: " + strIPAddress);
        }//end-HandleUpdateIpMenuClicked()
        #endregion //UI_EVENTS

        #region ZING_REQUESTS
        public void GetCurrentSoftwareVersion()
        {
            LogMessage(EnumLogLevel.VERBOSE, ">> GetCurrentSoftwareVersion()");
            SendZingRequest(ZINGCommands.VERSION_CMD, InformationMessage.RetrievingVersion);
        }

        public void ResetTerminal()
        {
            LogMessage(EnumLogLevel.VERBOSE, ">> ResetTerminal()");
            SendZingRequest(ZINGCommands.RESET_CMD, InformationMessage.Resetting);
        }

        /// <summary>
        /// SendZingRequest gets no answer itself: it only connects. HandleConnectionEstablished
        /// then sends enmZINGCommand, and the response or failure returns through the callbacks
        /// below.
        /// </summary>
        private void SendZingRequest(ZINGCommands enmCommand, String strStatus)
        {
            //Tear down previous connection to establish a new one.
            if (sckzing.IsConnected())
            {
                sckzing.Disconnect();
            }

            // With no address the cursor is never set to busy, so nothing has to be reset.
            if (strIPAddress == "")
            {
                currStateUI.ShowMessage(InstructionMessage.EnterIP, platformName, MessageBoxIcon.Information);
                return;
            }

            SetMouseCursor(CursorType.CT_BUSY);
            currStateUI.SetStatus(strStatus);
            // Must be stored before Connect, because HandleConnectionEstablished sends whatever
            // this holds.
            enmZINGCommand = enmCommand;
            sckzing.UpdateHost(strIPAddress);
            sckzing.Connect();
        }//end-SendZingRequest()
        #endregion //ZING_REQUESTS

        #region COMMUNICATION_EVENTS
        public override void HandleConnectionEstablished(CommunicationType communication)
        {
            LogMessage(EnumLogLevel.DETAIL, ">> HandleConnectionEstablished() " + Utility.ZingInfo(enmZINGCommand));
            blnConnectionDown = false;
            sckzing.SendZINGCommand(enmZINGCommand);
        }

        public override void HandleDataArrival(CommunicationObject data, CommunicationType communication)
        {
            // FTP results go straight to the software object; a success clears the FTP retry.
            if (communication == CommunicationType.FTP)
            {
                blnFTPRetried = false;
                software.HandleFTPExecutionCompleted(data);
                return;
            }

            // The response code is big-endian in bytes 2 and 3, so bytes 0x01 and 0x02 give 258;
            // at least four bytes are expected.
            ZINGResponses enmResponse = (ZINGResponses)(data.data[2] * 256 + data.data[3]);
            LogMessage(EnumLogLevel.INFO, ">> HandleDataArrival() ZING Response :\t" + enmResponse + " (" + (int)enmResponse + ")");

            switch (enmResponse)
            {
                case ZINGResponses.VERSION_RESPONSE:
                    {
                        String strVersion = Encoding.ASCII.GetString(data.data.ToArray(), 4, data.data.Count - 4).Trim('\0', ' ', '\r', '\n');
                        software.SetCurrVersion(Utility.SearchAndReplace(strVersion, ".", "_"));
                        currStateUI.SetBoxContents(BoxNumber.BOX1, BoxsContent.CURRENT_VERSION, strVersion);
                        blnIsOkToFTP = true;
                        // Restore is always enabled here; Upgrade only if a new binary was found.
                        currStateUI.EnableButtons(blnNewBinaryFound, true);
                        currStateUI.SetStatus(InformationMessage.VersionRetrieved);
                        SetMouseCursor(CursorType.CT_NORMAL);
                        break;
                    }

                case ZINGResponses.RESET_RESPONSE:
                    {
                        // The same response closes an upgrade or a restore, or just reports a
                        // reset started from the menu.
                        if (currUpgradeState == EnumUpgradeState.UPG_STATE_BIN_DONE || blnIsRestoreInProgress)
                        {
                            currStateUI.SetStatus((blnIsRestoreInProgress ? InformationMessage.RestoreSuccess : InformationMessage.UpgradeCompleted)
                                                  + InformationMessage.Restarting);
                            currUpgradeState = EnumUpgradeState.UPG_STATE_IDLE;
                            blnIsRestoreInProgress = false;
                            UI_UpdateUIUpgProgressState(EnumUpgradeProgressState.UPG_PROGRESS_IDLE);
                            DisableProgressBar();
                        }
                        else
                        {
                            currStateUI.SetStatus(InformationMessage.Restarting);
                        }
                        //The terminal restarts: its version is asked anew before the next FTP.
                        DisableFTPbuttons();
                        SetMouseCursor(CursorType.CT_NORMAL);
                        break;
                    }

                case ZINGResponses.CHKDSK_RESPONSE:
                case ZINGResponses.HALT_GPRS_STACK_RESPONSE:
                    {
                        // Both responses are handled the same way; the flag chooses the status
                        // text and the prep state.
                        bool blnDiskReady = (enmResponse == ZINGResponses.CHKDSK_RESPONSE);
                        currStateUI.SetStatus(blnDiskReady ? InformationMessage.DiskReady : InformationMessage.StackReady);
                        //A restore sends these itself and starts no upgrade step.
                        if (!blnIsRestoreInProgress)
                        {
                            upgPrepState = blnDiskReady ? EnumUpgradePrepState.UPG_PREP_FS_READY : EnumUpgradePrepState.UPG_PREP_STACK_READY;
                            ContinueAfterReceive(software.Upgrade);
                        }
                        break;
                    }

                case ZINGResponses.WLAN_VERSION_CNF:
                    {
                        // Byte 4 of the confirmation holds the read status.
                        HandleWlanVersionStatus((EnumWlanVersionReadStatus)data.data[4]);
                        break;
                    }

                default:
                    {
                        // Names the command that was sent, because the response code is not a
                        // known one.
                        ShowFailure(ErrorMessage.UnknownZing + Utility.ZingInfo(enmZINGCommand));
                        break;
                    }
            }//end-switch
        }//end-HandleDataArrival()

        /// <summary>
        /// The terminal is ready for an upgrade when its WLAN version reads successfully.
        /// </summary>
        private void HandleWlanVersionStatus(EnumWlanVersionReadStatus enmStatus)
        {
            LogMessage(EnumLogLevel.VERBOSE, ">> HandleWlanVersionStatus() " + enmStatus);
            // Success moves on to UpgradePrep. READ_FAIL_CMD or UPDATE_IN_PROGRESS asks once more.
            // A second such answer, or any other status, blocks the upgrade and shows the status
            // code.
            if (enmStatus == EnumWlanVersionReadStatus.DIAG_WLAN_VERSION_READ_SUCCESS)
            {
                ContinueAfterReceive(software.UpgradePrep);
            }
            else if (!blnWlanStatusRetried && (enmStatus == EnumWlanVersionReadStatus.DIAG_WLAN_VERSION_READ_FAIL_CMD
                                               || enmStatus == EnumWlanVersionReadStatus.DIAG_WLAN_VERSION_UPDATE_IN_PROGRESS))
            {
                blnWlanStatusRetried = true;
                currStateUI.SetStatus(enmStatus == EnumWlanVersionReadStatus.DIAG_WLAN_VERSION_READ_FAIL_CMD
                                      ? InstructionMessage.WlanStatusRetry : InformationMessage.WaitingForReadiness);
                ContinueAfterReceive(software.ZingReq_SendWlanVersionReq);
            }
            else
            {
                currStateUI.SetStatus(InformationMessage.UpgradeBlocked + enmStatus);
                currStateUI.ShowMessage(InformationMessage.UpgradeBlocked + Environment.NewLine + ErrorMessage.FailureCode + enmStatus,
                                        platformName, MessageBoxIcon.Warning);
                SetMouseCursor(CursorType.CT_NORMAL);
            }
        }//end-HandleWlanVersionStatus()

        /// <summary>
        /// ZingSender.Receive disconnects after HandleDataArrival returns: the next step
        /// starts on the UI thread once the receive thread is done with its socket.
        /// </summary>
        private void ContinueAfterReceive(MethodInvoker step)
        {
            // Must be called on the thread that delivered the response, since the queued work
            // waits for that thread to end.
            Thread receiveThread = Thread.CurrentThread;
            ThreadPool.QueueUserWorkItem(delegate
            {
                // The wait happens on a pool thread, so neither the UI thread nor the receive
                // thread is held up.
                receiveThread.Join();
                currStateUI.RunOnUI(step);
            });
        }

        public override void HandleDataSent(CommunicationObject result, CommunicationType communication)
        {
            LogMessage(EnumLogLevel.DETAIL, ">> HandleDataSent() " + result.command);
            blnFTPRetried = false;
            // The restore flag decides which software handler gets the upload result.
            if (blnIsRestoreInProgress)
            {
                software.RestoreUploadComplete(result);
            }
            else
            {
                software.HandleFTPExecutionCompleted(result);
            }
        }//end-HandleDataSent()

        public override void HandleCommunicationError(CommunicationObject arg, CommunicationType communication)
        {
            LogMessage(EnumLogLevel.ERROR_REPORT, ">> HandleCommunicationError() " + communication + ": " + arg.errMsg);
            // Every ZING error is reported to the user as a failed connection.
            if (communication == CommunicationType.ZING)
            {
                HandleConnectionTimeout(communication);
                return;
            }

            //FTP: the steps that the software can repeat are tried once more.
            if (!blnFTPRetried && (enmFTPCommand == FTPCommands.GET_IMG_CMD || enmFTPCommand == FTPCommands.SEARCH_ALL_BIN_FILE))
            {
                blnFTPRetried = true;
                software.RetryFTPOperation();
                return;
            }

            // Reached on a second failure or on a step that is not retried; the restore ends, but
            // currUpgradeState is not reset here.
            blnIsRestoreInProgress = false;
            DisableProgressBar();
            ShowFailure(ErrorMessage.OperationFailed + Environment.NewLine + arg.errMsg + Environment.NewLine + InstructionMessage.SeeLogForDetails);
        }//end-HandleCommunicationError()

        public override void HandleConnectionTimeout(CommunicationType communication)
        {
            LogMessage(EnumLogLevel.ERROR_REPORT, ">> HandleConnectionTimeout() " + Utility.ZingInfo(enmZINGCommand));
            // Tests read this flag after a failed startup connection.
            blnConnectionDown = true;
            ShowFailure(ErrorMessage.CannotConnect + Environment.NewLine + "- " + InstructionMessage.CheckPower
                        + Environment.NewLine + "- " + InstructionMessage.CheckCable);
        }//end-HandleConnectionTimeout()

        public override void HandleResponseTimeout(CommunicationType communication)
        {
            LogMessage(EnumLogLevel.ERROR_REPORT, ">> HandleResponseTimeout() " + Utility.ZingInfo(enmZINGCommand));
            // Closes the silent connection before the retry or the failure message.
            sckzing.Disconnect();

            // Only VERSION_CMD is retried, and only once per arming: the first timeout sends the
            // request again, and a second one shows VersionRequestFailed.
            if (enmZINGCommand == ZINGCommands.VERSION_CMD && blnRetryVersionFetch)
            {
                blnRetryVersionFetch = false;
                LogMessage(EnumLogLevel.INFO, InformationMessage.RetryVersionRequest);
                // Blocks whatever thread runs this callback for 500 ms before reconnecting.
                Thread.Sleep(ZING_RETRY_DELAY);
                GetCurrentSoftwareVersion();
                return;
            }

            // ?: binds more loosely than +, so ConnectionTimeout is added only to OperationFailed,
            // and a version timeout shows VersionRequestFailed by itself.
            ShowFailure((enmZINGCommand == ZINGCommands.VERSION_CMD) ? ErrorMessage.VersionRequestFailed
                        : ErrorMessage.OperationFailed + ErrorMessage.ConnectionTimeout);
        }//end-HandleResponseTimeout()

        /// <summary>
        /// Tells the user of a failed step: status cleared, cursor back to normal.
        /// </summary>
        private void ShowFailure(String strMessage)
        {
            currStateUI.ShowMessage(strMessage, platformName, MessageBoxIcon.Warning);
            // The status is cleared, and tests check for the empty string.
            currStateUI.SetStatus("");
            SetMouseCursor(CursorType.CT_NORMAL);
        }
        #endregion //COMMUNICATION_EVENTS

        #region UI_UTILITIES
        public void LogMessage(EnumLogLevel enmLevel, String strMessage)
        {
            Logging.LogMessage(enmLevel, strMessage);
        }

        public void SetMouseCursor(CursorType enmCursor)
        {
            currStateUI.SetCursor(enmCursor);
        }

        /// <summary>
        /// The light is yellow while the upgrade is under way, green once it has completed.
        /// </summary>
        public void UI_UpdateUIUpgProgressState(EnumUpgradeProgressState enmState)
        {
            LogMessage(EnumLogLevel.DETAIL, ">> UI_UpdateUIUpgProgressState() " + enmState);
            // Every state except UPG_PROGRESS_SW_BIN turns the light green, IDLE after a reset
            // included.
            currStateUI.SetLight(enmState == EnumUpgradeProgressState.UPG_PROGRESS_SW_BIN ? Color.Yellow : Color.Green);
        }

        /// <summary>
        /// Upgrade and Restore stay disabled until the next version is retrieved.
        /// </summary>
        public void DisableFTPbuttons()
        {
            // Also clears blnIsOkToFTP, so a new version response is needed before any further
            // FTP.
            blnIsOkToFTP = false;
            currStateUI.EnableButtons(false, false);
        }

        public void EnableProgressBar()
        {
            currStateUI.ShowProgressBar(true);
        }

        public void DisableProgressBar()
        {
            currStateUI.ShowProgressBar(false);
        }
        #endregion //UI_UTILITIES
    }
}
