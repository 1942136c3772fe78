using System;
using Xunit;

namespace UpgraderPlus.Tests
{
    public class RestoreTests
    {
        public RestoreTests()
        {
            Harness.Binaries(Harness.strHome, "2_30_31_0");
        }

        [Fact]
        public void Restore_PutsTheTerminalBackOnTheChosenBackup()
        {
            Harness.Binaries(Harness.strBackup, "2_30_30_1");
            using (Terminal terminal = new Terminal("--version 2.30.31.0"))
            using (App app = new App())
            {
                app.WaitForStatus(InformationMessage.VersionRetrieved);
                app.Click("Restore");
                Harness.Answer("Cancel");
                Assert.Equal("/tffs0/bin/thip2m_2_30_31_0.bin", terminal.Image);

                app.Click("Restore");
                Harness.Answer("OK");
                Assert.Contains(InstructionMessage.DoYouWantToRestoreThis + "2.30.30.1", Harness.Answer("Yes"));
                app.WaitForStatus(InformationMessage.RestoreSuccess + InformationMessage.Restarting);
                Assert.Equal("/tffs0/bin/thip2m_2_30_30_1.bin", terminal.Image);
                Assert.False(app.platform.blnIsRestoreInProgress);

                app.ClickMenu("Get Software Version");
                Harness.WaitFor(() => app.ui.GetBoxContents(BoxNumber.BOX1, BoxsContent.CURRENT_VERSION) == "2.30.30.1");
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
                Harness.WaitFor(() => !app.ButtonEnabled("Restore"));
            }
        }
    }
}
