using System;
using System.Collections.Generic;

namespace DPhyDecoderHS
{
    /// <summary>
    /// Saved by binary serialization, so renaming or removing fields stops earlier saved command
    /// files from loading.
    /// </summary>
    [Serializable]
    public class Cmd
    {
        public String name;
        public CmdDef cmdDef;
        public DCSCmdDef dcsCmdDef;
        public bool BTA;
        public String fileName;
        public const int MAX_ARGS = 10;
        /// <summary>
        /// Ten slots, enough for the argument lists of both CmdDef (6) and DCSCmdDef (3).
        /// </summary>
        public String[] argVals = new String[MAX_ARGS];

        /// <summary>
        /// OptionalField lets files saved before this field existed still load; the field is then
        /// left null.
        /// </summary>
        [System.Runtime.Serialization.OptionalField(VersionAdded = 2)]
        public List<Cmd> macroList;
        
        /// <summary>
        /// Files written before version 3 load with 0 here, which is DT_DEFAULT.
        /// </summary>
        [System.Runtime.Serialization.OptionalField(VersionAdded = 3)]
        public int DTMode;
        public const int DT_DEFAULT = 0;
        public const int DT_LP = 1;
        public const int DT_HS = 2;

        /// <summary>
        /// Version 4 field; it stays null when loading older files or when a command has no raw
        /// payload.
        /// </summary>
        [System.Runtime.Serialization.OptionalField(VersionAdded = 4)]
        public byte[] payload;

        public override String ToString()
        {
            return ( name );
        }

        public Cmd()
        {
            // Every slot starts as an empty string so readers never meet a null argument value.
            for ( int i = 0; i < MAX_ARGS; i++ ) // Make sure null pointer exception doesn't happen
            {
                argVals[i] = "";
            }
        }

        /// <summary>
        /// cmdDef and dcsCmdDef are shared with the source; only the arrays and lists are rebuilt.
        /// </summary>
        public Cmd(Cmd src) // Deep copy
        {
            name = src.name;
            cmdDef = src.cmdDef;
            dcsCmdDef = src.dcsCmdDef;
            BTA = src.BTA;
            DTMode = src.DTMode;

            fileName = src.fileName;

            for (int i = 0; i < MAX_ARGS; i++)
            {
                argVals[i] = src.argVals[i];
            }

            if (src.macroList != null)
            {
                macroList = new List<Cmd>(src.macroList);
            }

            // The payload gets its own array, so later edits to one command's bytes do not show up
            // in the other.
            if (src.payload != null)
            {
                payload = new byte[src.payload.Length];
                src.payload.CopyTo(payload, 0);
            }
        }
    }

    [Serializable]
    public class CmdDef
    {
        /// <summary>
        /// Six argument slots; argCnt says how many of them are in use.
        /// </summary>
        public const int MAX_ARGS = 6;

        public String name;

        public int cmdCode;          // this provides unique id for the command
    
        public int nonPktCmd;        // Will match value of non-packet command if non-zero
                                     // This is for tracking internal commands (not MIPI-defined commands)
        public int cmdGroup;         // Created in order to display group together, 
	                                 // it is popuplated by the cmdGroup value defined for the dcsCmd value

        public bool longPkt;         // zero length is a valid input for long packets, and we want to distinguish the case of 
                                     // undefined length.  We need to know whether to configure data into data length.

        public String[] argNames = new String[MAX_ARGS];    // user-defined name for each argument
        public int[]    argPos = new int[MAX_ARGS];         // position of each input argument (within payload)
        public int      argCnt;                             // number of arguments defined for this command

        public override String ToString()
        {
            return (name);
        }

        public CmdDef()
        {
            Init();
            argCnt = 0;                     // indicates none yet defined
        }

        // A hack to make an empty CmdDef for any user-defined non-packet
        public CmdDef(bool nonPkt)
        {
            Init();
        }

        public CmdDef(CmdDef src)
        {
            // A null source yields an empty definition instead of throwing.
            if (src == null)
            {
                Init();
                return;
            }

            name = src.name;
            cmdCode = src.cmdCode;
            longPkt = src.longPkt;
            nonPktCmd = src.nonPktCmd;
            argCnt = src.argCnt;

            for (int i = 0; i < MAX_ARGS; i++)
            {
                argNames[i] = src.argNames[i];
                argPos[i] = src.argPos[i];
            }
        }

        public void Init()
        {
            argCnt = 0;
            for (int i = 1; i < MAX_ARGS; i++)
            {
                argNames[i] = null;
            }
        }
    }

    [Serializable]
    public class DCSCmdDef
    {
        /// <summary>
        /// At most three arguments per DCS command.
        /// </summary>
        public const int MAX_ARGS = 3;

        public String name;
        public int cmdCode;             // Combination of cmdGroup | cmdCode
        public int DCSCmd;
        public int modeMask;
        public int argCnt;

        public int cmdGroup;            // init as part of cmdCode
        public bool longPkt;         

        public String[] argNames = new String[MAX_ARGS];
        public int[] argPos = new int[MAX_ARGS];

        public override String ToString()
        {
            return ( name );
        }

        public DCSCmdDef()
        {
            // A null name marks an argument slot as undefined.
            for ( int i = 0; i < MAX_ARGS; i++ )    // Need to init any unknown arg names to null
            {
                argNames[i] = null;
            }
        }

        public DCSCmdDef(DCSCmdDef src)
        {
            cmdCode = src.cmdCode;
            name = src.name;
            DCSCmd = src.DCSCmd;
            modeMask = src.modeMask;
            argCnt = src.argCnt;
            longPkt = src.longPkt;

            for ( int i = 0; i < MAX_ARGS; i++ )
            {
                argNames[i] = src.argNames[i];
                argPos[i] = src.argPos[i];
            }
        }
        
    }
}
