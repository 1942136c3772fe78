/*
 * A process-wide log shared by the UI and the worker threads. Nothing is written until LogOpenFile
 * supplies a stream. After that, each message whose level compares at or below the configured
 * level is written with a millisecond timestamp. LogCloseFile closes the writer, and later
 * messages are dropped. One lock covers all three methods, so lines from different threads never
 * interleave.
 */
using System;
using System.IO;

namespace UpgraderPlus
{
    /// <summary>
    /// Writes time-stamped messages at or below the configured level to the log file.
    /// </summary>
    public static class Logging
    {
        private static StreamWriter logWriter;
        private static EnumLogLevel enmLogLevel = EnumLogLevel.DETAIL;
        private static readonly object logLock = new object();

        public static void LogOpenFile(FileStream logFD, EnumLogLevel enmLevel)
        {
            lock (logLock)
            {
                // AutoFlush puts each line in the file as soon as it is written. Closing the
                // writer also closes the FileStream it wraps.
                logWriter = new StreamWriter(logFD);
                logWriter.AutoFlush = true;
                enmLogLevel = enmLevel;
            }
        }//end-LogOpenFile()

        public static void LogMessage(EnumLogLevel enmLevel, String strMessage)
        {
            lock (logLock)
            {
                // A null writer, before opening or after closing, drops the message without error.
                if (logWriter != null && enmLevel <= enmLogLevel)
                {
                    logWriter.WriteLine(DateTime.Now.ToString("yyyy-MM-dd HH:mm:ss.fff") + " [" + enmLevel + "] " + strMessage);
                }
            }
        }//end-LogMessage()

        public static void LogCloseFile()
        {
            lock (logLock)
            {
                if (logWriter != null)
                {
                    logWriter.Close();
                    logWriter = null;
                }
            }
        }//end-LogCloseFile()
    }
}
