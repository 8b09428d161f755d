/*
 * Checks that settings survive a restart. The test seeds setting_net.txt, starts the app, confirms
 * the designer defaults, and sets eight controls. It then closes, starts again, and expects every
 * one of those values back.
 */
using System.IO;
using System.Windows.Forms;
using Xunit;

namespace PanoramaCam.Tests
{
    public class SettingTests
    {
        [Fact]
        public void SettingsComeBackAfterARestart()
        {
            using (App app = new App())
            {
                // One tab-separated network entry is written before start so the net combo box has
                // a "local" item to select later.
                File.WriteAllText("setting_net.txt", "0\tlocal\tlocalhost\t/tmp/\tpanoramacam\t\tFalse\n");
                app.Start();

                // with no setting.txt, the designer's values
                Assert.Equal("1", app.Get<ComboBox>("comboBoxCaptureInterval").Text);
                Assert.Equal("1日", app.Get<ComboBox>("comboBoxKeepPeriod").Text);
                Assert.Equal(50m, app.Get<NumericUpDown>("numericUpDownThumb").Value);
                Assert.Equal("パノラマカム", app.Get<TextBox>("textBoxTitle").Text);

                // The capture interval, keep period, thumbnail size and title set here all differ
                // from the defaults checked above, so matching them after the restart only passes
                // if they were saved.
                app.Get<ComboBox>("comboBoxNet").SelectedItem = "local";
                app.Get<ComboBox>("comboBoxCaptureInterval").SelectedItem = "15";
                app.Get<ComboBox>("comboBoxKeepPeriod").SelectedItem = "1年";
                app.Get<TextBox>("textBoxQcamCommand").Text = "./other.txt";
                app.Get<NumericUpDown>("numericUpDownThumb").Value = 30;
                app.Get<CheckBox>("checkBoxDebug").Checked = true;
                app.Get<CheckBox>("checkBoxPanoramaPreview").Checked = false;
                app.Get<TextBox>("textBoxTitle").Text = "屋上";
                // Closing writes the settings, and the second Start reads them back into the
                // controls.
                app.Close();

                app.Start();
                Assert.Equal("local", app.Get<ComboBox>("comboBoxNet").SelectedItem);
                Assert.Equal("15", app.Get<ComboBox>("comboBoxCaptureInterval").SelectedItem);
                Assert.Equal("1年", app.Get<ComboBox>("comboBoxKeepPeriod").SelectedItem);
                Assert.Equal("./other.txt", app.Get<TextBox>("textBoxQcamCommand").Text);
                Assert.Equal(30m, app.Get<NumericUpDown>("numericUpDownThumb").Value);
                Assert.True(app.Get<CheckBox>("checkBoxDebug").Checked);
                Assert.False(app.Get<CheckBox>("checkBoxPanoramaPreview").Checked);
                Assert.Equal("屋上", app.Get<TextBox>("textBoxTitle").Text);
            }
        }
    }
}
