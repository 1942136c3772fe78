/*
 * Drives the real program in tests. Terminal starts the Python terminal script on a fresh root
 * folder and waits until its FTP port accepts connections. App runs Program.Main on its own STA
 * thread, finds the visible StateUI, and works it through Invoke and BeginInvoke as a user would.
 * Harness supplies polling waits, form and button lookup, answering modal dialogs, and putting
 * binaries in place. Tests run one at a time, because they share fixed ports, the home folder and
 * the settings file.
 */
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.IO;
using System.Linq;
using System.Net.Sockets;
using System.Reflection;
using System.Threading;
using System.Windows.Forms;
using Xunit;

[assembly: CollectionBehavior(DisableTestParallelization = true)]

namespace UpgraderPlus.Tests
{
    /// <summary>
    /// stubs/talrivo_terminal.py, the terminal stand-in, on a fresh folder.
    /// </summary>
    public sealed class Terminal : IDisposable
    {
        /// <summary>
        /// A Guid makes each instance's folder unique; Dispose deletes it.
        /// </summary>
        public readonly String strRoot = Path.Combine(Path.GetTempPath(), "talrivo-" + Guid.NewGuid().ToString("N"));
        private readonly Process process;
        private readonly List<String> output = new List<String>();

        public Terminal(String strArguments = "")
        {
            String strStub = Path.Combine(Harness.strRepository, "stubs", "talrivo_terminal.py");
            ProcessStartInfo start = new ProcessStartInfo("/usr/bin/python3", "\"" + strStub + "\" --root \"" + strRoot + "\" " + strArguments);
            start.UseShellExecute = false;
            start.RedirectStandardOutput = true;
            start.RedirectStandardError = true;
            process = Process.Start(start);
            // These handlers run on other threads, so they and Count use the same lock on output.
            process.OutputDataReceived += delegate (object s, DataReceivedEventArgs e) { lock (output) { output.Add(e.Data); } };
            process.ErrorDataReceived += delegate (object s, DataReceivedEventArgs e) { lock (output) { output.Add(e.Data); } };
            process.BeginOutputReadLine();
            process.BeginErrorReadLine();
            // Polls until port 21 accepts a connection; a failed Assert inside the poll ends the
            // wait at once and leaves the constructor with that exception.
            Harness.WaitFor(delegate
            {
                Assert.False(process.HasExited, "The terminal stand-in did not start");
                try { new TcpClient("127.0.0.1", 21).Close(); return true; }
                catch (SocketException) { return false; }
            });
        }

        /// <summary>
        /// The pointer file is read again on every access.
        /// </summary>
        public String Image { get { return File.ReadAllText(Path.Combine(strRoot, "tffs0", "image")); } }

        /// <summary>
        /// A folder in place of /tffs0/image: the image pointer can't be written.
        /// </summary>
        public void BlockImage()
        {
            String strImage = Path.Combine(strRoot, "tffs0", "image");
            // File.Delete does not throw if the file is already gone, so this works on a fresh
            // root.
            File.Delete(strImage);
            Directory.CreateDirectory(strImage);
        }

        /// <summary>
        /// Names are sorted so tests can compare them in a fixed order.
        /// </summary>
        public String[] Binaries { get { return Directory.GetFiles(Path.Combine(strRoot, "tffs0", "bin")).Select(Path.GetFileName).OrderBy(n => n).ToArray(); } }

        /// <summary>
        /// How many lines of the stand-in's output contain the text.
        /// </summary>
        public int Count(String strText)
        {
            lock (output) { return output.Count(l => l != null && l.Contains(strText)); }
        }

        public void Dispose()
        {
            // The process is killed and waited for before the root is deleted, so its files are no
            // longer in use.
            process.Kill();
            process.WaitForExit();
            Directory.Delete(strRoot, true);
        }
    }

    /// <summary>
    /// The program started as Program.Main starts it, on a UI thread of its own,
    /// used through its window as a user does.
    /// </summary>
    public sealed class App : IDisposable
    {
        public StateUI ui;
        public TalrivoPlatform platform;
        private readonly Thread uiThread = new Thread(Program.Main);

        /// <summary>
        /// If blnStarted returns true, the wait for the window is skipped and ui and platform stay
        /// null; this is for a start that shows no main window.
        /// </summary>
        public App(Func<App, bool> blnStarted = null)
        {
            // Windows Forms needs an STA thread for its UI.
            uiThread.SetApartmentState(ApartmentState.STA);
            uiThread.Start();
            if (blnStarted != null && blnStarted(this))
            {
                return;
            }
            // Polls until a visible StateUI exists; WaitFor returns it as soon as it is non-null.
            ui = Harness.WaitFor(() => Harness.OpenForms().OfType<StateUI>().FirstOrDefault(f => f.Visible));
            platform = (TalrivoPlatform)ui.platform;
        }

        public bool Ended(int milliseconds) { return uiThread.Join(milliseconds); }

        public String Status
        {
            // The label is read on the UI thread; Find searches all child controls and the first
            // match is used.
            get { return (String)ui.Invoke((Func<String>)(() => ui.Controls.Find("lblStatus", true)[0].Text)); }
        }

        public void WaitForStatus(String strStatus)
        {
            Harness.WaitFor(() => Status == strStatus);
        }

        public bool ButtonEnabled(String strText)
        {
            return (bool)ui.Invoke((Func<bool>)(() => Harness.FindButton(ui, strText).Enabled));
        }

        public void Click(String strText)
        {
            // FindButton runs on the test thread, but the click is posted with BeginInvoke so a
            // modal dialog it opens does not block the test.
            ui.BeginInvoke((MethodInvoker)Harness.FindButton(ui, strText).PerformClick);
        }

        public void ClickMenu(String strText)
        {
            // Searches only the items one level under the top-level menus.
            ToolStripItem item = ui.MainMenuStrip.Items.Cast<ToolStripMenuItem>()
                                   .SelectMany(m => m.DropDownItems.Cast<ToolStripItem>()).First(i => i.Text == strText);
            ui.BeginInvoke((MethodInvoker)item.PerformClick);
        }

        public void Dispose()
        {
            if (ui != null)
            {
                ui.BeginInvoke((MethodInvoker)ui.Close);
            }
            // Closing the window ends Program.Main; the thread must end within 30 s.
            Assert.True(uiThread.Join(30000));
        }
    }

    public static class Harness
    {
        public static readonly String strHome = AppDomain.CurrentDomain.BaseDirectory;
        public static readonly String strRepository = FindRepository();
        public static readonly String strBackup = Path.Combine(Application.LocalUserAppDataPath, TerminalPlatform.STR_BACKUP_FOLDER_NAME);

        private static String FindRepository()
        {
            // Walks up from the build folder to the first parent that has a stubs folder.
            DirectoryInfo folder = new DirectoryInfo(strHome);
            while (!Directory.Exists(Path.Combine(folder.FullName, "stubs")))
            {
                folder = folder.Parent;
            }
            return folder.FullName;
        }

        /// <summary>
        /// Calls condition every 50 ms until it returns a non-default value, such as true or a
        /// non-null form, and returns that value; an exception from condition passes straight out,
        /// and after the time limit (40 s by default) a TimeoutException is thrown.
        /// </summary>
        public static T WaitFor<T>(Func<T> condition, int seconds = 40)
        {
            Stopwatch watch = Stopwatch.StartNew();
            while (watch.Elapsed.TotalSeconds < seconds)
            {
                T value = condition();
                if (!EqualityComparer<T>.Default.Equals(value, default(T)))
                {
                    return value;
                }
                Thread.Sleep(50);
            }
            throw new TimeoutException("Condition not met in " + seconds + " s");
        }

        public static List<Form> OpenForms()
        {
            // Enumeration can fail while another thread opens or closes a form; an empty list lets
            // the caller's next poll try again.
            try { return Application.OpenForms.Cast<Form>().ToList(); }
            catch (InvalidOperationException) { return new List<Form>(); }
        }

        public static Button FindButton(Control parent, String strText)
        {
            foreach (Control control in parent.Controls)
            {
                // Depth-first search: a control that is not a Button is searched through its
                // children, and the first button with that text is returned.
                Button button = (control as Button) ?? FindButton(control, strText);
                if (button != null && button.Text == strText)
                {
                    return button;
                }
            }
            return null;
        }

        /// <summary>
        /// Waits for a modal dialog with the button, clicks it and returns the dialog's message.
        /// </summary>
        public static String Answer(String strButton)
        {
            Form dialog = WaitFor(() => OpenForms().FirstOrDefault(f => f.Modal && f.Visible && FindButton(f, strButton) != null));
            // If the dialog type has a private instance field named msgbox_text, its value is
            // taken as the message; otherwise the dialog's title is used.
            FieldInfo message = dialog.GetType().GetField("msgbox_text", BindingFlags.NonPublic | BindingFlags.Instance);
            String strMessage = (message != null) ? (String)message.GetValue(dialog) : dialog.Text;
            dialog.BeginInvoke((MethodInvoker)FindButton(dialog, strButton).PerformClick);
            // Waits until the dialog is hidden, so the next Answer cannot find the same dialog
            // again.
            WaitFor(() => !dialog.Visible);
            return strMessage;
        }

        /// <summary>
        /// Puts the given binaries, and no other, in the folder.
        /// </summary>
        public static void Binaries(String strFolder, params String[] versions)
        {
            Directory.CreateDirectory(strFolder);
            // Only files that match the binary pattern are removed; each new file holds "BINARY "
            // and its version.
            foreach (String strFile in Directory.GetFiles(strFolder, "thip2m_*.bin"))
            {
                File.Delete(strFile);
            }
            foreach (String strVersion in versions)
            {
                File.WriteAllText(Path.Combine(strFolder, "thip2m_" + strVersion + ".bin"), "BINARY " + strVersion);
            }
        }
    }
}
