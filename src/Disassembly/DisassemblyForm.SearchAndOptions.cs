/*
 * Handles navigation, searching and filtering over the decoded capture grid, and keeps the form's
 * controls and the option store `m_options` in step. NextPrev turns a navigation opcode into a
 * target log row: it either asks the manager directly or goes through FindMatch, which can swap in
 * temporary equality terms from BuildTermList and restores them afterwards. GetOption and
 * SetOption map numeric option ids to `m_options` fields, and SetOption then calls
 * SetDisassemblyOptions. GetDisassemblyOptions copies control state the other way. Search, apply
 * and clear first check IsIdle, which is false while a capture or upload is running or
 * `m_updating` is set. SetControlState toggles the controls from the same test, and
 * TruncateCapture turns two record indexes into a byte range of LP capture records.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows.Forms;
using System.IO;

using BelriTia;
using static DPhyDecoderHS.RPCDefs;

namespace Disassembly
{
    public partial class DisassemblyForm : Form
    {
        /// <summary>
        /// Opcodes that BuildTermList turns into filter terms: CMD_ADD_EQUAL builds a frame-start
        /// or VSync-start term on the Mnem column, and the other three take their values from the
        /// current grid cell.
        /// </summary>
        const int CMD_ADD_EQUAL = 13;
        const int CMD_SAME_MNEM = 14;
        const int CMD_SAME_VALUE = 15;
        const int CMD_SAME_MNEM_AND_VALUE = 16;

        /// <summary>
        /// SEARCH_POLL_INTERVAL is the third argument of the first, bounded
        /// NextSearchMatch/PrevSearchMatch call. ERR_SEARCH_PENDING is the result meaning that call
        /// did not finish, after which FindMatch repeats the call with -1.
        /// </summary>
        const int SEARCH_POLL_INTERVAL = 10;
        const int ERR_SEARCH_PENDING = -115;
        /// <summary>
        /// Returned by GetOption and SetOption for an unknown option id. SetOption also returns it
        /// when a value has the wrong type.
        /// </summary>
        const int ERR_INVALID_OPTION = -108;

        /// <summary>
        /// Memory depth is always a power of two. Bit 20 (1 &lt;&lt; 20 = 1048576, equal to
        /// MEM_DEPTH_MIN) is combo entry 0, so entry k stands for 1 &lt;&lt; (20 + k).
        /// MAX_UPLOAD_DEPTH is 1 &lt;&lt; 30, the last entry.
        /// </summary>
        const int MEM_DEPTH_LOW_BIT = 20;
        const int MEM_DEPTH_MIN = 1048576;
        const uint MAX_UPLOAD_DEPTH = 1073741824u;
        /// <summary>
        /// Number of bytes read from a non-DSC PPS file; a file shorter than this is rejected.
        /// </summary>
        const int PPS_BYTES = 128;

        /// <summary>
        /// CAPT_REC_INX_NONE is the result of MapLPRecInxToCaptRecInx when a record has no LP
        /// capture record. The two LP_LANE_0 values test the low two bits of CaptRecLPState, which
        /// must both be set at each truncation end.
        /// </summary>
        const int CAPT_REC_INX_NONE = -1;
        const int LP_LANE_0_MASK = 3;
        const int LP_LANE_0_LP11 = 3;

        /// <summary>
        /// Option ids shared by GetOption and SetOption. OPT_DISP_3D_ORIENT has a case only in
        /// SetOption, so GetOption returns ERR_INVALID_OPTION for it.
        /// </summary>
        const int OPT_MEM_DEPTH = 2;
        const int OPT_PREFILL_PCT = 3;
        const int OPT_RAW_DECODE_FORMAT = 4;
        const int OPT_WM_DATA_TYPE = 5;
        const int OPT_WM_PIX_PER_LINE = 6;
        const int OPT_USER_PPS_FN = 7;
        const int OPT_ALLOW_TRIG_BEFORE_PREFILL = 8;
        const int OPT_SHOW_LPHS_SIGNALING = 9;
        const int OPT_DISABLE_DISASSEMBLY = 10;
        const int OPT_DISPLAY_SKIPPED_LINES_HIGHLIGHT = 11;
        const int OPT_MNEM_SHOW_PIXELS = 12;
        const int OPT_SHOW_PKT_FIELDS_ON_PAYLOAD = 13;
        const int OPT_WM_IS_VIDEO = 14;
        const int OPT_USE_FILE_PPS = 15;
        const int OPT_COLLAPSE_ZERO_TRAIL = 19;
        const int OPT_DISABLE_PKT_DECODE = 21;
        const int OPT_DISP_3D_ORIENT = 50;
        const int OPT_WM_RGB_BIT_ORDER = 51;

        // Column context menu commands: the values of the first six are their positions in
        // m_columnMenuStrings (columnMenu_Click passes the position). The others are reached by
        // keys and menus only and are free values, kept apart from the menu positions and the
        // RPC NEXT_/PREV_ codes. NEXT_PREV_SEARCH is the 105 that ColMenuCmd hands to NextPrev.
        const int EXCLUDE_ALL_BUT_FRAME_START = 32;
        const int EXCLUDE_ALL_BUT_SAME_MNEM = 33;
        const int EXCLUDE_ALL_BUT_SAME_VAL = 34;
        const int EXCLUDE_ALL_BUT_SAME_MNEM_AND_VAL = 35;
        const int MODIFY_FILTER_TERM = 37;
        const int MODIFY_SEARCH_TERM = 38;
        const int NEXT_PREV_SEARCH = 105;
        const int CYCLE_MNEM_VIEW = 110;
        const int DISABLE_DISASSEMBLY_FILTER = 111;
        const int CENTER_DISASSEMBLY = 112;
        const int TRIM_DISASSEMBLY_TO_SELECTION = 113;
        const int SAVE_SELECTION_TO_CFG = 114;


        /// <summary>
        /// Fills termList with one equality term, or two for CMD_SAME_MNEM_AND_VALUE, built from
        /// the cell at `m_currentCellRecInx`/`m_currentCellColInx`. Returns false when a grid value
        /// can't be read, and leaves termList untouched in that case. Example: with the Mnem cell
        /// showing "A" and the current column showing "5", CMD_SAME_MNEM_AND_VALUE gives Mnem ==
        /// "A" followed by that column == "5".
        /// </summary>
        bool BuildTermList(int opCode, ref List<CustomControls.FilterTerm> termList)
        {
            ColDesc colDesc = null;

            // The cell is stored as a record index, but GetGridValueNoTabs needs a grid row, so
            // the index is mapped record → log row → grid row.
            int logRowInx = m_dphyMgr.RecInxToLogRowInx(m_currentCellRecInx);

            int gridRowInx = m_dphyMgr.LogRowInxToGridRowInx(logRowInx);

            int columnInx = 0;
            // CMD_SAME_VALUE compares the column the user is on; every other opcode compares the
            // Mnem column.
            if (opCode == CMD_SAME_VALUE)
            {
                columnInx = m_currentCellColInx;
            }
            else
            {
                colDesc = m_dphyMgr.FindColDesc("Mnem");
                columnInx = colDesc.columnIndex;
            }

            string val = null;
            // CMD_ADD_EQUAL never reads the grid. Its value depends on the G mode flags, and stays
            // null when neither CSI nor DSI is set.
            if (opCode == CMD_ADD_EQUAL)
            {
                if (G.m_isCSI)
                    val = "Frame Start";
                else if (G.m_isDSI)
                    val = "VSync Start";
            }
            else if (GetGridValueNoTabs(columnInx, gridRowInx, ref val, ref colDesc) < 0)
                return false;

            // The list passed in is replaced, not appended to.
            termList = new List<CustomControls.FilterTerm>();

            CustomControls.FilterTerm term = new CustomControls.FilterTerm();
            term.rowInx = 0;
            term.startTerm = true;
            term.field = colDesc.name;
            term.comp = "==";
            term.value = val;

            termList.Add(term);

            // The second term compares the current column of the same grid row, so the pair
            // matches rows equal to this one in both mnemonic and value.
            if (opCode == CMD_SAME_MNEM_AND_VALUE)
            {
                columnInx = m_currentCellColInx;
                string value = null;
                if (GetGridValueNoTabs(columnInx, gridRowInx, ref value, ref colDesc) < 0) return false;
                CustomControls.FilterTerm term2 = new CustomControls.FilterTerm();
                term2.rowInx = 1;
                term2.startTerm = false;
                term2.field = colDesc.name;
                term2.comp = "==";
                term2.value = value;
                termList.Add(term2);
            }

            // Field types are set once both terms exist, so both get them.
            SetFilterTermListFieldTypes(termList);

            return true;
        }

		/// <summary>
		/// Loads the terms for opcode into filterGrid and runs SetAllButton_Click. If
		/// ShowSelectedButton is already checked, setting Checked to true again would not raise
		/// CheckedChanged, so the handler is called directly to reapply the filter.
		/// </summary>
		public void ShowFilter(int opcode)
		{
            BuildAndAssignTermList(opcode, filterGrid);
            SetAllButton_Click(null, null);
            if (ShowSelectedButton.Checked == true)
            {
                ShowSelectedButton_CheckedChanged(null, null);
            }
			else
			{
				ShowSelectedButton.Checked = true;
			}
		}
        /// <summary>
        /// Parses searchString into terms and loads them into searchGrid. Returns a negative code
        /// on failure, or 0 on success. `ERR.m_errorMsg` is cleared first so that a message found
        /// after parsing is known to come from this parse and not from an earlier error.
        /// </summary>
        public int SetSearchGridFromString(string searchString)
        {
            if (!IsIdle()) return ERR.RErr(-1, "Can't search while capture is ongoing");
            List<CustomControls.FilterTerm> termList = null;
            ERR.m_errorMsg = "";
            int rslt = ParseStringAsTermList(searchString, ref termList);
            if (rslt < 0)
            {
                if (ERR.m_errorMsg != "") Status(ERR.m_errorMsg);
                else Status("Error " + rslt.ToString() + "parsing search string");
                return rslt;
            }

                
            // Any non-negative result is reported as 0, and only then is the display redrawn.
            rslt = searchGrid.SetFilterTermList(termList);
            if (rslt >= 0)
            {
                UpdateDisplay(false, false);
                rslt = 0;
            }
            else 
                Status(ERR.m_errorMsg);

            return rslt;
        }

        /// <summary>
        /// Returns the log row of the next or previous match, or 0 when busy or when no search
        /// criteria could be built. NextPrev treats any value below 1 as no match. NEXT_SEARCH,
        /// PREV_SEARCH and NEXT_PREV_SEARCH use the search list already in the manager. Other
        /// opcodes build new terms: with temporary set they replace the manager's list only for
        /// this call; otherwise they go into searchGrid and stay as the user's search.
        /// </summary>
        public int FindMatch(int opCode, int curLogRowInx, bool temporary, bool searchForward, bool searchBackward)
        {
            List<CustomControls.FilterTerm> oldSearchTerm = null;
            int logRowInx = 0;

            if (!IsIdle()) return 0;

            switch (opCode)
            {
                case NEXT_SEARCH:
                    break;
                case PREV_SEARCH:
                    break;
                case NEXT_PREV_SEARCH:
                    break;
                default:                    // we're doing a temporary search on some value
                    List<CustomControls.FilterTerm> termList = null;
                    if (!BuildTermList(opCode, ref termList))
                    {
                        Status("Error building search criteria");
                        return 0;
                    }
                    // A temporary search keeps the user's search grid unchanged. The manager's
                    // list is saved here and reinstalled after the search, and InitSearchTermEval
                    // is rerun each time the list changes.
                    if (temporary)
                    {
                        oldSearchTerm = m_dphyMgr.GetSearchTermList();
                        m_dphyMgr.SetSearchTermList(termList);
                        m_dphyMgr.InitSearchTermEval();
                    }
                    else
                    {
                        searchGrid.SetFilterTermList(termList);
                        UpdateDisplay(false, false);
                    }
                    break;
            }
            // 0 means no start row was given, so the search starts from the first row visible in
            // the grid.
            if (curLogRowInx == 0)
                curLogRowInx = FirstRowInView();

            // The backward search runs only when the forward one found nothing (result <= 0).
            // NEXT_PREV_SEARCH therefore prefers a match ahead and falls back to one behind.
            if (searchForward)
            {
                logRowInx = m_dphyMgr.NextSearchMatch(curLogRowInx, SearchStatus, SEARCH_POLL_INTERVAL);
                // The first call is bounded. If it reports pending, the controls are disabled and
                // the search is repeated with -1 until it finishes.
                if (logRowInx == ERR_SEARCH_PENDING)
                {
                    SetControlState(true);
                    logRowInx = m_dphyMgr.NextSearchMatch(curLogRowInx, SearchStatus, -1);
                    SetControlState(false);
                }
            }
            if (searchBackward && logRowInx <= 0)
            {
                logRowInx = m_dphyMgr.PrevSearchMatch(curLogRowInx, SearchStatus, SEARCH_POLL_INTERVAL);
                if (logRowInx == ERR_SEARCH_PENDING)
                {
                    SetControlState(true);
                    logRowInx = m_dphyMgr.PrevSearchMatch(curLogRowInx, SearchStatus, -1);
                    SetControlState(false);
                }
            }

            // Runs on every path, so `m_updating` is false and the controls reflect idle state
            // even if no blocking search was needed.
            SetControlState(false);

            // In NextPrev, temporary is true only with CMD_ opcodes, which go through the default
            // branch that saved oldSearchTerm. When BuildTermList fails, the method returns before
            // the swap, so there is nothing to restore.
            if (temporary)
            {
                m_dphyMgr.SetSearchTermList(oldSearchTerm);
                m_dphyMgr.InitSearchTermEval();
            }

            return logRowInx;
        }

        /// <summary>
        /// Moves the selection to the target of a navigation opcode and returns true only when a
        /// row at index 1 or above was found. NEXT_/PREV_SAME_* opcodes run temporary searches in
        /// one direction. The bare CMD_ opcodes make their terms the user's search and look
        /// forward, then backward.
        /// </summary>
        public bool NextPrev(int opCode, bool verbose)
        {
            int logRowInx = 0;
            ColDesc colDesc = null;
            bool result = false;

            if (!IsIdle())
                return false;

            // `m_abort` is cleared first, so that a later check of it reflects only an abort
            // during this search.
            m_dphyMgr.m_abort = false;

            Status("Searching...");

            int currentLogRowInx = m_dphyMgr.RecInxToLogRowInx(m_currentCellRecInx);

            if (opCode == NEXT_SEARCH)
            {
                logRowInx = FindMatch(opCode, currentLogRowInx, false, true, false);
            }
            else if (opCode == NEXT_PREV_SEARCH)
            {
                logRowInx = FindMatch(opCode, currentLogRowInx, false, true, true);
            }
            else if (opCode == NEXT_PACKET)
            {
                logRowInx = m_dphyMgr.NextPkt(currentLogRowInx);
            }
            else if (opCode == NEXT_FRAME_START)
            {
                logRowInx = m_dphyMgr.NextPrevFrame(currentLogRowInx, false);
            }
            else if (opCode == NEXT_SAME_MNEM)
            {
                logRowInx = FindMatch(CMD_SAME_MNEM, currentLogRowInx, true, true, false);
            }
            else if (opCode == NEXT_SAME_VAL)
            {
                logRowInx = FindMatch(CMD_SAME_VALUE, currentLogRowInx, true, true, false);
            }
            else if (opCode == NEXT_SAME_MNEM_AND_VAL)
            {
                logRowInx = FindMatch(CMD_SAME_MNEM_AND_VALUE, currentLogRowInx, true, true, false);
            }
            else if (opCode == PREV_SEARCH)
            {
                logRowInx = FindMatch(opCode, currentLogRowInx, false, false, true);
            }
            else if (opCode == PREV_PACKET)
            {
                logRowInx = m_dphyMgr.PrevPkt(currentLogRowInx);
            }
            else if (opCode == PREV_FRAME_START)
            {
                logRowInx = m_dphyMgr.NextPrevFrame(currentLogRowInx, true);
            }
            else if (opCode == PREV_SAME_MNEM)
            {
                logRowInx = FindMatch(CMD_SAME_MNEM, currentLogRowInx, true, false, true);
            }
            else if (opCode == PREV_SAME_VAL)
            {
                logRowInx = FindMatch(CMD_SAME_VALUE, currentLogRowInx, true, false, true);
            }
            else if (opCode == PREV_SAME_MNEM_AND_VAL)
            {
                logRowInx = FindMatch(CMD_SAME_MNEM_AND_VALUE, currentLogRowInx, true, false, true);
            }
            else if (opCode == CMD_ADD_EQUAL || opCode == CMD_SAME_MNEM
                || opCode == CMD_SAME_VALUE || opCode == CMD_SAME_MNEM_AND_VALUE)
            {
                logRowInx = FindMatch(opCode, currentLogRowInx, false, true, true);
            }
            else if (opCode == NEXT_NONNULL_FIELD_VAL || opCode == PREV_NONNULL_FIELD_VAL)
            {
                // This case works in record indexes: it searches from the current record in the
                // current column and converts the found record to a log row. logRowInx stays 0
                // when the column is unknown or nothing is found.
                int foundRecInx = 0;
                bool forward = opCode == NEXT_NONNULL_FIELD_VAL;
                colDesc = m_dphyMgr.GetColDesc(m_currentCellColInx);
                if (colDesc != null)
                {
                    if (m_dphyMgr.FindNextNonNullField(colDesc, m_currentCellRecInx, forward, ref foundRecInx))
                    {
                        logRowInx = m_dphyMgr.RecInxToLogRowInx(foundRecInx);
                    }
                }
            }
            else
            {
                Status("Invalid search opcode");
                return false;
            }

            // Both 0 and negative error codes count as no match. verbose decides only whether that
            // is reported, with an abort told apart from an empty result.
            if (logRowInx >= 1)
            {
                ScrollRelSelected(logRowInx, false);
                Status("");
                result = true;
            }
            else if (verbose)
            {
                if (m_dphyMgr.m_abort)
                    Status("Search aborted.");
                else
                    Status("No match found.");
            }
            return result;
        }


        private void NextSearchButton_Click(object sender, EventArgs e)
        {
            ColMenuCmd(NEXT_SEARCH);
        }

        private void PrevSearchButton_Click(object sender, EventArgs e)
        {
            ColMenuCmd(PREV_SEARCH);
        }

        private void NextPktButton_Click(object sender, EventArgs e)
        {
            ColMenuCmd(NEXT_PACKET);
        }

        private void PrevPktButton_Click(object sender, EventArgs e)
        {
            ColMenuCmd(PREV_PACKET);
        }

        private void HighlightCheckBox_CheckedChanged(object sender, EventArgs e)
        {
            UpdateDisplay(false, false);
        }

        /// <summary>
        /// Resets the manager's search list and copies the reset list back into searchGrid, so the
        /// grid and the manager hold the same terms before the redraw.
        /// </summary>
        private void SearchClearButton_Click(object sender, EventArgs e)
        {
            if(!IsIdle()) return;
            m_dphyMgr.InitSearchTermList();
            searchGrid.SetFilterTermList(m_dphyMgr.GetSearchTermList());
            UpdateDisplay(false, false);
        }

        /// <summary>
        /// Redraws first, then searches in both directions only if `m_abort` is not set after the
        /// redraw.
        /// </summary>
        private void SearchApplyButton_Click(object sender, EventArgs e)
        {
            if (!IsIdle()) return;
            UpdateDisplay(false, false);
            if (!m_dphyMgr.m_abort)
                NextPrev(NEXT_PREV_SEARCH, true);
        }

        /// <summary>
        /// Closing is cancelled and the form is only hidden. The instance and its state survive,
        /// and the parent form comes to the front.
        /// </summary>
        private void DisassemblyForm_FormClosing(object sender, FormClosingEventArgs e)
        {
            e.Cancel = true;
            Hide();
            m_parent.BringToFront();
        }

        /// <summary>
        /// Both arguments are ignored: the view cycles at the current cell, and the method always
        /// returns 0.
        /// </summary>
        public int SetMnemViewState(int startRecInx, int endRecInx)
        {
            m_dphyMgr.CycleMnemView(m_currentCellRecInx);
            UpdateDisplay(false, false);
            return 0;
        }
        /// <summary>
        /// Maps a frame number to the record index of its frame-start header, going through the
        /// header-record index kept in `m_videoInfo`. Fails with -1 when there is no video info or
        /// frameNum is not below the frame count.
        /// </summary>
        public int GetFrameStartRecInx(int frameNum)
        {
            int hdrRecInx;

            if (m_dphyData.m_videoInfo != null && (frameNum < m_dphyData.m_videoInfo.Count))
            {
                hdrRecInx = m_dphyData.m_videoInfo[frameNum].frameStartHdrRecInx;
                return m_dphyData.MapHdrRecInxToRecInx(hdrRecInx);
            }
            else
                return ERR.RErr(-1, "Invalid frame number: " + frameNum.ToString());
        }
        /// <summary>
        /// 0 when no video info exists.
        /// </summary>
        public int GetFrameCount()
        {
            if (m_dphyData.m_videoInfo != null)
                return m_dphyData.m_videoInfo.Count;
            else
                return 0;
        }
        public int GetSampleCount()
        {
            return m_dphyData.GetRecInxCount();
        }
 

        /// <summary>
        /// Boxes the option value into val and returns 0, or returns ERR_INVALID_OPTION for an
        /// unknown id. OPT_WM_DATA_TYPE is reported as an index into `m_writeMemDecodeFormats`,
        /// matching what SetOption expects. A stored code missing from that array is reported as
        /// index 0.
        /// </summary>
        public int GetOption(int option, ref object val)
        {
            switch (option)
            {
                case OPT_MEM_DEPTH: val = m_options.m_memDepth; break;
                case OPT_PREFILL_PCT: val = m_options.m_prefillPct; break;
                case OPT_RAW_DECODE_FORMAT: val = m_options.m_rawDecodeFormat; break;
                case OPT_WM_DATA_TYPE:
                    int i;
                    val = 0;
                    i = Array.IndexOf<int>(m_writeMemDecodeFormats, m_options.m_wmDataType);
                    if (i >= 0) val = i;
                    break;
                case OPT_WM_PIX_PER_LINE: val = m_options.m_wmPixPerLine; break;
                case OPT_WM_RGB_BIT_ORDER: val = m_options.m_wmRGBBitOrder; break;
                case OPT_USER_PPS_FN: val = m_options.m_userPPSFn; break;
                case OPT_ALLOW_TRIG_BEFORE_PREFILL: val = m_options.m_allowTrigBeforePrefill; break;
                case OPT_SHOW_LPHS_SIGNALING: val = m_options.m_showLPHSSignaling; break;
                case OPT_COLLAPSE_ZERO_TRAIL: val = m_options.m_collapseZeroTrail; break;
                case OPT_DISABLE_DISASSEMBLY: val = m_options.m_disableDisassembly; break;
                case OPT_DISPLAY_SKIPPED_LINES_HIGHLIGHT: val = m_options.m_displaySkippedLinesHighlight; break;
                case OPT_MNEM_SHOW_PIXELS: val = m_options.m_mnemShowPixels; break;
                case OPT_SHOW_PKT_FIELDS_ON_PAYLOAD: val = m_options.m_showPktFieldsOnPayload; break;
                case OPT_WM_IS_VIDEO: val = m_options.m_wmIsVideo; break;
                case OPT_USE_FILE_PPS: val = m_options.m_useFilePPS; break;
                case OPT_DISABLE_PKT_DECODE: val = m_options.m_disablePktDecode; break;
                default: return ERR_INVALID_OPTION;
            }
            return 0;
        }

        /// <summary>
        /// Stores one option, then pushes all of `m_options` to the controls through
        /// SetDisassemblyOptions. An out-of-range value returns -1 before that call, and nothing is
        /// stored. A wrong-typed or null value makes the cast throw; the catch turns this into
        /// ERR_INVALID_OPTION. Successful calls return 0.
        /// </summary>
        public int SetOption(int option, object val)
        {
            int i;

            try
            {
                switch (option)
                {
                    // A value at or below 1 MB gives 1 MB. A larger value gives the lowest set bit
                    // from bit 20 up, within the combo's range; if no bit in that range is set, j
                    // ends one past the range. Example: 4194304 (bit 22) gives 4 MB, while 3145728
                    // (bits 20 and 21) gives 1 MB.
                    case OPT_MEM_DEPTH:
                        i = (int)val;
                        int j = MEM_DEPTH_LOW_BIT;
                        int n = MemoryDepthComboBox.Items.Count;
                        if (i > MEM_DEPTH_MIN)
                        {
                            for (j = MEM_DEPTH_LOW_BIT; j < MEM_DEPTH_LOW_BIT + n; j++)
                            {
                                if ((i & (1 << j)) != 0) break;
                            }
                        }
                        m_options.m_memDepth = 1 << j;
                        break;
                    // Out-of-range values are pulled into 5..95 rather than rejected; for example,
                    // 120 is stored as 95.
                    case OPT_PREFILL_PCT:
                        i = (int)val;
                        Util.Clip<int>(5, 95, ref i);
                        m_options.m_prefillPct = i;
                        break;
                    case OPT_RAW_DECODE_FORMAT:
                        i = (int)val;
                        if (i < 0 || i >= RAW_DECODE_NAMES.Length)
                            return -1;
                        m_options.m_rawDecodeFormat = i;
                        break;
                    // The value is an index into `m_writeMemDecodeFormats`, and the format code at
                    // that index is what gets stored.
                    case OPT_WM_DATA_TYPE:
                        i = (int)val;
                        if (i < 0 || i >= m_writeMemDecodeFormats.Length)
                            return -1;
                        m_options.m_wmDataType = m_writeMemDecodeFormats[i];
                        break;
                    case OPT_WM_PIX_PER_LINE:
                        m_options.m_wmPixPerLine = (int)val;
                        break;
                    // Only 0 and 1 are accepted, matching the two entries SetDisassemblyOptions
                    // puts in the RGB bit-order combo.
                    case OPT_WM_RGB_BIT_ORDER:
                        i = (int)val;
                        if (i < 0 || i > 1)
                            return -1;
                        m_options.m_wmRGBBitOrder = i;
                        break;
                    case OPT_USER_PPS_FN:
                        m_options.m_userPPSFn = (string)val;
                        break;
                    // Any nonzero value becomes 1, so the stored value is always a valid index
                    // into the two-entry orientation combo.
                    case OPT_DISP_3D_ORIENT:
                        m_options.m_display3DOrientation = (int)val;
                        if (m_options.m_display3DOrientation != 0)
                            m_options.m_display3DOrientation = 1;
                        break;
                    case OPT_ALLOW_TRIG_BEFORE_PREFILL:
                        m_options.m_allowTrigBeforePrefill = (bool)val;
                        break;
                    case OPT_SHOW_LPHS_SIGNALING:
                        m_options.m_showLPHSSignaling = (bool)val;
                        break;
                    case OPT_COLLAPSE_ZERO_TRAIL:
                        m_options.m_collapseZeroTrail = (bool)val;
                        break;
                    case OPT_DISABLE_DISASSEMBLY:
                        m_options.m_disableDisassembly = (bool)val;
                        break;
                    case OPT_DISPLAY_SKIPPED_LINES_HIGHLIGHT:
                        m_options.m_displaySkippedLinesHighlight = (bool)val;
                        break;
                    case OPT_MNEM_SHOW_PIXELS:
                        m_options.m_mnemShowPixels = (bool)val;
                        break;
                    case OPT_SHOW_PKT_FIELDS_ON_PAYLOAD:
                        m_options.m_showPktFieldsOnPayload = (bool)val;
                        break;
                    case OPT_WM_IS_VIDEO:
                        m_options.m_wmIsVideo = (bool)val;
                        break;
                    case OPT_USE_FILE_PPS:
                        m_options.m_useFilePPS = (bool)val;
                        break;
                    case OPT_DISABLE_PKT_DECODE:
                        m_options.m_disablePktDecode = (bool)val;
                        break;
                    default: return ERR_INVALID_OPTION;
                }
            }
            catch
            {
                return ERR_INVALID_OPTION;
            }
            // Reached only after a successful store, so the controls always show the updated
            // `m_options`.
            SetDisassemblyOptions();

            return 0;
        }

        /// <summary>
        /// Writes `m_options` into the form controls, with `m_lock` true while they are being
        /// written. Values are clipped or replaced where a control needs an in-range index or
        /// value. Mode-specific controls are enabled for one mode, and in the other they hold a
        /// single "N/A" entry so that SelectedIndex 0 is valid.
        /// </summary>
        void SetDisassemblyOptions()
        {
            m_lock = true;
            // NumericUpDown.Value throws outside Minimum..Maximum, so the stored value is clipped
            // to the control's range first and written back clipped.
            Util.Clip<int>((int)PrefillPctUpDown.Minimum, (int)PrefillPctUpDown.Maximum, ref m_options.m_prefillPct);
            PrefillPctUpDown.Value = m_options.m_prefillPct;
            AllowTrigBeforePrefillCheckBox.Checked = m_options.m_allowTrigBeforePrefill;

            // Rebuilds the depth list and selects the entry that equals `m_options.m_memDepth`.
            InitMemoryDepthCombo();

            RawDecodeFmtComboBox.Enabled = G.m_isCSI;
            RawDecodeFmtComboBox.Items.Clear();
            if (G.m_isCSI)
            {
                for (int i = 0; i < RAW_DECODE_NAMES.Length; i++)
                    RawDecodeFmtComboBox.Items.Add(RAW_DECODE_NAMES[i]);
                // Keeps the stored format a valid index into the names just added.
                Util.Clip<int>(0, RAW_DECODE_NAMES.Length - 1, ref m_options.m_rawDecodeFormat);
                RawDecodeFmtComboBox.SelectedIndex = m_options.m_rawDecodeFormat;
            }
            else
            {
                RawDecodeFmtComboBox.Items.Add("N/A");
                RawDecodeFmtComboBox.SelectedIndex = 0;
            }

            WriteMemPixFmtComboBox.Enabled = G.m_isDSI;
            WriteMemPixFmtComboBox.Items.Clear();
            WriteMemRGBBitOrderComboBox.Enabled = G.m_isDSI;
            WriteMemRGBBitOrderComboBox.Items.Clear();

            if (G.m_isDSI)
            {
                int i;
                for (i = 0; i < m_writeMemDecodeFormats.Length; i++)
                {
                    WriteMemPixFmtComboBox.Items.Add(DPhyDecoderHS.CmdDefs.DSIVideoCmdString(m_writeMemDecodeFormats[i]));
                }

                // A stored code not found in `m_writeMemDecodeFormats` is replaced by the entry at
                // index 3, and the replacement is written back to `m_options`.
                i = Array.IndexOf<int>(m_writeMemDecodeFormats, m_options.m_wmDataType);
                if (i == -1)
                {
                    i = 3;
                    m_options.m_wmDataType = m_writeMemDecodeFormats[i];
                }
                WriteMemPixFmtComboBox.SelectedIndex = i;

                WriteMemRGBBitOrderComboBox.Items.Add("Legacy (video-mode fmt)");   // = 0
                WriteMemRGBBitOrderComboBox.Items.Add("DCS Annex A");              // = 1
                // Valid because SetOption keeps `m_wmRGBBitOrder` at 0 or 1, the indexes of the
                // two entries just added.
                WriteMemRGBBitOrderComboBox.SelectedIndex = m_options.m_wmRGBBitOrder;
            }
            else
            {
                WriteMemPixFmtComboBox.Items.Add("N/A");
                WriteMemPixFmtComboBox.SelectedIndex = 0;
                WriteMemRGBBitOrderComboBox.Items.Add("N/A");
                WriteMemRGBBitOrderComboBox.SelectedIndex = 0;
            }

            Display3DOrientationComboBox.Enabled = G.m_isDSI;
            Display3DOrientationComboBox.Items.Clear();
            if (G.m_isDSI)
            {
                Display3DOrientationComboBox.Items.Add("Portrait");
                Display3DOrientationComboBox.Items.Add("Landscape");
                Display3DOrientationComboBox.SelectedIndex = m_options.m_display3DOrientation;
            }
            else
            {
                Display3DOrientationComboBox.Items.Add("N/A");
                Display3DOrientationComboBox.SelectedIndex = 0;
            }

            DisplaySkippedHighlightCheckBox.Checked = m_options.m_displaySkippedLinesHighlight;
            DisplayPixelDataCheckBox.Checked = m_options.m_mnemShowPixels;
            DisableDisassemblyCheckBox.Checked = m_options.m_disableDisassembly;
            DisablePktDecodeCheckBox.Checked = m_options.m_disablePktDecode;
            ShowPktFieldsOnPayloadCheckbox.Checked = m_options.m_showPktFieldsOnPayload;
            SearchOnlyPktHdrCheckBox.Checked = m_options.m_searchOnlyPktHdrs;
            ShowLPHSSignalingCheckbox.Checked = m_options.m_showLPHSSignaling;
            CollapseZeroTrailCheckBox.Checked = m_options.m_collapseZeroTrail;


            WriteMemPixPerLineTextBox.Enabled = G.m_isDSI;
            if (G.m_isDSI)
                WriteMemPixPerLineTextBox.Text = m_options.m_wmPixPerLine.ToString();
            else
                WriteMemPixPerLineTextBox.Text = "N/A";

            // The filename box and browse button are usable only in DSI mode with file PPS on.
            // GetDisassemblyOptions reads the filename only while the box is enabled.
            PPSFilenameTextBox.Enabled = G.m_isDSI && m_options.m_useFilePPS;
            PPSFilenameTextBox.Text = m_options.m_userPPSFn;

            WriteMemIsVideoCheckBox.Enabled = G.m_isDSI;
            WriteMemIsVideoCheckBox.Checked = m_options.m_wmIsVideo;

            UseFilePPSCheckBox.Enabled = G.m_isDSI;
            UseFilePPSCheckBox.Checked = m_options.m_useFilePPS;
            PPSFilenameBrowseButton.Enabled = G.m_isDSI && m_options.m_useFilePPS;

            ToggleHostButton.Enabled = G.m_isDSI;

            // Clipped for the same reason as the prefill value, since FontSizeUpDown.Value is
            // assigned next.
            Util.Clip<int>((int)FontSizeUpDown.Minimum, (int)FontSizeUpDown.Maximum, ref m_options.m_fontSize);
            FontSizeUpDown.Value = m_options.m_fontSize;

            m_lock = false;
        }
        /// <summary>
        /// Copies control state into `m_options` and loads the user PPS when file PPS is on.
        /// Returns 0, or -1 when the PPS file is missing or can't be read or parsed. Disabled
        /// controls are skipped so their earlier values stay. Fields are written in order, so on a
        /// PPS error everything assigned before it stays assigned.
        /// </summary>
        int GetDisassemblyOptions(bool verbose)
        {
            m_options.m_prefillPct = (int)PrefillPctUpDown.Value;
            m_options.m_allowTrigBeforePrefill = AllowTrigBeforePrefillCheckBox.Checked;
            int i;
            // Reverses the combo layout: index 2 gives 1 << 22, which is 4 MB.
            int depthBit = MEM_DEPTH_LOW_BIT + MemoryDepthComboBox.SelectedIndex;
            m_options.m_memDepth = 1 << depthBit;
            if (RawDecodeFmtComboBox.Enabled)
            {
                m_options.m_rawDecodeFormat = RawDecodeFmtComboBox.SelectedIndex;
            }
            if (WriteMemPixFmtComboBox.Enabled)
            {
                i = WriteMemPixFmtComboBox.SelectedIndex;
                if (i >= 0 && i < m_writeMemDecodeFormats.Length)
                {
                    m_options.m_wmDataType = m_writeMemDecodeFormats[i];
                }
            }
            if (WriteMemRGBBitOrderComboBox.Enabled)
            {
                i = WriteMemRGBBitOrderComboBox.SelectedIndex;
                if (i == -1) i = 0;
                m_options.m_wmRGBBitOrder = i;
            }

            // Bytes per line is the pixel count times the largest bytes-per-pixel of the selected
            // write-memory format, truncated. If MaxBytesPerPixel returned 2.25, 1080 pixels would
            // give 2430. When parsing fails, both values keep their previous contents, and a
            // message appears only when verbose.
            if (WriteMemPixPerLineTextBox.Enabled)
            {
                int i2 = 0;

                if (Util.ParseIntRadix(WriteMemPixPerLineTextBox.Text, ref i2))
                {
                    m_options.m_wmPixPerLine = i2;

                    int fmt = 0;
                    DPhyDecoderHS.CmdDefs.DSIVideoCmdCodeToFormat(m_options.m_wmDataType, ref fmt);
                    double bytesPerPixel = FrameConvert.MaxBytesPerPixel(fmt);

                    m_options.m_wmBytesPerLine = (int)(bytesPerPixel * m_options.m_wmPixPerLine);
                }
                else if (verbose)
                {
                    MsgBox.OK("Can't parse \"WriteMem Pix Per Line\" setting as integer");
                }
            }

            m_options.m_displaySkippedLinesHighlight = DisplaySkippedHighlightCheckBox.Checked;
            m_options.m_mnemShowPixels = DisplayPixelDataCheckBox.Checked;
            m_options.m_fontSize = (int)FontSizeUpDown.Value;
            m_options.m_wmIsVideo = WriteMemIsVideoCheckBox.Checked;
            m_options.m_disableDisassembly = DisableDisassemblyCheckBox.Checked;
            m_options.m_disablePktDecode = DisablePktDecodeCheckBox.Checked;
            m_options.m_showPktFieldsOnPayload = ShowPktFieldsOnPayloadCheckbox.Checked;
            m_options.m_searchOnlyPktHdrs = SearchOnlyPktHdrCheckBox.Checked;
            m_options.m_showLPHSSignaling = ShowLPHSSignalingCheckbox.Checked;
            m_options.m_collapseZeroTrail = CollapseZeroTrailCheckBox.Checked;

            m_options.m_useFilePPS = UseFilePPSCheckBox.Checked;
            if (Display3DOrientationComboBox.Enabled)
            {
                m_options.m_display3DOrientation = Display3DOrientationComboBox.SelectedIndex;
            }
            if (PPSFilenameTextBox.Enabled)
                m_options.m_userPPSFn = PPSFilenameTextBox.Text;

            // The file must exist. A ".DSC" extension (any case, through ToUpper) is read as a DSC
            // file and its parsed image is kept; any other file supplies its first PPS_BYTES bytes
            // to ParsePPS.
            if (m_options.m_useFilePPS)
            {
                if (File.Exists(m_options.m_userPPSFn))
                {
                    if (Path.GetExtension(m_options.m_userPPSFn).ToUpper() == ".DSC")
                    {
                        // It's DSC file; extract PPS bytes from DSC file
                        FrameData fd = new FrameData();
                        if (DSCCodec.ReadDSC(m_options.m_userPPSFn, true, ref fd) < 0)
                        {
                            return ERR.RErr(-1, "Can't parse DSC file " + m_options.m_userPPSFn + " to extract PPS");
                        }
                        m_options.m_userPPS = fd.dscImage;
                    }
                    else
                    {
                        // It's a regular binary file.  Extract 128 bytes as the PPS
                        byte[] pps = new byte[PPS_BYTES];
                        if (FileIO.FileReadUpToBytes(m_options.m_userPPSFn, pps, PPS_BYTES) < PPS_BYTES)
                        {
                            return ERR.RErr(-1, "Can't read " + PPS_BYTES.ToString() + " bytes from binary file " + m_options.m_userPPSFn + " to extract PPS");
                        }
                        if (DSCCodec.ParsePPS(pps, 0, ref m_options.m_userPPS) < 0)
                        {
                            return ERR.RErr(-1, "Error parsing PPS from binary file " + m_options.m_userPPSFn);
                        }
                    }
                }
                else
                {
                    return ERR.RErr(-1, "Can't parse PPS file " + m_options.m_userPPSFn);
                }
            }

            return 0;
        }

        /// <summary>
        /// Fills the depth combo with powers of two from 1 MB up to MAX_UPLOAD_DEPTH, giving 11
        /// entries from 1 MB to 1024 MB. It selects the entry equal to `m_options.m_memDepth`, or
        /// the last entry when none matches. The loop stops once the doubled depth passes the
        /// limit, so the limit itself is included.
        /// </summary>
        void InitMemoryDepthCombo()
        {
            uint maxUploadDepth = MAX_UPLOAD_DEPTH;    // 1 GB
            uint depth = 1 << MEM_DEPTH_LOW_BIT;      // 1 MB
            int newSelInx = -1;
            MemoryDepthComboBox.Items.Clear();
            int i = 0;
            for (; ; )
            {
                if (m_options.m_memDepth == depth)
                {
                    newSelInx = i;
                }
                MemoryDepthComboBox.Items.Add((depth / (1024 * 1024)).ToString() + " MB");
                depth *= 2;
                if (depth > maxUploadDepth)
                    break;
                i++;
            }
            if (newSelInx == -1)
                newSelInx = MemoryDepthComboBox.Items.Count - 1;
            MemoryDepthComboBox.SelectedIndex = newSelInx;
        }

        #region Status/state functions

        public void MainFormStatus(string statusMsg, bool doEvents)
        {
            G.mainFrm.Status(statusMsg, doEvents);
        }
        public void Status(string text)
        {
            Status(text, true);
        }
        /// <summary>
        /// Sets this form's label and mirrors the text to the main form without message pumping
        /// there. When doEvents is set, it processes queued window messages once, so the label
        /// repaints during long work.
        /// </summary>
        public void Status(string text, bool doEvents)
        {
            statusLabel.Text = text;
            MainFormStatus(text, false);
            if (doEvents) Application.DoEvents();
        }
        /// <summary>
        /// Always returns 0.
        /// </summary>
        public int NotifyStatus(string text, string runStatus)
        {
            Status(text, true);
            RunStatusLabel.Text = runStatus;
            return 0;
        }

        /// <summary>
        /// Refreshes the controls for the new state. A state of 0 or below also reprocesses and
        /// redisplays the data and centres the view on cursor 0. Always returns 0.
        /// </summary>
        public int NotifyState(int state)
        {
            SetControlState();
            if (state <= 0)
            {
                ProcessAndDisplayData(false, true, true);
                int cursorPos = cursorPanel.GetCursorPos(0);
                ScrollToCenter(cursorPos);
            }
            return 0;
        }


        /// <summary>
        /// Sets `m_updating` and returns its previous value. Entering an update clears `m_abort`,
        /// so the new operation is not stopped by an earlier abort.
        /// </summary>
        bool SetControlState(bool updating)
        {
            bool oldState = m_updating;
            m_updating = updating;
            if (m_updating)
                m_dphyMgr.m_abort = false;
            SetControlState();
            return oldState;
        }
        public bool IsIdle()
        {
            bool captureOngoing = false;
            bool uploadOngoing = false;
            return IsIdle(ref captureOngoing, ref uploadOngoing);
        }
        /// <summary>
        /// Idle means no capture, no upload and no `m_updating`. The idle and status outputs of
        /// UserGetCaptureStatus are not used in the result.
        /// </summary>
        public bool IsIdle(ref bool captureOngoing, ref bool uploadOngoing)
        {
            bool idle = false;
            int status = 0;
            m_preprocCtrlForm.UserGetCaptureStatus(ref captureOngoing, ref uploadOngoing, ref idle, ref status);
            return !(m_updating || captureOngoing || uploadOngoing);
        }

        public bool IsUpdating()
        {
            return m_updating;
        }

        /// <summary>
        /// Sets Enabled on every child except Labels and the listed exceptions. Controls whose type
        /// name is exactly "Panel" are not toggled themselves; the method recurses into them
        /// instead, so an exception nested inside a Panel keeps its state. Other containers are
        /// toggled as a whole.
        /// </summary>
        public void EnableControls(Control control, bool enabled, params Control[] exceptions)
        {
            foreach (Control c in control.Controls)
            {
                if (c.GetType().Name != "Label" && !exceptions.Contains(c))
                {
                    if (c.GetType().Name != "Panel")
                        c.Enabled = enabled;
                    else
                        EnableControls(c, enabled, exceptions);
                }
            }
        }

        /// <summary>
        /// currentIdle receives the capture-ongoing flag from IsIdle. It picks the "Stop" caption;
        /// an upload or `m_updating` gives "Abort", and otherwise the caption is "Run".
        /// </summary>
        public void SetControlState()
        {
            bool currentIdle = false;
            bool uploadOngoing = false;
            bool idle = IsIdle(ref currentIdle, ref uploadOngoing);

            System.Windows.Forms.Application.UseWaitCursor = !idle;

            // Reassigning the cursor position to itself makes Windows update the cursor, so the
            // wait cursor appears or disappears without the user moving the mouse.
            System.Windows.Forms.Cursor.Position = System.Windows.Forms.Cursor.Position;

            // The run/stop button stays usable while busy so the operation can be stopped, and
            // while idle only when communication is not offline.
            RunStopButton.Enabled = !idle || (!G.m_commSupport.IsOffline());
            if (currentIdle)
                RunStopButton.Text = "Stop";
            else
            {
                if (uploadOngoing || m_updating == true)
                    RunStopButton.Text = "Abort";
                else
                    RunStopButton.Text = "Run";
            }

            // RunStopButton and mainStatus are passed as exceptions, so they keep their own state
            // while the rest of the form follows idle.
            EnableControls(this, idle, RunStopButton, mainStatus);

            RunStatusLabel.Visible = !idle;

            m_preprocCtrlForm.UpdateControlState(!idle);
        }

        /// <summary>
        /// Releases the buffers held by the data object, the manager and the capture form, then
        /// forces a garbage collection so the freed arrays are reclaimed at once.
        /// </summary>
        public void DeallocBufs()
        {
            m_dphyData.DeallocBufs(false);
            m_dphyMgr.DeallocBufs(false);
            m_preprocCtrlForm.UserDeallocCaptureBuffer();
            GC.Collect();
        }



        #endregion Status/state functions

        #region Device Support

        /// <summary>
        /// On connect the depth list and its selection are rebuilt from `m_options`; a disconnect
        /// does nothing.
        /// </summary>
        public void ConnectionEvent(bool connect)
        {
            if (connect)
                InitMemoryDepthCombo();
        }

        #endregion Device Support



        #region TruncateCapture

        /// <summary>
        /// Reads cursors 1 and 2 as log rows and converts them to record indexes; an invalid cursor
        /// returns -1. If cursor 1 is not before cursor 2, both ends are set to cursor 1, giving a
        /// zero-length range. Returns 0 once both cursors convert, whatever TruncateCapture
        /// returns.
        /// </summary>
        public int TruncateCaptureToCursorRegion()
        {
            int cursor1Xpos = cursorPanel.GetCursorPos(1);
            int startRecInx = m_dphyMgr.LogRowInxToRecInx(cursor1Xpos);
            if (startRecInx < 0)
                return ERR.RErr(-1, "Error truncating capture: cursor1 position is invalid");

            int cursor2Xpos = cursorPanel.GetCursorPos(2);
            int endRecInx = m_dphyMgr.LogRowInxToRecInx(cursor2Xpos);
            if (endRecInx < 0)
                return ERR.RErr(-1, "Error truncating capture: cursor2 position is invalid");

            if (startRecInx < endRecInx)
            {
                TruncateCapture(startRecInx, endRecInx);
            }
            else
            {
                TruncateCapture(startRecInx, startRecInx);
            }
            return 0;
        }

        /// <summary>
        /// Both ends must map to LP capture records with lane 0 in LP11, checked start then end.
        /// The first failing check returns -1 before the capture form is called.
        /// </summary>
        public int TruncateCapture(int startRecInx, int endRecInx)
        {
            int startLpOnlyInx = m_dphyData.MapLPRecInxToCaptRecInx(startRecInx);
            if (startLpOnlyInx == CAPT_REC_INX_NONE)
                return ERR.RErr(-1, "Error truncating capture: start record index does not reference LP record");
            // Only the low two bits count: a state of 7 passes (7 & 3 = 3), while 2 fails.
            if ((m_dphyData.CaptRecLPState(startLpOnlyInx) & LP_LANE_0_MASK) != LP_LANE_0_LP11)
                return ERR.RErr(-1, "Error truncating capture: start record index does not have lane 0 in LP11");

            int endLpOnlyInx = m_dphyData.MapLPRecInxToCaptRecInx(endRecInx);
            if (endLpOnlyInx == CAPT_REC_INX_NONE)
                return ERR.RErr(-1, "Error truncating capture: end record index does not reference LP record");
            if ((m_dphyData.CaptRecLPState(endLpOnlyInx) & LP_LANE_0_MASK) != LP_LANE_0_LP11)
                return ERR.RErr(-1, "Error truncating capture: end record index does not have lane 0 in LP11");

            // The byte offsets are LP-only capture indexes scaled by the 32-byte capture record;
            // the second offset is measured from the start, not from the beginning of the buffer.
            int startByteOff = 32 * startLpOnlyInx;
            int byteLen = 32 * (endLpOnlyInx - startLpOnlyInx);

            // Example: LP capture indexes 10 and 25 give startByteOff 320 and byteLen 480. Equal
            // indexes give a length of 0.
            m_preprocCtrlForm.UserTruncateCaptureBuffer(startByteOff, byteLen);

            return 0;

        }
        #endregion TruncateCapture
    }

}
