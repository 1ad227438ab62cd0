/*
 * Reads and writes a binary capture file made of a fixed header, an optional set of 128-byte
 * blocks, and a sequence of length-prefixed packet records, all held in the public fields of one
 * object. ReadPKTFile resets the object through Init, then reads the header and then exactly
 * m_pktCount records in order. WritePKTFile writes the same layout from the current fields, so
 * m_pktCount, m_ppsCount and the arrays must agree before writing. Every method returns 0 on
 * success and the RErr result on failure, with -105 for a missing file, -1 for a wrong tag and
 * -107 for read or write errors.
 */
using System.IO;
using System.Linq;
using System.Windows.Forms;
using BelriTia;
using DPhyDecoderHS;
using static ERR;


namespace Disassembly
{
    public partial class DisassemblyForm : Form
    {
        // ===========================
        // === class PKTFile
        // ===========================
        public class PKTFile
        {
            /// <summary>
            /// One packet record. On disk it is a 16-byte prefix (length, flags, timestamp)
            /// followed by the payload, so a 100-byte payload takes 116 bytes.
            /// </summary>
            public class PKT
            {
                /// <summary>
                /// Payload length as read from the file; it sets how many bytes ReadPKT allocates
                /// and reads.
                /// </summary>
                public int m_pktLen;
                public int m_pktFlags;
                public double m_timestamp;

                public byte[] m_pktBytes;
            }

            public byte[] m_hdrTag;
            public int    m_version;
            public int    m_pktCount;

            public double m_hsBitRate;
            public int    m_standard;
            public int    m_activeLaneCnt;

            public int    m_hdrFlags;
            public int    m_ppsCount;
            public int    m_rawDecodeFmt;

            public int   m_wmDataType;
            public int   m_wmRGBBitOrder;
            public int   m_wmPixPerLine;

            /// <summary>
            /// Holds m_pktCount entries after a successful read, and WritePKTFile reads that many
            /// entries from it.
            /// </summary>
            public PKT[] m_pkts;
            /// <summary>
            /// Starts empty rather than null so code that walks the blocks works before any header
            /// has been read.
            /// </summary>
            public byte[][] m_pps = new byte[0][];

            /// <summary>
            /// Bit values tested against m_hdrFlags by the three query methods below; they can be
            /// combined, so 0x5 means scrambled and write-memory video.
            /// </summary>
            public const int FLAG_IS_SCRAMBLED      = 0x1;
            public const int FLAG_WAS_SCRAMBLED     = 0x2;
            public const int FLAG_WM_IS_VIDEO       = 0x4;


            public PKTFile() {
                Init();
            }

            /// <summary>
            /// Resets every header field to its default, including a one-lane count and empty
            /// packet and block arrays. The 4-byte tag buffer allocated here is also the buffer
            /// that ReadPKTFileHdr reads into, so this must run before a header read.
            /// </summary>
            public void    Init() {
                m_hdrTag          = new byte [] { (byte)'K', (byte)'P', (byte)'K', (byte)'T'};
                m_version         = 1;
                m_pktCount        = 0;
                m_hsBitRate       = 0.0;
                m_standard        = 0;
                m_activeLaneCnt   = 1;

                m_hdrFlags        = 0;
                m_ppsCount        = 0;
                m_rawDecodeFmt    = 0;

                m_wmDataType      = 0;
                m_wmRGBBitOrder   = 0;
                m_wmPixPerLine    = 0;

                m_pkts = new PKT [m_pktCount];
                m_pps  = new byte [m_ppsCount][];
            }

            public bool    IsScrambled() {
                return m_hdrFlags.IsFlagSet(FLAG_IS_SCRAMBLED);
            }

            public bool    WasScrambled() {
                return m_hdrFlags.IsFlagSet(FLAG_WAS_SCRAMBLED);
            }

            public bool    WriteMemoryIsVideo() {
                return m_hdrFlags.IsFlagSet(FLAG_WM_IS_VIDEO);
            }

            /// <summary>
            /// The fixed part of the header is 64 bytes: the 4-byte tag, two ints, one double, then
            /// eleven ints. For example, two blocks add 256 bytes, so the first packet starts at
            /// byte offset 320.
            /// </summary>
            public int    ReadPKTFileHdr(BinaryReader reader) {
                try {
                    reader.Read(m_hdrTag, 0, 4);
                    // The check stops at the tag, so a file with the wrong tag returns -1 with
                    // none of the other fields changed.
                    if (m_hdrTag[0] != 'K' || m_hdrTag[1] != 'P' || m_hdrTag[2] != 'K' || m_hdrTag[3] != 'T') {
                        return RErr(-1, "Error: unexpected header tag value");
                    }
                    m_version         = reader.ReadInt32();
                    m_pktCount        = reader.ReadInt32();
                    m_hsBitRate       = reader.ReadDouble();
                    m_standard        = reader.ReadInt32();
                    m_activeLaneCnt   = reader.ReadInt32();
                    m_hdrFlags        = reader.ReadInt32();
                    m_ppsCount        = reader.ReadInt32();
                    m_rawDecodeFmt    = reader.ReadInt32();
                    m_wmDataType      = reader.ReadInt32();
                    m_wmRGBBitOrder   = reader.ReadInt32();
                    m_wmPixPerLine    = reader.ReadInt32();
                    //           skip reserved1, reserved2, reserved3;
                    reader.ReadInt32();
                    reader.ReadInt32();
                    reader.ReadInt32();
                    // Each block is read as 128 bytes, which matches the fixed size
                    // WritePKTFileHdr writes.
                    m_pps = new byte[m_ppsCount][];
                    for (int i = 0; i < m_ppsCount; i++) {
                        m_pps[i] = reader.ReadBytes(128);
                    }
                }
                catch {
                    return RErr(-107, "Error reading PKT file header");
                }
                return 0;
            }

            public int     ReadPKT(BinaryReader reader, out PKT pkt) {
                // The out value is assigned before the try block, so the caller gets a PKT object
                // even when the read fails.
                pkt = new PKT();
                try {
                    pkt.m_pktLen       = reader.ReadInt32();
                    pkt.m_pktFlags     = reader.ReadInt32();
                    pkt.m_timestamp    = reader.ReadDouble();
                    // A negative length throws here and is reported through the catch as -107.
                    pkt.m_pktBytes     = new byte [pkt.m_pktLen];
                    reader.Read(pkt.m_pktBytes, 0, pkt.m_pktLen);
                }
                catch {
                    return RErr(-107, "Error reading PKT from file");
                }
                return 0;
            }

            public int    ReadPKTFile(string fn) {
                int res = 0;

                // Resetting first means a failed read leaves defaults or a partly filled object,
                // never values from a previous file.
                Init();

                if (!File.Exists(fn)) {
                    return RErr(-105, "PKT file not found: " + fn);
                }
                try {
                    using (FileStream fstream = new FileStream(fn, FileMode.Open, FileAccess.Read)) {
                        using (BinaryReader reader = new BinaryReader(fstream)) {
                            res = ReadPKTFileHdr(reader);
                            if (res < 0) {
                                // Returning from inside the using blocks still closes the reader
                                // and the stream.
                                return res;
                            }
                            // The array is sized from the header count just read, and each record
                            // is read in file order into its slot.
                            m_pkts = new PKT [m_pktCount];
                            for (int i = 0; i < m_pktCount; i++) {
                                res = ReadPKT(reader, out m_pkts[i]);
                                if (res < 0) {
                                    return res;
                                }
                            }
                        }
                    }
                    return 0;
                }
                catch {
                    return RErr(-107, "Error reading PKTFile " + fn);
                }
            }

            public int     WritePKTFileHdr(BinaryWriter writer) {
                try {
                    writer.Write(m_hdrTag);
                    writer.Write(m_version);
                    writer.Write(m_pktCount);
                    writer.Write(m_hsBitRate);
                    writer.Write(m_standard);
                    writer.Write(m_activeLaneCnt);
                    writer.Write(m_hdrFlags);
                    writer.Write(m_ppsCount);
                    writer.Write(m_rawDecodeFmt);
                    writer.Write(m_wmDataType);
                    writer.Write(m_wmRGBBitOrder);
                    writer.Write(m_wmPixPerLine);
                    writer.Write(0);  // reserved1
                    writer.Write(0);  // reserved2
                    writer.Write(0);  // reserved3
                    // Each m_pps entry must hold at least 128 bytes. A shorter entry throws, and
                    // the catch turns that into -107.
                    for (int i = 0; i < m_ppsCount; i++) {
                        writer.Write(m_pps[i], 0, 128);
                    }
                }
                catch {
                    return RErr(-107, "Error writing PKT file header");
                }
                return 0;
            }

            public int    WritePKT(BinaryWriter writer, int pktFlags, double timestamp, byte[] pktBytes) {
                try {
                    // The length written comes from the payload array itself, not from m_pktLen,
                    // so the record always matches the bytes that follow it.
                    writer.Write(pktBytes.Length);
                    writer.Write(pktFlags);
                    writer.Write(timestamp);
                    writer.Write(pktBytes);
                }
                catch {
                    return RErr(-107, "Error writing PKT to file");
                }
                return 0;
            }

            public int    WritePKTFile(string fn) {
                int res = 0;
                try {
                    // Any existing file is replaced. An error partway through leaves a truncated
                    // file behind.
                    if (File.Exists(fn)) {
                        File.Delete(fn);
                    }
                    using (FileStream fstream = new FileStream(fn, FileMode.Create, FileAccess.Write)) {
                        using (BinaryWriter writer = new BinaryWriter(fstream)) {
                            res = WritePKTFileHdr(writer);
                            if (res < 0) {
                                return res;
                            }
                            // The loop runs on the header count, so m_pkts must hold at least
                            // m_pktCount non-null entries.
                            for (int i = 0; i < m_pktCount; i++) {
                                PKT pkt = m_pkts[i];
                                res = WritePKT(writer, pkt.m_pktFlags, pkt.m_timestamp, pkt.m_pktBytes);
                                if (res < 0) {
                                    return res;
                                }
                            }
                        }
                    }
                    return 0;
                }
                catch {
                    return RErr(-107, "Error writing PKTFile " + fn);
                }
            }
        }
    }
}
