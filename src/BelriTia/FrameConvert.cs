using System;
using System.Drawing;
using System.Drawing.Imaging;

namespace BelriTia
{
    /// <summary>
    /// Converts video frames between the pixel layouts that VideoFormat names. The RGB888 result is
    /// VideoFormat.CSI_RGB888 (three bytes a pixel, B, G, R, lines top to bottom, no padding), or
    /// VideoFormat.DSI_RGB_888 (R, G, B) when asked for. Source lines follow each other without
    /// padding; a frame shorter than its size reads as zero bytes past its end.
    /// </summary>
    public static class FrameConvert
    {
        private const int ERR_CONVERSION = -196;

        /// <summary>
        /// Bytes a pixel takes on the longest line of a frame (YUV420 lines alternate in length);
        /// 0 for a compressed or unknown format.
        /// </summary>
        public static double MaxBytesPerPixel(int videoFormat)
        {
            switch ((VideoFormat)videoFormat)
            {
                case VideoFormat.CSI_RGB444:
                case VideoFormat.CSI_RGB555:
                case VideoFormat.CSI_RGB565:
                case VideoFormat.DSI_RGB_565:
                case VideoFormat.DSI_YUV422_16:
                case VideoFormat.CSI_YUV422_8:
                case VideoFormat.CSI_YUV420_8:
                case VideoFormat.CSI_YUV420_8S:
                case VideoFormat.CSI_RAW16:
                case VideoFormat.CSI_RAW16_BYR:
                    return 2.0;
                case VideoFormat.CSI_RGB666:
                case VideoFormat.DSI_RGB_666P:
                    return 2.25;
                case VideoFormat.CSI_RGB888:
                case VideoFormat.DSI_RGB_888:
                case VideoFormat.DSI_RGB_666L:
                case VideoFormat.DSI_YUV422_20LOOSE:
                case VideoFormat.DSI_YUV422_24:
                    return 3.0;
                case VideoFormat.DSI_RGB_101010:
                    return 3.75;
                case VideoFormat.DSI_RGB_121212:
                    return 4.5;
                case VideoFormat.DSI_YUV420_12:
                case VideoFormat.CSI_YUV420_8L:
                case VideoFormat.CSI_RAW12:
                case VideoFormat.CSI_RAW12_BYR:
                    return 1.5;
                case VideoFormat.CSI_YUV422_10:
                case VideoFormat.CSI_YUV420_10:
                case VideoFormat.CSI_YUV420_10S:
                case VideoFormat.CSI_RAW20:
                case VideoFormat.CSI_RAW20_BYR:
                    return 2.5;
                case VideoFormat.CSI_RAW6:
                case VideoFormat.CSI_RAW6_BYR:
                    return 0.75;
                case VideoFormat.CSI_RAW7:
                case VideoFormat.CSI_RAW7_BYR:
                    return 0.875;
                case VideoFormat.CSI_RAW8:
                case VideoFormat.CSI_RAW8_BYR:
                    return 1.0;
                case VideoFormat.CSI_RAW10:
                case VideoFormat.CSI_RAW10_BYR:
                    return 1.25;
                case VideoFormat.CSI_RAW14:
                case VideoFormat.CSI_RAW14_BYR:
                    return 1.75;
                default:
                    return 0.0;
            }
        }

        /// <summary>
        /// Bytes of source line lineInx of a frame X pixels wide. CSI YUV420 frames start with a
        /// luma-only line and then alternate.
        /// </summary>
        private static int LineBytes(VideoFormat fmt, int X, int lineInx)
        {
            double bpp = MaxBytesPerPixel((int)fmt);
            bool lumaLine = (lineInx & 1) == 0;
            if (lumaLine && (fmt == VideoFormat.CSI_YUV420_8 || fmt == VideoFormat.CSI_YUV420_8S || fmt == VideoFormat.CSI_YUV420_10 || fmt == VideoFormat.CSI_YUV420_10S))
                bpp /= 2;
            return (int)Math.Ceiling(X * bpp);
        }

        /// <summary>
        /// Converts fd (pixels, X, Y, videoFormat, bayerType, RGBBitOrder) to RGB888 in place: B, G, R
        /// (VideoFormat.CSI_RGB888), or R, G, B (VideoFormat.DSI_RGB_888) when rgbByteOrder is set.
        /// Raw Bayer formats are demosaiced with fd.bayerType 0..3 (GRBG, RGGB, BGGR, GBRG); any other
        /// bayerType, and the plain raw formats, give grey. Returns 0, or -196 for a format it does
        /// not convert (DSC, unknown).
        /// </summary>
        public static int FrameFormat_To_RGB888(FrameData fd, bool rgbByteOrder)
        {
            VideoFormat fmt = (VideoFormat)fd.videoFormat;
            if (MaxBytesPerPixel(fd.videoFormat) == 0.0)
                return ERR.RErr(ERR_CONVERSION, "FrameConvert: video format " + fmt.ToString() + " can't be converted to RGB888");
            if (fd.pixels == null || fd.X <= 0 || fd.Y <= 0)
                return ERR.RErr(-1, "FrameConvert: empty frame");

            int X = fd.X;
            int Y = fd.Y;
            byte[] src = fd.pixels;
            byte[] rgb = new byte[3 * X * Y];   // R, G, B per pixel until the end

            // start offset of each source line
            int[] lineOff = new int[Y + 1];
            for (int y = 0; y < Y; y++)
                lineOff[y + 1] = lineOff[y] + LineBytes(fmt, X, y);

            bool isBayer = fd.bayerType >= 0 && fd.bayerType <= 3;
            for (int y = 0; y < Y; y++)
            {
                int off = lineOff[y];
                for (int x = 0; x < X; x++)
                {
                    int r = 0, g = 0, b = 0;
                    switch (fmt)
                    {
                        case VideoFormat.CSI_RGB444:
                        case VideoFormat.CSI_RGB555:
                        case VideoFormat.CSI_RGB565:
                        {
                            int w = Byte(src, off + 2 * x) | (Byte(src, off + 2 * x + 1) << 8);
                            r = ((w >> 11) & 31) << 3; g = ((w >> 5) & 63) << 2; b = (w & 31) << 3;
                            break;
                        }
                        case VideoFormat.CSI_RGB666:
                        {
                            long p = Bits(src, off, 18 * x, 18);
                            b = (int)(p & 63) << 2; g = (int)((p >> 6) & 63) << 2; r = (int)((p >> 12) & 63) << 2;
                            break;
                        }
                        case VideoFormat.CSI_RGB888:
                            b = Byte(src, off + 3 * x); g = Byte(src, off + 3 * x + 1); r = Byte(src, off + 3 * x + 2);
                            break;
                        case VideoFormat.DSI_RGB_565:
                        {
                            int b0 = Byte(src, off + 2 * x), b1 = Byte(src, off + 2 * x + 1);
                            if (fd.RGBBitOrder == 1)
                            {
                                // DCS Annex A: first byte R[4:0] G[5:3], second byte G[2:0] B[4:0]
                                int w = (b0 << 8) | b1;
                                r = ((w >> 11) & 31) << 3; g = ((w >> 5) & 63) << 2; b = (w & 31) << 3;
                            }
                            else
                            {
                                int w = b0 | (b1 << 8);
                                r = (w & 31) << 3; g = ((w >> 5) & 63) << 2; b = ((w >> 11) & 31) << 3;
                            }
                            break;
                        }
                        case VideoFormat.DSI_RGB_666P:
                        {
                            long p = Bits(src, off, 18 * x, 18);
                            r = (int)(p & 63) << 2; g = (int)((p >> 6) & 63) << 2; b = (int)((p >> 12) & 63) << 2;
                            break;
                        }
                        case VideoFormat.DSI_RGB_666L:
                            r = Byte(src, off + 3 * x) & 0xFC; g = Byte(src, off + 3 * x + 1) & 0xFC; b = Byte(src, off + 3 * x + 2) & 0xFC;
                            break;
                        case VideoFormat.DSI_RGB_888:
                            r = Byte(src, off + 3 * x); g = Byte(src, off + 3 * x + 1); b = Byte(src, off + 3 * x + 2);
                            break;
                        case VideoFormat.DSI_RGB_101010:
                        {
                            long p = Bits(src, off, 30 * x, 30);
                            r = (int)((p >> 2) & 255); g = (int)((p >> 12) & 255); b = (int)((p >> 22) & 255);
                            break;
                        }
                        case VideoFormat.DSI_RGB_121212:
                        {
                            long p = Bits(src, off, 36 * x, 36);
                            r = (int)((p >> 4) & 255); g = (int)((p >> 16) & 255); b = (int)((p >> 28) & 255);
                            break;
                        }
                        case VideoFormat.DSI_YUV422_20LOOSE:
                        case VideoFormat.DSI_YUV422_24:
                        {
                            // 24 bits a pixel: chroma in the low 12-bit slot, luma in the high one
                            // (the 20-bit format has its 10 bits at the top of each slot)
                            int pe = x & ~1;
                            long p0 = Bits(src, off, 24 * pe, 24), p1 = Bits(src, off, 24 * (pe + 1), 24);
                            long py = (x & 1) == 0 ? p0 : p1;
                            YuvToRgb((int)((py >> 16) & 255), (int)((p0 >> 4) & 255), (int)((p1 >> 4) & 255), ref r, ref g, ref b);
                            break;
                        }
                        case VideoFormat.DSI_YUV422_16:
                        {
                            // (Cb, Y0) (Cr, Y1)
                            int pe = off + 2 * (x & ~1);
                            YuvToRgb(Byte(src, off + 2 * x + 1), Byte(src, pe), Byte(src, pe + 2), ref r, ref g, ref b);
                            break;
                        }
                        case VideoFormat.DSI_YUV420_12:
                        {
                            // (C, Y0, Y1) per pixel pair; the first line of a pair carries Cb, the
                            // second Cr
                            int yy = Byte(src, off + 3 * (x / 2) + 1 + (x & 1));
                            int pairOff = lineOff[y & ~1];
                            int cb = Byte(src, pairOff + 3 * (x / 2));
                            int cr = (y | 1) < Y ? Byte(src, lineOff[y | 1] + 3 * (x / 2)) : 128;
                            YuvToRgb(yy, cb, cr, ref r, ref g, ref b);
                            break;
                        }
                        case VideoFormat.CSI_YUV422_8:
                        case VideoFormat.CSI_YUV422_10:
                        {
                            // U0 Y0 V0 Y1
                            bool tenBit = fmt == VideoFormat.CSI_YUV422_10;
                            int s = 4 * (x / 2);
                            YuvToRgb(Sample(src, off, s + 1 + 2 * (x & 1), tenBit), Sample(src, off, s, tenBit), Sample(src, off, s + 2, tenBit), ref r, ref g, ref b);
                            break;
                        }
                        case VideoFormat.CSI_YUV420_8:
                        case VideoFormat.CSI_YUV420_8S:
                        case VideoFormat.CSI_YUV420_10:
                        case VideoFormat.CSI_YUV420_10S:
                        {
                            // luma-only line, then a U Y V Y line; the chroma of the second line
                            // serves both
                            bool tenBit = fmt == VideoFormat.CSI_YUV420_10 || fmt == VideoFormat.CSI_YUV420_10S;
                            int s = 4 * (x / 2);
                            int yy = (y & 1) == 0 ? Sample(src, off, x, tenBit) : Sample(src, off, s + 1 + 2 * (x & 1), tenBit);
                            int u = 128, v = 128;
                            if ((y | 1) < Y)
                            {
                                u = Sample(src, lineOff[y | 1], s, tenBit);
                                v = Sample(src, lineOff[y | 1], s + 2, tenBit);
                            }
                            YuvToRgb(yy, u, v, ref r, ref g, ref b);
                            break;
                        }
                        case VideoFormat.CSI_YUV420_8L:
                        {
                            // U Y Y on the first line of a pair, V Y Y on the second
                            int yy = Byte(src, off + 3 * (x / 2) + 1 + (x & 1));
                            int u = Byte(src, lineOff[y & ~1] + 3 * (x / 2));
                            int v = (y | 1) < Y ? Byte(src, lineOff[y | 1] + 3 * (x / 2)) : 128;
                            YuvToRgb(yy, u, v, ref r, ref g, ref b);
                            break;
                        }
                        default:
                        {
                            // raw
                            if (isBayer && fmt >= VideoFormat.CSI_RAW6_BYR && fmt <= VideoFormat.CSI_RAW20_BYR)
                                BayerPixel(fmt, src, lineOff, X, Y, x, y, fd.bayerType, ref r, ref g, ref b);
                            else
                                r = g = b = RawSample(fmt, src, off, x);
                            break;
                        }
                    }
                    int o = 3 * (y * X + x);
                    rgb[o] = (byte)r;
                    rgb[o + 1] = (byte)g;
                    rgb[o + 2] = (byte)b;
                }
            }

            if (!rgbByteOrder)
            {
                for (int i = 0; i < rgb.Length; i += 3)
                {
                    byte t = rgb[i];
                    rgb[i] = rgb[i + 2];
                    rgb[i + 2] = t;
                }
            }

            fd.pixels = rgb;
            fd.videoFormat = rgbByteOrder ? (int)VideoFormat.DSI_RGB_888 : (int)VideoFormat.CSI_RGB888;
            fd.bytesPerLine = 3 * X;
            fd.bitsPerPixel = 24;
            return 0;
        }

        private static int Byte(byte[] src, int inx)
        {
            return (inx >= 0 && inx < src.Length) ? src[inx] : 0;
        }

        /// <summary>
        /// cnt (at most 57) bits from bit bitOff of the line at off, packed LSB first.
        /// </summary>
        private static long Bits(byte[] src, int off, int bitOff, int cnt)
        {
            long v = 0;
            int first = off + bitOff / 8;
            int last = off + (bitOff + cnt - 1) / 8;
            for (int i = last; i >= first; i--)
                v = (v << 8) | (long)Byte(src, i);
            return (v >> (bitOff % 8)) & ((1L << cnt) - 1);
        }

        /// <summary>
        /// Top 8 bits of sample s of a line: 8-bit samples, or 10-bit ones packed as 4 in 5 bytes
        /// (4 high bytes, then the low bits).
        /// </summary>
        private static int Sample(byte[] src, int off, int s, bool tenBit)
        {
            if (tenBit)
                return Byte(src, off + 5 * (s / 4) + (s % 4));
            return Byte(src, off + s);
        }

        /// <summary>
        /// Top 8 bits of raw pixel x of the line at off.
        /// </summary>
        private static int RawSample(VideoFormat fmt, byte[] src, int off, int x)
        {
            switch (fmt)
            {
                case VideoFormat.CSI_RAW6:
                case VideoFormat.CSI_RAW6_BYR:
                    return (int)Bits(src, off, 6 * x, 6) << 2;
                case VideoFormat.CSI_RAW7:
                case VideoFormat.CSI_RAW7_BYR:
                    return (int)Bits(src, off, 7 * x, 7) << 1;
                case VideoFormat.CSI_RAW8:
                case VideoFormat.CSI_RAW8_BYR:
                    return Byte(src, off + x);
                case VideoFormat.CSI_RAW10:
                case VideoFormat.CSI_RAW10_BYR:
                    return Byte(src, off + 5 * (x / 4) + (x % 4));
                case VideoFormat.CSI_RAW12:
                case VideoFormat.CSI_RAW12_BYR:
                    return Byte(src, off + 3 * (x / 2) + (x % 2));
                case VideoFormat.CSI_RAW14:
                case VideoFormat.CSI_RAW14_BYR:
                    return Byte(src, off + 7 * (x / 4) + (x % 4));
                case VideoFormat.CSI_RAW16:
                case VideoFormat.CSI_RAW16_BYR:
                    return Byte(src, off + 2 * x);      // most significant byte first
                case VideoFormat.CSI_RAW20:
                case VideoFormat.CSI_RAW20_BYR:
                    return Byte(src, off + 5 * (x / 2) + 2 * (x % 2));
                default:
                    return 0;
            }
        }

        /// <summary>
        /// Colour of pixel (x, y) from the 2x2 Bayer cell holding it: its red and blue samples and
        /// the mean of its two greens.
        /// </summary>
        private static void BayerPixel(VideoFormat fmt, byte[] src, int[] lineOff, int X, int Y, int x, int y, int bayerType, ref int r, ref int g, ref int b)
        {
            // colour of the cell positions (0,0) (1,0) (0,1) (1,1): 0 = R, 1 = G, 2 = B
            int[][] patterns = new int[][]
            {
                new int[] { 1, 0, 2, 1 },   // GRBG
                new int[] { 0, 1, 1, 2 },   // RGGB
                new int[] { 2, 1, 1, 0 },   // BGGR
                new int[] { 1, 2, 0, 1 },   // GBRG
            };
            int[] pattern = patterns[bayerType];
            int x0 = x & ~1, y0 = y & ~1;
            int gSum = 0, gCnt = 0;
            for (int i = 0; i < 4; i++)
            {
                int cx = Math.Min(x0 + (i & 1), X - 1);
                int cy = Math.Min(y0 + (i >> 1), Y - 1);
                int v = RawSample(fmt, src, lineOff[cy], cx);
                if (pattern[i] == 0)
                    r = v;
                else if (pattern[i] == 2)
                    b = v;
                else
                {
                    gSum += v;
                    gCnt++;
                }
            }
            g = gSum / gCnt;
        }

        /// <summary>
        /// ITU-R BT.601 YCbCr (8 bits, full range) to RGB.
        /// </summary>
        private static void YuvToRgb(int y, int u, int v, ref int r, ref int g, ref int b)
        {
            r = Clip(y + 1.402 * (v - 128));
            g = Clip(y - 0.344136 * (u - 128) - 0.714136 * (v - 128));
            b = Clip(y + 1.772 * (u - 128));
        }

        private static int Clip(double v)
        {
            if (v < 0)
                return 0;
            if (v > 255)
                return 255;
            return (int)(v + 0.5);
        }

        private static bool IsRGB888(FrameData fd)
        {
            return fd.pixels != null && (fd.videoFormat == (int)VideoFormat.CSI_RGB888 || fd.videoFormat == (int)VideoFormat.DSI_RGB_888)
                && fd.pixels.Length >= 3 * fd.X * fd.Y;
        }

        /// <summary>
        /// Separates the two views of a 3D RGB888 frame: with lineInterleaved the lines alternate
        /// between the eyes and the left eye's lines go to the top half, the right eye's to the
        /// bottom; with pixelInterleaved the pixels of each line alternate and the left eye's go to
        /// the left half. startRight says the first line or pixel belongs to the right eye.
        /// </summary>
        public static int DeinterleaveRGB888Frame(FrameData fd, bool startRight, bool lineInterleaved, bool pixelInterleaved)
        {
            if (!IsRGB888(fd))
                return ERR.RErr(ERR_CONVERSION, "FrameConvert: 3D de-interleave needs an RGB888 frame");

            int X = fd.X, Y = fd.Y;
            int firstParity = startRight ? 1 : 0;   // parity of the left eye's lines or pixels
            if (lineInterleaved)
            {
                byte[] dst = new byte[fd.pixels.Length];
                int leftCnt = startRight ? Y / 2 : (Y + 1) / 2;
                for (int y = 0; y < Y; y++)
                {
                    int dy = ((y & 1) == firstParity) ? y / 2 : leftCnt + y / 2;
                    Array.Copy(fd.pixels, 3 * X * y, dst, 3 * X * dy, 3 * X);
                }
                fd.pixels = dst;
            }
            if (pixelInterleaved)
            {
                byte[] dst = new byte[fd.pixels.Length];
                int leftCnt = startRight ? X / 2 : (X + 1) / 2;
                for (int y = 0; y < Y; y++)
                {
                    for (int x = 0; x < X; x++)
                    {
                        int dx = ((x & 1) == firstParity) ? x / 2 : leftCnt + x / 2;
                        Array.Copy(fd.pixels, 3 * (X * y + x), dst, 3 * (X * y + dx), 3);
                    }
                }
                fd.pixels = dst;
            }
            return 0;
        }

        /// <summary>
        /// Turns an RGB888 frame by 90 degrees counter-clockwise: the top right pixel becomes the top
        /// left one, and X and Y swap.
        /// </summary>
        public static int RotateFrameNeg90(FrameData fd)
        {
            if (!IsRGB888(fd))
                return ERR.RErr(ERR_CONVERSION, "FrameConvert: rotation needs an RGB888 frame");

            int X = fd.X, Y = fd.Y;
            byte[] dst = new byte[3 * X * Y];
            // new pixel (nx, ny) is old pixel (X - 1 - ny, nx); the new frame is Y wide
            for (int ny = 0; ny < X; ny++)
                for (int nx = 0; nx < Y; nx++)
                    Array.Copy(fd.pixels, 3 * (nx * X + (X - 1 - ny)), dst, 3 * (ny * Y + nx), 3);
            fd.pixels = dst;
            fd.X = Y;
            fd.Y = X;
            fd.bytesPerLine = 3 * fd.X;
            return 0;
        }

        /// <summary>
        /// Reads an image file (.bmp, .jpg and the other formats the system decodes) into fd as an
        /// RGB888 frame (VideoFormat.CSI_RGB888: B, G, R). Returns 0 or a negative error.
        /// </summary>
        public static int ReadBMPOrJPG(FrameData fd, string fn)
        {
            Bitmap img = ImageHandling.ReadBitmapFromFile(fn);
            if (img == null)
                return ERR.RErr(-105, "Can't read image file " + fn);

            try
            {
                using (Bitmap bmp = new Bitmap(img.Width, img.Height, PixelFormat.Format24bppRgb))
                {
                    using (Graphics gr = Graphics.FromImage(bmp))
                        gr.DrawImage(img, 0, 0, img.Width, img.Height);

                    int X = bmp.Width, Y = bmp.Height;
                    byte[] buf = ImageHandling.GetBitmapBuffer(bmp);
                    int stride = buf.Length / Y;
                    fd.pixels = new byte[3 * X * Y];
                    for (int y = 0; y < Y; y++)
                        Array.Copy(buf, y * stride, fd.pixels, 3 * X * y, 3 * X);   // B, G, R
                    fd.X = X;
                    fd.Y = Y;
                    fd.bytesPerLine = 3 * X;
                    fd.bitsPerPixel = 24;
                    fd.videoFormat = (int)VideoFormat.CSI_RGB888;
                    fd.srcFileName = fn;
                }
            }
            catch (Exception e)
            {
                return ERR.RErr(-107, "Can't read image file " + fn + ": " + e.Message);
            }
            finally
            {
                // the file stays open until the image is disposed
                img.Dispose();
            }
            return 0;
        }
    }
}
