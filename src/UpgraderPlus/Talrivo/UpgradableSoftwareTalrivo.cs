/*
 * Runs a terminal software upgrade and restore over two channels. Zing socket requests check the
 * terminal file system and halt its stack. FTP transfers fetch the image-pointer file, list and
 * delete old binaries, back up the running binary and upload the new one. Progress is a chain held
 * in the platform's shared enmFTPCommand and upgPrepState fields: each FTP completion arrives in
 * HandleFTPExecutionCompleted, which picks the next step from the command stored before the
 * request. After an upload, a rewritten pointer file and a one-shot five-second timer lead to
 * ResetTerminal; Restore reuses that upload path with a local backup.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Windows.Forms;
using System.Timers;
using System.Threading;

namespace UpgraderPlus
{
    /// <summary>
    /// Apart from its two timers, the state this class reads and writes lives on the platform
    /// passed to the constructor. That includes the connection objects, the UI state and the
    /// progress flags, so any other user of the platform sees the same values.
    /// </summary>
    public class UpgradableTalrivoSoftware : Upgradable
    {

        #region GLOBAL_DECLARATIONS
        /// <summary>
        /// Zing socket taken from the platform; each ZingReq_ method closes it if connected, then
        /// reconnects with a new command.
        /// </summary>
        private ZingSender zing;

        /// <summary>
        /// The steps below hand control to each other through this object's fields, chiefly
        /// enmFTPCommand, upgPrepState, strCurrentExecutable and blnHasImageFile.
        /// </summary>
        TalrivoPlatform talrivo;
        /// <summary>
        /// Captured once in the constructor; every status line and the Restore button state go
        /// through it.
        /// </summary>
        public StateUI currStateUI;
        

        /// <summary>
        /// Shared FTP sender. Requests started with BeginExecute are followed up in
        /// HandleFTPExecutionCompleted, while FtpConnectionSetup, Upload and Download are called
        /// inline and their result is checked on the spot.
        /// </summary>
        private FtpSender ftp;

        /// <summary>
        /// One-shot 5 s delay between uploading a pointer file and calling ResetTerminal.
        /// </summary>
        private System.Timers.Timer tmrFiveSecDelay;
        /// <summary>
        /// One-shot 2 s delay between InitRawFtpUpgPhase and ContinueRawFtpTerminalUpgrade.
        /// </summary>
        private System.Timers.Timer tmrUpgradeTrig;
        
        
        #endregion

        #region SOFTWARE_CONSTRUCTOR
        public UpgradableTalrivoSoftware(TalrivoPlatform platform)
        {
            // The constructor only wires references and timers; it opens no connection and sends
            // nothing.
            currStateUI = platform.GetUIState();

            //Set the Handset platform.
            talrivo = platform;

            //Initialize Global variables.
            newVersion = "UNAVAILABLE";
            // "0_0_0_0" is a sentinel. Restore checks for it to decide whether to ask for the
            // version first, and its "0_" start lets the release-series check pass as a
            // development stream.
            currVersion = "0_0_0_0";

            //Create the Zing Sender.
            zing = platform.sckzing;


            //Create the FTP sender.
            ftp = platform.ftp;

            //Initialize Timer : 5-sec waiter.
            tmrFiveSecDelay = new System.Timers.Timer();
            // AutoReset false makes each Start raise Elapsed once; the handler also calls Stop.
            tmrFiveSecDelay.Interval = 5000;
            tmrFiveSecDelay.AutoReset = false;
            // With no synchronizing object set, Elapsed is raised on a thread-pool thread, so the
            // reset handler runs off the UI thread.
            tmrFiveSecDelay.Elapsed += new System.Timers.
                                       ElapsedEventHandler(this.HandleFiveSecDelayTimer);


            // Same one-shot pattern at 2000 ms, driving the start of the raw FTP upload.
            tmrUpgradeTrig = new System.Timers.Timer();
            tmrUpgradeTrig.Interval = 2000;
            tmrUpgradeTrig.AutoReset = false;
            tmrUpgradeTrig.Elapsed += new System.Timers.ElapsedEventHandler(this.HandleUpgradeTrigTimerTick);


        }//end-constructor

        #endregion //SOFTWARE_CONSTRUCTOR


        #region UPGRADE_CONTROL
        /// <summary>
        /// Starts an upgrade. It refuses when the series check fails, removes stale local pointer
        /// files, seeds upgPrepState and then calls Upgrade. In BootROM mode the state starts at
        /// UPG_PREP_STACK_READY, so the Zing file-system and stack steps are skipped.
        /// </summary>
        public override void UpgradePrep()
        {
            talrivo.LogMessage(EnumLogLevel.VERBOSE, ">> Software: UpgradePrep()");
            
            //Ensure release stream is compatable. If not, forefeit Upgrade.
            if (!Util_DetectReleaseSeriesConflict(this.newVersion))
            {
                // The check returns true when the upgrade is allowed, so reaching here means a
                // conflict.
                MessageBox.Show("Release Series conflict detected. Upgrade not possible. ",
                                talrivo.GetPlatformName(), MessageBoxButtons.OK, MessageBoxIcon.Hand);
                currStateUI.SetStatus("Release Series conflict detected. Upgrade not possible. ");

                // On refusal only the cursor and status change; upgPrepState and the files are
                // left as they were.
                talrivo.SetMouseCursor(CursorType.CT_NORMAL);
                return;
            }

            //Clean-up of files generated for terminal.
            Util_CleanUpHomeDirectory();          
            
            //Check if Terminal is in BootROM-mode.
            if (talrivo.blnBootRomMode)
            {
                // Starting at the last prep state makes Upgrade go straight to the BootROM branch,
                // which runs ContinueRawFtpTerminalUpgrade.
                talrivo.upgPrepState = EnumUpgradePrepState.UPG_PREP_STACK_READY;
                talrivo.LogMessage(EnumLogLevel.DETAIL, "upgPrepState = UPG_PREP_STACK_READY");
            }
            else
            {
                // Normal mode starts at IDLE, so this first Upgrade call only sends the
                // file-system check.
                talrivo.upgPrepState = EnumUpgradePrepState.UPG_PREP_IDLE;
                talrivo.LogMessage(EnumLogLevel.DETAIL, "upgPrepState = UPG_PREP_IDLE");
            }
            
            //Start Upgrade preparation action.
            this.Upgrade();

            // Upgrade only issues the first request of its state, so the work it began may still
            // be pending when the progress stage is switched here.
            talrivo.UI_UpdateUIUpgProgressState(EnumUpgradeProgressState.UPG_PROGRESS_SW_BIN);

        }//end-UpgradePrep()

         /// <summary>
         /// Restores a local backup to the terminal. It needs a non-empty IP address and
         /// blnIsOkToFTP. It lists the backups matching binFilePattern, shows them as dotted
         /// versions, maps the choice back to its file and rechecks the release series. It then
         /// sends the file-system check and stack halt with fixed sleeps and PUTs the backup into
         /// the image directory. Up to the Zing requests, every exit returns without contacting the
         /// terminal.
         /// </summary>
         override
        public void Restore()
        {
            // Cleared at the start of every restore attempt, before any checks.
            talrivo.blnGPSBypassModeRspRecvd = false;
            if (talrivo.strIPAddress != "")
            {
                // The version is still the constructor sentinel. blnRetryVersionFetch is cleared,
                // the version is requested, and this thread blocks 1 s before continuing.
                if (this.currVersion.Equals("0_0_0_0"))
                {
                    talrivo.blnRetryVersionFetch = false;
                    talrivo.GetCurrentSoftwareVersion();
                    Thread.Sleep(1000);
                }
                // Checked after the version request, so a refused attempt still sends that request
                // but then only logs and returns.
                if (!talrivo.blnIsOkToFTP)
                {
                    talrivo.LogMessage(EnumLogLevel.INFO, "Cannot Restore yet, not OK to FTP");
                    return;
                }
                talrivo.SetMouseCursor(CursorType.CT_BUSY);
                //Retrieve the list of backedup binaries.
                talrivo.LogMessage(EnumLogLevel.INFO, "checking for backups. Backup directory is" + talrivo.strBackupDirectory);

                // An empty result disables the Restore button and returns with a warning, so the
                // user can't retry until backups appear.
                string[] fileList = Directory.GetFiles(talrivo.strBackupDirectory, talrivo.binFilePattern);

                if (fileList.Length == 0)
                {
                    currStateUI.disableRestoreButton();
                    talrivo.SetMouseCursor(CursorType.CT_NORMAL);
                    MessageBox.Show("No Restore versions available. ",
                                    talrivo.GetPlatformName(), MessageBoxButtons.OK, MessageBoxIcon.Warning);                
                    return;
                }//endif

                //Prepare a list for selection.
                List<string> restoreCandidateList = new List<string>();

                foreach (string backupFile in fileList)
                {
                    int prefixIndex, extensionIndex;

                    prefixIndex = backupFile.IndexOf(talrivo.binFilePrefix);
                    prefixIndex = prefixIndex + talrivo.binFilePrefix.Length;
                    extensionIndex = backupFile.IndexOf(".bin");
                    string binarySuffix = backupFile.Substring(prefixIndex, extensionIndex - prefixIndex);
                    restoreCandidateList.Add(Utility.SearchAndReplace(binarySuffix, "_", "."));

                }//end-for


                //Operation Successful, restore backedup list.
                talrivo.SetMouseCursor(CursorType.CT_NORMAL);

                // The form receives only the dotted names, so the choice has to be mapped back to
                // a file by rebuilding its name.
                RestoreForm chooseRestoreVersion = new RestoreForm(
                                                                    talrivo.GetPlatformName(),
                                                                    restoreCandidateList);

                //Proceed only if the user chooses a restore version.
                if (chooseRestoreVersion.ShowDialog() != DialogResult.Cancel)
                {
                    //User chose version.
                    string chosenVersion = chooseRestoreVersion.GetValue();
                    chosenVersion = Utility.SearchAndReplace(chosenVersion, ".", "_");

                    // Stays empty if no file matches; then nothing further happens and no message
                    // is shown.
                    string chosenVersionPath = string.Empty;

                    //Locate the corresponding backedup binary file,
                    foreach (string backupFile in fileList)
                    {
                        // Exact file-name comparison, so only a file named prefix + version +
                        // ".bin" (e.g. "bin_2_1_0_3.bin") is taken; the first match wins.
                        if (Path.GetFileName(backupFile) == talrivo.binFilePrefix + chosenVersion + ".bin")
                        {
                            chosenVersionPath = backupFile;
                            break;
                        }//endif
                    }//end-for


                    //Confirm version chosen, proceed with restoration.
                    if (chosenVersionPath != "")
                    {
                        //Ask the user to confirm the chosen version.
                        DialogResult result = MessageBox.Show("Please confirm your selection " + Environment.NewLine + Environment.NewLine +
                                                              "Do you want to proceed Restoring the Release: " + Utility.SearchAndReplace(chosenVersion, "_", ".") + Environment.NewLine, talrivo.GetPlatformName(),
                                                              MessageBoxButtons.YesNo, MessageBoxIcon.Question);

                        //Perform restore if user agreed.
                        if (result == DialogResult.Yes)
                        {
                            // Busy cursor set again, since the confirmation dialog ran in between.
                            talrivo.SetMouseCursor(CursorType.CT_BUSY);

                            //Ensure release stream is compatable. If not, forefeit Upgrade.
                            if (!Util_DetectReleaseSeriesConflict(chosenVersion))
                            {
                                // The series check runs against the chosen backup's version, not
                                // newVersion; a conflict also disables the Restore button.
                                talrivo.SetMouseCursor(CursorType.CT_NORMAL);
                                MessageBox.Show("Release Series conflict detected. Restore not possible. ",
                                                talrivo.GetPlatformName(), MessageBoxButtons.OK, MessageBoxIcon.Hand);
                                currStateUI.SetStatus("Release Series conflict detected. Restore not possible. ");
                                currStateUI.disableRestoreButton();
                                return;
                            }//endif

                            // Set on the platform before any traffic to the terminal for this
                            // restore.
                            talrivo.blnIsRestoreInProgress = true;

                            //Perform Terminal Check. Confirms connectivity.
                            talrivo.LogMessage(EnumLogLevel.INFO, "Performing terminal checks.");
                            // Restore sends the same two Zing requests as the upgrade chain, back
                            // to back. Each request closes the previous socket, so the 2 s and 3 s
                            // sleeps give each request time before the next step replaces it.
                            this.ZingReq_PrepareTerminalFileSystem();
                            Thread.Sleep(2000);


                            talrivo.LogMessage(EnumLogLevel.INFO, "Preparing terminal for Upgrade.");
                            this.ZingReq_HaltStack();
                            Thread.Sleep(3000);
                            talrivo.SetMouseCursor(CursorType.CT_BUSY);

                            //The path of the backup file. Indexable with "chosenVersion"
                            string remoteFileLocation = "/tffs0/" + talrivo.imageDirectoryName + "/" + talrivo.binFilePrefix + chosenVersion + ".bin";

                            talrivo.LogMessage(EnumLogLevel.INFO, "Terminal Restore preparation: " + chosenVersion + " ...");
                            // The status shows the dotted form of the chosen version.
                            currStateUI.SetStatus("Restoring Talrivo terminal with version " + Utility.SearchAndReplace(chosenVersion, "_", ".") + " ...");

                            //Ensure connectivity to Terminal for rest of operation.                        
                            if (ftp.FtpConnectionSetup(true))
                            {
                                
                                talrivo.SetMouseCursor(CursorType.CT_BUSY);
                                //The name of the file transferred to the terminal.
                                this.RawFtpUploadBinary(remoteFileLocation, chosenVersionPath);

                            }//endif-Connection Setup Succcessful !
                            else
                            {
                                // On connection failure the FTP buttons are disabled and the
                                // status and cursor reset before returning.
                                talrivo.LogMessage(EnumLogLevel.ERROR_REPORT, "[Upgrade Error]: Restore-Connection establishment failure.");
                                MessageBox.Show("Cannot connect to terminal. " + Environment.NewLine
                                                + "- Make sure terminal is Powered up." + Environment.NewLine
                                                + "- Check all cable connections." + Environment.NewLine
                                                + "- Select the menu: 'Tools -> Get Software Version' to check terminal connectivity." + Environment.NewLine
                                                + "- Continue if connectivity is alright." + Environment.NewLine, talrivo.GetPlatformName(), MessageBoxButtons.OK, MessageBoxIcon.Warning);
                                currStateUI.SetStatus("");
                                talrivo.SetMouseCursor(CursorType.CT_NORMAL);
                                talrivo.DisableFTPbuttons();
                                return;
                            }//end-else - Connection Setup Failure !                   
                        }//endif-user cancelled
                        else
                        {
                            talrivo.LogMessage(EnumLogLevel.INFO, "Operation cancelled");
                        }
                    }//endif - chosenVersion path

                }//endif - operation cancelled
                else
                {
                    talrivo.LogMessage(EnumLogLevel.INFO, "Restoration Cancelled. User did not choose a version.");
                }

            }//endif-ready for operation
            else
            {
                // With an empty IP address nothing is sent; only this prompt appears.
                MessageBox.Show("Please enter terminal's IP address.", talrivo.GetPlatformName(), MessageBoxButtons.OK, MessageBoxIcon.Warning);
            }//end-else
        }//end-restore()

        #region RESTORE_CONTROL
        /// <summary>
        /// Base-class restore entry point; it runs exactly Restore.
        /// </summary>
        override
        public void RestorePrep()
        {                        
            this.Restore();                      
        }//end-RestorePrep()



        /// <summary>
        /// Callback function : Invoked whenever BinaryMngr() completes binary upload.
        /// </summary>
        public void RestoreUploadComplete(CommunicationObject result)
        {
            //Check whether an earlier connection timed out.
            if (!talrivo.blnConnectionDown)
            {
                // The pointer file is written only if the connection did not go down meanwhile.
                // Otherwise only the status is cleared and the terminal keeps its current pointer.
                talrivo.LogMessage(EnumLogLevel.INFO, "Binary Restore Successful ! Uploading image.");

                // result.arg1 is written verbatim as the new pointer text.
                this.CreateAndSendRestoreImageFile(result);

                // The progress bar was enabled by RawFtpUploadBinary when the upload began.
                talrivo.DisableProgressBar();
            }
            else
            {
                currStateUI.SetStatus(string.Empty);
            }

        }//end-RestoreUploadComplete()

        /// <summary>
        /// Restore counterpart of CreateAndSendImageFile. It writes result.arg1 into a local
        /// pointer file, uploads it to /tffs0 with one retry after 2 s, deletes the local copy and
        /// starts the reset timer. Unlike the upgrade version, it leaves strImagePointerFile,
        /// enmFTPCommand and currUpgradeState unchanged.
        /// </summary>
        public void CreateAndSendRestoreImageFile(CommunicationObject result)
        {

            talrivo.LogMessage(EnumLogLevel.INFO, "[Call]: createAndSendRestoreImageFile()");


            string strRestoredExecutable = result.arg1;

            talrivo.LogMessage(EnumLogLevel.VERBOSE, "Restored Software Path: " + strRestoredExecutable);


            // Plain string concatenation, so strLocalAppDataLocation must already end with a
            // separator for the file to land inside that folder.
            string imagePointerFile = talrivo.strLocalAppDataLocation + talrivo.imagePointerFileName;
            

            //Prepare the new "image-file".
            try
            {
                // WriteAllText creates or overwrites, so any earlier copy is replaced.
                System.IO.File.WriteAllText(imagePointerFile, strRestoredExecutable);
            }
            catch (Exception e)
            {
                talrivo.LogMessage(EnumLogLevel.ERROR_REPORT, "Cannot create " + talrivo.strImagePointerFile + " Error Message : " + e.ToString());
                return;
            }

            //Upload the new "image-file".
            if (ftp.Upload(imagePointerFile, "/tffs0/" + talrivo.imagePointerFileName) == FtpSender.NO_ERROR)
            {
                talrivo.LogMessage(EnumLogLevel.INFO, "[ Operation Complete ] : restore file upload Successful !");
                // Set only on a first-try success; the final status comes further down.
                currStateUI.SetStatus("Uploading Image file... ");
            }
            else
            {
                talrivo.LogMessage(EnumLogLevel.ERROR_REPORT, "[ Restore Error ] : new '" + imagePointerFile + "' file upload fail (Retrying)");
                // There is only one retry, after 2 s. A second failure deletes the local copy,
                // reports through HandleCommunicationError and returns before the timer starts, so
                // the terminal is not reset.
                System.Threading.Thread.Sleep(2000);
                //Upload the new "image-file".
                if (ftp.Upload(imagePointerFile, "/tffs0/" + talrivo.imagePointerFileName) == FtpSender.NO_ERROR)
                {
                    talrivo.LogMessage(EnumLogLevel.INFO, "[ Operation Complete ] : New '" + imagePointerFile + "' file restore Successful !");
                }
                else
                {
                    talrivo.LogMessage(EnumLogLevel.ERROR_REPORT, "[ Restore Error ] : new  file upload fail");
                    //The terminal still points at the old image: no reset, the restore failed.
                    System.IO.File.Delete(imagePointerFile);
                    CommunicationObject failure = new CommunicationObject();
                    // The error text is ErrorMessage.CannotWriteFile followed by the remote
                    // pointer path.
                    failure.errMsg = ErrorMessage.CannotWriteFile + "/tffs0/" + talrivo.imagePointerFileName;
                    talrivo.HandleCommunicationError(failure, CommunicationType.FTP);
                    return;
                }
            }
            //Delete the file generated.
            if (System.IO.File.Exists(imagePointerFile))
            {
                talrivo.LogMessage(EnumLogLevel.DETAIL, "Deleting generated '" + talrivo.imagePointerFileName + "' from PC.");
                // Reached only on the success paths; the failure path deletes the file itself.
                System.IO.File.Delete(imagePointerFile);
            }

            talrivo.LogMessage(EnumLogLevel.INFO, "enmFTPCommand " + talrivo.enmFTPCommand.ToString());

            currStateUI.SetStatus("Successfully restored! Wait... ");

            talrivo.LogMessage(EnumLogLevel.INFO, "currUpgradeState = " + talrivo.currUpgradeState.ToString());
            //Keep the busy mouse-cursor.
            talrivo.SetMouseCursor(CursorType.CT_BUSY);

            //Restart the wait-timer for bootrom.
            talrivo.LogMessage(EnumLogLevel.DETAIL, "tmrFiveSecDelay.Enabled = True");

            talrivo.LogMessage(EnumLogLevel.INFO, "Restored '" + imagePointerFile + "' .");
            // The reset happens later in HandleFiveSecDelayTimer; this method returns immediately.
            tmrFiveSecDelay.Start();

        }//end-createAndSendRestoreImageFile()


        #endregion //RESTORE_CONTROL

        #endregion


        #region ZING_TRANSACTIONS
        /// <summary>
        /// Zing Transaction: Ensure connectivity to Terminal, requests software-version.
        /// </summary>
        public void ZingReq_SendWlanVersionReq()
        {
            // Asks the terminal for its WLAN version using the same close, set-command, set-host,
            // connect sequence as the other ZingReq_ methods.
            talrivo.LogMessage(EnumLogLevel.INFO, "[Call]: ZingReq_SendWlanVersionReq()");

            //Tear down previous connection to establish a new one.
            if (zing.IsConnected())
            {
                // Any earlier connection is closed before the new command is stored and a new
                // connection is made.
                zing.Disconnect();
            }


            talrivo.SetMouseCursor(CursorType.CT_BUSY);

            if (talrivo.strIPAddress != "")
            {
                currStateUI.SetStatus("Checking Terminal Readiness ...");
                // The command is stored on the platform before Connect is called, so it is in
                // place when the connection starts.
                talrivo.enmZINGCommand = ZINGCommands.WLAN_VERSION_REQ;
                zing.UpdateHost(talrivo.strIPAddress);
                zing.Connect();
                talrivo.LogMessage(EnumLogLevel.DETAIL, "tmrConnect.Enabled = True");

            }//endif - ready to connect
            else //IP Address not provided.
            {
                MessageBox.Show("Please enter terminal's IP address.", talrivo.GetPlatformName(), MessageBoxButtons.OK, MessageBoxIcon.Information);
            }//end-else

        }//end-zwReq_SendWlanVersionReq()

        /// <summary>
        /// Requests : Check Terminal File System for errors.
        /// 
        /// PARAM: NONE
        /// </summary>
        private void ZingReq_PrepareTerminalFileSystem()
        {
            // First preparation step, used by Upgrade in the IDLE state and by Restore; it sends
            // CHKDSK_CMD.
            talrivo.LogMessage(EnumLogLevel.VERBOSE, ">> ZingReq_PrepareTerminalFileSystem()");
            
            //Tear down previous connection to establish a new one.
            if (zing.IsConnected())
            {
                zing.Disconnect();
            }



            talrivo.SetMouseCursor(CursorType.CT_BUSY);
                        
            //Ensure connectivity to Terminal for rest of operation.
            if (talrivo.strIPAddress != "")
            {
                currStateUI.SetStatus("Preparing Terminal FileSystem for Upgrade.. ");
                // CHKDSK_CMD is stored before Connect, as in the other Zing requests.
                talrivo.enmZINGCommand = ZINGCommands.CHKDSK_CMD;
                zing.UpdateHost(talrivo.strIPAddress);
                zing.Connect();
                talrivo.LogMessage(EnumLogLevel.DETAIL, "tmrConnect.Enabled = True");

            }//endif - ready to connect
            else //IP Address not provided.
            {
                MessageBox.Show("Please enter terminal's IP address.", talrivo.GetPlatformName(), MessageBoxButtons.OK, MessageBoxIcon.Information);
            }//end-else

            // Set again after the branch, so the text is also shown when no IP address was
            // entered.
            currStateUI.SetStatus("Preparing Terminal FileSystem for Upgrade.. ");
        }//end-zwReq_PrepareTerminalFileSystem()



        /// <summary>
        /// Requests : Stop terminal platform operations: Stack and peripherals.
        /// 
        /// PARAM: NONE
        /// </summary>
        private void ZingReq_HaltStack()
        {
            // Second preparation step, used by Upgrade in the FS_READY state and by Restore; it
            // sends HALT_GPRS_STACK.
            talrivo.LogMessage(EnumLogLevel.VERBOSE, ">> ZingReq_HaltStack()");
            
            //Tear down previous connection to establish a new one.
            if (zing.IsConnected())
            {
                talrivo.LogMessage(EnumLogLevel.DETAIL, "Closing the open Zing Socket.");
                zing.Disconnect();
            }



            talrivo.SetMouseCursor(CursorType.CT_BUSY);

            //Ensure connectivity to Terminal for rest of operation.
            if (talrivo.strIPAddress != "")
            {
                currStateUI.SetStatus("Preparing for PIC-Upgrade... ");
                // Stored before Connect so the halt command is in place for the new connection.
                talrivo.enmZINGCommand = ZINGCommands.HALT_GPRS_STACK;
                zing.UpdateHost(talrivo.strIPAddress);
                zing.Connect();

                talrivo.LogMessage(EnumLogLevel.DETAIL, "Zing Socket State.");
                talrivo.LogMessage(EnumLogLevel.DETAIL, "tmrConnect.Enabled = True");

            }//endif - ready to connect
            else //IP Address not provided.
            {
                MessageBox.Show("Please enter terminal's IP address.", talrivo.GetPlatformName(), MessageBoxButtons.OK, MessageBoxIcon.Information);
            }//end-else

            // This replaces the PIC-upgrade text set above, so the file-system text is what stays
            // visible after the method returns.
            currStateUI.SetStatus("Preparing Terminal FileSystem for Upgrade.. ");
        }//end-zwReq_HaltStack() - halt GPRS stack.

        #endregion //ZING_TRANSACTIONS



        #region FTP_TRANSACTIONS
        /// <summary>
        /// The method is invoked by a backgroundworker thread either on the
        /// completion of a requested FTP operation; OR on Exception. 
        /// Action is based on the last ftp command issued.
        /// 
        /// </summary>
        /// <param name="args"></param>
        public void HandleFTPExecutionCompleted(CommunicationObject args)
        {
            // Filled only in the list-files case.
            List<String> binFileList = new List<string>();

            talrivo.LogMessage(EnumLogLevel.DETAIL, "[Call]: HandleFTPExecutionCompleted()" + talrivo.enmFTPCommand.ToString());

            // The case is chosen from the command stored before the request, not from anything in
            // args, so enmFTPCommand must still hold that command when this runs.
            switch (talrivo.enmFTPCommand)
            {
                case FTPCommands.GET_IMG_CMD:
                    {
                        //Operation Successful !
                        talrivo.LogMessage(EnumLogLevel.INFO, "[ Operation Complete ] : Get " + talrivo.imagePointerFileName + " file successful.");
                        //Process the binfile in the following call.

                        talrivo.LogMessage(EnumLogLevel.DETAIL, "image-file retrieved, process the file.");
                        // Marks that the pointer was read, so CleanupObsoleteFiles and
                        // PerformCurrentReleaseBackup use strCurrentExecutable instead of their
                        // fixed defaults. args.status is stored as that path before listing
                        // starts.
                        talrivo.blnHasImageFile = true;
                        //Store the Current-executable running on the terminal.
                        talrivo.strCurrentExecutable = args.status;
                        //Read list of bin-file and do a cleanup thereafter.
                        this.UpgAction_ListBinFolder();

                        
                        break;
                    }

                // Both list commands lead to cleanup. Newlines in the stored path become spaces
                // and are trimmed, so the path can be cut to a file name and matched against the
                // listed names.
                case FTPCommands.SEARCH_ALL_BIN_FILE:
                case FTPCommands.CD_TO_BIN_FOLDER:
                    {

                        //Remove the current executable from the deletion-queue.
                        talrivo.LogMessage(EnumLogLevel.INFO, "[ Operation Complete ] : List of files retrieved.");
                        binFileList = args.listString;
                        currStateUI.SetStatus("Cleaning up obsolete files");
                        talrivo.strCurrentExecutable = Utility.SearchAndReplace(talrivo.strCurrentExecutable, "\n", " ");
                        talrivo.strCurrentExecutable = talrivo.strCurrentExecutable.Trim();
                        this.CleanupObsoleteFiles(binFileList);

                        break;
                    }//end-CD_TO_BIN_FOLDER


                // Deletion finished; the delayed upload phase starts next.
                case FTPCommands.DELETE_OLD_BIN_FILE:
                    {
                        //Operation Successful !
                        talrivo.LogMessage(EnumLogLevel.INFO, "[ Operation Complete ] : Obsolete bin-file deletion successful.");

                        talrivo.LogMessage(EnumLogLevel.INFO, "Closing connection to terminal.");
                        currStateUI.SetStatus("Upgrade in Progress ... ");

                        //Initiate release-upgrade phase.
                        this.InitRawFtpUpgPhase();

                        break;
                    }//end-DELETE_OLD_BIN_FILE

                // ContinueRawFtpTerminalUpgrade sets this command before its PUT, so this case is
                // reached when the new binary's upload ends. On error only the status is cleared
                // and the chain stops.
                case FTPCommands.CLS_INI_PROCEED_RAWFTP:
                    {
                        //Binary upload finished; upload the image-pointer on success.
                        if (args.errMsg == FtpSender.NO_ERROR)
                        {
                            talrivo.LogMessage(EnumLogLevel.INFO, "Binary Upload Complete, proceeding to 'image' upload.");
                            this.CreateAndSendImageFile();
                        }
                        else
                        {
                            currStateUI.SetStatus(string.Empty);
                        }

                        break;
                    }

                // Any other command, CLOSE_CONNECTION included, ends the chain here without
                // action.
                default:
                    {
                        //ignore.
                        break;
                    }//end-default:

            }//end-switch()

        }//end-HandleFTPExecutionCompleted()



        /// <summary>
        /// Takes on a special "re-try-approach" repeating the series of steps that
        /// resuted in the the FTP error.
        /// </summary>
        public void RetryFTPOperation()
        {
            // A retry restarts from the step that issued the failed request. A failed pointer
            // fetch re-runs UPG_InitTerminalUpgrade and a failed listing lists again; other
            // commands, including CD_TO_BIN_FOLDER and DELETE_OLD_BIN_FILE, are not retried here.
            switch (talrivo.enmFTPCommand)
            {

                case FTPCommands.GET_IMG_CMD:
                    {
                        UPG_InitTerminalUpgrade();

                        break;
                    }//end-GET_IMG_CMD

                case FTPCommands.SEARCH_ALL_BIN_FILE:
                    {
                        UpgAction_ListBinFolder();
                        break;
                    }

                default:
                    {
                        //Ignore.
                        break;
                    }//end-default

            }//end-switch

        }//end-reTry

        #endregion //FTP_TRANSACTIONS


        #region UPGRADE_CONTROL_SOFTWARE_SPECIFIC

        override
        public void Upgrade()
        {
            talrivo.LogMessage(EnumLogLevel.VERBOSE, ">> Software.Upgrade()");
            talrivo.LogMessage(EnumLogLevel.DETAIL, "UpgPrepState: " + Utility.Util_SwUpgPrepStateString(talrivo.upgPrepState));

            // Each call performs only the step for the current upgPrepState. IDLE sends the
            // file-system check and FS_READY the stack halt, but neither case advances the state
            // itself.
            switch (talrivo.upgPrepState)
            {
                //Terminal Preparation : Preparation in a series.
                case EnumUpgradePrepState.UPG_PREP_IDLE:
                    {
                        this.ZingReq_PrepareTerminalFileSystem();
                        break;
                    }//end-case EnumUpgradePrepState.UPG_PREP_IDLE


                case EnumUpgradePrepState.UPG_PREP_FS_READY:
                    {
                        this.ZingReq_HaltStack();
                        break;
                    }//end-case EnumUpgradePrepState.UPG_PREP_FS_READY



                case EnumUpgradePrepState.UPG_PREP_STACK_READY:
                    {

                        // Marked ALL_DONE before the transfer starts, so a further Upgrade call
                        // lands in the default case and only logs.
                        talrivo.upgPrepState = EnumUpgradePrepState.UPG_PREP_ALL_DONE;
                        talrivo.LogMessage(EnumLogLevel.DETAIL, "upgPrepState = UPG_PREP_ALL_DONE");

                        talrivo.SetMouseCursor(CursorType.CT_BUSY);

                        //Case: Terminal is in BootROM-mode. Backup not required, forceful upgrade.
                        if (talrivo.blnBootRomMode)
                        {
                            // BootROM mode skips the pointer fetch, listing and cleanup, going
                            // straight to connection setup, backup attempt and upload.
                            talrivo.LogMessage(EnumLogLevel.VERBOSE, "BOOTROM mode, no-backup required, start upload new binary.");

                            //Blind Upgrade mode.
                            this.ContinueRawFtpTerminalUpgrade();
                        }
                        else
                        {
                            talrivo.LogMessage(EnumLogLevel.VERBOSE, "Proceeeding with Regular Upgrade ...");
                            
                            //Regular Upgrade mode.
                            this.UPG_InitTerminalUpgrade();
                        }

                        break;
                    }//end-case UPG_PREP_STACK_READY


                default:
                    {
                        // ALL_DONE and any other state fall here.
                        talrivo.LogMessage(EnumLogLevel.ERROR_REPORT, "Unexpected Preparation State: " + talrivo.upgPrepState.ToString());
                        break;
                    }//end-default

            }//end-switch()

        }//end-Upgrade()




        /// <summary>
        /// Start's the upgrade activity from an unknow state, either from 
        /// the version idle-state; or post a successfull backup.
        /// 
        /// The function proceeds by retrieving the remote file download_path of the terminal image.
        /// </summary>
        private void UPG_InitTerminalUpgrade()
        {
            // Starts the regular FTP chain. A READ of the pointer file is issued, and its
            // completion comes back to HandleFTPExecutionCompleted as GET_IMG_CMD.
            talrivo.LogMessage(EnumLogLevel.INFO, "[Call]: UPG_InitTerminalUpgrade()");

            // The host is refreshed from the current IP on every start, so a changed address takes
            // effect.
            ftp.UpdateHost(talrivo.strIPAddress);

                        //Set's the command state. - to fetch the image-pointer file.
            talrivo.enmFTPCommand = FTPCommands.GET_IMG_CMD;
            talrivo.LogMessage(EnumLogLevel.INFO, "Update UPG-State: " + Utility.CurrentUpgradeState(talrivo.enmFTPCommand));
            currStateUI.SetStatus("Downloading terminal Image to PC...");
            talrivo.LogMessage(EnumLogLevel.DETAIL, "tmrFTPReq.Enabled = True");

            //Fetching the image-pointer.
            CommunicationObject communicationArg = new CommunicationObject();
            // READ with arg1 set to the remote path. For a pointer file named "img.txt" the path
            // is "/tffs0/img.txt".
            communicationArg.command = FTPOperations.READ.ToString();
            communicationArg.arg1 = "/tffs0/" + talrivo.imagePointerFileName;

            ftp.BeginExecute(communicationArg);
        }//end-upg_InitTerminalUpgrade()



        /// <summary>
        /// Action function that lists the files in the bin-folder.
        /// </summary>
        public void UpgAction_ListBinFolder()
        {
            talrivo.LogMessage(EnumLogLevel.DETAIL, "[Call]: upgAction_ListBinFolder()");
            currStateUI.SetStatus("Retrieving list of binary files..");
            //Set's the command state.
            talrivo.enmFTPCommand = FTPCommands.SEARCH_ALL_BIN_FILE;
            talrivo.LogMessage(EnumLogLevel.INFO, "Update UPG-State: SEARCH_ALL_BIN_FILE");

            CommunicationObject communicationArg = new CommunicationObject();
            communicationArg.command = FTPOperations.LIST.ToString();

            // The listing uses the fixed "thip*.bin" pattern in the image directory, not
            // binFilePrefix.
            communicationArg.arg1 = "/tffs0/" + talrivo.imageDirectoryName + "/thip*.bin";


            ftp.BeginExecute(communicationArg);

        }//end-UpgAction_ListBinFolder()


        /// <summary>
        /// Excludes the current-executable from the files deleted.
        /// If a bin-file is to be deleted, the method start's an FTP deletion transaction; 
        /// else the method proceeds to the binary upload phase.
        /// </summary>
        /// <param name="binFileList"></param>
        private void CleanupObsoleteFiles(List<String> binFileList)
        {
            // deletionCount is only logged; the choice between deleting and proceeding uses
            // totalBinFileCount.
            int deletionCount = 0;
            int totalBinFileCount = 0;
            // Default used when no pointer file was read; any listed name containing it is kept.
            string currentBinaryStamp = "thip2m.bin";

            List<String> deleteBinList = new List<string>();

            talrivo.LogMessage(EnumLogLevel.DETAIL, "[Call]: cleanupObsoleteFiles()");
            currStateUI.SetStatus("Preparing Terminal FileSystem for Upgrade.. ");
            //Exclude current-executable from list to delete.
            if (talrivo.blnHasImageFile)
            {
                // Keeps the text after "<imageDirectoryName>/". With "/tffs0/img/bin_3_1.bin" and
                // directory "img", index is 7 and size 4, giving "bin_3_1.bin".
                int index = talrivo.strCurrentExecutable.IndexOf(talrivo.imageDirectoryName);

                //Skip the directory name and the following slash.
                int size = talrivo.imageDirectoryName.Length + 1;

                currentBinaryStamp = talrivo.strCurrentExecutable.Substring(index + size);
            }

            //Iterate through all the files. 
            foreach (string binFile in binFileList)
            {
                // Empty and single-space entries are logged and not counted.
                if (binFile != "" && binFile != " ")
                {

                    // Uses Contains rather than equality, so any listed name that includes the
                    // stamp is kept.
                    if (binFile.Contains(currentBinaryStamp))
                    {
                        talrivo.LogMessage(EnumLogLevel.INFO, "Bin file to RETAIN: " + binFile);
                    }
                    else
                    {
                        // The full remote path is queued, not just the listed name.
                        deleteBinList.Add("/tffs0/" + talrivo.imageDirectoryName + "/" + binFile);

                        talrivo.LogMessage(EnumLogLevel.INFO, "Bin file to delete: " + binFile);
                        deletionCount += 1;
                    }

                    totalBinFileCount += 1;

                }//endif - invalid-filename
                else
                {
                    talrivo.LogMessage(EnumLogLevel.INFO, "Unknown fspec  : " + binFile);
                }//end-else

            }//end-for

            talrivo.LogMessage(EnumLogLevel.INFO, "Total number of binary files: " + totalBinFileCount.ToString());

            //Case: More than 1 bin-file. Cleanup required.
            if (totalBinFileCount > 1)
            {
                // The threshold counts all valid names, not deletions. Listing three names with
                // one retained sends two deletions; listing one name goes straight to the upload
                // phase.
                talrivo.LogMessage(EnumLogLevel.DETAIL, "Total number of deletable binary files: " + deletionCount.ToString());

                talrivo.enmFTPCommand = FTPCommands.DELETE_OLD_BIN_FILE;
                talrivo.LogMessage(EnumLogLevel.DETAIL, "tmrFTPReq.Enabled = True");
                talrivo.LogMessage(EnumLogLevel.INFO, "Update UPG-State: DELETE_OLD_BIN_FILE");

                CommunicationObject communicationArg = new CommunicationObject();
                communicationArg.command = FTPOperations.DELETE.ToString();
                communicationArg.listString = deleteBinList;

                ftp.BeginExecute(communicationArg);

            }//endif- proceed with deletion.

            //Case: None to deleted, proceed to download.
            else
            {
                // binFileList[0] throws on an empty list, and the catch turns that into the
                // no-binary log line.
                try
                {
                    talrivo.LogMessage(EnumLogLevel.INFO, "No deletions required; Only one Binary exists: " + binFileList[0]);
                }
                catch
                {
                    talrivo.LogMessage(EnumLogLevel.INFO, "No deletions required; No binary file.");
                }
                // Cleared only on this path; the deletion path leaves the flag unchanged here.
                talrivo.blnDeletionsPending = false;
                this.InitRawFtpUpgPhase();
            }


        }//end-cleanupObsoleteFiles()



        public void InitRawFtpUpgPhase()
        {
            // Only starts tmrUpgradeTrig; the upload begins 2 s later in
            // HandleUpgradeTrigTimerTick, on a timer thread.
            talrivo.LogMessage(EnumLogLevel.INFO, "[Call]: initRawFtpUpgPhase()");
            talrivo.LogMessage(EnumLogLevel.DETAIL, "tmrFTPReq.Enabled = True");

            talrivo.LogMessage(EnumLogLevel.DETAIL, "Closing connection to terminal.");

            talrivo.LogMessage(EnumLogLevel.INFO, "Initial Upgrade phase successful ! proceeding to file-transfer phase.");

            //Start 2-sec delay before starting an FTP transaction.
            //This ensures the FTP-Server listening by the Handset.
            tmrUpgradeTrig.Start();
            talrivo.LogMessage(EnumLogLevel.DETAIL, "tmrUpgradeTrig.Enabled = True");

        }//end-initRawFtpUpgPhase()



        #region UPG_EVENTS
        private void HandleUpgradeTrigTimerTick(object sender, EventArgs e)
        {
            talrivo.LogMessage(EnumLogLevel.INFO, "[Call]: HandleUpgradeTrigTimerTick()");
            // Stopping the one-shot timer leaves it ready for the next Start.
            tmrUpgradeTrig.Stop();

            this.ContinueRawFtpTerminalUpgrade();

        }//end-handleUpgradeTrigTimerTick()



        /// <summary>
        /// Sets CLS_INI_PROCEED_RAWFTP first, so the later PUT completion is routed to
        /// CreateAndSendImageFile. It then sets up the FTP connection, tries to back up the running
        /// binary and uploads the new one. A failed backup is logged and the upgrade continues; a
        /// failed connection shows a message, disables the FTP buttons and ends.
        /// </summary>
        private void ContinueRawFtpTerminalUpgrade()
        {
            talrivo.LogMessage(EnumLogLevel.INFO, "[Call]: continueRawFtpTerminalUpgrade()");
            //Using a different connection.
            talrivo.enmFTPCommand = FTPCommands.CLS_INI_PROCEED_RAWFTP;


            //Ensure connectivity to Terminal for rest of operation.
            if (ftp.FtpConnectionSetup(true))
            {
                talrivo.LogMessage(EnumLogLevel.INFO, "[ Operation Complete ] : Connection Setup Successful !");


                currStateUI.SetStatus("Backing up current Release ...");


                #region PERFORMBACKUP

                // The backup uses a blocking Download, so the upload starts only after the backup
                // has finished or failed.
                if (this.PerformCurrentReleaseBackup())
                {
                    talrivo.LogMessage(EnumLogLevel.INFO, "[ Operation Complete ] : Release Backup Complete !");
                    currStateUI.SetStatus("Release Backup Successful !");
                }
                else
                {
                    //FTP Operation Failed.
                    talrivo.LogMessage(EnumLogLevel.ERROR_REPORT, "[Upgrade Error]: Release Backup failure !");
                    currStateUI.SetStatus("Continuing Upgrade ");
                }

                #endregion


                //Proceed with software-upgrade.
                this.RawFtpUpgradeNewBinary();

            }//endif-Connection Setup Succcessful !
            else
            {
                talrivo.LogMessage(EnumLogLevel.ERROR_REPORT, "[Upgrade Error]: Connection establishment failure.");
                MessageBox.Show("Cannot connect to terminal. " + Environment.NewLine
                                + "- Make sure terminal is Powered up." + Environment.NewLine
                                + "- Check all cable connections." + Environment.NewLine
                                + "- Select the menu: 'Tools -> Get Software Version' to check terminal connectivity." + Environment.NewLine
                                + "- Continue if connectivity is alright." + Environment.NewLine + Environment.NewLine + "ERROR", talrivo.GetPlatformName(), MessageBoxButtons.OK, MessageBoxIcon.Warning);
                // On connection failure the chain ends here. enmFTPCommand keeps
                // CLS_INI_PROCEED_RAWFTP and upgPrepState stays ALL_DONE.
                talrivo.DisableFTPbuttons();
                currStateUI.SetStatus("");
                talrivo.SetMouseCursor(CursorType.CT_NORMAL);
            }//end-else - Connection Setup Failure !


        }//end-continueRawFtpTerminalUpgrade()


        //-----------------------------
        //FTP UTILITIES
        private void RawFtpUpgradeNewBinary()
        {
            // Builds both paths from newVersion. With home "C:\home\", prefix "bin_", directory
            // "img" and version "3_2_0_0", local is "C:\home\bin_3_2_0_0.bin" and remote
            // "/tffs0/img/bin_3_2_0_0.bin".
            this.talrivo.LogMessage(EnumLogLevel.DETAIL, "[Call]: rawFtpUpgradeNewBinary()");

            this.talrivo.SetMouseCursor(CursorType.CT_BUSY);

            this.talrivo.LogMessage(EnumLogLevel.INFO, "Proceeding with binary upload.");

            //Proceed with file transfer.
            this.currStateUI.SetStatus("Upgrading Talrivo terminal with version " + currStateUI.GetBoxContents(BoxNumber.BOX1,BoxsContent.NEW_VERSION) + " ...");


            string newBinaryFile = this.talrivo.strHomeDirectory + talrivo.binFilePrefix + this.newVersion + ".bin";
            string remoteFileLocation = "/tffs0/" + talrivo.imageDirectoryName + "/" + talrivo.binFilePrefix + this.newVersion + ".bin";


            this.talrivo.LogMessage(EnumLogLevel.DETAIL, "New Release Binary: '" + newBinaryFile + "'");
            this.talrivo.LogMessage(EnumLogLevel.DETAIL, "Target binary: '" + remoteFileLocation + "'");


            this.RawFtpUploadBinary(remoteFileLocation, newBinaryFile);
               
        }//end-rawFtpUpgradeNewBinary()


   
        private void RawFtpUploadBinary(string remoteFileLocation, String localBinaryFile)
        {
            // Shared by upgrade and restore. It sends a PUT with arg1 as the remote path and arg2
            // as the local file; the progress bar is turned on before the request is started.
            talrivo.LogMessage(EnumLogLevel.INFO, "[Call]: rawFtpUploadBinary()");

            //Binary image file.
            
            //provide below values in the communication object.
            // arg1 = remote location on terminal.
            // arg2 = local machine binary location.

            CommunicationObject communicationArg = new CommunicationObject();
            communicationArg.command = FTPOperations.PUT.ToString();
            communicationArg.arg1 = remoteFileLocation;
            communicationArg.arg2 = localBinaryFile;

            talrivo.EnableProgressBar();

            ftp.BeginExecute(communicationArg);

        }//end-rawFtpUploadBinary()



        private void CreateAndSendImageFile()
        {
            // Points the terminal at the binary just uploaded. It writes the remote path into a
            // local pointer file, uploads it to /tffs0 with one retry after 2 s and deletes the
            // local copy. It then sets currUpgradeState to UPG_STATE_BIN_DONE and starts the 5 s
            // reset timer. Every failure returns before the timer starts, so no reset happens.
            talrivo.LogMessage(EnumLogLevel.INFO, "[Call]: createAndSendImageFile()");

            currStateUI.SetStatus("Uploading Image file... ");



            // Same path that RawFtpUpgradeNewBinary uploaded to, so the pointer names exactly the
            // file just sent.
            string pointerText = "/tffs0/" + talrivo.imageDirectoryName + "/" + talrivo.binFilePrefix + this.newVersion + ".bin";


            string imagePointerFile = talrivo.strLocalAppDataLocation + talrivo.imagePointerFileName;
            // Also stored on the platform; both upload attempts below read the path from there.
            talrivo.strImagePointerFile = imagePointerFile;

            //Prepare the new "image-file".
            try
            {
                System.IO.File.WriteAllText(imagePointerFile, pointerText);
            } 
            catch (Exception e) 
            {
                talrivo.LogMessage(EnumLogLevel.ERROR_REPORT, "Cannot create " + talrivo.strImagePointerFile + " Error Message : " + e.ToString());
                return;
            }
            
            //Upload the new "image-file".
            if (ftp.Upload(talrivo.strImagePointerFile, "/tffs0/" + talrivo.imagePointerFileName) == FtpSender.NO_ERROR)
            {
                talrivo.LogMessage(EnumLogLevel.INFO, "[ Operation Complete ] : New '" + imagePointerFile + "' file upload Successful !");
            }
            else
            {
                talrivo.LogMessage(EnumLogLevel.ERROR_REPORT, "[ Upgrade Error ] : new '" + imagePointerFile + "' file upload fail (Retrying)");
                System.Threading.Thread.Sleep(2000);
                //Upload the new "image-file".
                if (ftp.Upload(talrivo.strImagePointerFile, "/tffs0/" + talrivo.imagePointerFileName) == FtpSender.NO_ERROR)
                {
                    talrivo.LogMessage(EnumLogLevel.INFO, "[ Operation Complete ] : New '" + imagePointerFile + "' file upload Successful !");
                }
                else
                {
                    talrivo.LogMessage(EnumLogLevel.ERROR_REPORT, "[ Upgrade Error ] : new '" + imagePointerFile + "' file upload fail");
                    //The terminal still points at the old image: no reset, the upgrade failed.
                    System.IO.File.Delete(imagePointerFile);
                    CommunicationObject failure = new CommunicationObject();
                    failure.errMsg = ErrorMessage.CannotWriteFile + "/tffs0/" + talrivo.imagePointerFileName;
                    // The error is reported as an FTP failure, and the method returns before the
                    // state and timer change.
                    talrivo.HandleCommunicationError(failure, CommunicationType.FTP);
                    return;
                }
            }



            //Delete the file generated.
            if (System.IO.File.Exists(imagePointerFile))
            {
                talrivo.LogMessage(EnumLogLevel.DETAIL, "Deleting generated " + "//" + talrivo.imagePointerFileName + "// from PC.");
                System.IO.File.Delete(imagePointerFile);
            }

            //Close connection to the terminal.
            talrivo.enmFTPCommand = FTPCommands.CLOSE_CONNECTION;
            talrivo.LogMessage(EnumLogLevel.INFO, "Update UPG-State: CLOSE_CONNECTION");
            currStateUI.SetStatus("Upgrade Successful ! Please wait ...");

            //Set the "down-selector" to perform a terminal-reset.
            talrivo.currUpgradeState = EnumUpgradeState.UPG_STATE_BIN_DONE;
            talrivo.LogMessage(EnumLogLevel.INFO, "currUpgradeState = UPG_STATE_BIN_DONE");
            //Keep the busy mouse-cursor.
            talrivo.SetMouseCursor(CursorType.CT_BUSY);

            //Delay before executing termianl-reset.
            talrivo.LogMessage(EnumLogLevel.DETAIL, "tmrFiveSecDelay.Enabled = True");
            // The 5 s delay runs before ResetTerminal.
            tmrFiveSecDelay.Start();

        }//end-createAndSendImageFile()



        #endregion

        /// <summary>
        /// Timer-handler :
        /// 
        /// This tick ensures the terminal has been seen to load bootrom-mode,
        /// before we can proceed with a "termianl-reset".
        /// </summary>
        /// <param name="source"></param>
        /// <param name="e"></param>
        private void HandleFiveSecDelayTimer(object source, ElapsedEventArgs e)
        {
            // Runs once, 5 s after a pointer upload, on a timer thread, and hands the reset to the
            // platform.
            talrivo.LogMessage(EnumLogLevel.INFO, "[Call]: HandleFiveSecDelayTimer()");
            tmrFiveSecDelay.Stop();

            talrivo.ResetTerminal();

        }//end-handleFiveSecDelayTimer()


        #endregion


        #region SOFTWARE_UTILITIES_PRIVATE



        #region UPG_SANITY_CHECKS


        /// <summary>
        /// Detects whether the release stream of the current executable matches the upgrade-image.
        /// Proceeds with an upgrade only if, there are no conflicts.
        /// </summary>
        /// <param name="strNewVersion"></param>
        /// <returns></returns>
        private bool Util_DetectReleaseSeriesConflict(string strNewVersion)
        {
            // Returns true when the upgrade is allowed, by comparing the first four characters of
            // currVersion and the target. "3_1_2_0" against "3_1_5_0" gives "3_1_" for both and is
            // allowed. Against "3_2_0_0" the prefixes differ, so it is refused unless factory mode
            // is on, the current version starts with "0_", or a BootROM flag is set. A version
            // shorter than four characters makes Substring throw.
            talrivo.LogMessage(EnumLogLevel.VERBOSE, ">> Util_DetectReleaseSeriesConflict() Param: " + strNewVersion);


            string currentTerminalReleaseStream = this.currVersion.Substring(0,4);
            string targetReleaseStream = strNewVersion.Substring(0,4);

            talrivo.LogMessage(EnumLogLevel.INFO, "Current Software Ver: " + currVersion + " Prefix: " + currentTerminalReleaseStream);

            talrivo.LogMessage(EnumLogLevel.INFO, "Upgrading Software Ver: " + strNewVersion + " Prefix: " + targetReleaseStream);


            bool blnUpgradeAllowed;
            if (currentTerminalReleaseStream.Equals(targetReleaseStream))
            {
                //Release Stream Match !
                talrivo.LogMessage(EnumLogLevel.INFO, "Release Streams Match !");
                blnUpgradeAllowed = true;
            }
            else if (talrivo.blnFactoryUpgradeMode)
            {
                //CASE: Enforced-Factory mode - any release-series accepted.
                talrivo.LogMessage(EnumLogLevel.INFO, "Factory mode, Upgrade allowed!");
                blnUpgradeAllowed = true;
            }
            else if (currentTerminalReleaseStream.Substring(0, 2).Equals("0_")
                    || talrivo.blnBootRomMode || talrivo.blnOldBootRom)
            {
                //In development release stream. OR In Bootrom-mode.
                talrivo.LogMessage(EnumLogLevel.INFO, "Development/ET/BOOTROM-mode Upgrade allowed!");
                blnUpgradeAllowed = true;
            }
            else
            {
                //Release Stream conflicts detected, forefeit the upgrade attempt !
                blnUpgradeAllowed = false;
                talrivo.LogMessage(EnumLogLevel.INFO, "Upgrade Not permitted !");
            }

            return blnUpgradeAllowed;

        }//end-Util_DetectReleaseSeriesConflict()



        private void Util_CleanUpHomeDirectory()
        {
            // Removes any leftover pointer file from the local app-data folder before a new one is
            // written. The name is used as the GetFiles search pattern, and the exists check
            // covers a file removed between listing and deletion.
            talrivo.LogMessage(EnumLogLevel.VERBOSE, ">> Util_CleanUpHomeDirectory()");
            
            //Remove temporary files if any.
            foreach (String oldstrayFile in Directory.GetFiles(talrivo.strLocalAppDataLocation, talrivo.imagePointerFileName))
            {
                if (System.IO.File.Exists(oldstrayFile))
                {
                    System.IO.File.Delete(oldstrayFile);
                }
            }//end-for
        }//end-Util_CleanUpHomeDirectory()
             
        
        private bool PerformCurrentReleaseBackup()
        {
            // Copies the running binary from the terminal to strBackupDirectory as prefix +
            // currVersion + ".bin". The copy is skipped when a BootROM flag is set or a matching
            // backup already exists. It returns false only when the Download fails.
            String remoteFileLocation;
            String currentBinFileName;
            int stemIndex;

            String binFileToBackup;

            // The prefix without its last character, e.g. "bin_" gives "bin"; it is used to find
            // where the file name starts in the running path.
            String binFileStem = talrivo.binFilePrefix.Substring(0, talrivo.binFilePrefix.Length - 1);
            talrivo.LogMessage(EnumLogLevel.INFO, "[Call]: performCurrentReleaseBackup()");

            currStateUI.SetStatus("Backing up current Release ...");

            if (talrivo.blnHasImageFile)
            {
                remoteFileLocation = talrivo.strCurrentExecutable;
                
                stemIndex = remoteFileLocation.IndexOf(binFileStem);
                // With running path "/tffs0/img/bin_3_1.bin" and stem "bin" this gives
                // "bin_3_1.bin", the name checked for an existing backup.
                currentBinFileName = talrivo.strCurrentExecutable.Substring(stemIndex);
                
                binFileToBackup = talrivo.strBackupDirectory + Path.DirectorySeparatorChar + talrivo.binFilePrefix + this.currVersion + ".bin";
            }
            else
            {
                // Without a pointer file the running binary is taken to be thip2m.bin, and the
                // existence check uses the versioned name instead.
                remoteFileLocation = "/tffs0/" + talrivo.imageDirectoryName + "/thip2m.bin";
                currentBinFileName = talrivo.binFilePrefix + this.currVersion + ".bin";

                binFileToBackup = talrivo.strBackupDirectory + Path.DirectorySeparatorChar + talrivo.binFilePrefix + this.currVersion + ".bin";
            }

            //Check whether we need a backup at all. Normal case : Terminal has an attachable bin-image.
            talrivo.LogMessage(EnumLogLevel.INFO, "Presumed Current Running Bin: '" + remoteFileLocation + "'");
            talrivo.LogMessage(EnumLogLevel.INFO, "Backup Software file: '" + binFileToBackup + "'");

            //We dont need to backup in the case that the terminal is in BootROM-mode.
            if ((!talrivo.blnOldBootRom) && (!talrivo.blnBootRomMode))
            {
                //We dont haev the ability to query the remote state.
                //CASE: The Backup version exists with this machine.
                //Skip the backup-attempt.
                talrivo.LogMessage(EnumLogLevel.DETAIL, "FTP request to store :'" + remoteFileLocation + "' as '" + binFileToBackup + "'");
                // The existence test uses currentBinFileName, while the download target is named
                // from currVersion; the two agree only when the running file is named after
                // currVersion.
                if (Directory.GetFiles(talrivo.strBackupDirectory, currentBinFileName).Length != 0)
                {
                    talrivo.LogMessage(EnumLogLevel.INFO, "Backup version exists.");
                    return true;
                }//endif
               
               
                 //Negotiate a release-backup.
               

                talrivo.LogMessage(EnumLogLevel.INFO, "Attempting release Backup.");

                //Attempt a FTP transfer.
                string res = ftp.Download(remoteFileLocation, binFileToBackup);
                //backup failed, inform the user.
                if (res != FtpSender.NO_ERROR)
                {
                    talrivo.LogMessage(EnumLogLevel.ERROR_REPORT, "[ Upgrade Error ] : FTP GET failure.");
                    talrivo.LogMessage(EnumLogLevel.ERROR_REPORT, "FTP failure code: " + res);
                    currStateUI.SetStatus("");

                    // On false only the status is cleared; the caller logs it and still uploads
                    // the new binary.
                    return false;
                }//endif

                talrivo.LogMessage(EnumLogLevel.INFO, "Backup operation Successful !");
                return true;

            }//endif:- requires-backup?
            else
            {
                //Log that the backup is not done.
                talrivo.LogMessage(EnumLogLevel.INFO, "Backup skipped in BootROM mode: " + talrivo.blnBootRomMode.ToString() + " Old Bootrom: " + talrivo.blnOldBootRom.ToString());
            }//end-else

            //Terminal is in BootROM-mode. Simply return success.
            return true;
        }//end-performCurrentReleaseBackup()




        private void HandleFiveSecDelayTimer(object sender, EventArgs e)
        {
            talrivo.LogMessage(EnumLogLevel.INFO, "[Call]: tmrFiveSecDelay()");

            //Stop the timer.
            tmrFiveSecDelay.Stop();

            talrivo.ResetTerminal();

        }//end-tmrFiveSecDelay_Tick()
        #endregion //UPG_SANITY_CHECKS











        


        #endregion //SOFTWARE_UTILITIES_PRIVATE


    }//end-class
}//end-space
