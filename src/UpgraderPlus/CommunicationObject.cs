using System;
using System.Collections.Generic;

namespace UpgraderPlus
{
    /// <summary>
    /// Request and result of one ZING or FTP transaction, carried between
    /// the senders, the platform and the upgradable components.
    /// </summary>
    public class CommunicationObject
    {
        // Raw response bytes (ZING).
        public List<byte> data;
        // "NO ERROR" on success, else the error (FTP); the error text (ZING).
        public String errMsg;
        // The FTPOperations name of the request.
        public String command;
        // Remote path on the terminal.
        public String arg1;
        // Local path on this machine.
        public String arg2;
        // Text read from the terminal (FTP READ).
        public String status;
        // Names to delete (FTP DELETE), names listed (FTP LIST).
        public List<String> listString;
    }
}
