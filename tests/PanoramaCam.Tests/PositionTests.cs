/*
 * Checks the image position dialog from start to finish. Two blank 300×220 JPEGs are written to
 * tmp, the app starts, and the dialog opened by the position button is driven with simulated mouse
 * events. After OK, the test checks image_position.txt, the widened TIFF for image 1, and the
 * alpha and thumbnail tables. After Cancel it checks that nothing moved, and after a restart that
 * the saved offset is loaded again.
 */
using System.Collections;
using System.Drawing;
using System.Drawing.Imaging;
using System.IO;
using System.Windows.Forms;
using Xunit;

namespace PanoramaCam.Tests
{
    public class PositionTests
    {
        /// <summary>
        /// Raises the canvas handlers in the order a real drag produces them: press at from, one
        /// move to to, then release at to, with the move carrying a click count of 0.
        /// </summary>
        private static void Drag(Form dialog, Point from, Point to)
        {
            Panel canvas = App.Field<Panel>(dialog, "panelCanvas");
            App.Invoke(dialog, "panelCanvas_MouseDown", canvas, new MouseEventArgs(MouseButtons.Left, 1, from.X, from.Y, 0));
            App.Invoke(dialog, "panelCanvas_MouseMove", canvas, new MouseEventArgs(MouseButtons.Left, 0, to.X, to.Y, 0));
            App.Invoke(dialog, "panelCanvas_MouseUp", canvas, new MouseEventArgs(MouseButtons.Left, 1, to.X, to.Y, 0));
        }

        [Fact]
        public void DraggedPositionsAreSavedUsedAndReadBack()
        {
            using (App app = new App())
            {
                for (int num = 0; num < 2; num++)
                {
                    using (Bitmap image = new Bitmap(300, 220)) image.Save("tmp/" + num + ".jpg", ImageFormat.Jpeg);
                }
                app.Start();

                // drag image 1 left by 40 px, OK
                App.WithDialogs(dialog =>
                {
                    Drag(dialog, new Point(350, 100), new Point(310, 100));
                    App.PressOK(dialog);
                }, () => app.Click("buttonPosition_Click"));

                string[] lines = File.ReadAllLines("image_position.txt");
                Assert.Equal(15, lines.Length);
                Assert.Equal("0\t0\t0\t300\t220", lines[0]);
                // Image 1 is expected at x 260, which is 40 px left of 300, the width of image 0.
                Assert.Equal("1\t260\t0\t300\t220", lines[1]);
                // 560 = 260 + 300, so the wide image reaches from the origin to the right edge of
                // the moved image 1.
                using (Image wide = Image.FromFile("tmp/1-w.tif")) Assert.Equal(new Size(560, 220), wide.Size);
                byte[,] alpha = (byte[,])app.Get<Hashtable>("panoramaAlphaHolder")[0];
                Assert.Equal(0, alpha[260, 0]);
                // Each expected thumbnail figure is the saved rectangle divided by 5: 260/5 = 52,
                // 300/5 = 60, 220/5 = 44.
                Assert.Equal(new Rectangle(52, 0, 60, 44), app.Get<Hashtable>("panoramaThumbRectHolder")[1]);

                // Cancel changes nothing
                App.WithDialogs(dialog =>
                {
                    Drag(dialog, new Point(100, 100), new Point(150, 120));
                    dialog.CancelButton.PerformClick();
                }, () => app.Click("buttonPosition_Click"));
                Assert.Equal(lines, File.ReadAllLines("image_position.txt"));
                Assert.Equal(new Rectangle(0, 0, 300, 220), app.Get<Hashtable>("panoramaRectHolder")[0]);

                // read back after a restart
                app.Close();
                app.Start();
                // After the restart the rectangle for image 1 matches the second line of
                // image_position.txt written by the OK above.
                Assert.Equal(new Rectangle(260, 0, 300, 220), app.Get<Hashtable>("panoramaRectHolder")[1]);
            }
        }
    }
}
