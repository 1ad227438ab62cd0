/*
 * Named byte codes for the decoder, in three constant-only classes: escape-mode entry commands in
 * Escape, CSI-2 packet data types in CSI, and DSI packet data types plus sequencer command codes
 * in DSI. The classes share no state, and a code only has meaning relative to the class it is
 * compared against.
 */
namespace DPhyDecoderHS
{
    public class Escape
    {
        public const byte LPDT_CMD = 0x87;
        public const byte ULPS_CMD = 0x78;
        public const byte RESET_TRIGGER_CMD = 0x46;
        public const byte TRIGGER1_CMD = 0xba;
        public const byte TRIGGER2_CMD = 0x84;
        public const byte TRIGGER3_CMD = 0x05;
        /// <summary>
        /// 0xff is also the value of DSI.CUSTOM_DCS_COMMAND, so the same number means different
        /// things depending on which class a caller checks it against.
        /// </summary>
        public const byte CUSTOM_ESCAPE_CMD = 0xff;
    }

    public class CSI
    {
	    /// <summary>
	    /// Codes 0x00 to 0x03 are the frame and line sync short packets. The trailing comments give
	    /// each value in Verilog-style binary.
	    /// </summary>
	    public const int FRAME_START = 0x00;          // 8'b00000000
	    public const int FRAME_END = 0x01;            // 8'b00000001
	    public const int LINE_START = 0x02;           // 8'b00000010
	    public const int LINE_END = 0x03;             // 8'b00000011
	    					                          
	    public const int NULL_PKT = 0x10;             // 8'b00010000
	    public const int BLANKING_PKT = 0x11;         // 8'b00010001
	    public const int LONG_PKT = 0x12;             // 8'b00010010
	    					                          
	    /// <summary>
	    /// 0x1b is skipped between YUV420_10 and YUV420S_8, so a plain range check from 0x18 to
	    /// 0x1f would also accept a code with no constant here.
	    /// </summary>
	    public const int PIXEL_STREAM_YUV420_8 = 0x18;	// 8'b00011000
	    public const int PIXEL_STREAM_YUV420_10 = 0x19;	// 8'b00011001
	    public const int PIXEL_STREAM_YUV420L_8 = 0x1a;	// 8'b00011010
	    public const int PIXEL_STREAM_YUV420S_8 = 0x1c;	// 8'b00011100
	    public const int PIXEL_STREAM_YUV420S_10 = 0x1d;// 8'b00011101

	    public const int PIXEL_STREAM_YUV422_8 = 0x1e;	// 8'b00011110
	    public const int PIXEL_STREAM_YUV422_10 = 0x1f;	// 8'b00011111

	    public const int PIXEL_STREAM_RGB444 = 0x20;	// 8'b00100000
	    public const int PIXEL_STREAM_RGB555 = 0x21;	// 8'b00100001
	    public const int PIXEL_STREAM_RGB565 = 0x22;	// 8'b00100010
	    public const int PIXEL_STREAM_RGB666 = 0x23;	// 8'b00100011
	    public const int PIXEL_STREAM_RGB888 = 0x24;	// 8'b00100100

	    public const int PIXEL_STREAM_RAW6 = 0x28;	    // 8'b00101000
	    public const int PIXEL_STREAM_RAW7 = 0x29;	    // 8'b00101001
	    public const int PIXEL_STREAM_RAW8 = 0x2a;	    // 8'b00101010
	    public const int PIXEL_STREAM_RAW10 = 0x2b;	    // 8'b00101011
	    public const int PIXEL_STREAM_RAW12 = 0x2c;	    // 8'b00101100
	    public const int PIXEL_STREAM_RAW14 = 0x2d;
	    public const int PIXEL_STREAM_RAW16 = 0x2e;
        public const int PIXEL_STREAM_RAW20 = 0x2f;

	    /// <summary>
	    /// The four user-defined 8-bit types take the consecutive codes 0x30 to 0x33.
	    /// </summary>
	    public const int USER_8BIT_TYPE1 = 0x30;	    // 8'b00110000
	    public const int USER_8BIT_TYPE2 = 0x31;	    // 8'b00110001
	    public const int USER_8BIT_TYPE3 = 0x32;	    // 8'b00110010
	    public const int USER_8BIT_TYPE4 = 0x33;	    // 8'b00110011
    }

    public class DSI
    {
        // Sync
        public const int VSYNC_START = 0x01;
        /// <summary>
        /// The four sync codes share a low nibble of 1. The high nibble, from 0 to 3, selects vsync
        /// or hsync start or end.
        /// </summary>
        public const int VSYNC_END = 0x11;
        public const int HSYNC_START = 0x21;
        public const int HSYNC_END = 0x31;

        // Packet Types
        public const int EOT_PKT = 0x08;

        public const int DCS_SHORT_WRITE0 = 0x05;
        /// <summary>
        /// This differs from DCS_SHORT_WRITE0 only in bit 4.
        /// </summary>
        public const int DCS_SHORT_WRITE1 = 0x15;
        public const int DCS_LONG_WRITE = 0x39;
        public const int DCS_READ = 0x06;

        public const int NULL_PKT = 0x09;
        public const int BLANKING_PKT = 0x19;

        public const int GENERIC_SHORT_WRITE = 0x03;
        public const int GENERIC_LONG_WRITE = 0x29;
        public const int GENERIC_READ = 0x04;

        // Memory Write (used for Video and Command Mode)
        public const int DCS_WRITE_MEMORY_START = 0x2c;
        /// <summary>
        /// DCS_WRITE_MEMORY_START has the same value, 0x2c, as PACKED_PIXEL_STREAM_16_YCBCR_422.
        /// Both constants cannot be case labels in one switch, so the packet mode has to decide
        /// which one applies.
        /// </summary>
        public const int DCS_WRITE_MEMORY_CONTINUE = 0x3c;

        // Video Mode only
        public const int LOOSE_PIXEL_STREAM_20_YCBCR_422 = 0x0c;
        /// <summary>
        /// 0x1c is also CSI.PIXEL_STREAM_YUV420S_8, so decoding it depends on whether the stream is
        /// DSI or CSI.
        /// </summary>
        public const int PACKED_PIXEL_STREAM_24_YCBCR_422 = 0x1c;
        public const int PACKED_PIXEL_STREAM_16_YCBCR_422 = 0x2c;
        public const int PACKED_PIXEL_STREAM_101010 = 0x0d;
        public const int PACKED_PIXEL_STREAM_121212 = 0x1d;
        public const int PACKED_PIXEL_STREAM_12_YCBCR_420 = 0x3d;
        public const int PACKED_PIXEL_STREAM_565 = 0x0e;
        public const int PACKED_PIXEL_STREAM_666 = 0x1e;
        public const int LOOSE_PIXEL_STREAM_666 = 0x2e;
        public const int PACKED_PIXEL_STREAM_888 = 0x3e;
        public const int COMPRESSION_MODE = 0x07;
        public const int COMPRESSED_PIXEL_STREAM = 0x0b;
        public const int PICTURE_PARAMETER_SET = 0x0a;

        // Sequencer commands below:
        public const int CUSTOM_DCS_COMMAND = 0xff;     // 8'b11111111
        /// <summary>
        /// The sequencer codes count down from 0xff and sit above every packet data type listed
        /// here, the highest of which is 0x3e.
        /// </summary>
        public const int NON_PKT_CMD = 0xfe;            // 8'b11111110
        public const int MACRO = 0xfd;                  // 8'b11111101
        public const int CUSTOM_COMMAND = 0xfc;         // 8'b11111100
        public const int FILE_COMMAND = 0xfb;           // 8'b11111011
        public const int RPC_SCRIPT = 0xfa;             // 8'b11111010
    }
}
