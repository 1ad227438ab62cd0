using System;
using System.Drawing;
using System.IO;

namespace BelriTia
{
    /// <summary>
    /// VESA DSC picture parameter sets and .dsc files. A .dsc file is the tag "DSCF", the 128-byte
    /// PPS, then the compressed chunks in link order (see DSCImage). Decoding the chunks to pixels
    /// is done by DSCDecoder.
    /// </summary>
    public static class DSCCodec
    {
        public const int PPS_BYTES = 128;
        private static readonly byte[] DSC_FILE_TAG = new byte[] { (byte)'D', (byte)'S', (byte)'C', (byte)'F' };

        /// <summary>
        /// Reads the PPS at buf[off..off+127] into image (a new one when null). Returns 0, or -1
        /// when the buffer is short or the PPS has no picture or slice size.
        /// </summary>
        public static int ParsePPS(byte[] buf, int off, ref DSCImage image)
        {
            if (buf == null || off < 0 || buf.Length - off < PPS_BYTES)
                return ERR.RErr(-1, "DSC: a PPS needs " + PPS_BYTES + " bytes");

            int picHeight = Get16(buf, off + 6);
            int picWidth = Get16(buf, off + 8);
            int sliceWidth = Get16(buf, off + 12);
            if (picWidth == 0 || picHeight == 0 || sliceWidth == 0)
                return ERR.RErr(-1, "DSC: PPS without picture or slice size");

            if (image == null)
                image = new DSCImage();
            Array.Copy(buf, off, image.ppsBuf, 0, PPS_BYTES);
            image.picHeight = picHeight;
            image.picWidth = picWidth;
            image.chunkSize = Get16(buf, off + 14);
            image.bitsPerPixel = ((buf[off + 4] & 0x03) << 8) | buf[off + 5];
            image.chunksPerLine = (picWidth + sliceWidth - 1) / sliceWidth;
            return 0;
        }

        private static int Get16(byte[] buf, int off)
        {
            return (buf[off] << 8) | buf[off + 1];   // the PPS is big-endian
        }

        /// <summary>
        /// Reads a .dsc file; with ppsOnly the chunks are not read. Returns 0 or a negative error,
        /// and image is null on error.
        /// </summary>
        public static int ParseDSCFile(string fn, bool ppsOnly, out DSCImage image)
        {
            image = null;
            byte[] file;
            try
            {
                file = File.ReadAllBytes(fn);
            }
            catch
            {
                return ERR.RErr(-105, "Can't read DSC file " + fn);
            }

            int hdrLen = DSC_FILE_TAG.Length + PPS_BYTES;
            if (file.Length < hdrLen || file[0] != DSC_FILE_TAG[0] || file[1] != DSC_FILE_TAG[1] || file[2] != DSC_FILE_TAG[2] || file[3] != DSC_FILE_TAG[3])
                return ERR.RErr(-110, "Not a DSC file: " + fn);

            DSCImage img = null;
            int res = ParsePPS(file, DSC_FILE_TAG.Length, ref img);
            if (res < 0)
                return res;
            if (!ppsOnly)
            {
                img.chunkData = new byte[file.Length - hdrLen];
                Array.Copy(file, hdrLen, img.chunkData, 0, img.chunkData.Length);
            }
            image = img;
            return 0;
        }

        /// <summary>
        /// Reads a .dsc file into fd: fd.dscImage, the picture size and, unless ppsOnly, the chunks
        /// as fd.pixels.
        /// </summary>
        public static int ReadDSC(string fn, bool ppsOnly, ref FrameData fd)
        {
            DSCImage image;
            int res = ParseDSCFile(fn, ppsOnly, out image);
            if (res < 0)
                return res;

            if (fd == null)
                fd = new FrameData();
            fd.dscImage = image;
            fd.srcFileName = fn;
            fd.videoFormat = (int)VideoFormat.DSI_DSC;
            fd.X = image.picWidth;
            fd.Y = image.picHeight;
            fd.bitsPerPixel = image.TrueBitsPerPixel();
            fd.bytesPerLine = image.chunksPerLine * image.chunkSize;
            if (!ppsOnly)
                fd.pixels = image.chunkData;
            return 0;
        }

        /// <summary>
        /// Writes image as a .dsc file.
        /// </summary>
        public static int WriteDSCFile(DSCImage image, string fn)
        {
            try
            {
                using (FileStream fs = new FileStream(fn, FileMode.Create, FileAccess.Write))
                {
                    fs.Write(DSC_FILE_TAG, 0, DSC_FILE_TAG.Length);
                    fs.Write(image.ppsBuf, 0, PPS_BYTES);
                    if (image.chunkData != null)
                        fs.Write(image.chunkData, 0, image.chunkData.Length);
                }
            }
            catch
            {
                return ERR.RErr(-1, "Error writing DSC file " + fn);
            }
            return 0;
        }

        /// <summary>
        /// Decodes the .dsc file dscFn to the image file imageFn (its extension picks the image
        /// format, see ImageHandling.WriteImageToFile). With showStatus, progress goes to
        /// printStatus after baseStatusMsg.
        /// </summary>
        public static int DSCDecodeToImageFile(Util.CallbackS printStatus, string baseStatusMsg, string dscFn, string imageFn, bool showStatus)
        {
            DSCImage image;
            int res = ParseDSCFile(dscFn, false, out image);
            if (res < 0)
                return res;

            if (showStatus && printStatus != null)
                printStatus(baseStatusMsg + ": decoding DSC picture " + image.picWidth + "x" + image.picHeight);

            using (Bitmap bmp = DSCDecoder.Decode(image))
            {
                res = ImageHandling.WriteImageToFile(bmp, imageFn);
                if (res < 0)
                    return res;
            }

            if (showStatus && printStatus != null)
                printStatus(baseStatusMsg + ": DSC picture written to " + imageFn);
            return 0;
        }
    }
}
