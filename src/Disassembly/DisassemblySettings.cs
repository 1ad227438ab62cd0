/*
 * Serializable descriptors for a disassembly grid live here: column and packet descriptions, named
 * views, symbol-file filter associations and the display and decode options. FastTermEval is a
 * compiled comparison term. SetInfo must run first; it validates the column and type, parses the
 * constant, and picks a string and an Int64 callback for the operator. EvalStr and EvalInt64 then
 * apply that callback to each value. Members marked OptionalField let serialized streams written
 * before those fields existed still load. Two DataGridView column classes only install custom cell
 * templates.
 */
using System;
using System.Collections.Generic;
using System.Windows.Forms;
using System.Linq;
using BelriTia;
using CustomControls;
using DPhyDecoderHS;
using System.Runtime.Serialization;
using System.Runtime.InteropServices;

namespace Disassembly
{
    internal enum ColType
    {
        TextBox = 0,
        Button = 1,
        CheckBox = 2,
        ComboBox = 3,
    }

    /// <summary>
    /// None is -1, so Hex, Dec and Bin take 0 to 2, and SymDef and SymFile follow at 3 and 4.
    /// </summary>
    public enum Radix
    {
        None = -1,
        Hex = 0,
        Dec = 1,
        Bin = 2,
        SymDef = 3,
        SymFile = 4,
    }

    /// <summary>
    /// Explicit layout puts both array references at offset 0, so they share one storage slot and
    /// assigning either field changes what the other returns.
    /// </summary>
    [StructLayout(LayoutKind.Explicit)]
    internal struct UnionArray
    {
        [FieldOffset(0)]
        public byte[] byteData;
        [FieldOffset(0)]
        public ushort[] ushortData;
    }

    /// <summary>
    /// Describes one grid column: its name, sizing, display order, visibility, edit state, numeric
    /// radix and symbol associations.
    /// </summary>
    [Serializable]
    public class ColDesc
    {
        public string name;
        public int nameOrd;
        public int width;
        public bool fixedWidth;
        public int displayIndex;
        public int columnIndex;
        public int link;
        public bool readOnly;
        public bool visible;
        public bool hasSymDef;
        public bool isNumeric;
        public bool multiLine;
        public bool selected;
        public Radix radix;
        public string symFn;
        /// <summary>
        /// Marked OptionalField with VersionAdded 2, so streams without it still load and leave it
        /// 0.
        /// </summary>
        [OptionalField(VersionAdded = 2)]
        public int bitsInField;
        public List<int> bits;
        public object tag;
        public List<SymFileAssoc> symFileAssocList;
        /// <summary>
        /// The defaults describe a hidden, read-only numeric column shown in hex, with no symbol
        /// file, bit list, tag or associations.
        /// </summary>
        public ColDesc() { name = ""; nameOrd = 0; width = 0; fixedWidth = false; displayIndex = 0; columnIndex = 0; link = 0; readOnly = true; visible = false; hasSymDef = false; isNumeric = true; multiLine = false; selected = false; radix = Radix.Hex; symFn = null; bits = null; bitsInField = 0; tag = null; symFileAssocList = null; }
        /// <summary>
        /// Copies value by value, but tag and symFileAssocList are reference assignments, so the
        /// copy and the source share those objects.
        /// </summary>
        public ColDesc(ColDesc desc) { name = desc.name; nameOrd = desc.nameOrd; width = desc.width; fixedWidth = desc.fixedWidth; displayIndex = desc.displayIndex; columnIndex = desc.columnIndex; link = desc.link; readOnly = desc.readOnly; visible = desc.visible; hasSymDef = desc.hasSymDef; isNumeric = desc.isNumeric; multiLine = desc.multiLine; selected = desc.selected; radix = desc.radix; symFn = desc.symFn; bitsInField = desc.bitsInField; tag = desc.tag; symFileAssocList = desc.symFileAssocList; }
        /// <summary>
        /// p_bits must be non-null because its Count is read into bitsInField; for example, a list
        /// of 4 bit positions gives bitsInField 4.
        /// </summary>
        public ColDesc(string p_name, int p_nameOrd, int p_width, bool p_fixedWidth, int p_displayIndex, int p_columnIndex, int p_link, bool p_readOnly, bool p_visible, bool p_hasSymDef, bool p_isNumeric, bool p_multiLine, bool p_selected, Radix p_radix, string p_symFn, List<int> p_bits, object p_tag)
        {
            name = p_name; width = p_width; nameOrd = p_nameOrd; fixedWidth = p_fixedWidth; displayIndex = p_displayIndex; columnIndex = p_columnIndex; link = p_link;
            readOnly = p_readOnly; visible = p_visible; hasSymDef = p_hasSymDef; isNumeric = p_isNumeric;
            multiLine = p_multiLine; selected = p_selected; radix = p_radix; symFn = p_symFn;
            bitsInField = p_bits.Count;
            tag = p_tag;
        }
    }

    [Serializable]
    public class View
    {
        public string m_name;
        public int m_viewInx;
        public View(string name, int viewInx)
        {
            this.m_name = name;
            this.m_viewInx = viewInx;
        }
    }

    /// <summary>
    /// Packet description that sorts by name and shows its name wherever it is converted to text.
    /// </summary>
    [Serializable]
    public class PktDesc : IComparable<PktDesc>
    {
        public string name;
        public int viewMask;
        public int cmdVal;
        public List<string> fields;
        public List<string> mnemFields;
        /// <summary>
        /// OptionalField added at VersionAdded 2, so older streams leave it 0.
        /// </summary>
        [OptionalField(VersionAdded = 2)]
        public int cmdGroup;
        public object info;
        /// <summary>
        /// Both field lists start empty and non-null, so callers can add to them without a null
        /// check.
        /// </summary>
        public PktDesc() { name = ""; cmdVal = 0; viewMask = 0; fields = new List<string>(); mnemFields = new List<string>(); }
        /// <summary>
        /// Builds new fields and mnemFields lists that hold the same strings, so adding to or
        /// removing from one object's lists leaves the other's alone. info is shared by reference.
        /// </summary>
        public PktDesc(PktDesc desc) { name = desc.name; viewMask = desc.viewMask; cmdVal = desc.cmdVal; fields = new List<string>(); foreach (var x in desc.fields) fields.Add(x); mnemFields = new List<string>(); foreach (var x in desc.mnemFields) mnemFields.Add(x); cmdGroup = desc.cmdGroup; info = desc.info; }
        /// <summary>
        /// Sorting a list of PktDesc orders it by name through string.CompareTo, which is
        /// culture-sensitive, not ordinal. A null name here throws.
        /// </summary>
        public int CompareTo(PktDesc desc)
        {
            return name.CompareTo(desc.name);
        }
        /// <summary>
        /// Returns name so that list and combo controls holding PktDesc items display the packet
        /// name.
        /// </summary>
        public override string ToString()
        {
            return name;
        }
    }

    /// <summary>
    /// Links symName to a list of filter terms and an array of FastTermEval objects. symName starts
    /// empty rather than null.
    /// </summary>
    [Serializable]
    public class SymFileAssoc
    {
        public List<FilterTerm> filterTermList = new List<FilterTerm>();
        public FastTermEval[] filterTermEvalList;
        public string symName = "";
    }

    /// <summary>
    /// A single comparison term. SetInfo fixes the operator, type, constant and mask once, so each
    /// EvalStr or EvalInt64 call only runs a stored delegate.
    /// </summary>
    [Serializable]
    public class FastTermEval
    {
        public string m_compValString = "";
        /// <summary>
        /// Set only when SetInfo parses an Int64 constant. EvalInt64 ANDs every value with it
        /// before comparing.
        /// </summary>
        public ulong m_mask;
        public long m_compVal;
        public string m_op = "";
        public Type m_type = typeof(System.Int64);
        /// <summary>
        /// True when the operator is HAS or !HAS. Streams older than VersionAdded 2 load it as
        /// false.
        /// </summary>
        [OptionalField(VersionAdded = 2)]
        public bool hasClass;

        public ColDesc m_colDesc = null;
        /// <summary>
        /// Holds the result of the last SetInfo call, which tells whether this term can be used.
        /// </summary>
        public bool m_process = false;
        public delegate bool EvalStrCallback(string termVal);
        public delegate bool EvalInt64Callback(Int64 termVal);

        public EvalStrCallback m_evalStrCallback = null;
        public EvalInt64Callback m_evalInt64Callback = null;

        /// <summary>
        /// Returns false instead of throwing when no callback has been installed by SetInfo.
        /// </summary>
        public bool EvalStr(string termVal)
        {
            if (m_evalStrCallback == null)
                return false;
            else
                return m_evalStrCallback(termVal);
        }

        public bool EvalInt64(Int64 termVal)
        {
            if (m_evalInt64Callback == null)
                return false;
            else
            {
                // Only bits set in the mask take part: with m_mask 0xFF, termVal 0x1234 is
                // compared as 0x34.
                termVal &= (long)m_mask;
                return m_evalInt64Callback(termVal);
            }
        }

        /// <summary>
        /// Each failed check only clears m_process, so the later steps still run and still assign
        /// their fields, and the return value is the final m_process. op must be non-null because
        /// ToUpper is called on it.
        /// </summary>
        public bool SetInfo(ColDesc desc, Type t, string op, string compVal)
        {
            m_process = true;
            m_colDesc = desc;
            if (desc == null)
                m_process = false;

            // t could be "String" or "int64"
            m_type = t;
            // Any type other than String or Int64 disables the term, but m_type still keeps that
            // type.
            if (t != typeof(System.String) && t != typeof(System.Int64))
                m_process = false;
            hasClass = false;
            // Operators match case-insensitively, so "has" and "HAS" both select containment.
            switch (op.ToUpper())
            {
                // HAS pairs string containment with Int64 equality. !HAS pairs string
                // non-containment with Int64 inequality.
                case "HAS":
                    this.m_evalStrCallback = this.StrHAS;
                    this.m_evalInt64Callback = this.Int64EQ;
                    hasClass = true;
                    break;
                case "!HAS":
                    this.m_evalStrCallback = this.StrNHAS;
                    this.m_evalInt64Callback = this.Int64NEQ;
                    hasClass = true;
                    break;
                case "<":
                    this.m_evalStrCallback = this.StrLT;
                    this.m_evalInt64Callback = this.Int64LT;
                    break;
                case "<=":
                    this.m_evalStrCallback = this.StrLTE;
                    this.m_evalInt64Callback = this.Int64LTE;
                    break;
                case "==":
                    this.m_evalStrCallback = this.StrEQ;
                    this.m_evalInt64Callback = this.Int64EQ;
                    break;
                case "!=":
                    this.m_evalStrCallback = this.StrNEQ;
                    this.m_evalInt64Callback = this.Int64NEQ;
                    break;
                case ">":
                    this.m_evalStrCallback = this.StrGT;
                    this.m_evalInt64Callback = this.Int64GT;
                    break;
                case ">=":
                    this.m_evalStrCallback = this.StrGTE;
                    this.m_evalInt64Callback = this.Int64GTE;
                    break;
                // An unrecognised operator disables the term without installing new callbacks.
                default:
                    m_process = false;
                    break;
            }
            m_op = op;
            uint bitsInField = 0;
            if (m_type == typeof(System.String))
            {
                // The constant is trimmed and upper-cased once here, and the Str methods
                // upper-case each term value, so string comparisons ignore case. A null, empty or
                // all-blank constant disables the term.
                if ((compVal == null) || (compVal == ""))
                    m_compValString = "";
                else
                    m_compValString = compVal.Trim().ToUpper();
                if (m_compValString == "")
                    m_process = false;
            }
            else if (m_type == typeof(System.Int64))
            {
                // compVal is passed through Util.RemoveChars with " ," before
                // Util.ParseInt64RadixDontCare fills m_compVal and m_mask. A false return disables
                // the term, and the bit count the parse reports stays in a local.
                if (!Util.ParseInt64RadixDontCare(Util.RemoveChars(compVal, " ,"), 0, ref m_compVal, ref bitsInField, ref m_mask))
                    m_process = false;
            }
            return m_process;
        }
        
        /// <summary>
        /// Each string operator upper-cases termVal on every call, so a null termVal throws. The
        /// ordering operators use culture-sensitive string.CompareTo.
        /// </summary>
        public bool StrEQ(string termVal)  { return (termVal.ToUpper() == m_compValString); }
        public bool StrNEQ(string termVal)  { return (termVal.ToUpper() != m_compValString); }
        public bool StrHAS(string termVal) { return termVal.ToUpper().Contains(m_compValString); }
        public bool StrNHAS(string termVal) { return !termVal.ToUpper().Contains(m_compValString); }
        public bool StrLT(string termVal) { return (termVal.ToUpper().CompareTo(m_compValString) < 0); }
        public bool StrLTE(string termVal) { return (termVal.ToUpper().CompareTo(m_compValString) <= 0); }
        public bool StrGT(string termVal) { return (termVal.ToUpper().CompareTo(m_compValString) > 0); }
        public bool StrGTE(string termVal) { return (termVal.ToUpper().CompareTo(m_compValString) >= 0); }

        /// <summary>
        /// These compare the already masked value with m_compVal as signed 64-bit numbers.
        /// </summary>
        public bool Int64LT(Int64 termVal) { return (termVal < m_compVal); }
        public bool Int64LTE(Int64 termVal) { return (termVal <= m_compVal); }
        public bool Int64EQ(Int64 termVal) { return (termVal == m_compVal); }
        public bool Int64NEQ(Int64 termVal) { return (termVal != m_compVal); }
        public bool Int64GT(Int64 termVal) { return (termVal > m_compVal); }
        public bool Int64GTE(Int64 termVal) { return (termVal >= m_compVal); }
    }

    /// <summary>
    /// Every new cell in this column is cloned from the DataGridViewCustomTextCell template set
    /// here.
    /// </summary>
    public class DataGridViewCustomTextColumn : DataGridViewColumn
    {
        public DataGridViewCustomTextColumn() : base()
        {
            this.CellTemplate = new DataGridViewCustomTextCell();
        }
    }
    /// <summary>
    /// Every new cell in this column is cloned from the DataGridViewCustomButtonCell template set
    /// here.
    /// </summary>
    public class DataGridViewCustomButtonColumn : DataGridViewColumn
    {
        public DataGridViewCustomButtonColumn() : base()
        {
            this.CellTemplate = new DataGridViewCustomButtonCell();
        }
    }

    // Use this version when deserializing (don't remove any fields that might have been added or removed in a later version)
    [Serializable]
    public class DisassemblyOptions
    {
        /// <summary>
        /// Because this field is static it is not serialized. The parameterless constructor copies
        /// it into m_fontSize.
        /// </summary>
        public static int m_defaultFontSize = 12;

        // V < 1
        public int m_prefillPct;
        public int m_memDepth = 1048576;
        public int m_rawDecodeFormat = 1;
        public int m_wmDataType = 0;
        public int m_wmPixPerLine = 640;
        public bool m_displaySkippedLinesHighlight = true;
        public bool m_mnemShowPixels = true; // show pixel data in mnemonic display
        public bool m_wmIsVideo = true;
        /// <summary>
        /// The custom type and command lists start as empty, non-null arrays. The copy constructor
        /// passes each of them to Dup.
        /// </summary>
        public int[] m_customShortDataTypes = new int[0];
        public int[] m_customLongDataTypes= new int[0];
        public int[] m_customShortDCSCmds = new int[0];
        public int[] m_customLongDCSCmds = new int[0];
        public int m_fontSize;
        public bool m_showPktFieldsOnPayload = false;
        public bool m_searchOnlyPktHdrs;
        public int m_wmBytesPerLine;
        public bool m_disableDisassembly = false;
        // V >= 1
        [OptionalField(VersionAdded = 1)]
        public int m_globalMnemView;
        // V >= 2
        [OptionalField(VersionAdded = 2)]
        public bool m_showLPHSSignaling = false;
        [OptionalField(VersionAdded = 2)]
        public bool m_hsRaw = false; // high speed raw view - for easy copying
        // V >= 3
        [OptionalField(VersionAdded = 3)]
        public int m_trigType = 9;
        // V >=4
        [OptionalField(VersionAdded = 4)]
        public bool m_allowTrigBeforePrefill = false;
        // V >= 5
        [OptionalField(VersionAdded = 5)]
        public bool m_useFilePPS = false;
        /// <summary>
        /// This DSCImage is assigned by reference in the copy constructor, so both option objects
        /// share it.
        /// </summary>
        [OptionalField(VersionAdded = 5)]
        public DSCImage m_userPPS = null;
        // V >= 6
        [OptionalField(VersionAdded = 6)]
        public string m_userPPSFn = "";
        // V >= 7
        [OptionalField(VersionAdded = 7)]
        public int m_display3DOrientation = 1;
        // V >= 8
        [OptionalField(VersionAdded = 8)]
        public bool m_invertIsHostPkt = false;
        // V >= 9
        [OptionalField(VersionAdded = 9)]
        public bool m_collapseZeroTrail = false;
        // V >= 10
        [OptionalField(VersionAdded = 10)]
        public bool m_DSI2Scrambling;
        // V >= 11
        [OptionalField(VersionAdded = 11)]
        public bool m_disablePktDecode = false;
        // V >= 12
        [OptionalField(VersionAdded = 12)]
        public int m_wmRGBBitOrder;
        // V >= 13
        [OptionalField(VersionAdded = 13)]
        public bool m_CSI2Scrambling = false;
        // V >= 14
        [OptionalField(VersionAdded = 14)]
        public bool m_enableVCX = true;
        // V >= 15
        [OptionalField(VersionAdded = 15)]
        public bool m_fwSupportsScrambling = false;

        /// <summary>
        /// Only m_fontSize is set here. Every other field takes its initializer.
        /// </summary>
        public DisassemblyOptions()
        {
            m_fontSize = m_defaultFontSize;
        }

        /// <summary>
        /// Copies the source field by field, passing the four int arrays through Dup and sharing
        /// m_userPPS by reference. Fields not assigned here, such as m_disableDisassembly and
        /// m_userPPSFn, keep their initializer values.
        /// </summary>
        public DisassemblyOptions(DisassemblyOptions settings)
        {
            m_prefillPct = settings.m_prefillPct;
            m_memDepth = settings.m_memDepth;
            m_rawDecodeFormat = settings.m_rawDecodeFormat;
            m_wmDataType = settings.m_wmDataType;
            m_wmPixPerLine = settings.m_wmPixPerLine;
            m_wmRGBBitOrder = settings.m_wmRGBBitOrder;
            m_fontSize = settings.m_fontSize;
            m_displaySkippedLinesHighlight = settings.m_displaySkippedLinesHighlight;
            m_mnemShowPixels = settings.m_mnemShowPixels;
            this.m_showPktFieldsOnPayload = settings.m_showPktFieldsOnPayload;
            m_DSI2Scrambling = settings.m_DSI2Scrambling;
            m_CSI2Scrambling = settings.m_CSI2Scrambling;
            m_fwSupportsScrambling = settings.m_fwSupportsScrambling;
            m_wmIsVideo = settings.m_wmIsVideo;
            this.m_searchOnlyPktHdrs = settings.m_searchOnlyPktHdrs;
            this.m_wmBytesPerLine = settings.m_wmBytesPerLine;
            this.m_display3DOrientation = settings.m_display3DOrientation;
            m_customShortDataTypes = settings.m_customShortDataTypes.Dup();
            m_customLongDataTypes = settings.m_customLongDataTypes.Dup();
            m_customShortDCSCmds = settings.m_customShortDCSCmds.Dup();
            m_customLongDCSCmds = settings.m_customLongDCSCmds.Dup();
            m_globalMnemView = settings.m_globalMnemView;
            m_showLPHSSignaling = settings.m_showLPHSSignaling;
            m_hsRaw = settings.m_hsRaw;
            m_allowTrigBeforePrefill = settings.m_allowTrigBeforePrefill;
            m_trigType = settings.m_trigType;
            m_disablePktDecode = settings.m_disablePktDecode;
            m_useFilePPS = settings.m_useFilePPS;
            m_userPPS = settings.m_userPPS;
            m_enableVCX = settings.m_enableVCX;

            // These two are set to false whatever the source holds.
            m_invertIsHostPkt = false;
            m_collapseZeroTrail = false;
        }
    }
}
