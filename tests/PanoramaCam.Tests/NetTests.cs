/*
 * Checks the upload destinations kept in setting_net.txt: adding, editing and deleting them
 * through comboBoxNet and the destination dialog, uploading a panorama and deleting old files over
 * SSH to this machine's sshd, and the line format of NetSetting. Each UI step runs inside
 * App.WithDialogs, which answers every modal dialog a click opens with a handler built here, so
 * the dialogs' private controls are filled and OK pressed as a user would. The server tests need a
 * local sshd that accepts the panoramacam user, and a folder from App.ServerFolder that it may
 * write to.
 */
using System;
using System.Diagnostics;
using System.IO;
using System.Linq;
using System.Windows.Forms;
using Xunit;

namespace PanoramaCam.Tests
{
    public class NetTests
    {
        /// <summary>
        /// Every answer gives the folder /tmp, and the saved lines below expect it back as /tmp/.
        /// </summary>
        private static Action<Form> NetFormAnswer(string name, string pass, bool savePass)
        {
            return dialog =>
            {
                App.Fill(dialog, "textBoxName", name);
                App.Fill(dialog, "textBoxServerName", "localhost");
                App.Fill(dialog, "textBoxServerFolder", "/tmp");
                App.Fill(dialog, "textBoxServerUser", App.SshUser);
                App.Fill(dialog, "textBoxServerPass", pass);
                App.Fill(dialog, "checkBoxSavePass", savePass);
                App.PressOK(dialog);
            };
        }

        [Fact]
        public void DestinationsAreAddedEditedDeletedAndKept()
        {
            using (App app = new App())
            {
                app.Start();
                ComboBox combo = app.Get<ComboBox>("comboBoxNet");

                App.WithDialogs(NetFormAnswer("local", "secret", false), () => app.Click("buttonAddNetFolder_Click"));
                // Adding the first destination is expected to select it.
                Assert.Equal("local", combo.SelectedItem);

                combo.Text = "backup";
                // Typing a name that is not in the list and sending Enter as a key press is
                // expected to open the same dialog and add a destination.
                App.WithDialogs(NetFormAnswer("backup", "pw2", true), () => app.Call("comboBoxNet_KeyPress", combo, new KeyPressEventArgs('\r')));

                combo.SelectedItem = "local";
                // Editing renames the selected destination, and the saved line expects it to keep
                // id 0.
                App.WithDialogs(NetFormAnswer("local-edit", "secret", false), () => app.Click("buttonEditNetFolder_Click"));

                combo.Text = "temp";
                App.WithDialogs(NetFormAnswer("temp", "", false), () => app.Call("comboBoxNet_KeyPress", combo, new KeyPressEventArgs('\r')));
                Assert.Contains("temp", combo.Items.Cast<object>());
                // Keys.Delete, cast to a char, is sent as a key press; the item list below expects
                // temp to be gone.
                app.Call("comboBoxNet_KeyPress", combo, new KeyPressEventArgs((char)Keys.Delete));

                // The first item is a fixed entry that is never written to setting_net.txt.
                Assert.Equal(new object[] { "コピーしない", "local-edit", "backup" }, combo.Items.Cast<object>());
                app.Close();

                // The file is read only after the window is closed, and its lines are sorted, so
                // the order in the file does not matter. The fields are id, name, server, folder,
                // user, password and flag, so local-edit, saved with the flag off, has an empty
                // password field.
                Assert.Equal(new[]
                {
                    "0\tlocal-edit\tlocalhost\t/tmp/\tpanoramacam\t\tFalse",
                    "1\tbackup\tlocalhost\t/tmp/\tpanoramacam\tpw2\tTrue",
                }, File.ReadAllLines("setting_net.txt").OrderBy(line => line));
            }
        }

        [Fact]
        public void UploadAsksForThePasswordAndCopiesThePanorama()
        {
            using (App app = new App())
            {
                string server = App.ServerFolder();
                // The destination is written with no password and the flag off, so the upload is
                // expected to ask for one through PassForm.
                App.WriteDestination(server, "", false);
                File.WriteAllText("image/20261213_0.jpg", "panorama");
                File.WriteAllText("image/20261213_0-mini.jpg", "thumbnail");
                app.Start();
                // The paths are set directly instead of by a round; the files hold plain text, and
                // the asserts below expect them to be copied byte for byte.
                app.Set("panoramaJpeg", "./image/20261213_0.jpg");
                app.Set("panoramaThumbJpeg", "./image/20261213_0-mini.jpg");

                string message = null;
                // While message is still null, a PassForm gets a wrong password. Once the
                // failure's message box has set message, later PassForms get the right one.
                Action<Form> answer = dialog =>
                {
                    if (dialog is PassForm)
                    {
                        App.Fill(dialog, "textBoxPass", message == null ? "wrong" : App.SshPassword);
                        App.PressOK(dialog);
                    }
                    else message = App.CloseMessageBox(dialog);
                };

                app.Get<ComboBox>("comboBoxNet").SelectedItem = "local";
                App.WithDialogs(answer, () => app.Click("buttonUpload_Click"));
                Assert.StartsWith("サーバーに接続できません．", message);
                // A failed connection must leave the server folder empty.
                Assert.Empty(Directory.GetFiles(server));

                app.Get<ComboBox>("comboBoxNet").SelectedItem = "local";
                // With currentNet's password cleared, the second click is expected to prompt
                // again, and this time the answer gives the right password.
                app.Get<NetSetting>("currentNet").pass = "";
                App.WithDialogs(answer, () => app.Click("buttonUpload_Click"));
                Assert.Equal("panorama", File.ReadAllText(Path.Combine(server, "20261213_0.jpg")));
                Assert.Equal("thumbnail", File.ReadAllText(Path.Combine(server, "20261213_0-mini.jpg")));
                Assert.Equal("ネットコピー完了", app.Get<ToolStripStatusLabel>("toolStripStatusLabel1").Text);
            }
        }

        [Fact]
        public void DeleteRemovesTheFilesOfTheDayThatTheKeepPeriodPassed()
        {
            using (App app = new App())
            {
                // Yesterday's files, both local and on the server, are expected to be past the
                // keep period, and today's are not.
                string yesterday = DateTime.Now.AddDays(-1).ToString("yyyyMMdd");
                string today = DateTime.Now.ToString("yyyyMMdd");
                string server = App.ServerFolder();
                App.WriteDestination(server, App.SshPassword, true);
                foreach (string folder in new[] { "image", server })
                {
                    File.WriteAllText(Path.Combine(folder, yesterday + "_0.jpg"), "old");
                    File.WriteAllText(Path.Combine(folder, yesterday + "_0-mini.jpg"), "old");
                    File.WriteAllText(Path.Combine(folder, today + "_0.jpg"), "new");
                }
                // The files were created by the test's user, so they are opened to writing by
                // every user, which includes the SSH user that has to remove them.
                Process.Start("chmod", "-R a+w " + server).WaitForExit();
                app.Start();
                app.Get<ComboBox>("comboBoxNet").SelectedItem = "local";

                app.Click("buttonDelete_Click");

                Assert.Equal(new[] { today + "_0.jpg" }, Directory.GetFiles("image").Select(Path.GetFileName));
                Assert.Equal(new[] { today + "_0.jpg" }, Directory.GetFiles(server).Select(Path.GetFileName));
            }
        }

        [Fact]
        public void NetSettingRules()
        {
            // a short line, a bad id or a bad flag is no setting
            Assert.Null(NetSetting.Parse("0\tlocal\tlocalhost\t/tmp/\tuser\tpass"));
            Assert.Null(NetSetting.Parse("x\tlocal\tlocalhost\t/tmp/\tuser\tpass\tTrue"));
            Assert.Null(NetSetting.Parse("0\tlocal\tlocalhost\t/tmp/\tuser\tpass\tyes"));

            NetSetting parsed = NetSetting.Parse("3\tlocal\tlocalhost\t/tmp/\tuser\tpass\tTrue");
            Assert.Equal(3, parsed.id);
            Assert.Equal("pass", parsed.pass);
            // A line whose flag is True comes back unchanged from ToString, password included.
            Assert.Equal("3\tlocal\tlocalhost\t/tmp/\tuser\tpass\tTrue", parsed.ToString());

            // the password is kept only with the flag
            parsed.savePassFlag = false;
            Assert.Equal("3\tlocal\tlocalhost\t/tmp/\tuser\t\tFalse", parsed.ToString());
        }
    }
}
