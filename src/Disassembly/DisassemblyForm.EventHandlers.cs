/*
 * Turns user actions into rebuilds of the disassembly view. Most option handlers return early
 * while m_lock is set, re-read options with GetDisassemblyOptions, and call ProcessAndDisplayData
 * to rebuild the grids. ProcessAndDisplayData copies settings from the preprocessor control form
 * into m_options and hands them to m_dphyData. It can also re-decode the capture buffer and
 * reallocate manager buffers, then refreshes the video, packet and status displays. RunStopAbort
 * treats the RunStopButton caption as the capture state, and UpdateSearchCnts runs four counting
 * passes, rewinding the shared header-record cursor with HdrRecSeqInit before each one.
 */
using System;
using System.Collections.Generic;
using System.Drawing.Text;
using System.Windows.Forms;
using CustomControls;
using BelriTia;
using DPhyDecoderHS;

namespace Disassembly
{
    public partial class DisassemblyForm
    {
        /// <summary>
        /// Rebuilds the decoded view and returns 0 or a negative error code; it returns 0 without
        /// doing anything while the form is not idle. firstAnalysis re-decodes the capture from
        /// scratch: it resets process flags, fetches the buffer and reallocates buffers. Without
        /// it, the call only reapplies options and redraws already decoded data. resetDisplayState
        /// sends the cursor back to record 0 and clears the selection, and toControl is passed on
        /// to UpdateDisplay.
        /// </summary>
        public int ProcessAndDisplayData(bool toControl, bool firstAnalysis, bool resetDisplayState)
        {
            // Holds the latest result code so the final status message can report a failure; 0
            // means success.
            int capErr = 0;
            int trigOff = 0;
            // Passed by reference to UserGetCaptureBuffer, which may replace them; when
            // disassembly is disabled no buffer is fetched and these defaults reach ProcessData
            // unchanged.
            double captBitRate = 100000000.0, captMeasBitRate = 100000000.0;   // Invalid by default

            if (!IsIdle())
                return 0;

            // Paired with ResumeDrawing in the finally block, so every exit after this point,
            // including the early option-error return, resumes grid painting.
            Grid.SuspendDrawing();
            Status("Disassembling data...");

            try
            {
                // Cleared only on a full re-analysis; a redraw-only call keeps the flags from the
                // previous decode.
                if (firstAnalysis)
                    m_dphyData.ResetProcessFlags();

                // A negative value aborts before any data is touched, and ERR.m_errorMsg supplies
                // the text. The finally block still runs SetControlState(false) on this path,
                // although SetControlState(true) has not been called yet.
                capErr = GetDisassemblyOptions(false);
                if (capErr < 0)
                {
                    Status(ERR.m_errorMsg + "... disassembly aborted");
                    return capErr;
                }

                // Settings owned by the preprocessor control form are copied on every call, so the
                // decoder sees the current custom data types, DCS commands, scrambling and trigger
                // settings.
                m_options.m_customShortDataTypes = m_preprocCtrlForm.m_customShortDataTypes;
                m_options.m_customLongDataTypes = m_preprocCtrlForm.m_customLongDataTypes;
                m_options.m_customShortDCSCmds = m_preprocCtrlForm.m_customShortDCSCmds;
                m_options.m_customLongDCSCmds = m_preprocCtrlForm.m_customLongDCSCmds;
                m_options.m_hsRaw = m_preprocCtrlForm.m_disableSyncDet;
                m_options.m_trigType = m_preprocCtrlForm.m_trigType;
                m_options.m_DSI2Scrambling = m_preprocCtrlForm.m_dsi2Scrambling;
                m_options.m_CSI2Scrambling = m_preprocCtrlForm.m_csi2Scrambling;
                m_options.m_enableVCX = m_preprocCtrlForm.m_enableVCX;
                m_options.m_fwSupportsScrambling = m_preprocCtrlForm.m_fwSupportsScrambling;

                // Host-packet inversion is forced off for CSI, which matches
                // ToggleHostButton_Click, since that handler can only clear the flag in CSI mode.
                if (G.m_isCSI)
                    m_options.m_invertIsHostPkt = false;

                // Must follow the copies above and precede ProcessData so decoding uses the merged
                // options.
                m_dphyData.SetOptions(m_options);

                SetControlState(true);

                if (firstAnalysis)
                {
                    // When disassembly is disabled, ProcessData is still called, with this empty
                    // buffer.
                    byte[] data = new byte[0];

                    if (!m_options.m_disableDisassembly)
                        data = m_preprocCtrlForm.UserGetCaptureBuffer(ref trigOff, ref captBitRate, ref captMeasBitRate);

                    capErr = m_dphyData.ProcessData(data, trigOff, captBitRate, captMeasBitRate);

                    // Buffers are allocated only after a successful decode; on either failure both
                    // the manager and the data buffers are released.
                    if (capErr == 0)
                        capErr = m_dphyMgr.AllocBufs();

                    if (capErr < 0)
                    {
                        m_dphyMgr.DeallocBufs(false);
                        m_dphyData.DeallocBufs(true);
                    }

                    m_dphyData.SetGlobalHdrViewState(m_options.m_globalMnemView);
                }

                // Runs on every call, so display-only options such as the raw decode format or 3D
                // orientation reach the frame display without a re-decode.
                m_frameDisp.SetVideoInfo(m_dphyData.m_videoInfo);
                m_frameDisp.SetBayerType(m_options.m_rawDecodeFormat);
                m_frameDisp.SetDisplay3DOrientation(m_options.m_display3DOrientation);

                // Add grid columns
                InitGridFields();

                // re-init video and packet grid sizes
                ReInitVideoGrid();
                // The grids are re-sized after the columns are rebuilt, so their row counts match
                // the current record set.
                ReInitPacketsGrid();

                // Reset current selection and disp tab
                if (resetDisplayState)
                {
                    // Record 0 is the start of the trace; when this branch is skipped, a
                    // re-analysis keeps the user's position.
                    m_currentCellRecInx = 0;
                    ClearSelection();
                }

                UpdateDisplay(toControl, true, true);

                // Check for scrambling error
                if (m_dphyData.m_scramblingMismatch)
                {
                    // The warning text depends on the protocol (DSI packets versus CSI burst data)
                    // and on which way the scrambling option is set.
                    string msg;

                    if (G.m_isDSI)
                    {
                        if (m_options.m_DSI2Scrambling)
                            msg = string.Format("Warning: the DSI2 scrambling option is checked " +
                                    "but packets appear to be unscrambled");
                        else
                            msg = string.Format("Warning: the DSI2 scrambling option is not checked " +
                                    "but packets appear to be scrambled");
                    }
                    else
                    {
                        if (m_options.m_CSI2Scrambling)
                            msg = string.Format("Warning: the CSI2 scrambling option is checked " +
                                    "but burst data appear to be unscrambled");
                        else
                            msg = string.Format("Warning: the CSI2 scrambling option is not checked " +
                                    "but burst data appear to be scrambled");
                    }

                    MsgBox.OK(msg);
                }

                // Forces a garbage collection after decoding and display, before the outcome is
                // reported.
                GC.Collect();

                if (capErr < 0)
                {
                    // The code treats -198 as out of memory and shows a dialog with advice; any
                    // other negative code is reported only in the status bar.
                    if (capErr == -198)
                    {
                        Status("Error: out of memory... disasembly aborted.");
                        MsgBox.OK("Error: out of memory... aborting disassembly. It may help to close " +
                            "applications to free up additional memory. Large acquisitions may require " +
                            "a 64-bit machine with at least 4 GB of memory. Otherwise, please reduce " +
                            "the acquisition buffer size in the Options tab.");
                    }
                    else
                        Status("Error " + capErr.ToString() + " during dissassembly (aborted).");
                }
                else if (m_options.m_disableDisassembly)
                    Status("Bypassing disassembly per \"Disable Disassembly\" option.");
                else
                    Status("Done.");
            }

            finally
            {
                SetControlState(false);
                Grid.ResumeDrawing();
            }

            return capErr;
        }

        /// <summary>
        /// A search qualifier that accepts recInx only if it is the index of a visible packet
        /// header. It moves the shared header-record cursor forward instead of restarting, so it
        /// relies on increasing recInx values after HdrRecSeqInit. Example: with visible headers 3,
        /// 7 and 12, asking for 7 skips 3 and returns true, leaving the cursor on 12. Asking for 10
        /// next returns false at once because 10 &lt; 12, and the cursor stays on 12.
        /// </summary>
        public bool VisiblePktHdrRecInxQualFunc(int recInx)
        {
            int hdrRecInx;
            int thisRecInx;

            for (hdrRecInx = m_dphyData.HdrRecSeqGetCurrentVisibleRecInx() ; hdrRecInx != -1 ; hdrRecInx = m_dphyData.HdrRecSeqGetCurrentVisibleRecInx())
            {
                if (recInx < hdrRecInx)          // Abort because this means we searched past the possible choices without a match
                    return false;

                thisRecInx = hdrRecInx;
                // Advancing before the compare consumes a matched header, so it cannot satisfy a
                // second query.
                m_dphyData.HdrRecSeqGetNextVisibleRecInx();

                if (thisRecInx == recInx)
                    return true;
            }

            // Reached when the cursor runs past the last visible header and reports -1.
            return false;
        }

        /// <summary>
        /// Accepts any visible record, header or not; it keeps no cursor state, so queries may come
        /// in any order.
        /// </summary>
        public bool VisibleRecInxQualFunc(int recInx)
        {
            if (m_dphyData.GetRecInxVisible(recInx))
                return true;
            else
                return false;
        }

        /// <summary>
        /// Runs a flag-bar pass and then three error-count passes, stopping at the first negative
        /// result. Each pass is preceded by HdrRecSeqInit because VisiblePktHdrRecInxQualFunc
        /// consumes the shared cursor. The status grid is updated only when all three counts
        /// succeed, and the last pass result is returned.
        /// </summary>
        private int UpdateSearchCnts(int timeout, bool verbose)
        {
            m_dphyMgr.m_abort = false;
            int propErrCnt = -1;
            int decErrCnt = -1;
            int fecErrCnt = -1;
            // Init search qual for visible recs only
            BelriTia.Util.CallbackIRetB qual = VisibleRecInxQualFunc;

            // Only the flag-bar pass uses this option-dependent qualifier; the three error counts
            // always use the header qualifier.
            if (m_options.m_searchOnlyPktHdrs)
                qual = VisiblePktHdrRecInxQualFunc;

            // Setup flags count and flag bar
            bool[] flags = new bool[4000];
            m_dphyData.HdrRecSeqInit();
            // Counting starts at record 0 and fills flags for the cursor panel's flag bars; a
            // negative result skips every later pass.
            int retVal = m_dphyMgr.UpdateSearchCount(SearchStatus, qual, 0, flags);

            if (retVal >= 0)
            {
                cursorPanel.SetFlagBars(flags, true);

                m_dphyData.HdrRecSeqInit();
                List<FilterTerm> terms = null;
                // The three booleans pick one error category per pass, and the same term list
                // variable is rebuilt for each count. The order matches the rows that
                // statusGrid_CellClick handles.
                BuildTermListForErrors(true, false, false, ref terms);
                retVal = m_dphyMgr.SearchCount(terms, SearchStatus, VisiblePktHdrRecInxQualFunc, timeout, null);

                if (retVal >= 0)
                {
                    propErrCnt = retVal;
                    m_dphyData.HdrRecSeqInit();
                    BuildTermListForErrors(false, true, false, ref terms);
                    retVal = m_dphyMgr.SearchCount(terms, SearchStatus, VisiblePktHdrRecInxQualFunc, timeout, null);

                    if (retVal >= 0)
                    {
                        decErrCnt = retVal;
                        m_dphyData.HdrRecSeqInit();
                        BuildTermListForErrors(false, false, true, ref terms);
                        retVal = m_dphyMgr.SearchCount(terms, SearchStatus, VisiblePktHdrRecInxQualFunc, timeout, null);

                        if (retVal >= 0)
                        {
                            fecErrCnt = retVal;
                            UpdateStatusGrid(propErrCnt, decErrCnt, fecErrCnt);

                            if (verbose)
                                Status("Done.");
                        }
                    }
                }
            }

            // Messages are produced only in verbose mode; -114 is reported as an abort and -115 as
            // a timeout.
            if (verbose && retVal < 0)
            {
                if (retVal == -114)
                    Status("Search aborted.");
                else if (retVal == -115)
                    Status("Search timed out.");
                else
                    Status("Error " + retVal.ToString() + " during search");
            }

            return retVal;
        }

        /// <summary>
        /// Clears any pending abort and locks the controls while counting with a timeout of 0.
        /// Afterwards it sets the status to "Done." unless the result was -114.
        /// </summary>
        private void UpdateSearchCntButton_Click(object sender, EventArgs e)
        {
            m_dphyMgr.m_abort = false;
            SetControlState(true);
            int retVal = UpdateSearchCnts(0, true);
            SetControlState(false);

            if (retVal == -114)
                Status("Search aborted.");
            else
                Status("Done.");
        }

        private void ReanalyzeButton_Click(object sender, EventArgs e)
        {
            // A full re-analysis that keeps the current selection and cursor position.
            ProcessAndDisplayData(false, true, false);
        }

        /// <summary>
        /// Starts, stops or aborts a capture. The chosen action must match the RunStopButton
        /// caption; otherwise -1 is returned with a status message. A failed run precondition also
        /// returns -1; in every other case the method returns 0 or the result of the last
        /// instrument call.
        /// </summary>
        public int RunStopAbort(bool run, bool stop, bool abort)
        {
            int throwAway;
            int retVal = 0;
            mainStatus.Text = "";
            int capErr = GetDisassemblyOptions(false);

            if (run)
            {
                if (RunStopButton.Text != "Run")
                {
                    Status("Can't run instrument (already running).");
                    return -1;
                }

                if (G.m_commSupport.IsOffline())
                {
                    Status("No instrument connected.");
                    return -1;
                }

                // A version of 0.0 is treated as a failed read.
                if (G.m_commSupport.GetFwVersion() == 0.0f)
                {
                    Status("Error reading instrument version.");
                    return -1;
                }

                // Reinit disasssembly stuff before starting new capture
                Status("Enabling decoder hardware for capture...");
                // Clears the previous decode buffers, the frame display and both grids before the
                // new capture starts.
                DeallocBufs();
                m_frameDisp.Reset();
                ReInitVideoGrid();
                ReInitPacketsGrid();

                // Prefill samples as a share of memory depth, truncated to int. Example:
                // m_memDepth 1000000 and m_prefillPct 25 give 250000.
                int capturePeSamples = (int)((double)m_options.m_memDepth * m_options.m_prefillPct / 100.0);

                retVal = m_preprocCtrlForm.
                    UserCaptureStart(0, m_options.m_memDepth, capturePeSamples, m_options.m_allowTrigBeforePrefill,
                        NotifyStatus, NotifyState);

                if (retVal < 0)
                {
                    // On a failed start the form re-analyses with a full display reset before it
                    // reports the code.
                    ProcessAndDisplayData(false, true, true);
                    Status(string.Format("Error: capture initialization failed (code = {0})", retVal));
                    return retVal;
                }

                // After the capture starts, an immediate-trigger setting is handled by forcing a
                // trigger with 5000 as the second argument; that result becomes the return value.
                SetControlState();

                // Handle trigger our selves if HW supports but FW doesn't (forced capture)
                if (m_preprocCtrlForm.m_trigType == RPCDefs.TRIGGER_IMMEDIATELY)
                    retVal = m_preprocCtrlForm.UserCaptureForceTrigger(false, 5000);
            }
            else if (stop)
            {
                if (RunStopButton.Text != "Stop")
                {
                    Status("Can't stop instrument (not capturing).");
                    return -1;
                }

                // The result is discarded, so stop returns 0 once the caption check passes.
                throwAway = m_preprocCtrlForm.UserCaptureForceTrigger(true, 1000);
            }
            else if (abort)
            {
                if (RunStopButton.Text != "Abort")
                {
                    Status("Can't abort instrument (not uploading or disassembling)");
                    return -1;
                }

                // If we are still uploading the capture try to stop the upload; otherwise just stop the
                // decoder.
                if (m_updating)
                {
                    m_dphyMgr.m_abort = true;
                    m_writeFileAbort = true;
                }
                else
                    retVal = m_preprocCtrlForm.UserCaptureAbort();
            }

            return retVal;
        }

        private void RunStopButton_Click(object sender, EventArgs e)
        {
            // The caption is the only state read here; RunStopAbort checks it again.
            bool run = RunStopButton.Text == "Run";
            bool stop = RunStopButton.Text == "Stop";
            bool abort = RunStopButton.Text == "Abort";

            RunStopAbort(run, stop, abort);
        }

        /// <summary>
        /// An empty handler for the grid's DataError event stops DataGridView from showing its
        /// default error dialog.
        /// </summary>
        private void Grid_DataError(object sender, DataGridViewDataErrorEventArgs e)
        {
        }
        private void WriteMemIsVideo_CheckedChanged(object sender, EventArgs e)
        {
            if (m_lock) return;

            // Re-decodes only when the trace holds write-memory packets. The handlers that follow
            // read the new option first and apply the same check.
            if (m_dphyData.WriteMemoryPktsInTrace())
                ProcessAndDisplayData(false, true, false);
        }

        /// <summary>
        /// Fires when focus leaves the box, so the value is read once after editing rather than on
        /// each keystroke.
        /// </summary>
        private void WriteMemPixPerLineTextBox_Leave(object sender, EventArgs e)
        {
            if (m_lock) return;

            // First get disassembly param
            GetDisassemblyOptions(true);

            if (m_dphyData.WriteMemoryPktsInTrace())
                ProcessAndDisplayData(false, true, false);
        }

        private void WriteMemPixFmtComboBox_SelectedIndexChanged(object sender, EventArgs e)
        {
            if (m_lock) return;

            // First get disassembly param
            GetDisassemblyOptions(true);

            if (m_dphyData.WriteMemoryPktsInTrace())
                ProcessAndDisplayData(false, true, false);
        }

        private void WriteMemRGBBitOrderComboBox_SelectedIndexChanged(object sender, EventArgs e)
        {
            if (m_lock) return;

            // First get disassembly param
            GetDisassemblyOptions(true);

            if (m_dphyData.WriteMemoryPktsInTrace())
                ProcessAndDisplayData(false, true, false);
        }
        private void SearchOnlyPktHdrCheckBox_CheckedChanged(object sender, EventArgs e)
        {
            // Redraws without re-decoding; the display pass is enough to rebuild the filter list
            // for the changed search scope.
            if (m_lock) return;

            // Create new filter list even though there is no option change
            ProcessAndDisplayData(false, false, false);
        }

        private void ShowLPHSSignalingCheckbox_CheckedChanged(object sender, EventArgs e)
        {
            if (m_lock)
                return;

            // The filter list box is updated before and after the options are re-read; then the
            // view is redrawn without a re-decode.
            UpdateFilterListBox(false);
            GetDisassemblyOptions(true);
            UpdateFilterListBox(true);
            ProcessAndDisplayData(false, false, false);
        }

        private void DisablePktDecodeCheckBox_CheckedChanged(object sender, EventArgs e)
        {
            if (m_lock)
                return;

            // No explicit option read is needed here, because ProcessAndDisplayData calls
            // GetDisassemblyOptions itself before a full re-analysis with reset.
            ProcessAndDisplayData(false, true, true);
        }

        private void DisableDisassemblyCheckBox_CheckedChanged(object sender, EventArgs e)
        {
            if (m_lock)
                return;

            ProcessAndDisplayData(false, true, true);
        }

        private void CollapseZeroTrailCheckBox_CheckedChanged(object sender, EventArgs e)
        {
            if (m_lock)
                return;

            // This handler and the next three checkbox handlers, plus the raw decode format
            // handler, only redraw from the existing decode results.
            ProcessAndDisplayData(false, false, false);
        }

        private void DisplaySkippedHighlightCheckBox_CheckedChanged(object sender, EventArgs e)
        {
            if (m_lock)
                return;

            ProcessAndDisplayData(false, false, false);
        }

        private void DisplayPixelDataCheckBox_CheckedChanged(object sender, EventArgs e)
        {
            if (m_lock)
                return;

            ProcessAndDisplayData(false, false, false);
        }

        private void ShowPktFieldsOnPayloadCheckbox_CheckedChanged(object sender, EventArgs e)
        {
            if (m_lock)
                return;

            ProcessAndDisplayData(false, false, false);
        }

        private void RawDecodeFmtComboBox_SelectedIndexChanged(object sender, EventArgs e)
        {
            if (m_lock) return;

            ProcessAndDisplayData(false, false, false);
        }

        private void ToggleHostButton_Click(object sender, EventArgs e)
        {
            // In CSI mode this only switches the inversion off, never on; otherwise it toggles
            // freely and triggers a full re-analysis with the new flag.
            if (G.m_isCSI && !m_options.m_invertIsHostPkt)
                return;

            // Toggle flag and re-process data
            m_options.m_invertIsHostPkt = !m_options.m_invertIsHostPkt;
            ProcessAndDisplayData(false, true, false);
        }

        private void tabCtrl_Selected(object sender, TabControlEventArgs e)
        {
            Status("");

            // Refreshes only the grid on the newly selected tab.
            if (e.TabPage.Name == videoPage.Name)
                RefreshVideoGrid();
            else if (e.TabPage.Name == packetsPage.Name)
                RefreshPacketsGrid();
        }

        /// <summary>
        /// In the first column, rows 0 to 2 map to the three error counts in the order
        /// UpdateSearchCnts fills them. A click builds a filter for that one category, limits
        /// searching to packet headers and jumps to the next match. The header row (-1) and all
        /// other cells are ignored.
        /// </summary>
        private void statusGrid_CellClick(object sender, DataGridViewCellEventArgs e)
        {
            int col = e.ColumnIndex;
            int row = e.RowIndex;

            // Only respond to first column (error rates)
            if (col == 0 && row >= 0 && row < 3)
            {
                List<FilterTerm> terms = null;
                // Build a list of terms to filter only this error
                BuildTermListForErrors(row == 0, row == 1, row == 2, ref terms);

                // Display the filter in the grid view
                searchGrid.SetFilterTermList(terms);

                // Only check packet header error flag
                m_options.m_searchOnlyPktHdrs = true;


                // Writes the changed m_searchOnlyPktHdrs back to the controls before the redraw.
                SetDisassemblyOptions();

                // No need to re-disassmble as new filter list is for search counts only
                UpdateDisplay(false, false);

                // Find the next occurance of this error
                ColMenuCmd(NEXT_PREV_SEARCH);
            }
        }

        private void UseFilePPSCheckBox_CheckedChanged(object sender, EventArgs e)
        {
            if (m_lock) return;

            Status("");
            int capErr = GetDisassemblyOptions(true);

            // The filename controls follow the option even when reading the options fails; a
            // re-decode happens only if the DSC data needs one.
            PPSFilenameTextBox.Enabled = m_options.m_useFilePPS;
            PPSFilenameBrowseButton.Enabled = m_options.m_useFilePPS;

            if (capErr < 0)
            {
                Status(ERR.m_errorMsg);
                return;
            }

            if (m_dphyData.DSCNeedDisassembly())
                ProcessAndDisplayData(false, true, false);

        }

        private void PPSFilenameBrowseButton_Click(object sender, EventArgs e)
        {
            if (m_lock) return;

            Status("");

            // Starts from the stored file name; only a confirmed choice in the browse dialog
            // updates the text box and the options.
            string filename = m_options.m_userPPSFn;

            if (FileIO.BrowseOpenFile(PPSFilenameTextBox.Text,
                                    false, ref filename, new string[] { "dsc", "pps" }))
            {
                PPSFilenameTextBox.Text = filename;

                if (GetDisassemblyOptions(true) < 0)
                {
                    Status(ERR.m_errorMsg);
                    return;
                }

                if (m_dphyData.DSCNeedDisassembly())
                    ProcessAndDisplayData(false, true, false);
            }
        }

        private void PPSFilenameTextBox_Leave(object sender, EventArgs e)
        {
            if (m_lock) return;

            Status("");

            // Unchanged text skips the option read and the re-decode.
            if (PPSFilenameTextBox.Text == m_options.m_userPPSFn)
                return;

            if (GetDisassemblyOptions(true) < 0)
            {
                Status(ERR.m_errorMsg);
                return;
            }

            if (m_dphyData.DSCNeedDisassembly())
                ProcessAndDisplayData(false, true, false);
        }

        private void Display3DOrientationComboBox_SelectedIndexChanged(object sender, EventArgs e)
        {
            if (m_lock) return;

            Status("");
            // The orientation is only read into m_options; it reaches the frame display on the
            // next ProcessAndDisplayData call.
            GetDisassemblyOptions(true);
        }

        private void selectAllToolStripMenuItem_Click(object sender, EventArgs e)
        {
            SelectAll();
        }

        private void trimDisassemblyToSelectedLinesToolStripMenuItem_Click(object sender, EventArgs e)
        {
            ColMenuCmd(TRIM_DISASSEMBLY_TO_SELECTION);
        }

        private void clearDisassemblyToolStripMenuItem_Click(object sender, EventArgs e)
        {
            if (!MsgBox.OKCancel("Are you sure you want to clear the disassembly trace (all data will be lost)?"))
            {
                Status("Canceled.");
                return;
            }

            // Clips the capture buffer with both arguments 0, then re-analyses with a full reset
            // so the cleared trace is shown.
            G.mainFrm.m_dphyDecoderHSCtlForm.ClipCaptureData(0, 0);

            ProcessAndDisplayData(false, true, true);
        }

        private void disassemblyMenuStrip_MenuActivate(object sender, EventArgs e)
        {
            Status("");
        }

        private void exportAllToCSVToolStripMenuItem_Click(object sender, EventArgs e)
        {
            // The second argument selects the output format: the CSV items pass 2, PDF 1 and PKT
            // 3, and the Selection variants save only the selected lines.
            SaveLinesToFile(null, 2);
        }

        private void exportSelectionToCSVToolStripMenuItem_Click(object sender, EventArgs e)
        {
            SaveSelectedLinesToFile(null, 2);
        }

        private void exportAllToPDFToolStripMenuItem_Click(object sender, EventArgs e)
        {
            SaveLinesToFile(null, 1);
        }

        private void exportSelectionToPDFToolStripMenuItem_Click(object sender, EventArgs e)
        {
            SaveSelectedLinesToFile(null, 1);
        }

        private void exportAllToPKTToolStripMenuItem_Click(object sender, EventArgs e)
        {
            SaveLinesToFile(null, 3);
        }

        private void exportSelectionToPKTToolStripMenuItem_Click(object sender, EventArgs e)
        {
            SaveSelectedLinesToFile(null, 3);
        }

        private void saveSelectionToCfgToolStripMenuItem_Click(object sender, EventArgs e)
        {
            ColMenuCmd(SAVE_SELECTION_TO_CFG);
        }

        protected override void Dispose(bool disposing)
        {
            // Disposes the designer components only on the explicit-dispose path; the base form
            // then releases its own resources.
            if (disposing && components != null)
                components.Dispose();

            base.Dispose(disposing);
        }
    }

}
