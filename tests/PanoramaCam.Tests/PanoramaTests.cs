/*
 * Runs panorama rounds and their parts on a 2 x 1 grid: a whole round from a command file through
 * blending and upload, a round in which one still cannot be written, the blending of prepared wide
 * images, the region and alpha arithmetic, and the reading of command files. The tests reach
 * CaptureForm's private fields and methods through App. After Start they set the grid size and the
 * command file path in the form's controls, then pump the message loop until the work shows in
 * files or fields. Saved panoramas are expected under Today, the date as yyyyMMdd.
 */
using System;
using System.Collections;
using System.Drawing;
using System.Drawing.Imaging;
using System.IO;
using System.Linq;
using System.Windows.Forms;
using Xunit;

namespace PanoramaCam.Tests
{
    public class PanoramaTests
    {
        /// <summary>
        /// Taken once, when the class is first used.
        /// </summary>
        private static readonly string Today = DateTime.Now.ToString("yyyyMMdd");

        private static Size SizeOf(string file)
        {
            // Image.FromFile keeps the file open until the image is disposed, so the using block
            // frees it for later steps and for deleting the folder.
            using (Image image = Image.FromFile(file)) return image.Size;
        }

        /// <summary>
        /// A 2 x 1 grid instead of 5 x 3, to keep the round short.
        /// </summary>
        private static void UseSmallGrid(App app)
        {
            app.Get<NumericUpDown>("numericUpDownPanoramaX").Value = 2;
            app.Get<NumericUpDown>("numericUpDownPanoramaY").Value = 1;
        }

        [Fact]
        public void ARoundCapturesBlendsAndUploadsThePanorama()
        {
            using (App app = new App())
            {
                string server = App.ServerFolder();
                App.WriteDestination(server, App.SshPassword, true);
                // Two C lines for a 2 x 1 grid; the tmp files asserted below expect one still and
                // one wide image for each cell.
                File.WriteAllText("round.txt", "H\nC\nR5\nC\n");
                File.WriteAllText("image/" + Today + "_0.jpg", "earlier");
                app.Start();
                UseSmallGrid(app);
                // Changing the grid is expected to resize the preview panel at once, before any
                // round starts.
                Assert.Equal(new Size(120, 44), app.Get<Panel>("panelPanorama").Size);
                app.Get<TextBox>("textBoxQcamCommand").Text = "./round.txt";
                app.Get<ComboBox>("comboBoxNet").SelectedItem = "local";

                app.Click("buttonWebcamStart_Click");
                Assert.False(app.Get<Button>("buttonWebcamStart").Enabled);
                // The test waits up to 120 seconds for panoramaCntOfDay to reach 2, one past the
                // day's earlier panorama, and then checks saving, blending and uploading together.
                Assert.True(App.PumpUntil(() => app.Get<int>("panoramaCntOfDay") == 2, 120));

                foreach (string file in new[] { "0.jpg", "0-mini.jpg", "0-w.tif", "1.jpg", "1-mini.jpg", "1-w.tif" })
                {
                    Assert.True(File.Exists("tmp/" + file), file);
                }
                // the day's earlier panorama is kept, the new one takes the next number
                Assert.Equal("earlier", File.ReadAllText("image/" + Today + "_0.jpg"));
                // Two cells of 300 x 220 side by side give 600 x 220, and the thumbnail is half of
                // each side, 300 x 110.
                Assert.Equal(new Size(600, 220), SizeOf("image/" + Today + "_1.jpg"));
                Assert.Equal(new Size(300, 110), SizeOf("image/" + Today + "_1-mini.jpg"));
                Assert.Equal(2, app.Get<Hashtable>("panoramaThumbHolder").Count);
                Assert.Equal(new[] { "00 5A 00 5A", "80 EE C0 F8" }.Concat(Enumerable.Repeat("80 00 00 00", 5)), app.DeviceLines());
                // Ordinal order puts the names that begin with digits before setting_webcam.txt,
                // and '-' before '.'. Only the new panorama and its thumbnail are expected on the
                // server, not the earlier _0.jpg.
                Assert.Equal(new[] { Today + "_1-mini.jpg", Today + "_1.jpg", "setting_webcam.txt" }, Directory.GetFiles(server).Select(Path.GetFileName).OrderBy(name => name, StringComparer.Ordinal));

                app.Click("buttonWebcamStop_Click");
                Assert.True(app.Get<Button>("buttonWebcamStart").Enabled);
                Assert.False(app.Get<Button>("buttonWebcamStop").Enabled);
            }
        }

        [Fact]
        public void ARoundGoesOnWhenAStillCannotBeSaved()
        {
            using (App app = new App())
            {
                // No pan/tilt lines, only two captures.
                File.WriteAllText("round.txt", "C\nC\n");
                // a folder stands where the first still is to be written
                Directory.CreateDirectory("tmp/0.jpg");
                app.Start();
                UseSmallGrid(app);
                app.Get<TextBox>("textBoxQcamCommand").Text = "./round.txt";

                app.Click("buttonWebcamStart_Click");
                // A round that stopped at the failed save would never write tmp/1.jpg, so the test
                // would fail after 20 seconds.
                Assert.True(App.PumpUntil(() => File.Exists("tmp/1.jpg"), 20));
                app.Click("buttonWebcamStop_Click");
            }
        }

        [Fact]
        public void CreatePanoramaBlendsTheWideImagesThere()
        {
            using (App app = new App())
            {
                app.Start();
                UseSmallGrid(app);
                // Each canvas reaches just to the right edge of its 300-wide block, as the wide
                // images of a round are expected to: index 1 gives a 600 x 220 canvas with its
                // block at x = 300 and the rest left transparent.
                int[] xs = { 0, 300 };
                for (int num = 0; num < xs.Length; num++)
                {
                    using (Bitmap wide = new Bitmap(xs[num] + 300, 220, PixelFormat.Format32bppArgb))
                    {
                        using (Graphics g = Graphics.FromImage(wide)) g.FillRectangle(Brushes.SteelBlue, xs[num], 0, 300, 220);
                        wide.Save("tmp/" + num + "-w.tif", ImageFormat.Tiff);
                    }
                }

                app.Click("buttonSaveWideImage_Click");

                Assert.Equal(new Size(600, 220), SizeOf("image/" + Today + "_0.jpg"));
                Assert.Equal(new Size(300, 110), SizeOf("image/" + Today + "_0-mini.jpg"));
            }
        }

        [Fact]
        public void ImageRegionAndAlphaRules()
        {
            using (App app = new App())
            {
                app.Start();

                // a holder that is not the whole grid gives the default region
                Hashtable partial = new Hashtable();
                partial.Add(0, new Rectangle(20, 10, 300, 220));
                // With only 1 of the 15 cells of the 5 x 3 grid present, the region is 5 x 300 by
                // 3 x 220, whatever the 800 x 600 image size is.
                Assert.Equal(new Rectangle(0, 0, 1500, 660), app.Call("CalcImageRegion", partial, new Size(800, 600)));

                // the region lies inside the outer images: the largest left and top, the smallest right and bottom
                Hashtable grid = (Hashtable)app.Get<Hashtable>("panoramaRectHolder").Clone();
                // Left 20 comes from cell 0 and top 10 from cell 2. Right is 1180 + 300 = 1480 and
                // bottom is 440 + 220 = 660, both from cell 14, so the width is 1480 - 20 = 1460
                // and the height is 660 - 10 = 650.
                grid[0] = new Rectangle(20, 0, 300, 220);
                grid[2] = new Rectangle(600, 10, 300, 220);
                grid[14] = new Rectangle(1180, 440, 300, 220);
                Assert.Equal(new Rectangle(20, 10, 1460, 650), app.Call("CalcImageRegion", grid, new Size(1500, 660)));

                // and inside the blended image
                Assert.Equal(new Rectangle(20, 10, 1380, 590), app.Call("CalcImageRegion", grid, new Size(1400, 600)));

                // an image is transparent where a later image overlaps it
                Hashtable overlapping = new Hashtable();
                overlapping.Add(0, new Rectangle(0, 0, 300, 220));
                overlapping.Add(1, new Rectangle(260, 0, 300, 220));
                app.Set("panoramaRectHolder", overlapping);
                app.Call("GetPanoramaAlpha");
                byte[,] first = (byte[,])app.Get<Hashtable>("panoramaAlphaHolder")[0];
                byte[,] second = (byte[,])app.Get<Hashtable>("panoramaAlphaHolder")[1];
                // Image 1 begins at x = 260, so columns 260 to 299 of image 0 are expected to be
                // transparent over every row, and the columns before them opaque.
                Assert.Equal(0xff, first[259, 0]);
                Assert.Equal(0, first[260, 0]);
                Assert.Equal(0, first[299, 219]);
                Assert.True(second.Cast<byte>().All(alpha => alpha == 0xff));

                // a grown grid gives the new images their places and alpha: the last of 6 x 3 is saved at its place
                app.Get<NumericUpDown>("numericUpDownPanoramaX").Value = 6;
                // With six columns, index 17 is the last cell of 6 x 3, so its canvas reaches 6 x
                // 300 = 1800 by 3 x 220 = 660.
                using (Bitmap frame = new Bitmap(320, 240)) app.Call("AutoSaveImage", frame, 17);
                Assert.Equal(new Size(1800, 660), SizeOf("tmp/17-w.tif"));
            }
        }

        [Fact]
        public void CommandFileRules()
        {
            using (App app = new App())
            {
                app.Start();
                // R5x has a number that does not parse, and X3 has an unknown letter.
                File.WriteAllText("bad.txt", "H\nR5x\nX3\nC\nS2\n");
                app.Get<TextBox>("textBoxQcamCommand").Text = "./bad.txt";
                app.Call("OpenCommandFile");
                Hashtable commands = app.Get<Hashtable>("commandHolder");

                // unknown letters are left out, a bad number sends nothing
                Assert.Equal(new[] { "H", "R", "C", "S" }, Enumerable.Range(0, commands.Count).Select(i => ((QcamCommand)commands[i]).command));
                Assert.Equal(-1, ((QcamCommand)commands[1]).value);
                Assert.Equal(2, ((QcamCommand)commands[3]).value);
                // Index 1 is R5x, stored with -1, and SendCommandMove on the private qcamCtrl is
                // expected to refuse it by returning false.
                Assert.False((bool)App.Invoke(app.Get<object>("qcamCtrl"), "SendCommandMove", commands[1]));

                // a missing command file takes one capture and prints the error
                app.Get<TextBox>("textBoxQcamCommand").Text = "./missing.txt";
                app.Call("OpenCommandFile");
                Assert.Equal("C", ((QcamCommand)app.Get<Hashtable>("commandHolder")[0]).command);
                Assert.Single(app.Get<Hashtable>("commandHolder"));
                Assert.StartsWith("Error:", app.Get<TextBox>("textBoxMessage").Text);
            }
        }
    }
}
