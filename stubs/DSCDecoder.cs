// Stand-in for a VESA DSC picture decoder. A real decoder (rate control, prediction, entropy
// decoding of the slices) would outgrow its callers; this one does NOT decode the chunks: it makes
// a plain mid-grey picture of the size the PPS gives, so that saving or viewing a DSC frame yields
// an image of the right size.
using System.Drawing;

namespace BelriTia
{
    public static class DSCDecoder
    {
        /// <summary>
        /// A plain picture of image.picWidth x image.picHeight (the chunks are not decoded).
        /// </summary>
        public static Bitmap Decode(DSCImage image)
        {
            Bitmap bmp = new Bitmap(image.picWidth, image.picHeight, System.Drawing.Imaging.PixelFormat.Format24bppRgb);
            using (Graphics g = Graphics.FromImage(bmp))
                g.Clear(Color.FromArgb(128, 128, 128));
            return bmp;
        }
    }
}
