/*
 * Holds the static catalogue of CSI and DSI packet definitions, DCS command definitions and D-PHY
 * escape-mode entries that the decoder matches against, plus conversions between video pixel
 * formats and packet codes. The static constructor fills ordered lists of CmdDef and DCSCmdDef
 * entries and merges the three DCS lists into one. It then calls BuildLkupTables to index them
 * into 256-slot arrays keyed by packet code or DCS command byte. Name searches and the plain
 * by-code searches walk the lists and return a new object built from the first match. The
 * bus-ownership and DCS-byte lookups index the arrays directly and return the stored instance.
 * Because the lists and tables are shared static state, code that edits a list must call
 * BuildLkupTables again before array lookups reflect the change.
 */
using System;
using System.Collections.Generic;
using System.Windows.Forms;
using System.IO;

namespace DPhyDecoderHS
{
    /// <summary>
    /// Every member is static and the constructor is private, so the class is used only through its
    /// static fields and methods and is never instantiated.
    /// </summary>
    public class CmdDefs
    {
        /// <summary>
        /// Selector values for the standard parameter of the search and video-format methods. Only
        /// DSI_STANDARD and CSI_STANDARD pick a list or table. Any other value, ESCAPE_STANDARD
        /// included, makes the by-name and by-code list searches return null and the video helpers
        /// return false or an empty string. In the three-argument FindCmdDef, any value other than
        /// DSI_STANDARD falls through to the CSI table.
        /// </summary>
        public const int DSI_STANDARD = 0;
        public const int CSI_STANDARD = 1;
        public const int ESCAPE_STANDARD = 2;
        /// <summary>
        /// Packet codes shared by the DSI DCS packet entries and every DCSCmdDef, so a DCS
        /// definition's cmdCode says which packet carries it. In hex these are 0x05, 0x15, 0x06 and
        /// 0x39. In m_DSICmdDefLkup, for example, DCS_SHORT_CMD1 occupies slot 21 and DCS_LONG_CMD
        /// occupies slot 57.
        /// </summary>
        public const int DCS_SHORT_CMD0 = 5;
        public const int DCS_SHORT_CMD1 = 21;
        public const int DCS_READ = 6;
        public const int DCS_LONG_CMD = 57;

        /// <summary>
        /// Values stored in each definition's cmdGroup. BuildLkupTables reads two of them:
        /// GROUP_DPHY entries are left out of both the CSI and DSI code tables, and
        /// GROUP_DSI_READ_RESPONSE entries go into the peripheral table instead of the host one.
        /// </summary>
        public const int GROUP_DPHY = 0;
        public const int GROUP_CUSTOM = 1;
        public const int GROUP_COMPONENT = 16;
        public const int GROUP_SIGNALING = 17;
        public const int GROUP_MISC = 18;
        public const int GROUP_DSI_READ_RESPONSE = 2;
        public const int GROUP_DSI_GENERIC = 3;
        public const int GROUP_DSI_DCS = 4;
        public const int GROUP_DSI_DCS_READ = 5;
        public const int GROUP_DSI_PACKED_PIXEL_STREAM = 6;
        public const int GROUP_CSI_GENERIC = 7;
        public const int GROUP_CSI_YUV = 8;
        public const int GROUP_CSI_RGB = 9;
        public const int GROUP_CSI_RAW = 10;
        public const int GROUP_CSI_USER = 11;

        /// <summary>
        /// Ordered master list for CSI. The order matters because the name and code searches return
        /// the first match. The seven D-PHY entries at the front all share cmdCode 0xFE.
        /// </summary>
        public static List<CmdDef> m_CSICmdDefList = new List<CmdDef>();

        /// <summary>
        /// Ordered master list for DSI, holding host-sent packets, peripheral read responses and
        /// D-PHY entries together. Several codes appear twice, once for the host and once for a
        /// response (for example 0x11, 0x21, 0x1C). A search over this list therefore finds the
        /// host entry first, because host entries are added earlier.
        /// </summary>
        public static List<CmdDef> m_DSICmdDefList = new List<CmdDef>();

        /// <summary>
        /// Union of the short-write, read and long-write DCS lists, filled in that order by the
        /// static constructor. It feeds both m_DCSCmdDefLkup and the by-name DCS search.
        /// </summary>
        public static List<DCSCmdDef> m_DCSAllCmdsList = new List<DCSCmdDef>();
        /// <summary>
        /// Per-kind DCS lists, each searched on its own by the matching FindShortWrite,
        /// FindLongWrite or FindRead method. A command byte looked up in the wrong list yields
        /// null.
        /// </summary>
        public static List<DCSCmdDef> m_DCSShortWriteCmdDefList = new List<DCSCmdDef>();
        public static List<DCSCmdDef> m_DCSLongWriteCmdDefList = new List<DCSCmdDef>();
        public static List<DCSCmdDef> m_DCSReadCmdDefList = new List<DCSCmdDef>();

        /// <summary>
        /// Direct-index tables with one slot per possible byte value. Slots with no definition stay
        /// null, and an index outside 0 to 255 throws IndexOutOfRangeException. The field
        /// initializers supply the arrays before BuildLkupTables runs, and BuildLkupTables replaces
        /// the CSI, DSI host and DCS arrays with new ones.
        /// </summary>
        public static CmdDef[] m_CSICmdDefLkup = new CmdDef[256];
        /// <summary>
        /// Indexed by the packet code of DSI entries in GROUP_DSI_READ_RESPONSE, which lets a
        /// response code such as 0x11 resolve differently from the host packet with the same code.
        /// </summary>
        public static CmdDef[] m_DSIPeripheralCmdDefLkup = new CmdDef[256];
        public static CmdDef[] m_DSICmdDefLkup = new CmdDef[256];
        public static DCSCmdDef[] m_DCSCmdDefLkup = new DCSCmdDef[256];

        /// <summary>
        /// Private so that no instance can be created.
        /// </summary>
        private CmdDefs()
        {
        }

        /// <summary>
        /// Runs once, before any static member of CmdDefs is first used, so every list and table is
        /// fully built before any lookup. Static field initializers run before this body, so each
        /// list already exists when Clear or Add is called. Order matters: the three DCS lists must
        /// be complete before they are merged, and the merge must finish before BuildLkupTables
        /// indexes it.
        /// </summary>
        static CmdDefs()
        {
            CmdDef cmd;
            DCSCmdDef dcsCmd;

            // CSI command definitions
            m_CSICmdDefList.Clear();

            // The D-PHY entries all use cmdCode 0xFE and are told apart only by nonPktCmd. For
            // that reason BuildLkupTables keeps them out of the code tables, and
            // FindNonPktCmdCmdDef matches on both fields. The CmdDef(true) constructor is used
            // only for these seven entries in each standard.
            cmd = new CmdDef(true) { name = "Ultra Low-Power State", cmdCode = 0xFE, cmdGroup = GROUP_DPHY, nonPktCmd = 0x78 };
            m_CSICmdDefList.Add(cmd);
            cmd = new CmdDef(true) { name = "Reset Trigger", cmdCode = 0xFE, cmdGroup = GROUP_DPHY, nonPktCmd = 0x46 };
            m_CSICmdDefList.Add(cmd);
            cmd = new CmdDef(true) { name = "Trigger 1", cmdCode = 0xFE, cmdGroup = GROUP_DPHY, nonPktCmd = 0xBA };
            m_CSICmdDefList.Add(cmd);
            cmd = new CmdDef(true) { name = "Trigger 2", cmdCode = 0xFE, cmdGroup = GROUP_DPHY, nonPktCmd = 0x84 };
            m_CSICmdDefList.Add(cmd);
            cmd = new CmdDef(true) { name = "Trigger 3", cmdCode = 0xFE, cmdGroup = GROUP_DPHY, nonPktCmd = 0x05 };
            m_CSICmdDefList.Add(cmd);
            cmd = new CmdDef(true) { name = "LPDT", cmdCode = 0xFE, cmdGroup = GROUP_DPHY, nonPktCmd = 0x87 };
            m_CSICmdDefList.Add(cmd);
            // The only D-PHY entry with an argument; it is matched through nonPktCmd 0xFF and
            // names its one argument CmdByte.
            cmd = new CmdDef(true) { name = "Escape Command", cmdCode = 0xFE, cmdGroup = GROUP_DPHY, nonPktCmd = 0xFF, argCnt = 1 };
            cmd.argNames[0] = "CmdByte";
            cmd.argPos[0] = 17;
            m_CSICmdDefList.Add(cmd);

            // CSI frame, line and generic short packets each declare one argument, and they all
            // put it at position 33, which code elsewhere uses when extracting argument values.
            cmd = new CmdDef() { name = "Frame Start", cmdCode = 0x00, cmdGroup = GROUP_CSI_GENERIC, argCnt = 1 };
            cmd.argNames[0] = "FrameNum";
            cmd.argPos[0] = 33;
            m_CSICmdDefList.Add(cmd);
            cmd = new CmdDef() { name = "Frame End", cmdCode = 0x01, cmdGroup = GROUP_CSI_GENERIC, argCnt = 1 };
            cmd.argNames[0] = "FrameNum";
            cmd.argPos[0] = 33;
            m_CSICmdDefList.Add(cmd);
            cmd = new CmdDef() { name = "Line Start", cmdCode = 0x02, cmdGroup = GROUP_CSI_GENERIC, argCnt = 1 };
            cmd.argNames[0] = "LineNum";
            cmd.argPos[0] = 33;
            m_CSICmdDefList.Add(cmd);
            cmd = new CmdDef() { name = "Line End", cmdCode = 0x03, cmdGroup = GROUP_CSI_GENERIC, argCnt = 1 };
            cmd.argNames[0] = "LineNum";
            cmd.argPos[0] = 33;
            m_CSICmdDefList.Add(cmd);
            cmd = new CmdDef() { name = "Generic Short Pkt (1)", cmdCode = 0x08, cmdGroup = GROUP_CSI_GENERIC, argCnt = 1 };
            cmd.argNames[0] = "Value";
            cmd.argPos[0] = 33;
            m_CSICmdDefList.Add(cmd);
            cmd = new CmdDef() { name = "Generic Short Pkt (2)", cmdCode = 0x09, cmdGroup = GROUP_CSI_GENERIC, argCnt = 1 };
            cmd.argNames[0] = "Value";
            cmd.argPos[0] = 33;
            m_CSICmdDefList.Add(cmd);
            cmd = new CmdDef() { name = "Generic Short Pkt (3)", cmdCode = 0x0A, cmdGroup = GROUP_CSI_GENERIC, argCnt = 1 };
            cmd.argNames[0] = "Value";
            cmd.argPos[0] = 33;
            m_CSICmdDefList.Add(cmd);
            cmd = new CmdDef() { name = "Generic Short Pkt (4)", cmdCode = 0x0B, cmdGroup = GROUP_CSI_GENERIC, argCnt = 1 };
            cmd.argNames[0] = "Value";
            cmd.argPos[0] = 33;
            m_CSICmdDefList.Add(cmd);
            cmd = new CmdDef() { name = "Generic Short Pkt (5)", cmdCode = 0x0C, cmdGroup = GROUP_CSI_GENERIC, argCnt = 1 };
            cmd.argNames[0] = "Value";
            cmd.argPos[0] = 33;
            m_CSICmdDefList.Add(cmd);
            cmd = new CmdDef() { name = "Generic Short Pkt (6)", cmdCode = 0x0D, cmdGroup = GROUP_CSI_GENERIC, argCnt = 1 };
            cmd.argNames[0] = "Value";
            cmd.argPos[0] = 33;
            m_CSICmdDefList.Add(cmd);
            cmd = new CmdDef() { name = "Generic Short Pkt (7)", cmdCode = 0x0E, cmdGroup = GROUP_CSI_GENERIC, argCnt = 1 };
            cmd.argNames[0] = "Value";
            cmd.argPos[0] = 33;
            m_CSICmdDefList.Add(cmd);
            cmd = new CmdDef() { name = "Generic Short Pkt (8)", cmdCode = 0x0F, cmdGroup = GROUP_CSI_GENERIC, argCnt = 1 };
            cmd.argNames[0] = "Value";
            cmd.argPos[0] = 33;
            m_CSICmdDefList.Add(cmd);

            // From here on the CSI entries set longPkt and declare no arguments, so any payload is
            // described by the long-packet contents rather than by argNames and argPos.
            cmd = new CmdDef() { name = "Null Packet", cmdCode = 0x10, cmdGroup = GROUP_CSI_GENERIC, longPkt = true, argCnt = 0 };
            m_CSICmdDefList.Add(cmd);
            cmd = new CmdDef() { name = "Blanking Packet", cmdCode = 0x11, cmdGroup = GROUP_CSI_GENERIC, longPkt = true, argCnt = 0 };
            m_CSICmdDefList.Add(cmd);
            cmd = new CmdDef() { name = "Long Packet (Non-Image Data)", cmdCode = 0x12, cmdGroup = GROUP_CSI_GENERIC, longPkt = true, argCnt = 0 };
            m_CSICmdDefList.Add(cmd);

            // Image-data packet types, grouped by colour family. Their codes are the same ones
            // that CSIVideoCmdCodeToFormat and CSIVideoCmdString compare against through
            // VideoCmdCode.
            cmd = new CmdDef() { name = "YUV420 8-bit", cmdCode = 0x18, cmdGroup = GROUP_CSI_YUV, longPkt = true, argCnt = 0 };
            m_CSICmdDefList.Add(cmd);
            cmd = new CmdDef() { name = "YUV420 10-bit", cmdCode = 0x19, cmdGroup = GROUP_CSI_YUV, longPkt = true, argCnt = 0 };
            m_CSICmdDefList.Add(cmd);
            cmd = new CmdDef() { name = "Legacy YUV420 8-bit", cmdCode = 0x1A, cmdGroup = GROUP_CSI_YUV, longPkt = true, argCnt = 0 };
            m_CSICmdDefList.Add(cmd);
            cmd = new CmdDef() { name = "YUV420 8-bit (Chroma Shifted)", cmdCode = 0x1C, cmdGroup = GROUP_CSI_YUV, longPkt = true, argCnt = 0 };
            m_CSICmdDefList.Add(cmd);
            cmd = new CmdDef() { name = "YUV422 10-bit (Chroma Shifted)", cmdCode = 0x1D, cmdGroup = GROUP_CSI_YUV, longPkt = true, argCnt = 0 };
            m_CSICmdDefList.Add(cmd);
            cmd = new CmdDef() { name = "YUV422 8-bit", cmdCode = 0x1E, cmdGroup = GROUP_CSI_YUV, longPkt = true, argCnt = 0 };
            m_CSICmdDefList.Add(cmd);
            cmd = new CmdDef() { name = "YUV422 10-bit", cmdCode = 0x1F, cmdGroup = GROUP_CSI_YUV, longPkt = true, argCnt = 0 };
            m_CSICmdDefList.Add(cmd);

            cmd = new CmdDef() { name = "RGB444", cmdCode = 0x20, cmdGroup = GROUP_CSI_RGB, longPkt = true, argCnt = 0 };
            m_CSICmdDefList.Add(cmd);
            cmd = new CmdDef() { name = "RGB555", cmdCode = 0x21, cmdGroup = GROUP_CSI_RGB, longPkt = true, argCnt = 0 };
            m_CSICmdDefList.Add(cmd);
            cmd = new CmdDef() { name = "RGB565", cmdCode = 0x22, cmdGroup = GROUP_CSI_RGB, longPkt = true, argCnt = 0 };
            m_CSICmdDefList.Add(cmd);
            cmd = new CmdDef() { name = "RGB666", cmdCode = 0x23, cmdGroup = GROUP_CSI_RGB, longPkt = true, argCnt = 0 };
            m_CSICmdDefList.Add(cmd);
            cmd = new CmdDef() { name = "RGB888", cmdCode = 0x24, cmdGroup = GROUP_CSI_RGB, longPkt = true, argCnt = 0 };
            m_CSICmdDefList.Add(cmd);

            cmd = new CmdDef() { name = "Raw6", cmdCode = 0x28, cmdGroup = GROUP_CSI_RAW, longPkt = true, argCnt = 0 };
            m_CSICmdDefList.Add(cmd);
            cmd = new CmdDef() { name = "Raw7", cmdCode = 0x29, cmdGroup = GROUP_CSI_RAW, longPkt = true, argCnt = 0 };
            m_CSICmdDefList.Add(cmd);
            cmd = new CmdDef() { name = "Raw8", cmdCode = 0x2A, cmdGroup = GROUP_CSI_RAW, longPkt = true, argCnt = 0 };
            m_CSICmdDefList.Add(cmd);
            cmd = new CmdDef() { name = "Raw10", cmdCode = 0x2B, cmdGroup = GROUP_CSI_RAW, longPkt = true, argCnt = 0 };
            m_CSICmdDefList.Add(cmd);
            cmd = new CmdDef() { name = "Raw12", cmdCode = 0x2C, cmdGroup = GROUP_CSI_RAW, longPkt = true, argCnt = 0 };
            m_CSICmdDefList.Add(cmd);
            cmd = new CmdDef() { name = "Raw14", cmdCode = 0x2D, cmdGroup = GROUP_CSI_RAW, longPkt = true, argCnt = 0 };
            m_CSICmdDefList.Add(cmd);
            cmd = new CmdDef() { name = "Raw16", cmdCode = 0x2E, cmdGroup = GROUP_CSI_RAW, longPkt = true, argCnt = 0 };
            m_CSICmdDefList.Add(cmd);
            cmd = new CmdDef() { name = "Raw20", cmdCode = 0x2F, cmdGroup = GROUP_CSI_RAW, longPkt = true, argCnt = 0 };
            m_CSICmdDefList.Add(cmd);

            cmd = new CmdDef() { name = "User 8-bit Type 1", cmdCode = 0x30, cmdGroup = GROUP_CSI_USER, longPkt = true, argCnt = 0 };
            m_CSICmdDefList.Add(cmd);
            cmd = new CmdDef() { name = "User 8-bit Type 2", cmdCode = 0x31, cmdGroup = GROUP_CSI_USER, longPkt = true, argCnt = 0 };
            m_CSICmdDefList.Add(cmd);
            cmd = new CmdDef() { name = "User 8-bit Type 3", cmdCode = 0x32, cmdGroup = GROUP_CSI_USER, longPkt = true, argCnt = 0 };
            m_CSICmdDefList.Add(cmd);
            cmd = new CmdDef() { name = "User 8-bit Type 4", cmdCode = 0x33, cmdGroup = GROUP_CSI_USER, longPkt = true, argCnt = 0 };
            m_CSICmdDefList.Add(cmd);
            cmd = new CmdDef() { name = "User 8-bit Type 5", cmdCode = 0x34, cmdGroup = GROUP_CSI_USER, longPkt = true, argCnt = 0 };
            m_CSICmdDefList.Add(cmd);
            cmd = new CmdDef() { name = "User 8-bit Type 6", cmdCode = 0x35, cmdGroup = GROUP_CSI_USER, longPkt = true, argCnt = 0 };
            m_CSICmdDefList.Add(cmd);
            cmd = new CmdDef() { name = "User 8-bit Type 7", cmdCode = 0x36, cmdGroup = GROUP_CSI_USER, longPkt = true, argCnt = 0 };
            m_CSICmdDefList.Add(cmd);
            cmd = new CmdDef() { name = "User 8-bit Type 8", cmdCode = 0x37, cmdGroup = GROUP_CSI_USER, longPkt = true, argCnt = 0 };
            m_CSICmdDefList.Add(cmd);

            // DSI command definitions
            m_DSICmdDefList.Clear();

            // The DSI list repeats the CSI D-PHY entries with the same names and nonPktCmd values.
            // FindNonPktCmdCmdDef searches only this DSI copy, whichever standard is being
            // decoded.
            cmd = new CmdDef(true) { name = "Ultra Low-Power State", cmdCode = 0xFE, cmdGroup = GROUP_DPHY, nonPktCmd = 0x78 };
            m_DSICmdDefList.Add(cmd);
            cmd = new CmdDef(true) { name = "Reset Trigger", cmdCode = 0xFE, cmdGroup = GROUP_DPHY, nonPktCmd = 0x46 };
            m_DSICmdDefList.Add(cmd);
            cmd = new CmdDef(true) { name = "Trigger 1", cmdCode = 0xFE, cmdGroup = GROUP_DPHY, nonPktCmd = 0xBA };
            m_DSICmdDefList.Add(cmd);
            cmd = new CmdDef(true) { name = "Trigger 2", cmdCode = 0xFE, cmdGroup = GROUP_DPHY, nonPktCmd = 0x84 };
            m_DSICmdDefList.Add(cmd);
            cmd = new CmdDef(true) { name = "Trigger 3", cmdCode = 0xFE, cmdGroup = GROUP_DPHY, nonPktCmd = 0x05 };
            m_DSICmdDefList.Add(cmd);
            cmd = new CmdDef(true) { name = "LPDT", cmdCode = 0xFE, cmdGroup = GROUP_DPHY, nonPktCmd = 0x87 };
            m_DSICmdDefList.Add(cmd);
            cmd = new CmdDef(true) { name = "Escape Command", cmdCode = 0xFE, cmdGroup = GROUP_DPHY, nonPktCmd = 0xFF, argCnt = 1 };
            cmd.argNames[0] = "CmdByte";
            cmd.argPos[0] = 17;
            m_DSICmdDefList.Add(cmd);

            // Host-sent sync, end-of-transmission and peripheral-control short packets with no
            // arguments. Codes 0x11, 0x21, 0x02, 0x12 and 0x22 here are reused by read responses
            // further down.
            cmd = new CmdDef() { name = "VSync Start", cmdCode = 0x01, cmdGroup = GROUP_DSI_GENERIC };
            m_DSICmdDefList.Add(cmd);
            cmd = new CmdDef() { name = "VSync End", cmdCode = 0x11, cmdGroup = GROUP_DSI_GENERIC };
            m_DSICmdDefList.Add(cmd);
            cmd = new CmdDef() { name = "HSync Start", cmdCode = 0x21, cmdGroup = GROUP_DSI_GENERIC };
            m_DSICmdDefList.Add(cmd);
            cmd = new CmdDef() { name = "HSync End", cmdCode = 0x31, cmdGroup = GROUP_DSI_GENERIC };
            m_DSICmdDefList.Add(cmd);
            cmd = new CmdDef() { name = "End of Transmission Pkt", cmdCode = 0x08, cmdGroup = GROUP_DSI_GENERIC };
            m_DSICmdDefList.Add(cmd);
            cmd = new CmdDef() { name = "Color Mode Off", cmdCode = 0x02, cmdGroup = GROUP_DSI_GENERIC };
            m_DSICmdDefList.Add(cmd);
            cmd = new CmdDef() { name = "Color Mode On", cmdCode = 0x12, cmdGroup = GROUP_DSI_GENERIC };
            m_DSICmdDefList.Add(cmd);
            cmd = new CmdDef() { name = "Shutdown Peripheral", cmdCode = 0x22, cmdGroup = GROUP_DSI_GENERIC };
            m_DSICmdDefList.Add(cmd);
            cmd = new CmdDef() { name = "Turn On Peripheral", cmdCode = 0x32, cmdGroup = GROUP_DSI_GENERIC };
            m_DSICmdDefList.Add(cmd);
            // Argument slots are filled by index, so argNames[i] and argPos[i] describe the same
            // argument. Positions 17 and 18 are used for first and second short-packet parameters
            // throughout the DSI list.
            cmd = new CmdDef() { name = "Compression Mode", cmdCode = 0x07, argCnt = 3, cmdGroup = GROUP_DSI_GENERIC };
            cmd.argNames[0] = "Data0";
            cmd.argPos[0] = 17;
            cmd.argNames[1] = "Data1";
            cmd.argPos[1] = 18;
            m_DSICmdDefList.Add(cmd);
            cmd = new CmdDef() { name = "Picture Parameter Set", cmdCode = 0x0A, cmdGroup = GROUP_DSI_GENERIC, longPkt = true };
            m_DSICmdDefList.Add(cmd);
            cmd = new CmdDef() { name = "Execute Queue", cmdCode = 0x16, cmdGroup = GROUP_DSI_GENERIC };
            m_DSICmdDefList.Add(cmd);

            // For the generic short write and read request entries, the number in parentheses in
            // each name equals argCnt. Param1 sits at position 17 and Param2 at position 18.
            cmd = new CmdDef() { name = "Generic Short Write (0)", cmdCode = 0x03, cmdGroup = GROUP_DSI_GENERIC, argCnt = 0 };
            m_DSICmdDefList.Add(cmd);
            cmd = new CmdDef() { name = "Generic Short Write (1)", cmdCode = 0x13, cmdGroup = GROUP_DSI_GENERIC, argCnt = 1 };
            cmd.argNames[0] = "Param1";
            cmd.argPos[0] = 17;
            m_DSICmdDefList.Add(cmd);
            cmd = new CmdDef() { name = "Generic Short Write (2)", cmdCode = 0x23, cmdGroup = GROUP_DSI_GENERIC, argCnt = 2 };
            cmd.argNames[0] = "Param1";
            cmd.argPos[0] = 17;
            cmd.argNames[1] = "Param2";
            cmd.argPos[1] = 18;
            m_DSICmdDefList.Add(cmd);
            cmd = new CmdDef() { name = "Generic Read Request (0)", cmdCode = 0x04, cmdGroup = GROUP_DSI_GENERIC, argCnt = 0 };
            m_DSICmdDefList.Add(cmd);
            cmd = new CmdDef() { name = "Generic Read Request (1)", cmdCode = 0x14, cmdGroup = GROUP_DSI_GENERIC, argCnt = 1 };
            cmd.argNames[0] = "Param1";
            cmd.argPos[0] = 17;
            m_DSICmdDefList.Add(cmd);
            cmd = new CmdDef() { name = "Generic Read Request (2)", cmdCode = 0x24, cmdGroup = GROUP_DSI_GENERIC, argCnt = 2 };
            cmd.argNames[0] = "Param1";
            cmd.argPos[0] = 17;
            cmd.argNames[1] = "Param2";
            cmd.argPos[1] = 18;
            m_DSICmdDefList.Add(cmd);

            // DCS packet entries take their codes from the DCS_* constants, so they stay in step
            // with the cmdCode of each DCSCmdDef. The DCS command byte itself is decoded
            // separately through m_DCSCmdDefLkup.
            cmd = new CmdDef() { name = "DCS Short Write (0)", cmdCode = DCS_SHORT_CMD0, cmdGroup = GROUP_DSI_DCS, argCnt = 0 };
            m_DSICmdDefList.Add(cmd);
            // Param1 is placed at 18, not 17, which matches the argPos of the one-argument DCS
            // short-write definitions below.
            cmd = new CmdDef() { name = "DCS Short Write (1)", cmdCode = DCS_SHORT_CMD1, cmdGroup = GROUP_DSI_DCS, argCnt = 1 };
            cmd.argNames[0] = "Param1";
            cmd.argPos[0] = 18;
            m_DSICmdDefList.Add(cmd);
            cmd = new CmdDef() { name = "DCS Read Request", cmdGroup = GROUP_DSI_DCS, cmdCode = DCS_READ, argCnt = 0 };
            m_DSICmdDefList.Add(cmd);
            cmd = new CmdDef() { name = "DCS Long Write", cmdCode = DCS_LONG_CMD, cmdGroup = GROUP_DSI_DCS, longPkt = true, argCnt = 0 };
            m_DSICmdDefList.Add(cmd);

            // Its single Size argument uses position 33, the same position the CSI one-argument
            // short packets use.
            cmd = new CmdDef() { name = "Set Max Return Pkt Size", cmdCode = 0x37, cmdGroup = GROUP_DSI_GENERIC, argCnt = 1 };
            cmd.argNames[0] = "Size";
            cmd.argPos[0] = 33;
            m_DSICmdDefList.Add(cmd);
            cmd = new CmdDef() { name = "Null Packet", cmdCode = 0x09, cmdGroup = GROUP_DSI_GENERIC, longPkt = true };
            m_DSICmdDefList.Add(cmd);
            cmd = new CmdDef() { name = "Blanking Packet", cmdCode = 0x19, cmdGroup = GROUP_DSI_GENERIC, longPkt = true };
            m_DSICmdDefList.Add(cmd);
            cmd = new CmdDef() { name = "Generic Long Write", cmdCode = 0x29, cmdGroup = GROUP_DSI_GENERIC, longPkt = true };
            m_DSICmdDefList.Add(cmd);

            // Packed-pixel-stream long packets. These codes match the VideoCmdCode values used by
            // the DSI video-format conversions further down.
            cmd = new CmdDef() { name = "Pixel Stream (Loose 20-bit, YCbCr 422)", cmdCode = 0x0C, cmdGroup = GROUP_DSI_PACKED_PIXEL_STREAM, longPkt = true };
            m_DSICmdDefList.Add(cmd);
            cmd = new CmdDef() { name = "Pixel Stream (24-bit, YCbCr 422)", cmdCode = 0x1C, cmdGroup = GROUP_DSI_PACKED_PIXEL_STREAM, longPkt = true };
            m_DSICmdDefList.Add(cmd);
            cmd = new CmdDef() { name = "Pixel Stream (16-bit, YCbCr 422)", cmdCode = 0x2C, cmdGroup = GROUP_DSI_PACKED_PIXEL_STREAM, longPkt = true };
            m_DSICmdDefList.Add(cmd);
            cmd = new CmdDef() { name = "Pixel Stream (30-bit, RGB 10-10-10)", cmdCode = 0x0D, cmdGroup = GROUP_DSI_PACKED_PIXEL_STREAM, longPkt = true };
            m_DSICmdDefList.Add(cmd);
            cmd = new CmdDef() { name = "Pixel Stream (36-bit, RGB 12-12-12)", cmdCode = 0x1D, cmdGroup = GROUP_DSI_PACKED_PIXEL_STREAM, longPkt = true };
            m_DSICmdDefList.Add(cmd);
            cmd = new CmdDef() { name = "Pixel Stream (12-bit, YCbCr 420)", cmdCode = 0x3D, cmdGroup = GROUP_DSI_PACKED_PIXEL_STREAM, longPkt = true };
            m_DSICmdDefList.Add(cmd);
            cmd = new CmdDef() { name = "Pixel Stream (16-bit, RGB 565)", cmdCode = 0x0E, cmdGroup = GROUP_DSI_PACKED_PIXEL_STREAM, longPkt = true };
            m_DSICmdDefList.Add(cmd);
            cmd = new CmdDef() { name = "Pixel Stream (18-bit, RGB 666)", cmdCode = 0x1E, cmdGroup = GROUP_DSI_PACKED_PIXEL_STREAM, longPkt = true };
            m_DSICmdDefList.Add(cmd);
            cmd = new CmdDef() { name = "Pixel Stream (Loose 24-bit, RGB 666)", cmdCode = 0x2E, cmdGroup = GROUP_DSI_PACKED_PIXEL_STREAM, longPkt = true };
            m_DSICmdDefList.Add(cmd);
            cmd = new CmdDef() { name = "Pixel Stream (24-bit, RGB 888)", cmdCode = 0x3E, cmdGroup = GROUP_DSI_PACKED_PIXEL_STREAM, longPkt = true };
            m_DSICmdDefList.Add(cmd);
            cmd = new CmdDef() { name = "Compressed Pixel Stream", cmdCode = 0x0B, longPkt = true, argCnt = 3, cmdGroup = GROUP_DSI_PACKED_PIXEL_STREAM };
            m_DSICmdDefList.Add(cmd);

            // Peripheral responses
            cmd = new CmdDef() { name = "Generic Short Read Response (1)", cmdCode = 0x11, cmdGroup = GROUP_DSI_READ_RESPONSE, longPkt = false, argCnt = 1 };
            // Read responses sit in GROUP_DSI_READ_RESPONSE. That lets BuildLkupTables put them in
            // m_DSIPeripheralCmdDefLkup, so codes they share with host packets do not collide.
            cmd.argNames[0] = "Param1";
            cmd.argPos[0] = 17;
            m_DSICmdDefList.Add(cmd);
            cmd = new CmdDef() { name = "Generic Short Read Response (2)", cmdCode = 0x12, cmdGroup = GROUP_DSI_READ_RESPONSE, longPkt = false, argCnt = 2 };
            cmd.argNames[0] = "Param1";
            cmd.argPos[0] = 17;
            cmd.argNames[1] = "Param2";
            cmd.argPos[1] = 18;
            m_DSICmdDefList.Add(cmd);
            cmd = new CmdDef() { name = "Generic Long Read Response", cmdCode = 0x1A, cmdGroup = GROUP_DSI_READ_RESPONSE, longPkt = true };
            m_DSICmdDefList.Add(cmd);
            cmd = new CmdDef() { name = "DCS Short Read Response (1)", cmdCode = 0x21, cmdGroup = GROUP_DSI_READ_RESPONSE, argCnt = 1 };
            cmd.argNames[0] = "Param1";
            cmd.argPos[0] = 17;
            m_DSICmdDefList.Add(cmd);
            cmd = new CmdDef() { name = "DCS Short Read Response (2)", cmdCode = 0x22, cmdGroup = GROUP_DSI_READ_RESPONSE, argCnt = 2 };
            cmd.argNames[0] = "Param1";
            cmd.argPos[0] = 17;
            cmd.argNames[1] = "Param2";
            cmd.argPos[1] = 18;
            m_DSICmdDefList.Add(cmd);
            cmd = new CmdDef() { name = "DCS Long Read Response", cmdCode = 0x1C, cmdGroup = GROUP_DSI_READ_RESPONSE, longPkt = true, argCnt = 0 };
            m_DSICmdDefList.Add(cmd);
            // Shares code 0x02 with Color Mode Off. In the list it comes after that entry, so the
            // name-free code search returns Color Mode Off, while the peripheral table lookup
            // returns this entry.
            cmd = new CmdDef() { name = "Ack and Error Report", cmdCode = 0x02, cmdGroup = GROUP_DSI_READ_RESPONSE, longPkt = false, argCnt = 1 };
            cmd.argNames[0] = "Param1";
            cmd.argPos[0] = 33;
            m_DSICmdDefList.Add(cmd);

            // DCS short write commands
            dcsCmd = new DCSCmdDef() { name = "Enter Idle Mode", cmdCode = DCS_SHORT_CMD0, cmdGroup = GROUP_DSI_DCS, DCSCmd = 0x39, argCnt = 0, modeMask = 1 };
            // Each DCS definition carries the packet type in cmdCode (DCS_SHORT_CMD0 when argCnt
            // is 0, DCS_SHORT_CMD1 when it is 1) and the command byte in DCSCmd. That byte becomes
            // its index in m_DCSCmdDefLkup. The modeMask values are only stored here.
            m_DCSShortWriteCmdDefList.Add(dcsCmd);
            dcsCmd = new DCSCmdDef() { name = "Enter Invert Mode", cmdCode = DCS_SHORT_CMD0, cmdGroup = GROUP_DSI_DCS, DCSCmd = 0x21, argCnt = 0, modeMask = 7 };
            m_DCSShortWriteCmdDefList.Add(dcsCmd);
            dcsCmd = new DCSCmdDef() { name = "Enter Normal Mode", cmdCode = DCS_SHORT_CMD0, cmdGroup = GROUP_DSI_DCS, DCSCmd = 0x13, argCnt = 0, modeMask = 3 };
            m_DCSShortWriteCmdDefList.Add(dcsCmd);
            dcsCmd = new DCSCmdDef() { name = "Enter Partial Mode", cmdCode = DCS_SHORT_CMD0, cmdGroup = GROUP_DSI_DCS, DCSCmd = 0x12, argCnt = 0, modeMask = 3 };
            m_DCSShortWriteCmdDefList.Add(dcsCmd);
            dcsCmd = new DCSCmdDef() { name = "Enter Sleep Mode", cmdCode = DCS_SHORT_CMD0, cmdGroup = GROUP_DSI_DCS, DCSCmd = 0x10, argCnt = 0, modeMask = 7 };
            m_DCSShortWriteCmdDefList.Add(dcsCmd);
            dcsCmd = new DCSCmdDef() { name = "Exit Idle Mode", cmdCode = DCS_SHORT_CMD0, cmdGroup = GROUP_DSI_DCS, DCSCmd = 0x38, argCnt = 0, modeMask = 1 };
            m_DCSShortWriteCmdDefList.Add(dcsCmd);
            dcsCmd = new DCSCmdDef() { name = "Exit Invert Mode", cmdCode = DCS_SHORT_CMD0, cmdGroup = GROUP_DSI_DCS, DCSCmd = 0x20, argCnt = 0, modeMask = 7 };
            m_DCSShortWriteCmdDefList.Add(dcsCmd);
            dcsCmd = new DCSCmdDef() { name = "Exit Sleep Mode", cmdCode = DCS_SHORT_CMD0, cmdGroup = GROUP_DSI_DCS, DCSCmd = 0x11, argCnt = 0, modeMask = 7 };
            m_DCSShortWriteCmdDefList.Add(dcsCmd);
            dcsCmd = new DCSCmdDef() { name = "NOP", cmdCode = DCS_SHORT_CMD0, cmdGroup = GROUP_DSI_DCS, DCSCmd = 0x00, argCnt = 0, modeMask = 7 };
            m_DCSShortWriteCmdDefList.Add(dcsCmd);
            // The one-argument short writes place their argument at position 18, after the command
            // byte carried in the same short packet.
            dcsCmd = new DCSCmdDef() { name = "Set Address Mode", cmdCode = DCS_SHORT_CMD1, cmdGroup = GROUP_DSI_DCS, DCSCmd = 0x36, argCnt = 1, modeMask = 7 };
            dcsCmd.argNames[0] = "Mode";
            dcsCmd.argPos[0] = 18;
            m_DCSShortWriteCmdDefList.Add(dcsCmd);
            dcsCmd = new DCSCmdDef() { name = "Set Display Off", cmdCode = DCS_SHORT_CMD0, cmdGroup = GROUP_DSI_DCS, DCSCmd = 0x28, argCnt = 0, modeMask = 7 };
            m_DCSShortWriteCmdDefList.Add(dcsCmd);
            dcsCmd = new DCSCmdDef() { name = "Set Display On", cmdCode = DCS_SHORT_CMD0, cmdGroup = GROUP_DSI_DCS, DCSCmd = 0x29, argCnt = 0, modeMask = 7 };
            m_DCSShortWriteCmdDefList.Add(dcsCmd);
            dcsCmd = new DCSCmdDef() { name = "Set Gamma Curve", cmdCode = DCS_SHORT_CMD1, cmdGroup = GROUP_DSI_DCS, DCSCmd = 0x26, argCnt = 1, modeMask = 7 };
            dcsCmd.argNames[0] = "GammaCurve";
            dcsCmd.argPos[0] = 18;
            m_DCSShortWriteCmdDefList.Add(dcsCmd);
            dcsCmd = new DCSCmdDef() { name = "Set Pixel Format", cmdCode = DCS_SHORT_CMD1, cmdGroup = GROUP_DSI_DCS, DCSCmd = 0x3A, argCnt = 1, modeMask = 7 };
            dcsCmd.argNames[0] = "Format";
            dcsCmd.argPos[0] = 18;
            m_DCSShortWriteCmdDefList.Add(dcsCmd);
            dcsCmd = new DCSCmdDef() { name = "Set Tear Off", cmdCode = DCS_SHORT_CMD0, cmdGroup = GROUP_DSI_DCS, DCSCmd = 0x34, argCnt = 0, modeMask = 1 };
            m_DCSShortWriteCmdDefList.Add(dcsCmd);
            dcsCmd = new DCSCmdDef() { name = "Set Tear On", cmdCode = DCS_SHORT_CMD1, cmdGroup = GROUP_DSI_DCS, DCSCmd = 0x35, argCnt = 1, modeMask = 1 };
            dcsCmd.argNames[0] = "M[0]";
            dcsCmd.argPos[0] = 18;
            m_DCSShortWriteCmdDefList.Add(dcsCmd);
            dcsCmd = new DCSCmdDef() { name = "Set VSync Timing", cmdCode = DCS_SHORT_CMD1, cmdGroup = GROUP_DSI_DCS, DCSCmd = 0x40, argCnt = 1, modeMask = 7 };
            dcsCmd.argNames[0] = "Timing[7:0]";
            dcsCmd.argPos[0] = 18;
            m_DCSShortWriteCmdDefList.Add(dcsCmd);
            dcsCmd = new DCSCmdDef() { name = "Soft Reset", cmdCode = DCS_SHORT_CMD0, cmdGroup = GROUP_DSI_DCS, DCSCmd = 0x01, argCnt = 0, modeMask = 7 };
            m_DCSShortWriteCmdDefList.Add(dcsCmd);

            // DCS long write commands
            dcsCmd = new DCSCmdDef() { name = "Set 3D Control", cmdCode = DCS_LONG_CMD, cmdGroup = GROUP_DSI_DCS, DCSCmd = 0x3D, argCnt = 1, modeMask = 7 };
            // Long-write arguments start at position 37 and each further argument is two positions
            // on (37, 39, 41), as the two- and three-argument entries below show.
            dcsCmd.argNames[0] = "Control[15:0]";
            dcsCmd.argPos[0] = 37;
            m_DCSLongWriteCmdDefList.Add(dcsCmd);
            dcsCmd = new DCSCmdDef() { name = "Set Scroll Start", cmdCode = DCS_LONG_CMD, cmdGroup = GROUP_DSI_DCS, longPkt = true, DCSCmd = 0x37, argCnt = 1, modeMask = 1 };
            dcsCmd.argNames[0] = "VertScrollPtr";
            dcsCmd.argPos[0] = 37;
            m_DCSLongWriteCmdDefList.Add(dcsCmd);
            dcsCmd = new DCSCmdDef() { name = "Set Tear Scanline", cmdCode = DCS_LONG_CMD, cmdGroup = GROUP_DSI_DCS, DCSCmd = 0x44, argCnt = 0, modeMask = 1 };
            dcsCmd.argNames[0] = "Line";
            dcsCmd.argPos[0] = 37;
            m_DCSLongWriteCmdDefList.Add(dcsCmd);
            dcsCmd = new DCSCmdDef() { name = "Set Column Address", cmdCode = DCS_LONG_CMD, cmdGroup = GROUP_DSI_DCS, DCSCmd = 0x2A, argCnt = 2, modeMask = 3 };
            dcsCmd.argNames[0] = "StartColumn";
            dcsCmd.argPos[0] = 37;
            dcsCmd.argNames[1] = "EndColumn";
            dcsCmd.argPos[1] = 39;
            m_DCSLongWriteCmdDefList.Add(dcsCmd);
            dcsCmd = new DCSCmdDef() { name = "Set Page Address", cmdCode = DCS_LONG_CMD, cmdGroup = GROUP_DSI_DCS, DCSCmd = 0x2B, argCnt = 2, modeMask = 3 };
            dcsCmd.argNames[0] = "StartPage";
            dcsCmd.argPos[0] = 37;
            dcsCmd.argNames[1] = "EndPage";
            dcsCmd.argPos[1] = 39;
            m_DCSLongWriteCmdDefList.Add(dcsCmd);
            dcsCmd = new DCSCmdDef() { name = "Set Partial Columns", DCSCmd = 0x31, argCnt = 2, modeMask = 3 };
            dcsCmd.argNames[0] = "StartCol[15:0]";
            dcsCmd.argPos[0] = 37;
            dcsCmd.argNames[1] = "EndCol[15:0]";
            dcsCmd.argPos[1] = 39;
            m_DCSLongWriteCmdDefList.Add(dcsCmd);
            dcsCmd = new DCSCmdDef() { name = "Set Partial Rows", DCSCmd = 0x30, argCnt = 2, modeMask = 3 };
            dcsCmd.argNames[0] = "StartRow[15:0]";
            dcsCmd.argPos[0] = 37;
            dcsCmd.argNames[1] = "EndRow[15:0]";
            dcsCmd.argPos[1] = 39;
            m_DCSLongWriteCmdDefList.Add(dcsCmd);
            dcsCmd = new DCSCmdDef() { name = "Set Scroll Area", cmdCode = DCS_LONG_CMD, cmdGroup = GROUP_DSI_DCS, DCSCmd = 0x33, argCnt = 3, modeMask = 4 };
            dcsCmd.argNames[0] = "TopFixedArea";
            dcsCmd.argPos[0] = 37;
            dcsCmd.argNames[1] = "VertScrollArea";
            dcsCmd.argPos[1] = 39;
            dcsCmd.argNames[2] = "BotFixedArea";
            dcsCmd.argPos[2] = 41;
            m_DCSLongWriteCmdDefList.Add(dcsCmd);
            // The three long writes with no declared arguments, DCSCmd 0x2D, 0x3C and 0x2C, are
            // exactly the command bytes for which IsDCSLongCmdWithoutFile returns false.
            dcsCmd = new DCSCmdDef() { name = "Write LUT", cmdCode = DCS_LONG_CMD, cmdGroup = GROUP_DSI_DCS, DCSCmd = 0x2D, argCnt = 0, modeMask = 1 };
            m_DCSLongWriteCmdDefList.Add(dcsCmd);
            dcsCmd = new DCSCmdDef() { name = "Write Memory Continue", cmdCode = DCS_LONG_CMD, cmdGroup = GROUP_DSI_DCS, DCSCmd = 0x3C, argCnt = 0, modeMask = 3 };
            m_DCSLongWriteCmdDefList.Add(dcsCmd);
            dcsCmd = new DCSCmdDef() { name = "Write Memory Start", cmdCode = DCS_LONG_CMD, cmdGroup = GROUP_DSI_DCS, DCSCmd = 0x2C, argCnt = 0, modeMask = 3 };
            m_DCSLongWriteCmdDefList.Add(dcsCmd);

            // DCS read commands
            dcsCmd = new DCSCmdDef() { name = "Get 3D Control", cmdCode = DCS_READ, cmdGroup = GROUP_DSI_DCS_READ, DCSCmd = 0x3F, argCnt = 0, modeMask = 7 };
            // Every read definition uses packet code DCS_READ and group GROUP_DSI_DCS_READ and
            // declares no arguments.
            m_DCSReadCmdDefList.Add(dcsCmd);
            dcsCmd = new DCSCmdDef() { name = "Get Address Mode", cmdCode = DCS_READ, cmdGroup = GROUP_DSI_DCS_READ, DCSCmd = 0x0B, argCnt = 0, modeMask = 7 };
            m_DCSReadCmdDefList.Add(dcsCmd);
            dcsCmd = new DCSCmdDef() { name = "Get Blue Channel", cmdCode = DCS_READ, cmdGroup = GROUP_DSI_DCS_READ, DCSCmd = 0x08, argCnt = 0, modeMask = 6 };
            m_DCSReadCmdDefList.Add(dcsCmd);
            dcsCmd = new DCSCmdDef() { name = "Get Compression Mode", cmdCode = DCS_READ, cmdGroup = GROUP_DSI_DCS_READ, DCSCmd = 0x03, argCnt = 0, modeMask = 6 };
            m_DCSReadCmdDefList.Add(dcsCmd);
            dcsCmd = new DCSCmdDef() { name = "Get Diagnostic Result", cmdCode = DCS_READ, cmdGroup = GROUP_DSI_DCS_READ, DCSCmd = 0x0F, argCnt = 0, modeMask = 7 };
            m_DCSReadCmdDefList.Add(dcsCmd);
            dcsCmd = new DCSCmdDef() { name = "Get Display Mode", cmdCode = DCS_READ, cmdGroup = GROUP_DSI_DCS_READ, DCSCmd = 0x0D, argCnt = 0, modeMask = 7 };
            m_DCSReadCmdDefList.Add(dcsCmd);
            dcsCmd = new DCSCmdDef() { name = "Get Green Channel", cmdCode = DCS_READ, cmdGroup = GROUP_DSI_DCS_READ, DCSCmd = 0x07, argCnt = 0, modeMask = 6 };
            m_DCSReadCmdDefList.Add(dcsCmd);
            dcsCmd = new DCSCmdDef() { name = "Get Pixel Format", cmdCode = DCS_READ, cmdGroup = GROUP_DSI_DCS_READ, DCSCmd = 0x0C, argCnt = 0, modeMask = 7 };
            m_DCSReadCmdDefList.Add(dcsCmd);
            dcsCmd = new DCSCmdDef() { name = "Get Power Mode", cmdCode = DCS_READ, cmdGroup = GROUP_DSI_DCS_READ, DCSCmd = 0x0A, argCnt = 0, modeMask = 7 };
            m_DCSReadCmdDefList.Add(dcsCmd);
            dcsCmd = new DCSCmdDef() { name = "Get Red Channel", cmdCode = DCS_READ, cmdGroup = GROUP_DSI_DCS_READ, DCSCmd = 0x06, argCnt = 0, modeMask = 6 };
            m_DCSReadCmdDefList.Add(dcsCmd);
            dcsCmd = new DCSCmdDef() { name = "Get Scanline", cmdCode = DCS_READ, cmdGroup = GROUP_DSI_DCS_READ, DCSCmd = 0x45, argCnt = 0, modeMask = 3 };
            m_DCSReadCmdDefList.Add(dcsCmd);
            dcsCmd = new DCSCmdDef() { name = "Get Signal Mode", cmdCode = DCS_READ, cmdGroup = GROUP_DSI_DCS_READ, DCSCmd = 0x0E, argCnt = 0, modeMask = 7 };
            m_DCSReadCmdDefList.Add(dcsCmd);
            dcsCmd = new DCSCmdDef() { name = "Read DDB Continue", cmdCode = DCS_READ, cmdGroup = GROUP_DSI_DCS_READ, DCSCmd = 0xA8, argCnt = 0, modeMask = 7 };
            m_DCSReadCmdDefList.Add(dcsCmd);
            dcsCmd = new DCSCmdDef() { name = "Read DDB Start", cmdCode = DCS_READ, cmdGroup = GROUP_DSI_DCS_READ, DCSCmd = 0xA1, argCnt = 0, modeMask = 7 };
            m_DCSReadCmdDefList.Add(dcsCmd);
            dcsCmd = new DCSCmdDef() { name = "Read Memory Continue", cmdCode = DCS_READ, cmdGroup = GROUP_DSI_DCS_READ, DCSCmd = 0x3E, argCnt = 0, modeMask = 3 };
            m_DCSReadCmdDefList.Add(dcsCmd);
            dcsCmd = new DCSCmdDef() { name = "Read Memory Start", cmdCode = DCS_READ, cmdGroup = GROUP_DSI_DCS_READ, DCSCmd = 0x2E, argCnt = 0, modeMask = 3 };
            m_DCSReadCmdDefList.Add(dcsCmd);
            dcsCmd = new DCSCmdDef() { name = "Read PPS Continue", cmdCode = DCS_READ, cmdGroup = GROUP_DSI_DCS_READ, DCSCmd = 0xA9, argCnt = 0, modeMask = 3 };
            m_DCSReadCmdDefList.Add(dcsCmd);
            dcsCmd = new DCSCmdDef() { name = "Read PPS Start", cmdCode = DCS_READ, cmdGroup = GROUP_DSI_DCS_READ, DCSCmd = 0xA2, argCnt = 0, modeMask = 3 };
            m_DCSReadCmdDefList.Add(dcsCmd);

            // Cleared first so that the merge starts from an empty list. The merge order is short
            // writes, then reads, then long writes. If two lists ever shared a DCSCmd, the later
            // one would win its slot in m_DCSCmdDefLkup. The current lists share none, so each
            // slot holds one definition.
            m_DCSAllCmdsList.Clear();
            foreach (DCSCmdDef shortWrite in m_DCSShortWriteCmdDefList)
            {
                m_DCSAllCmdsList.Add(shortWrite);
            }
            foreach (DCSCmdDef read in m_DCSReadCmdDefList)
            {
                m_DCSAllCmdsList.Add(read);
            }
            foreach (DCSCmdDef longWrite in m_DCSLongWriteCmdDefList)
            {
                m_DCSAllCmdsList.Add(longWrite);
            }

            // Must stay last, because it indexes the merged DCS list and the finished CSI and DSI
            // lists.
            BuildLkupTables();
        }

        /// <summary>
        /// Returns false only for command bytes 0x2C, 0x3C and 0x2D and true for every other value,
        /// including bytes that have no definition at all. For example, 0x2A (Set Column Address)
        /// gives true and 0x2C (Write Memory Start) gives false.
        /// </summary>
        public static bool IsDCSLongCmdWithoutFile(int DCSCmd)
        {
            switch (DCSCmd)
            {
                case 0x2C: // memory write
                case 0x3C: // memory continue
                case 0x2D: // write lut
                    return false;
                default: return true;
            }
        }

        /// <summary>
        /// Walks the chosen list and compares names with ordinal, case-sensitive string equality.
        /// It returns a new CmdDef built from the first match, or null when nothing matches or when
        /// standard is neither CSI_STANDARD nor DSI_STANDARD.
        /// </summary>
        public static CmdDef FindCmdDef(string cmdName, int standard)
        {
            if (standard == CSI_STANDARD)
            {
                foreach (CmdDef cmd in m_CSICmdDefList)
                {
                    if (cmd.name == cmdName)
                    {
                        return new CmdDef(cmd);
                    }
                }
            }
            else if (standard == DSI_STANDARD)
            {
                foreach (CmdDef cmd in m_DSICmdDefList)
                {
                    if (cmd.name == cmdName)
                    {
                        return new CmdDef(cmd);
                    }
                }
            }

            return null;
        }

        /// <summary>
        /// Find a command code by searching throughout the code, regardless of bus ownership
        /// </summary>
        public static CmdDef FindCmdDef(int cmdCode, int standard)
        {
            // Linear first-match search on cmdCode, so list order decides between duplicate codes.
            // For example, a DSI search for 0x11 returns VSync End rather than Generic Short Read
            // Response (1), and 0xFE returns Ultra Low-Power State, the first D-PHY entry. For
            // bus-direction-aware results, use the three-argument overload.
            if (standard == CSI_STANDARD)
            {
                foreach (CmdDef cmd in m_CSICmdDefList)
                {
                    if (cmd.cmdCode == cmdCode)
                    {
                        return new CmdDef(cmd);
                    }
                }
            }
            else if (standard == DSI_STANDARD)
            {
                foreach (CmdDef cmd in m_DSICmdDefList)
                {
                    if (cmd.cmdCode == cmdCode)
                    {
                        return new CmdDef(cmd);
                    }
                }
            }

            return null;
        }

        /// <summary>
        /// Needs both conditions, because nonPktCmd only tells apart entries whose cmdCode is 0xFE.
        /// For example, nonPktCmd 0x46 yields a new CmdDef built from Reset Trigger, 0xFF yields
        /// Escape Command, and an unlisted value yields null. Only the DSI list is searched.
        /// </summary>
        public static CmdDef FindNonPktCmdCmdDef(int nonPktCmd)
        {
            foreach (CmdDef cmd in m_DSICmdDefList)
            {
                if (cmd.cmdCode == 0xFE && cmd.nonPktCmd == nonPktCmd)
                {
                    return new CmdDef(cmd);
                }
            }
            return null;
        }

        /// <summary>
        /// Rebuilds the byte-indexed tables from the current lists. Each entry is written to the
        /// slot named by its code, so a later entry with the same code replaces an earlier one. Any
        /// code outside 0 to 255 would throw IndexOutOfRangeException.
        /// </summary>
        public static void BuildLkupTables()
        {
            m_DCSCmdDefLkup = new DCSCmdDef[256];
            for (int i = 0; i < m_DCSAllCmdsList.Count; i++)
            {
                // Indexed by the DCS command byte, not by packet code. For example, Set Display On
                // (0x29) lands in slot 0x29 even though its packet code is DCS_SHORT_CMD0.
                m_DCSCmdDefLkup[m_DCSAllCmdsList[i].DCSCmd] = m_DCSAllCmdsList[i];
            }

            m_DSICmdDefLkup = new CmdDef[256];
            for (int i = 0; i < m_DSICmdDefList.Count; i++)
            {
                // Splits DSI entries by direction. For code 0x11, VSync End goes to the host table
                // and Generic Short Read Response (1) goes to the peripheral table. D-PHY entries
                // go to neither, because they all share 0xFE and would overwrite one another.
                if (m_DSICmdDefList[i].cmdGroup == GROUP_DSI_READ_RESPONSE)
                {
                    m_DSIPeripheralCmdDefLkup[m_DSICmdDefList[i].cmdCode] = m_DSICmdDefList[i];
                }
                else if (m_DSICmdDefList[i].cmdGroup != GROUP_DPHY)
                {
                    m_DSICmdDefLkup[m_DSICmdDefList[i].cmdCode] = m_DSICmdDefList[i];
                }
            }

            m_CSICmdDefLkup = new CmdDef[256];
            for (int i = 0; i < m_CSICmdDefList.Count; i++)
            {
                // As with DSI, D-PHY entries are skipped, so slot 0xFE in the CSI table stays
                // null.
                if (m_CSICmdDefList[i].cmdGroup != GROUP_DPHY)
                {
                    m_CSICmdDefLkup[m_CSICmdDefList[i].cmdCode] = m_CSICmdDefList[i];
                }
            }
        }

        /// <summary>
        /// A direct array index, so the lookup cost does not depend on list size. It returns the
        /// stored instance itself rather than a new object, and callers that modify it change the
        /// shared definition. Unlisted bytes give null, and values outside 0 to 255 throw
        /// IndexOutOfRangeException.
        /// </summary>
        public static DCSCmdDef FindDCSCmdDef(int dcsCmdCode)
        {
            return m_DCSCmdDefLkup[dcsCmdCode];
        }

        /// <summary>
        /// Picks the table from the standard and, for DSI, from bus direction. Unlike the list
        /// searches, it returns the stored instance, gives null for empty slots, and throws
        /// IndexOutOfRangeException for codes outside 0 to 255. Since D-PHY entries are absent from
        /// the tables, 0xFE always gives null here.
        /// </summary>
        public static CmdDef FindCmdDef(int cmdCode, int standard, bool hostOwnsBus)
        {
            if (standard == DSI_STANDARD)
            {
                if (hostOwnsBus)
                {   
                    // With the host driving the bus, code 0x11 resolves to VSync End.
                    return m_DSICmdDefLkup[cmdCode];
                }
                else
                {
                    // With the peripheral driving the bus, only read-response entries are present.
                    // Code 0x11 resolves to Generic Short Read Response (1), and a host-only code
                    // such as 0x01 gives null.
                    return m_DSIPeripheralCmdDefLkup[cmdCode];
                }
            }
            else
            {
                // CSI only has peripheral mode
                return m_CSICmdDefLkup[cmdCode];
            }
        }

        /// <summary>
        /// Searches the merged list, so a name from any DCS kind can be found. The match uses
        /// case-sensitive equality, the result is a new DCSCmdDef built from the first hit, and an
        /// unknown name gives null.
        /// </summary>
        public static DCSCmdDef FindDCSCmdDef(string name)
        {
            foreach (DCSCmdDef dcsCmd in m_DCSAllCmdsList)
            {
                if (dcsCmd.name == name)
                {
                    return new DCSCmdDef(dcsCmd);
                }
            }
            return null;
        }

        /// <summary>
        /// Restricted to the short-write list, so a byte defined only as a read or long write gives
        /// null. For example, 0x2C (Write Memory Start) is not found here, while 0x29 returns Set
        /// Display On.
        /// </summary>
        public static DCSCmdDef FindShortWriteDCSCmdDef(int dcsCmd)
        {
            foreach (DCSCmdDef dcsCmdDef in m_DCSShortWriteCmdDefList)
            {
                if (dcsCmdDef.DCSCmd == dcsCmd)
                {
                    return new DCSCmdDef(dcsCmdDef);
                }
            }
            return null;
        }

        /// <summary>
        /// Restricted to the long-write list. For example, 0x2A returns Set Column Address, and the
        /// short-write byte 0x29 gives null.
        /// </summary>
        public static DCSCmdDef FindLongWriteDCSCmdDef(int dcsCmd)
        {
            foreach (DCSCmdDef dcsCmdDef in m_DCSLongWriteCmdDefList)
            {
                if (dcsCmdDef.DCSCmd == dcsCmd)
                {
                    return new DCSCmdDef(dcsCmdDef);
                }
            }
            return null;
        }

        /// <summary>
        /// Restricted to the read list. For example, 0x0A returns Get Power Mode, and a write byte
        /// such as 0x36 gives null.
        /// </summary>
        public static DCSCmdDef FindReadDCSCmdDef(int dcsCmd)
        {
            foreach (DCSCmdDef dcsCmdDef in m_DCSReadCmdDefList)
            {
                if (dcsCmdDef.DCSCmd == dcsCmd)
                {
                    return new DCSCmdDef(dcsCmdDef);
                }
            }
            return null;
        }

        /// <summary>
        /// Dispatches on standard to the CSI or DSI name table. It returns an empty string both for
        /// an unknown standard and for a code that is not a video packet type, so callers cannot
        /// tell those two cases apart.
        /// </summary>
        public static string VideoCmdString(int cmdCode, int standard)
        {
            if (standard == CmdDefs.CSI_STANDARD)
            {
                return CSIVideoCmdString(cmdCode);
            }
            else if (standard == CmdDefs.DSI_STANDARD)
            {
                return DSIVideoCmdString(cmdCode);
            }
            else
            {
                return "";
            }
        }

        /// <summary>
        /// Dispatches on standard. For CSI and DSI, the helper sets cmdCode to -1 on an unknown
        /// format. For any other standard, the method returns false without touching cmdCode, which
        /// keeps whatever value the caller passed in.
        /// </summary>
        public static bool VideoFormatToCmdCode(int format, int standard, ref int cmdCode)
        {
            if (standard == CmdDefs.CSI_STANDARD)
            {
                return CSIVideoFormatToCmdCode(format, ref cmdCode);
            }
            else if (standard == CmdDefs.DSI_STANDARD)
            {
                return DSIVideoFormatToCmdCode(format, ref cmdCode);
            }
            return false;
        }

        /// <summary>
        /// rawIsBayer is passed only to the CSI path, since DSI formats have no Bayer variants. For
        /// an unknown standard it returns false and leaves format as the caller passed it.
        /// </summary>
        public static bool VideoCmdCodeToFormat(int cmdCode, bool rawIsBayer, int standard, ref int format)
        {
            if (standard == CmdDefs.CSI_STANDARD)
            {
                return CSIVideoCmdCodeToFormat(cmdCode, rawIsBayer, ref format);
            }
            else if (standard == CmdDefs.DSI_STANDARD)
            {
                return DSIVideoCmdCodeToFormat(cmdCode, ref format);
            }
            return false;
        }

        /// <summary>
        /// One-to-one mapping from DSI VideoFormat values to pixel-stream packet codes. An unmapped
        /// format sets cmdCode to -1 and returns false, so the out value is always written on this
        /// path.
        /// </summary>
        public static bool DSIVideoFormatToCmdCode(int format, ref int cmdCode)
        {
            switch (format)
            {
                case (int)VideoFormat.DSI_RGB_565:
                    cmdCode = (int)VideoCmdCode.DSI_RGB_565; break;
                case (int)VideoFormat.DSI_RGB_666P:
                    cmdCode = (int)VideoCmdCode.DSI_RGB_666P; break;
                case (int)VideoFormat.DSI_RGB_666L:
                    cmdCode = (int)VideoCmdCode.DSI_RGB_666L; break;
                case (int)VideoFormat.DSI_RGB_888:
                    cmdCode = (int)VideoCmdCode.DSI_RGB_888; break;
                case (int)VideoFormat.DSI_RGB_101010:
                    cmdCode = (int)VideoCmdCode.DSI_RGB_101010; break;
                case (int)VideoFormat.DSI_RGB_121212:
                    cmdCode = (int)VideoCmdCode.DSI_RGB_121212; break;
                case (int)VideoFormat.DSI_YUV422_20LOOSE:
                    cmdCode = (int)VideoCmdCode.DSI_YUV422_20LOOSE; break;
                case (int)VideoFormat.DSI_YUV422_16:
                    cmdCode = (int)VideoCmdCode.DSI_YUV422_16; break;
                case (int)VideoFormat.DSI_YUV422_24:
                    cmdCode = (int)VideoCmdCode.DSI_YUV422_24; break;
                case (int)VideoFormat.DSI_YUV420_12:
                    cmdCode = (int)VideoCmdCode.DSI_YUV420_12; break;
                case (int)VideoFormat.DSI_DSC:
                    cmdCode = (int)VideoCmdCode.DSI_DSC; break;

                default:
                    cmdCode = -1;
                    return false;
            }
            return true;
        }

        /// <summary>
        /// Inverse of DSIVideoFormatToCmdCode over the same eleven pairs. An unmapped code sets
        /// format to VideoFormat.NONE and returns false.
        /// </summary>
        public static bool DSIVideoCmdCodeToFormat(int cmdCode, ref int format)
        {
            if (cmdCode == (int)VideoCmdCode.DSI_RGB_565)
            {
                format = (int)VideoFormat.DSI_RGB_565;
            }
            else if (cmdCode == (int)VideoCmdCode.DSI_RGB_666P)
            {
                format = (int)VideoFormat.DSI_RGB_666P;
            }
            else if (cmdCode == (int)VideoCmdCode.DSI_RGB_666L)
            {
                format = (int)VideoFormat.DSI_RGB_666L;
            }
            else if (cmdCode == (int)VideoCmdCode.DSI_RGB_888)
            {
                format = (int)VideoFormat.DSI_RGB_888;
            }
            else if (cmdCode == (int)VideoCmdCode.DSI_RGB_101010)
            {
                format = (int)VideoFormat.DSI_RGB_101010;
            }
            else if (cmdCode == (int)VideoCmdCode.DSI_RGB_121212)
            {
                format = (int)VideoFormat.DSI_RGB_121212;
            }
            else if (cmdCode == (int)VideoCmdCode.DSI_YUV422_20LOOSE)
            {
                format = (int)VideoFormat.DSI_YUV422_20LOOSE;
            }
            else if (cmdCode == (int)VideoCmdCode.DSI_YUV422_16)
            {
                format = (int)VideoFormat.DSI_YUV422_16;
            }
            else if (cmdCode == (int)VideoCmdCode.DSI_YUV422_24)
            {
                format = (int)VideoFormat.DSI_YUV422_24;
            }
            else if (cmdCode == (int)VideoCmdCode.DSI_YUV420_12)
            {
                format = (int)VideoFormat.DSI_YUV420_12;
            }
            else if (cmdCode == (int)VideoCmdCode.DSI_DSC)
            {
                format = (int)VideoFormat.DSI_DSC;
            }
            else
            {
                format = (int)VideoFormat.NONE;
                return false;
            }
            return true;
        }

        /// <summary>
        /// Display names for the same eleven DSI video codes. Any other code returns an empty
        /// string.
        /// </summary>
        public static string DSIVideoCmdString(int cmdCode)
        {
            if (cmdCode == (int)VideoCmdCode.DSI_RGB_565)
            {
                return "Packed RGB 565";
            }
            else if (cmdCode == (int)VideoCmdCode.DSI_RGB_666P)
            {
                return "Packed RGB 666";
            }
            else if (cmdCode == (int)VideoCmdCode.DSI_RGB_666L)
            {
                return "Loose RGB 666";
            }
            else if (cmdCode == (int)VideoCmdCode.DSI_RGB_888)
            {
                return "Packed RGB 888";
            }
            else if (cmdCode == (int)VideoCmdCode.DSI_RGB_101010)
            {
                return "Packed RGB 101010";
            }
            else if (cmdCode == (int)VideoCmdCode.DSI_RGB_121212)
            {
                return "Packed RGB 121212";
            }
            else if (cmdCode == (int)VideoCmdCode.DSI_YUV422_20LOOSE)
            {
                return "Loose 20-bit YCbCr 422";
            }
            else if (cmdCode == (int)VideoCmdCode.DSI_YUV422_16)
            {
                return "Packed 16-bit YCbCr 422";
            }
            else if (cmdCode == (int)VideoCmdCode.DSI_YUV422_24)
            {
                return "Packed 24-bit YCbCr 422";
            }
            else if (cmdCode == (int)VideoCmdCode.DSI_YUV420_12)
            {
                return "Packed 12-bit YCbCr 420";
            }
            else if (cmdCode == (int)VideoCmdCode.DSI_DSC)
            {
                return "Compressed DSC";
            }
            else
            {
                return "";
            }
        }

        /// <summary>
        /// Raw codes map to either the Bayer or the plain raw format, depending on rawIsBayer. RGB
        /// and YUV codes ignore the flag. For example, the Raw10 code gives CSI_RAW10_BYR when
        /// rawIsBayer is true and CSI_RAW10 when it is false. An unmapped code sets format to
        /// VideoFormat.NONE and returns false.
        /// </summary>
        public static bool CSIVideoCmdCodeToFormat(int cmdCode, bool rawIsBayer, ref int format)
        {
            switch (cmdCode)
            {
                case (int)VideoCmdCode.CSI_RAW6: format = rawIsBayer ? (int)VideoFormat.CSI_RAW6_BYR : (int)VideoFormat.CSI_RAW6; break;
                case (int)VideoCmdCode.CSI_RAW7: format = rawIsBayer ? (int)VideoFormat.CSI_RAW7_BYR : (int)VideoFormat.CSI_RAW7; break;
                case (int)VideoCmdCode.CSI_RAW8: format = rawIsBayer ? (int)VideoFormat.CSI_RAW8_BYR : (int)VideoFormat.CSI_RAW8; break;
                case (int)VideoCmdCode.CSI_RAW10: format = rawIsBayer ? (int)VideoFormat.CSI_RAW10_BYR : (int)VideoFormat.CSI_RAW10; break;
                case (int)VideoCmdCode.CSI_RAW12: format = rawIsBayer ? (int)VideoFormat.CSI_RAW12_BYR : (int)VideoFormat.CSI_RAW12; break;
                case (int)VideoCmdCode.CSI_RAW14: format = rawIsBayer ? (int)VideoFormat.CSI_RAW14_BYR : (int)VideoFormat.CSI_RAW14; break;
                case (int)VideoCmdCode.CSI_RAW16: format = rawIsBayer ? (int)VideoFormat.CSI_RAW16_BYR : (int)VideoFormat.CSI_RAW16; break;
                case (int)VideoCmdCode.CSI_RAW20: format = rawIsBayer ? (int)VideoFormat.CSI_RAW20_BYR : (int)VideoFormat.CSI_RAW20; break;
                case (int)VideoCmdCode.CSI_RGB444: format = (int)VideoFormat.CSI_RGB444; break;
                case (int)VideoCmdCode.CSI_RGB555: format = (int)VideoFormat.CSI_RGB555; break;
                case (int)VideoCmdCode.CSI_RGB565: format = (int)VideoFormat.CSI_RGB565; break;
                case (int)VideoCmdCode.CSI_RGB666: format = (int)VideoFormat.CSI_RGB666; break;
                case (int)VideoCmdCode.CSI_RGB888: format = (int)VideoFormat.CSI_RGB888; break;
                case (int)VideoCmdCode.CSI_YUV420_8: format = (int)VideoFormat.CSI_YUV420_8; break;
                case (int)VideoCmdCode.CSI_YUV420_10: format = (int)VideoFormat.CSI_YUV420_10; break;
                case (int)VideoCmdCode.CSI_YUV420_8S: format = (int)VideoFormat.CSI_YUV420_8S; break;
                case (int)VideoCmdCode.CSI_YUV420_10S: format = (int)VideoFormat.CSI_YUV420_10S; break;
                case (int)VideoCmdCode.CSI_YUV420_8L: format = (int)VideoFormat.CSI_YUV420_8L; break;
                case (int)VideoCmdCode.CSI_YUV422_8: format = (int)VideoFormat.CSI_YUV422_8; break;
                case (int)VideoCmdCode.CSI_YUV422_10: format = (int)VideoFormat.CSI_YUV422_10; break;
                default:
                    format = (int)VideoFormat.NONE;
                    return false;
            }
            return true;
        }

        /// <summary>
        /// Many-to-one for raw data: a Bayer format and its plain counterpart both produce the same
        /// packet code. A round trip therefore depends on rawIsBayer. CSI_RAW12_BYR becomes the
        /// Raw12 code, which converts back to CSI_RAW12_BYR only if rawIsBayer is true. An unmapped
        /// format sets cmdCode to -1.
        /// </summary>
        public static bool CSIVideoFormatToCmdCode(int format, ref int cmdCode)
        {
            switch (format)
            {
                // Non-bayer
                case (int)VideoFormat.CSI_RAW6: cmdCode = (int)VideoCmdCode.CSI_RAW6; break;
                case (int)VideoFormat.CSI_RAW7: cmdCode = (int)VideoCmdCode.CSI_RAW7; break;
                case (int)VideoFormat.CSI_RAW8: cmdCode = (int)VideoCmdCode.CSI_RAW8; break;
                case (int)VideoFormat.CSI_RAW10: cmdCode = (int)VideoCmdCode.CSI_RAW10; break;
                case (int)VideoFormat.CSI_RAW12: cmdCode = (int)VideoCmdCode.CSI_RAW12; break;
                case (int)VideoFormat.CSI_RAW14: cmdCode = (int)VideoCmdCode.CSI_RAW14; break;
                case (int)VideoFormat.CSI_RAW16: cmdCode = (int)VideoCmdCode.CSI_RAW16; break;
                case (int)VideoFormat.CSI_RAW20: cmdCode = (int)VideoCmdCode.CSI_RAW20; break;

                // Bayer
                case (int)VideoFormat.CSI_RAW6_BYR: cmdCode = (int)VideoCmdCode.CSI_RAW6; break;
                // These repeat the plain raw codes above, because the packet code does not record
                // whether the data is Bayer-patterned.
                case (int)VideoFormat.CSI_RAW7_BYR: cmdCode = (int)VideoCmdCode.CSI_RAW7; break;
                case (int)VideoFormat.CSI_RAW8_BYR: cmdCode = (int)VideoCmdCode.CSI_RAW8; break;
                case (int)VideoFormat.CSI_RAW10_BYR: cmdCode = (int)VideoCmdCode.CSI_RAW10; break;
                case (int)VideoFormat.CSI_RAW12_BYR: cmdCode = (int)VideoCmdCode.CSI_RAW12; break;
                case (int)VideoFormat.CSI_RAW14_BYR: cmdCode = (int)VideoCmdCode.CSI_RAW14; break;
                case (int)VideoFormat.CSI_RAW16_BYR: cmdCode = (int)VideoCmdCode.CSI_RAW16; break;
                case (int)VideoFormat.CSI_RAW20_BYR: cmdCode = (int)VideoCmdCode.CSI_RAW20; break;

                case (int)VideoFormat.CSI_RGB444: cmdCode = (int)VideoCmdCode.CSI_RGB444; break;
                case (int)VideoFormat.CSI_RGB555: cmdCode = (int)VideoCmdCode.CSI_RGB555; break;
                case (int)VideoFormat.CSI_RGB565: cmdCode = (int)VideoCmdCode.CSI_RGB565; break;
                case (int)VideoFormat.CSI_RGB666: cmdCode = (int)VideoCmdCode.CSI_RGB666; break;
                case (int)VideoFormat.CSI_RGB888: cmdCode = (int)VideoCmdCode.CSI_RGB888; break;
                case (int)VideoFormat.CSI_YUV420_8: cmdCode = (int)VideoCmdCode.CSI_YUV420_8; break;
                case (int)VideoFormat.CSI_YUV420_10: cmdCode = (int)VideoCmdCode.CSI_YUV420_10; break;
                case (int)VideoFormat.CSI_YUV420_8S: cmdCode = (int)VideoCmdCode.CSI_YUV420_8S; break;
                case (int)VideoFormat.CSI_YUV420_10S: cmdCode = (int)VideoCmdCode.CSI_YUV420_10S; break;
                case (int)VideoFormat.CSI_YUV420_8L: cmdCode = (int)VideoCmdCode.CSI_YUV420_8L; break;
                case (int)VideoFormat.CSI_YUV422_8: cmdCode = (int)VideoCmdCode.CSI_YUV422_8; break;
                case (int)VideoFormat.CSI_YUV422_10: cmdCode = (int)VideoCmdCode.CSI_YUV422_10; break;

                default:
                    cmdCode = -1;
                    return false;
            }
            return true;
        }

        /// <summary>
        /// Short display names for the CSI video codes. Raw codes have no Bayer variant in their
        /// names, since the code alone cannot tell. Any other code returns an empty string.
        /// </summary>
        public static string CSIVideoCmdString(int cmdCode)
        {
            switch (cmdCode)
            {
                case (int)VideoCmdCode.CSI_RAW6: return "Raw6";
                case (int)VideoCmdCode.CSI_RAW7: return "Raw7";
                case (int)VideoCmdCode.CSI_RAW8: return "Raw8";
                case (int)VideoCmdCode.CSI_RAW10: return "Raw10";
                case (int)VideoCmdCode.CSI_RAW12: return "Raw12";
                case (int)VideoCmdCode.CSI_RAW14: return "Raw14";
                case (int)VideoCmdCode.CSI_RAW16: return "Raw16";
                case (int)VideoCmdCode.CSI_RAW20: return "Raw20";
                case (int)VideoCmdCode.CSI_RGB444: return "RGB 444";
                case (int)VideoCmdCode.CSI_RGB555: return "RGB 555";
                case (int)VideoCmdCode.CSI_RGB565: return "RGB 565";
                case (int)VideoCmdCode.CSI_RGB666: return "RGB 666";
                case (int)VideoCmdCode.CSI_RGB888: return "RGB 888";
                case (int)VideoCmdCode.CSI_YUV420_8: return "YUV 8-bit 420";
                case (int)VideoCmdCode.CSI_YUV420_10: return "YUV 10-bit 420";
                case (int)VideoCmdCode.CSI_YUV420_8S: return "YUV 8-bit 420 (Shifted)";
                case (int)VideoCmdCode.CSI_YUV420_10S: return "YUV 10-bit 420 (Shifted)";
                case (int)VideoCmdCode.CSI_YUV420_8L: return "YUV_8-bit 420 (Legacy)";
                case (int)VideoCmdCode.CSI_YUV422_8: return "YUV 8-bit 422";
                case (int)VideoCmdCode.CSI_YUV422_10: return "YUV 10-bit 422";

                default: return "";
            }
        }


    }
}
