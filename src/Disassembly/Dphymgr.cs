/*
 * Displays decoded MIPI D-PHY capture records (CSI or DSI, chosen by the G flags) in a data grid.
 * It builds column descriptors and packet descriptors, sorts each record into a packet or packet
 * component, and formats field values and multi-line mnemonics. A sorted log-row map turns visible
 * rows into record indexes; BuildLogMapping rebuilds it in full and AdjustLogMap patches one
 * packet's slice when that packet is expanded or collapsed, using filter terms to choose which
 * records stay. Filter, search and symbol-file terms all evaluate through EvalEq, which reads
 * values through GetPktDesc and GetFieldValue, backed by small ring caches keyed by record or row
 * index. Init must run first with the grid, because column widths are measured on it, and
 * XferSettings saves and restores the view state.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text;
using System.Windows.Forms;
using System.Drawing;
using System.Drawing.Printing;
using CustomControls;
using BelriTia;
using DPhyDecoderHS;

namespace Disassembly
{
	/// <summary>
	/// Owns the column, packet, filter and search state for one capture view, and converts between
	/// grid rows, log rows (positions in the filtered map) and record indexes in m_dphyData.
	/// </summary>
	public class DPhyMgr
	{
		/// <summary>
		/// Process-wide default that each new instance copies into m_highlightSelected through its
		/// field initializer; SetHighlightSelected updates both, so later instances inherit the
		/// last choice.
		/// </summary>
		public static bool m_defaultHighlightSelected = true;
		/// <summary>
		/// Indexed by (int)Radix in RadixToString and searched by StringToRadix, so the order of
		/// these strings must follow the Radix enum values.
		/// </summary>
		public static string[] RadixStrings = new string[] { "Hexadecimal", "Decimal", "Binary", "Symbolic (Default)", "Symbolic (File)" };

		/// <summary>
		/// Each ORD group is a separate single bit, and every field ordinal is its group bit plus a
		/// small offset, so GetFieldValue can find the group with (ord &amp; ORDx) != 0; for
		/// example ORD2_CRC is 0x1004, which tests nonzero only against ORD2.
		/// </summary>
		public const int ORD0 = 0x400;
		public const int ORD1 = 0x800;
		public const int ORD2 = 0x1000;
		public const int ORD3 = 0x2000;
		public const int ORD4 = 0x4000;
		public const int ORD5 = 0x8000;
		public const int ORD6 = 0x10000;

		public const int ORD0_SAMPLE = ORD0 + 1;
		public const int ORD0_DISP = ORD0 + 2;
		public const int ORD0_TIME = ORD0 + 3;
		public const int ORD0_MNEM = ORD0 + 4;
		public const int ORD0_TRIG = ORD0 + 5;

		public const int ORD1_DCSCMD = ORD1 + 1;
		public const int ORD1_PARAM1 = ORD1 + 2;
		public const int ORD1_PARAM2 = ORD1 + 3;
		public const int ORD1_PARAM3 = ORD1 + 4;
		public const int ORD1_PKTLEN = ORD1 + 5;

		public const int ORD2_ECC = ORD2 + 1;
		public const int ORD2_EXPECC = ORD2 + 2;
		public const int ORD2_ECCOK = ORD2 + 3;
		public const int ORD2_CRC = ORD2 + 4;
		public const int ORD2_EXPCRC = ORD2 + 5;
		public const int ORD2_CRCOK = ORD2 + 6;

		public const int ORD3_VC = ORD3 + 7;
		public const int ORD3_DATATYPE = ORD3 + 1;
		public const int ORD3_FRAME = ORD3 + 4;
		public const int ORD3_ACTLINE = ORD3 + 5;

		public const int ORD4_LPSEQ = ORD4 + 1;
		public const int ORD4_LP0 = ORD4 + 2;
		public const int ORD4_LP1 = ORD4 + 3;
		public const int ORD4_LP2 = ORD4 + 4;
		public const int ORD4_LP3 = ORD4 + 5;
		public const int ORD4_LPCLK = ORD4 + 6;

		public const int ORD5_DATA0 = ORD5 + 1;
		public const int ORD5_DATA1 = ORD5 + 2;
		public const int ORD5_DATA2 = ORD5 + 3;
		public const int ORD5_DATA3 = ORD5 + 4;
		public const int ORD5_LANE = ORD5 + 5;

		public const int ORD6_BUSOWN = ORD6 + 1;
		public const int ORD6_BURSTERR = ORD6 + 2;
		public const int ORD6_GPINPUT = ORD6 + 3;

		public const int DPHY_FILE_VERSION = 1;
		public const int DISPLAY_COL_INX = 1;
		/// <summary>
		/// OR-ed into a descriptor's cmdVal so DCS command codes and DSI non-packet commands never
		/// equal a plain data-type code, which is masked to 6 bits before lookup; DCS command 0x2C
		/// is stored as 0x12C.
		/// </summary>
		public const int DCS_CMD_FLAG = 0x100;
		public const int NONPKT_CMD_FLAG = 0x200;

		/// <summary>
		/// Pad modes returned by GetFieldInfo and used by BuildNumericString: none leaves the
		/// number unpadded, zero fills the field with '0', space fills it with ' '.
		/// </summary>
		public const int PAD_NONE = 0;
		public const int PAD_ZERO = 1;
		public const int PAD_SPACE = 2;

		/// <summary>
		/// With DISABLED every visible record gets a log row; with SHOW only records matching the
		/// filter are kept (EvalFilter negates the match); with FILTER matching records are hidden.
		/// </summary>
		public const int FILTER_MODE_DISABLED = 0;
		public const int FILTER_MODE_SHOW = 1;
		public const int FILTER_MODE_FILTER = 2;

		public const int ALIGN_RIGHT = 1;
		public const int ALIGN_CENTER = 2;
		public const int ALIGN_LEFT = 3;

		/// <summary>
		/// Reference points for GetTimeFieldValue; mode 1 subtracts nothing and shows absolute
		/// capture time.
		/// </summary>
		public const int TIME_REL_TO_START = 1;
		public const int TIME_REL_TO_PREV = 2;
		public const int TIME_REL_TO_TRIGGER = 3;
		public const int TIME_REL_TO_CURSOR1 = 4;
		public const int TIME_REL_TO_CURSOR2 = 5;

		/// <summary>
		/// Time references by name; BEGINTIME is time relative to the start of the capture.
		/// </summary>
		public enum PST
		{
			BEGINTIME = TIME_REL_TO_START,
		}

		/// <summary>
		/// Sizes the per-lane arrays in GetFieldValue; one data column, ORD5_DATA0 to ORD5_DATA3,
		/// exists per lane.
		/// </summary>
		public const int MAX_LANES = 4;
		public const int MAX_OPTIONS = 10;
		
		public int m_buildMnemCount = 0;
		public int[] m_buildMnemRecInx = new int[1024];

		public DPhyData m_dphyData = new DPhyData();

		/// <summary>
		/// Log-row indexes start at 1 because slot 0 of the log map is reserved; the cursor and
		/// trigger fields hold such rows, the RecInx fields hold record indexes.
		/// </summary>
		public int m_firstLogInxInView = 1;
		public int m_cursor1LogInx = 1;
		public int m_cursor2LogInx = 1;
		public int m_triggerLogInx = 1;

		public int m_cursor1RecInx = 1;
		public int m_cursor2RecInx = 1;

		public List<string> m_commonFields = new List<string>();

		/// <summary>
		/// m_logRowInxToRecInxMap holds record indexes in ascending order from slot 1 (slot 0 is
		/// set to -1 by a full build), so binary search works; the count includes slot 0, which
		/// makes the number of rows count - 1.
		/// </summary>
		public int m_logRowInxToRecInxMapCnt = 0;
		public int[] m_logRowInxToRecInxMap = new int[] { };

		/// <summary>
		/// Pseudo-descriptor whose fields are the union of every packet's fields; its mnemFields
		/// are added to the mnemonic of every packet in BuildMnem.
		/// </summary>
		public PktDesc m_allPktDesc = new PktDesc();
		public List<ColDesc> m_colDescList = new List<ColDesc>();
		public List<PktDesc> m_pktDescList = new List<PktDesc>();
		public List<FilterTerm> m_filterTermList = new List<FilterTerm>();
		public List<FilterTerm> m_searchTermList = new List<FilterTerm>();
		public List<View> m_views = new List<View>();
		public List<string> m_filterPktList = new List<string>();

		/// <summary>
		/// Names of the descriptors that stand for single packet bytes; BuildMnem checks this list
		/// to show the byte's value instead of adding extra fields.
		/// </summary>
		public string[] m_pktComponentNames;

		public bool m_ORLanes = true;
		public bool m_highlightSelected = m_defaultHighlightSelected;
		public int m_timeDispMode = 1;

		const int SETTINGS_FILE_VERSION = 4;

		public const int VIEW_ALL = 0;
		public const int VIEW_PACKET = 1;

		/// <summary>
		/// -1 marks the search count as stale; BuildLogMapping and changed search terms set it, and
		/// UpdateSearchCount refreshes it.
		/// </summary>
		public int       m_searchCnt = 0;
		public string    m_zeros;
		public bool      m_abort = false;
		/// <summary>
		/// While true, TIME_REL_TO_PREV reads m_buildingLogRecsPrevRecInx instead of the log map,
		/// because the map is being rewritten at that moment.
		/// </summary>
		public bool      m_buildingLogRecs = false;
		public int m_buildingLogRecsPrevRecInx = 0;

		/// <summary>
		/// Ring caches: row heights keyed by row index, PktInfo keyed by record index, and
		/// PktSupportInfo (computed ECC, CRC, line and frame) keyed by header index.
		/// </summary>
		public ObjectCacheMgr m_rowHeightCache;
		public ObjectCacheMgr m_pktInfoCache;
		public ObjectCacheMgr m_pktSupportCache;

		public bool m_allPktsInFilterList;
		public int m_filterMode;
		public int m_selectRowStart;
		public int m_selectRowEnd;
		public DataGridView m_grid;
		public bool m_dpi96;
		public float m_dashScale;
		public float m_questionMarkScale;
		public float m_charWidth;
		/// <summary>
		/// Compiled forms of the term lists, where entry i belongs to term i; they must be rebuilt
		/// with InitFastTermEval whenever the lists change, as the build and search paths do.
		/// </summary>
		public FastTermEval[] m_filterTermEvalList;
		public FastTermEval[] m_searchTermEvalList;

		public DPhyMgr()
		{
			// A run of '0' characters used as sample digits when measuring column widths;
			// Substring calls on it need a length no greater than this string.
			m_zeros = "00000000000000000000000000000000000000000000000000000000000000000000";
			m_rowHeightCache = new ObjectCacheMgr(0, 64);
			m_pktInfoCache = new ObjectCacheMgr(0, 4);
			m_pktSupportCache = new ObjectCacheMgr(0, 4);
		}

		public class RecViewCache
		{
			public bool  recInView = false;
			public int   recInx = -1;
			public int   hdrRecInx = 0;
			public int   pktByteInx = 0;
		}

		/// <summary>
		/// Fixed-size ring of id/object pairs: SetInfo overwrites the oldest slot and GetInfo scans
		/// linearly, so it suits the small sizes used here. Type lets the owner tag what kind of
		/// key the ids are.
		/// </summary>
		public class ObjectCacheMgr
		{
			private int m_size = 1 << 4;
			private int m_mask = (1 << 4) - 1;
			private int m_inx = 0;
			private CacheInfo[] m_cache;

			public int  Type { get; set;  }

			public ObjectCacheMgr(int type, int size)
			{
				//Round-up to smallest power of 2:
				for (int i = 0; i < 16; i++)
				{
					if (size <= (1 << i))
					{
						m_size = 1 << i;
						break;
					}
				}
				// With a power-of-two size, index & m_mask equals index % m_size, so the write
				// index can grow without bound and still wrap.
				m_mask = m_size - 1;

				m_cache = new CacheInfo[m_size];

				for (int i = 0; i < m_size; i++)
					m_cache[i] = new CacheInfo();

				Type = type;
			}

			/// <summary>
			/// Resetting m_inx to 0 also makes old ids unreachable, because GetInfo searches only
			/// slots below the write count.
			/// </summary>
			public void Reset()
			{
				m_inx = 0;
				for (int i = 0; i < m_size; i++)
					m_cache[i].info = null;
			}

			public class CacheInfo
			{
				public int id;
				public object info;
			}

			public object GetInfo(int id)
			{
				// Before the ring wraps, len is the number of entries written so far; after that
				// it is the write index masked to the ring size.
				int len = (m_inx >= m_size) ? (m_inx & m_mask) : m_inx;
				for (int i = 0; i < len; i++)
				if (m_cache[i].id == id)
					return m_cache[i].info;

				return null;
			}

			/// <summary>
			/// No search for an existing id is made, so a repeated id takes another slot, and
			/// GetInfo returns whichever copy sits in the lowest searched slot.
			/// </summary>
			public void SetInfo(int id, object info)
			{
				m_cache[m_inx & m_mask].id = id;
				m_cache[m_inx & m_mask].info = info;
				m_inx++;
			}
		}

		/// <summary>
		/// Handles a click in the Disp column by cycling the view state of the packet that holds
		/// the clicked grid row.
		/// </summary>
		public void DispCol_Click(int gridRowInx)
		{
			PktInfo info = new PktInfo();
			
			int recInx = GridRowInxToRecInx(gridRowInx);
			CycleMnemView(recInx);
		}

		/// <summary>
		/// True only when the record belongs to a packet whose header view state is VIEW_OPEN;
		/// records outside any packet return false.
		/// </summary>
		public bool IsRecInxInOpenMnem(int recInx)
		{
			int hdrRecInx = m_dphyData.MapRecInxToHdrRecInx(recInx);
			if (hdrRecInx == -1)
				return false;

			return m_dphyData.GetHdrViewState(hdrRecInx) == DPhyData.VIEW_OPEN;
		}

		/// <summary>
		/// Steps the packet's view state and then patches only that packet's slice of the log map
		/// instead of rebuilding it all.
		/// </summary>
		public void CycleMnemView(int	recInx)
		{
			int hdrRecInx = m_dphyData.MapRecInxToHdrRecInx(recInx);
			if (hdrRecInx == -1)
				return;

			// When m_allPktDesc has no mnemonic fields, a collapsed packet goes straight to open;
			// otherwise it moves to bracket and returns without touching visibility or the log
			// map.
			bool anyMnemFields = m_allPktDesc.mnemFields.Count == 0;

			int hdrViewState = m_dphyData.GetHdrViewState(hdrRecInx);
			if (hdrViewState == DPhyData.VIEW_COLLAPSED)
			{
				if (anyMnemFields)
				{
					m_dphyData.SetHdrViewState(hdrRecInx, DPhyData.VIEW_OPEN);
				}
				else
				{
					m_dphyData.SetHdrViewState(hdrRecInx, DPhyData.VIEW_BRACKET);
					return;
				}
			}
			else if (hdrViewState == DPhyData.VIEW_BRACKET)
			{
				m_dphyData.SetHdrViewState(hdrRecInx, DPhyData.VIEW_OPEN);
			}
			else // m_open
			{
				m_dphyData.SetHdrViewState(hdrRecInx, DPhyData.VIEW_COLLAPSED);
			}

			//Show/hide packet components
			m_dphyData.UpdateRecInxVisiblePktFlags(hdrRecInx, VIEW_PACKET);

			int startRecInx = 0;
			int endRecInx = 0;
			// A negative result means no record range is known for this header, so the log map
			// stays as it was.
			if (m_dphyData.MapHdrRecInxToRecInxBounds(hdrRecInx, ref startRecInx, ref endRecInx) < 0)
				return;

			AdjustLogMap(startRecInx, endRecInx);
		}

		/// <summary>
		/// Replaces the log rows covering records startRecInx..endRecInx with a freshly filtered
		/// slice, shifting the rows after it by the change in row count. For example, opening a
		/// packet that showed 1 row and now shows 6 moves the tail 5 slots right.
		/// </summary>
		public int AdjustLogMap(int startRecInx, int endRecInx)
		{
			// Finds the closest log row at or before the range start; if that row's record lies
			// before the range, the next row is the first one inside it.
			int startLogRecInx = RecInxToLogRowInx(startRecInx);
			Util.Clip(1, m_logRowInxToRecInxMapCnt, ref startLogRecInx);
			if (m_logRowInxToRecInxMap[startLogRecInx] < startRecInx)
				startLogRecInx++;

			// Likewise the end is the last row at or before endRecInx, stepping back one row when
			// the row found lies past the range.
			int endLogRecInx = RecInxToLogRowInx(endRecInx);
			Util.Clip(1, m_logRowInxToRecInxMapCnt, ref endLogRecInx);
			if (m_logRowInxToRecInxMap[endLogRecInx] > endRecInx)
				endLogRecInx--;

			// The record shown just before the slice seeds the previous-row time reference during
			// the rebuild.
			int prevRecInx = 0;
			if (ValidLogRowInx(startLogRecInx - 1))
				prevRecInx = m_logRowInxToRecInxMap[startLogRecInx - 1];

			// Both arrays are sized for the whole record span, since at most every record in the
			// range can be kept.
			int recCnt = endRecInx - startRecInx + 1;
			int logMapCnt = 0;
			int[] logMap = new int[recCnt];
			bool[] highlight = new bool[recCnt];
			bool prevRecFiltered = false;
			BuildLogMapping(startRecInx, recCnt, prevRecInx, ref logMapCnt, ref logMap, ref highlight, ref prevRecFiltered);

			//Adjust log map
			int deleteCnt = endLogRecInx - startLogRecInx + 1;
			if (deleteCnt < 0)
				deleteCnt = 0;

			// r is the net change in rows; for 2 old rows and 5 new ones r = 3.
			int r = logMapCnt - deleteCnt;

			if (r < 0)
			{
				// Shrinking copies forward from low to high so each source is read before it is
				// overwritten.
				for (int i = endLogRecInx + 1; i < m_logRowInxToRecInxMapCnt; i++)
					m_logRowInxToRecInxMap[i + r] = m_logRowInxToRecInxMap[i];
			}
			else if (r > 0)
			{
				// Growing copies backward from the end for the same reason; the room comes from
				// AllocBufs sizing the array for every record plus slot 0.
				for (int i = m_logRowInxToRecInxMapCnt - 1; i >= endLogRecInx + 1; i--)
					m_logRowInxToRecInxMap[i + r] = m_logRowInxToRecInxMap[i];
			}

			for (int i = 0; i < logMapCnt; i++)
			{
				m_logRowInxToRecInxMap[startLogRecInx + i] = logMap[i];
				
				// The first new row keeps its previous highlight unless rows inside the range were
				// filtered out above it, since this rebuild does not know whether the row before
				// the range was filtered. The highlight array is indexed by record offset.
				bool rowHighlight = highlight[logMap[i] - startRecInx];
				if (i > 0 || rowHighlight)
					m_dphyData.SetRecInxHighlight(logMap[i], rowHighlight);
			}

			// The count changes only after the new rows are written, so the loops above used the
			// old count.
			m_logRowInxToRecInxMapCnt += r;

			return 0;
		}

		/// <summary>
		/// Returns the log row of the next packet header after logRowInx, or 0 when there is none
		/// or the start row is below 1.
		/// </summary>
		public int NextPkt(int logRowInx)
		{
			if (logRowInx < 1)
				return 0;

			logRowInx++;
			for (; logRowInx < m_logRowInxToRecInxMapCnt; logRowInx++)
			{
				int recInx = m_logRowInxToRecInxMap[logRowInx];
				if (m_dphyData.IsHdrRecInx(recInx))
					return logRowInx;
			}

			return 0;
		}

		/// <summary>
		/// Returns the log row of the nearest packet header before logRowInx, stopping above slot
		/// 0, or 0 when there is none.
		/// </summary>
		public int PrevPkt(int logRowInx)
		{
			logRowInx--;
			for (; 0 < logRowInx; logRowInx--)
			{
				int recInx = m_logRowInxToRecInxMap[logRowInx];
				if (m_dphyData.IsHdrRecInx(recInx))
					return logRowInx;
			}

			return 0;
		}

		/// <summary>
		/// Moves to the first header of the frame just before or just after the frames the current
		/// row's packet belongs to; returns 0 when the row is out of range, the packet has no
		/// frame, or that frame does not exist.
		/// </summary>
		public int NextPrevFrame(int logRowInx, bool prev)
		{
			if (logRowInx < 1 || m_logRowInxToRecInxMapCnt <= logRowInx)
				return 0;

			int recInx = m_logRowInxToRecInxMap[logRowInx];
			int hdrRecInx = m_dphyData.MapRecInxToHdrRecInx(recInx);
			int[] frameInxs = m_dphyData.GetFrameInxs(hdrRecInx);
			if (frameInxs == null)
				return 0;

			int frameInx;
			// frameInxs is used with its first entry as the lowest frame and its last as the
			// highest, so a packet in frames 4 to 6 steps to 3 or 7.
			if (prev)
				frameInx = frameInxs[0] - 1;
			else
				frameInx = frameInxs[frameInxs.Length - 1] + 1;

			VideoInfo info = null;
			VideoInfoPerType pt = null;
			m_dphyData.GetFrame(frameInx, ref info, ref pt);

			if (info == null)
				return 0;

			// The frame's first header index is turned into a record index and then into the
			// closest log row, which may be an earlier row if that record is filtered out.
			recInx = m_dphyData.MapHdrRecInxToRecInx(info.firstHdrRecInx);
			if (recInx == -1)
				return 0;

			logRowInx = RecInxToLogRowInx(recInx);
			return logRowInx;
		}

		public bool IsTextColumn(int colInx)
		{
			return true;
		}

		public bool IsButtonColumn(int colInx)
		{
			return false;
		}

		/// <summary>
		/// Term lists are reset before descriptors are built; columns are rebuilt only on request,
		/// which Init does, because building columns needs the grid.
		/// </summary>
		public int InitInstance(bool initCol)
		{
			InitFilterTermList();
			InitSearchTermList();

			if (initCol)
				BuildColDesc();

			BuildPktDesc();

			return 0;
		}

		public int GetRecInxCount()
		{
			return m_dphyData.GetRecInxCount();
		}

		/// <summary>
		/// Highlight is stored per record in m_dphyData, so a log row's highlight is read through
		/// its record index.
		/// </summary>
		public bool GetLogRowHighlight(int logRowInx)
		{
			int recInx = LogRowInxToRecInx(logRowInx);
			return m_dphyData.GetRecInxHighlight(recInx);
		}

		/// <summary>
		/// Defines the grid columns in order; a column's index in m_colDescList is its column
		/// index. The flag locals all hold true, so each argument such as !visible reads as false.
		/// </summary>
		public void BuildColDesc()
		{
			bool readOnly   = true;
			bool visible    = true;
			bool fixedWidth = true;
			bool hasSymDef  = true;
		  bool   isNumeric = true;
			bool multiLine  = true;
			bool selected   = true;

			if (m_grid == null)
				return;

			// With no grid nothing is rebuilt, because NewColDesc measures widths on the grid.
			m_colDescList.Clear();

			//Create the columns and generate up the default field widths.

			//Sample must be column 0.
			NewColDesc("Sample", ORD0_SAMPLE,            0,  !fixedWidth, 0, readOnly, visible, !hasSymDef, isNumeric, !multiLine, !selected, Radix.Dec, null, NewBitList(0, 31), null);
			// Disp is the only fixed-width column, so GetFieldWidth keeps its 25 pixels; the
			// widths passed to the other columns are replaced by measured widths.
			NewColDesc("Disp",   ORD0_DISP,             25,   fixedWidth, 0, readOnly, visible, !hasSymDef, !isNumeric, !multiLine, !selected, Radix.None, null, NewBitList(0, 3), null);
			NewColDesc("Time",   ORD0_TIME,              0,  !fixedWidth, 0, readOnly, visible, hasSymDef, isNumeric, !multiLine, !selected, Radix.SymDef, null, NewBitList(0, 43), null);
			NewColDesc("Mnem",   ORD0_MNEM,            200,  !fixedWidth, 0, readOnly, visible, hasSymDef, !isNumeric, multiLine, !selected, Radix.SymDef, null, NewBitList(0, 0), null);
			NewColDesc("PktLen", ORD1_PKTLEN,            0,  !fixedWidth, 0, readOnly, visible, !hasSymDef, isNumeric, !multiLine, !selected, Radix.Dec, null, NewBitList(0, 19), null);
			NewColDesc("VC",     ORD3_VC,                0,  !fixedWidth, 0, readOnly, visible, !hasSymDef, isNumeric, !multiLine, !selected, Radix.Dec, null, NewBitList(0, 1), null);
			NewColDesc("DataType", ORD3_DATATYPE,        0,  !fixedWidth, 0, readOnly, visible, !hasSymDef, isNumeric, !multiLine, !selected, Radix.Hex, null, NewBitList(0, 5), null);
			NewColDesc("Data0",  ORD5_DATA0,             0,  !fixedWidth, 0, readOnly, visible, !hasSymDef, isNumeric, !multiLine, !selected, Radix.Hex, null, NewBitList(0, 7), null);
			NewColDesc("Data1",  ORD5_DATA1,             0,  !fixedWidth, 0, readOnly, visible, !hasSymDef, isNumeric, !multiLine, !selected, Radix.Hex, null, NewBitList(0, 7), null);
			NewColDesc("Data2",  ORD5_DATA2,             0,  !fixedWidth, 0, readOnly, visible, !hasSymDef, isNumeric, !multiLine, !selected, Radix.Hex, null, NewBitList(0, 7), null);
			NewColDesc("Data3",  ORD5_DATA3,             0,  !fixedWidth, 0, readOnly, visible, !hasSymDef, isNumeric, !multiLine, !selected, Radix.Hex, null, NewBitList(0, 7), null);
			NewColDesc("ECC",    ORD2_ECC,               0,  !fixedWidth, 0, readOnly, visible, !hasSymDef, isNumeric, !multiLine, !selected, Radix.Hex, null, NewBitList(0, 5), null);
			NewColDesc("ExpECC", ORD2_EXPECC,            0,  !fixedWidth, 0, readOnly, visible, !hasSymDef, isNumeric, !multiLine, !selected, Radix.Hex, null, NewBitList(0, 5), null);
			NewColDesc("ECCOk",  ORD2_ECCOK,             0,  !fixedWidth, 0, readOnly, visible, hasSymDef, isNumeric, !multiLine, !selected, Radix.SymDef, null, NewBitList(0, 1), null);
			NewColDesc("CRC",    ORD2_CRC,               0,  !fixedWidth, 0, readOnly, visible, !hasSymDef, isNumeric, !multiLine, !selected, Radix.Hex, null, NewBitList(0, 15), null);
			NewColDesc("ExpCRC", ORD2_EXPCRC,            0,  !fixedWidth, 0, readOnly, visible, !hasSymDef, isNumeric, !multiLine, !selected, Radix.Hex, null, NewBitList(0, 15), null);
			NewColDesc("CRCOk",  ORD2_CRCOK,             0,  !fixedWidth, 0, readOnly, visible, hasSymDef, isNumeric, !multiLine, !selected, Radix.SymDef, null, NewBitList(0, 1), null);
			NewColDesc("DCSCmd", ORD1_DCSCMD,            0,  !fixedWidth, 0, readOnly, visible, !hasSymDef, isNumeric, !multiLine, !selected, Radix.Hex, null, NewBitList(0, 7), null);
			NewColDesc("Param1", ORD1_PARAM1,            0,  !fixedWidth, 0, readOnly, visible, !hasSymDef, isNumeric, !multiLine, !selected, Radix.Hex, null, NewBitList(0, 15), null);
			NewColDesc("Param2", ORD1_PARAM2,            0,  !fixedWidth, 0, readOnly, visible, !hasSymDef, isNumeric, !multiLine, !selected, Radix.Hex, null, NewBitList(0, 15), null);
			NewColDesc("Param3", ORD1_PARAM3,            0,  !fixedWidth, 0, readOnly, visible, !hasSymDef, isNumeric, !multiLine, !selected, Radix.Hex, null, NewBitList(0, 15), null);
			NewColDesc("Trig",   ORD0_TRIG,              0,  !fixedWidth, 0, readOnly, visible, hasSymDef, isNumeric, !multiLine, !selected, Radix.SymDef, null, NewBitList(0, 1), null);
			NewColDesc("BurstErr", ORD6_BURSTERR,        0,  !fixedWidth, 0, readOnly, visible, hasSymDef, isNumeric, !multiLine, !selected, Radix.SymDef, null, NewBitList(0, 1), null);
			NewColDesc("BusOwn",   ORD6_BUSOWN,          0,  !fixedWidth, 0, readOnly, visible, hasSymDef, isNumeric, !multiLine, !selected, Radix.SymDef, null, NewBitList(0, 3), null);
			NewColDesc("Frame",    ORD3_FRAME,           0,  !fixedWidth, 0, readOnly, visible, !hasSymDef, isNumeric, !multiLine, !selected, Radix.Dec, null, NewBitList(0, 11), null);
			NewColDesc("ActLine",  ORD3_ACTLINE,         0,  !fixedWidth, 0, readOnly, visible, !hasSymDef, isNumeric, !multiLine, !selected, Radix.Dec, null, NewBitList(0, 15), null);
			NewColDesc("LPSeq",  ORD4_LPSEQ,             0,  !fixedWidth, 0, readOnly, visible, hasSymDef, isNumeric, !multiLine, !selected, Radix.SymDef, null, NewBitList(0, 3), null);
			NewColDesc("LP0",    ORD4_LP0,               0,  !fixedWidth, 0, readOnly, visible, hasSymDef, isNumeric, !multiLine, !selected, Radix.SymDef, null, NewBitList(0, 1), null);
			NewColDesc("LP1",    ORD4_LP1,               0,  !fixedWidth, 0, readOnly, visible, hasSymDef, isNumeric, !multiLine, !selected, Radix.SymDef, null, NewBitList(0, 1), null);
			NewColDesc("LP2",    ORD4_LP2,               0,  !fixedWidth, 0, readOnly, visible, hasSymDef, isNumeric, !multiLine, !selected, Radix.SymDef, null, NewBitList(0, 1), null);
			NewColDesc("LP3",    ORD4_LP3,               0,  !fixedWidth, 0, readOnly, visible, hasSymDef, isNumeric, !multiLine, !selected, Radix.SymDef, null, NewBitList(0, 1), null);
			NewColDesc("LPClk",  ORD4_LPCLK,             0,  !fixedWidth, 0, readOnly, visible, hasSymDef, isNumeric, !multiLine, !selected, Radix.SymDef, null, NewBitList(0, 1), null);
			NewColDesc("Lane",   ORD5_LANE,              0,  !fixedWidth, 0, readOnly, visible, !hasSymDef, isNumeric, !multiLine, !selected, Radix.Dec, null, NewBitList(0, 2), null);
			NewColDesc("GPIn",   ORD6_GPINPUT,           0,  !fixedWidth, 0, readOnly, visible, !hasSymDef, isNumeric, !multiLine, !selected, Radix.Dec, null, NewBitList(0, 1), null);
		}

		/// <summary>
		/// Holds deep copies made by SavePktDescList so changes made to descriptors in an edit can
		/// be discarded.
		/// </summary>
		private List<PktDesc> m_savePktDescList = new List<PktDesc>();

		/// <summary>
		/// Copies each descriptor, so later edits to m_pktDescList do not reach the saved list.
		/// </summary>
		public void SavePktDescList()
		{
			m_savePktDescList.Clear();
			foreach (PktDesc pd in m_pktDescList)
				m_savePktDescList.Add(new PktDesc(pd));
		}

		/// <summary>
		/// Swaps the saved list back in and starts a new empty save list; restoring without a prior
		/// save leaves the packet list empty.
		/// </summary>
		public void RestorePktDescList()
		{
			m_pktDescList = m_savePktDescList;
			m_savePktDescList = new List<PktDesc>();
		}

		/// <summary>
		/// Rebuilds every packet descriptor. Order matters twice: SetCommonPktFields changes the
		/// fields given to each later NewPktDesc, and FindPktDesc by code returns the first match,
		/// so earlier entries win code conflicts.
		/// </summary>
		public void BuildPktDesc()
		{
			m_pktDescList.Clear();

			SetCommonPktFields("Mnem", "Trig", "Lane", "LPSeq", "LP0", "LP1", "LP2", "LP3", "LPClk",
				                      "Data0", "Data1", "Data2", "Data3");

			// LP and HS signaling states use viewMask 1, so GetPktList offers them only in
			// VIEW_ALL (bit 0), not in VIEW_PACKET.
			NewPktDesc(1, 17, "LP-Unk", -1);
			NewPktDesc(1, 17, "Stop", -1);
			NewPktDesc(1, 17, "LP-Rqst", -1);
			NewPktDesc(1, 17, "LP-320", -1);
			NewPktDesc(1, 17, "LP-3202", -1);
			NewPktDesc(1, 17, "BTA", -1);
			NewPktDesc(1, 17, "BTA-Exit", -1);
			NewPktDesc(1, 17, "LP-3201", -1);
			NewPktDesc(1, 17, "LP-Esc", -1);
			NewPktDesc(1, 17, "LP-Esc-Exit", -1);
			NewPktDesc(1, 17, "HS-Rqst", -1);
			NewPktDesc(1, 17, "HS-Prepare", -1);
			NewPktDesc(1, 17, "HS-Zero", -1);
			NewPktDesc(1, 17, "HS-Sync", -1);
			NewPktDesc(1, 17, "HS-Trail", -1);
			NewPktDesc(1, 17, "SkewCal-Sync", -1);
			NewPktDesc(1, 17, "AltCal-Sync", -1);

			//Add HS burst group
			NewPktDesc(3, 18, "HS Burst Err", -1);
			// Burst descriptors use viewMask 3 and therefore appear in both views.
			NewPktDesc(3, 18, "Skew Calibration", -1);
			NewPktDesc(3, 18, "Alt Calibration", -1);
			NewPktDesc(3, 18, "HS Raw", -1);
			NewPktDesc(3, 18, "HS Bytes", -1);
			NewPktDesc(3, 18, "LPDT Bytes", -1);
			NewPktDesc(3, 18, "Escape Bytes", -1);
			NewPktDesc(3, 18, "Escape Pkt", -1);

			// Common fields for real packets, set before the standard-specific command tables are
			// added.
			SetCommonPktFields("Mnem", "VC", "DataType", "PktLen", "Param1", "Param2", "Param3", "ECC", "ExpECC", "ECCOk", "CRC", "ExpCRC", "CRCOk", "BurstErr", "Trig", 
				        "Lane", "LPSeq", "LP0", "LP1", "LP2", "LP3", "LPClk", "Data0", "Data1", "Data2", "Data3");

			// The CSI command table supplies one descriptor per command code; commands with a
			// video format also get Frame and ActLine, and sync and blanking packets get Frame.
			if (G.m_isCSI)
			{
				int rawFormat = 0;
				
				foreach (DPhyDecoderHS.CmdDef cmdDef in DPhyDecoderHS.CmdDefs.m_CSICmdDefList)
				{
					NewPktDesc(3, cmdDef.cmdGroup, cmdDef.name, cmdDef.cmdCode);

					if (DPhyDecoderHS.CmdDefs.CSIVideoCmdCodeToFormat(cmdDef.cmdCode, true, ref rawFormat))
					{
						AddFieldsToPkts(new string[] { cmdDef.name }, "Frame", "ActLine");
					}

					if (cmdDef.name == "Frame Start" || cmdDef.name == "Frame End" ||
					    cmdDef.name == "Line Start" || cmdDef.name == "Line End" ||
							cmdDef.name == "Blanking Packet")
					{
						AddFieldsToPkts(new string[] { cmdDef.name }, "Frame");
					}
				}
			}
			else if (G.m_isDSI)
			{
				int videoFmt = 0;

				foreach (DPhyDecoderHS.CmdDef cmdDef in DPhyDecoderHS.CmdDefs.m_DSICmdDefList)
				{
					// Entries with code 0xFE are stored under their non-packet command plus
					// NONPKT_CMD_FLAG, which is how escape commands are later matched in
					// GetPktDesc.
					if (cmdDef.cmdCode == 0xFE)
						NewPktDesc(3, cmdDef.cmdGroup, cmdDef.name, NONPKT_CMD_FLAG | cmdDef.nonPktCmd);
					else
						NewPktDesc(3, cmdDef.cmdGroup, cmdDef.name, cmdDef.cmdCode);

					// Every DSI packet gets BusOwn, which shows whether the host or the device
					// drove the record.
					AddFieldsToPkts(new string[] { cmdDef.name }, "BusOwn");

					if (DPhyDecoderHS.CmdDefs.DSIVideoCmdCodeToFormat(cmdDef.cmdCode, ref videoFmt))
					{
						AddFieldsToPkts(new string[] { cmdDef.name }, "Frame", "ActLine");
					}

					if (cmdDef.name == "VSync Start" || cmdDef.name == "VSync End" ||
							cmdDef.name == "HSync Start" || cmdDef.name == "HSync End" ||
							cmdDef.name == "Blanking Packet")
					{
						AddFieldsToPkts(new string[] { cmdDef.name }, "Frame");
					}
				}

				// DCS descriptors added below also carry DCSCmd, so the common fields change
				// before they are created.
				SetCommonPktFields("Mnem", "VC", "DataType", "PktLen", 
					                          "DCSCmd", "Param1", "Param2", "Param3", 
																			"ECC", "ExpECC", "ECCOk", 
				                                  "CRC", "ExpCRC", "CRCOk", 
																			"BurstErr", "Trig", "Lane", "BusOwn", 
																			"LPSeq", "LP0", "LP1", "LP2", "LP3", 
																			"LPClk", "Data0", "Data1", "Data2", "Data3");


				// DCS descriptors use DCS_CMD_FLAG | command so they never match a data-type
				// lookup and are reached only through DCS_CMD_FLAG lookups.
				foreach (DPhyDecoderHS.DCSCmdDef cmdDef in DPhyDecoderHS.CmdDefs.m_DCSAllCmdsList)
				{
					NewPktDesc(3, cmdDef.cmdGroup, cmdDef.name, DCS_CMD_FLAG | cmdDef.DCSCmd);
				}
			}

			// Custom descriptors are chosen in GetPktDesc by the option lists of custom data types
			// and DCS commands, not by cmdVal, which is -1.
			NewPktDesc(3, 1, "Custom Long Pkt", -1);
			NewPktDesc(3, 1, "Custom Short Pkt", -1);
			NewPktDesc(3, 1, "Custom Long DCS Pkt", -1);
			NewPktDesc(3, 1, "Custom Short DCS Pkt", -1);

			NewPktDesc(3, 18, "Unknown DCS Pkt", -1);
			NewPktDesc(3, 18, "Unknown Pkt", -1);

			//Add pkt components
			SetCommonPktFields("Mnem", "LP0", "LP1", "LP2", "LP3",
																			"LPClk", "Lane", "LPSeq", 
																			"Data0", "Data1", "Data2", "Data3");

			// Component descriptors in group 16 name single packet bytes; GetPktDesc picks one
			// from the byte's position and BuildMnem shows the byte value.
			m_pktComponentNames = new string[] { "WordCnt0", "WordCnt1", "Hdr[1]", "Hdr[2]", "ECC", "DCSCmd", 
					"CRC[0]", "CRC[1]",  "Payload", "DCSPayload"};

			foreach (string s in m_pktComponentNames)
			{
				NewPktDesc(3, 16, s, -1);
			}

			//Add these two pkts last:
			NewPktDesc(3, -1, "SymErr?", -1);
			// NA? has viewMask 0, so no view lists it; like SymErr? its name ends in '?', which
			// GetPktList and GetSymbolicFieldValues skip.
			NewPktDesc(0, -1, "NA?", -1);

			// The all-packets descriptor is built last so its field union covers every descriptor
			// above.
			CreateAllPktDesc();
		}

		public string[] GetFieldCategories()
		{
			string[] cats = new string[] { "All" };
			return cats;
		}

		/// <summary>
		/// Only the "All" category is known; addsubcol drops the Sample column from the result, and
		/// any other category yields an empty list.
		/// </summary>
		public List<ColDesc> GetFieldsInCategory(string category, bool searchable, bool addsubcol)
		{
			List<ColDesc> colDescs = new List<ColDesc>();

			if (category == "All")
			{
				for (int i = 0; i < m_colDescList.Count; i++)
				{
					ColDesc cd = m_colDescList[i];
					if (addsubcol && cd.name == "Sample")
						continue;

					colDescs.Add(cd);
				}
			}

			return colDescs;
		}


		/// <summary>
		/// Fills pktInfo for a visible record and creates it when null; hdrRecInx stays -1 for
		/// hidden records and for records outside any packet.
		/// </summary>
		public bool RecInView(int recInx, ref PktInfo pktInfo)
		{
			if (pktInfo == null)
				pktInfo = new PktInfo();

			pktInfo.hdrRecInx = -1;
			if (!m_dphyData.GetRecInxVisible(recInx))
				return false;

			m_dphyData.MapRecInxToPktInfo(recInx, ref pktInfo);

			return true;
		}

		/// <summary>
		/// Both overloads store info in the PktInfo cache under recInx, so the next GetPktDesc for
		/// that record returns without reclassifying.
		/// </summary>
		public PktDesc CachePktDesc(int recInx, PktInfo info, string pktDescName)
		{
			info.pktDesc = FindPktDesc(pktDescName);
			m_pktInfoCache.SetInfo(recInx, info);

			return info.pktDesc;
		}
		public PktDesc CachePktDesc(int recInx, PktInfo info, PktDesc pktDesc)
		{
			info.pktDesc = pktDesc;
			m_pktInfoCache.SetInfo(recInx, info);

			return pktDesc;
		}

		public PktDesc GetPktDesc(int recInx)
		{

			PktInfo info = new PktInfo();

			return GetPktDesc(recInx, ref info);
		}

		/// <summary>
		/// Classifies a record into a descriptor: a signaling state for records outside packets, a
		/// burst type, a whole packet on its first byte, or a component name for later bytes. info
		/// is replaced by the cached or newly filled PktInfo.
		/// </summary>
		public PktDesc GetPktDesc(int recInx, ref PktInfo info)
		{
			// The cached object is returned as is, so callers share it and must not change it in
			// ways later readers would see.
			info = (PktInfo) m_pktInfoCache.GetInfo(recInx);
			if (info != null)
				return info.pktDesc;

			if (RecInView(recInx, ref info))
			{
				// A record outside any packet gets a descriptor only when LP/HS signaling is
				// shown; otherwise it falls through to a null descriptor.
				if (info.hdrRecInx == -1)
				{
					if (m_dphyData.m_options.m_showLPHSSignaling)
					{
						int[] laneInxs = null;
						bool hsBurst = false;
						bool isPending = false;
						// Negative lane ordinals from GetRecInxLane stand for HS burst phases, and
						// each listed code maps to a named descriptor; other codes fall through to
						// a null descriptor.
						int  recOrd = m_dphyData.GetRecInxLane(recInx, ref laneInxs, ref hsBurst, ref isPending);
						if (hsBurst)
						{
							if (recOrd == -3)
								return CachePktDesc(recInx, info, "HS-Zero");
							else if (recOrd == -4)
								return CachePktDesc(recInx, info, isPending ? "LPDT" : "HS-Sync");
							else if (recOrd == -5)
								return CachePktDesc(recInx, info, "HS-Trail");
							else if (recOrd == -6)
								return CachePktDesc(recInx, info, "SkewCal-Sync");
							else if (recOrd == -8)
								return CachePktDesc(recInx, info, "AltCal-Sync");
						}
						else
						{
							// Outside HS bursts, the state of lane 0's LP sequence is turned into
							// a name such as Stop or BTA and looked up as a descriptor.
							int v = m_dphyData.GetLane0SeqState(recInx);
							string s = m_dphyData.GetLane0SeqStateString(v);
							return CachePktDesc(recInx, info, FindPktDesc(s));
						}
					}
				}
				else
				{
					int pktByteInx = info.pktByteInx;
					byte[] pktBytes = info.pktBytes;
					PktDesc pktDesc = null;

					if (pktBytes != null)
					{
						// Burst-type flags come before packet decoding: in each flagged case byte
						// 0 gets the burst descriptor and every later byte is Payload.
						if (ExtensionMethods.IsFlagSet(info.flags, 899))
						{
							if (ExtensionMethods.IsFlagSet(info.flags, 1))
							{
								if (pktByteInx == 0)
									return CachePktDesc(recInx, info, "HS Burst Err");

								return CachePktDesc(recInx, info, "Payload");
							}
							else if (ExtensionMethods.IsFlagSet(info.flags, 256))
							{
								if (pktByteInx == 0)
								{
									if (ExtensionMethods.IsFlagSet(info.flags, 2048))
										return CachePktDesc(recInx, info, "Alt Calibration");
									else
										return CachePktDesc(recInx, info, "Skew Calibration");
								}
								
								return CachePktDesc(recInx, info, "Payload");
							}
							else if (ExtensionMethods.IsFlagSet(info.flags, 2))
							{
								if (pktByteInx == 0)
									return CachePktDesc(recInx, info, "HS Raw");

								return CachePktDesc(recInx, info, "Payload");
							}
							else if (ExtensionMethods.IsFlagSet(info.flags, 512))
							{
								if (pktByteInx == 0)
								{
									if (ExtensionMethods.IsFlagSet(info.flags, 4))
										return CachePktDesc(recInx, info, "LPDT Bytes");

									else if (ExtensionMethods.IsFlagSet(info.flags, 128))
										return CachePktDesc(recInx, info, "Escape Bytes");

									return CachePktDesc(recInx, info, "HS Bytes");
								}
								
								return CachePktDesc(recInx, info, "Payload");
							}
							else if (ExtensionMethods.IsFlagSet(info.flags, 128))
							{
								// The escape command is byte 0, looked up under NONPKT_CMD_FLAG
								// with mask 1, which admits only descriptors in cmdGroup 0; an
								// unknown command becomes Escape Pkt.
								int escCmd = (int) pktBytes[0];
								pktDesc = FindPktDesc(NONPKT_CMD_FLAG | escCmd, 1);

								if (pktByteInx == 0)
								{
									if (pktDesc != null)
										return CachePktDesc(recInx, info, pktDesc);

									return CachePktDesc(recInx, info, "Escape Pkt");
								}

								return CachePktDesc(recInx, info, "Payload");
							}
						}

						//Else pkt component or minimal packet
						int groupMask;

						// For DSI, host packets may match any group except 2 and device packets
						// only group 2, since FindPktDesc tests (1 << cmdGroup) against the mask;
						// CSI allows every group.
						bool recIsHost = m_dphyData.IsHostPkt(info.hdrRecInx);
						groupMask = -1;
						if (G.m_isDSI)
						{
							if (recIsHost)
								groupMask &= ~4;
							else
								groupMask = 4;
						}

						if (pktBytes.Length == 0)
							return CachePktDesc(recInx, info, "Unknown Pkt");

						// Custom data types are compared against the full byte 0 before the
						// virtual-channel bits are stripped below.
						int dataType = (int) pktBytes[0];

						if (pktByteInx == 0)
						{
							if (m_dphyData.m_options.m_customShortDataTypes.Contains(dataType))
							{
								return CachePktDesc(recInx, info, "Custom Short Pkt");
							}
							else if (m_dphyData.m_options.m_customLongDataTypes.Contains(dataType))
							{
								return CachePktDesc(recInx, info, "Custom Long Pkt");
							}
						}

						// Keeps the 6-bit data type and drops the virtual-channel bits, so byte
						// 0x79 and byte 0x39 both look up type 0x39.
						dataType &= 63;
						pktDesc = FindPktDesc(dataType, groupMask);

						bool isDCSPkt = false;
						bool isWritePktMemory = false;

						if (pktDesc != null)
						{
							// For these DSI types the DCS command is in byte 1, and for type 0x39
							// it is in byte 4, after the 4 header bytes.
							isDCSPkt = G.m_isDSI && (pktDesc.cmdVal == 0x05 || pktDesc.cmdVal == 0x15 || pktDesc.cmdVal == 0x06);
			        isWritePktMemory = G.m_isDSI && (pktDesc.cmdVal == 0x39);
						}

						if (pktByteInx == 0)
						{
							if (pktDesc != null)
							{
								if (!isDCSPkt && !isWritePktMemory)
									return CachePktDesc(recInx, info, pktDesc);
								else  if (pktBytes.Length >= 2)
								{
									// A DCS packet too short to hold its command byte, or a 0x39
									// packet shorter than 5 bytes, does not return here and ends
									// with a null descriptor.
									int DCSCmd = (int) pktBytes[1];
									bool haveDCSCmd = true;

									if (isWritePktMemory)
									{
										if (pktBytes.Length < 5)
											haveDCSCmd = false;
										else
											DCSCmd = (int) pktBytes[4];
									}

									// Custom DCS lists are checked before the DCS table, and an
									// unmatched command becomes Unknown DCS Pkt.
									if (haveDCSCmd)
									{
										if (m_dphyData.m_options.m_customShortDCSCmds.Contains(DCSCmd))
											return CachePktDesc(recInx, info, "Custom Short DCS Pkt");

										if (m_dphyData.m_options.m_customLongDCSCmds.Contains(DCSCmd))
											return CachePktDesc(recInx, info, "Custom Long DCS Pkt");

										pktDesc = FindPktDesc(DCS_CMD_FLAG | DCSCmd, -1);
										if (pktDesc != null)
											return CachePktDesc(recInx, info, pktDesc);

										return CachePktDesc(recInx, info, "Unknown DCS Pkt");
									}
								}
							}
							else  //Not a known pkt
								return CachePktDesc(recInx, info, "Unknown Pkt");
						}
						else
						{
							// Names packet bytes by position. For a 10-byte long packet: bytes 1
							// and 2 are WordCnt0 and WordCnt1, 3 is ECC, 4 to 7 are Payload, 8 and
							// 9 are CRC[0] and CRC[1]; a 4-byte short packet has Hdr[1] or DCSCmd,
							// Hdr[2] and ECC.
							if (pktByteInx == 1)
							{
								if (pktBytes.Length > 4)
									return CachePktDesc(recInx, info, "WordCnt0");

								if (isDCSPkt)
									return CachePktDesc(recInx, info, "DCSCmd");

								return CachePktDesc(recInx, info, "Hdr[1]");
							} 

							if (pktByteInx == 2)
							{
								if (pktBytes.Length <= 4)
									return CachePktDesc(recInx, info, "Hdr[2]");

								return CachePktDesc(recInx, info, "WordCnt1");
							} 

							if (pktByteInx == 3)
								return CachePktDesc(recInx, info, "ECC");

							// The CRC tests come after byte 3, so in a 4-byte short packet byte 3
							// stays ECC and bytes 2 and 3 are never named CRC.
							if (pktByteInx == pktBytes.Length - 2)
								return CachePktDesc(recInx, info, "CRC[0]");

							if (pktByteInx == pktBytes.Length - 1)
								return CachePktDesc(recInx, info, "CRC[1]");

							if (isWritePktMemory)
							{
								if (pktByteInx == 4)
									return CachePktDesc(recInx, info, "DCSCmd");

								return CachePktDesc(recInx, info, "DCSPayload");
							}

							return CachePktDesc(recInx, info, "Payload");
						}
					}
				}
			}

			// Records that fit no case are cached with a null descriptor too, so repeated lookups
			// for them stay cheap.
			info.pktDesc = null;
			m_pktInfoCache.SetInfo(recInx, info);

			return null;
		}

		/// <summary>
		/// Rebuilds the whole log map from every visible record, applying the filter per packet and
		/// marking the first kept row after filtered records. logMapStatus gets whole-percent
		/// progress, and setting m_abort stops the build early.
		/// </summary>
		public void BuildLogMapping(Util.CallbackORetI logMapStatus)
		{
			int hdrRecInx = -1;
			int startRecInx = -1;
			int endRecInx = -1;
			bool filterHdr = false;
			bool filterResults = true;
			bool highlightRow = false;
			int logInx = 1;

			int rowCnt = GetRecInxCount();
			int oldPctComplete = 0;

			try
			{
				m_abort = false;

				// Highlight and visibility flags are reset before the scan because the loop only
				// ever sets them.
				m_dphyData.ClearRecInxHighlightFlags();
				m_dphyData.UpdateRecInxVisibleFlags();

				// Any earlier search count no longer matches the new row set.
				m_searchCnt = -1;
			
				m_buildingLogRecs = true;
				m_buildingLogRecsPrevRecInx = 0;

				// Slot 0 gets -1 so it sorts below every record index and binary search never
				// returns it for a real record.
				if (m_logRowInxToRecInxMap.Length > 0)
					m_logRowInxToRecInxMap[0] = -1;

				// Compiles the current filter terms; EvalFilter reads m_filterTermEvalList, so
				// this must happen before the loop.
				InitFilterTermEval();

				for (int recInx = 0; recInx < rowCnt; recInx++)
				{
					// The callback fires only when the whole percentage rises, at most about 100
					// times per build.
					int pctComplete = (int) (100.0 * recInx / rowCnt);
					if (pctComplete > oldPctComplete)
					{
						if (logMapStatus != null)
							logMapStatus(pctComplete);
					}

					oldPctComplete = pctComplete;

					if (m_abort)
						break;

					if (!m_dphyData.GetRecInxVisible(recInx))
						continue;

					if (m_filterMode == FILTER_MODE_DISABLED)
						m_logRowInxToRecInxMap[logInx++] = recInx;
					else
					{
						// hdrRecInx starts at -1 with endRecInx -1, so the first visible record
						// moves to header 0; after that it advances one header each time a record
						// passes the current packet's end.
						if (recInx > endRecInx)
						{
							hdrRecInx++;
							m_dphyData.MapHdrRecInxToRecInxBounds(hdrRecInx, ref startRecInx, ref endRecInx);
						}

						// Records after a packet's first record reuse the header's result, so a
						// packet is kept or dropped as one unit.
						if (recInx > startRecInx && recInx <= endRecInx)
							filterResults = filterHdr;
						else
						{
							filterResults = EvalFilter(recInx);
							if (recInx == startRecInx)
								filterHdr = filterResults;
						}

						// filterResults true means the record is dropped; a kept record right
						// after a dropped one is highlighted to mark the gap.
						if (!filterResults)
						{
							m_logRowInxToRecInxMap[logInx++] = recInx;
							if (highlightRow)
								m_dphyData.SetRecInxHighlight(recInx, true);
							
							m_buildingLogRecsPrevRecInx = recInx;
						}
						
						highlightRow = filterResults;
					}
				}

				// logInx began at 1, so keeping 3 rows leaves the count at 4, slot 0 included.
				m_logRowInxToRecInxMapCnt = logInx;
				m_buildingLogRecs = false;
			}
			catch (Exception ex)
			{
				Console.WriteLine(ex.ToString());
			}
		}

		/// <summary>
		/// Rebuilds the mapping for a slice of records, the same way as the full build, into
		/// caller-supplied arrays of size recCnt. The highlight array is indexed by record offset
		/// while logMap is indexed by kept row.
		/// </summary>
		public void BuildLogMapping(int recInxStart, int recCnt, int prevVisibleRecInx, ref int logMapCnt, 
			ref int[] logMap, ref bool[] highlight, ref bool prevRecFiltered)
		{
			// Like the full build, any previous search count becomes stale.
			m_searchCnt = -1;

			logMapCnt = 0;

			m_buildingLogRecs = true;

			m_buildingLogRecsPrevRecInx = prevVisibleRecInx;

			// The scan starts at the packet holding recInxStart, so a slice beginning inside a
			// packet still inherits that packet's header result.
			int hdrRecInx = m_dphyData.MapRecInxToHdrRecInx(recInxStart);
			int startRecInx = -1;
			int endRecInx = -1;
			bool filterHdr = false;
			m_dphyData.MapHdrRecInxToRecInxBounds(hdrRecInx, ref startRecInx, ref endRecInx);
			bool filterResults = true;

			prevRecFiltered = false;

			InitFilterTermEval();

			for (int recInx = recInxStart; recInx < recInxStart + recCnt; recInx++)
			{
				if (!m_dphyData.GetRecInxVisible(recInx))
					continue;

				if (m_filterMode == FILTER_MODE_DISABLED)
					logMap[logMapCnt++] = recInx;
				else
				{
					if (recInx > endRecInx)
					{
						hdrRecInx++;
						m_dphyData.MapHdrRecInxToRecInxBounds(hdrRecInx, ref startRecInx, ref endRecInx);
					}

					if (recInx > startRecInx && recInx <= endRecInx)
						filterResults = filterHdr;
					else
					{
						filterResults = EvalFilter(recInx);
						if (recInx == startRecInx)
							filterHdr = filterResults;
					}

					if (!filterResults)
					{
						logMap[logMapCnt++] = recInx;
						if (prevRecFiltered)
							highlight[recInx - recInxStart] = true;

						m_buildingLogRecsPrevRecInx = recInx;
					}

					prevRecFiltered = filterResults;
				}
			}

			m_buildingLogRecs = false;
		}

		/// <summary>
		/// Takes the data type from the low 6 bits of the packet's first byte and formats it as a
		/// normal, not write-memory, payload.
		/// </summary>
		public void GetVideoPayloadMnem(PktInfo info, ref string mnem)
		{
			int dataType = info.pktBytes[0] & 0x3F;
			GetVideoPayloadMnem(info, false, dataType, ref mnem);
		}

		/// <summary>
		/// Builds a pixel mnemonic for the payload byte in info when that byte starts a pixel;
		/// otherwise mnem stays "???". The data type picks the DSI or CSI formatter.
		/// </summary>
		public void GetVideoPayloadMnem(PktInfo info, bool isWriteMemory, int dataType, ref string mnem)
		{
			long pixData = 0;
			int pixNum = 0;

			bool showCSI = G.m_isCSI;
			bool showDSI = G.m_isDSI;

			// Data-type groups handled by each formatter; a type in none of them leaves "???" in
			// mnem.
			int[] rgb1 = { 0x0E, 0x1E, 0x3E, 0x0D, 0x1D, 0x2E };
			int[] ycbcr = { 0x3D, 0x2C, 0x1C, 0x0C };
			int[] rgb2 = { 0x20, 0x21, 0x22, 0x23, 0x24 };
			int[] ycc = { 0x19, 0x18, 0x1A, 0x1D, 0x1C, 0x1F, 0x1E };
			int[] raw = { 0x28, 0x29, 0x2A, 0x2B, 0x2C, 0x2D, 0x2E, 0x2F };

			mnem = "???";

			// Only payloads of viable host packets that start a pixel are decoded; IsVideoPixStart
			// also supplies the packed pixel bits and the pixel number.
			if (!m_dphyData.IsViableHostPkt(info.hdrRecInx))
				return;

			if (!m_dphyData.IsVideoPixStart(isWriteMemory, dataType, info.pktByteInx, 
				info, ref pixData, ref pixNum))
				return;

			if (showDSI)
			{
				// Type 0x0B shows the raw byte, counted from the payload start: byte 4, or byte 5
				// in a write-memory packet.
				if (dataType == 0x0B)
				{
					int baseInx = isWriteMemory ? 5 : 4;
					mnem = "D[" + (info.pktByteInx - baseInx).ToString() + "]   =\t" + string.Format("{0:X2}h", info.pktBytes[info.pktByteInx]);
				}
				else if (rgb1.Contains(dataType))
					BuildDSIRGBVideoPayloadMnem(dataType, pixNum, pixData, ref mnem);
				else if (ycbcr.Contains(dataType))
					BuildDSIYCbCrVideoPayloadMnem(info.hdrRecInx, dataType, pixNum, pixData, ref mnem);
			}
			else if (showCSI)
			{
				if (rgb2.Contains(dataType))
					BuildCSIRGBVideoPayloadMnem(dataType, pixNum, pixData, ref mnem);
				else if (ycc.Contains(dataType))
					BuildCSIYUVVideoPayloadMnem(info.hdrRecInx, dataType, pixNum, pixData, ref mnem);
				else if (raw.Contains(dataType))
					BuildCSIRawVideoPayloadMnem(info.hdrRecInx, dataType, pixNum, pixData, ref mnem);
			}
		}

		/// <summary>
		/// Labels DSI YCbCr samples by the packet's active line: even zero-based lines use Cb names
		/// and odd lines Cr names, and with no active line (lineNum negative) only the pixel number
		/// is shown.
		/// </summary>
		public void BuildDSIYCbCrVideoPayloadMnem(int hdrRecInx, int dataType, int pixNum, long pixData, ref string mnem)
		{
			string pixName;
			int lineNum = m_dphyData.GetActLineInx(hdrRecInx) - 1;
			bool firstLine = ((lineNum & 1) == 0);

			if (dataType == 0x3D) //YCbCr 24
			{
				if (lineNum >= 0)
					pixName = firstLine ? string.Format("CbYY{0}", 2 * pixNum) : string.Format("CrYY{0}", 2 * pixNum);
				else
					pixName = string.Format("{0}: Pix", 2 * pixNum);

				// Three 8-bit samples come from the low 24 bits of pixData, lowest byte first.
				mnem = string.Format("{0} =\t({1:X2}h, {2:X2}h, {3:X2}h)", pixName, (pixData >> 0) & 255, (pixData >> 8) & 255, (pixData >> 16) & 255);
			}
			else if (dataType == 0x2C) //YCbCr 16
			{
				if (lineNum >= 0)
					pixName = ((pixNum & 1) == 0) ? string.Format("Cb{0}, Y{1}", (pixNum & ~1), pixNum) : string.Format("Cr{0}, Y{1}", (pixNum & ~1), pixNum);
				else
					pixName = string.Format("{0}: Pix", pixNum);

				mnem = string.Format("{0} =\t({1:X2}h, {2:X2}h)", pixName, (pixData >> 0) & 255, (pixData >> 8) & 255);
			}
			else if (dataType == 0x1C || dataType == 0x0C)
			{
				if (lineNum >= 0)
					pixName = ((pixNum & 1) == 0) ? string.Format("Cb{0}, Y{1}", (pixNum & ~1), pixNum) : string.Format("Cr{0}, Y{1}", (pixNum & ~1), pixNum);
				else
					pixName = string.Format("{0}: Pix", pixNum);

				if (dataType == 0x1C)
				{
					// Type 0x1C shows two 12-bit samples; type 0x0C shows two 10-bit samples taken
					// from bits 2 and 14, skipping the low 2 bits of each 12-bit slot.
					mnem = string.Format("{0} =\t({1:X3}h, {2:X3}h)", pixName, (pixData >> 0) & 0xFFF, (pixData >> 12) & 0xFFF);
				}
				else
				{
					mnem = string.Format("{0} =\t({1:X3}h, {2:X3}h)", pixName, (pixData >> 2) & 1023, (pixData >> 14) & 1023);
				}
			}
		}

		/// <summary>
		/// Labels CSI YUV samples by active line: even zero-based lines show luma pairs, odd lines
		/// alternate U and V names with luma; separate if-blocks handle each data-type group.
		/// </summary>
		public void BuildCSIYUVVideoPayloadMnem(int hdrRecInx, int dataType, int pixNum, long pixData, ref string mnem)
		{
			string pixName;
			int lineNum = m_dphyData.GetActLineInx(hdrRecInx) - 1;
			bool firstLine = ((lineNum & 1) == 0);

			if (dataType == 0x18 || dataType == 0x1C) //8-bit
			{
				if (lineNum >= 0)
				{
					if (firstLine)
						pixName = string.Format("Y{0}, Y{1}", 2 * pixNum, 2 * pixNum + 1);
					else
					{
						pixName = ((pixNum & 1) == 0) ? string.Format("U{0}, Y{1}", (pixNum & ~1), pixNum) : string.Format("V{0}, Y{1}", (pixNum & ~1), pixNum);
					}
				}
				else
					pixName = string.Format("{0}: Pix", pixNum);

				mnem = string.Format("{0} =\t({1:X2}h, {2:X2}h)", pixName, (pixData >> 0) & 255, (pixData >> 8) & 255);
			}
			
			if (dataType == 0x19 || dataType == 0x1D) //10-bit
			{
				if (lineNum >= 0)
				{
					if (firstLine)
						pixName = string.Format("Y{0}, Y{1}", 2 * pixNum, 2 * pixNum + 1);
					else
					{
						pixName = ((pixNum & 1) == 0) ? string.Format("U{0}, Y{1}", (pixNum & ~1), pixNum) : string.Format("V{0}, Y{1}", (pixNum & ~1), pixNum);
					}
				}
				else
					pixName = string.Format("{0}: Pix", pixNum);

				mnem = string.Format("{0} =\t({1:X3}h, {2:X3}h)", pixName, (pixData >> 0) & 1023, (pixData >> 10) & 1023);
			}
			
			if (dataType == 0x1A)
			{
				if (lineNum >= 0)
					pixName = firstLine ? string.Format("UYY{0}", 2 * pixNum) : string.Format("VYY{0}", 2 * pixNum);
				else
					pixName = string.Format("{0}: Pix", 2 * pixNum);

				mnem = string.Format("{0} =\t({1:X2}h, {2:X2}h, {3:X2}h)", pixName, (pixData >> 0) & 255, (pixData >> 8) & 255, (pixData >> 16) & 255);
			}

			if (dataType == 0x1E)
			{
				if (lineNum >= 0)
					pixName = ((pixNum & 1) == 0) ? string.Format("U{0}, Y{1}", (pixNum & ~1), pixNum) : string.Format("V{0}, Y{1}", (pixNum & ~1), pixNum);
				else
					pixName = string.Format("{0}: Pix", pixNum);

				mnem = string.Format("{0} =\t({1:X2}h, {2:X2}h)", pixName, (pixData >> 0) & 255, (pixData >> 8) & 255);
			}
			
			if (dataType == 0x1F)
			{
				if (lineNum >= 0)
					pixName = ((pixNum & 1) == 0) ? string.Format("U{0}, Y{1}", (pixNum & ~1), pixNum) : string.Format("V{0}, Y{1}", (pixNum & ~1), pixNum);
				else
					pixName = string.Format("{0}: Pix", pixNum);

				mnem = string.Format("{0} =\t({1:X3}h, {2:X3}h)", pixName, (int)((pixData >> 0) & 1023), (int) ((pixData >> 10) & 1023));
			}
		}

		/// <summary>
		/// Expands each DSI RGB component to 8 bits by shifting left; for 0x0E, pixData 0xFFFF
		/// gives (F8h, FCh, F8h) from fields of 5, 6 and 5 bits.
		/// </summary>
		public void BuildDSIRGBVideoPayloadMnem(int dataType, int pixNum, long pixData, ref string mnem)
		{
			if (dataType == 0x0E)
			{
				mnem = string.Format("RGB{0} =\t({1:X2}h, {2:X2}h, {3:X2}h)", pixNum, ((pixData >> 0) & 31) << 3, ((pixData >> 5) & 63) << 2, ((pixData >> 11) & 31) << 3);
			}
			else if (dataType == 0x1E)
			{
				mnem = string.Format("RGB{0} =\t({1:X2}h, {2:X2}h, {3:X2}h)", pixNum, ((pixData >> 0) & 63) << 2, ((pixData >> 6) & 63) << 2, ((pixData >> 12) & 63) << 2);
			}
			else if (dataType == 0x2E)
			{
				mnem = string.Format("RGB{0} =\t({1:X2}h, {2:X2}h, {3:X2}h)", pixNum, (pixData >> 0) & 255, (pixData >> 8) & 255, (pixData >> 16) & 255);
			}
			else if (dataType == 0x3E)
			{
				mnem = string.Format("RGB{0} =\t({1:X2}h, {2:X2}h, {3:X2}h)", pixNum, (pixData >> 0) & 255, (pixData >> 8) & 255, (pixData >> 16) & 255);
			}
			else if (dataType == 0x0D)
			{
				// Types 0x0D and 0x1D keep their wider 10-bit and 12-bit components unscaled and
				// print three hex digits.
				mnem = string.Format("RGB{0} =\t({1:X3}h, {2:X3}h, {3:X3}h)", pixNum, (pixData >> 0) & 1023, (pixData >> 10) & 1023, (pixData >> 20) & 1023);
			}
			else if (dataType == 0x1D)
			{
				mnem = string.Format("RGB{0} =\t({1:X3}h, {2:X3}h, {3:X3}h)", pixNum, (pixData >> 0) & 4095, (pixData >> 12) & 4095, (pixData >> 24) & 4095);
			}
		}
	
		/// <summary>
		/// CSI RGB takes red from the high bits, in reverse order to the DSI formatter; for 0x20 to
		/// 0x22, pixData 0xF800 gives (F8h, 00h, 00h).
		/// </summary>
		public void BuildCSIRGBVideoPayloadMnem(int dataType, int pixNum, long pixData, ref string mnem)
		{
			if (dataType == 0x20 || dataType == 0x21 || dataType == 0x22)
			{
				mnem = string.Format("RGB{0} =\t({1:X2}h, {2:X2}h, {3:X2}h)", pixNum, ((pixData >> 11) & 31) << 3, ((pixData >> 5) & 63) << 2, ((pixData >> 0) & 31) << 3);
			}
			else if (dataType == 0x23)
			{
				mnem = string.Format("RGB{0} =\t({1:X2}h, {2:X2}h, {3:X2}h)", pixNum, ((pixData >> 12) & 63) << 2, ((pixData >> 6) & 63) << 2, ((pixData >> 0) & 63) << 2);
			}
			else if (dataType == 0x24)
			{
				mnem = string.Format("RGB{0} =\t({1:X2}h, {2:X2}h, {3:X2}h)", pixNum, (pixData >> 16) & 255, (pixData >> 8) & 255, (pixData >> 0) & 255);
			}
		}

		/// <summary>
		/// Labels CSI raw pixel pairs with a Bayer pair name chosen by m_rawDecodeFormat and the
		/// line's parity; with no active line only the pixel number is shown.
		/// </summary>
		public void BuildCSIRawVideoPayloadMnem(int hdrRecInx, int dataType, int pixNum, long pixData, ref string mnem)
		{
			string pixName = string.Format("{0}: Pix", 2 * pixNum);

			int lineNum = m_dphyData.GetActLineInx(hdrRecInx) - 1;
			bool firstLine = ((lineNum & 1) == 0);
			int rawFormat = m_dphyData.m_options.m_rawDecodeFormat;

			if (lineNum >= 0)
			{
				if (rawFormat == 0)
					pixName = firstLine ? "GR" : "BG";
				else if (rawFormat == 1)
					pixName = firstLine ? "RG" : "GB";
				else if (rawFormat == 2)
					pixName = firstLine ? "BG" : "GR";
				else if (rawFormat == 3)
					pixName = firstLine ? "GB" : "RG";
			}

			if (dataType == 0x28)
			{
				mnem = string.Format("{1}{0} =\t({2:X2}h, {3:X2}h)", 2 * pixNum, pixName, (pixData >> 0) & 63, (pixData >> 6) & 63);
			}
			else if (dataType == 0x29)
			{
				mnem = string.Format("{1}{0} =\t({2:X2}h, {3:X2}h)", 2 * pixNum, pixName, (pixData >> 0) & 127, (pixData >> 7) & 127);
			}
			else if (dataType == 0x2A)
			{
				// Type 0x2A shows two 8-bit samples; pixData 0x3412 gives (12h, 34h).
				mnem = string.Format("{1}{0} =\t({2:X2}h, {3:X2}h)", 2 * pixNum, pixName, (pixData >> 0) & 255, (pixData >> 8) & 255);
			}
			else if (dataType == 0x2B)
			{
				mnem = string.Format("{1}{0} =\t({2:X3}h, {3:X3}h)", 2 * pixNum, pixName, (pixData >> 0) & 1023, (pixData >> 10) & 1023);
			}
			else if (dataType == 0x2C)
			{
				mnem = string.Format("{1}{0} =\t({2:X3}h, {3:X3}h)", 2 * pixNum, pixName, (pixData >> 0) & 4095, (pixData >> 12) & 4095);
			}
			else if (dataType == 0x2D)
			{
				mnem = string.Format("{1}{0} =\t({2:X4}h, {3:X4}h)", 2 * pixNum, pixName, (pixData >> 0) & 0x3FFF, (pixData >> 14) & 0x3FFF);
			}
			else if (dataType == 0x2E)
			{
				// Type 0x2E swaps the two bytes of each 16-bit sample: pixData 0x44332211 gives
				// (1122h, 3344h).
				mnem = string.Format("{1}{0} =\t({2:X4}h, {3:X4}h)", 2 * pixNum, pixName, (((pixData >> 0) & 255) << 8) + ((pixData >> 8) & 255), (((pixData >> 16) & 255) << 8) + ((pixData >> 24) & 255));
			}
			else if (dataType == 0x2F)
			{
				mnem = string.Format("{1}{0} =\t({2:X5}h, {3:X5}h)", 2 * pixNum, pixName, (pixData >> 0) & 0xFFFFF, (pixData >> 20) & 0xFFFFF);
			}
		}

		/// <summary>
		/// Builds the Mnem cell text: the descriptor name, extended with the byte value for
		/// component rows, the frame range or line number for video packets, and then one extra
		/// line per chosen mnemonic field.
		/// </summary>
		public string BuildMnem(int recInx, PktInfo info)
		{
			int videoFmt = 0;
			string mnem = "";

			if (info == null)
				return "<Unknown Pkt>";

			PktDesc pktDesc = info.pktDesc;
			if (pktDesc == null)
				return "<Unknown Pkt>";

			mnem = pktDesc.name;

			// The two placeholder descriptors are shown as fixed strings and never get extra
			// fields.
			if (mnem == "NA?")
				return "--------";

			if (mnem == "SymErr?")
				return "????????";

			bool showPixels = m_dphyData.m_options.m_mnemShowPixels;

			if (info.pktBytes != null)
			{
				// Component rows must have a byte index inside pktBytes; otherwise only the
				// descriptor name is used.
				if (m_pktComponentNames.Contains(pktDesc.name))
				{
					if (info.pktByteInx >= 0 && info.pktByteInx < info.pktBytes.Length)
					{
						if (pktDesc.name == "Payload")
						{
							// For these burst flags the payload index counts 4-byte words, so byte
							// 10 shows as D[2], and no value is added.
							if (ExtensionMethods.IsFlagSet(info.flags, 259))
								return "D[" + (info.pktByteInx / 4).ToString() + "]";
							else if (ExtensionMethods.IsFlagSet(info.flags, 512))
								mnem = "D[" + (info.pktByteInx).ToString() + "]  " ;
							else
							{
								// When pixels are shown for a viable host video packet, the pixel
								// formatter replaces the byte display entirely.
								if (showPixels && m_dphyData.IsViableHostPkt(info.hdrRecInx) && 
									DPhyDecoderHS.CmdDefs.VideoCmdCodeToFormat(info.pktBytes[0] & 0x3F, true, G.m_standard, ref videoFmt))
								{
									GetVideoPayloadMnem(info, ref mnem);
									return mnem;
								}

								// Payload numbering starts after the 4 header bytes, so byte 6
								// shows as D[2].
								mnem = "D[" + (info.pktByteInx - 4).ToString() + "]  ";
							}
						}
						else if (pktDesc.name == "DCSPayload")
						{
							if (showPixels)
							{
								bool packed = false;
								bool writeMemPkt = false;
								bool isWMPkt = m_dphyData.IsWMPkt(info.hdrRecInx, ref packed, ref writeMemPkt);

								if (isWMPkt && m_dphyData.m_options.m_wmIsVideo)
								{
									GetVideoPayloadMnem(info, isWMPkt, m_dphyData.m_options.m_wmDataType, ref mnem);
									return mnem;
								}
							}
							
							// DCS payload numbering starts after the header and the DCS command
							// byte at 4, so byte 7 shows as D[2].
							mnem = "D[" + (info.pktByteInx - 5).ToString() + "]  ";
						}

					mnem = mnem + " =\t" + string.Format("{0:X2}h", info.pktBytes[info.pktByteInx]);
					}
				}
				else if (pktDesc.name == "Frame Start" || pktDesc.name == "VSync Start")
				{
					// Frame indexes are zero-based and shown from 1; a packet in frames 2 to 4
					// gets "(3-5)".
					int[] frameInxs = m_dphyData.GetFrameInxs(info.hdrRecInx);
					if (frameInxs != null)
					{
						if (frameInxs.Length == 1)
						{
							mnem = mnem + "\t(" + (frameInxs[0] + 1).ToString() + ")";
						}
						else
						{
							mnem = mnem + "\t(" + (frameInxs[0] + 1).ToString() + "-" + (frameInxs[frameInxs.Length-1] + 1).ToString() + ")";
						}
					}
				}
				else if (pktDesc.fields.Contains("ActLine"))
				{
					int lineNum = m_dphyData.GetActLineInx(info.hdrRecInx);
					if (lineNum >= 1)
					{
						mnem = mnem + "\t(" + lineNum.ToString() + ")";
					}
				}
			}
			
			// Show additional mnem fields
			bool useNullFields = true;
			// Packets add extra fields only on their first-byte row and only when not collapsed;
			// records outside any packet always add them.
			if (info.hdrRecInx >= 0)
				useNullFields = (info.pktByteInx == 0 && m_dphyData.GetHdrViewState(info.hdrRecInx) != DPhyData.VIEW_COLLAPSED);

			if (useNullFields)
			{
				foreach (string fn in pktDesc.fields)
				{
					if (m_allPktDesc.mnemFields.Contains(fn) || pktDesc.mnemFields.Contains(fn))
						mnem = AddFieldToMnem(mnem, fn, GetMnemFieldDisplayName(pktDesc, fn), recInx, false);
				}
			}

			return mnem;
		}

		/// <summary>
		/// Param1 to Param3 take the argument name from the command definition matching the
		/// descriptor's code; other fields, and arguments past the definition's argCnt, keep the
		/// field name.
		/// </summary>
		public string GetMnemFieldDisplayName(PktDesc pktDesc, string fieldName)
		{
			int argCnt = 0;

			if (fieldName == "Param1")
				argCnt = 0;
			else if (fieldName == "Param2")
				argCnt = 1;
			else if (fieldName == "Param3")
				argCnt = 2;
			else
				return fieldName;

			if (G.m_isCSI)
			{
				foreach (DPhyDecoderHS.CmdDef cd in DPhyDecoderHS.CmdDefs.m_CSICmdDefList)
				{
					if (pktDesc.cmdVal != cd.cmdCode)
						continue;

					if (argCnt >= cd.argCnt)
						break;

					return cd.argNames[argCnt];
				}
			}
			else if (G.m_isDSI && (pktDesc.cmdVal & NONPKT_CMD_FLAG) == 0)
			{
				if ((pktDesc.cmdVal & DCS_CMD_FLAG) == 0)
				{
					foreach (DPhyDecoderHS.CmdDef cd in DPhyDecoderHS.CmdDefs.m_DSICmdDefList)
					{
						if (pktDesc.cmdVal != cd.cmdCode)
							continue;

						if (argCnt >= cd.argCnt)
							break;

						return cd.argNames[argCnt];
					}
				}
				else
				{
					// DCS descriptors carry the command in the low byte of cmdVal, below
					// DCS_CMD_FLAG.
					int v = pktDesc.cmdVal & 255;
					foreach (DPhyDecoderHS.DCSCmdDef cd in DPhyDecoderHS.CmdDefs.m_DCSAllCmdsList)
					{
						if (v != cd.DCSCmd)
							continue;

						if (argCnt >= cd.argCnt)
							break;

						return cd.argNames[argCnt];
					}
				}
			}

			return fieldName;
		}

		/// <summary>
		/// Sets formatting defaults of zero pad, digit grouping on and center alignment, then
		/// adjusts by radix: wide decimals are right-aligned and unpadded, decimals other than Time
		/// lose grouping, hex under 28 bits loses grouping, and symbolic fields align left except
		/// Time.
		/// </summary>
		public void GetFieldInfo(ColDesc desc, ref int padMode, ref bool enableBreak, ref int fieldAlignment)
		{
			padMode = DPhyMgr.PAD_ZERO;
			enableBreak = true;
			fieldAlignment = DPhyMgr.ALIGN_CENTER;

			if (desc == null)
				return;

			if (desc.radix == Radix.Dec)
			{
				if (desc.bitsInField > 20)
				{
					padMode = DPhyMgr.PAD_NONE;
					fieldAlignment = DPhyMgr.ALIGN_RIGHT;
				}

				if (desc.name != "Time")
					enableBreak = false;
			}
			else if (desc.radix == Radix.Hex)
			{
				if (desc.bitsInField < 28)
					enableBreak = false;
			}
			else if (desc.radix == Radix.SymDef || desc.radix == Radix.SymFile)
			{
				fieldAlignment = DPhyMgr.ALIGN_LEFT;
				if (desc.name == "Time")
					fieldAlignment = DPhyMgr.ALIGN_RIGHT;
			}

			if (desc.radix == Radix.SymDef && new string[] { "" }.Contains(desc.name))
			{
					fieldAlignment = DPhyMgr.ALIGN_CENTER;
			}
		}

		/// <summary>
		/// Reads command parameter paramNum from the packet bytes using the argument position from
		/// the command definition; returns 0 with fieldInRec false when the descriptor, definition
		/// or position is not known.
		/// </summary>
		public long ExtractParam(int paramNum, PktInfo pktInfo, ref bool fieldInRec, ref int fieldLen)
		{
			fieldInRec = false;
			fieldLen = -1;

			if (pktInfo.pktDesc == null)
				return 0;

			int paramPos = 0;
			int cmdVal = pktInfo.pktDesc.cmdVal;

			bool recIsHost = m_dphyData.IsHostPkt(pktInfo.hdrRecInx);
			if ((cmdVal & DCS_CMD_FLAG) != 0)
			{
				DPhyDecoderHS.DCSCmdDef cmdDef = DPhyDecoderHS.CmdDefs.FindDCSCmdDef(cmdVal & 255);
				if (cmdDef == null || cmdDef.argCnt < paramNum)
					return 0;

				paramPos = cmdDef.argPos[paramNum];
			}
			else 
			{
				DPhyDecoderHS.CmdDef cmdDef = DPhyDecoderHS.CmdDefs.FindCmdDef(cmdVal, G.m_standard, recIsHost);
				if (cmdDef == null || cmdDef.argCnt < paramNum)
					return 0;

				paramPos = cmdDef.argPos[paramNum];
			}

			int field = 0;
			// The position's high nibble is the byte count and its low nibble the start byte: 0x12
			// is one byte at index 2, 0x21 two bytes from index 1 low byte first, and 0x25 two
			// bytes at 5 and 6 high byte first.
			if (paramPos == 0x11)
			{
				field = pktInfo.pktBytes[1];
			}
			else if (paramPos == 0x12)
			{
				field = pktInfo.pktBytes[2];
			}
			else if (paramPos == 0x21)
			{
				field = (pktInfo.pktBytes[2] << 8) + pktInfo.pktBytes[1];
			}
			else if (paramPos == 0x25)
			{
				field = (pktInfo.pktBytes[5] << 8) + pktInfo.pktBytes[6];
			}
			else if (paramPos == 0x27)
			{
				field = (pktInfo.pktBytes[7] << 8) + pktInfo.pktBytes[8];
			}
			else if (paramPos == 0x29)
			{
				field = (pktInfo.pktBytes[9] << 8) + pktInfo.pktBytes[10];
			}
			else
				return 0;

			// Bit length comes from the high nibble, so 0x21 gives 16 bits and 0x11 gives 8.
			fieldLen = 8 * ((paramPos >> 4) & 15);
			fieldInRec = true;

			return field;
		}

		/// <summary>
		/// Returns the per-header support record, creating and caching an empty one on a miss; its
		/// fields start at int.MinValue until computed.
		/// </summary>
		public PktSupportInfo GetPktSupportInfo(int hdrRecInx)
		{
			PktSupportInfo supInfo = (PktSupportInfo) m_pktSupportCache.GetInfo(hdrRecInx);
			if (supInfo == null)
			{
				supInfo = new PktSupportInfo();
				m_pktSupportCache.SetInfo(hdrRecInx, supInfo);
			}
			return supInfo;
		}

		/// <summary>
		/// Classifies the record first so the value is read against its descriptor and packet
		/// bytes.
		/// </summary>
		public long GetFieldValue(ColDesc desc, int recInx, out bool fieldInRec, out int bitsInField)
		{
		  PktInfo info = new PktInfo();
			GetPktDesc(recInx, ref info);

			return GetFieldValue(desc, recInx, info, out fieldInRec, out bitsInField);
		}

		/// <summary>
		/// Returns a column's numeric value for one record, with fieldInRec false when the record
		/// has no such field. The ord group picks the source: capture data for ORD0, lane states
		/// for ORD4, segment data for ORD6, lane bytes for ORD5, packet bytes for the rest.
		/// </summary>
		public long GetFieldValue(ColDesc colDesc, int recInx, PktInfo pktInfo, out bool fieldInRec, out int bitsInField)
		{
			PktSupportInfo supInfo = null;

			bitsInField = colDesc.bitsInField;

		 	if (!ValidRecInx(recInx))
			{
				fieldInRec = false;
				return 0;
			}

			fieldInRec = true;
			int ord = colDesc.nameOrd;

			if ((ord & ORD0) != 0)                                       // Sample index, decoder event time, trigger
			{
				if (ord == ORD0_SAMPLE)                                    // Onload dataset line number
					return recInx;
				else if (ord == ORD0_TIME)
					return (long) (GetTimeFieldValue(recInx) * 1e12);
				else if (ord == ORD0_TRIG)
					return m_dphyData.IsTrigRecInx(recInx) ? 1 : 0;
			}
			else if ((ord & ORD4) != 0)                                   // Lane Seq
			{
				if (ord == ORD4_LPSEQ)                                      // Lane Seq
					return m_dphyData.GetLane0SeqState(recInx);  
				
				// Lane states are cached in pktInfo with int.MinValue meaning not yet read, and
				// packed 2 bits per lane: 0x1B4 gives LP0 0, LP1 1, LP2 3, LP3 2 and LPClk 1.
				int laneState = pktInfo.LPLaneState;
				if (laneState == int.MinValue)
				{
					laneState = m_dphyData.GetLPLaneState(recInx);
					pktInfo.LPLaneState = laneState;
				}

				if (ord == ORD4_LP0)
					return laneState & 0x3;
				else if (ord == ORD4_LP1)
					return (laneState >> 2) & 0x3;
				else if (ord == ORD4_LP2)
					return (laneState >> 4) & 0x3;
				else if (ord == ORD4_LP3)
					return (laneState >> 6) & 0x3;
				else if (ord == ORD4_LPCLK)
					return (laneState >> 8) & 0x3;
			}
			else if ((ord & ORD6) != 0)
			{
				int segInx = m_dphyData.MapRecInxToSegInx(recInx);
				if (segInx != -1)
				{
					if (ord == ORD6_BUSOWN)
						return m_dphyData.IsHostOwnedRecInx(segInx, recInx) ? 1 : 0;
					else if (ord == ORD6_BURSTERR)
					{
						// Burst error is shown when RecInxRelToSeg returns -1 for the previous
						// record, or on every record when packet fields are shown on payload rows.
						int r = m_dphyData.RecInxRelToSeg(recInx - 1, segInx);
						if (r == -1  || m_dphyData.m_options.m_showPktFieldsOnPayload)
							return m_dphyData.GetSegBurstError(segInx) ? 1 : 0;
					}
					else if (ord == ORD6_GPINPUT)
					{
						return m_dphyData.GetGPInputFromRecInx(segInx, recInx);
					}
				}
			}
			else
			{
				// Packet fields need a valid header and at least one packet byte.
				bool viewable = m_dphyData.ValidHdrRecInx(pktInfo.hdrRecInx) && pktInfo.pktBytes.Length > 0;
				
				if ((ord & ORD5) != 0)                                     // Data
				{
					int[] laneInxList = new int[MAX_LANES];
					bool hsBurst = false;
					bool isPending = false;
					int recOrd = m_dphyData.GetRecInxLane(recInx, ref laneInxList, ref hsBurst, ref isPending);
					if (recOrd != -1)
					{
						//Data bytes are associated with an original display line and pkt hdr:
						if (viewable && recOrd >= 0)
						{
							// A non-negative ordinal names the lane that carried this byte, so
							// only that lane's data column shows the byte.
							if (ord == ORD5_LANE)
								return recOrd;
							else if (ord == ORD5_DATA0 + recOrd)
								return pktInfo.pktBytes[pktInfo.pktByteInx];
						}
						else if (viewable && recOrd == -2)
						{
							// Ordinal -2 spreads consecutive packet bytes across the active lanes,
							// starting at this record's byte index.
							for (int rord = 0; rord < m_dphyData.m_activeLaneCnt; rord++)
							{
								if (ord == ORD5_DATA0 + rord)
									return pktInfo.pktBytes[pktInfo.pktByteInx + rord];
							}
						}
						else
						{
							//Data bytes are associated with an original display line or packet/video sub-line
							for (int laneInx = 0; laneInx < MAX_LANES; laneInx++)
							{
								// Other records show the lane values from GetRecInxLane; lanes
								// with a negative entry have no value.
								if (ord == ORD5_DATA0 + laneInx && laneInxList[laneInx] >= 0)
									return laneInxList[laneInx];
							}
						}
					}
				}
				else if (viewable)                            // Any display line other than original display line
				{
					// Packet fields appear on a packet's first-byte row, or on every row when that
					// option is set.
					if (pktInfo.pktByteInx == 0 || m_dphyData.m_options.m_showPktFieldsOnPayload)
					{
						{
							if (ord == ORD1_PKTLEN)
								return pktInfo.pktBytes.Length;
							else if (m_dphyData.IsViablePkt(pktInfo.hdrRecInx))
							{
								// Byte reads past the end of a short packet throw, land in the
								// empty catch, and leave the field not in the record.
								try
								{
									if ((ord & ORD2) != 0)
									{
										if (ord == ORD2_ECC)
											return pktInfo.pktBytes[3];
										else if (ord == ORD2_EXPECC)
										{
											supInfo = GetPktSupportInfo(pktInfo.hdrRecInx);
											int expECC = supInfo.ECC;
											if (expECC == int.MinValue)
											{
												// The computed ECC is cached per header so scrolling
												// does not compute it again.
												expECC = MIPISupport.ComputeECC(pktInfo.pktBytes, 0, pktInfo.pktBytes[3] >> 6);
												supInfo.ECC = expECC;
											}
											return expECC;
										}
										else if (ord == ORD2_ECCOK)
											return m_dphyData.GetHdrFlag(pktInfo.hdrRecInx, 16) ? 0 : 1;
										else if (ord == ORD2_CRC)
										{
											if (pktInfo.pktBytes.Length >= 6)
											{
												int CRCInx = pktInfo.pktBytes.Length - 2;
												// CRC is the last two bytes, low byte first: bytes
												// 0x34, 0x12 give 0x1234. Six bytes are required, 4
												// for the header and 2 for the CRC.
												return pktInfo.pktBytes[CRCInx] | (pktInfo.pktBytes[CRCInx + 1] << 8);
											}
										}
										else if (ord == ORD2_EXPCRC)
										{
											if (pktInfo.pktBytes.Length >= 6)
											{
												supInfo = GetPktSupportInfo(pktInfo.hdrRecInx);
												int expCRC = supInfo.CRC;
												if (expCRC == int.MinValue)
												{
													// The expected CRC covers the payload only, from
													// byte 4 for Length - 6 bytes.
													expCRC = MIPISupport.ComputeCRC(pktInfo.pktBytes, 4, pktInfo.pktBytes.Length - 6);
													supInfo.CRC = expCRC;
												}
												return expCRC;
											}
										}
										else if (ord == ORD2_CRCOK)
										{
											if (pktInfo.pktBytes.Length >= 6)
												return m_dphyData.GetHdrFlag(pktInfo.hdrRecInx, 32) ? 0 : 1;
										}
									}
									if ((ord & ORD3) != 0)
									{
										if (ord == ORD3_VC)
										{
											// VC is bits 6 and 7 of byte 0; with extended channels
											// on CSI, bits 6 and 7 of byte 3 add bits 2 and 3, so
											// bytes 0xC1 and 0x40 give 7.
											int vc = ((pktInfo.pktBytes[0] >> 6) & 0x3);
											if ((G.m_isCSI) && (m_dphyData.m_options.m_enableVCX))
												vc += ((pktInfo.pktBytes[3] >> 6) << 2);
											return vc;
										}

										if (ord == ORD3_DATATYPE)
											return pktInfo.pktBytes[0] & 0x3F;
										else if (ord == ORD3_ACTLINE)
										{
											supInfo = GetPktSupportInfo(pktInfo.hdrRecInx);
											int actLine = supInfo.actLine;
											if (actLine == int.MinValue)
											{
												actLine = m_dphyData.GetActLineInx(pktInfo.hdrRecInx);
												supInfo.actLine = actLine;
											}
											return actLine;
										}
										else if (ord == ORD3_FRAME)
										{
											supInfo = GetPktSupportInfo(pktInfo.hdrRecInx);
											int frameNum = supInfo.frame;
											if (frameNum == int.MinValue)
											{
												int[] frameInxs = m_dphyData.GetFrameInxs(pktInfo.hdrRecInx);
												// Frame numbers are 1-based; packets without a frame
												// get -1, which GetFieldString shows as "--".
												if (frameInxs == null)
													frameNum = -1;
												else
													frameNum = 1 + frameInxs[0];
												supInfo.frame = frameNum;
											}
											return frameNum;
										}
									}
									else
									{
										// Command fields are read only when the descriptor lists
										// the column, so packets without a DCS command or
										// parameters leave them empty.
										bool fieldInPkt = IsFieldInRec(colDesc, recInx, pktInfo);
										if (ord == ORD1_DCSCMD)
										{
											if (fieldInPkt)
											{
												// Short packets hold the DCS command in byte 1; long
												// ones hold it in byte 4, after the header.
												if (pktInfo.pktBytes.Length <= 4)
													return pktInfo.pktBytes[1];

												return pktInfo.pktBytes[4];
											}
										}
										else if (ord == ORD1_PARAM1)
										{
											if (fieldInPkt)
												return ExtractParam(0, pktInfo, ref fieldInRec, ref bitsInField);
										}
										else if (ord == ORD1_PARAM2)
										{
											if (fieldInPkt)
												return ExtractParam(1, pktInfo, ref fieldInRec, ref bitsInField);
										}
										else if (ord == ORD1_PARAM3)
										{
											if (fieldInPkt)
												return ExtractParam(2, pktInfo, ref fieldInRec, ref bitsInField);
										}
									}
								}
								catch //Something is wrong with the viewable packet.
								{
								}
							}
						}
					}
				}
			}

			fieldInRec = false;
			return 0;
		}

		/// <summary>
		/// Gives the width in characters of symbolic columns: Time from the formatted time of the
		/// last record plus 1 (15 with no records), Mnem from the longest descriptor name plus 4,
		/// and fixed widths for flag and lane columns.
		/// </summary>
		public int     GetMaxSymDefChars(ColDesc desc)
		{
			if (desc.name == "Time")
			{
				int recInxCnt = GetRecInxCount();
				if (recInxCnt <= 0)
					return 15;

				return (Util.BuildTimeString(m_dphyData.MapRecInxToTime(recInxCnt - 1), 1e-10).Length + 1);
			}
			else if (desc.name == "Mnem")
			{
				int pad = 4;
				int view = m_dphyData.m_options.m_showLPHSSignaling ? VIEW_ALL : VIEW_PACKET;
				return GetMaxPktDescNameLen(view) + pad;
			}
			else if (desc.name == "CRCOk" || desc.name == "ECCOk" || desc.name == "BurstErr" || desc.name == "Trig" || desc.name == "BusOwn")
				return 4;
			else if (desc.name == "LPSeq")
				return 10;
			else if (desc.name == "LP0" || desc.name == "LP1" || desc.name == "LP2" || desc.name == "LP3" || desc.name == "LPClk")
				return 4;

			return 15;
		}

		/// <summary>
		/// Offers value names only for columns currently shown symbolically, since only they
		/// display these strings.
		/// </summary>
		public void AddIfSymbolic(MyTupleList<string, string[]> fieldValues, string colName, string[] fieldNames)
		{
			ColDesc desc = FindColDesc(colName);
			if (desc != null && desc.radix == Radix.SymDef)
				fieldValues.Add(colName, fieldNames);
		}

		/// <summary>
		/// Collects the strings each symbolic column can display, for use as choice lists; Mnem
		/// lists every descriptor name except the two placeholders, sorted.
		/// </summary>
		public MyTupleList<string, string[]> GetSymbolicFieldValues()
		{
			MyTupleList<string, string[]> fieldValues = new MyTupleList<string, string[]>();

			string[] pktNames = new string[m_pktDescList.Count];
			int pktCnt = 0;
			for (int i = 0; i < m_pktDescList.Count; i++)
			{
				if (m_pktDescList[i].name == "SymErr?" || m_pktDescList[i].name == "NA?")
					continue;
					
				pktNames[pktCnt++] = m_pktDescList[i].name;
			}

			Array.Resize(ref pktNames, pktCnt);
			Array.Sort(pktNames, delegate(string x, string y) { return string.Compare(x, y); });
			fieldValues.Add("Mnem", pktNames);

			string[] LPBitFieldNames = new string[] {
				"LP00", "LP01", "LP10", "LP11"
			};

			string[] LPSeqFieldNames = new string[] {
				"LP-Unk",     "Stop",       "LP-Rqst",            
				"LP-320",     "LP-3202",    "BTA",           
				"BTA-Exit",   "LP-3201",    "LP-Esc",  "HS-Rqst",         
				"HS-Prepare", "HS",         "LP-Esc-Exit"
			};


			string[] lpFieldNames = new string[] { "LP0", "LP1", "LP2", "LP3", "LPClk" };

			 for (int i = 0; i < lpFieldNames.Length; i++)
				AddIfSymbolic(fieldValues, lpFieldNames[i], LPBitFieldNames);

			AddIfSymbolic(fieldValues, "LPSeq", LPSeqFieldNames);
			AddIfSymbolic(fieldValues, "ECCOk", new string[] { "Ok", "Err" });
			AddIfSymbolic(fieldValues, "CRCOk", new string[] { "Ok", "Err" });
			AddIfSymbolic(fieldValues, "BurstErr", new string[] { "Err" });
			AddIfSymbolic(fieldValues, "Trig", new string[] { "Trig" });
			AddIfSymbolic(fieldValues, "BusOwn", new string[] { "Host", "Dev" });

			return fieldValues;
		}

		/// <summary>
		/// Returns 0 and the field's text, which is empty when the record lacks the field; an
		/// unknown field or record index is reported through ERR.RErr with -1.
		/// </summary>
		public int GetFieldString(int recInx, string fieldName, ref string fieldVal)
		{
		  bool fieldInRec = false;
		  ColDesc colDesc = FindColDesc(fieldName);
		  if (colDesc == null)
		    return ERR.RErr(-1, "Invalid field name: " + fieldName);

		  if (!ValidRecInx(recInx))
		    return ERR.RErr(-1, "Sample index out of range: " + recInx.ToString());

		  fieldVal = GetFieldString(colDesc, recInx, out fieldInRec);
		  if (!fieldInRec)
		    fieldVal = "";

		  return 0;
		}

		/// <summary>
		/// Formats one cell: Mnem and Disp are built here, other non-numeric columns show dashes,
		/// numeric columns go through GetFieldValue and then radix or symbolic formatting. Any
		/// exception gives an empty string with fieldInRec false.
		/// </summary>
		public string GetFieldString(ColDesc desc, int recInx, out bool fieldInRec)
		{
			fieldInRec = false;
			if (!ValidRecInx(recInx))
				return "";

			try
			{
				PktInfo info = new PktInfo();
				GetPktDesc(recInx, ref info);

				//Non-radix column
				if (!desc.isNumeric)
				{
					fieldInRec = desc.name == "Mnem";
					if (desc.name == "Mnem")
					{
						fieldInRec = true;
						return BuildMnem(recInx, info);
					}
					else if (desc.name == "Disp")
					{
						// Disp shows "+" for collapsed, "++" for bracket and "-" for open packets;
						// records outside packets show nothing.
						if (info.hdrRecInx == -1)
							return "";
						else if (info.viewState == DPhyData.VIEW_COLLAPSED)
							return "+";
						else if (info.viewState == DPhyData.VIEW_BRACKET)
							return "++";
						else 
							return "-";
					}
					else
						return ConstantString(desc, '-', false);
				}

				int bitsInField = 0;
				long fieldVal = GetFieldValue(desc, recInx, out fieldInRec, out bitsInField);
				// Missing values are drawn as a dash run sized for the column's character count.
				if (!fieldInRec)
					return ConstantString(desc, '-', true);

				if (desc.name == "Frame" || desc.name == "ActLine")
				{
					if (fieldVal == -1)
						return "--";
				}

				string[] LPStates = new string[] { "LP00", "LP01", "LP10", "LP11" };
				
				switch (desc.radix)
				{
					case Radix.Hex:
						return BuildNumericString(desc, fieldVal, bitsInField);
					case Radix.Dec:
						return BuildNumericString(desc, fieldVal, bitsInField);
					case Radix.Bin:
						return BuildNumericString(desc, fieldVal, bitsInField);
					case Radix.SymDef:
						if (desc.name == "Time")
						{
							// The time grid follows the magnitude in picoseconds: above 50000 ps
							// it is 5 ns, above 5000 ps 1 ns, otherwise 0.1 ns, so 3000 ps is
							// shown at 0.1 ns.
							double gridTime = 5E-9;
							if (fieldVal > 50000)
								gridTime = 5E-9;
							else if (fieldVal > 5000)
								gridTime = 1E-9;
							else
								gridTime = 1E-10;

							return Util.BuildTimeString(fieldVal * 1E-12, gridTime);
						}
						else if (desc.name == "LP0" || desc.name == "LP1" || desc.name == "LP2" || desc.name == "LP3" || desc.name == "LPClk")
						{
							// Two-bit lane values index the names directly, so value 2 shows LP10.
							return LPStates[fieldVal & 0x3];
						}
						else if (desc.name == "LPSeq")
						{
							return m_dphyData.GetLane0SeqStateString((int) fieldVal);
						}
						else if (desc.name == "CRCOk" || desc.name == "ECCOk")
						{
							return fieldVal != 0 ? "Ok" : "Err";
						}
						else if (desc.name == "BurstErr")
						{
							return fieldVal != 0 ? "Err" : "---";
						}
						else if (desc.name == "Trig")
						{
							return fieldVal != 0 ? "Trig" : "---";
						}
						else if (desc.name == "BusOwn")
						{
							return fieldVal != 0 ? "Host" : "Dev";
						}

						break;
					case Radix.SymFile:
						return SymFileMap(desc, recInx);
				}
			}
			catch
			{
				fieldInRec = false;
				return "";
			}

			// A symbolic column with no mapping here returns an empty string but still counts as
			// present.
			fieldInRec = true;
			return "";
		}

		public void UpdateColWidth(int colInx)
		{
			ColDesc cd = GetColDesc(colInx);
			if (cd != null)
				SetColWidth(colInx, GetFieldWidth(cd));
		}

		/// <summary>
		/// Looks each name up case-insensitively and shows that column through SetColVisible.
		/// </summary>
		public void MakeColsVisible(List<string> cols)
		{
			for (int i = 0; i < cols.Count; i++)
			{
				ColDesc cd = FindColDesc(cols[i]);
				SetColVisible(cd.columnIndex, true);
			}
		}

		/// <summary>
		/// Measures a row as the tallest column by newline count and caches the result. The cache
		/// Type marks whether its keys are log rows (1) or grid rows (0), and switching kind
		/// empties it because the two numberings differ.
		/// </summary>
		public int GetRowHeight(int rowInx, Font f, bool logical)
		{
			int rowHeight = f.Height;
			bool haveSingleLineCol = false;
			int cacheType = logical ? 1 : 0;

			if (m_rowHeightCache.Type == cacheType)
			{
				object cached = m_rowHeightCache.GetInfo(rowInx);
				if (cached != null)
					return (int) cached;
			}
			else
			{
				m_rowHeightCache.Reset();
				m_rowHeightCache.Type = cacheType;
			}

			int vpad = 0;
			int textLineHeight = 0;
			GetRowHeightMetrics(f, ref vpad, ref textLineHeight);

			for (int i = 0; i < m_colDescList.Count; i++)
			{
				ColDesc cd = m_colDescList[i];

				//Only one single-line column needs to be measured.
				if (haveSingleLineCol && !cd.multiLine)
					continue;

				haveSingleLineCol |= !cd.multiLine;

				string s;
				if (logical)
					s = GetLogCellText(rowInx, cd.columnIndex);
				else
					s = GetCellData(rowInx, cd.columnIndex);

				// Each newline adds a line: 3 lines at font height 13 give 2 + 3 * 14 = 44 pixels.
				int lineCnt = 1;
				for (int j = 0; j < s.Length; j++)
				{
					if (s[j] == '\n')
						lineCnt++;
				}

				int height = vpad + lineCnt * textLineHeight;
				if (height > rowHeight)
					rowHeight = height;
			}

			m_rowHeightCache.SetInfo(rowInx, rowHeight);
			return rowHeight;
		}

		public void GetRowHeightMetrics(Font f, ref int vpad, ref int textLineHeight)
		{
			vpad = 2;
			textLineHeight = f.Height + 1;
		}

		/// <summary>
		/// Walks back from lastLogRowInx adding row heights until they fill the control and returns
		/// the row after the one that overflowed; with rows of 20 pixels and a 50-pixel control,
		/// ending at row 10 gives 8.
		/// </summary>
		public int GetFirstRowInView(int lastLogRowInx, int controlHeight, Font f)
		{
			int height = 0;
			int logRowInx;

			for (logRowInx = lastLogRowInx; logRowInx > 0; logRowInx--)
			{
				height += GetRowHeight(logRowInx, f, true);
				if (height >= controlHeight)
					break;
			}

			return logRowInx + 1;
		}

		/// <summary>
		/// Walks forward adding row heights and returns the first row that fills the control, or
		/// the row count when the rows run out.
		/// </summary>
		public int GetLastRowInView(int firstLogRowInx, int controlHeight, Font f)
		{
			int height = 0;
			int logRowCnt = GetLogRowCount();
			int logRowInx;

			for (logRowInx = firstLogRowInx; logRowInx < logRowCnt; logRowInx++)
			{
				height += GetRowHeight(logRowInx, f, true);
				if (height >= controlHeight)
					break;
			}

			return logRowInx;
		}

		/// <summary>
		/// Grid row 0 is the radix header row; data rows are offset from m_firstLogInxInView.
		/// </summary>
		public string GetCellData(int gridRowInx, int colInx)
		{
			if (gridRowInx == 0)
				return GetRadixCellData(colInx);

			int logRowInx = GridRowInxToLogRowInx(gridRowInx);
			return GetLogCellText(logRowInx, colInx);
		}

		/// <summary>
		/// The Disp header shows the global mnemonic view (0 "+", 1 "++", else "-"); other columns
		/// show their radix name, and columns with Radix.None show nothing.
		/// </summary>
		public string GetRadixCellData(int colInx)
		{
			if (!ValidColInx(colInx))
				return "";

			if (m_colDescList[colInx].name == "Disp")
			{
				int mnemView = m_dphyData.m_options.m_globalMnemView;
				if (mnemView == 0)
					return "+";
				if (mnemView == 1)
					return "++";

				return "-";
			}

			Radix radix = m_colDescList[colInx].radix;
			if (radix == Radix.None)
				return "";

			return radix.ToString();
		}

		/// <summary>
		/// Right-aligns s with leading spaces; a string too long keeps its leftmost fieldLen
		/// characters.
		/// </summary>
		public string SpacePadString(string s, int fieldLen)
		{
			if (fieldLen <= 0)
				return "";

			if (fieldLen <= s.Length)
				return s.Substring(0, fieldLen);

			return new string(' ', fieldLen - s.Length) + s;
		}

		/// <summary>
		/// Uppercases and zero-fills on the left: "1a3" at 5 gives "001A3", while "12345" at 3
		/// keeps the rightmost digits, "345".
		/// </summary>
		public string ZeroPadString(string s, int fieldLen)
		{
			if (fieldLen <= 0)
				return "";

			s = s.ToUpper();
			if (fieldLen <= s.Length)
				return s.Substring(s.Length - fieldLen);

			return new string('0', fieldLen - s.Length) + s;
		}

		public string ZeroPadString(ColDesc desc, string s)
		{
			int charCnt = GetDescCharCount(desc);
			return ZeroPadString(s, charCnt);
		}

		/// <summary>
		/// Writes the digits right to left into a fieldWidth buffer, adding a separator after every
		/// groupSize digits and filling with the pad character. A 32-bit hex value 0x12AB34CD at
		/// width 9 becomes "12AB 34CD"; when digits plus separators exceed availWidth, "..." is
		/// returned instead.
		/// </summary>
		public string BuildNumericString(bool enableBreak, int padMode, Radix radix, int fieldWidth, int availWidth, int bitsInField, long fieldVal)
		{
			int numBase;
			int groupSize;
			byte separator;

			switch (radix)
			{
				case Radix.Hex:
					numBase = 16;
					groupSize = 4;
					separator = (byte) ' ';
					break;
				case Radix.Dec:
					numBase = 10;
					groupSize = 3;
					separator = (byte) ',';
					break;
				case Radix.Bin:
					numBase = 2;
					groupSize = 4;
					separator = (byte) ' ';
					break;
				default:
					return "< Not Numeric >";
			}

			// With grouping off groupSize is 0, and ++groupCnt never equals 0, so no separator is
			// written.
			if (!enableBreak)
				groupSize = 0;

			string s = Convert.ToString(fieldVal, numBase);

			if (fieldVal < 0)
			{
				int len = s.Length;
				if (radix == Radix.Hex)
					len = (bitsInField + 3) / 4;
				else if (radix == Radix.Bin)
					len = bitsInField;

				if (len < s.Length)
					s = s.Substring(s.Length - 1 - len, len);
			}

			// The field widens to fit every digit, so a value is never cut except by the ellipsis
			// case.
			byte[] digits = Encoding.ASCII.GetBytes(s.ToUpper());
			if (digits.Length > fieldWidth)
				fieldWidth = digits.Length;

			byte[] buf = new byte[fieldWidth];
			byte pad = (byte) (padMode == PAD_ZERO ? '0' : ' ');
			for (int i = 0; i < fieldWidth; i++)
				buf[i] = pad;

			int srcInx = digits.Length - 1;
			int dstInx = fieldWidth - 1;
			// Separators needed for the digits: 8 hex digits in groups of 4 need (8 - 1) / 4 = 1.
			int breakCnt = enableBreak ? (s.Length - 1) / groupSize : 0;

			if (digits.Length + breakCnt > availWidth)
			{
				//Not enough room, show an ellipsis.
				for (int i = 0; i < 3; i++)
				{
					if (dstInx < 0)
						break;

					buf[dstInx--] = (byte) '.';
				}
				dstInx++;
			}
			else
			{
				int groupCnt = 0;
				while (dstInx >= 0)
				{
					// In padded modes a minus sign is replaced by the pad character instead of
					// being copied.
					if (srcInx >= 0 && (padMode == PAD_NONE || digits[srcInx] != (byte) '-'))
						buf[dstInx--] = digits[srcInx--];
					else
						buf[dstInx--] = pad;

					// Without padding the loop ends when the digits run out, leaving the unused
					// front of the buffer out of the result.
					if (dstInx < 0 || (padMode == PAD_NONE && srcInx < 0))
						break;

					if (++groupCnt == groupSize)
					{
						buf[dstInx--] = separator;
						groupCnt = 0;
					}
				}

				if (srcInx == 0)
					buf[0] = digits[srcInx];

				dstInx++;
			}

			// The returned text starts at the first written slot, so unpadded numbers carry no
			// leading fill.
			return Encoding.ASCII.GetString(buf, dstInx, buf.Length - dstInx);
		}

		public string BuildNumericString(ColDesc desc, long fieldVal)
		{
			return BuildNumericString(desc, fieldVal, desc.bitsInField);
		}

		/// <summary>
		/// Caps the character count at what fits in the grid column: a 90-pixel column at font size
		/// 8 allows 90 / 9 = 10 characters.
		/// </summary>
		public string BuildNumericString(ColDesc desc, long fieldVal, int bitsInField)
		{
			bool enableBreak = false;
			int padMode = 0;
			int fieldAlignment = 0;
			GetFieldInfo(desc, ref padMode, ref enableBreak, ref fieldAlignment);

			int charCnt = GetDescCharCount(desc, bitsInField);
			int availChars = m_grid.Columns[desc.columnIndex].Width / (m_dphyData.m_options.m_fontSize + 1);
			if (charCnt > availChars)
				charCnt = availChars;

			return BuildNumericString(enableBreak, padMode, desc.radix, charCnt, availChars, bitsInField, fieldVal);
		}

		/// <summary>
		/// Builds a run of c: numeric columns use the field's character count; other columns divide
		/// the pixel width by the measured width of c, via the scales from ComputeCharWidths.
		/// </summary>
		public string ConstantString(ColDesc desc, char c, bool isNumeric)
		{
			int charCnt;
			if (isNumeric)
				charCnt = GetDescCharCount(desc);
			else if (c == '-')
				charCnt = (int) (desc.width / (m_charWidth * m_dashScale));
			else
				charCnt = (int) (desc.width / (m_charWidth * m_questionMarkScale));

			string s = "";
			for (int i = 0; i < charCnt; i++)
				s += c.ToString();

			return s;
		}

		/// <summary>
		/// Slot 0 of the map is not a row, so the row count is one less than the map count.
		/// </summary>
		public int GetLogRowCount()
		{
			return m_logRowInxToRecInxMapCnt - 1;
		}

		/// <summary>
		/// Grid row 1 shows m_firstLogInxInView, so with first row 100 grid row 3 is log row 102;
		/// row 0 and negatives pass through unchanged.
		/// </summary>
		public int GridRowInxToLogRowInx(int gridRowInx)
		{
			if (gridRowInx < 1)
				return gridRowInx;

			return m_firstLogInxInView + (gridRowInx - 1);
		}

		public int GridRowInxToRecInx(int gridRowInx)
		{
			int logRowInx = GridRowInxToLogRowInx(gridRowInx);
			return LogRowInxToRecInx(logRowInx);
		}

		public int LogRowInxToGridRowInx(int logRowInx)
		{
			if (logRowInx < 1)
				return logRowInx;

			return logRowInx - m_firstLogInxInView + 1;
		}

		/// <summary>
		/// Binary search relies on the map being in ascending record order.
		/// </summary>
		public bool IsRecInxLogRowInx(int recInx)
		{
			return Array.BinarySearch(m_logRowInxToRecInxMap, 0, m_logRowInxToRecInxMapCnt, recInx) >= 0;
		}

		public int RecInxToLogRowInx(int recInx)
		{
			// A record with no row of its own maps to the closest earlier row: in map [-1, 5, 9,
			// 12], record 10 has insertion point 3 and resolves to row 2 (record 9).
			int logRowInx = Array.BinarySearch(m_logRowInxToRecInxMap, 0, m_logRowInxToRecInxMapCnt, recInx);
			if (logRowInx < 0)
			{
				//Use the closest preceding row.
				logRowInx = ~logRowInx - 1;
				if (logRowInx < 1)
					logRowInx = 1;
			}

			return logRowInx;
		}

		/// <summary>
		/// Rows outside 1..count give -1.
		/// </summary>
		public int LogRowInxToRecInx(int logRowInx)
		{
			if (ValidLogRowInx(logRowInx))
				return m_logRowInxToRecInxMap[logRowInx];

			return -1;
		}

		/// <summary>
		/// Keeps a single slot so index 0 stays valid; collect asks the garbage collector to
		/// reclaim the old array at once.
		/// </summary>
		public void DeallocBufs(bool collect)
		{
			m_logRowInxToRecInxMap = new int[1];
			m_logRowInxToRecInxMapCnt = 0;

			if (collect)
				GC.Collect();
		}

		/// <summary>
		/// Sizes the map for every record plus slot 0, which AdjustLogMap relies on when it shifts
		/// rows. If allocation throws, a one-slot map remains and -198 is returned.
		/// </summary>
		public int AllocBufs()
		{
			int recInxCnt = GetRecInxCount();
			GC.Collect();

			try
			{
				m_logRowInxToRecInxMap = new int[recInxCnt + 1];
				m_logRowInxToRecInxMapCnt = 0;
			}
			catch
			{
				m_logRowInxToRecInxMap = new int[1];
				m_logRowInxToRecInxMapCnt = 0;
				return -198;
			}

			return 0;
		}

		/// <summary>
		/// Scans backward from the row before logInx for a search match and returns its log row, 0
		/// for none, -1 when aborted, or -115 when reaching the first 1% took longer than
		/// onePctTimeout milliseconds.
		/// </summary>
		public int PrevSearchMatch(int logInx, Util.CallbackORetI searchStatus, int onePctTimeout)
		{
			int oldPctComplete = 0;
			int startLogInx = logInx;

			if (logInx >= m_logRowInxToRecInxMapCnt)
				return 0;

			if (!AnyValidSearchTerms())
				return 0;

			DateTime startTime = DateTime.Now;

			logInx--;
			for (; logInx >= 1; logInx--)
			{
				int pctComplete = (int) (100.0 * (startLogInx - logInx) / startLogInx);
				if (pctComplete > oldPctComplete)
				{
					if (onePctTimeout >= 0 && pctComplete == 1)
					{
						if ((DateTime.Now - startTime).TotalMilliseconds > onePctTimeout)
							return -115;
					}

					if (searchStatus != null)
						searchStatus(pctComplete);

					oldPctComplete = pctComplete;
				}

				if (m_abort)
					return -1;

				if (EvalSearch(m_logRowInxToRecInxMap[logInx]))
					return logInx;
			}

			return 0;
		}

		/// <summary>
		/// Forward version of PrevSearchMatch with the same results; span is clamped to 1 so the
		/// percentage never divides by zero.
		/// </summary>
		public int NextSearchMatch(int logInx, Util.CallbackORetI searchStatus, int onePctTimeout)
		{
			int oldPctComplete = 0;
			int startLogInx = logInx;
			int span = m_logRowInxToRecInxMapCnt - startLogInx;
			if (span == 0)
				span = 1;

			if (logInx < 1)
				return 0;

			if (!AnyValidSearchTerms())
				return 0;

			DateTime startTime = DateTime.Now;

			logInx++;
			for (; logInx < m_logRowInxToRecInxMapCnt; logInx++)
			{
				int pctComplete = (int) (100.0 * (logInx - startLogInx) / span);
				if (pctComplete > oldPctComplete)
				{
					if (onePctTimeout >= 0 && pctComplete == 1)
					{
						if ((DateTime.Now - startTime).TotalMilliseconds > onePctTimeout)
							return -115;
					}

					if (searchStatus != null)
						searchStatus(pctComplete);

					oldPctComplete = pctComplete;
				}

				if (m_abort)
					return -1;

				if (EvalSearch(m_logRowInxToRecInxMap[logInx]))
					return logInx;
			}

			return 0;
		}

		/// <summary>
		/// Counts log rows that pass recInxQualFunc and match the terms, returning -1 if a term
		/// cannot be compiled, -115 on timeout and -114 on abort. hist, when given, is cleared and
		/// gets a true in each bucket holding a match.
		/// </summary>
		public int SearchCount(List<FilterTerm> searchTermList, Util.CallbackORetI searchStatus, Util.CallbackIRetB recInxQualFunc, int timeout, bool[] hist)
		{
			int oldPctComplete = 0;
			int matchCnt = 0;
			DateTime startTime = DateTime.Now;

			FastTermEval[] termEvalList;
			if (InitFastTermEval(searchTermList, out termEvalList).Count > 0)
				return -1;

			double histScale = 0;
			if (hist != null)
			{
				Array.Clear(hist, 0, hist.Length);
				// Buckets spread rows evenly: 100 buckets over a count of 1001 put row 500 into
				// bucket 49.
				histScale = (double) hist.Length / (double) m_logRowInxToRecInxMapCnt;
			}

			if (AnyValidFastTerms(termEvalList))
			{
				for (int logInx = 1; logInx < m_logRowInxToRecInxMapCnt; logInx++)
				{
					int pctComplete = (int) (100.0 * logInx / m_logRowInxToRecInxMapCnt);
					if (pctComplete > oldPctComplete)
					{
						TimeSpan elapsed = DateTime.Now - startTime;
						if (timeout > 0 && elapsed.TotalMilliseconds > timeout)
						{
							if (hist != null)
								Array.Clear(hist, 0, hist.Length);

							return -115;
						}

						if (searchStatus != null)
							searchStatus(pctComplete);

						oldPctComplete = pctComplete;
					}

					if (m_abort)
					{
						if (hist != null)
							Array.Clear(hist, 0, hist.Length);

						return -114;
					}

					int recInx = m_logRowInxToRecInxMap[logInx];
					if (recInxQualFunc(recInx) && EvalEq(recInx, null, searchTermList, termEvalList))
					{
						if (hist != null)
							hist[(int) (logInx * histScale)] = true;

						matchCnt++;
					}
				}
			}

			return matchCnt;
		}

		/// <summary>
		/// Stores a non-negative count; on error the stored count stays 0 and the error code is
		/// returned.
		/// </summary>
		public int UpdateSearchCount(Util.CallbackORetI searchStatus, Util.CallbackIRetB qualFunc, int timeout, bool[] searchHist)
		{
			m_searchCnt = 0;

			int cnt = SearchCount(m_searchTermList, searchStatus, qualFunc, timeout, searchHist);
			if (cnt >= 0)
				m_searchCnt = cnt;

			return cnt;
		}

		public int GetSearchCount()
		{
			return m_searchCnt;
		}

		public string GetLogCellText(int logRowInx, int colInx)
		{
			bool fieldInRec;
			ColDesc desc = GetColDesc(colInx);

			int recInx = LogRowInxToRecInx(logRowInx);
			if (recInx == -1)
				return "";

			return GetFieldString(desc, recInx, out fieldInRec);
		}

		/// <summary>
		/// Sets the column's symbol file and parses it; on a parse error the associations read
		/// before the bad line are kept and errMsg explains.
		/// </summary>
		public bool SetSymFileName(ColDesc desc, string symFn, out string errMsg)
		{
			desc.symFn = symFn;

			List<SymFileAssoc> symFileAssocList;
			bool ok = ReadSymFile(desc, out symFileAssocList, out errMsg);
			desc.symFileAssocList = symFileAssocList;

			return ok;
		}

		/// <summary>
		/// Returns the symbol of the first association whose terms match the record, loading the
		/// file on first use; with no match the cell shows question marks.
		/// </summary>
		public string SymFileMap(ColDesc colDesc, int recInx)
		{
			if (colDesc.symFileAssocList == null)
			{
				string errMsg;
				SetSymFileName(colDesc, colDesc.symFn, out errMsg);
			}

			for (int i = 0; i < colDesc.symFileAssocList.Count; i++)
			{
				SymFileAssoc sfa = colDesc.symFileAssocList[i];
				if (EvalEq(recInx, null, sfa.filterTermList, sfa.filterTermEvalList))
					return sfa.symName;
			}

			return ConstantString(colDesc, '?', false);
		}

		/// <summary>
		/// Parses a symbol file line by line. Each line is "&lt;op&gt; &lt;value&gt;
		/// &lt;AND|OR&gt;" or "&lt;op&gt; &lt;value&gt; : &lt;symbol&gt;"; AND lines extend the
		/// current conjunction, OR starts a new one, and ':' closes the group with its symbol. A
		/// missing file gives success with no associations.
		/// </summary>
		public bool ReadSymFile(ColDesc desc, out List<SymFileAssoc> symFileAssocList, out string errMsg)
		{
			const string formatMsg = "\nExpected line with format:\n<op> <value> <AND>\n<op> <value> <OR>\n<op> <value> : <quoted string>\nwhere <op> is \"==\", \"!=\", \"<\", \"<=\", \">\", \">=\", \"has\", \"!has\"";

			// Spaces, commas, tabs and NUL all split tokens.
			char[] separators = new char[] { ' ', ',', '\t', '\0' };
			List<FilterTerm> termList = null;
			FastTermEval[] termEvalList;
			string[] lines = FileIO.SplitFileByLine(desc.symFn);
			bool startTerm = true;
			int rowInx = 0;

			errMsg = "";
			symFileAssocList = new List<SymFileAssoc>();

			if (lines != null)
			{
				termList = new List<FilterTerm>();

				for (int lineInx = 0; lineInx < lines.Length; lineInx++)
				{
					string lineErr = string.Format("Error parsing symbol file {0} at line {1}:\n \"{2}\"", desc.symFn, (lineInx + 1).ToString(), lines[lineInx]);
					string[] tokens = FileIO.SplitLineIntoTokens(lines[lineInx], separators, true);

					//Skip empty lines and comments
					if (tokens.Length == 0 || tokens[0].StartsWith("//"))
						continue;

					if (tokens.Length < 3 || tokens.Length > 4)
					{
						errMsg = lineErr + formatMsg;
						return false;
					}

					// Every term compares this column's own value, since field is set to the
					// column name.
					FilterTerm ft = new FilterTerm();
					ft.startTerm = startTerm;
					startTerm = false;
					ft.comp = tokens[0];
					ft.field = desc.name;
					ft.rowInx = rowInx++;

					string value = tokens[1];
					// A quoted value compares as a string without its quotes; any other value
					// compares as a long.
					if (value.Length > 1 && value[0] == '"' && value[value.Length - 1] == '"')
					{
						ft.value = value.Substring(1, value.Length - 2);
						ft.fieldType = typeof(string);
					}
					else
					{
						ft.value = value;
						ft.fieldType = typeof(long);
					}

					termList.Add(ft);

					if (tokens[2] == "AND")
					{
						if (tokens.Length != 3)
						{
							errMsg = lineErr + "\nExpected AND token";
							return false;
						}
					}
					else if (tokens[2] == "OR")
					{
						if (tokens.Length != 3)
						{
							errMsg = lineErr + "\nExpected OR token";
							return false;
						}

						// OR makes the next term start a new product in EvalEq's sum-of-products
						// evaluation.
						startTerm = true;
					}
					else if (tokens[2] == ":")
					{
						if (tokens.Length != 4)
						{
							errMsg = lineErr + "\nExpected quoted token string to follow ':'";
							return false;
						}

						// The group is compiled at its ':' line, so a bad operator is reported at
						// that line with the failing term's index.
						List<int> errors = InitFastTermEval(termList, out termEvalList);
						if (errors.Count > 0)
						{
							errMsg = lineErr + "\nCan't parse term " + errors[0].ToString();
							errMsg = errMsg + formatMsg;
							return false;
						}

						SymFileAssoc sfa = new SymFileAssoc();
						sfa.filterTermList = termList;
						sfa.filterTermEvalList = termEvalList;
						sfa.symName = tokens[3];
						symFileAssocList.Add(sfa);

						// A fresh list begins for the next association; the finished one keeps its
						// own list.
						termList = new List<FilterTerm>();
						startTerm = true;
					}
					else
					{
						errMsg = lineErr + "\nExpected AND, OR, or ':'";
						return false;
					}
				}

				// Terms left without a closing ':' line make the whole file invalid.
				if (termList.Count > 0)
				{
					errMsg = string.Format("Error parsing symbol file {0} at end of file", desc.symFn);
					errMsg = errMsg + "\nIncomplete last term";
					return false;
				}
			}

			return true;
		}

		/// <summary>
		/// Creates a fresh instance of the same runtime type through its parameterless constructor;
		/// no state is copied from this instance.
		/// </summary>
		public DPhyMgr Dup()
		{
			DPhyMgr dup = (DPhyMgr) Activator.CreateInstance(GetType());
			return dup;
		}

		/// <summary>
		/// Appends "\n&lt;name&gt; =\t&lt;value&gt;" with an h or b suffix for hex or binary
		/// columns. It is skipped when the record lacks the field; with useNullFieldS true no value
		/// is read and only the suffix is written.
		/// </summary>
		public string AddFieldToMnem(string mnem, string fieldName, string displayName, int recInx, bool useNullFieldS)
		{
			string fieldStr = "";
			bool fieldInRec = true;

			ColDesc desc = FindColDesc(fieldName);
			if (desc != null)
			{
				if (!useNullFieldS)
					fieldStr += GetFieldString(desc, recInx, out fieldInRec);

				if (desc.radix == Radix.Bin)
					fieldStr += "b";
				else if (desc.radix == Radix.Hex)
					fieldStr += "h";

				if (fieldInRec)
					mnem = mnem + "\n" + displayName + " =\t" + fieldStr;
			}

			return mnem;
		}

		/// <summary>
		/// Finds the widest mnemonic field over the global and per-packet choices, measured as
		/// column width plus sample digits as long as the column name.
		/// </summary>
		public int ComputeMaxMnemFieldWidth()
		{
			List<string> fieldNames = new List<string>();

			for (int i = 0; i < m_allPktDesc.mnemFields.Count; i++)
				fieldNames.Add(m_allPktDesc.mnemFields[i]);

			foreach (PktDesc pktDesc in m_pktDescList)
			{
				foreach (string fn in pktDesc.mnemFields)
				{
					if (!fieldNames.Contains(fn))
						fieldNames.Add(fn);
				}
			}

			int maxWidth = 0;
			foreach (string fn in fieldNames)
			{
				if (fn == "Mnem")
					continue;

				ColDesc desc = FindColDesc(fn);
				if (desc == null)
					continue;

				int nameLen = desc.name.Length;
				string fieldData = m_zeros.Substring(0, nameLen);
				int width = desc.width + EstGridCellFieldWidth(desc, fieldData, true, false);
				if (width > maxWidth)
					maxWidth = width;
			}

			return maxWidth;
		}

		/// <summary>
		/// These three getters each run GetFieldInfo and keep one of its outputs.
		/// </summary>
		public int GetFieldAlignment(ColDesc desc)
		{
			int padMode = 0;
			bool enableBreak = false;
			int fieldAlignment = 0;
			GetFieldInfo(desc, ref padMode, ref enableBreak, ref fieldAlignment);
			return fieldAlignment;
		}

		public int GetPadMode(ColDesc desc)
		{
			int padMode = 0;
			bool enableBreak = false;
			int fieldAlignment = 0;
			GetFieldInfo(desc, ref padMode, ref enableBreak, ref fieldAlignment);
			return padMode;
		}

		public bool GetEnableBreak(ColDesc desc)
		{
			int padMode = 0;
			bool enableBreak = false;
			int fieldAlignment = 0;
			GetFieldInfo(desc, ref padMode, ref enableBreak, ref fieldAlignment);
			return enableBreak;
		}

		/// <summary>
		/// Changing the number of terms or any term marks the search count stale; the list is
		/// stored as copies so the caller's terms are not shared.
		/// </summary>
		public void SetSearchTermList(List<FilterTerm> list)
		{
			List<FilterTerm> ftl = m_searchTermList;
			if (ftl.Count != list.Count)
				m_searchCnt = -1;
			else
			{
				for (int i = 0; i < ftl.Count; i++)
				{
					if (!ftl[i].IsEqual(list[i]))
					{
						m_searchCnt = -1;
						break;
					}
				}
			}

			m_searchTermList = new List<FilterTerm>();
			foreach (FilterTerm ft in list)
			{
				m_searchTermList.Add(new FilterTerm(ft));
			}
		}

		/// <summary>
		/// Returns copies so callers cannot change the stored search terms.
		/// </summary>
		public List<FilterTerm> GetSearchTermList()
		{
			List<FilterTerm> list = new List<FilterTerm>();
			foreach (FilterTerm ft in m_searchTermList)
			{
				list.Add(new FilterTerm(ft));
			}
			return list;
		}

		/// <summary>
		/// Stores copies of the filter terms; the compiled forms are refreshed on the next log-map
		/// build.
		/// </summary>
		public void SetFilterTermList(List<FilterTerm> list)
		{
			m_filterTermList = new List<FilterTerm>();

			foreach (FilterTerm ft in list)
			{
			  m_filterTermList.Add(new FilterTerm(ft));
			}
		}

		public List<FilterTerm> GetFilterTermList()
		{
			List<FilterTerm> list = new List<FilterTerm>();
			foreach (FilterTerm ft in m_filterTermList)
			{
				list.Add(new FilterTerm(ft));
			}

			return list;
		}

		/// <summary>
		/// allPktsInFilterList true makes EvalFilter skip the packet-name check entirely.
		/// </summary>
		public void SetFilterPktList(List<string> list, bool allPktsInFilterList)
		{
			m_filterPktList = new List<string>();

			foreach (string pktDescName in list)
			{
			  m_filterPktList.Add(pktDescName);
			}

			m_allPktsInFilterList = allPktsInFilterList;
		}

		public List<string> GetFilterPktList()
		{
			List<string> list = new List<string>();
			foreach (string pktDescName in m_filterPktList)
			{
				list.Add(pktDescName);
			}

			return list;
		}

		public void SetFilterMode(int mode)
		{
			m_filterMode = mode;
		}

		public int GetFilterMode()
		{
			return m_filterMode;
		}

		/// <summary>
		/// Also updates the static default, so instances created later start with this choice.
		/// </summary>
		public void SetHighlightSelected(bool selected)
		{
			m_highlightSelected = selected;
			DPhyMgr.SetDefaultHighlightSelected(selected);
		}

		public bool GetHighlightSelected()
		{
			return m_highlightSelected;
		}

		/// <summary>
		/// The grid must be set before measuring character widths and building columns, which both
		/// draw on it.
		/// </summary>
		public void Init(DataGridView grid, bool dpi96)
		{
			m_grid = grid;
			m_dpi96 = dpi96;

			ComputeCharWidths();
			InitInstance(true);
		}

		/// <summary>
		/// Starts with one empty term flagged as the start of a product, which EvalEq treats as
		/// matching everything when it cannot be processed.
		/// </summary>
		public void InitFilterTermList()
		{
			FilterTerm ft = new FilterTerm();
			ft.startTerm = true;
			m_filterTermList.Clear();
			m_filterTermList.Add(ft);
		}

		public void InitSearchTermList()
		{
			FilterTerm ft = new FilterTerm();
			ft.startTerm = true;
			m_searchTermList.Clear();
			m_searchTermList.Add(ft);
		}

		public static void SetDefaultHighlightSelected(bool value)
		{
			m_defaultHighlightSelected = value;
		}

		public static bool GetDefaultHighlightSelected()
		{
			return m_defaultHighlightSelected;
		}

		public static string RadixToString(Radix radix)
		{
			return RadixStrings[(int) radix];
		}

		/// <summary>
		/// Unknown strings fall back to hexadecimal.
		/// </summary>
		public static Radix StringToRadix(string s)
		{
			for (int i = 0; i < RadixStrings.Length; i++)
			{
				if (RadixStrings[i] == s)
					return (Radix) i;
			}

			return Radix.Hex;
		}
    
		public bool ValidColInx(int colInx)
		{
			return (colInx >= 0 && colInx < m_colDescList.Count);
		}

		/// <summary>
		/// Valid log rows run from 1 to count - 1; slot 0 is excluded.
		/// </summary>
		public bool ValidLogRowInx(int logRowInx)
		{
			return (logRowInx > 0 && logRowInx <= GetLogRowCount());
		}

		public bool ValidRecInx(int recInx)
		{
			return (recInx >= 0 && recInx < GetRecInxCount());
		}

		public void SetColName(int colInx, string name)
		{
			if (ValidColInx(colInx))
				m_colDescList[colInx].name = name;
		}

		public string GetColName(int colInx)
		{
			if (!ValidColInx(colInx))
				return "";

			return m_colDescList[colInx].name;
		}

		public void SetColWidth(int colInx, int width)
		{
			if (ValidColInx(colInx))
				m_colDescList[colInx].width = width;
		}

		public int GetColWidth(int colInx)
		{
			if (!ValidColInx(colInx))
				return 100;

			return m_colDescList[colInx].width;
		}

		public void SetColFixedWidth(int colInx, bool fixedWidth)
		{
			if (ValidColInx(colInx))
				m_colDescList[colInx].fixedWidth = fixedWidth;
		}

		public bool GetColFixedWidth(int colInx)
		{
			if (!ValidColInx(colInx))
				return false;

			return m_colDescList[colInx].fixedWidth;
		}

		public void SetColReadOnly(int colInx, bool readOnly)
		{
			if (ValidColInx(colInx))
				m_colDescList[colInx].readOnly = readOnly;
		}

		public bool GetColReadOnly(int colInx)
		{
			if (!ValidColInx(colInx))
				return true;

			return m_colDescList[colInx].readOnly;
		}

		public void SetColDisplayIndex(int colInx, int dispInx)
		{
			if (ValidColInx(colInx))
				m_colDescList[colInx].displayIndex = dispInx;
		}

		public int GetColDisplayIndex(int colInx)
		{
			if (!ValidColInx(colInx))
				return 0;

			return m_colDescList[colInx].displayIndex;
		}

		public int GetVisibleColCnt()
		{
			int visCnt = 0;
			for (int i = 0; i < m_colDescList.Count; i++)
				if (m_colDescList[i].visible)
					visCnt++;

			return visCnt;
		}

		/// <summary>
		/// Moves a column to a display position and shifts the columns in between one step: moving
		/// from 2 to 5 moves positions 3 to 5 down to 2 to 4.
		/// </summary>
		public void MoveColToDisplayInx(int moveColInx, int newDispInx)
		{
			if (!ValidColInx(moveColInx))
				return;

			if (!ValidColInx(newDispInx))
				return;

			int oldDispInx = m_colDescList[moveColInx].displayIndex;

			for (int colInx = 0; colInx < m_colDescList.Count; colInx++)
			{
				int dispInx = m_colDescList[colInx].displayIndex;

				if (oldDispInx < newDispInx)
				{
					if (dispInx >= oldDispInx + 1 && dispInx <= newDispInx)
						m_colDescList[colInx].displayIndex--;
				}
				else if (oldDispInx > newDispInx)
				{
					if (dispInx >= newDispInx && dispInx <= oldDispInx - 1)
						m_colDescList[colInx].displayIndex++;
				}
			}

			m_colDescList[moveColInx].displayIndex = newDispInx;
		}

		public int DisplayIndexToColInx(int dispInx)
		{
			for (int i = 0; i < m_colDescList.Count; i++)
				if (m_colDescList[i].displayIndex == dispInx)
					return i;

			return -1;
		}

		/// <summary>
		/// Steps through display positions by incr until a visible column is found; -1 when the
		/// walk leaves the range.
		/// </summary>
		public int FindNextVisibleDisplayedColumn(int startColInx, int incr)
		{
			ColDesc cd = GetColDesc(startColInx);
			if (cd == null)
				return -1;

			int colInx = cd.displayIndex;
			do
			{
				colInx += incr;
				int nextColInx = DisplayIndexToColInx(colInx);
				if (nextColInx == -1)
					return -1;

				if (m_colDescList[nextColInx].visible)
					return nextColInx;

			} while (true);
		}

		public void SetColVisible(int colInx, bool visible)
		{
			// Column 0 (Sample) can never be hidden.
			if (colInx == 0)
				return;

			if (m_colDescList[colInx].visible == visible)
				return;

			if (colInx < m_colDescList.Count)
			{
				int dispInx = m_colDescList[colInx].displayIndex;

				// Hiding closes the gap by moving later display positions down one and parks this
				// column at the last position.
				if (!visible)
				{
					//Decrement all selected columns following to right of us.
					for (int i = 0; i < m_colDescList.Count; i++)
					{
						if (m_colDescList[i].displayIndex > dispInx)
							SetColDisplayIndex(i, m_colDescList[i].displayIndex - 1);
					}

					//Move ourselves to last selected column
					SetColDisplayIndex(colInx, m_colDescList.Count - 1);
				}
				else
				{
					// Showing moves hidden columns before this position up one and places this
					// column right after the currently visible ones.
					int visCnt = 0;

					//Increment all non-selected columns preceding to left of us.
					for (int i = 0; i < m_colDescList.Count; i++)
					{
						if (m_colDescList[i].visible)
							visCnt++;
						else if (m_colDescList[i].displayIndex < dispInx)
						{
							SetColDisplayIndex(i, m_colDescList[i].displayIndex + 1);
						}
					}

					//Move ourselves to last selected column
					SetColDisplayIndex(colInx, visCnt);
				}
				
				m_colDescList[colInx].visible = visible;
			}
		}

		public bool GetColVisible(int colInx)
		{
			if (colInx >= m_colDescList.Count)
				return true;

			return m_colDescList[colInx].visible;
		}

		public void SetColMultiLine(int colInx, bool multiLine)
		{
			if (colInx >= m_colDescList.Count)
				return;

			m_colDescList[colInx].multiLine = multiLine;
		}

		public bool GetColMultiLine(int colInx)
		{
			if (colInx >= m_colDescList.Count)
				return false;

			return m_colDescList[colInx].multiLine;
		}

		public void SetRowSelectStart(int recInx)
		{
			m_selectRowStart = recInx;
		}

		public void SetRowSelectEnd(int recInx)
		{
			m_selectRowEnd = recInx;
		}

		public int GetRowSelectStart()
		{
			return m_selectRowStart;
		}

		public int GetRowSelectEnd()
		{
			return m_selectRowEnd;
		}

		public void SetColSelected(int colInx, bool selected)
		{
			if (colInx >= m_colDescList.Count)
				return;

			m_colDescList[colInx].selected = selected;
		}

		public bool GetColSelected(int colInx)
		{
			if (colInx >= m_colDescList.Count)
				return false;

			return m_colDescList[colInx].selected;
		}

		public List<int> GetSelectedCols()
		{
			List<int> cols = new List<int>();

			for (int i = 0; i < m_colDescList.Count; i++)
			{
				if (m_colDescList[i].selected)
					cols.Add(i);
			}

			return cols;
		}

		/// <summary>
		/// The next three return names or column indexes; the last two keep only visible columns,
		/// ordered by display position.
		/// </summary>
		public List<string> GetColNames()
		{
			return m_colDescList.Select(x => x.name).ToList();
		}

		public List<string> GetColNamesInVisibleOrder()
		{
			return m_colDescList.Where(x => x.visible).OrderBy(x => x.displayIndex).Select(x => x.name).ToList();
		}

		public List<int> GetColsInVisibleOrder()
		{
			return m_colDescList.Where(x => x.visible).OrderBy(x => x.displayIndex).Select(x => x.columnIndex).ToList();
		}

		/// <summary>
		/// Inserts each selected column before the first already-placed column with a higher
		/// display index, which yields display order.
		/// </summary>
		public List<int> GetSelectedColsInVisibleOrder()
		{
			List<int> cols = new List<int>();

			for (int i = 0; i < m_colDescList.Count; i++)
			{
				if (m_colDescList[i].selected)
				{
					int j;
					for (j = 0; j < cols.Count; j++)
					{
						if (m_colDescList[i].displayIndex < m_colDescList[cols[j]].displayIndex)
							break;
					}

					cols.Insert(j, i);
				}
			}

			return cols;
		}

		/// <summary>
		/// Clamps to valid rows and empties the row-height cache, since grid rows now show
		/// different log rows.
		/// </summary>
		public void SetFirstLogInxInView(int row)
		{
			Util.Clip(1, GetLogRowCount(), ref row);
			m_rowHeightCache.Reset();
			m_firstLogInxInView = row;
		}

		public int GetFirstLogInxInView()
		{
			return m_firstLogInxInView;
		}
        
		public int GetColCount()
		{
			return m_colDescList.Count;
		}

		/// <summary>
		/// Filters descriptors by view bit (1 &lt;&lt; view) and by group, where -1 means any;
		/// names ending in '?' are left out.
		/// </summary>
		public List<PktDesc> GetPktList(int view, int group)
		{
			List<PktDesc> pktList = new List<PktDesc>();

			foreach (PktDesc pktDesc in this.m_pktDescList)
			{
				if (view != -1 && (pktDesc.viewMask & (1 << view)) == 0)
					continue;

				if (group != -1 && pktDesc.cmdGroup != group)
					continue;

				int end = pktDesc.name.Length;
				if (pktDesc.name[end - 1] != '?')
					pktList.Add(pktDesc);
			}

			return pktList;
		}

		/// <summary>
		/// Symbol-file columns are at least 6 characters wide, or as wide as the longest symbol;
		/// the file is loaded on first use.
		/// </summary>
		public int GetMaxSymFileChars(ColDesc desc)
		{
			if (desc.symFileAssocList == null)
			{
				string errMsg;
				SetSymFileName(desc, desc.symFn, out errMsg);
			}

			int max = 6;
			for (int i = 0; i < desc.symFileAssocList.Count; i++)
			{
				SymFileAssoc sfa = desc.symFileAssocList[i];
				if (sfa.symName.Length > max)
					max = sfa.symName.Length;
			}
			return max;
		}

		public int GetDescCharCount(ColDesc desc)
		{
			return GetDescCharCount(desc, desc.bitsInField);
		}

		/// <summary>
		/// Estimates a column's width in characters: symbolic columns use their own rules, numeric
		/// ones use about 0.25 (hex), 0.3 (decimal) or 1 (binary) characters per bit plus
		/// separators.
		/// </summary>
		public int GetDescCharCount(ColDesc desc, int bitsInField)
		{
			const int defaultWidth = 10;
			if (desc.radix == Radix.SymDef)
				return GetMaxSymDefChars(desc);
			else if (desc.radix == Radix.SymFile)
				return GetMaxSymFileChars(desc);

			if (bitsInField == 0)
				return defaultWidth;

			double charsPerBit = 0;
			int  charBoundry = 1;

			if (desc.radix == Radix.Hex)
			{
				charsPerBit = 0.25;
				charBoundry = 4;
			}
			else if (desc.radix == Radix.Dec)
			{
				charsPerBit = 0.3;
				charBoundry = 3;
			}
			else if (desc.radix == Radix.Bin)
			{
				charsPerBit = 1.0;
				charBoundry = 4;
			}
			else
				return defaultWidth;

			bool enableBreak = GetEnableBreak(desc);
			// Rounds up, so 32 hex bits give 8 characters, plus (8 - 1) / 4 = 1 separator for 9;
			// 32 decimal bits give 10 with no grouping.
			int maxChars = (int) ((bitsInField * charsPerBit) + 0.999);
			int breakChars = enableBreak ? ((maxChars - 1) / charBoundry) : 0;

			return maxChars + breakChars;
		}

		/// <summary>
		/// Measures 10-character strings and divides by 10 to get average widths; the dash and
		/// question-mark scales are relative to 'A' and size the fill strings in ConstantString.
		/// </summary>
		public void ComputeCharWidths()
		{
			Font font = m_grid.DefaultCellStyle.Font;
			Graphics g = m_grid.CreateGraphics();
			g.TextRenderingHint = System.Drawing.Text.TextRenderingHint.AntiAlias;

			m_charWidth            = g.MeasureString("AAAAAAAAAA", font).Width / 10;
			float normDashWidth    = g.MeasureString("----------", font).Width / 10;
			m_dashScale            = normDashWidth / m_charWidth;

			float normQuestMarkWid = g.MeasureString("??????????", font).Width / 10;
			m_questionMarkScale    = normQuestMarkWid / m_charWidth;
		}

		/// <summary>
		/// Measures s in pixels in the column's cell font or the header font, adding a per-radix
		/// pad that depends on the 96-DPI flag, plus 1.
		/// </summary>
		public int EstGridCellFieldWidth(ColDesc desc, string s, bool radixPad, bool useHdrFont)
		{
			if (m_grid == null)
			    return 0;

			Graphics g = m_grid.CreateGraphics();
			g.TextRenderingHint = System.Drawing.Text.TextRenderingHint.AntiAlias;

			Font font;
			if (desc == null)
				return 0;

			int colInx = desc.columnIndex;
			if (colInx >= m_grid.Columns.Count)
				return 0;

			DataGridViewColumn col = m_grid.Columns[colInx];

			if (useHdrFont)
				font = m_grid.ColumnHeadersDefaultCellStyle.Font;
			else
				font = col.DefaultCellStyle.Font;

			int pad = 0;
			if (radixPad)
			{
				switch (desc.radix)
				{
					case Radix.Hex:
						pad = m_dpi96 ? 16 : 14;
						break;
					case Radix.Dec:
						pad = m_dpi96 ? 14 : 12;
						break;
					case Radix.Bin:
						pad = m_dpi96 ? 26 : 19;
						break;
					case Radix.SymDef:
						pad = m_dpi96 ? 14 : 10;
						break;
					case Radix.SymFile:
						pad = m_dpi96 ? 14 : 10;
						break;
					default:
						pad = 14;
						break;
				}
				pad += 1;
			}

			int width = (int) (pad + g.MeasureString(s, font).Width);
			return width;
		}

		/// <summary>
		/// Fixed-width columns keep their width. Others take the wider of their sample digits and
		/// their header, or radix row text when grid rows exist.
		/// </summary>
		public int GetFieldWidth(ColDesc desc)
		{
			if (desc == null)
				return 0;

			if (desc.fixedWidth)
				return desc.width;

			int charCnt = GetDescCharCount(desc);
			string fieldData = m_zeros.Substring(0, charCnt);
			int fieldWidth = EstGridCellFieldWidth(desc, fieldData, true, false);

			//These columns are too difficult to estimate exactly.
			if (desc.name == "Mnem" && desc.columnIndex < m_grid.ColumnCount)
			{
				double size = m_grid.Columns[desc.columnIndex].DefaultCellStyle.Font.Size;
				// Mnem grows with font size: size 9 gives 150 + 4 * 25 = 250 pixels.
				return (int) (150 + (size - 5) * 25);
			}
			
			// The header text needs 10 pixels of margin and the radix row text 5.
			int colHeaderWidth = 10 + EstGridCellFieldWidth(desc, desc.name, false, true);
			if (desc.columnIndex < m_grid.ColumnCount && m_grid.RowCount > 0)
			{
				string s = m_grid[desc.columnIndex, 0].Value.ToString();
				int radixWidth = 5 + EstGridCellFieldWidth(desc, s, false, false);
				if (radixWidth > colHeaderWidth)
					colHeaderWidth = radixWidth;
			}

			if (fieldWidth < colHeaderWidth)
				return colHeaderWidth;

			return fieldWidth;
		}

		/// <summary>
		/// Lists every bit number from lsBit to msBit inclusive, so (0, 7) gives 8 entries.
		/// </summary>
		public List<int> NewBitList(int lsBit, int msBit)
		{
			List<int> bitList = new List<int>();

			for (int i = lsBit; i <= msBit; i++)
				bitList.Add(i);

			return bitList;
		}

		public List<int> NewBitListFromBits(params int[] bits)
		{
			List<int> bitList = new List<int>();

			foreach (int bit in bits)
				bitList.Add(bit);

			return bitList;
		}

		/// <summary>
		/// A new column's index and display position both equal the list count at creation, and its
		/// width is replaced by the measured one.
		/// </summary>
		public ColDesc NewColDesc(string name, int nameOrd, int width, bool fixedWidth,
			int link, bool readOnly, bool visible, bool hasSymDef, bool isNumeric, bool multiLine, bool selected, Radix radix, string symFn,
			List<int> bits, object tag)
		{
			ColDesc colDesc = new ColDesc(name, nameOrd, width, fixedWidth, m_colDescList.Count, m_colDescList.Count, link, readOnly, visible, hasSymDef,
				 isNumeric, multiLine, selected, radix, symFn, bits, tag);

			colDesc.width = GetFieldWidth(colDesc);

			m_colDescList.Add(colDesc);

			return colDesc;
		}

		/// <summary>
		/// Moves the column to the last display position first, so the remaining positions stay
		/// contiguous, then removes it.
		/// </summary>
		public ColDesc RemoveColDesc(string name)
		{
			for (int i = 0; i < m_colDescList.Count; i++)
			{
				if (m_colDescList[i].name == name)
				{
					MoveColToDisplayInx(i, m_colDescList.Count - 1);

					ColDesc cd = m_colDescList[i];
					
					m_colDescList.RemoveAt(i);

					return cd;
				}
			}

			return null;
		}

		public void ResetDisplayIndexes()
		{
			for (int i = 0; i < m_colDescList.Count; i++)
				m_colDescList[i].displayIndex = i;
		}

		/// <summary>
		/// Listed columns become visible in the given order; unknown names are ignored, and
		/// unlisted columns become hidden with the next display positions.
		/// </summary>
		public void SetVisibleColumns(string[] colNames)
		{
			int dispInx;
			for (int i = 0; i < m_colDescList.Count; i++)
			{
				m_colDescList[i].visible = false;
				m_colDescList[i].displayIndex = -1;
			}

			dispInx = 0;
			for (int i = 0; i < colNames.Length; i++)
			{
				ColDesc cd = m_colDescList.Find(x => x.name == colNames[i]);
				if (cd != null)
				{
					cd.visible = true;
					cd.displayIndex = dispInx++;
				}
			}

			//Show the remaining columns that couldn't be synced.
			for (int i = 1; i < m_colDescList.Count; i++)
			{
				if (m_colDescList[i].displayIndex == -1)
					m_colDescList[i].displayIndex = dispInx++;
			}
		}

		//Ensure that a) no duplicate display indexes and b) No skipped indexes.
		public void MakeDisplayIndexesConsistent()
		{
			// Each position 0..count-1 must be held by exactly one column; positions {0, 2, 2}
			// fail and are reset to match column order.
			for (int i = 0; i < m_colDescList.Count; i++)
			{
				bool found = false;
				for (int j = 0; j < m_colDescList.Count; j++)
				{
					if (m_colDescList[j].displayIndex == i)
					{
						if (found)
						{
							//Display indexes are not consistent, correct the display indexes.
							ResetDisplayIndexes();
							return;
						}

						found = true;
					}
				}

				//Display indexes are not consistent, correct the display indexes
				if (!found)
				{
					ResetDisplayIndexes();
					return;
				}
			}
		}

		public ColDesc  GetColDesc(int colInx)
		{
			if (colInx < 0 || colInx >= m_colDescList.Count)
				return null;

			return m_colDescList[colInx];
		}

		/// <summary>
		/// The lookup ignores case, so "crcok" finds CRCOk.
		/// </summary>
		public ColDesc FindColDesc(string name)
		{
			name = name.ToUpper();

			foreach (ColDesc colDesc in m_colDescList)
			{
				if (colDesc.name.ToUpper() == name)
					return colDesc;
			}

			return null;
		}

		/// <summary>
		/// Recomputes the field union and clears the global mnemonic fields, which XferSettings can
		/// restore afterwards.
		/// </summary>
		public void CreateAllPktDesc()
		{
			m_allPktDesc.name = "All PktTypes";
			m_allPktDesc.fields.Clear();

			foreach (PktDesc pktDesc in m_pktDescList)
			{
				foreach (string fn in pktDesc.fields)
				{
					if (!m_allPktDesc.fields.Contains(fn))
						m_allPktDesc.fields.Add(fn);
				}
			}

			m_allPktDesc.mnemFields.Clear();
		}

		/// <summary>
		/// Sets the fields that every following NewPktDesc starts with.
		/// </summary>
		public void SetCommonPktFields(params string[] fields)
		{
			m_commonFields.Clear();
			foreach (string s in fields)
				m_commonFields.Add(s);
		}

		public PktDesc NewPktDesc(int viewMask, int cmdGroup, string name, int cmdVal, params string[] fields)
		{
			return NewPktDesc(viewMask, cmdGroup, name, cmdVal, fields, fields.Length);
		}

		/// <summary>
		/// Common fields come first, then any extra fields not already among them; mnemonic fields
		/// start empty.
		/// </summary>
		public PktDesc NewPktDesc(int viewMask, int cmdGroup, string name, int cmdVal, string[] fields, int fieldCnt)
		{
			PktDesc pktDesc = new PktDesc();
			pktDesc.name = name;
			pktDesc.cmdGroup = cmdGroup;
			pktDesc.cmdVal = cmdVal;
			pktDesc.viewMask = viewMask;

			pktDesc.fields.Clear();

			foreach (string s in m_commonFields)
				pktDesc.fields.Add(s);

			for (int i = 0; i < fieldCnt; i++)
			{
			   if (!m_commonFields.Contains(fields[i]))
				  pktDesc.fields.Add(fields[i]);
			}

			pktDesc.mnemFields.Clear();

			m_pktDescList.Add(pktDesc);

			return pktDesc;
		}

		/// <summary>
		/// Appends fields to each named descriptor that exists, without checking for duplicates.
		/// </summary>
		public void AddFieldsToPkts(string[] pktNames, params string[] fieldNames)
		{
			foreach (string pktName in pktNames)
			{
				PktDesc pktDesc = FindPktDesc(pktName);
				if (pktDesc != null)
				{
					foreach (string fieldName in fieldNames)
					  pktDesc.fields.Add(fieldName);
				}
			}
		}

		public PktDesc FindPktDesc(string name)
		{
			foreach (PktDesc pktDesc in m_pktDescList)
			{
				if (pktDesc.name == name)
					return pktDesc;
			}

			return null;
		}

		/// <summary>
		/// cmdGroupMask is tested with bit cmdGroup, so mask -1 accepts every group and mask 1
		/// accepts only group 0.
		/// </summary>
		public PktDesc FindPktDesc(int cmdVal, int cmdGroupMask)
		{
			foreach (PktDesc pktDesc in m_pktDescList)
			{
				//If there is a cmd conflict, the first one wins:
				if (pktDesc.cmdVal == cmdVal && (cmdGroupMask & (1 << pktDesc.cmdGroup)) != 0) 
					return pktDesc;
			}

			return null;
		}

		/// <summary>
		/// Returns the longest name among descriptors whose viewMask shares a bit with view, but at
		/// least 10.
		/// </summary>
		public int GetMaxPktDescNameLen(int view)
		{
			int max = 10;
			foreach (PktDesc pktDesc in m_pktDescList)
			{
				if ((pktDesc.viewMask & view) != 0)
				{
					if (pktDesc.name.Length > max)
						max = pktDesc.name.Length;
				}
			}
			return max;
		}

		public List<int> InitFilterTermEval()
		{
			return InitFastTermEval(m_filterTermList, out m_filterTermEvalList);
		}

		public List<int> InitSearchTermEval()
		{
			return InitFastTermEval(m_searchTermList, out m_searchTermEvalList);
		}

		/// <summary>
		/// Compiles each term against its column; the returned list holds indexes of terms whose
		/// column exists but whose operator or value could not be processed. Terms naming no column
		/// are left unprocessed without an error.
		/// </summary>
		public List<int> InitFastTermEval(List<FilterTerm> filterTermList, out FastTermEval[] filterTermEvalList)
		{
			List<int> errors = new List<int>();

			//Transfer the address of the colDesc object into each info for fast evaluation during the filtering function.
			filterTermEvalList = new FastTermEval[filterTermList.Count];
			for (int i = 0; i < filterTermList.Count; i++)
			{
				FilterTerm ft = new FilterTerm(filterTermList[i]);
				FastTermEval ftei = new FastTermEval();
				filterTermEvalList[i] = ftei;
				ftei.SetInfo(FindColDesc(ft.field), ft.fieldType, ft.comp, ft.value);

				if (ftei.m_colDesc != null && !ftei.m_process)
					errors.Add(i);
			}

			return errors;
		}

		public bool AnyValidSearchTerms()
		{
			return AnyValidFastTerms(m_searchTermEvalList);
		}

		/// <summary>
		/// False when no term can be evaluated, including an empty list.
		/// </summary>
		public bool AnyValidFastTerms(FastTermEval[] filterTermEvalList)
		{
			for (int i = 0; i < filterTermEvalList.Length; i++)
			{
				if (filterTermEvalList[i].m_process)
					return true;
			}

			return false;
		}

		public bool IsPktInList(int recInx, List<string> pktNameList)
		{
			PktDesc pktDesc = GetPktDesc(recInx);
			return pktDesc != null && pktNameList.Contains(pktDesc.name);
		}

		/// <summary>
		/// Evaluates the terms as a sum of products: terms flagged startTerm open a new AND group
		/// and the groups are OR-ed. Unprocessed terms are skipped, a field missing from the record
		/// makes its term false, and a list with no processed terms matches.
		/// </summary>
		public bool EvalEq(int recInx, List<string> filterPktList, List<FilterTerm> filterTermList, FastTermEval[] filterTermEvalList)
		{
			if (filterPktList != null && !IsPktInList(recInx, filterPktList))
				return false;

			if (filterTermList != null)
			{
				bool evalRes = false;
				bool termRes = true;
				bool haveTerm = false;
				bool haveProcessedTerm = false;
				bool fieldInRec = false;
				bool termVal = false;

				for (int i = 0; i < filterTermList.Count; i++)
				{
					FilterTerm ft = filterTermList[i];
					FastTermEval fti = filterTermEvalList[i];

					if (ft.startTerm)
					{
						if (haveTerm)
							evalRes |= termRes;

						termRes = true;
						haveTerm = false;
					}

					if (!fti.m_process)
						continue;

					termVal = false;

					if (fti.m_type == typeof(string))
					{
						string strVal = GetFieldString(fti.m_colDesc, recInx, out fieldInRec);
						if (fieldInRec)
						{
							if (strVal != "")
							{
								strVal = strVal.Trim();
								if (!fti.hasClass)
								{
									// Unless the term has a class, string values are cut at the
									// first tab, so a mnemonic such as "Frame Start\t(3)" compares
									// as "Frame Start".
									int inx = strVal.IndexOf('\t');
									if (inx >= 0)
										strVal = strVal.Substring(0, inx);
								}
							}
							
							termVal = fti.EvalStr(strVal);
						}
					}
					else
					{
						int bitCnt = 0;
						long val = GetFieldValue(fti.m_colDesc, recInx, out fieldInRec, out bitCnt);
						if (fieldInRec)
							termVal = fti.EvalInt64(val);
					}
			
					haveTerm = true;
					haveProcessedTerm = true;
					termRes &= termVal;
				}

				if (haveTerm)
					evalRes |= termRes;

				if (!haveProcessedTerm)
					return true;

				return evalRes;
			}

			return true;
		}
		
		/// <summary>
		/// In filter mode a match drops the record; in show mode the result is inverted so only
		/// matches are kept.
		/// </summary>
		public bool EvalFilter(int recInx)
		{
			bool filterRes = EvalEq(recInx, m_allPktsInFilterList ? null : m_filterPktList, m_filterTermList, m_filterTermEvalList);
			
			if (m_filterMode == FILTER_MODE_FILTER)
				return filterRes;

			return !filterRes;
		}

		public bool EvalSearch(int recInx)
		{
			return EvalEq(recInx, null, m_searchTermList, m_searchTermEvalList);
		}

		/// <summary>
		/// A field belongs to a record only when the record's descriptor lists that column's name.
		/// </summary>
		public bool IsFieldInRec(ColDesc colDesc, int recInx, PktInfo pktInfo)
		{
			if (!ValidRecInx(recInx))
				return false;

			if (colDesc == null)
				return false;
 
			if (pktInfo == null)
				return false;

			if (pktInfo.pktDesc == null)
				return false;

			return pktInfo.pktDesc.fields.Contains(colDesc.name);
		}

		/// <summary>
		/// Returns -108 for an out-of-range record, else 0 with the absolute time in picoseconds.
		/// </summary>
		public int GetTimeFieldValueInPs(int recInx, ref long timeInPs)
		{
			if (!ValidRecInx(recInx))
				return -108;
			
			timeInPs = (long) (m_dphyData.MapRecInxToTime(recInx) * 1e12);
			return 0;
		}

		public double GetTimeFieldValue(int recInx)
		{
			return GetTimeFieldValue(recInx, m_timeDispMode);
		}

		/// <summary>
		/// Subtracts the reference time chosen by timeDispMode from the record's absolute time; a
		/// reference record of -1 (no such row) leaves the time absolute.
		/// </summary>
		public double GetTimeFieldValue(int recInx, int timeDispMode)
		{
			if (!ValidRecInx(recInx))
				return 0;

			double absTime = m_dphyData.MapRecInxToTime(recInx);
			double relTime = 0;
			int refRecInx = 0;

			if (timeDispMode != TIME_REL_TO_START)
			{
				if (timeDispMode == TIME_REL_TO_PREV)
				{
					if (m_buildingLogRecs)
						refRecInx = m_buildingLogRecsPrevRecInx;
					else
						refRecInx = LogRowInxToRecInx(RecInxToLogRowInx(recInx) - 1);
				}
				else if (timeDispMode == TIME_REL_TO_TRIGGER)
					refRecInx = LogRowInxToRecInx(m_triggerLogInx);
				else if (timeDispMode == TIME_REL_TO_CURSOR1)
					refRecInx = m_cursor1RecInx;
				else if (timeDispMode == TIME_REL_TO_CURSOR2)
					refRecInx = m_cursor2RecInx;

				if (refRecInx >= 0)
					relTime = m_dphyData.MapRecInxToTime(refRecInx);
			}

			return absTime - relTime;
		}

        /// <summary>
        /// Steps from recInx in the chosen direction over visible records until one has the field,
        /// where Mnem counts any descriptor except NA?; false when the records run out.
        /// </summary>
        public bool FindNextNonNullField(ColDesc desc, int recInx, bool searchForward,
            ref int nextRecInx)
        {
            bool fieldInRec = false;

            int incr = searchForward ? 1 : -1;
            bool isMnem = desc.name == "Mnem";
            nextRecInx = recInx;
            do
            {
                nextRecInx += incr;

                if (!ValidRecInx(nextRecInx))
                    return false;

                if (!m_dphyData.GetRecInxVisible(nextRecInx))
                    continue;

                if (isMnem)
                {
                    PktDesc pktDesc = GetPktDesc(nextRecInx);
                    if (pktDesc != null)
                        fieldInRec = (pktDesc.name != "NA?");
                }
                else
                    GetFieldString(desc, nextRecInx, out fieldInRec);
            } while (!fieldInRec);

            return true;
        }

		/// <summary>
		/// Transfers settings in one fixed order shared by writing and reading, so any new field
		/// must be added at the same point for both. Reading merges the saved columns and mnemonic
		/// choices by name into descriptors already built, and ignores entries or fields that no
		/// longer exist.
		/// </summary>
		public int XferSettings(int version, SerialCfg cfg, bool toFile, bool appSettings)
		{
			int allPktsInFilterList = 0;

			cfg.Xfer(ref m_firstLogInxInView);
			cfg.Xfer(ref m_cursor1LogInx);
			cfg.Xfer(ref m_cursor2LogInx);
			cfg.Xfer(ref m_triggerLogInx);
			cfg.Xfer(ref m_cursor1RecInx);
			cfg.Xfer(ref m_cursor2RecInx);

			cfg.Xfer(ref m_filterPktList);
			cfg.Xfer(ref m_filterTermList);
			cfg.Xfer(ref m_searchTermList);
			cfg.Xfer(ref m_filterMode);
			cfg.Xfer(ref m_highlightSelected);
			cfg.Xfer(ref allPktsInFilterList);
			cfg.Xfer(ref m_timeDispMode);

			m_dphyData.XferSettings(version, cfg, toFile, appSettings);

			if (toFile)
			{
				cfg.Xfer(ref m_colDescList);
				cfg.Xfer(ref m_allPktDesc);
				cfg.Xfer(ref m_pktDescList);
			}
			else
			{
				List<ColDesc> colDescList = new List<ColDesc>();
				PktDesc allPktDesc = new PktDesc();
				List<PktDesc> pktDescList = new List<PktDesc>();

				cfg.Xfer(ref colDescList);
				cfg.Xfer(ref allPktDesc);
				cfg.Xfer(ref pktDescList);
				
				foreach (ColDesc cdi in colDescList)
				{
					ColDesc cdo = FindColDesc(cdi.name);
					if (cdo != null)
					{
						cdo.radix = cdi.radix;
						cdo.visible = cdi.visible;
						cdo.symFn = cdi.symFn;
						cdo.displayIndex = cdi.displayIndex;
						cdo.width = cdi.width;
					}
				}

				// Saved display positions may not fit the current column set, so they are checked
				// and reset when needed.
				MakeDisplayIndexesConsistent();

				m_allPktDesc.mnemFields.Clear();
				foreach (string fieldName in allPktDesc.mnemFields)
				{
					if (m_allPktDesc.fields.Contains(fieldName))
						m_allPktDesc.mnemFields.Add(fieldName);
				}
				
				foreach (PktDesc pl in m_pktDescList)
				{
					foreach (PktDesc pr in pktDescList)
					{
						if (pl.name == pr.name)
						{
							pl.mnemFields.Clear();
							foreach (string fieldName in pr.mnemFields)
							{
								if (m_allPktDesc.fields.Contains(fieldName))
										pl.mnemFields.Add(fieldName);
							}
						}
					}	
				}
			}

			return 0;
		}
	}
}
