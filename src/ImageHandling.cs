using System;
using System.IO;
using System.Drawing;
using System.Drawing.Imaging;
using System.Drawing.Drawing2D;
using System.Runtime.InteropServices;


/// <summary>
/// Utility functions for image handling
/// </summary>
public class ImageHandling
{
    #region Images Manipulations

    /// <summary>
    /// Given a bitmap object return the bitmap data as a byte array.  The caller should
    /// set bitmap.PixelFormat = <some format>, such as:
    ///    Bitmap.PixelFormat.Format24bppRgb; 
    /// </summary>
    /// <param name="bitmap"></param>
    /// <returns></returns>
    public static byte[] GetBitmapBuffer(Bitmap bitmap)
    {
        // Locks in the bitmap's own pixel format, so the byte layout depends on the format the
        // caller chose.
        Rectangle boundsRect = new Rectangle(0, 0, bitmap.Width, bitmap.Height);
        BitmapData bmpData = bitmap.LockBits(boundsRect, ImageLockMode.ReadWrite,
            bitmap.PixelFormat);

        IntPtr ptr = bmpData.Scan0;

        // Declare an array to hold the bytes of the bitmap.
        int numBytes = Math.Abs(bmpData.Stride) * bitmap.Height;
        // Stride includes row padding to a 4-byte multiple and is negative for bottom-up bitmaps,
        // hence Math.Abs. For example, 24bpp at width 10 gives 30 bytes per row padded to 32,
        // times height 5 = 160.
        byte[] buf = new byte[numBytes];

        Marshal.Copy(ptr, buf, 0, numBytes);

        bitmap.UnlockBits(bmpData);

        return buf;
    }

    /// <summary>
    /// Copy the given byte array into the bitmap object.  The caller should
    /// set bitmap.PixelFormat = <some format>, such as:
    ///    Bitmap.PixelFormat.Format24bppRgb; 
    /// </summary>
    /// <param name="bitmap"></param>
    /// <param name="buf"></param>
    public static int SetBitmapBuffer(Bitmap bitmap, byte[] buf)
    {

        Rectangle boundsRect = new Rectangle(0, 0, bitmap.Width, bitmap.Height);
        BitmapData bmpData = bitmap.LockBits(boundsRect, ImageLockMode.ReadWrite,
            bitmap.PixelFormat);

        IntPtr ptr = bmpData.Scan0;

        // Determine size of the bitmap.
        int numBytes = Math.Abs(bmpData.Stride) * bitmap.Height;

        // The buffer must be exactly Stride * Height bytes, as GetBitmapBuffer returns for the
        // same size and format.
        if (buf.Length != numBytes)
        {
            // Unlock before returning so the bitmap stays usable after the error.
            bitmap.UnlockBits(bmpData);
            return ERR.RErr(-1, "Error: incorrect buffer size (SetBitmapBuffer)");
        }

        Marshal.Copy(buf, 0, ptr, numBytes);

        bitmap.UnlockBits(bmpData);

        return 0;
    }



    /// <summary>
    /// Return an Image object from the given file
    /// </summary>
    /// <param name="fn"></param>
    /// <returns></returns>
    public static Bitmap ReadBitmapFromFile(string fn)
    {
        Image im = ReadImageFromFile(fn);
        if (im == null)
            return null; // error
        // A Bitmap is returned as is; any other image is copied into a new Bitmap.
        if (im is Bitmap)
            return (Bitmap)im;

        return new Bitmap(im); // caller reponsible for disposing
    }

    /// <summary>
    /// Return an Image object from the given file
    /// </summary>
    /// <param name="fn"></param>
    /// <returns></returns>
    public static Image ReadImageFromFile(string fn)
    {
        try
        {
            // GDI+ keeps the file open until the image is disposed. Any failure, such as a missing
            // or unreadable file, returns null.
            Image im = Image.FromFile(fn);
            return im;
        }
        catch
        {
            return null;
        }
    }

    /// <summary>
    /// Save an Image object to the given file
    /// </summary>
    /// <param name="im"></param>
    /// <param name="fn"></param>
    /// <returns></returns>
    public static int WriteImageToFile(Image im, string fn)
    {
        // Only these five extensions are accepted, compared after upper-casing; .jpeg and .tif
        // fall through to the error.
        string ext = Path.GetExtension(fn).ToUpper();

        try
        {
            if (ext == ".BMP")
                im.Save(fn, ImageFormat.Bmp);
            else if (ext == ".JPG")
                im.Save(fn, ImageFormat.Jpeg);
            else if (ext == ".GIF")
                im.Save(fn, ImageFormat.Gif);
            else if (ext == ".PNG")
                im.Save(fn, ImageFormat.Png);
            else if (ext == ".TIFF")
                im.Save(fn, ImageFormat.Tiff);
            else
                return ERR.RErr(-1, "Error: image file must have extension: .jpg, .bmp, .gif, .png, or .tiff");
        }
        catch
        {
            return ERR.RErr(-1, "Error saving image file (SaveImageToFile)");
        }

        return 0;
    }
    // scale is a factor (1 = same size), rotate in degrees
    public static Image ResizeImage(Image image, double scale, double degRotate)
    {
        // Sizes are truncated, so 0.5 * 101 gives 50. A result of 0 in either dimension keeps the
        // original size.
        Size newSize = new Size((int)(scale * image.Width), (int)(scale*image.Height));
        return ResizeImage(image, newSize, degRotate, false);
    }
    public static Image ResizeImage(Image image, double xscale, double yscale, double degRotate)
    {
        Size newSize = new Size((int)(xscale * image.Width), (int)(yscale * image.Height));
        return ResizeImage(image, newSize, degRotate, false);
    }

    public static Image ResizeImage(Image image, int newWidth, int newHeight, double degRotate)
    {
        return ResizeImage(image, new Size(newWidth, newHeight), degRotate, false);
    }

    // can ask for newSize to be proportional to old size
    public static Image ResizeImage(Image image, Size size, double degRotate, bool preserveAspectRatio)
    {
        try
        {
            int newWidth;
            int newHeight;
            // A zero dimension keeps the original size and ignores preserveAspectRatio.
            if (size.Width == 0 || size.Height == 0)
            {
                newWidth = image.Width;
                newHeight = image.Height;
            }
            else if (preserveAspectRatio)
            {
                int originalWidth = image.Width;
                int originalHeight = image.Height;
                float percentWidth = (float)size.Width / (float)originalWidth;
                float percentHeight = (float)size.Height / (float)originalHeight;
                // The smaller ratio makes the result fit inside size; for example, 400x300 into
                // 200x200 gives 0.5 and 200x150.
                float percent = percentHeight < percentWidth ? percentHeight : percentWidth;
                newWidth = (int)(originalWidth * percent);
                newHeight = (int)(originalHeight * percent);
            }
            else
            {
                newWidth = size.Width;
                newHeight = size.Height;
            }

            // The output is always a new 24bpp RGB bitmap, so alpha is dropped, and the caller
            // disposes it.
            Image newImage = new Bitmap(newWidth, newHeight, PixelFormat.Format24bppRgb);
            using (Graphics graphicsHandle = Graphics.FromImage(newImage))
            {
                graphicsHandle.InterpolationMode = InterpolationMode.HighQualityBicubic;
                // Rotates about the center by moving the origin there, rotating, then moving it
                // back. The canvas is not enlarged, so rotated corners that fall outside it are
                // cut off.
                graphicsHandle.TranslateTransform((float)newImage.Width / 2, (float)newImage.Height / 2);
                graphicsHandle.RotateTransform((float)degRotate);
                graphicsHandle.TranslateTransform(-(float)newImage.Width / 2, -(float)newImage.Height / 2);
                graphicsHandle.DrawImage(image, 0, 0, newWidth, newHeight);
            }

            return newImage;
        }
        catch {
            // Any failure returns null to the caller.
            ERR.RErr(-1, "Resize Image: error resizing image.");
            return null;
        }
    }
    #endregion
}
