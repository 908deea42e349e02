using System.Drawing;
using System.Drawing.Drawing2D;

namespace FogofDM
{
    public static class ThumbnailMaker
    {
        /// <summary>
        /// Draws the image on a new bitmap of width x height; with keepAspectRatio the size is
        /// first fitted inside that box by Common.ScaleSize.
        /// </summary>
        public static Bitmap ResizeImage(Image image, int width, int height, bool keepAspectRatio)
        {
            Size size = keepAspectRatio ? Common.ScaleSize(image.Size, new Size(width, height)) : new Size(width, height);
            Bitmap bitmap = new Bitmap(size.Width, size.Height);
            using (Graphics g = Graphics.FromImage(bitmap))
            {
                g.InterpolationMode = InterpolationMode.HighQualityBicubic;
                g.DrawImage(image, 0, 0, size.Width, size.Height);
            }
            return bitmap;
        }
    }
}
