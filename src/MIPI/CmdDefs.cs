/*
 * Defines the MIPI command vocabulary: byte and integer codes for D-PHY, CSI and DSI operations,
 * serializable records for a user-built command (Cmd) and for the definitions that describe its
 * arguments (CmdDef, DCSCmdDef), and a static catalogue of those definitions (CmdDefs). The static
 * constructor of CmdDefs fills three lists the first time the class is touched. One holds CSI
 * entries plus the D-PHY non-packet entries, one holds DSI packet entries, and one holds DCS
 * display commands. Each lookup scans one list by numeric code and returns a fresh copy of the
 * first match, or null, so edits to the result never reach the catalogue. A Cmd keeps references
 * to such definitions together with its own string argument values, optional macro sub-commands
 * and an optional byte payload. DSI.IsDCSCmd tells whether a DSI packet code is one of the DCS
 * packet types and how many parameters follow the DCS command byte.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Runtime.Serialization;

// Namespace MIPI
namespace MIPI
{
    // Global MIPI DPHY constants
    public class DPHY
    {
        /// <summary>
        /// In this file these bytes are only stored in CmdDef.nonPktCmd of the D-PHY entries that
        /// CmdDefs puts in the CSI list. All of those entries share cmdCode DSI.NON_PKT_CMD, so
        /// this byte is the only field that tells them apart.
        /// </summary>
        public const byte HS_START = 0xB8;
        public const byte LPDT_CMD = 0x87;
        public const byte ULPS_CMD = 0x78;
        public const byte RESET_TRIGGER_CMD = 0x46;
        public const byte TRIGGER1_CMD = 0xBA;
        public const byte TRIGGER2_CMD = 0x84;
        public const byte TRIGGER3_CMD = 0x05;
    }

    // Global MIPI CSI Command defines
    public class CSI
    {
        // Synchronization Short Packets
        public const int FRAME_START = 0x00;
        /// <summary>
        /// Short-packet codes here run 0x00 to 0x03; CmdDefs adds eight more short-packet entries
        /// at 0x08 to 0x0F as literal codes, with no named constant in this class.
        /// </summary>
        public const int FRAME_END = 0x01;
        public const int LINE_START = 0x02;
        public const int LINE_END = 0x03;

        // Packet Footer = 2-byte Checkusm
        // Generic Long Packet Data Types
        public const int NULL_PKT = 0x10;
        /// <summary>
        /// CmdDefs gives both of these CSI entries two arguments, slot 1 named WordCount[15:0],
        /// whereas the DSI entries with the same names take a variable count (-1).
        /// </summary>
        public const int BLANKING_PKT = 0x11;

        // Custom Non-Image Data Packet
        public const int LONG_PKT = 0x12;

        // YUV420
        public const int PIXEL_STREAM_YUV420_8 = 0x18;
        public const int PIXEL_STREAM_YUV420_10 = 0x19;
        public const int PIXEL_STREAM_YUV420L_8 = 0x1a;
        public const int PIXEL_STREAM_YUV420S_8 = 0x1c;
        public const int PIXEL_STREAM_YUV420S_10 = 0x1d;

        // YUV422
        public const int PIXEL_STREAM_YUV422_8 = 0x1e;
        public const int PIXEL_STREAM_YUV422_10 = 0x1f;

        // RGB
        public const int PIXEL_STREAM_RGB444 = 0x20;
        public const int PIXEL_STREAM_RGB555 = 0x21;
        public const int PIXEL_STREAM_RGB565 = 0x22;
        public const int PIXEL_STREAM_RGB666 = 0x23;
        public const int PIXEL_STREAM_RGB888 = 0x24;

        // Bayer RAW
        public const int PIXEL_STREAM_RAW6 = 0x28;
        public const int PIXEL_STREAM_RAW7 = 0x29;
        public const int PIXEL_STREAM_RAW8 = 0x2a;
        public const int PIXEL_STREAM_RAW10 = 0x2b;
        public const int PIXEL_STREAM_RAW12 = 0x2c;
        /// <summary>
        /// CmdDefs continues this run with the literal codes 0x2E (Raw16) and 0x2F (Raw20), which
        /// have no constant here, so a new RAW constant must not reuse those two values.
        /// </summary>
        public const int PIXEL_STREAM_RAW14 = 0x2d;

        // User Defined 8-bit data Type
        public const int USER_8BIT_TYPE1 = 0x30;
        /// <summary>
        /// CmdDefs registers each of these four types with argCnt 1, no argument name and enableFn
        /// set.
        /// </summary>
        public const int USER_8BIT_TYPE2 = 0x31;
        public const int USER_8BIT_TYPE3 = 0x32;
        public const int USER_8BIT_TYPE4 = 0x33;
    }   // class CSI

    // Global MIPI DSI Command defines
    public class DSI
    {
        // Synchronization Short Packets
        public const int VSYNC_START = 0x01;
        /// <summary>
        /// The four sync codes share the low nibble 1 and differ only in the high nibble: 0x01,
        /// 0x11, 0x21, 0x31.
        /// </summary>
        public const int VSYNC_END = 0x11;
        public const int HSYNC_START = 0x21;
        public const int HSYNC_END = 0x31;

        /// <summary>
        /// These values are matched against CmdDef.cmdCode in the DSI list. Several entries there
        /// also use a code plus 0x10 or 0x20 for their one- and two-parameter forms, e.g.
        /// GENERIC_SHORT_WRITE 0x03 gives 0x13 and 0x23. Any new constant must avoid those derived
        /// values too, because FindDSICmdDef returns only the first match.
        /// </summary>
        public const int EOT_PKT = 0x08;
        public const int COLOR_MODE_OFF = 0x02;
        public const int COLOR_MODE_ON = 0x12;
        public const int SHUT_DOWN_PERIPHERAL = 0x22;
        public const int TURN_ON_PERIPHERAL = 0x32;
        public const int DCS_SHORT_WRITE = 0x05;
        public const int DCS_LONG_WRITE = 0x39;
        public const int DCS_READ = 0x06;
        public const int SET_MAXIMUM_RETURN_SIZE = 0x37;
        public const int SCRAMBLING_MODE = 0x27;
        public const int NULL_PKT = 0x09;
        public const int BLANKING_PKT = 0x19;
        public const int GENERIC_SHORT_WRITE = 0x03;
        public const int GENERIC_LONG_WRITE = 0x29;
        public const int GENERIC_READ = 0x04;
        public const int DCS_WRITE_MEMORY_START = 0x2C;
        public const int DCS_WRITE_MEMORY_CONTINUE = 0x3C;
        public const int PACKED_PIXEL_STREAM_565 = 0x0E;
        public const int PACKED_PIXEL_STREAM_666 = 0x1E;
        public const int LOOSE_PIXEL_STREAM_666 = 0x2E;
        public const int PACKED_PIXEL_STREAM_888 = 0x3E;

        public const int CUSTOM_DCS_COMMAND = 0xFF;
        /// <summary>
        /// NON_PKT_CMD (0xFE) is the cmdCode of every D-PHY entry in the CSI list, even though it
        /// is declared in this DSI class.
        /// </summary>
        public const int NON_PKT_CMD = 0xFE;

        /// <summary>
        /// Overload for callers that only need the yes/no answer; it hands a throwaway local to the
        /// ref overload and ignores the count written into it.
        /// </summary>
        public static bool IsDCSCmd(int cmdCode)
        {
            int dummy = 0;

            return IsDCSCmd(cmdCode ,ref dummy);
        }
        /// <summary>
        /// Recognizes exactly four codes: 0x05 gives 0 parameters, 0x15 (DCS_SHORT_WRITE + 0x10)
        /// gives 1, 0x06 gives 0, and 0x39 gives -1 for a variable count. Each count is one lower
        /// than the argCnt of the matching CmdDef entry, whose argument 0 is named "DCS Cmd". For
        /// example, 0x15 yields 1 here while "DCS Short Write1" has argCnt 2.
        /// </summary>
        public static bool IsDCSCmd( int cmdCode, ref int paramCnt )
        {
            if (cmdCode == DCS_SHORT_WRITE)
            {
                paramCnt = 0;
                return true;
            }
            else if (cmdCode == (DCS_SHORT_WRITE + 0x10))
            {
                paramCnt = 1;
                return true;
            }
            else if (cmdCode == DCS_READ)
            {
                paramCnt = 0;
                return true;
            }
            else if (cmdCode == DCS_LONG_WRITE)
            {
                // -1 is the same marker the catalogue uses in argCnt for variable-length entries.
                // Callers must treat it as "no fixed count", never as a size or an array index.
                paramCnt = -1;
                return true;
            }
            // Every other code lands here, including the generic short writes 0x03, 0x13 and 0x23
            // and the generic reads. In that case paramCnt is left exactly as the caller passed
            // it, not reset to zero.
            return false;
        }

    }   // class DSI

    /////////////////////////////////////////////////////
    //
    // Serializable commands
    //
    ////////////////////////////////////////////////////
    [Serializable()]
    public class Cmd
    {
        // Constant with maximum number of command arguments
        public const int MAX_ARGS = 10;

        // Command definitions
        public CmdDef cmdDef;
        /// <summary>
        /// Both definitions are held by reference. The Find methods return copies, so a Cmd filled
        /// from them owns private definition objects, but the copy constructor below shares these
        /// objects with its source.
        /// </summary>
        public DCSCmdDef dcsCmdDef;

        // Command parameter - either Display Command Code or VC Vsync/Hsync Command or Reset Trigger
        public string name;

        // Flag if serial bus turnaround is used
        public bool BTA;

        /// <summary>
        /// Defaults to null, unlike the argVals slots which start as "", so a test for "no file"
        /// has to compare with null.
        /// </summary>
        public string fileName = null;

        // List of argument values
        // Undefined arguments initialized to null string
        public string[] argVals = new string[MAX_ARGS];

        // Support for macro commands - commands that represent a series of commands.
        [OptionalField(VersionAdded = 2)]
        public List<Cmd> macroList;

        /// <summary>
        /// When the serializer reads data written before one of these OptionalField members
        /// existed, that member keeps its type default: macroList and payload stay null and DTMode
        /// stays 0. Code reading them therefore has to cope with null lists and arrays.
        /// </summary>
        [OptionalField(VersionAdded = 3)]
        public int DTMode;

        // Support for user defined payload for custom commands
        [OptionalField(VersionAdded = 4)]
        public byte[] payload;

        /// <summary>
        /// Anything that turns a Cmd into text shows its name; it returns null if name was never
        /// assigned.
        /// </summary>
        public override String ToString()
        {
            return name;
        }

        /// <summary>
        /// The three DT_ values are 0, 1 and 2. A new Cmd, or one read from data that lacks DTMode,
        /// has DTMode 0, which equals DT_DEFAULT.
        /// </summary>
        public const Int32 DT_DEFAULT = 0;
        public const Int32 DT_LP = 1;
        public const Int32 DT_HS = 2;

        // Default constructor
        public Cmd()
        {
            // Default Constructor - Initialize undefined arguments to null strings
            for (int i = 0; i < MAX_ARGS; i++)
            {
                // After this loop every one of the 10 slots holds "" rather than null. That is
                // more slots than the 6 argument names a CmdDef or DCSCmdDef can describe, so a
                // Cmd can store values beyond the named arguments.
                argVals[i] = "";
            }
        }

        // Copy constructor
        public Cmd(Cmd src)
        {
            // Copy the simple types
            name = src.name;
            // These two fields are copied as references, so the new Cmd and src point at the same
            // definition objects, and a change made through one is seen through the other.
            cmdDef = src.cmdDef;
            dcsCmdDef = src.dcsCmdDef;
            BTA = src.BTA;
            DTMode = src.DTMode;
            fileName = src.fileName;

            // Copy the Argument values
            for (int i = 0; i < MAX_ARGS; i++)
            {
                // This constructor does not chain to the default one. argVals still exists through
                // its field initializer, and every slot is overwritten from src. A null src throws
                // NullReferenceException, and a src.argVals shorter than MAX_ARGS (10) throws
                // IndexOutOfRangeException.
                argVals[i] = src.argVals[i];
            }

            // Copy the macro list
            if (src.macroList != null)
            {
                // The list itself is new, so adding or removing sub-commands on the copy leaves
                // src alone. Its elements are the same Cmd objects, though, so editing a
                // sub-command affects both. A null macroList stays null.
                macroList = new List<Cmd>(src.macroList);
            }

            // Copy the payload
            if (src.payload != null)
            {
                // Unlike the macro list, the payload is duplicated byte for byte into a new array,
                // so the copy's bytes can be changed independently. A null payload stays null.
                payload = new byte[src.payload.Length];
                src.payload.CopyTo(payload, 0);
            }
        }
    }   // Cmd

    /////////////////////////////////////////////////////
    //
    // Serializable command defs
    //
    ////////////////////////////////////////////////////
    [Serializable()]
    public class CmdDef
    {
        // Constant with maximum number of command arguments
        public const int MAX_ARGS = 6;

        // Display Command defs
        public string name;
        /// <summary>
        /// cmdCode is the only key FindCSICmdDef and FindDSICmdDef compare; nonPktCmd, name and the
        /// argument fields play no part in lookup.
        /// </summary>
        public int cmdCode;
        /// <summary>
        /// In the catalogue, fixed entries use 0, 1 or 2, and variable-length DSI entries use -1.
        /// </summary>
        public int argCnt = 1;
        /// <summary>
        /// Unused slots hold "" (set by Init), not null as in DCSCmdDef. Several CSI entries have
        /// argCnt 2 but name only slot 1, leaving slot 0 as "".
        /// </summary>
        public string[] argNames = new string[MAX_ARGS];
        /// <summary>
        /// Only the D-PHY entries set this, to one of the DPHY bytes; every other entry keeps 0.
        /// </summary>
        public int nonPktCmd;
        /// <summary>
        /// Set true on the CSI long-packet, pixel-stream and user-defined entries; all DSI entries
        /// and the remaining CSI entries leave it false.
        /// </summary>
        public Boolean enableFn;

        // Constructors
        public CmdDef()
        {
            // Init sets argCnt to 0 and fills every argName with "", so a fresh definition has no
            // arguments until the table code assigns them.
            Init();
        }

        // Constructor for non-packet commands
        public CmdDef(Boolean nonPkt)
        {
            // Initializes exactly as the parameterless constructor does. The catalogue uses this
            // overload for the D-PHY entries and assigns cmdCode and nonPktCmd afterwards.
            Init();
        }

        // Copy constructor
        public CmdDef(CmdDef src)
        {
            // A null source gives a blank definition (argCnt 0, names "", name null, cmdCode 0)
            // instead of throwing.
            if (src == null)
            {
                Init();
            }
            else
            {
                name = src.name;
                cmdCode = src.cmdCode;
                enableFn = src.enableFn;
                nonPktCmd = src.nonPktCmd;
                argCnt = src.argCnt;
                // The names go into this object's own 6-slot array, so renaming an argument on the
                // copy leaves the catalogue entry unchanged. src.argNames must hold at least
                // MAX_ARGS entries.
                for (int i = 0; i < MAX_ARGS; i++)
                {
                    argNames[i] = src.argNames[i];
                }
            }
        }

        // Initialize all of the arguments to null.
        public void Init()
        {
            // Init resets only argCnt and argNames. name, cmdCode, nonPktCmd and enableFn keep
            // whatever values they already had, so calling it on a filled definition does not
            // blank it fully.
            argCnt = 0;
            for (int i = 0; i < MAX_ARGS; i++)
            {
                argNames[i] = "";
            }
        }

        /// <summary>
        /// Text conversion shows the definition's name, or null if none was set.
        /// </summary>
        public override String ToString()
        {
            return name;
        }
    }   // CmdDef

    // DCS Command definitions
    [Serializable()]
    public class DCSCmdDef
    {
        /// <summary>
        /// Six is a hard limit: "Set Scroll Area" already fills all six slots, and a definition
        /// needing a seventh name would throw IndexOutOfRangeException on assignment.
        /// </summary>
        public const int MAX_ARGS = 6;

        public string name;
        /// <summary>
        /// The DCS command byte that FindDCSCmdDef compares; every catalogue entry has a different
        /// value.
        /// </summary>
        public int DCSCmd;
        public int modeMask;

        // DC only command defs
        public int argCnt;
        // Unused initialized to null
        public string[] argNames = new string[MAX_ARGS];

        public DCSCmdDef()
        {
            // Initialize parameter names to null - unused parameters
            for (int i = 0; i < MAX_ARGS; i++)
            {
                // Unused names are null here, unlike CmdDef's "", so code reading
                // DCSCmdDef.argNames must check for null before using a name. Entries with argCnt
                // 0 have all six slots null.
                argNames[i] = null;
            }
        }

        // Copy Constructor
        public DCSCmdDef( DCSCmdDef src )
        {
            // There is no null check: a null src throws NullReferenceException. FindDCSCmdDef only
            // ever passes entries taken from the list.
            name = src.name;
            DCSCmd = src.DCSCmd;
            modeMask = src.modeMask;
            argCnt = src.argCnt;
            // The names are copied into this object's own array, so later changes to either
            // definition's names stay separate.
            for (int i = 0; i < MAX_ARGS; i++)
            {
                argNames[i] = src.argNames[i];
            }
        }
        // Overload for ToString
        public override String ToString()
        {
            // Text conversion shows the DCS command's name.
            return name;
        }
    }   // DCSCmdDef

    /// <summary>
    /// Holds the three definition tables as static lists, filled once by the static constructor
    /// below. The lists are public fields, so anything that adds to or reorders them changes what
    /// every later lookup sees.
    /// </summary>
    public class CmdDefs
    {
        // Definition of new commands, change the commands and command parameter names, assign code numbers
        public static List<CmdDef> m_CSICmdDefList;
        /// <summary>
        /// The DSI list holds packet-level definitions. The CSI list holds the CSI data types plus
        /// the D-PHY non-packet entries.
        /// </summary>
        public static List<CmdDef> m_DSICmdDefList;

        // Populate the command descriptors
        public static List<DCSCmdDef> m_DCSCmdDefList;

        // Find a CmdDef from the command code, return NULL for invalid commands
        public static CmdDef FindCSICmdDef(int cmdCode)
        {
            // A linear scan in insertion order that returns a copy of the first entry whose
            // cmdCode matches, or null. Because all six D-PHY entries share 0xFE, a lookup of 0xFE
            // always yields "Enter ULPS".
            foreach (CmdDef cmdDef in m_CSICmdDefList )
            {
                if (cmdCode == cmdDef.cmdCode)
                {
                    return new CmdDef(cmdDef);
                }
            }

            // Command not found, return NULL
            return null;
        }

        // Find a CmdDef from the command code, return NULL for invalid commands
        public static CmdDef FindDSICmdDef(int cmdCode)
        {
            // Same linear first-match scan over the DSI list. Every DSI code is distinct,
            // including the derived +0x10 and +0x20 codes, so at most one entry can match. Unknown
            // codes give null, which callers must check.
            foreach (CmdDef cmdDef in m_DSICmdDefList)
            {
                if (cmdCode == cmdDef.cmdCode)
                {
                    return new CmdDef(cmdDef);
                }
            }
            // Command not found, return NULL
            return null;
        }

        // Find the longest display command def for formatting
        public static int GetMaxDSICmdDefNameLen()
        {
            // Starting at 0 means empty lists give 0. The CSI list is not included. With the
            // current tables the result is 23, from "Set Max Return Pkt Size"; the longest DCS
            // names, such as "Get Diagnostic Result", have 21 characters. A null name in either
            // list would throw.
            int maxLen = 0;

            foreach (CmdDef cmdDef in m_DSICmdDefList)
            {
                if (cmdDef.name.Length > maxLen)
                {
                    maxLen = cmdDef.name.Length;
                }
            }
            // Check DCS command length
            foreach (DCSCmdDef dcsCmdDef in m_DCSCmdDefList)
            {
                // DCS names are measured too, so one width fits both DSI packet names and DCS
                // command names.
                if (dcsCmdDef.name.Length > maxLen)
                {
                    maxLen = dcsCmdDef.name.Length;
                }
            }
            return maxLen;
        }

        // Find a DCSCmdDef from the command code, return NULL for invalid commands
        public static DCSCmdDef FindDCSCmdDef(int dcsCmd)
        {
            // DCSCmd 0x00 is a real entry ("NOP"), so 0 cannot serve as a not-found marker; null
            // is the only failure result. The match is returned as a copy.
            foreach (DCSCmdDef dcsCmdDef in m_DCSCmdDefList)
            {
                if (dcsCmd == dcsCmdDef.DCSCmd)
                {
                    return new DCSCmdDef(dcsCmdDef);
                }
            }
            // Command not found, return NULL
            return null;
        }

        // Constructor - Populate CmdDef Table
        static CmdDefs()
        {

            // Generic MIPI Command Descriptors
            m_CSICmdDefList = new List<CmdDef>();
            // The runtime runs this static constructor once, before the first use of any CmdDefs
            // member, so the Find methods never see unfilled lists. The order of the Add calls
            // becomes list order, which decides first-match results and the order anything
            // iterating the lists sees.
            m_DSICmdDefList = new List<CmdDef>();

            m_DCSCmdDefList = new List<DCSCmdDef>();
            m_CSICmdDefList.Clear();

            // DPHY Commands
            CmdDef cmdDef = new CmdDef(true);
            // Each D-PHY entry is built the same way: cmdCode is the shared NON_PKT_CMD, and the
            // distinguishing DPHY byte goes into nonPktCmd. These five entries take no arguments,
            // because the constructor left argCnt at 0.
            cmdDef.name = "Enter ULPS";
            cmdDef.cmdCode = MIPI.DSI.NON_PKT_CMD;
            cmdDef.nonPktCmd = MIPI.DPHY.ULPS_CMD;
            m_CSICmdDefList.Add(cmdDef);

            cmdDef = new CmdDef(true);
            cmdDef.name = "Reset Trigger";
            cmdDef.cmdCode = MIPI.DSI.NON_PKT_CMD;
            cmdDef.nonPktCmd = MIPI.DPHY.RESET_TRIGGER_CMD;
            m_CSICmdDefList.Add(cmdDef);

            cmdDef = new CmdDef(true);
            cmdDef.name = "Trigger 1";
            cmdDef.cmdCode = MIPI.DSI.NON_PKT_CMD;
            cmdDef.nonPktCmd = MIPI.DPHY.TRIGGER1_CMD;
            m_CSICmdDefList.Add(cmdDef);

            cmdDef = new CmdDef(true);
            cmdDef.name = "Trigger 2";
            cmdDef.cmdCode = MIPI.DSI.NON_PKT_CMD;
            cmdDef.nonPktCmd = MIPI.DPHY.TRIGGER2_CMD;
            m_CSICmdDefList.Add(cmdDef);

            cmdDef = new CmdDef(true);
            cmdDef.name = "Trigger 3";
            cmdDef.cmdCode = MIPI.DSI.NON_PKT_CMD;
            cmdDef.nonPktCmd = MIPI.DPHY.TRIGGER3_CMD;
            m_CSICmdDefList.Add(cmdDef);

            cmdDef = new CmdDef(true);
            cmdDef.name = "LPDT";
            cmdDef.cmdCode = MIPI.DSI.NON_PKT_CMD;
            cmdDef.nonPktCmd = MIPI.DPHY.LPDT_CMD;
            // LPDT is the only D-PHY entry with an argument: one value whose bit range [7:0] marks
            // it as a single byte.
            cmdDef.argCnt = 1;
            cmdDef.argNames[0] = "CmdByte[7:0]";
            m_CSICmdDefList.Add(cmdDef);
        
           // CSI Command Descriptors
            // Synchronization Short Packets
            cmdDef = new CmdDef();
            // The frame and line entries declare two arguments but name only slot 1; slot 0 keeps
            // the "" set by Init. The [15:0] range marks a 16-bit value.
            cmdDef.name = "Frame Start";
            cmdDef.cmdCode = MIPI.CSI.FRAME_START;
            cmdDef.argCnt = 2;
            cmdDef.argNames[1] = "FrameNum[15:0]";
            m_CSICmdDefList.Add(cmdDef);

            cmdDef = new CmdDef();
            cmdDef.name = "Frame End";
            cmdDef.cmdCode = MIPI.CSI.FRAME_END;
            cmdDef.argCnt = 2;
            cmdDef.argNames[1] = "FrameNum[15:0]";
            m_CSICmdDefList.Add(cmdDef);

            cmdDef = new CmdDef();
            cmdDef.name = "Line Start";
            cmdDef.cmdCode = MIPI.CSI.LINE_START;
            cmdDef.argCnt = 2;
            cmdDef.argNames[1] = "LineNum[15:0]";
            m_CSICmdDefList.Add(cmdDef);

            cmdDef = new CmdDef();
            cmdDef.name = "Line End";
            cmdDef.cmdCode = MIPI.CSI.LINE_END;
            cmdDef.argCnt = 2;
            cmdDef.argNames[1] = "LineNum[15:0]";
            m_CSICmdDefList.Add(cmdDef);

            cmdDef = new CmdDef();
            cmdDef.name = "Generic Short Pkt1";
            // The eight generic short-packet entries use the literal codes 0x08 through 0x0F in
            // sequence, each with a 16-bit value in slot 1.
            cmdDef.cmdCode = 0x08;
            cmdDef.argCnt = 2;
            cmdDef.argNames[1] = "Value[15:0]";
            m_CSICmdDefList.Add(cmdDef);

            cmdDef = new CmdDef();
            cmdDef.name = "Generic Short Pkt2";
            cmdDef.cmdCode = 0x09;
            cmdDef.argCnt = 2;
            cmdDef.argNames[1] = "Value[15:0]";
            m_CSICmdDefList.Add(cmdDef);

            cmdDef = new CmdDef();
            cmdDef.name = "Generic Short Pkt3";
            cmdDef.cmdCode = 0x0A;
            cmdDef.argCnt = 2;
            cmdDef.argNames[1] = "Value[15:0]";
            m_CSICmdDefList.Add(cmdDef);

            cmdDef = new CmdDef();
            cmdDef.name = "Generic Short Pkt4";
            cmdDef.cmdCode = 0x0B;
            cmdDef.argCnt = 2;
            cmdDef.argNames[1] = "Value[15:0]";
            m_CSICmdDefList.Add(cmdDef);

            cmdDef = new CmdDef();
            cmdDef.name = "Generic Short Pkt5";
            cmdDef.cmdCode = 0x0C;
            cmdDef.argCnt = 2;
            cmdDef.argNames[1] = "Value[15:0]";
            m_CSICmdDefList.Add(cmdDef);

            cmdDef = new CmdDef();
            cmdDef.name = "Generic Short Pkt6";
            cmdDef.cmdCode = 0x0D;
            cmdDef.argCnt = 2;
            cmdDef.argNames[1] = "Value[15:0]";
            m_CSICmdDefList.Add(cmdDef);

            cmdDef = new CmdDef();
            cmdDef.name = "Generic Short Pkt7";
            cmdDef.cmdCode = 0x0E;
            cmdDef.argCnt = 2;
            cmdDef.argNames[1] = "Value[15:0]";
            m_CSICmdDefList.Add(cmdDef);

            cmdDef = new CmdDef();
            cmdDef.name = "Generic Short Pkt8";
            cmdDef.cmdCode = 0x0F;
            cmdDef.argCnt = 2;
            cmdDef.argNames[1] = "Value[15:0]";
            m_CSICmdDefList.Add(cmdDef);

            // Generic Long Data Packet
            cmdDef = new CmdDef();
            cmdDef.name = "Null Packet";
            cmdDef.cmdCode = MIPI.CSI.NULL_PKT;
            cmdDef.argCnt = 2;
            cmdDef.argNames[1] = "WordCount[15:0]";
            m_CSICmdDefList.Add(cmdDef);

            cmdDef = new CmdDef();
            cmdDef.name = "Blanking Packet";
            cmdDef.cmdCode = MIPI.CSI.BLANKING_PKT;
            cmdDef.argCnt = 2;
            cmdDef.argNames[1] = "WordCount[15:0]";
            m_CSICmdDefList.Add(cmdDef);

            cmdDef = new CmdDef();
            cmdDef.name = "Long Packet (Non-Image Data)";
            cmdDef.cmdCode = MIPI.CSI.LONG_PKT;
            // One argument with no name, and enableFn set; unlike the pixel streams, there is no
            // FrameCount.
            cmdDef.enableFn = true;
            cmdDef.argCnt = 1;

            m_CSICmdDefList.Add(cmdDef);

            // YUV420 Pixel Streams...
            cmdDef = new CmdDef();
            // Each pixel-stream entry follows the same shape: enableFn true, argCnt 2, and a
            // FrameCount name in slot 1 only.
            cmdDef.name = "Legacy YUV420 8-bit (Non-Interlaced)";
            cmdDef.cmdCode = MIPI.CSI.PIXEL_STREAM_YUV420L_8;
            cmdDef.enableFn = true;
            cmdDef.argCnt = 2;
            cmdDef.argNames[1] = "FrameCount";
            m_CSICmdDefList.Add(cmdDef);

// YUV422...
            cmdDef = new CmdDef();
            cmdDef.name = "YUV422 8-bit (Non-Interlaced)";
            cmdDef.cmdCode = MIPI.CSI.PIXEL_STREAM_YUV422_8;
            cmdDef.enableFn = true;
            cmdDef.argCnt = 2;
            cmdDef.argNames[1] = "FrameCount";
            m_CSICmdDefList.Add(cmdDef);

            cmdDef = new CmdDef();
            cmdDef.name = "YUV422 10-bit (Non-Interlaced)";
            cmdDef.cmdCode = MIPI.CSI.PIXEL_STREAM_YUV422_10;
            cmdDef.enableFn = true;
            cmdDef.argCnt = 2;
            cmdDef.argNames[1] = "FrameCount";
            m_CSICmdDefList.Add(cmdDef);

            // RGB Video Data Packets
            cmdDef = new CmdDef();
            cmdDef.name = "RGB444";
            cmdDef.cmdCode = MIPI.CSI.PIXEL_STREAM_RGB444;
            cmdDef.enableFn = true;
            cmdDef.argCnt = 2;
            cmdDef.argNames[1] = "FrameCount";
            m_CSICmdDefList.Add(cmdDef);

            cmdDef = new CmdDef();
            cmdDef.name = "RGB555";
            cmdDef.cmdCode = MIPI.CSI.PIXEL_STREAM_RGB555;
            cmdDef.enableFn = true;
            cmdDef.argCnt = 2;
            cmdDef.argNames[1] = "FrameCount";
            m_CSICmdDefList.Add(cmdDef);

            cmdDef = new CmdDef();
            cmdDef.name = "RGB565";
            cmdDef.cmdCode = MIPI.CSI.PIXEL_STREAM_RGB565;
            cmdDef.enableFn = true;
            cmdDef.argCnt = 2;
            cmdDef.argNames[1] = "FrameCount";
            m_CSICmdDefList.Add(cmdDef);

            cmdDef = new CmdDef();
            cmdDef.name = "RGB666";
            cmdDef.cmdCode = MIPI.CSI.PIXEL_STREAM_RGB666;
            cmdDef.enableFn = true;
            cmdDef.argCnt = 2;
            cmdDef.argNames[1] = "FrameCount";
            m_CSICmdDefList.Add(cmdDef);

            cmdDef = new CmdDef();
            cmdDef.name = "RGB888";
            cmdDef.cmdCode = MIPI.CSI.PIXEL_STREAM_RGB888;
            cmdDef.enableFn = true;
            cmdDef.argCnt = 2;
            cmdDef.argNames[1] = "FrameCount";
            m_CSICmdDefList.Add(cmdDef);

            // Generic Video (aka RAW) Data packets
            cmdDef = new CmdDef();
            cmdDef.name = "Raw6";
            cmdDef.cmdCode = MIPI.CSI.PIXEL_STREAM_RAW6;
            cmdDef.enableFn = true;
            cmdDef.argCnt = 2;
            cmdDef.argNames[1] = "FrameCount";
            m_CSICmdDefList.Add(cmdDef);

            cmdDef = new CmdDef();
            cmdDef.name = "Raw7";
            cmdDef.cmdCode = MIPI.CSI.PIXEL_STREAM_RAW7;
            cmdDef.enableFn = true;
            cmdDef.argCnt = 2;
            cmdDef.argNames[1] = "FrameCount";
            m_CSICmdDefList.Add(cmdDef);

            cmdDef = new CmdDef();
            cmdDef.name = "Raw8";
            cmdDef.cmdCode = MIPI.CSI.PIXEL_STREAM_RAW8;
            cmdDef.enableFn = true;
            cmdDef.argCnt = 2;
            cmdDef.argNames[1] = "FrameCount";
            m_CSICmdDefList.Add(cmdDef);

            cmdDef = new CmdDef();
            cmdDef.name = "Raw10";
            cmdDef.cmdCode = MIPI.CSI.PIXEL_STREAM_RAW10;
            cmdDef.enableFn = true;
            cmdDef.argCnt = 2;
            cmdDef.argNames[1] = "FrameCount";
            m_CSICmdDefList.Add(cmdDef);

            cmdDef = new CmdDef();
            cmdDef.name = "Raw12";
            cmdDef.cmdCode = MIPI.CSI.PIXEL_STREAM_RAW12;
            cmdDef.enableFn = true;
            cmdDef.argCnt = 2;
            cmdDef.argNames[1] = "FrameCount";
            m_CSICmdDefList.Add(cmdDef);

            cmdDef = new CmdDef();
            cmdDef.name = "Raw14";
            cmdDef.cmdCode = MIPI.CSI.PIXEL_STREAM_RAW14;
            cmdDef.enableFn = true;
            cmdDef.argCnt = 2;
            cmdDef.argNames[1] = "FrameCount";
            m_CSICmdDefList.Add(cmdDef);
            
            cmdDef = new CmdDef();
            cmdDef.name = "Raw16";
            // Raw16 and Raw20 use the literal codes 0x2E and 0x2F because the CSI class has no
            // constants for them.
            cmdDef.cmdCode = 0x2E;
            cmdDef.enableFn = true;
            cmdDef.argCnt = 2;
            cmdDef.argNames[1] = "FrameCount";
            m_CSICmdDefList.Add(cmdDef);
            
            cmdDef = new CmdDef();
            cmdDef.name = "Raw20";
            cmdDef.cmdCode = 0x2F;
            cmdDef.enableFn = true;
            cmdDef.argCnt = 2;
            cmdDef.argNames[1] = "FrameCount";
            m_CSICmdDefList.Add(cmdDef);
            
            // User Defined Data Types
            cmdDef = new CmdDef();
            // The user-defined types mirror the long packet: one unnamed argument, with enableFn
            // set.
            cmdDef.name = "User 8-bit Type 1";
            cmdDef.cmdCode = MIPI.CSI.USER_8BIT_TYPE1;
            cmdDef.enableFn = true;
            cmdDef.argCnt = 1;
            m_CSICmdDefList.Add(cmdDef);

            cmdDef = new CmdDef();
            cmdDef.name = "User 8-bit Type 2";
            cmdDef.cmdCode = MIPI.CSI.USER_8BIT_TYPE2;
            cmdDef.enableFn = true;
            cmdDef.argCnt = 1;
            m_CSICmdDefList.Add(cmdDef);

            cmdDef = new CmdDef();
            cmdDef.name = "User 8-bit Type 3";
            cmdDef.cmdCode = MIPI.CSI.USER_8BIT_TYPE3;
            cmdDef.enableFn = true;
            cmdDef.argCnt = 1;
            m_CSICmdDefList.Add(cmdDef);

            cmdDef = new CmdDef();
            cmdDef.name = "User 8-bit Type 4";
            cmdDef.cmdCode = MIPI.CSI.USER_8BIT_TYPE4;
            cmdDef.enableFn = true;
            cmdDef.argCnt = 1;
            m_CSICmdDefList.Add(cmdDef);

            /////////////////////////////////////////////
            //
            // Command Descriptors
            // Populate the command list:
            //
            ////////////////////////////////////////////
            m_DSICmdDefList.Clear();

            ////////////////////////////////////////////
            //
            // Synchronization Command groups
            //
            ////////////////////////////////////////////////
            cmdDef = new CmdDef();
            // The DSI sync, EOT and color-mode entries all take no arguments; the explicit 0
            // repeats what Init already set.
            cmdDef.name = "VSync Start";
            cmdDef.cmdCode = MIPI.DSI.VSYNC_START;
            cmdDef.argCnt = 0;      // No parameters
            m_DSICmdDefList.Add(cmdDef);

            cmdDef = new CmdDef();
            cmdDef.name = "VSync End";
            cmdDef.cmdCode = MIPI.DSI.VSYNC_END;
            cmdDef.argCnt = 0;      // No parameters
            m_DSICmdDefList.Add(cmdDef);

            cmdDef = new CmdDef();
            cmdDef.name = "HSync Start";
            cmdDef.cmdCode = MIPI.DSI.HSYNC_START;
            cmdDef.argCnt = 0;      // No parameters
            m_DSICmdDefList.Add(cmdDef);

            cmdDef = new CmdDef();
            cmdDef.name = "HSync End";
            cmdDef.cmdCode = MIPI.DSI.HSYNC_END;
            cmdDef.argCnt = 0;      // No parameters
            m_DSICmdDefList.Add(cmdDef);

            // EOT Packet
            cmdDef = new CmdDef();
            cmdDef.name = "EOT Packet";
            cmdDef.cmdCode = MIPI.DSI.EOT_PKT;
            cmdDef.argCnt = 0;      // No parameters
            m_DSICmdDefList.Add(cmdDef);

            // Color Mode Off
            cmdDef = new CmdDef();
            cmdDef.name = "Color Mode Off";
            cmdDef.cmdCode = MIPI.DSI.COLOR_MODE_OFF;
            cmdDef.argCnt = 0;      // No parameters
            m_DSICmdDefList.Add(cmdDef);

            // Color Mode On
            cmdDef = new CmdDef();
            cmdDef.name = "Color Mode On";
            cmdDef.cmdCode = MIPI.DSI.COLOR_MODE_ON;
            cmdDef.argCnt = 0;      // No parameters
            m_DSICmdDefList.Add(cmdDef);

            // Shut Down Peripheral
            cmdDef = new CmdDef();
            // argCnt is not assigned for this entry or the next, so both keep the 0 from Init, the
            // same as the explicit zeros above.
            cmdDef.name = "Shut Down Peripheral";
            cmdDef.cmdCode = MIPI.DSI.SHUT_DOWN_PERIPHERAL;
            m_DSICmdDefList.Add(cmdDef);

            // Turn On Peripheral
            cmdDef = new CmdDef();
            cmdDef.name = "Turn On Peripheral";
            cmdDef.cmdCode = MIPI.DSI.TURN_ON_PERIPHERAL;
            m_DSICmdDefList.Add(cmdDef);


            //////////////////////////////////////////////
            //
            // Generic Short/Long Write and read commands
            //
            /////////////////////////////////////////////
            cmdDef = new CmdDef();
            // The generic short-write and read families encode their parameter count in the high
            // nibble: code + 0x10 * argCnt. That gives 0x03, 0x13 and 0x23 for writes and 0x04,
            // 0x14 and 0x24 for reads.
            cmdDef.name = "Generic Short Write0";
            cmdDef.cmdCode = MIPI.DSI.GENERIC_SHORT_WRITE;
            cmdDef.argCnt = 0;      // No parameters.
            m_DSICmdDefList.Add(cmdDef);

            cmdDef = new CmdDef();
            cmdDef.name = "Generic Short Write1";
            cmdDef.cmdCode = MIPI.DSI.GENERIC_SHORT_WRITE + 0x10;
            cmdDef.argCnt = 1;
            cmdDef.argNames[0] = "Parameter 1";
            m_DSICmdDefList.Add(cmdDef);

            cmdDef = new CmdDef();
            cmdDef.name = "Generic Short Write2";
            cmdDef.cmdCode = MIPI.DSI.GENERIC_SHORT_WRITE + 0x20;
            cmdDef.argCnt = 2;
            cmdDef.argNames[0] = "Parameter 1";
            cmdDef.argNames[1] = "Parameter 2";
            m_DSICmdDefList.Add(cmdDef);

            cmdDef = new CmdDef();
            cmdDef.name = "Generic Read0";
            cmdDef.cmdCode = MIPI.DSI.GENERIC_READ;
            cmdDef.argCnt = 0;      // No parameters.
            m_DSICmdDefList.Add(cmdDef);

            cmdDef = new CmdDef();
            cmdDef.name = "Generic Read1";
            cmdDef.cmdCode = MIPI.DSI.GENERIC_READ + 0x10;
            cmdDef.argCnt = 1;
            cmdDef.argNames[0] = "Parameter 1";
            m_DSICmdDefList.Add(cmdDef);

            cmdDef = new CmdDef();
            cmdDef.name = "Generic Read2";
            cmdDef.cmdCode = MIPI.DSI.GENERIC_READ + 0x20;
            cmdDef.argCnt = 2;
            cmdDef.argNames[0] = "Parameter 1";
            cmdDef.argNames[1] = "Parameter 2";
            m_DSICmdDefList.Add(cmdDef);


            //////////////////////////////////////////////
            //
            // DCS Commands...
            //
            /////////////////////////////////////////////

            // Standard DCS Short write and read
            cmdDef = new CmdDef();
            // The DCS short forms put the DCS command byte in argument 0, so argCnt is one more
            // than the parameter count IsDCSCmd reports for the same code (0x05 gives 1 against 0,
            // 0x15 gives 2 against 1).
            cmdDef.name = "DCS Short Write0";
            cmdDef.cmdCode = MIPI.DSI.DCS_SHORT_WRITE;
            cmdDef.argCnt = 1;
            cmdDef.argNames[0] = "DCS Cmd";
            m_DSICmdDefList.Add(cmdDef);

            cmdDef = new CmdDef();
            cmdDef.name = "DCS Short Write1";
            cmdDef.cmdCode = MIPI.DSI.DCS_SHORT_WRITE + 0x10;
            cmdDef.argCnt = 2;
            cmdDef.argNames[0] = "DCS Cmd";
            cmdDef.argNames[1] = "Parameter 1";
            m_DSICmdDefList.Add(cmdDef);

            cmdDef = new CmdDef();
            cmdDef.name = "DCS Read";
            cmdDef.cmdCode = MIPI.DSI.DCS_READ;
            cmdDef.argCnt = 1;
            cmdDef.argNames[0] = "DCS Cmd";
            m_DSICmdDefList.Add(cmdDef);

            cmdDef = new CmdDef();
            cmdDef.name = "DCS Long Write";
            cmdDef.cmdCode = MIPI.DSI.DCS_LONG_WRITE;
            // -1 marks a variable argument count, matching IsDCSCmd's -1 for 0x39; no argument
            // names are set.
            cmdDef.argCnt = -1;
            m_DSICmdDefList.Add(cmdDef);

            cmdDef = new CmdDef();
            // Unlike most two-argument entries here, both slots are named, splitting the return
            // size across two parameters.
            cmdDef.name = "Set Max Return Pkt Size";
            cmdDef.cmdCode = MIPI.DSI.SET_MAXIMUM_RETURN_SIZE;
            cmdDef.argCnt = 2;
            cmdDef.argNames[0] = "Return Size0";
            cmdDef.argNames[1] = "Return Size1";
            m_DSICmdDefList.Add(cmdDef);

            cmdDef = new CmdDef();
            // Only slot 1 is named, with a 16-bit range, the same layout as the CSI short-packet
            // entries.
            cmdDef.name = "Scrambling Mode";
            cmdDef.cmdCode = MIPI.DSI.SCRAMBLING_MODE;
            cmdDef.argCnt = 2;
            cmdDef.argNames[1] = "Mode[15:0]";
            m_DSICmdDefList.Add(cmdDef);

            // Generic Long Data Packets
            cmdDef = new CmdDef();
            // The DSI null, blanking, generic long-write and pixel-data entries all use -1, so
            // their argument count is variable rather than fixed.
            cmdDef.name = "Null Packet";
            cmdDef.cmdCode = MIPI.DSI.NULL_PKT;
            cmdDef.argCnt = -1;
            m_DSICmdDefList.Add(cmdDef);

            cmdDef = new CmdDef();
            cmdDef.name = "Blanking Packet";
            cmdDef.cmdCode = MIPI.DSI.BLANKING_PKT;
            cmdDef.argCnt = -1;
            m_DSICmdDefList.Add(cmdDef);

            cmdDef = new CmdDef();
            cmdDef.name = "Generic Long Write";
            cmdDef.cmdCode = MIPI.DSI.GENERIC_LONG_WRITE;
            cmdDef.argCnt = -1;
            m_DSICmdDefList.Add(cmdDef);

            cmdDef = new CmdDef();
            cmdDef.name = "Pix Data (16-bit 565)";
            cmdDef.cmdCode = MIPI.DSI.PACKED_PIXEL_STREAM_565;
            cmdDef.argCnt = -1;
            m_DSICmdDefList.Add(cmdDef);

            cmdDef = new CmdDef();
            cmdDef.name = "Pix Data (18-bit 666)";
            cmdDef.cmdCode = MIPI.DSI.PACKED_PIXEL_STREAM_666;
            cmdDef.argCnt = -1;
            m_DSICmdDefList.Add(cmdDef);

            cmdDef = new CmdDef();
            cmdDef.name = "Pix Data (24-bit 666)";
            cmdDef.cmdCode = MIPI.DSI.LOOSE_PIXEL_STREAM_666;
            cmdDef.argCnt = -1;
            m_DSICmdDefList.Add(cmdDef);

            cmdDef = new CmdDef();
            cmdDef.name = "Pix Data (24-bit 888)";
            cmdDef.cmdCode = MIPI.DSI.PACKED_PIXEL_STREAM_888;
            cmdDef.argCnt = -1;
            m_DSICmdDefList.Add(cmdDef);

            //////////////////////////////////////////
            // DCS Commands...
            //////////////////////////////////////////

            DCSCmdDef dcsCmdDef = new DCSCmdDef();
            // The DCS table is keyed by DCSCmd, and every value below is distinct. Entries with
            // argCnt 0 leave all argNames null, as set by the DCSCmdDef constructor.
            dcsCmdDef.name = "Enter Idle Mode";
            dcsCmdDef.DCSCmd = 0x39;
            dcsCmdDef.argCnt = 0;
            m_DCSCmdDefList.Add(dcsCmdDef);

            dcsCmdDef = new DCSCmdDef();
            dcsCmdDef.name = "Enter Invert Mode";
            dcsCmdDef.DCSCmd = 0x21;
            dcsCmdDef.argCnt = 0;
            m_DCSCmdDefList.Add(dcsCmdDef);

            dcsCmdDef = new DCSCmdDef();
            dcsCmdDef.name = "Enter Normal Mode";
            dcsCmdDef.DCSCmd = 0x13;
            dcsCmdDef.argCnt = 0;
            m_DCSCmdDefList.Add(dcsCmdDef);

            dcsCmdDef = new DCSCmdDef();
            dcsCmdDef.name = "Enter Partial Mode";
            dcsCmdDef.DCSCmd = 0x12;
            dcsCmdDef.argCnt = 0;
            m_DCSCmdDefList.Add(dcsCmdDef);

            dcsCmdDef = new DCSCmdDef();
            dcsCmdDef.name = "Enter Sleep Mode";
            dcsCmdDef.DCSCmd = 0x10;
            dcsCmdDef.argCnt = 0;
            m_DCSCmdDefList.Add(dcsCmdDef);

            dcsCmdDef = new DCSCmdDef();
            dcsCmdDef.name = "Exit Idle Mode";
            dcsCmdDef.DCSCmd = 0x38;
            dcsCmdDef.argCnt = 0;
            m_DCSCmdDefList.Add(dcsCmdDef);

            dcsCmdDef = new DCSCmdDef();
            dcsCmdDef.name = "Exit Invert Mode";
            dcsCmdDef.DCSCmd = 0x20;
            dcsCmdDef.argCnt = 0;
            m_DCSCmdDefList.Add(dcsCmdDef);

            dcsCmdDef = new DCSCmdDef();
            dcsCmdDef.name = "Exit Sleep Mode";
            dcsCmdDef.DCSCmd = 0x11;
            dcsCmdDef.argCnt = 0;
            m_DCSCmdDefList.Add(dcsCmdDef);

            dcsCmdDef = new DCSCmdDef();
            dcsCmdDef.name = "NOP";
            dcsCmdDef.DCSCmd = 0x00;
            dcsCmdDef.argCnt = 0;
            m_DCSCmdDefList.Add(dcsCmdDef);

            dcsCmdDef = new DCSCmdDef();
            dcsCmdDef.name = "Set Address Mode";
            dcsCmdDef.DCSCmd = 0x36;
            dcsCmdDef.argCnt = 1;
            // Single-argument DCS entries name slot 0 only; slots 1 to 5 stay null.
            dcsCmdDef.argNames[0] = "Addr Mode";
            m_DCSCmdDefList.Add(dcsCmdDef);

            dcsCmdDef = new DCSCmdDef();
            dcsCmdDef.name = "Set Display Off";
            dcsCmdDef.DCSCmd = 0x28;
            dcsCmdDef.argCnt = 0;
            m_DCSCmdDefList.Add(dcsCmdDef);

            dcsCmdDef = new DCSCmdDef();
            dcsCmdDef.name = "Set Display On";
            dcsCmdDef.DCSCmd = 0x29;
            dcsCmdDef.argCnt = 0;
            m_DCSCmdDefList.Add(dcsCmdDef);

            dcsCmdDef = new DCSCmdDef();
            dcsCmdDef.name = "Set Gamma Curve";
            dcsCmdDef.DCSCmd = 0x26;
            dcsCmdDef.argCnt = 1;
            dcsCmdDef.argNames[0] = "Gamma Curve";
            m_DCSCmdDefList.Add(dcsCmdDef);

            dcsCmdDef = new DCSCmdDef();
            dcsCmdDef.name = "Set Pixel Format";
            dcsCmdDef.DCSCmd = 0x3A;
            dcsCmdDef.argCnt = 1;
            dcsCmdDef.argNames[0] = "Pix Format";
            m_DCSCmdDefList.Add(dcsCmdDef);

            dcsCmdDef = new DCSCmdDef();
            dcsCmdDef.name = "Set Tear Off";
            dcsCmdDef.DCSCmd = 0x34;
            dcsCmdDef.argCnt = 0;
            m_DCSCmdDefList.Add(dcsCmdDef);

            dcsCmdDef = new DCSCmdDef();
            dcsCmdDef.name = "Set Tear On";
            dcsCmdDef.DCSCmd = 0x35;
            dcsCmdDef.argCnt = 1;
            dcsCmdDef.argNames[0] = "Tear On M";
            m_DCSCmdDefList.Add(dcsCmdDef);

            dcsCmdDef = new DCSCmdDef();
            dcsCmdDef.name = "Soft Reset";
            dcsCmdDef.DCSCmd = 0x01;
            dcsCmdDef.argCnt = 0;
            m_DCSCmdDefList.Add(dcsCmdDef);

            dcsCmdDef = new DCSCmdDef();
            dcsCmdDef.name = "Set Scroll Start";
            dcsCmdDef.DCSCmd = 0x37;
            // Each two-slot value is split across two arguments, with the name ending in 1 placed
            // before the one ending in 0. The four- and six-argument entries below keep the same
            // pairing.
            dcsCmdDef.argCnt = 2;
            dcsCmdDef.argNames[0] = "VScroll Ptr1";
            dcsCmdDef.argNames[1] = "VScroll Ptr0";
            m_DCSCmdDefList.Add(dcsCmdDef);

            dcsCmdDef = new DCSCmdDef();
            dcsCmdDef.name = "Set Tear Scanline";
            dcsCmdDef.DCSCmd = 0x44;
            dcsCmdDef.argCnt = 2;
            dcsCmdDef.argNames[0] = "Tear Scanline1";
            dcsCmdDef.argNames[1] = "Tear Scanline0";
            m_DCSCmdDefList.Add(dcsCmdDef);

            dcsCmdDef = new DCSCmdDef();
            dcsCmdDef.name = "Set Column Address";
            dcsCmdDef.DCSCmd = 0x2A;
            // Two start and end pairs fill slots 0 to 3; slots 4 and 5 stay null.
            dcsCmdDef.argCnt = 4;
            dcsCmdDef.argNames[0] = "Start Col1";
            dcsCmdDef.argNames[1] = "Start Col0";
            dcsCmdDef.argNames[2] = "End Col1";
            dcsCmdDef.argNames[3] = "End Col0";
            m_DCSCmdDefList.Add(dcsCmdDef);

            dcsCmdDef = new DCSCmdDef();
            dcsCmdDef.name = "Set Page Address";
            dcsCmdDef.DCSCmd = 0x2B;
            dcsCmdDef.argCnt = 4;
            dcsCmdDef.argNames[0] = "Start Page1";
            dcsCmdDef.argNames[1] = "Start Page0";
            dcsCmdDef.argNames[2] = "End Page1";
            dcsCmdDef.argNames[3] = "End Page0";
            m_DCSCmdDefList.Add(dcsCmdDef);

            dcsCmdDef = new DCSCmdDef();
            dcsCmdDef.name = "Set Partial Area";
            dcsCmdDef.DCSCmd = 0x30;
            dcsCmdDef.argCnt = 4;
            dcsCmdDef.argNames[0] = "Start Row1";
            dcsCmdDef.argNames[1] = "Start Row0";
            dcsCmdDef.argNames[2] = "End Row1";
            dcsCmdDef.argNames[3] = "End Row0";
            m_DCSCmdDefList.Add(dcsCmdDef);

            dcsCmdDef = new DCSCmdDef();
            dcsCmdDef.name = "Set Scroll Area";
            dcsCmdDef.DCSCmd = 0x33;
            // Three pairs fill all six slots, the most MAX_ARGS allows.
            dcsCmdDef.argCnt = 6;
            dcsCmdDef.argNames[0] = "Top Fixed Area1";
            dcsCmdDef.argNames[1] = "Top Fixed Area0";
            dcsCmdDef.argNames[2] = "VScroll Area1";
            dcsCmdDef.argNames[3] = "VScroll Area0";
            dcsCmdDef.argNames[4] = "Bot Fixed Area1";
            dcsCmdDef.argNames[5] = "Bot Fixed Area0";
            m_DCSCmdDefList.Add(dcsCmdDef);

            dcsCmdDef = new DCSCmdDef();
            dcsCmdDef.name = "Write LUT";
            dcsCmdDef.DCSCmd = 0x2D;
            // -1 marks these memory and LUT writes as variable length; no argument names are set.
            dcsCmdDef.argCnt = -1;      // Variable arg cnt.
            m_DCSCmdDefList.Add(dcsCmdDef);

            dcsCmdDef = new DCSCmdDef();
            dcsCmdDef.name = "Write Memory Continue";
            dcsCmdDef.DCSCmd = 0x3C;
            dcsCmdDef.argCnt = -1;      // Variable arg cnt.
            m_DCSCmdDefList.Add(dcsCmdDef);

            dcsCmdDef = new DCSCmdDef();
            dcsCmdDef.name = "Write Memory Start";
            dcsCmdDef.DCSCmd = 0x2C;
            dcsCmdDef.argCnt = -1;      // Variable arg cnt.
            m_DCSCmdDefList.Add(dcsCmdDef);

            dcsCmdDef = new DCSCmdDef();
            dcsCmdDef.name = "Get Address Mode";
            // All Get and Read entries take no arguments from the user (argCnt 0).
            dcsCmdDef.DCSCmd = 0x0B;
            dcsCmdDef.argCnt = 0;
            m_DCSCmdDefList.Add(dcsCmdDef);

            dcsCmdDef = new DCSCmdDef();
            dcsCmdDef.name = "Get Blue Channel";
            dcsCmdDef.DCSCmd = 0x08;
            dcsCmdDef.argCnt = 0;
            m_DCSCmdDefList.Add(dcsCmdDef);

            dcsCmdDef = new DCSCmdDef();
            dcsCmdDef.name = "Get Diagnostic Result";
            dcsCmdDef.DCSCmd = 0x0F;
            dcsCmdDef.argCnt = 0;
            m_DCSCmdDefList.Add(dcsCmdDef);

            dcsCmdDef = new DCSCmdDef();
            dcsCmdDef.name = "Get Display Mode";
            dcsCmdDef.DCSCmd = 0x0D;
            dcsCmdDef.argCnt = 0;
            m_DCSCmdDefList.Add(dcsCmdDef);

            dcsCmdDef = new DCSCmdDef();
            dcsCmdDef.name = "Get Green Channel";
            dcsCmdDef.DCSCmd = 0x07;
            dcsCmdDef.argCnt = 0;
            m_DCSCmdDefList.Add(dcsCmdDef);

            dcsCmdDef = new DCSCmdDef();
            dcsCmdDef.name = "Get Pixel Format";
            dcsCmdDef.DCSCmd = 0x0C;
            dcsCmdDef.argCnt = 0;
            m_DCSCmdDefList.Add(dcsCmdDef);

            dcsCmdDef = new DCSCmdDef();
            dcsCmdDef.name = "Get Power Mode";
            dcsCmdDef.DCSCmd = 0x0A;
            dcsCmdDef.argCnt = 0;
            m_DCSCmdDefList.Add(dcsCmdDef);

            dcsCmdDef = new DCSCmdDef();
            dcsCmdDef.name = "Get Red Channel";
            dcsCmdDef.DCSCmd = 0x06;
            dcsCmdDef.argCnt = 0;
            m_DCSCmdDefList.Add(dcsCmdDef);

            dcsCmdDef = new DCSCmdDef();
            dcsCmdDef.name = "Get Scanline";
            dcsCmdDef.DCSCmd = 0x45;
            dcsCmdDef.argCnt = 0;
            m_DCSCmdDefList.Add(dcsCmdDef);

            dcsCmdDef = new DCSCmdDef();
            dcsCmdDef.name = "Get Signal Mode";
            dcsCmdDef.DCSCmd = 0x0E;
            dcsCmdDef.argCnt = 0;
            m_DCSCmdDefList.Add(dcsCmdDef);

            dcsCmdDef = new DCSCmdDef();
            dcsCmdDef.name = "Read DDB Continue";
            // The two Read DDB codes, 0xA1 and 0xA8, are the only DCSCmd values above 0x45 in this
            // table.
            dcsCmdDef.DCSCmd = 0xA8;
            dcsCmdDef.argCnt = 0;
            m_DCSCmdDefList.Add(dcsCmdDef);

            dcsCmdDef = new DCSCmdDef();
            dcsCmdDef.name = "Read DDB Start";
            dcsCmdDef.DCSCmd = 0xA1;
            dcsCmdDef.argCnt = 0;
            m_DCSCmdDefList.Add(dcsCmdDef);

            dcsCmdDef = new DCSCmdDef();
            dcsCmdDef.name = "Read Memory Continue";
            dcsCmdDef.DCSCmd = 0x3E;
            dcsCmdDef.argCnt = 0;
            m_DCSCmdDefList.Add(dcsCmdDef);

            dcsCmdDef = new DCSCmdDef();
            dcsCmdDef.name = "Read Memory Start";
            dcsCmdDef.DCSCmd = 0x2E;
            dcsCmdDef.argCnt = 0;
            m_DCSCmdDefList.Add(dcsCmdDef);
        }
    }   // cmdDefs Class
}   // namespace MIPI
