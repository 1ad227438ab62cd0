/*
 * Keeps the decoder control form's WinForms controls in step with its member fields, and turns
 * hardware status fields into indicator images and grid text. SetControlData copies settings into
 * the controls, and UpdateTriggerControls rebuilds the six trigger rows from the saved field
 * names, positions, masks, operators and values. BuildOffs and AddOff build the shared m_offs list
 * that fills every trigger field combo box: the entries depend on the trigger type, and for
 * decoded commands on the one selected command. UpdateStatus draws the lane indicators first and
 * then the status grid, which uses the lane 0 result. While code changes controls it sets
 * m_ignoreEvent, so that the control event handlers return early and do not feed those changes
 * back into the settings.
 */
using System;
using System.Collections.Generic;
using System.Drawing;
using System.Data;
using System.Windows.Forms;
using System.Threading;
using BelriTia;

namespace DPhyDecoderHS
{
    public partial class DPhyDecoderHSCtlForm : Form
    {

        /// <summary>
        /// Sets each top-level node's Checked to the OR of its direct children, one level deep
        /// only, so a top-level node with no children ends up unchecked. The caller's m_ignoreEvent
        /// value is saved and put back rather than cleared, so a call made inside another guarded
        /// section leaves that guard in place.
        /// </summary>
        void UpdateTreeViewParents(TreeView tv)
        {
            bool ignoreEvent0 = m_ignoreEvent;

            // The Checked assignments below raise BeforeCheck and AfterCheck. With the flag set,
            // both handlers return at once: the parent change is not cancelled and the trigger
            // data is not re-read.
            m_ignoreEvent = true;

            for (int i = 0; i < tv.Nodes.Count; i++)
            {
                TreeNode node = tv.Nodes[i];
                bool childChecked = false;
                for (int j = 0; j < node.Nodes.Count; j++)
                {
                    childChecked |= node.Nodes[j].Checked;
                }
                node.Checked = childChecked;
            }

            m_ignoreEvent = ignoreEvent0;
        }

        /// <summary>
        /// On a user check it clears the status text, marks the settings as modified, reads the
        /// tree's checks into the trigger data, recomputes the parent checks and then rebuilds the
        /// trigger grid. That last step uses the new selection, because BuildOffs looks at
        /// m_triggerSelected.
        /// </summary>
        private void TriggerTreeView_AfterCheck(object sender, TreeViewEventArgs e)
        {
            if (m_ignoreEvent)
            {
                return;
            }
            Status("");
            SetModified(true);
            GetTriggerTreeViewData();
            UpdateTreeViewParents(TriggerTreeView);
            UpdateTriggerControls();
        }

        private void TreeView_BeforeCheck(object sender, TreeViewCancelEventArgs e)
        {
            // Never allow a parent node to be checked by user
            if (m_ignoreEvent) return;
            // Only user-driven changes reach this test. UpdateTreeViewParents sets m_ignoreEvent,
            // so its parent updates return above and are not cancelled.
            if (e.Node.Nodes.Count > 0)
            {
                e.Cancel = true;
            }
        }

        private void TriggerCollapseButton_Click(object sender, EventArgs e)
        {
            TriggerTreeView.CollapseAll();
        }

        private void TriggerExpandButton_Click(object sender, EventArgs e)
        {
            TriggerTreeView.ExpandAll();
        }

        /// <summary>
        /// Rebuilds m_offs from scratch. Index 0 is always "Unused", and each entry's list position
        /// becomes its index in every field combo box, as the Pos notes show. Trigger types other
        /// than 1 to 4 leave only "Unused".
        /// </summary>
        public void BuildOffs()
        {
            m_offs.Clear();
            m_offs.Add(new Off("Unused", 0, 0));
            // The six generic header fields are always present for this type. Command-specific
            // fields are appended only when exactly one tree item is selected; with none or
            // several selected, only the generic fields are offered.
            if (m_trigType == 1) // Command decoded
            {
                m_offs.Add(new Off("Custom", 0, 0xFFFF));   // Pos 1
                m_offs.Add(new Off("VC", 0, 0xC0));         // Pos 2
                m_offs.Add(new Off("DataType", 0, 0x3F));   // Pos 3
                m_offs.Add(new Off("DataID", 0, 0xFF));     // Pos 4
                m_offs.Add(new Off("WordCount", 1, 0xFFFF));// Pos 5
                m_offs.Add(new Off("ECC", 3, 0xFF));        // Pos 6

                // If user has selected one item build offs based upon it.
                if (m_triggerSelected.Count == 1)
                {
                    // If the name is not found, both codes stay -1 and AddOff returns without
                    // adding anything.
                    int cmdCode = -1, dcsCmdCode = -1;
                    MapStringToCmdCode(m_triggerSelected[0], ref cmdCode, ref dcsCmdCode);
                    AddOff(cmdCode, dcsCmdCode);
                }
            }
            else if (m_trigType == 3) // Timing event
            {
                m_offs.Add(new Off("HS Burst", 0, 0x0F, 12));      // Pos 1
                m_offs.Add(new Off("BTA", 0, 0x0F, 5));           // Pos 2
                m_offs.Add(new Off("BTA_Exit", 0, 0x0F, 6));      // Pos 3
                m_offs.Add(new Off("Escape Entry", 0, 0x0F, 10)); // Pos 4
            }
            else if (m_trigType == 2) // Lane FSM
            {
                // Each lane uses a two-bit field: the third argument picks it (0x3 shifted by 2
                // per lane) and the fourth is the state within it. For example, Lane2 in LP10 is
                // mask 0x30 with value 0x20, which is 2 shifted left by 4.
                m_offs.Add(new Off("Lane0 in LP00", 0, 0x03, 0x00));    // Pos 1
                m_offs.Add(new Off("Lane0 in LP01", 0, 0x03, 0x01));
                m_offs.Add(new Off("Lane0 in LP10", 0, 0x03, 0x02));
                m_offs.Add(new Off("Lane0 in LP11", 0, 0x03, 0x03));
                m_offs.Add(new Off("Lane1 in LP00", 0, 0x0C, 0x00));
                m_offs.Add(new Off("Lane1 in LP01", 0, 0x0C, 0x04));
                m_offs.Add(new Off("Lane1 in LP10", 0, 0x0C, 0x08));
                m_offs.Add(new Off("Lane1 in LP11", 0, 0x0C, 0x0C));
                m_offs.Add(new Off("Lane2 in LP00", 0, 0x30, 0x00));    // Pos 9
                m_offs.Add(new Off("Lane2 in LP01", 0, 0x30, 0x10));
                m_offs.Add(new Off("Lane2 in LP10", 0, 0x30, 0x20));
                m_offs.Add(new Off("Lane2 in LP11", 0, 0x30, 0x30));
                m_offs.Add(new Off("Lane3 in LP00", 0, 0xC0, 0x00));    // Pos 13
                m_offs.Add(new Off("Lane3 in LP01", 0, 0xC0, 0x40));
                m_offs.Add(new Off("Lane3 in LP10", 0, 0xC0, 0x80));
                m_offs.Add(new Off("Lane3 in LP11", 0, 0xC0, 0xC0));
                m_offs.Add(new Off("Clock in LP00", 0, 0x300, 0x00));   // Pos 17
                m_offs.Add(new Off("Clock in LP01", 0, 0x300, 0x100));
                m_offs.Add(new Off("Clock in LP10", 0, 0x300, 0x200));
                m_offs.Add(new Off("Clock in LP11", 0, 0x300, 0x300));
            }
            else if (m_trigType == 4) // Escape event
            {
                // Entry 1 has no fixed value, so the user supplies it. The named entries fix the
                // full 0xFF byte to one value each.
                m_offs.Add(new Off("Custom Escape Cmd", 0, 0xFF));      // Pos 1
                m_offs.Add(new Off("LPDT", 0, 0xFF, 0x87));             // Pos 2
                m_offs.Add(new Off("ULPS", 0, 0xFF, 0x78));             // Pos 3
                m_offs.Add(new Off("Reset Trigger", 0, 0xFF, 0x46));    // Pos 4
                m_offs.Add(new Off("Trigger1", 0, 0xFF, 0xBA));         // Pos 5
                m_offs.Add(new Off("Trigger2", 0, 0xFF, 0x84));         // Pos 6
                m_offs.Add(new Off("Trigger3", 0, 0xFF, 0x05));         // Pos 7
            }
        }

        /// <summary>
        /// Appends fields for the single selected command after the six generic ones; a cmdCode of
        /// -1 adds nothing. The CSI and DSI branches are separate, so the same code, such as 0x02,
        /// gives different fields per standard. In each branch only the first matching test adds
        /// entries.
        /// </summary>
        public void AddOff(int cmdCode, int dcsCmdCode)
        {
            if (cmdCode == -1)
            {
                return;
            }

            if (G.m_isCSI)
            {
                // CSI: codes 0x00 and 0x01 get a frame number, 0x02 and 0x03 a line number, and
                // 0x08 to 0x0F a generic value. Any other code adds nothing.
                if (cmdCode == 0x0 || cmdCode == 0x01)
                {
                    m_offs.Add(new Off("FrameNum[15:0]", 1, 0xFFFF));
                }
                else if (cmdCode == 0x02 || cmdCode == 0x03)
                {
                    m_offs.Add(new Off("LineNum[15:0]", 1, 0xFFFF));
                }
                else if (cmdCode >= 0x08 && cmdCode <= 0x0F)   // GenericShortPkt
                {
                    m_offs.Add(new Off("GenericValue[15:0]", 1, 0xFFFF));
                }
            }
            else // DSI
            {
                if (cmdCode == 0x13 || cmdCode == 0x14) // Generic 1Param
                {
                    m_offs.Add(new Off("GenericParam1[7:0]", 1, 0xFF));
                }
                else if (cmdCode == 0x23 || cmdCode == 0x24) // Generic 2Param
                {
                    m_offs.Add(new Off("GenericParam1[7:0]", 1, 0xFF));
                    m_offs.Add(new Off("GenericParam2[7:0]", 2, 0xFF));
                }
                else if (cmdCode == 0x05 || (cmdCode == 0x06 && dcsCmdCode == -1)) // DCS Short Write1Param
                {
                    // The tests on dcsCmdCode == -1 mean a plain packet type was selected rather
                    // than a named DCS command. For a named DCS command these branches are skipped
                    // and the dcsCmdCode tests below decide. For example, cmdCode 0x39 with DCSCmd
                    // 0x2A passes over the long-DCS branch and gets StartColumn at 5 and EndColumn
                    // at 7.
                    m_offs.Add(new Off("ShortDCSCmd[7:0]", 1, 0xFF));
                }
                else if (cmdCode == 0x15 && dcsCmdCode == -1)   // DCS Short 2Param
                {
                    m_offs.Add(new Off("ShortDCSCmd[7:0]", 1, 0xFF));
                    m_offs.Add(new Off("ShortDCSParam1[7:0]", 2, 0xFF));
                }
                else if (cmdCode == 0x39 && dcsCmdCode == -1)   // DCS Long
                {
                    m_offs.Add(new Off("LongDCSCmd[7:0]", 4, 0xFF));
                }
                else if (cmdCode == 0x11 || cmdCode == 0x21)    // ShortRead Response
                {
                    m_offs.Add(new Off("ReadResponse1[7:0]", 1, 0xFF));
                }
                else if (cmdCode == 0x12 || cmdCode == 0x22)    // 2-byte Read Response
                {
                    m_offs.Add(new Off("ReadResponse1[7:0]", 1, 0xFF));
                    m_offs.Add(new Off("ReadResponse2[7:0]", 2, 0xFF));
                }
                else if (cmdCode == 0x02)    // Acknowledge and Error Report
                {
                    m_offs.Add(new Off("SoT Error", 1, 0x01, 0x01));
                    m_offs.Add(new Off("SoT Sync Error", 1, 0x02, 0x02));
                    m_offs.Add(new Off("EoT Sync Error", 1, 0x04, 0x04));
                    m_offs.Add(new Off("EscCmd Entry Error", 1, 0x08, 0x08));
                    m_offs.Add(new Off("LP Transmit Sync Error", 1, 0x10, 0x10));
                    m_offs.Add(new Off("Peripheral Timeout", 1, 0x20, 0x20));
                    m_offs.Add(new Off("False Control Error", 1, 0x40, 0x40));
                    m_offs.Add(new Off("Contention Detected", 1, 0x80, 0x80));
                    m_offs.Add(new Off("ECC Error (single-bit)", 2, 0x01, 0x01));
                    m_offs.Add(new Off("ECC Error (multi-bit)", 2, 0x02, 0x02));
                    m_offs.Add(new Off("Checksum Error", 2, 0x04, 0x04));
                    m_offs.Add(new Off("DT Not Recognized", 2, 0x08, 0x08));
                    m_offs.Add(new Off("VC ID Invalid", 2, 0x10, 0x10));
                    m_offs.Add(new Off("Invalid Transmit Len", 2, 0x20, 0x20));
                    m_offs.Add(new Off("DSI Protocol Violation", 2, 0x80, 0x80));
                }
                else if (cmdCode == 0x37)    // SetMaximumReturnPktSize
                {
                    m_offs.Add(new Off("MaxRetPktSize[15:0]", 1, 0xFFFF));
                }
                else if (dcsCmdCode == 0x36) // SetAddressMode
                {
                    m_offs.Add(new Off("AddressMode[7:0]", 2, 0xFF));
                }
                else if (dcsCmdCode == 0x26) // SetGammaCurve
                {
                    m_offs.Add(new Off("GammaCurve[7:0]", 2, 0xFF));
                }
                else if (dcsCmdCode == 0x3A) // SetPixelFormat
                {
                    m_offs.Add(new Off("PixFormat[7:0]", 2, 0xFF));
                }
                else if (dcsCmdCode == 0x35) // SetTearOn
                {
                    m_offs.Add(new Off("TearOnM[0]", 2, 0x01));
                }
                else if (dcsCmdCode == 0x37) // VertScrollStartAddr
                {
                    m_offs.Add(new Off("VertScrollPtr[15:0]", 5, 0xFFFF));
                }
                else if (dcsCmdCode == 0x44) // SetTearScanLine
                {
                    m_offs.Add(new Off("TearScanLine[15:0]", 5, 0xFFFF));
                }
                else if (dcsCmdCode == 0x2A) // SetColumnAddress
                {
                    m_offs.Add(new Off("StartColumn[15:0]", 5, 0xFFFF));
                    m_offs.Add(new Off("EndColumn[15:0]", 7, 0xFFFF));
                }
                else if (dcsCmdCode == 0x2B) // SetPageAddress
                {
                    m_offs.Add(new Off("StartPage[15:0]", 5, 0xFFFF));
                    m_offs.Add(new Off("EndPage[15:0]", 7, 0xFFFF));
                }
                else if (dcsCmdCode == 0x30) // SetPartialArea
                {
                    m_offs.Add(new Off("StartRow[15:0]", 5, 0xFFFF));
                    m_offs.Add(new Off("EndRow[15:0]", 7, 0xFFFF));
                }
                else if (dcsCmdCode == 0x33) // SetVertScrollArea
                {
                    m_offs.Add(new Off("TopFixedArea[15:0]", 5, 0xFFFF));
                    m_offs.Add(new Off("VertScrollArea[15:0]", 7, 0xFFFF));
                    m_offs.Add(new Off("BotFixedArea[15:0]", 9, 0xFFFF));
                }
            }
        }

        /// <summary>
        /// Resets both outputs to -1, then looks the name up in the packet definitions for the
        /// current standard. Only when that fails, and only for DSI, does it try the DCS command
        /// table, which sets both outputs. A name found as a packet type therefore always leaves
        /// dcsCmdCode at -1.
        /// </summary>
        public void MapStringToCmdCode(string cmdName, ref int cmdCode, ref int dcsCmdCode)
        {
            cmdCode = -1;
            dcsCmdCode = -1;

            CmdDef cmdDef = CmdDefs.FindCmdDef(cmdName, G.m_standard);
            if (cmdDef != null)
            {
                cmdCode = cmdDef.cmdCode;
            }
            else if (G.m_isDSI)
            {
                DCSCmdDef dcsCmdDef = CmdDefs.FindDCSCmdDef(cmdName);
                if (dcsCmdDef != null)
                {
                    cmdCode = dcsCmdDef.cmdCode;
                    dcsCmdCode = dcsCmdDef.DCSCmd;
                }
            }
        }

        /// <summary>
        /// Copies every member setting into its control and always returns 0. Exceptions are not
        /// caught; they pass up after the finally block. The finally block clears
        /// m_settingControlData, and it sets m_ignoreEvent to false whatever the value was before,
        /// so event handling is back on after any exit.
        /// </summary>
        public int SetControlData(bool newStandard)
        {
            try
            {
                // While an RPC is running and sending is suspended, the controls are not touched
                // at all.
                if (m_suspendSendForRPC && m_RPCInProgress)
                {
                    return 0;
                }

                // Re-entry guard: a control change made below that calls back into this method
                // returns at once.
                if (m_settingControlData)
                {
                    return 0;
                }
                m_settingControlData = true;

                m_ignoreEvent = true;

                // Util.Clip is passed each combo box's index range and the field by ref before the
                // field is used as a SelectedIndex, so an out-of-range stored value does not reach
                // the assignment.
                Util.Clip(0, 1, ref G.m_standard);
                MIPIStandardComboBox.SelectedIndex = G.m_standard;

                Util.Clip(1, 4, ref m_laneCnt);
                // For example, m_laneCnt 4 selects index 3.
                LaneCntComboBox.SelectedIndex = m_laneCnt - 1; // Lane cnt is 1 more than skew index

                Util.Clip(0, 2, ref m_hsRespSupport);
                HSRespSupportComboBox.SelectedIndex = m_hsRespSupport;

                HSBitRateTextBox.Text = m_hsBitRate.ToString("F1");

                // NumericUpDown.Value throws if set outside Minimum and Maximum. The range is
                // therefore widened to take in the stored value instead of changing the value.
                if ((decimal)m_clockAdjust > HSClockAdjustUpDown.Maximum)
                {
                    HSClockAdjustUpDown.Maximum = (decimal)m_clockAdjust;
                }
                if ((decimal)m_clockAdjust < HSClockAdjustUpDown.Minimum)
                {
                    HSClockAdjustUpDown.Minimum = (decimal)m_clockAdjust;
                }
                HSClockAdjustUpDown.Value = (decimal)m_clockAdjust;

                EscapeModeCheckBox.Checked = m_escapeMode;

                ReceiveModeCheckBox.Checked = m_recvMode;

                AutoHSFreqCheckBox.Checked = m_autoHSFreq;
                DisableSyncDetCheckBox.Checked = m_disableSyncDet;
                TrigOutOnCaptureOnlyCheckBox.Checked = m_trigOutOnCaptureOnly;
                HSBitRateTextBox.Enabled = !m_autoHSFreq;
                // The scrambling box of the inactive standard shows unchecked and disabled, but
                // the stored m_dsi2Scrambling or m_csi2Scrambling flag is left as it is.
                DSI2ScramblingCB.Enabled = G.m_isDSI;
                DSI2ScramblingCB.Checked = m_dsi2Scrambling && G.m_isDSI;
                CSI2ScramblingCB.Enabled = G.m_isCSI;
                CSI2ScramblingCB.Checked = m_csi2Scrambling && G.m_isCSI;
              
                // Index 0 is the fallback when no table entry equals m_deltaTimeoutPeriod. If
                // several entries match, the last one wins.
                IdleTimeoutComboBox.SelectedIndex = 0;
                for (int i = 0; i < m_timeoutPeriodMap.Length; i++)
                {
                    if (m_deltaTimeoutPeriod == m_timeoutPeriodMap[i])
                    {
                        IdleTimeoutComboBox.SelectedIndex = i;
                    }
                }

                // Initialize data lane map
                // Data Lane map is a hex ordering of the active data-lanes.
                // For instance, 0x1023 would indicate a four-lane system, with the default lane
                // ordering (0,1,2,3). A value of 0x1032 would indicate lanes 0&1 are swapped.
                // A value of 0x0021 for a 2-lane system would indicate lanes are in natural order.
                LaneMapCombo.SelectedIndex = 0;
                // Each item text is read as hex, so a text of 1032 equals 0x1032. Convert.ToInt32
                // throws FormatException on non-hex text. No match leaves index 0.
                for (int i = 0; i < LaneMapCombo.Items.Count; i++)
                {
                    int val = Convert.ToInt32((string)LaneMapCombo.Items[i], 16);
                    if (m_dataLaneMap == val)
                    {
                        LaneMapCombo.SelectedIndex = i;
                    }
                }

                // The tree views are rebuilt only when the standard changes, but their checks are
                // refreshed on every call.
                if (newStandard)
                {
                    InitializeTreeViews();
                }
                UpdateTreeViews();
                // TriggerTypeCombo's item order must line up with TriggerType values, because
                // m_trigType is used directly as SelectedIndex. Without firmware support, a GP
                // input trigger falls back to HS and both entries are removed; otherwise any
                // missing entry is appended at the end.
                if (!FwSupportsTrigOnGPInput())
                {
                    if (m_trigType == (int)TriggerType.GPInput0 ||
                        m_trigType == (int)TriggerType.GPInput1)
                    {
                        m_trigType = (int)TriggerType.HS;
                    }
                    if (TriggerTypeCombo.Items.Contains("GPInput0"))
                    {
                        TriggerTypeCombo.Items.Remove("GPInput0");
                    }
                    if (TriggerTypeCombo.Items.Contains("GPInput1"))
                    {
                        TriggerTypeCombo.Items.Remove("GPInput1");
                    }
                }
                else
                {
                    if (!TriggerTypeCombo.Items.Contains("GPInput0"))
                    {
                        TriggerTypeCombo.Items.Add("GPInput0");
                    }
                    if (!TriggerTypeCombo.Items.Contains("GPInput1"))
                    {
                        TriggerTypeCombo.Items.Add("GPInput1");
                    }
                }
                // Without firmware scrambling support, packet-level trigger types fall back to HS
                // when scrambling is on: for DSI this covers ECCError and ShortPkt, and for CSI
                // also LongPkt.
                if (!FwSupportsScrambling())
                {
                    if (G.m_isDSI && m_dsi2Scrambling)
                    {
                        if (m_trigType == (int)TriggerType.ECCError) m_trigType = (int)TriggerType.HS;
                        if (m_trigType == (int)TriggerType.ShortPkt) m_trigType = (int)TriggerType.HS;
                    }
                    if (G.m_isCSI && m_csi2Scrambling)
                    {
                        if (m_trigType == (int)TriggerType.ECCError) m_trigType = (int)TriggerType.HS;
                        if (m_trigType == (int)TriggerType.ShortPkt) m_trigType = (int)TriggerType.HS;
                        if (m_trigType == (int)TriggerType.LongPkt) m_trigType = (int)TriggerType.HS;
                    }
                }
                // Runs after items may have been removed above, so SelectedIndex always gets a
                // valid index.
                Util.Clip(0, TriggerTypeCombo.Items.Count - 1, ref m_trigType); // In case there are more options for new protocol
                TriggerTypeCombo.SelectedIndex = m_trigType;
                UpdateTriggerControls();

                // Setting control data Receive page
                CustomTerminationCheckBox.Checked = m_forceTermEnable;
                ResponseMsgTextBox.Text = m_txMsgString;
                AutoLPDTCheckBox.Checked = m_recvAutoLPDT;
                // The control shows five times the replication count: for example, m_txRepl 3
                // shows 15.
                LPStatePeriodUpDown.Value = (decimal)(5 * m_txRepl);

                // m_recvRadioList holds three buttons per signal for five signals, so the loops
                // below index up to 3*4+2 = 14.
                for (int n = 0; n < m_recvRadioList.Length; n++)
                {
                    m_recvRadioList[n].Enabled = m_forceTermEnable;
                }
                if (m_forceTermEnable)
                {
                    // Set up radio buttons
                    for (int i = 0; i < 5; i++)
                    {
                        // A clear bit in m_forceTermMask selects button 3i+2. A set mask bit
                        // selects 3i+0 when the sense bit is clear and 3i+1 when it is set. For
                        // example, mask 0x01 with sense 0x00 checks button 0 for signal 0 and
                        // button 5 for signal 1.
                        if ((m_forceTermMask & (1 << i)) == 0)
                        {
                            m_recvRadioList[3 * i + 2].Checked = true;
                        }
                        else if ((m_forceTermSenseMask & (1 << i)) == 0)
                        {
                            m_recvRadioList[3 * i + 0].Checked = true;
                        }
                        else
                        {
                            m_recvRadioList[3 * i + 1].Checked = true;
                        }
                    }
                }
                else
                {
                    // Just set to don't care all radio buttons
                    for (int i = 0; i < 5; i++)
                    {
                        m_recvRadioList[3 * i + 2].Checked = true;  // Don't care state (sense = 2, value = 0)
                    }
                }

                m_ignoreEvent = false;
            }
            finally
            {
                m_settingControlData = false;
                m_ignoreEvent = false;
            }

            return 0;
        }

        /// <summary>
        /// Rows 1 to 6 are the trigger rows and column 1 holds each row's field combo box. Each
        /// row's refresh calls BuildOffs again, so m_offs is rebuilt six times.
        /// </summary>
        public void UpdateTriggerComboBoxes(bool init)
        {
            for (int inx = 1; inx < 7; inx++)
            {
                ComboBox offComboBox = (ComboBox)m_triggerGrid[inx][1];
                UpdateFieldComboBox(offComboBox, init);
            }
        }

        /// <summary>
        /// Unless init is set, remembers the selected field name, refills the items from a freshly
        /// built m_offs and selects that name again. If the name is gone, or init is set, index 0
        /// (Unused) is selected. m_ignoreEvent is left false afterwards, not restored.
        /// </summary>
        public void UpdateFieldComboBox(ComboBox cb, bool init)
        {
            int initOffInx = 0;
            string selTxt = "";
            if (!init && (cb.SelectedIndex >= 0))
            {
                selTxt = (string)cb.Items[cb.SelectedIndex];
            }
            cb.Items.Clear();
            BuildOffs();
            for (int inx = 0; inx < m_offs.Count; inx++)
            {
                cb.Items.Add(m_offs[inx].name);
                if (m_offs[inx].name == selTxt)
                {
                    initOffInx = inx;
                }
            }
            m_ignoreEvent = true;
            cb.SelectedIndex = initOffInx;
            m_ignoreEvent = false;
        }

        /// <summary>
        /// Update the status indicators grid
        /// </summary>
        /// <returns></returns>
        public int UpdateStatus()
        {
            // The indicators must be drawn first, because they compute whether physical lane 0 is
            // in HS, which the Active Lane cell needs.
            bool phyLane0Active = false;
            UpdateIndicators(ref phyLane0Active);
            UpdateStatusGrid(phyLane0Active);
            return 0;
        }

        /// <summary>
        /// Walks the 16 by 6 status grid. Buttons whose int Tag is at or above TAG_ECC_ERROR_LED
        /// are coloured as LEDs from their flags. Labels with a non-null Tag get text from their
        /// counter, and a negative counter is shown as "--".
        /// </summary>
        private void UpdateStatusGrid(bool phyLane0Active)
        {
            Color normalColor = Clr.LightGreenBlue;
            Color errorColor = Clr.DullRed;
            Color trigColor = Color.FromArgb(190, 220, 250);

            Color newColor = normalColor;
            for (int inx0 = 0; inx0 < 16; inx0++)
            {
                for (int inx1 = 0; inx1 < 6; inx1++)
                {
                    if (m_statusGrid[inx0][inx1] is System.Windows.Forms.Button)
                    {
                        int statusNum = (int)m_statusGrid[inx0][inx1].Tag;


                        if (statusNum >= TAG_ECC_ERROR_LED)
                        {
                            if (statusNum == TAG_ECC_ERROR_LED)
                            {
                                newColor = m_ECCError ? errorColor : normalColor;
                            }
                            else if (statusNum == TAG_ECC_STICKY_ERROR_LED)
                            {
                                newColor = m_ECCStickyError ? errorColor : normalColor;
                            }
                            else if (statusNum == TAG_CRC_ERROR_LED)
                            {
                                newColor = m_CRCError ? errorColor : normalColor;
                            }
                            else if (statusNum == TAG_CRC_STICKY_ERROR_LED)
                            {
                                newColor = m_CRCStickyError ? errorColor : normalColor;
                            }
                            else if (statusNum == TAG_TRIG_LED)
                            {
                                newColor = m_trig ? trigColor : normalColor;
                            }
                            else if (statusNum == TAG_TRIG_STICKY_LED)
                            {
                                newColor = m_trigSticky ? trigColor : normalColor;
                            }
                            else if (statusNum == TAG_BURST_ERROR_LED)
                            {
                                newColor = m_burstError ? errorColor : normalColor;
                            }
                            else if (statusNum == TAG_BURST_ERROR_STICKY_LED)
                            {
                                newColor = m_burstStickyError ? errorColor : normalColor;
                            }
                            m_statusGrid[inx0][inx1].BackColor = newColor;
                        }
                    }
                    if (m_statusGrid[inx0][inx1] is System.Windows.Forms.Label)
                    {
                        // The short and long counts are added here for the Total Packets cell
                        // only.
                        long pktCnt = m_longPktCnt + m_shortPktCnt;

                        if (m_statusGrid[inx0][inx1].Tag != null)
                        {
                            int statusNum = (int)m_statusGrid[inx0][inx1].Tag;
                            string txt = "";
                            if (statusNum == TAG_ECC_ERROR_CNT)
                            {
                                // The ECC count is shown as N/A only for CSI with scrambling on
                                // and no firmware scrambling support. The CRC count below is shown
                                // as N/A in that case for either standard.
                                if (!FwSupportsScrambling() && G.m_isCSI && m_csi2Scrambling)
                                {
                                    txt = "N/A";
                                }
                                else
                                {
                                    txt = m_ECCErrorCnt >= 0 ? m_ECCErrorCnt.ToString() : "--";
                                }
                            }
                            else if (statusNum == TAG_CRC_ERROR_CNT)
                            {
                                if (!FwSupportsScrambling())
                                {
                                    if (G.m_isDSI && m_dsi2Scrambling)
                                    {
                                        txt = "N/A";
                                    }
                                    else if (G.m_isCSI && m_csi2Scrambling)
                                    {
                                        txt = "N/A";
                                    }
                                    else
                                    {
                                        txt = m_CRCErrorCnt >= 0 ? m_CRCErrorCnt.ToString() : "--";
                                    }
                                }
                                else
                                {
                                    txt = m_CRCErrorCnt >= 0 ? m_CRCErrorCnt.ToString() : "--";
                                }
                            }
                            else if (statusNum == TAG_TRIG_CNT)
                            {
                                txt = m_trigCnt >= 0 ? m_trigCnt.ToString() : "--";
                            }
                            else if (statusNum == TAG_BURST_ERROR_CNT)
                            {
                                txt = m_burstErrorCnt >= 0 ? m_burstErrorCnt.ToString() : "--";
                            }
                            else if (statusNum == TAG_ACTIVE_LANE_CNT)
                            {
                                // m_logLaneMap is indexed by physical lane and holds a logical
                                // lane. A nonzero entry at 0 means physical lane 0 carries another
                                // logical lane, so if that lane is not in HS, "No Lane0" is shown
                                // instead of the count.
                                if ((m_logLaneMap[0] != 0) && (!phyLane0Active))
                                {
                                    txt = "No Lane0";
                                }
                                else
                                {
                                    txt = m_activeLaneCnt.ToString();
                                }
                            }
                            else if (statusNum == TAG_BUS_OWNER)
                            {
                                // These tags also rewrite the caption cell beside them at a fixed
                                // grid position, and blank it when the value does not apply.
                                m_statusGrid[10][4].Text = " ";
                                if (G.m_isDSI)
                                {
                                    m_statusGrid[10][4].Text = "Bus Owner:";
                                    txt = m_hostOwnsBus ? "Host" : "Device";
                                }
                            }
                            else if (statusNum == TAG_BTA_CNT)
                            {
                                m_statusGrid[12][4].Text = " ";
                                // & on two bools gives the same result as && here, but evaluates
                                // both operands.
                                if (G.m_isDSI & m_recvMode)
                                {
                                    m_statusGrid[12][4].Text = "Recv Read Cnt: ";
                                    txt = m_BTACnt.ToString();
                                }
                            }
                            else if (statusNum == TAG_MEAS_HSCLK_FREQ)
                            {
                                // Rates above 5e9 are shown as unknown. Otherwise the rate is
                                // shown in whole Mbps: for example, 1.5e9 shows "1500 Mbps".
                                if (m_measHSBitRate > 5e9)
                                {
                                    txt = "??? Mbps";
                                }
                                else
                                {
                                    txt = (m_measHSBitRate / 1e6).ToString("F0") + " Mbps";
                                }
                            }
                            else if (statusNum == TAG_SHORT_PKT_CNT)
                            {
                                txt = m_shortPktCnt >= 0 ? m_shortPktCnt.ToString() : "--";
                            }
                            else if (statusNum == TAG_LONG_PKT_CNT)
                            {
                                txt = m_longPktCnt >= 0 ? m_longPktCnt.ToString() : "--";
                            }
                            else if (statusNum == TAG_TOTAL_PKT_CNT)
                            {
                                txt = (pktCnt) >= 0 ? pktCnt.ToString() : "--";
                            }
                            else if (statusNum == TAG_LP_PKT_CNT)
                            {
                                txt = m_LPPktCnt >= 0 ? m_LPPktCnt.ToString() : "--";
                            }
                            else if (statusNum == TAG_HS_PKT_CNT)
                            {
                                txt = m_HSPktCnt >= 0 ? m_HSPktCnt.ToString() : "--";
                            }
                            m_statusGrid[inx0][inx1].Text = txt;
                        }
                    }
                }
            }
        }



        /// <summary>
        /// Logical lane 4 always maps to physical lane 4. Lanes 0 to 3 are found by a linear search
        /// of m_logLaneMap for the first physical index holding that value, with -1 if none does.
        /// For example, with the map {1,0,2,3}, logical lane 0 gives physical lane 1.
        /// </summary>
        public int MapLogToPhyLane(int logLane)
        {
            int phyLane = 0;

            if (logLane == 4)
            {
                phyLane = 4;
            }
            else
            {
                phyLane = 0;
                for (; phyLane < 4; phyLane++)
                {
                    if (m_logLaneMap[phyLane] == logLane)
                    {
                        break;
                    }
                }
                if (phyLane == 4)
                {
                    return -1;
                }
            }

            return phyLane;
        }

        public int UpdateIndicators(ref bool phyLane0Active)
        {
            string[] imageNames = new string[4];
            imageNames[0] = Application.StartupPath + "/IndicatorLow10x14.png";
            imageNames[1] = Application.StartupPath + "/IndicatorLow10x14.png";
            imageNames[2] = Application.StartupPath + "/IndicatorHigh10x14.png";
            imageNames[3] = Application.StartupPath + "/IndicatorActive10x14.png";

            // Ten passes, two wires for each of five lanes: laneNum is the pass number halved and
            // posNeg is its remainder.
            for (int logLane = 0; logLane < 10; logLane++)
            {
                try
                {
                    int laneNum = logLane / 2;
                    int posNeg = logLane % 2; // 0 = pos/dp connector, 1 = neg/dn connector

                    int phyLane = MapLogToPhyLane(laneNum);

                    // For example, for lane 1, the pos wire reads bits 7:6 (shift 6) and the neg
                    // wire reads bits 5:4 (shift 4). A value of 0 or 1 shows the low image, 2 the
                    // high image and 3 the active image.
                    int tx = (m_activity >> (4 * laneNum + (2 * (1 - posNeg)))) & 0x3;  // Pos is in 2 MSbits
                    Image oldLed = m_LPindicators[2 * phyLane + posNeg].Image;
                    Bitmap iLed = new Bitmap(imageNames[tx]);
                    // The old image is disposed only after the new one is in place, so the control
                    // never holds a disposed bitmap.
                    m_LPindicators[2 * phyLane + posNeg].Image = iLed;
                    if (oldLed != null) oldLed.Dispose();

                    if (posNeg == 0)
                    {
                        // HS states follow the LP states at two bits per lane from bit 20, so
                        // lanes 0 to 4 use bits 20 to 29. Only the pos pass reads them, so each
                        // lane is drawn once.
                        tx = (m_activity >> (20 + (2 * laneNum))) & 0x3;
                        oldLed = m_HSindicators[phyLane].Image;
                        iLed = new Bitmap(imageNames[tx]);
                        m_HSindicators[phyLane].Image = iLed;
                        if (oldLed != null) oldLed.Dispose();
                        if (phyLane == 0)
                        {
                            // Stays false unless the lane mapped to physical lane 0 shows HS state
                            // 3.
                            phyLane0Active = (tx == 3);  // In case this is the only lane enabled
                        }
                    }
                }
                catch
                {
                    // Any exception, such as a missing image file or an unmapped lane (-1) giving
                    // a negative index, stops the update with -1 and leaves the later indicators
                    // unchanged.
                    return -1;
                }
            }

            return 0;
        }

        public void SetTriggerComboSelectedIndex(int row, int col, int inx)
        {
            ComboBox cb = (ComboBox)m_triggerGrid[row][col];
            // An index from -1 (no selection) up to Count-1 is applied as given. Any other index
            // selects the first item, and an empty combo box is left unchanged.
            if ((inx >= -1) && (inx < cb.Items.Count))
            {
                cb.SelectedIndex = inx;
            }
            else
            {
                // If it is out of range just set to first item
                if (cb.Items.Count > 0)
                {
                    cb.SelectedIndex = 0;
                }
            }
        }

        /// <summary>
        /// Selects the item whose text equals name exactly. When there is no match, it selects
        /// index 1 if item 1 is "Custom", which happens only for decoded commands, and otherwise
        /// index 0 (Unused). For example, a saved command-specific field that is no longer offered
        /// becomes Custom.
        /// </summary>
        public void SetTriggerComboSelectedIndexByName(int row, int col, string name)
        {
            ComboBox cb = (ComboBox)m_triggerGrid[row][col];
            int unusedInx = 0;
            for (int inx = 0; inx < cb.Items.Count; inx++)
            {
                if ((string)cb.Items[inx] == name)
                {
                    cb.SelectedIndex = inx;
                    return;
                }
                else if ((inx == 1) && ((string)cb.Items[inx] == "Custom"))
                {
                    unusedInx = 1;
                }
            }
            cb.SelectedIndex = unusedInx;   // Unused
        }

        public void UpdateTriggerControls()
        {
            // With init set, every field combo box is refilled and reset to index 0 before the
            // saved names are applied below. This call also leaves m_ignoreEvent false, so
            // ignoreEvent0 below always saves false.
            UpdateTriggerComboBoxes(true);

            bool ignoreEvent0 = m_ignoreEvent;

            // Set up the offIndex selection for each off combo box.
            // Position must be updated first.
            m_ignoreEvent = true;
            for (int inx = 1; inx < 7; inx++)
            {
                SetTriggerComboSelectedIndexByName(inx, 1, m_triggerFieldNames[inx]);
                SetTriggerComboSelectedIndex(inx, 2, m_triggerOffIndexes[inx]);
                ((System.Windows.Forms.TextBox)m_triggerGrid[inx][3]).Text = m_triggerMaskStrings[inx];
                SetTriggerComboSelectedIndex(inx, 4, m_triggerOpIndexes[inx]);
                ((System.Windows.Forms.TextBox)m_triggerGrid[inx][5]).Text = m_triggerValueStrings[inx];
            }
            m_ignoreEvent = ignoreEvent0;

            TriggerEqTextBox.Text = m_trigEq;

            // Trigger types that need no field comparison disable the whole grid and the equation
            // box.
            bool en0 = (m_trigType != (int)TriggerType.GPInput0) &&
                (m_trigType != (int)TriggerType.GPInput1) &&
                (m_trigType != (int)TriggerType.ECCError) &&
                (m_trigType != (int)TriggerType.ShortPkt) &&
                (m_trigType != (int)TriggerType.LongPkt) &&
                (m_trigType != (int)TriggerType.HS) &&
                (m_trigType != (int)TriggerType.CRCError);

            for (int inx = 1; inx < 7; inx++)
            {
                ((System.Windows.Forms.ComboBox)m_triggerGrid[inx][1]).Enabled = en0;
                ((System.Windows.Forms.ComboBox)m_triggerGrid[inx][2]).Enabled = en0;
                ((System.Windows.Forms.TextBox)m_triggerGrid[inx][3]).Enabled = en0;
                ((System.Windows.Forms.ComboBox)m_triggerGrid[inx][4]).Enabled = en0;
                ((System.Windows.Forms.TextBox)m_triggerGrid[inx][5]).Enabled = en0;
            }

            TriggerEqTextBox.Enabled = en0;

            // This loop sets columns 2 to 5 again and does not use the en0 from the loop above, so
            // only column 1 and TriggerEqTextBox keep the trigger-type result.
            for (int inx = 1; inx < 7; inx++)
            {

                // A position can be chosen only for a Custom field of a decoded command; every
                // named field has a fixed position.
                en0 = (m_triggerFieldNames[inx] == "Custom") && (m_trigType == (int)TriggerType.CmdDecoded);
                ((System.Windows.Forms.ComboBox)m_triggerGrid[inx][2]).Enabled = en0; // Position can be set by user if custom field

                // Mask, operator and value are editable for any row whose field is not "Unused".
                en0 = (m_triggerFieldNames[inx] != "Unused");
                ((System.Windows.Forms.TextBox)m_triggerGrid[inx][3]).Enabled = en0;
                ((System.Windows.Forms.ComboBox)m_triggerGrid[inx][4]).Enabled = en0;
                ((System.Windows.Forms.TextBox)m_triggerGrid[inx][5]).Enabled = en0;
            }
        }
    }
}
