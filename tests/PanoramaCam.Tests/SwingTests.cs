/*
 * Checks the camera swing commands as four-byte lines recorded by the test device: one line per
 * arrow click, two home lines sent at least 1.5 s apart, and the control object's rules for step
 * counts, opening twice and use after Dispose.
 */
using System;
using System.Diagnostics;
using Xunit;

namespace PanoramaCam.Tests
{
    public class SwingTests
    {
        [Fact]
        public void ArrowButtonsSendOneStepEach()
        {
            using (App app = new App())
            {
                app.Start();
                app.Click("buttonCamUp_Click");
                app.Click("buttonCamDown_Click");
                app.Click("buttonCamLeft_Click");
                app.Click("buttonCamRight_Click");
                // Up and Down differ only in the last byte, and Left and Right only in the second.
                Assert.Equal(new[] { "00 00 80 FF", "00 00 80 00", "80 FF 00 00", "80 00 00 00" }, app.DeviceLines());
            }
        }

        [Fact]
        public void HomeSendsBothHomeCommandsApart()
        {
            using (App app = new App())
            {
                app.Start();
                Stopwatch watch = Stopwatch.StartNew();
                app.Click("buttonCamHome_Click");
                // The click returns only after both home lines are sent, so at least 1500 ms
                // elapsed shows the wait between them.
                Assert.True(watch.ElapsedMilliseconds >= 1500);
                Assert.Equal(new[] { "00 5A 00 5A", "80 EE C0 F8" }, app.DeviceLines());
            }
        }

        [Fact]
        public void DeviceRules()
        {
            using (App app = new App())
            {
                app.Start();
                object qcamCtrl = app.Get<object>("qcamCtrl");

                // a value of 0 or less sends nothing
                Assert.False((bool)App.Invoke(qcamCtrl, "SendCommandMove", new QcamCommand("R", 0)));
                Assert.False((bool)App.Invoke(qcamCtrl, "SendCommandMove", new QcamCommand("L", -1)));
                Assert.Empty(app.DeviceLines());

                // a value of n sends n steps
                Assert.True((bool)App.Invoke(qcamCtrl, "SendCommandMove", new QcamCommand("D", 2)));
                // "D" sends the same step line the Down button sends, repeated once per unit of
                // the value.
                Assert.Equal(new[] { "00 00 80 00", "00 00 80 00" }, app.DeviceLines());

                // only one device is open at a time
                Assert.False((bool)App.Invoke(qcamCtrl, "Open", 0));
                Assert.True((bool)App.Invoke(qcamCtrl, "GetEnabled"));

                // after Dispose nothing is sent
                App.Invoke(qcamCtrl, "Dispose");
                Assert.False((bool)App.Invoke(qcamCtrl, "SendCommandHome"));
                // DeviceLines still holds only the two earlier lines, so the home command after
                // Dispose added none.
                Assert.Equal(2, app.DeviceLines().Length);
            }
        }
    }
}
