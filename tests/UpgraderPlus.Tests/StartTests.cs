/*
 * Checks what the app does at start-up: the versions it shows, which buttons it enables, how it
 * reacts to zero or two new binaries and to missing settings, and the log line format. Each test
 * pairs a Terminal with an App, except the last, which drives Logging alone against a temporary
 * file.
 */
using System;
using System.IO;
using Xunit;

namespace UpgraderPlus.Tests
{
    public class StartTests
    {
        [Fact]
        public void Start_ShowsNewAndTerminalVersions_AndWritesTheLog()
        {
            Harness.Binaries(Harness.strHome, "2_30_31_0");
            using (Terminal terminal = new Terminal())
            using (App app = new App())
            {
                app.WaitForStatus(InformationMessage.VersionRetrieved);
                Assert.Equal("2.30.31.0", app.ui.GetBoxContents(BoxNumber.BOX1, BoxsContent.NEW_VERSION));
                Assert.Equal("2.30.30.1", app.ui.GetBoxContents(BoxNumber.BOX1, BoxsContent.CURRENT_VERSION));
                // The software object keeps the underscore form of the version that the box shows
                // with dots.
                Assert.Equal("2_30_30_1", app.platform.software.GetCurrVersion());
                Assert.True(app.platform.blnIsOkToFTP);
                Assert.True(app.ButtonEnabled("Upgrade"));
                Assert.True(app.ButtonEnabled("Restore"));
                Assert.True(Directory.Exists(app.platform.strBackupDirectory));
                // The log lies in the local app data folder under the platform's fixed file name.
                String strLog = File.ReadAllText(app.platform.strLocalAppDataLocation + TalrivoPlatform.STR_LOG_FILE_NAME);
                Assert.Contains(InformationMessage.InitializationSuccessful, strLog);
            }
        }
    
        [Fact]
        public void Start_WithNoneOrTwoNewBinaries_SaysSoAndKeepsUpgradeDisabled()
        {
            using (Terminal terminal = new Terminal())
            {
                // One Terminal serves both passes, and each pass reseeds the home folder and
                // starts a fresh App.
                foreach (String[] binaries in new[] { new String[0], new[] { "2_30_31_0", "2_30_32_0" } })
                {
                    Harness.Binaries(Harness.strHome, binaries);
                    String strMessage = null;
                    // The delegate answers the start-up dialog and keeps its text for the checks
                    // below.
                    using (App app = new App(delegate { strMessage = Harness.Answer("OK"); return false; }))
                    {
                        app.WaitForStatus(InformationMessage.VersionRetrieved);
                        // With no binary the message must be CannotFindFile, and with two it must
                        // be MoreThanOneBinary; both cases must also say the upgrade is not
                        // allowed.
                        Assert.Contains(binaries.Length == 0 ? ErrorMessage.CannotFindFile : ErrorMessage.MoreThanOneBinary, strMessage);
                        Assert.Contains(ErrorMessage.UpgradeNotAllowed, strMessage);
                        Assert.False(app.ButtonEnabled("Upgrade"));
                        // Restore stays enabled whatever the home folder holds.
                        Assert.True(app.ButtonEnabled("Restore"));
                    }
                }
            }
        }

        [Fact]
        public void Start_WithoutSettings_SaysNoConfigurationAndExits()
        {
            String strSettings = Path.Combine(Harness.strHome, UIConfiguration.STR_SETTINGS_FILE_NAME);
            // The settings file is moved aside, and the finally block puts it back even if an
            // assertion fails, so later tests still find it.
            File.Move(strSettings, strSettings + ".away");
            try
            {
                App app = new App(delegate (App started)
                {
                    String strMessage = Harness.Answer("OK");
                    Assert.Contains(InformationMessage.NoConfiguration, strMessage);
                    Assert.Contains(InformationMessage.ApplicationExits, strMessage);
                    // After the message the app must end by itself within the Ended timeout.
                    Assert.True(started.Ended(10000));
                    return true;
                });
            }
            finally
            {
                File.Move(strSettings + ".away", strSettings);
            }
        }

        [Fact]
        public void LogMessage_WritesTimeStampedMessagesAtOrBelowTheLevel()
        {
            String strLog = Path.GetTempFileName();
            Logging.LogOpenFile(new FileStream(strLog, FileMode.Append), EnumLogLevel.INFO);
            // The file is opened at INFO, so this DETAIL message is dropped and only the INFO line
            // is written.
            Logging.LogMessage(EnumLogLevel.DETAIL, "detail message");
            Logging.LogMessage(EnumLogLevel.INFO, "info message");
            Logging.LogCloseFile();
            String[] lines = File.ReadAllLines(strLog);
            File.Delete(strLog);
            Assert.Single(lines);
            // Each line holds a date, a time with milliseconds, the level in brackets and then the
            // message.
            Assert.Matches(@"^\d{4}-\d\d-\d\d \d\d:\d\d:\d\d\.\d{3} \[INFO\] info message$", lines[0]);
        }
    }
}
