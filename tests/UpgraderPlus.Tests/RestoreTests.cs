/*
 * Drives the Restore button end to end, with a Terminal and an App running together and Harness
 * answering each dialog in the order the app opens it. Each test also sets up its own backup
 * folder. The checks cover the terminal's image pointer, the files it holds, the status text and
 * the restore-in-progress flag.
 */
using System;
using System.IO;
using System.Linq;
using System.Windows.Forms;
using Xunit;

namespace UpgraderPlus.Tests
{
    public class RestoreTests
    {
        /// <summary>
        /// xUnit builds a new instance for each Fact, so every test starts with one new binary,
        /// 2_30_31_0, in the home folder.
        /// </summary>
        public RestoreTests()
        {
            Harness.Binaries(Harness.strHome, "2_30_31_0");
        }

        [Fact]
        public void Restore_PutsTheTerminalBackOnTheChosenBackup()
        {
            //One version's name holds the other's.
            Harness.Binaries(Harness.strBackup, "2_30_30_1", "12_30_30_1");
            using (Terminal terminal = new Terminal("--version 2.30.31.0"))
            using (App app = new App())
            {
                app.WaitForStatus(InformationMessage.VersionRetrieved);
                app.Click("Restore");
                // Cancelling the chooser must leave the image pointer on the running 2_30_31_0
                // binary.
                Harness.Answer("Cancel");
                Assert.Equal("/tffs0/bin/thip2m_2_30_31_0.bin", terminal.Image);

                app.Click("Restore");
                RestoreForm chooser = Harness.WaitFor(() => Harness.OpenForms().OfType<RestoreForm>().FirstOrDefault(f => f.Visible));
                // The chooser lives on the UI thread, so its ListBox selection is changed through
                // Invoke.
                chooser.Invoke((MethodInvoker)delegate { chooser.Controls.OfType<ListBox>().First().SelectedItem = "2.30.30.1"; });
                Harness.Answer("OK");
                Assert.Contains(InstructionMessage.DoYouWantToRestoreThis + "2.30.30.1", Harness.Answer("Yes"));
                app.WaitForStatus(InformationMessage.RestoreSuccess + InformationMessage.Restarting);
                Assert.Equal("/tffs0/bin/thip2m_2_30_30_1.bin", terminal.Image);
                Assert.Equal("BINARY 2_30_30_1", File.ReadAllText(Path.Combine(terminal.strRoot, "tffs0", "bin", "thip2m_2_30_30_1.bin")));
                Assert.False(app.platform.blnIsRestoreInProgress);

                app.ClickMenu("Get Software Version");
                // Re-reading the software version shows that the app now treats the restored
                // binary as current.
                Harness.WaitFor(() => app.ui.GetBoxContents(BoxNumber.BOX1, BoxsContent.CURRENT_VERSION) == "2.30.30.1");
            }
        }

        [Fact]
        public void Restore_WhenTheImagePointerCannotBeWritten_FailsWithoutReset()
        {
            Harness.Binaries(Harness.strBackup, "2_30_30_1");
            using (Terminal terminal = new Terminal("--version 2.30.31.0"))
            using (App app = new App())
            {
                app.WaitForStatus(InformationMessage.VersionRetrieved);
                terminal.BlockImage();
                app.Click("Restore");
                // With the pointer blocked, the chooser's OK and the Yes confirmation still go
                // through, and the third dialog carries the write error.
                Harness.Answer("OK");
                Harness.Answer("Yes");
                Assert.Contains(ErrorMessage.CannotWriteFile, Harness.Answer("OK"));
                // An empty status shows that no success or restart was announced.
                Assert.Equal("", app.Status);
                Assert.False(app.platform.blnIsRestoreInProgress);
            }
        }

        [Fact]
        public void Restore_WithNoBackups_SaysSoAndDisablesRestore()
        {
            Harness.Binaries(Harness.strBackup);
            using (Terminal terminal = new Terminal())
            using (App app = new App())
            {
                app.WaitForStatus(InformationMessage.VersionRetrieved);
                app.Click("Restore");
                Assert.Equal(ErrorMessage.NoRestoreFile, Harness.Answer("OK"));
                // With no backups the button must end up disabled, and WaitFor polls for that
                // instead of checking only once.
                Harness.WaitFor(() => !app.ButtonEnabled("Restore"));
            }
        }
    }
}
