using System;
using System.Diagnostics;
using System.IO;
using System.Reflection;
using System.Threading;
using System.Windows.Forms;
using PanoramaCam;
using Xunit;

[assembly: CollectionBehavior(DisableTestParallelization = true)]

namespace PanoramaCam.Tests
{
    /// <summary>
    /// The program in a scratch working folder (image/, tmp/, the command file, ./enblend.exe and the
    /// pan/tilt device of the kernel32 stand-in), reached through CaptureForm's own members.
    /// </summary>
    public class App : IDisposable
    {
        public const string SshUser = "panoramacam";
        public const string SshPassword = "panoramacam";

        public readonly string Folder;
        public CaptureForm Form;

        public App(bool device = true)
        {
            Folder = Path.Combine(Path.GetTempPath(), "panoramacam-" + Guid.NewGuid().ToString("N"));
            Directory.CreateDirectory(Path.Combine(Folder, "image"));
            Directory.CreateDirectory(Path.Combine(Folder, "tmp"));
            Directory.CreateDirectory(Path.Combine(Folder, "dev"));
            foreach (string file in new[] { "command-default.txt", "enblend.exe" })
            {
                File.Copy(Path.Combine(AppDomain.CurrentDomain.BaseDirectory, file), Path.Combine(Folder, file));
            }
            if (device) File.WriteAllText(DeviceFile, "");
            Environment.SetEnvironmentVariable("QCAM_DEVICE_DIR", Path.Combine(Folder, "dev"));
            Environment.CurrentDirectory = Folder;
        }

        /// <summary>
        /// A folder of this machine's sshd that the upload user may write to.
        /// </summary>
        public static string ServerFolder()
        {
            string folder = Path.Combine(Path.GetTempPath(), "panoramacam-server-" + Guid.NewGuid().ToString("N"));
            Directory.CreateDirectory(folder);
            Process.Start("chmod", "777 " + folder).WaitForExit();
            return folder;
        }

        /// <summary>
        /// setting_net.txt with the one destination "local": folder on this machine's sshd.
        /// </summary>
        public static void WriteDestination(string folder, string pass, bool savePass)
        {
            NetSetting net = new NetSetting(0, "local", "localhost", folder + "/", SshUser, pass, savePass);
            File.WriteAllText("setting_net.txt", net + "\n");
        }

        public string DeviceFile
        {
            get { return Path.Combine(Folder, "dev", "filtCtlp0"); }
        }

        public string[] DeviceLines()
        {
            return File.ReadAllLines(DeviceFile);
        }

        public CaptureForm Start()
        {
            Form = new CaptureForm();
            Form.Show();
            Pump(300);
            return Form;
        }

        /// <summary>
        /// Closes the main window, as its close box does.
        /// </summary>
        public void Close()
        {
            if (Form != null && !Form.IsDisposed)
            {
                Form.Close();
                Form.Dispose();
            }
            Form = null;
        }

        public void Dispose()
        {
            Close();
            Environment.CurrentDirectory = Path.GetTempPath();
            try { Directory.Delete(Folder, true); } catch (Exception) { }
        }

        public T Get<T>(string name)
        {
            return Field<T>(Form, name);
        }

        public void Set(string name, object value)
        {
            FieldOf(Form.GetType(), name).SetValue(Form, value);
        }

        public object Call(string name, params object[] args)
        {
            return Invoke(Form, name, args);
        }

        public void Click(string handler)
        {
            Call(handler, Form, EventArgs.Empty);
        }

        public static T Field<T>(object target, string name)
        {
            return (T)FieldOf(target.GetType(), name).GetValue(target);
        }

        public static object Invoke(object target, string name, params object[] args)
        {
            MethodInfo method = target.GetType().GetMethod(name, BindingFlags.Instance | BindingFlags.NonPublic | BindingFlags.Public);
            try { return method.Invoke(target, args); }
            catch (TargetInvocationException e) { throw e.InnerException; }
        }

        private static FieldInfo FieldOf(Type type, string name)
        {
            for (; type != null; type = type.BaseType)
            {
                FieldInfo field = type.GetField(name, BindingFlags.Instance | BindingFlags.NonPublic | BindingFlags.Public);
                if (field != null) return field;
            }
            throw new MissingFieldException(name);
        }

        /// <summary>
        /// Runs the message loop for a while, as Application.Run would.
        /// </summary>
        public static void Pump(int milliseconds)
        {
            DateTime end = DateTime.Now.AddMilliseconds(milliseconds);
            while (DateTime.Now < end)
            {
                Application.DoEvents();
                Thread.Sleep(10);
            }
        }

        /// <summary>
        /// Runs the message loop until done() holds; false when it does not within the time.
        /// </summary>
        public static bool PumpUntil(Func<bool> done, int seconds)
        {
            DateTime end = DateTime.Now.AddSeconds(seconds);
            while (!done())
            {
                if (DateTime.Now > end) return false;
                Application.DoEvents();
                Thread.Sleep(10);
            }
            return true;
        }

        /// <summary>
        /// Runs act while answering each modal dialog that it opens with answer(dialog), so that none stays open.
        /// </summary>
        public static void WithDialogs(Action<Form> answer, Action act)
        {
            System.Windows.Forms.Timer timer = new System.Windows.Forms.Timer();
            timer.Interval = 300;
            timer.Tick += delegate
            {
                foreach (Form open in Application.OpenForms)
                {
                    if (open.Modal && open.Visible)
                    {
                        timer.Stop();
                        answer(open);
                        timer.Start();
                        return;
                    }
                }
            };
            timer.Start();
            try { act(); }
            finally { timer.Stop(); timer.Dispose(); }
        }

        /// <summary>
        /// The text of a message box, which it then closes.
        /// </summary>
        public static string CloseMessageBox(Form box)
        {
            string text = Field<string>(box, "msgbox_text");
            box.Close();
            return text;
        }

        /// <summary>
        /// Sets a text box or check box of one of the program's dialogs.
        /// </summary>
        public static void Fill(Form dialog, string control, object value)
        {
            Control c = Field<Control>(dialog, control);
            if (c is CheckBox) ((CheckBox)c).Checked = (bool)value;
            else c.Text = (string)value;
        }

        public static void PressOK(Form dialog)
        {
            Field<Button>(dialog, "buttonOK").PerformClick();
        }
    }
}
