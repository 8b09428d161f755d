/*
 * Checks the still-capture and still-save buttons of a started CaptureForm, driven through App.
 * Capture clicks the capture handler and pumps the message loop until pictureBoxCapture holds an
 * image other than the one it had, then returns a copy of it. The save test also answers the modal
 * dialogs that the save handler opens.
 */
using System.Drawing;
using System.IO;
using System.Windows.Forms;
using Xunit;

namespace PanoramaCam.Tests
{
    public class CameraTests
    {
        private static Bitmap Capture(App app)
        {
            PictureBox box = app.Get<PictureBox>("pictureBoxCapture");
            Image before = box.Image;
            app.Click("buttonCaptureStill_Click");
            // Comparing with the earlier image, and not only with null, makes a second call wait
            // for a new frame; after 10 seconds the test fails instead of hanging.
            Assert.True(App.PumpUntil(() => box.Image != null && box.Image != before, 10));
            return new Bitmap(box.Image);
        }

        [Fact]
        public void StillCaptureShowsTheCameraFrameAndANewerOneNext()
        {
            using (App app = new App())
            {
                app.Start();
                Bitmap first = Capture(app);
                Assert.Equal(new Size(320, 240), first.Size);

                App.Pump(300);
                Bitmap second = Capture(app);
                bool differs = false;
                for (int x = 0; x < first.Width; x++)
                {
                    // Only row 0 is compared, and one differing pixel in it is enough.
                    differs |= first.GetPixel(x, 0) != second.GetPixel(x, 0);
                }
                Assert.True(differs);
            }
        }

        [Fact]
        public void SaveWritesTheStillInTheChosenFormat()
        {
            using (App app = new App())
            {
                app.Start();
                string message = null;
                // Before any capture, the click is expected to show a message box instead of a
                // save dialog; WithDialogs reads its text and closes it.
                App.WithDialogs(box => message = App.CloseMessageBox(box), () => app.Click("buttonSaveStill_Click"));
                Assert.Equal("現在キャプチャされている静止画はありません．", message);

                Capture(app);
                string file = Path.Combine(app.Folder, "still.png");
                App.WithDialogs(dialog =>
                {
                    // The modal form's owner field leads to the FileDialog, and filter index 1 is
                    // expected to give the PNG that is asserted below.
                    FileDialog fileDialog = App.Field<FileDialog>(dialog, "owner");
                    App.Field<ComboBox>(fileDialog, "fileTypeComboBox").SelectedIndex = 1;
                    App.Field<ComboBox>(fileDialog, "fileNameComboBox").Text = file;
                    App.Field<Button>(fileDialog, "openSaveButton").PerformClick();
                }, () => app.Click("buttonSaveStill_Click"));

                using (Image saved = Image.FromFile(file))
                {
                    Assert.Equal(System.Drawing.Imaging.ImageFormat.Png.Guid, saved.RawFormat.Guid);
                    Assert.Equal(new Size(320, 240), saved.Size);
                }
            }
        }
    }
}
