/*
 * Checks ImageHandling's raw pixel-buffer copy in both directions, its refusal of a wrong-sized
 * buffer, and its file write, read and resize helpers, each against a small in-memory bitmap.
 */
using System.Drawing;
using System.Drawing.Imaging;
using System.IO;
using Xunit;

public class ImageHandlingTests
{
    [Fact]
    public void BitmapBufferRoundTripsAndWrongSizeIsRefused()
    {
        using (var bmp = new Bitmap(10, 5, PixelFormat.Format24bppRgb))
        {
            bmp.SetPixel(3, 2, Color.FromArgb(10, 20, 30));
            byte[] buf = ImageHandling.GetBitmapBuffer(bmp);
            Assert.Equal(32 * 5, buf.Length);           // rows padded to 4 bytes
            // Pixel (3,2) sits at row 2 × 32-byte stride plus column 3 × 3 bytes, offset 73,
            // stored blue first: 30, 20, 10.
            Assert.Equal(new byte[] { 30, 20, 10 }, new[] { buf[2 * 32 + 9], buf[2 * 32 + 10], buf[2 * 32 + 11] });

            buf[0] = 255; buf[1] = 0; buf[2] = 0;       // BGR: blue at (0,0)
            Assert.Equal(0, ImageHandling.SetBitmapBuffer(bmp, buf));
            Assert.Equal(Color.FromArgb(0, 0, 255).ToArgb(), bmp.GetPixel(0, 0).ToArgb());

            // A 10-byte buffer against the 160 the bitmap needs returns -1 and leaves the reason
            // in ERR.m_errorMsg.
            Assert.Equal(-1, ImageHandling.SetBitmapBuffer(bmp, new byte[10]));
            Assert.Contains("incorrect buffer size", ERR.m_errorMsg);
        }
    }

    [Fact]
    public void WriteImageToFileTakesOnlyKnownExtensionsAndResizeKeepsAspect()
    {
        using (var bmp = new Bitmap(400, 300))
        {
            string fn = Path.Combine(Path.GetTempPath(), "ih_test.png");
            Assert.Equal(0, ImageHandling.WriteImageToFile(bmp, fn));
            using (Bitmap back = ImageHandling.ReadBitmapFromFile(fn))
                Assert.Equal(new Size(400, 300), back.Size);
            File.Delete(fn);
            Assert.Equal(-1, ImageHandling.WriteImageToFile(bmp, Path.Combine(Path.GetTempPath(), "ih_test.jpeg")));
            // The file was deleted above, so reading it returns null rather than throwing.
            Assert.Null(ImageHandling.ReadBitmapFromFile(fn));

            // Keeping aspect, 400×300 into 200×200 scales by the smaller ratio, 200/400 = 0.5,
            // giving 200×150.
            using (Image small = ImageHandling.ResizeImage(bmp, new Size(200, 200), 0, true))
                Assert.Equal(new Size(200, 150), small.Size);
            // A zero target width leaves the image at its own size.
            using (Image same = ImageHandling.ResizeImage(bmp, new Size(0, 10), 0, true))
                Assert.Equal(new Size(400, 300), same.Size);
        }
    }
}
