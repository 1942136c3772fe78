/*
 * Moves files between this machine and the terminal over FTP. CreateRequest builds a fresh
 * FtpWebRequest for each operation from the current host, user, password and binary flag, so
 * UpdateHost and FtpConnectionSetup affect every request made after them. Upload and Download run
 * on the caller's thread and return NO_ERROR or the exception message. BeginExecute hands a
 * CommunicationObject to a new BackgroundWorker, where Execute picks the operation from its
 * command name, fills in the results and calls back the terminal platform from that worker thread.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.IO;
using System.Net;

namespace UpgraderPlus
{
    /// <summary>
    /// FTP transactions with the terminal's flash file system. BeginExecute runs one
    /// operation on a BackgroundWorker and reports the result to the terminal platform
    /// from the worker thread.
    /// </summary>
    public class FtpSender
    {
        /// <summary>
        /// Success marker: Upload and Download return it, and Execute stores it in errMsg, so
        /// callers can tell success apart from an exception message.
        /// </summary>
        public const String NO_ERROR = "NO ERROR";
        /// <summary>
        /// Chunk size for PutFile; it also sets how finely upload progress can move.
        /// </summary>
        private const int FTP_BUFFER_SIZE = 8192;

        private String hostName;
        private String strUser;
        private String strPassword;
        /// <summary>
        /// Binary transfers are used even when FtpConnectionSetup is never called.
        /// </summary>
        private bool blnBinaryMode = true;
        private TerminalPlatform terminal;

        public FtpSender(String host, String user, String password, TerminalPlatform term)
        {
            hostName = host;
            strUser = user;
            strPassword = password;
            terminal = term;
        }

        public void UpdateHost(String host)
        {
            hostName = host;
        }

        /// <summary>
        /// Checks that the terminal's FTP service accepts the login; the transfers that
        /// follow use binary mode when asked.
        /// </summary>
        public bool FtpConnectionSetup(bool blnBinary)
        {
            Logging.LogMessage(EnumLogLevel.DETAIL, "[Call]: FtpConnectionSetup()");
            blnBinaryMode = blnBinary;
            try
            {
                // A PWD request on the flash root makes the server check the login; GetResponse
                // throws if it is refused or the host cannot be reached, and Close ends the
                // request at once.
                CreateRequest("/tffs0/", WebRequestMethods.Ftp.PrintWorkingDirectory).GetResponse().Close();
                return true;
            }
            catch (Exception ex)
            {
                Logging.LogMessage(EnumLogLevel.ERROR_REPORT, "FTP connection setup failed: " + ex.Message);
                return false;
            }
        }//end-FtpConnectionSetup()

        public String Upload(String strLocalFile, String strRemoteFile)
        {
            // Progress is not reported here; only a PUT run through BeginExecute reports
            // percentages.
            return Transfer(delegate { PutFile(strLocalFile, strRemoteFile, false); });
        }

        public String Download(String strRemoteFile, String strLocalFile)
        {
            return Transfer(delegate
            {
                // Both streams are disposed even if CopyTo throws; File.Create replaces any
                // existing local file before the copy starts.
                using (Stream remote = OpenRead(strRemoteFile))
                using (FileStream local = File.Create(strLocalFile))
                {
                    remote.CopyTo(local);
                }
            });
        }

        public void BeginExecute(CommunicationObject arg)
        {
            Logging.LogMessage(EnumLogLevel.DETAIL, "[Call]: FtpSender.BeginExecute() " + arg.command + " " + arg.arg1);
            // Each call gets its own worker, so calls can overlap. There is no completion handler:
            // results reach the platform only through the callbacks in Execute.
            BackgroundWorker worker = new BackgroundWorker();
            worker.DoWork += new DoWorkEventHandler(Execute);
            worker.RunWorkerAsync(arg);
        }

        #region FTP_WORKER
        private void Execute(object sender, DoWorkEventArgs e)
        {
            // One object carries the inputs (command, arg1, arg2, listString) and is filled with
            // the outputs before it is handed back; command must spell an FTPOperations member
            // exactly, since this Enum.Parse is case-sensitive.
            CommunicationObject result = (CommunicationObject)e.Argument;
            FTPOperations enmOperation = (FTPOperations)Enum.Parse(typeof(FTPOperations), result.command);
            try
            {
                switch (enmOperation)
                {
                    case FTPOperations.LIST:
                        {
                            // Any list the caller passed in is replaced. Each NLST line is trimmed
                            // and cut to its file name, so "/tffs0/app.bin" becomes "app.bin".
                            result.listString = new List<String>();
                            using (StreamReader reader = new StreamReader(CreateRequest(result.arg1, WebRequestMethods.Ftp.ListDirectory).GetResponse().GetResponseStream()))
                            {
                                String strLine;
                                while ((strLine = reader.ReadLine()) != null)
                                {
                                    result.listString.Add(Path.GetFileName(strLine.Trim()));
                                }
                            }
                            break;
                        }
                    case FTPOperations.READ:
                        {
                            using (StreamReader reader = new StreamReader(OpenRead(result.arg1)))
                            {
                                // READ returns the remote file's text in status, not in
                                // listString.
                                result.status = reader.ReadToEnd();
                            }
                            break;
                        }
                    case FTPOperations.DELETE:
                        {
                            // For DELETE, listString is the input: one request per path. The first
                            // failure stops the loop, and files already deleted stay deleted.
                            foreach (String strRemoteFile in result.listString)
                            {
                                CreateRequest(strRemoteFile, WebRequestMethods.Ftp.DeleteFile).GetResponse().Close();
                            }
                            break;
                        }
                    case FTPOperations.PUT:
                        {
                            // PUT takes the local path from arg2 and the remote path from arg1,
                            // the reverse of Upload's parameter order.
                            PutFile(result.arg2, result.arg1, true);
                            break;
                        }
                }//end-switch
            }
            catch (Exception ex)
            {
                Logging.LogMessage(EnumLogLevel.ERROR_REPORT, "FTP " + result.command + " " + result.arg1 + " failed: " + ex.Message);
                result.errMsg = ex.Message;
                // The return skips the success callbacks, so exactly one callback reaches the
                // platform for each call.
                terminal.HandleCommunicationError(result, CommunicationType.FTP);
                return;
            }

            result.errMsg = NO_ERROR;
            if (enmOperation == FTPOperations.LIST || enmOperation == FTPOperations.READ)
            {
                terminal.HandleDataArrival(result, CommunicationType.FTP);
            }
            else
            {
                terminal.HandleDataSent(result, CommunicationType.FTP);
            }
        }//end-Execute()
        #endregion //FTP_WORKER

        #region FTP_UTILITIES
        private FtpWebRequest CreateRequest(String strRemotePath, String strMethod)
        {
            FtpWebRequest request = (FtpWebRequest)WebRequest.Create("ftp://" + hostName + strRemotePath);
            request.Method = strMethod;
            request.Credentials = new NetworkCredential(strUser, strPassword);
            request.UseBinary = blnBinaryMode;
            request.KeepAlive = false;
            return request;
        }

        private Stream OpenRead(String strRemoteFile)
        {
            // The caller owns the returned stream and must dispose it.
            return CreateRequest(strRemoteFile, WebRequestMethods.Ftp.DownloadFile).GetResponse().GetResponseStream();
        }

        private void PutFile(String strLocalFile, String strRemoteFile, bool blnReportProgress)
        {
            FtpWebRequest request = CreateRequest(strRemoteFile, WebRequestMethods.Ftp.UploadFile);
            using (FileStream local = File.OpenRead(strLocalFile))
            {
                using (Stream remote = request.GetRequestStream())
                {
                    byte[] buffer = new byte[FTP_BUFFER_SIZE];
                    long sent = 0;
                    int count, percent = 0;
                    while ((count = local.Read(buffer, 0, buffer.Length)) > 0)
                    {
                        remote.Write(buffer, 0, count);
                        sent += count;
                        //The window is told of each new percent, not of each block.
                        if (blnReportProgress && (int)(sent * 100 / local.Length) != percent)
                        {
                            // With a 100,000-byte file, the first 8,192-byte block gives
                            // 8192*100/100000 = 8, so 8 is reported. With 10,000,000 bytes, the
                            // value stays 0 until the thirteenth block (106,496 bytes gives 1). An
                            // empty file never enters the loop, so nothing is reported and the
                            // division never runs.
                            percent = (int)(sent * 100 / local.Length);
                            terminal.ReportProgress(percent);
                        }
                    }
                }
            }
            // The upload only completes once the request stream is closed; GetResponse then waits
            // for the server's reply and throws if the server refuses the file.
            request.GetResponse().Close();
        }//end-PutFile()

        private String Transfer(Action transfer)
        {
            try
            {
                // Any exception from the delegate becomes the returned string instead of reaching
                // the caller.
                transfer();
                return NO_ERROR;
            }
            catch (Exception ex)
            {
                Logging.LogMessage(EnumLogLevel.ERROR_REPORT, "FTP transfer failed: " + ex.Message);
                return ex.Message;
            }
        }
        #endregion //FTP_UTILITIES
    }
}
