/*
 * Tests each menu command against the running program, using either the Python terminal or a raw
 * listener on the ZING port. Every App requests the version when its window is shown, so each test
 * first deals with that request's success or failure. The constructor leaves exactly one binary in
 * the home folder, so Upgrade can be enabled.
 */
using System;
using System.IO;
using System.Linq;
using System.Net;
using System.Net.Sockets;
using System.Threading;
using System.Windows.Forms;
using Xunit;

namespace UpgraderPlus.Tests
{
    public class MenuTests
    {
        public MenuTests()
        {
            // xUnit creates a new instance for each test, so this runs before every test.
            Harness.Binaries(Harness.strHome, "2_30_31_0");
        }

        [Fact]
        public void GetSoftwareVersion_ShowsTheTerminalsVersion()
        {
            App app;
            // The first terminal answers the startup request and is then disposed; the second is
            // started with a different version while the App keeps running.
            using (Terminal terminal = new Terminal())
            {
                app = new App();
                app.WaitForStatus(InformationMessage.VersionRetrieved);
            }
            using (app)
            using (Terminal terminal = new Terminal("--version 2.30.31.0"))
            {
                app.ClickMenu("Get Software Version");
                Harness.WaitFor(() => app.ui.GetBoxContents(BoxNumber.BOX1, BoxsContent.CURRENT_VERSION) == "2.30.31.0");
                // The version is stored with underscores even though the box shows it with dots.
                Assert.Equal("2_30_31_0", app.platform.software.GetCurrVersion());
            }
        }

        [Fact]
        public void GetSoftwareVersion_WithNothingListening_ShowsCannotConnect()
        {
            using (App app = new App())
            {
                // Nothing is listening, so the startup request fails to connect.
                String strMessage = Harness.Answer("OK");
                Assert.Contains(ErrorMessage.CannotConnect, strMessage);
                Assert.Contains(InstructionMessage.CheckPower, strMessage);
                Assert.Equal("", app.Status);
                Assert.True(app.platform.blnConnectionDown);
                // The cursor must be back to normal after the failure.
                Assert.Equal(Cursors.Default, app.ui.Invoke((Func<Cursor>)(() => app.ui.Cursor)));
            }
        }

        [Fact]
        public void GetSoftwareVersion_WithNoAnswer_AsksOnceMoreThenFails_OrCannotConnectWhenClosed()
        {
            foreach (bool blnClose in new[] { false, true })
            {
                // Accepts connections but never answers; in the second pass each connection is
                // closed right after it is accepted.
                TcpListener silentTerminal = new TcpListener(IPAddress.Loopback, ZingSender.ZING_PORT_NUMBER);
                silentTerminal.Start();
                int connections = 0;
                new Thread(delegate ()
                {
                    try
                    {
                        while (true)
                        {
                            Socket connection = silentTerminal.AcceptSocket();
                            connections++;
                            if (blnClose) { connection.Close(); }
                        }
                    }
                    catch (SocketException) { }
                }).Start();
                try
                {
                    using (App app = new App())
                    {
                        String strMessage = Harness.Answer("OK");
                        if (blnClose)
                        {
                            Assert.Contains(ErrorMessage.CannotConnect, strMessage);
                        }
                        else
                        {
                            Assert.Equal(ErrorMessage.VersionRequestFailed, strMessage);
                            // The startup request plus its single retry after the response
                            // timeout.
                            Assert.Equal(2, connections);
                        }
                        Assert.False(app.platform.blnIsOkToFTP);
                    }
                }
                finally
                {
                    // Stopping the listener makes AcceptSocket throw, which ends the accept
                    // thread.
                    silentTerminal.Stop();
                }
            }
        }

        [Fact]
        public void ResetTerminal_ResetsTheTerminal()
        {
            using (Terminal terminal = new Terminal())
            using (App app = new App())
            {
                app.WaitForStatus(InformationMessage.VersionRetrieved);
                app.ClickMenu("Reset Terminal");
                app.WaitForStatus(InformationMessage.Restarting);
                // The terminal logs exactly one reset, at its default version.
                Assert.Equal(1, terminal.Count("reset: running 2.30.30.1"));
                // After a reset, Upgrade stays disabled until the version is retrieved again.
                Assert.False(app.ButtonEnabled("Upgrade"));
            }
        }

        [Fact]
        public void ConfigureModemInterface_RefusesABadAddress_AndSavesAGoodOne()
        {
            String strSettings = Path.Combine(Harness.strHome, UIConfiguration.STR_SETTINGS_FILE_NAME);
            // The settings file as built is kept here and written back in finally, since the
            // dialog saves over it.
            String strShipped = File.ReadAllText(strSettings);
            try
            {
                using (App app = new App())
                {
                    Harness.Answer("OK");   //Nothing listening.
                    // Three parts fail the four-part check, so the address stays 127.0.0.1.
                    EnterAddress(app, "300.1.1");
                    Assert.Equal(InstructionMessage.EnterIP, Harness.Answer("OK"));
                    Assert.Equal("127.0.0.1", app.platform.strIPAddress);

                    EnterAddress(app, "127.0.0.2");
                    // The dialog's result is handled on the UI thread, so the test polls for the
                    // new address.
                    Harness.WaitFor(() => app.platform.strIPAddress == "127.0.0.2");
                }
                // Read after the App is disposed, when the saved file can be reloaded.
                Assert.Equal("127.0.0.2", UIConfiguration.Load(strSettings).IPAddress);
            }
            finally
            {
                File.WriteAllText(strSettings, strShipped);
            }
        }

        private static void EnterAddress(App app, String strAddress)
        {
            app.ClickMenu("Configure Modem Interface");
            // Found by its title, since it is the only modal form with that text.
            Form dialog = Harness.WaitFor(() => Harness.OpenForms().FirstOrDefault(f => f.Modal && f.Text == "Configure Modem Interface"));
            // The text box is filled on the dialog's UI thread before OK is pressed.
            dialog.Invoke((MethodInvoker)delegate { dialog.Controls.OfType<TextBox>().First().Text = strAddress; });
            Harness.Answer("OK");
        }

        [Fact]
        public void About_ShowsThePlatformAndTheProgram()
        {
            using (App app = new App())
            {
                // Dismisses the failure of the startup version request before opening About.
                Harness.Answer("OK");   //Nothing listening.
                app.ClickMenu("About");
                String strMessage = Harness.Answer("OK");
                Assert.Contains(TalrivoPlatform.STR_PLATFORM_NAME, strMessage);
                Assert.Contains("UpgraderPlus 1.0.0.0", strMessage);
            }
        }
    }
}
