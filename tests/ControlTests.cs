/*
 * Checks TransparentPanel painting and its Opacity range, and that MyScreen prints as its device
 * name. The painting test hosts the panel on a form, renders it with DrawToBitmap and reads single
 * pixels from the result.
 */
using System;
using System.Drawing;
using System.Windows.Forms;
using FogofDM;
using Xunit;

namespace Tests
{
    public class ControlTests
    {
        [Fact]
        public void TransparentPanelBlendsBackColorAndDrawsImageAtItsOwnSize()
        {
            using (var form = new Form())
            using (var image = new Bitmap(10, 10))
            using (var panel = new TransparentPanel { BackColor = Color.Red, Opacity = 40, Size = new Size(50, 50), Image = image })
            {
                // The bitmap is cleared after it was given to the panel, yet the shot shows blue,
                // so the panel draws the bitmap when it paints.
                using (var g = Graphics.FromImage(image)) g.Clear(Color.Blue);
                form.Controls.Add(panel);
                var shot = new Bitmap(50, 50);
                panel.DrawToBitmap(shot, new Rectangle(0, 0, 50, 50));

                // Pixel (5,5) lies inside the 10 x 10 image, so the image is drawn at the origin
                // at its own size, not stretched to the 50 x 50 panel.
                Assert.Equal(Color.Blue.ToArgb(), shot.GetPixel(5, 5).ToArgb());
                // Opacity 40 becomes alpha 40 * 255 / 100 = 102 by integer division, with the red
                // of BackColor.
                Assert.Equal(Color.FromArgb(40 * 255 / 100, Color.Red), shot.GetPixel(30, 30));
                // Pixel (12,5) is just right of the image, so it shows only the blended back
                // color, the same as (30,30).
                Assert.Equal(shot.GetPixel(30, 30), shot.GetPixel(12, 5));
            }
        }

        [Fact]
        public void TransparentPanelOpacityMustBeAPercent()
        {
            var panel = new TransparentPanel();
            // Both ends, 0 and 100, are accepted.
            panel.Opacity = 0;
            panel.Opacity = 100;
            Assert.Throws<ArgumentException>(() => panel.Opacity = -1);
            Assert.Throws<ArgumentException>(() => panel.Opacity = 101);
            // The rejected values leave the last accepted value, 100, in place.
            Assert.Equal(100, panel.Opacity);
        }

        [Fact]
        public void MyScreenIsListedByDeviceName()
        {
            // The loop below proves nothing without a screen, so at least one is required.
            Assert.NotEmpty(Screen.AllScreens);
            foreach (Screen screen in Screen.AllScreens)
                Assert.Equal(screen.DeviceName, new MyScreen(screen).ToString());
        }
    }
}
