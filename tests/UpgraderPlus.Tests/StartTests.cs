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
            Harness.NewBinaries("2_30_31_0");
            using (Terminal terminal = new Terminal())
            using (App app = new App())
            {
                app.WaitForStatus(InformationMessage.VersionRetrieved);
                Assert.Equal("2.30.31.0", app.ui.GetBoxContents(BoxNumber.BOX1, BoxsContent.NEW_VERSION));
                Assert.Equal("2.30.30.1", app.ui.GetBoxContents(BoxNumber.BOX1, BoxsContent.CURRENT_VERSION));
                Assert.Equal("2_30_30_1", app.platform.software.GetCurrVersion());
                Assert.True(app.platform.blnIsOkToFTP);
                Assert.True(app.ButtonEnabled("Upgrade"));
                Assert.True(app.ButtonEnabled("Restore"));
                Assert.True(Directory.Exists(app.platform.strBackupDirectory));
                String strLog = File.ReadAllText(app.platform.strLocalAppDataLocation + TalrivoPlatform.STR_LOG_FILE_NAME);
                Assert.Contains(InformationMessage.InitializationSuccessful, strLog);
            }
        }
    }
}
