using System;

namespace BelriTia
{
    /// <summary>
    /// One VESA DSC picture: its 128-byte picture parameter set (PPS), the PPS values the program
    /// uses, and the compressed chunks. chunkData holds the chunks in link order: for each line of
    /// the picture, one chunk of chunkSize bytes for each slice across the line.
    /// </summary>
    [Serializable]
    public class DSCImage
    {
        public byte[] ppsBuf = new byte[DSCCodec.PPS_BYTES];
        public int picWidth;
        public int picHeight;
        public int chunkSize;
        public int chunksPerLine;
        /// <summary>
        /// Compressed bits per pixel in units of 1/16 bit, as the PPS holds it.
        /// </summary>
        public int bitsPerPixel;
        public byte[] chunkData = new byte[0];

        public DSCImage()
        {
        }

        /// <summary>
        /// The PPS bytes are copied; chunkData is shared with the source.
        /// </summary>
        public DSCImage(DSCImage src)
        {
            ppsBuf = (byte[])src.ppsBuf.Clone();
            picWidth = src.picWidth;
            picHeight = src.picHeight;
            chunkSize = src.chunkSize;
            chunksPerLine = src.chunksPerLine;
            bitsPerPixel = src.bitsPerPixel;
            chunkData = src.chunkData;
        }

        /// <summary>
        /// Whole compressed bits per pixel (the fraction dropped).
        /// </summary>
        public int TrueBitsPerPixel()
        {
            return bitsPerPixel / 16;
        }
    }
}
