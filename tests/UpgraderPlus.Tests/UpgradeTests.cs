/*
 * Runs the Upgrade button against a Terminal in five cases: a full upgrade, a refused release
 * series, a terminal whose WLAN version cannot be read, a blocked image pointer and failing FTP
 * logins. StartAndUpgrade does the shared opening steps and returns the App still running, so each
 * test disposes of it through a using block. The terminal's logged requests and its files then
 * show what the app did.
 */
using System;
using System.IO;
using System.Threading;
using Xunit;

namespace UpgraderPlus.Tests
{
    public class UpgradeTests
    {
        /// <summary>
        /// Seeds the home folder with the single new binary, waits for the versions, clicks Upgrade
        /// and answers Yes after checking that the question is the upgrade one; blnImageBlocked
        /// also blocks the image pointer first.
        /// </summary>
        private static App StartAndUpgrade(Terminal terminal, String strNewVersion, bool blnImageBlocked = false)
        {
            Harness.Binaries(Harness.strHome, strNewVersion);
            App app = new App();
            app.WaitForStatus(InformationMessage.VersionRetrieved);
            if (blnImageBlocked)
            {
                //Out of BootROM mode the upgrade would fail earlier, reading the image pointer.
                app.platform.blnBootRomMode = true;
                terminal.BlockImage();
            }
            app.Click("Upgrade");
            Assert.Contains(InstructionMessage.DoYouWantToUpgradeThese, Harness.Answer("Yes"));
            return app;
        }

        [Fact]
        public void Upgrade_PutsTheTerminalOnTheNewBinary()
        {
            Harness.Binaries(Harness.strBackup);
            using (Terminal terminal = new Terminal())
            {
                // A stale binary on the terminal lets the test check that the upgrade leaves only
                // the old and the new ones.
                File.WriteAllText(Path.Combine(terminal.strRoot, "tffs0", "bin", "thip2m_2_30_29_0.bin"), "OBSOLETE");
                using (App app = StartAndUpgrade(terminal, "2_30_31_0"))
                {
                    app.WaitForStatus(InformationMessage.UpgradeCompleted + InformationMessage.Restarting);
                    // The 12-second sleep gives the restart time to finish before checking that no
                    // modal dialog is left open.
                    Thread.Sleep(12000);
                    Assert.DoesNotContain(Harness.OpenForms(), f => f.Modal && f.Visible);
                    Assert.Equal("/tffs0/bin/thip2m_2_30_31_0.bin", terminal.Image);
                    Assert.Equal(new[] { "thip2m_2_30_30_1.bin", "thip2m_2_30_31_0.bin" }, terminal.Binaries);
                    Assert.Equal("BINARY 2_30_31_0", File.ReadAllText(Path.Combine(terminal.strRoot, "tffs0", "bin", "thip2m_2_30_31_0.bin")));
                    // The replaced 2_30_30_1 binary must now be in the backup folder, which
                    // started empty.
                    Assert.True(File.Exists(Path.Combine(Harness.strBackup, "thip2m_2_30_30_1.bin")));
                    Assert.Equal(EnumUpgradeState.UPG_STATE_IDLE, app.platform.currUpgradeState);

                    app.ClickMenu("Get Software Version");
                    Harness.WaitFor(() => app.ui.GetBoxContents(BoxNumber.BOX1, BoxsContent.CURRENT_VERSION) == "2.30.31.0");
                }
            }
        }

        [Fact]
        public void Upgrade_ToAnotherReleaseSeries_IsRefused()
        {
            using (Terminal terminal = new Terminal())
            using (App app = StartAndUpgrade(terminal, "3_10_0_0"))
            {
                // 3_10_0_0 belongs to another release series than the terminal's 2_30_30_1, so the
                // upgrade is refused and the terminal keeps its single binary and its image.
                Assert.Contains(ErrorMessage.ConflictDetected, Harness.Answer("OK"));
                Assert.Equal("/tffs0/bin/thip2m_2_30_30_1.bin", terminal.Image);
                Assert.Equal(new[] { "thip2m_2_30_30_1.bin" }, terminal.Binaries);
            }
        }

        [Fact]
        public void Upgrade_OfANotReadyTerminal_AsksOnceMoreOnARetryStatus_ThenIsBlocked()
        {
            foreach (EnumWlanVersionReadStatus enmStatus in new[] { EnumWlanVersionReadStatus.DIAG_WLAN_VERSION_READ_FAIL_CMD,
                                                                    EnumWlanVersionReadStatus.DIAG_WLAN_VERSION_READ_FAIL_MODULE_OFF })
            {
                using (Terminal terminal = new Terminal("--wlan-status " + (int)enmStatus))
                using (App app = StartAndUpgrade(terminal, "2_30_31_0"))
                {
                    String strMessage = Harness.Answer("OK");
                    Assert.Contains(InformationMessage.UpgradeBlocked, strMessage);
                    Assert.Contains(enmStatus.ToString(), strMessage);
                    // A FAIL_CMD status earns one more version request, two in all, while
                    // MODULE_OFF blocks the upgrade after the first.
                    int requests = (enmStatus == EnumWlanVersionReadStatus.DIAG_WLAN_VERSION_READ_FAIL_CMD) ? 2 : 1;
                    // The trailing comma stops a command number from matching longer numbers that
                    // begin with it.
                    Assert.Equal(requests, terminal.Count("ZING request " + (int)ZINGCommands.WLAN_VERSION_REQ + ","));
                    // No CHKDSK request shows that the upgrade was blocked before that step.
                    Assert.Equal(0, terminal.Count("ZING request " + (int)ZINGCommands.CHKDSK_CMD + ","));
                }
            }
        }

        [Fact]
        public void Upgrade_WhenTheImagePointerCannotBeWritten_FailsWithoutReset()
        {
            using (Terminal terminal = new Terminal())
            using (App app = StartAndUpgrade(terminal, "2_30_31_0", true))
            {
                Assert.Contains(ErrorMessage.CannotWriteFile, Harness.Answer("OK"));
                Assert.Equal("", app.Status);
                // The state must not reach UPG_STATE_BIN_DONE when the pointer write fails.
                Assert.NotEqual(EnumUpgradeState.UPG_STATE_BIN_DONE, app.platform.currUpgradeState);
            }
        }

        [Fact]
        public void Upgrade_WhenFTPFails_TriesOnceMoreThenFails()
        {
            // A different terminal password makes every FTP login fail.
            using (Terminal terminal = new Terminal("--password other"))
            using (App app = StartAndUpgrade(terminal, "2_30_31_0"))
            {
                Assert.Contains(ErrorMessage.OperationFailed, Harness.Answer("OK"));
                // Two failed logins mean one retry after the first failure.
                Assert.Equal(2, terminal.Count("failed login"));
                Assert.Equal("", app.Status);
                // After the failure the image pointer stays on the old binary.
                Assert.Equal("/tffs0/bin/thip2m_2_30_30_1.bin", terminal.Image);
            }
        }
    }
}
