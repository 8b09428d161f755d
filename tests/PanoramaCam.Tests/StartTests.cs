/*
 * Checks startup and shutdown. With the device present, capture runs, the swing group is enabled
 * and the video panel holds one control, and closing writes both settings files. Without the
 * device, only the swing group is turned off.
 */
using System.IO;
using System.Windows.Forms;
using Xunit;

namespace PanoramaCam.Tests
{
    public class StartTests
    {
        [Fact]
        public void StartOpensTheCameraAndSwingAndClosingKeepsTheSettings()
        {
            using (App app = new App())
            {
                CaptureForm form = app.Start();
                Assert.Equal("PanoramaCam", form.Text);
                Assert.True(app.Get<DSCapture>("dsCapture1").isActive);
                Assert.True(app.Get<GroupBox>("groupBoxCaptureSwing").Enabled);
                Assert.Single(app.Get<Panel>("videoPanel").Controls);

                app.Close();
                Assert.True(File.Exists("setting.txt"));
                Assert.True(File.Exists("setting_net.txt"));
            }
        }

        [Fact]
        public void WithoutTheDeviceTheSwingGroupIsDisabled()
        {
            using (App app = new App(device: false))
            {
                app.Start();
                // Capture stays active without the device, so only the swing controls depend on
                // it.
                Assert.True(app.Get<DSCapture>("dsCapture1").isActive);
                Assert.False(app.Get<GroupBox>("groupBoxCaptureSwing").Enabled);
            }
        }
    }
}
