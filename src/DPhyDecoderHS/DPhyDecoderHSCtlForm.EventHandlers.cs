/*
 * Reads the form's controls into the decoder's stored settings, checks them, and sends them to the
 * instrument, and also holds the trigger-equation compiler, the response-message encoder and two
 * clock calibration helpers. GetControlData copies every control into member fields and ORs
 * m_modified whenever a stored value changes. It keeps the first negative status from the bit
 * rate, trigger terms, trigger equation and response message. GetAndSendControlData wraps it with
 * optional SetControlData and SendControlData calls, while many single-control handlers store one
 * field and call SendControlData directly. Every handler guarded by m_ignoreEvent does nothing
 * while that flag is set, so controls can be changed from code without sending or prompting.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Runtime.InteropServices;
using System.Windows.Forms;
using System.Threading;
using BelriTia;
using CustomControls;
using static BelriTia.MyMarshal;
using static BelriTia.Util;

namespace DPhyDecoderHS
{
    public partial class DPhyDecoderHSCtlForm : Form
    {
        #region Setting data

        /// <summary>
        /// Returns 0 at once, reading nothing, while m_settingControlData is set. Otherwise result
        /// keeps the first negative status met, and later failures do not replace it.
        /// </summary>
        public int GetControlData()
        {
            int status = 0;
            int result = 0;

            if (m_settingControlData)
                return 0;

            // Each setting is compared with its stored value before being overwritten, so
            // m_modified collects every change without being cleared by unchanged ones.
            m_modified |= (G.m_standard != MIPIStandardComboBox.SelectedIndex);
            G.m_standard = MIPIStandardComboBox.SelectedIndex;

            m_modified |= (m_hsRespSupport != HSRespSupportComboBox.SelectedIndex);
            m_hsRespSupport = HSRespSupportComboBox.SelectedIndex;

            // Index 0 of the lane combo stands for one lane, so index 3 is stored as 4.
            m_modified |= (m_laneCnt != LaneCntComboBox.SelectedIndex + 1);
            m_laneCnt = LaneCntComboBox.SelectedIndex + 1;

            m_modified |= (m_escapeMode != EscapeModeCheckBox.Checked);
            m_escapeMode = EscapeModeCheckBox.Checked;

            m_modified |= (m_recvMode != ReceiveModeCheckBox.Checked);
            m_recvMode = ReceiveModeCheckBox.Checked;

            m_modified |= (m_disableSyncDet != DisableSyncDetCheckBox.Checked);
            m_disableSyncDet = DisableSyncDetCheckBox.Checked;

            m_modified |= (m_trigType != TriggerTypeCombo.SelectedIndex);
            m_trigType = TriggerTypeCombo.SelectedIndex;

            // These two flags are stored without touching m_modified.
            m_autoHSFreq = AutoHSFreqCheckBox.Checked;
            m_trigOutOnCaptureOnly = TrigOutOnCaptureOnlyCheckBox.Checked;

            // A disabled scrambling box leaves the stored flag as it was.
            if (DSI2ScramblingCB.Enabled)
                m_dsi2Scrambling = DSI2ScramblingCB.Checked;
            if (CSI2ScramblingCB.Enabled)
                m_csi2Scrambling = CSI2ScramblingCB.Checked;

            m_clockAdjust = (int) HSClockAdjustUpDown.Value;

            double hsBitRate = 0;
            // A parse failure records the error but does not return, so the other controls are
            // still read.
            if (!ParseDouble(HSBitRateTextBox.Text, ref hsBitRate))
            {
                ERR.m_errorMsg = "Error parsing HS Bit Rate: " + HSBitRateTextBox.Text;
                ERR.m_errorCode = -1;
                result = -1;
            }
            // The rate is bounded by 65.0 and 2600.0 before being stored; for example 3000 is
            // stored as 2600.
            hsBitRate = ClipVal<double>(65.0, 2600.0, hsBitRate);
            m_modified |= (m_hsBitRate != hsBitRate);
            m_hsBitRate = hsBitRate;

            int laneMapIndex = LaneMapCombo.SelectedIndex;
            // Lane map items are hex strings read in base 16, so "1B" gives 27. With no selection
            // (-1) the previous map is kept, and m_modified is not changed.
            if (laneMapIndex >= 0)
                m_dataLaneMap = Convert.ToInt32((string)(LaneMapCombo.Items[laneMapIndex]), 16);

            int iTimeout = IdleTimeoutComboBox.SelectedIndex;
            // The bounds check keeps an empty selection or an index past the map from changing the
            // period.
            if (iTimeout >= 0 && iTimeout < m_timeoutPeriodMap.Length)
            {
                m_modified |= (m_deltaTimeoutPeriod != m_timeoutPeriodMap[iTimeout]);
                m_deltaTimeoutPeriod = m_timeoutPeriodMap[iTimeout];
            }

            // Get Trigger values
            status = GetTriggerControlValues(result == 0);
            // Passing result == 0 lets an earlier bit rate error keep its message in ERR instead
            // of being replaced by the trigger check's result.
            if (status < 0 && result == 0)
                result = status;

            // NOTE: don't change trigger equation because we don't need to
            // send anything to the instrument.  Also, this function can
            // be called by the trigger options dialog box even when
            // the "current" global trigger values are bogus or have
            // been changed by the dialog box values.
            m_trigEq = TriggerEqTextBox.Text;
            // An unused-term mask of 0 means every term digit is replaced by its bit from the
            // combination index.
            status = ParseTriggerEq(m_trigType, m_trigEq, 0, ref m_trigEqLkup);
            if (status < 0 && result == 0)
                result = status;

            // Parse tree view data AFTER m_trigType has been set
            GetTriggerTreeViewData();

            m_forceTermEnable = CustomTerminationCheckBox.Checked;
            m_recvAutoLPDT = AutoLPDTCheckBox.Checked;
            
            // The cast binds to Value before the integer division, so a period of 23 gives
            // m_txRepl = 4.
            m_txRepl = (int) LPStatePeriodUpDown.Value / (5);

            m_txMsgString = ResponseMsgTextBox.Text;
            // BuildTxMsg must run after m_recvAutoLPDT is read on the line above, because it
            // decides whether escape entry and termination states are added.
            status = BuildTxMsg(m_txMsgString, m_recvAutoLPDT);
            if (status < 0 && result == 0)
                result = status;

            // Force termination control
            for (int ilane = 0; ilane < 5; ilane++)
            {
                // If hi-z is checked, clear bit in mask, otherwise set it
                // Note: This is opposite of "enable" selection
                if (m_recvRadioList[3 * ilane + 2].Checked)
                    m_forceTermMask &= ~(1 << ilane);      // 0 = hi-z
                else
                {
                    m_forceTermMask |= 1 << ilane;

                    // If termination is enabled,
                    // if High is checked, clear bit in mask = Active-low, otherwise set it = High (1) = Active-high
                    if (m_recvRadioList[3 * ilane].Checked)
                        m_forceTermSenseMask &= ~(1 << ilane); // 0 = Active High
                    else
                        m_forceTermSenseMask |= 1 << ilane;
                }
            }

            if (status < 0 && result == 0)
                result = status;            

            // Refreshes the Modified label from the flag built up above.
            SetModified(m_modified);
            return result;
        }

        /// <summary>
        /// Reads the six trigger terms from rows 1 to 6 of m_triggerGrid, whose columns 1 to 5 hold
        /// field, offset, mask, operator and value. Row and array index 0 are not used. Only the
        /// first failing mask or value sets result and its message; status -192 is reported as a
        /// parse error and any other negative status as out of range.
        /// </summary>
        public int GetTriggerControlValues(bool initERR)
        {
            int status;
            UInt16 val16 = 0;
            int result = 0;
            string result_msg = "";

            for (int iTerm = 1; iTerm < 7; iTerm++)
            {
                m_triggerFieldNames[iTerm] = (string) ((ComboBox) m_triggerGrid[iTerm][1]).SelectedItem;

                m_modified |= (m_triggerOffIndexes[iTerm] != ((ComboBox)m_triggerGrid[iTerm][2]).SelectedIndex);
                m_triggerOffIndexes[iTerm] = ((ComboBox)m_triggerGrid[iTerm][2]).SelectedIndex;

                m_triggerMaskStrings[iTerm] = ((TextBox)m_triggerGrid[iTerm][3]).Text;
                status = ParseValFromString<UInt16>(m_triggerMaskStrings[iTerm], ref val16);
                if (result == 0 && status < 0)
                {
                    result = status;
                    if (status == -192) // Parse error
                        result_msg = string.Format("Error parsing trigger mask for term {0} (mask = {1})", iTerm.ToString(), m_triggerMaskStrings[iTerm]);
                    else // Out of range
                        result_msg = string.Format("Trigger mask for term {0} (mask = {1}) is out of range", iTerm.ToString(), m_triggerMaskStrings[iTerm]);
                }
                m_modified |= (m_triggerMasks[iTerm] != val16);
                m_triggerMasks[iTerm] = val16;

                m_modified |= (m_triggerOpIndexes[iTerm] != ((ComboBox)m_triggerGrid[iTerm][4]).SelectedIndex);
                m_triggerOpIndexes[iTerm] = ((ComboBox)m_triggerGrid[iTerm][4]).SelectedIndex;

                m_triggerValueStrings[iTerm] = ((TextBox)m_triggerGrid[iTerm][5]).Text;
                status = ParseValFromString<UInt16>(m_triggerValueStrings[iTerm], ref val16);
                if (result == 0 && status < 0)
                {
                    result = status;
                    if (status == -192) // Parse error
                        result_msg = string.Format("Error parsing trigger value for term {0} (value = {1})", iTerm.ToString(), m_triggerValueStrings[iTerm]);
                    else // Out of range
                        result_msg = string.Format("Trigger value for term {0} (value = {1}) is out of range", iTerm.ToString(), m_triggerValueStrings[iTerm]);
                }
                m_modified |= (m_triggerValues[iTerm] != val16);
                m_triggerValues[iTerm] = val16;                
            }

            // With initERR set, or when no error is pending, ERR is overwritten even with 0, so a
            // clean read clears an earlier error code.
            if (initERR || ERR.m_errorCode == 0)
            {
                ERR.m_errorCode = result;
                ERR.m_errorMsg = result_msg;
            }

            return result;
        }

        /// <summary>
        /// Compiles all equations together as integer items named Result0 to ResultN-1, then reads
        /// each one back by name. Any exception from compiling or evaluating is printed to the
        /// console and gives -1. If compiling throws, results keeps the caller's array, because it
        /// is reallocated only afterwards.
        /// </summary>
        public int EvalEqs(string[] eqs, ref int[] results)
        {
            int i;
            Evaluator evaluator = null;
            try
            {
                int len = eqs.Length;
                EvaluatorItem[] m_items = new EvaluatorItem[len];

                // Set name for results
                for (i = 0; i < len; i++)
                {
                    EvaluatorItem item = new EvaluatorItem(typeof(int), eqs[i], "Result" + i.ToString());
                    m_items[i] = item;
                }

                // compile
                evaluator = new Evaluator(m_items);

                // evaluate
                results = new int[len];
                for (i = 0; i < len; i++)
                {
                    results[i] = evaluator.EvaluateInt("Result" + i);
                }

                return 0;
            }
            catch (Exception e)
            {
                Console.WriteLine(e.ToString());
                return -1;
            }
        }

        /// <summary>
        /// Only checks that eq compiles as an integer expression; result is never written, and 0
        /// means the expression compiled.
        /// </summary>
        public int EvalEq(string eq, ref int result)
        {
            Evaluator evaluator = null;
            try
            {
                EvaluatorItem item = new EvaluatorItem(typeof(int), eq, "Result");
                evaluator = new Evaluator(item);
                return 0;
            }
            catch
            {
                return -1;
            }
        }

        /// <summary>
        /// Checks the equation, then evaluates it once for each of the 64 on/off combinations of
        /// terms 1 to 6. Bit c of trigEqLkup[1] is set when combination c satisfies it. For "1 |
        /// 2", every c with bit 0 or bit 1 set gets its bit.
        /// </summary>
        public int ParseTriggerEq(int trigType, string trigEq, int unusedTermMask, ref long[] trigEqLkup)
        {
            // Check for valid characters in trigger equation
            char[] validEqChars = {'1', '2', '3', '4', '5', '6', ' ', '(', ')', '&', '|' };
            string[] eqs = new string[64];
            int[] results;
            int c;
            int iTerm, i;
            int parenCnt = 0;

            // Check for valid characters in trigger equation
            for (c = 0; c < trigEq.Length; c++)
            {
                // Only the net count of parentheses is checked, so ")(" passes here and is left
                // for the evaluator to reject.
                if (trigEq[c] == '(') parenCnt++;
                else if (trigEq[c] == ')') parenCnt--;

                for (i = 0; i < validEqChars.Length; i++)
                {
                    if (trigEq[c] == validEqChars[i])
                        break;
                }
                // Reaching the end of the inner loop means the character matched none of the
                // allowed ones.
                if (i == validEqChars.Length)
                {
                    ERR.m_errorMsg = "Error: invalid character in trigger equation: '" + trigEq[c].ToString() + "'";
                    Status(ERR.m_errorMsg);
                    return -1;
                }
            }
            if (parenCnt != 0)
            {
                ERR.m_errorMsg = "Error: unbalanced parentheses in trigger equation.";
                Status(ERR.m_errorMsg);
                return -1;
            }

            // Evaluate trigger equation
            // Build 64 equations... one for each combination of trigger terms
            for (c = 0; c < 64; c++)
            {
                // Term n stands for bit n-1 of c, and bits set in unusedTermMask force their terms
                // to 1. With c = 5 and a mask of 0, "1 & 2 & 3 & 4 & 5 & 6" becomes "1 & 0 & 1 & 0
                // & 0 & 0".
                eqs[c] = trigEq;

                for (iTerm = 0; iTerm < 6; iTerm++)
                {
                    char term_char = (char) ('1' + iTerm);

                    // Replace term's character with 1/0 value of correesponding
                    // bit of c.
                    char c_val = (((c | unusedTermMask) >> iTerm) & 1) == 1 ? '1' : '0';
                    // Terms are replaced from '1' upward. The digits written are only '0' or '1',
                    // so later passes, which replace '2' to '6', never change them. Replacing '1'
                    // last would corrupt the values already written.
                    eqs[c] = eqs[c].Replace(term_char, c_val);
                }
            }

            results = null;
            // The substituted strings hold only 0, 1, &, | and parentheses, so on integers each
            // one evaluates bitwise to 0 or 1.
            int status = EvalEqs(eqs, ref results);

            // Build lookup table from results
            trigEqLkup = new long[2];

            if (status == 0)
            {
                for (c = 0; c < 64; c++)
                {
                    if (results[c] != 0)
                        trigEqLkup[1] |= (long) 1 << c;
                }

                if (trigType == 1)
                {
                    // No compare mask for a CRC trigger
                    trigEqLkup[0] = 0;
                }
                else
                {
                    // Set mask to value in this case
                    trigEqLkup[0] = trigEqLkup[1];
                }
            }
            else
            {
                ERR.m_errorMsg = "Error: can't evaluate trigger equation.";
                Status(ERR.m_errorMsg);
                return -1;
            }
            
            return 0;
        }

        /// <summary>
        /// The three flags work independently. filter clears the filter selection,
        /// resetTriggerSelected clears the trigger packet selection, and trigger restores the six
        /// default terms, the all-AND equation and trigger type 9. The form is always marked
        /// modified.
        /// </summary>
        public void ResetState(bool trigger, bool resetTriggerSelected, bool filter)
        {
            if (filter)
                m_filterSelected = new List<string>();

            if (resetTriggerSelected)
                m_triggerSelected = new List<string>();

            if (trigger)
            {
                m_trigEq = "1 & 2 & 3 & 4 & 5 & 6";

                // Arrays have seven slots so terms can be indexed 1 to 6. m_triggerMasks and
                // m_triggerValues are left as they are.
                m_triggerFieldNames = new string[7];
                m_triggerOffIndexes = new int[7];
                m_triggerMaskStrings = new string[7];
                m_triggerOpIndexes = new int[7];
                m_triggerValueStrings = new string[7];

                for (int term = 1; term < 7; term++)
                {
                    m_triggerFieldNames[term] = "Unused";
                    m_triggerOffIndexes[term] = 0;
                    m_triggerMaskStrings[term] = "0000h";
                    m_triggerOpIndexes[term] = 0;
                    m_triggerValueStrings[term] = "0000h";
                }

                m_trigType = 9;
            }

            SetModified(true);
        }

        public void SetModified(bool modified)
        {
            m_modified = modified;

            if (m_modified)
                ModifiedLabel.Text = "Modified";
            else
                ModifiedLabel.Text = "";
        }
        #endregion

        /// <summary>
        /// Send is disabled while acquiring and enabled otherwise.
        /// </summary>
        public void UpdateControlState(bool acquiring)
        {
            if (acquiring)
                SendButton.Enabled = false;
            else
                SendButton.Enabled = true;
        }

        private void DPhyPreprocCtlForm_Load(object sender, EventArgs e)
        {
        }

        /// <summary>
        /// Status is cleared first. If reading the controls fails, the error is shown and nothing
        /// is re-set or sent. With send false it returns GetControlData's status, which is 0 here.
        /// reSet calls SetControlData(false) after the read, and send passes updateStats and
        /// recvCfgOnly to SendControlData.
        /// </summary>
        public int GetAndSendControlData(bool reSet, bool send, bool updateStats, bool recvCfgOnly)
        {
            int status = 0;

            Status("");

            // Get control data and check for errors
            status = GetControlData();
            if (status < 0)
            {
                Status(ERR.m_errorMsg);
                return status;
            }

            if (reSet)
                SetControlData(false);

            if (send)
            {
                status = SendControlData(updateStats, recvCfgOnly);
            }

            return status;
        }

        public void SendButton_Click(object sender, EventArgs e)
        {
            // A full send that also updates stats, without calling SetControlData.
            GetAndSendControlData(false, true, true, false);
        }

        #region Button click event handlers

        private void StatusButton_Click(object sender, EventArgs e)
        {
            // The button's Tag, which must be a boxed int, picks the action; any other tag only
            // clears the status line.
            int tag = (int)((Button)sender).Tag;
            Status("");
            switch (tag)
            {
                case TAG_CLEAR_ALL_BUTTON: // Reset button
                    ClearStats(true, true);
                    break;

                case TAG_HOLD_BUTTON: // Start/stop button
                    // Toggling the hold or delta flag is followed by InitButtonLabels so the
                    // button captions match the new state.
                    m_enableStatusUpdate = !m_enableStatusUpdate;
                    InitButtonLabels();
                    break;

                case TAG_DELTA_COUNT_BUTTON: // Abs/delta button
                    m_deltaCnts = !m_deltaCnts;
                    InitButtonLabels();
                    break;
            }
        }

        private void TextBox_Leave(object sender, EventArgs e)
        {
            // Set modified for trigger equation... changing it doesn't update
            // the instrument, so it never resets the modified state
            if (sender == TriggerEqTextBox)
                SetModified(true);

            // If the response message box is modified, we need to send the updated
            // message to the controller firmware
            // If the high speed clock frequency has been changed we need to re-program the instrument
            bool sendFullUpdate = (sender == ResponseMsgTextBox || sender == HSBitRateTextBox);
            // With send false this still parses and validates the box, updating the stored
            // settings and error status. Only the response message is receive configuration
            // alone; a new bit rate is sent in full.
            GetAndSendControlData(false, sendFullUpdate, false, sender == ResponseMsgTextBox);
        }

        private void TextBox_KeyDown(object sender, KeyEventArgs e)
        {
            Status("");

            // Move to the next control if return key is pressed
            if (e.KeyCode == Keys.Return)
            {
                // Arguments: move forward, stop only at tab stops, skip nested controls, and wrap
                // past the last control.
                SelectNextControl((Control) sender, true, true, false, true);
            }
        }
        
        private void BrowseButton_Click(object sender, EventArgs e)
        {
            OpenFileDialog fileOpenDlog = new OpenFileDialog();

            Status("");
            fileOpenDlog.Filter = "All Files (*.*)|*.*";
            fileOpenDlog.FilterIndex = 0;
            // With CheckFileExists false, a file name that does not exist yet can be typed.
            fileOpenDlog.CheckFileExists = false;

            fileOpenDlog.ShowDialog(this);
        }

        private void SetAllTriggerPktsButton_Click(object sender, EventArgs e)
        {
            Status("");
            SetModified(true);
            // Every node name in the trigger tree is copied into a new selection list before the
            // views are redrawn.
            m_triggerSelected = GetAllNodes(TriggerTreeView).ToList<string>();
            UpdateTreeViews();
        }

        private void ClearAllTriggerPktsButton_Click(object sender, EventArgs e)
        {
            Status("");
            SetModified(true);
            // Clears the selection list in place, so any other holder of the same list object sees
            // it emptied.
            m_triggerSelected.Clear();
            UpdateTreeViews();
        }

        private void EscapeModeCheckBox_CheckedChanged(object sender, EventArgs e)
        {
            // Like the other checkbox handlers, this one stores only its own field and sends the
            // whole panel; other controls are not read again through GetControlData.
            if (m_ignoreEvent)
                return;
            Status("");

            m_escapeMode = EscapeModeCheckBox.Checked;
            SendControlData(true); // Update entire panel
        }

        private void ReceiveModeCheckBox_CheckedChanged(object sender, EventArgs e)
        {
            if (m_ignoreEvent)
                return;
            Status("");

            m_recvMode = ReceiveModeCheckBox.Checked;
            SendControlData(true); // Update entire panel
        }

        private void AutoHSFreqCheckBox_CheckedChanged(object sender, EventArgs e)
        {
            if (m_ignoreEvent)
                return;
            Status("");

            m_autoHSFreq = AutoHSFreqCheckBox.Checked;

            // The manual bit rate box can be edited only while automatic frequency is off.
            HSBitRateTextBox.Enabled = !m_autoHSFreq;

            // Runs one timer pass at once instead of sending control data.
            TimerTick(null, null);
        }

        private void DisableSyncDetCheckBox_CheckedChanged(object sender, EventArgs e)
        {
            if (m_ignoreEvent)
                return;
            Status("");

            m_disableSyncDet = DisableSyncDetCheckBox.Checked;
            SendControlData(true); // Update entire panel
        }

        private void TrigOutOnCaptureOnlyCheckBox_CheckedChanged(object sender, EventArgs e)
        {
            if (m_ignoreEvent)
                return;
            Status("");

            m_trigOutOnCaptureOnly = TrigOutOnCaptureOnlyCheckBox.Checked;
            SendControlData(true); // Update entire panel
        }

        private void CSI2ScramblingCB_CheckedChanged(object sender, EventArgs e)
        {
            if (m_ignoreEvent)
                return;
            Status("");

            // The new flag is sent before the firmware check, so the instrument is already updated
            // if the trigger type then has to change.
            m_csi2Scrambling = CSI2ScramblingCB.Checked;
            SendControlData(true);

            if (!FwSupportsScrambling())
            {
                if (G.m_isCSI && m_csi2Scrambling)
                {
                    // Without firmware scrambling support, CSI trigger types 8, 5 and 6 are
                    // refused while CSI scrambling is on.
                    if (m_trigType == 8 || m_trigType == 5 || m_trigType == 6)
                    {
                        MsgBox.OK("The DPhyDecoderHS instrument does not support triggering on ECC/CRC\n" +
                            "errors when CSI2 scrambling is enabled (includes ANY_ERROR).\n" +
                            "Setting trigger type to Immediately.  Upgrade to firmware 2.1 or better.");
                        // Setting the combo to the current m_trigType makes
                        // TriggerTypeCombo_SelectedIndexChanged return at its equality check, so
                        // no second prompt appears. The controls are then rewritten and sent
                        // again.
                        TriggerTypeCombo.SelectedIndex = m_trigType;
                        SetControlData(false);
                        SendControlData(true);
                    }
                }
            }
        }

        private void DSI2ScramblingCB_CheckedChanged(object sender, EventArgs e)
        {
            if (m_ignoreEvent)
                return;
            Status("");

            m_dsi2Scrambling = DSI2ScramblingCB.Checked;
            SendControlData(true);

            if (!FwSupportsScrambling())
            {
                if (G.m_isDSI && m_dsi2Scrambling)
                {
                    // For DSI only types 8 and 5 are refused; type 6 stays allowed, unlike for
                    // CSI.
                    if (m_trigType == 8 || m_trigType == 5)
                    {
                        MsgBox.OK("The DPhyDecoderHS instrument does not support triggering on CRC\n" +
                            "errors when DSI2 scrambling is enabled (includes ANY_ERROR).\n" +
                            "Setting trigger type to Immediately.  Upgrade to firmware 2.1 or better.");
                        TriggerTypeCombo.SelectedIndex = m_trigType;
                        SetControlData(false);
                        SendControlData(true);
                    }
                }
            }
        }

        /// <summary>
        /// Standard 1 sets CSI, 0 sets DSI, and any other value clears both flags. All filter and
        /// trigger state is reset before the controls are refreshed and sent, and the first
        /// negative status is returned.
        /// </summary>
        public int SetStandard(int standard)
        {
            G.m_standard = standard;
            G.m_isCSI = standard == 1;
            G.m_isDSI = standard == 0;
            ResetState(true, true, true);

            int status = SetControlData(true);
            if (status < 0)
                return status;

            status = SendControlData(true);
            if (status < 0)
                return status;

            // Reached only if SetControlData and SendControlData succeeded.
            if (m_standardChangedHandler != null)
                m_standardChangedHandler();

            return 0;
        }

        private void MIPIStandardComboBox_SelectedIndexChanged(object sender, EventArgs e)
        {
            if (m_ignoreEvent)
                return;
            Status("");

            if (MIPIStandardComboBox.SelectedIndex == G.m_standard)
                return; // Nothing to do

            if (!MsgBox.YesNo("Are you sure you want to change the standard? (Filter/trigger values will be set to their default.", "Warning"))
            {
                // Declining the prompt puts the combo back. The event fired by that change stops
                // at the check above.
                MIPIStandardComboBox.SelectedIndex = G.m_standard;
                return;
            }

            SetStandard(MIPIStandardComboBox.SelectedIndex);
        }

        private void HSRespSupportComboBox_SelectedIndexChanged(object sender, EventArgs e)
        {
            if (m_ignoreEvent)
                return;
            Status("");

            m_hsRespSupport = HSRespSupportComboBox.SelectedIndex;
            SendControlData(true); // Update entire panel
        }

        private void LaneCntComboBox_SelectedIndexChanged(object sender, EventArgs e)
        {
            if (m_ignoreEvent)
                return;
            Status("");

            // As in GetControlData, a combo index of 0 means one lane.
            m_laneCnt = LaneCntComboBox.SelectedIndex + 1;
            SendControlData(true); // Update entire panel
        }

        private void LaneMapCombo_SelectedIndexChanged(object sender, EventArgs e)
        {
            if (m_ignoreEvent)
                return;

            // The lane map is parsed only in GetControlData, so this change goes through the full
            // read-and-send path rather than a direct SendControlData call.
            GetAndSendControlData(false, true, true, false);
        }

        private void TriggerTypeCombo_SelectedIndexChanged(object sender, EventArgs e)
        {
            if (m_ignoreEvent)
                return;
            Status("");

            int iTrigType = TriggerTypeCombo.SelectedIndex;

            if (iTrigType == m_trigType) // Ignore callback when we sent setControlData.SelectedIndex = m_trigType
                return;
            
            // Without firmware scrambling support, trigger types that check CRC (and ECC for CSI)
            // are refused while scrambling is on for the current standard. Setting the combo back
            // fires this handler again, and that call stops at the equality check above.
            if (!FwSupportsScrambling())
            {
                if (G.m_isDSI && m_dsi2Scrambling)
                {
                    if (iTrigType == 8 || iTrigType == 5)
                    {
                        MsgBox.OK("The DPhyDecoderHS instrument does not support triggering on CRC\n" +
                            "errors when DSI2 scrambling is enabled (includes ANY_ERROR).\n" +
                            "Reverting to previous trigger type.  Upgrade to firmware 2.1 or better.");
                        TriggerTypeCombo.SelectedIndex = m_trigType;
                        return;
                    }
                }
                if (G.m_isCSI && m_csi2Scrambling)
                {
                    if (iTrigType == 8 || iTrigType == 5 || iTrigType == 6)
                    {
                        MsgBox.OK("The DPhyDecoderHS instrument does not support triggering on ECC/CRC\n" +
                            "errors when CSI2 scrambling is enabled (includes ANY_ERROR).\n" +
                            "Reverting to previous trigger type.  Upgrade to firmware 2.1 or better.");
                        TriggerTypeCombo.SelectedIndex = m_trigType;
                        return;
                    }
                }
            }

            if (m_trigType != 6 && m_trigType != 5 && m_trigType != 7 && m_trigType != 8 
                && m_trigType != 9 && m_trigType != 10 && m_trigType != 11) // Don't ask when the current trigger type has no trigger values
                if (!MsgBox.YesNo("Okay to reset trigger values to their default?", "Warning"))
                {
                    TriggerTypeCombo.SelectedIndex = m_trigType;
                    return; // User selected cancel or ignore
                }

            // ResetState sets m_trigType to 9, so the chosen type must be assigned after it or it
            // would be lost. The controls are then rewritten from the reset values and sent.
            ResetState(true, true, false);
            m_trigType = iTrigType;
            SetControlData(false);
            SendControlData(true);
        }

        private void TriggerFieldCombo_SelectedIndexChanged(object sender, EventArgs e)
        {
            if (m_ignoreEvent)
                return;
            Status("");

            // Each field combo's Tag holds its term number from 1 to 6.
            ComboBox senderControl = (ComboBox)sender;
            int term = (int)senderControl.Tag;
            int iField = senderControl.SelectedIndex;

            // Find selected field name in field names table
            for (int i = 0; i < m_offs.Count; i++)
            {
                // The loop does not stop at a match, so if several m_offs entries share a name,
                // the last one fills the row.
                if (m_offs[i].name == (string) senderControl.Items[iField])
                {
                    ComboBox offsetControl = (ComboBox) m_triggerGrid[term][2];
                    // m_ignoreEvent is raised so that filling the offset and operator combos does
                    // not run their own change handlers. Mask and value are written as four hex
                    // digits plus 'h', so a mask of 0x3F shows as "003Fh".
                    m_ignoreEvent = true;
                    offsetControl.SelectedIndex = m_offs[i].byteOff;
                    m_triggerGrid[term][3].Text = m_offs[i].mask.ToString("X4") + 'h';
                    ((ComboBox)m_triggerGrid[term][4]).SelectedIndex = (int) TRIG_OP.EQ;
                    m_triggerGrid[term][5].Text = m_offs[i].val.ToString("X4") + 'h';
                    m_ignoreEvent = false;
                }
            }

            SetModified(true);
            // The row is read back through GetTriggerControlValues with initERR set, which
            // replaces ERR with the result of this read.
            GetTriggerControlValues(true);
            UpdateTriggerControls();
        }

        private void TriggerOffsetCombo_SelectedIndexChanged(object sender, EventArgs e)
        {
            if (m_ignoreEvent)
                return;
            Status("");
            SetModified(true);

            ComboBox senderControl = (ComboBox)sender;
            // The Tag gives the term whose offset index is stored.
            int term = (int)senderControl.Tag;

            if (m_triggerOffIndexes[term] != senderControl.SelectedIndex)
                SetModified(true);
            m_triggerOffIndexes[term] = senderControl.SelectedIndex;
        }

        private void IdleTimeoutComboBox_SelectedIndexChanged(object sender, EventArgs e)
        {
            if (m_ignoreEvent)
                return;
            Status("");

            int iTimeout = IdleTimeoutComboBox.SelectedIndex;

            // Uses the same bounds check as GetControlData, and sends only when the index maps to
            // a period.
            if (iTimeout >= 0 && iTimeout < m_timeoutPeriodMap.Length)
            {
                if (m_deltaTimeoutPeriod != m_timeoutPeriodMap[iTimeout])
                    SetModified(true);
                m_deltaTimeoutPeriod = m_timeoutPeriodMap[iTimeout];

                SendControlData(true);
            }
        }

        private void TriggerFieldCombo_DropDown(object sender, EventArgs e)
        {
            Status("");
            ComboBox comboBox = ((ComboBox)sender);

            // The field list is refreshed each time the combo is about to open.
            UpdateFieldComboBox(comboBox, false);            
        }

        #endregion

        private void DefaultTriggerButton_Click(object sender, EventArgs e)
        {
            Status("");

            if (!MsgBox.YesNo("Okay to reset trigger term and equation settings?", "Warning"))
                return;

            // Only the trigger terms, the equation and the type are reset; the packet selections
            // are kept. ResetState leaves the type at 9.
            ResetState(true, false, false);
            SetControlData(false);
            SendControlData(true);
        }

        private void HSClkAdjustUpDown_ValueChanged(object sender, EventArgs e)
        {
            if (m_ignoreEvent)
                return;

            // Stats are cleared after the delay changes.
            SetClockDelay();
            ClearStats(true, false);
        }

        private void CalConfigButton_Click(object sender, EventArgs e)
        {
            // The step period is asked for in milliseconds, from 1 to 1000, starting at the
            // current value; it is stored only if the dialog is accepted.
            GetIntValueDlg dlg = new GetIntValueDlg("Cal Delay Config", "Enter cal delay step (ms)", m_calStepPeriod, false, 1, 1000);
            dlg.ShowDialog(this);
            if (dlg.m_accept)
                m_calStepPeriod = dlg.m_value;
        }

        private void CalDlyButton_Click(object sender, EventArgs e)
        {
            MeasClkWindow();
        }

        /// <summary>
        /// Repeats up to iterCnt measurements. Each one resets the HS logic, waits 5 ms, clears the
        /// stats, waits m_calStepPeriod ms and reads the status. A measurement counts only when
        /// long packets, short packets and burst errors together exceed cntThresh, and its error
        /// count is ECC + CRC + burst errors. errCnt receives the smallest counted value; with
        /// errors 4 and then 2, errCnt is 2. The first counted zero stops the loop, and -1 means no
        /// measurement counted.
        /// </summary>
        public int CalMeas(int iterCnt, int cntThresh, ref int errCnt)
        {
            int[] errors = new int[iterCnt];
            int minErrorsIndex = -1;
            int maxErrorsIndex = -1;
            int iter = 0;

            // The outer loop runs exactly once.
            for (int istep = 0; istep < 1; istep++)
            {
                for (iter = 0; iter < iterCnt; iter++)
                {
                    m_comm.ToggleReg(51, 1L << 18); // HS logic reset
                    Thread.Sleep(5);
                    ClearStats(false, true);
                    Thread.Sleep(m_calStepPeriod);
                    ReadStatus(false);

                    if ((int) (m_longPktCnt + m_shortPktCnt + m_burstErrorCnt) > cntThresh)
                    {
                        errors[iter] = (int) (m_ECCErrorCnt + m_CRCErrorCnt + m_burstErrorCnt);

                        if (minErrorsIndex == -1 || errors[iter] < errors[minErrorsIndex])
                            minErrorsIndex = iter;
                        if (maxErrorsIndex == -1 || errors[iter] > errors[maxErrorsIndex])
                            maxErrorsIndex = iter;

                        if (errors[iter] == 0) break; // Stop at first '0error' result
                    }
                }
            }

            // Return error if no measurement had enough packets
            if (minErrorsIndex == -1)
                return -1;

            errCnt = errors[minErrorsIndex];

            return 0;
        }

        /// <summary>
        /// Finds the longest run of zeros in errors. Ties keep the earlier run because the
        /// comparison is strict. For [3,0,0,1,0,0,0] the run at 1 (length 2) is replaced by the run
        /// closing at the end, giving start 4 and length 3. With no zeros, or an empty array, both
        /// outputs are 0. It always returns 0.
        /// </summary>
        public int CalFindBest(int[] errors, ref int bestStartInx, ref int bestZeroLen)
        {
            bool inZeroSeq = false;
            int zeroSeqStart_i = 0;
            bestStartInx = 0;
            bestZeroLen = 0;

            int i = 0;
            for (i = 0; i < errors.Length; i++)
            {
                if (errors[i] == 0)
                {
                    if (!inZeroSeq)
                    {
                        inZeroSeq = true;
                        zeroSeqStart_i = i;
                    }
                }
                else
                {
                    if (inZeroSeq)
                    {
                        inZeroSeq = false;

                        if (i - zeroSeqStart_i > bestZeroLen)
                        {
                            bestStartInx = zeroSeqStart_i;
                            bestZeroLen = i - zeroSeqStart_i;
                        }
                    }
                }
            }

            // A run still open when the loop ends is measured from i = errors.Length, since no
            // nonzero value closed it.
            if (inZeroSeq && i - zeroSeqStart_i > bestZeroLen)
            {
                bestStartInx = zeroSeqStart_i;
                bestZeroLen = i - zeroSeqStart_i;
            }
            
            return 0;
        }

        private void FilterShowDisasmButton_Click(object sender, EventArgs e)
        {
            G.mainFrm.ShowDisassembly();
        }

        private void TrigShowDisasmButton_Click(object sender, EventArgs e)
        {
            G.mainFrm.ShowDisassembly();
        }

        /// <summary>
        /// Turns each bit, LSB first, into two 2-bit states: 2 for a 1 or 1 for a 0, then state 0.
        /// One byte therefore adds 16 states (32 bits); 0x87 starts with 2,0,2,0,2,0.
        /// </summary>
        public void AddRespDataByte(BitPack bp, int data)
        {
            for (int i = 0; i < 8; i++)
            {
                // Output bit first to make byte output look constant with LSB first
                if ((data & 0x01) == 1) bp.AddData(2, 2); else bp.AddData(1, 2);
                bp.AddData(0, 2);   // Stop state
                data = data >> 1;
            }
        }

        /// <summary>
        /// Splits txt into tokens and parses each one as hex first, then as decimal, so a token
        /// both accept is read as hex. On the first failing token ERR is set to -305, list is cut
        /// to the values parsed so far and -305 is returned. list is always assigned.
        /// </summary>
        public int ParseTxMsgList(string txt, string errBase, out int[] list)
        {
            int r = 0;
            string[] tokens = FileIO.SplitLineIntoTokens(txt, false);
            list = new int[tokens.Length];

            // Parse message into a list of ints
            for (int iToken = 0; iToken < tokens.Length; iToken++)
            {
                int val = 0;
                if (!ParseIntRadix(tokens[iToken], 0, 16, ref val, ref r) &&
                    !ParseIntRadix(tokens[iToken], 0, 10, ref val, ref r))
                {
                    ERR.m_errorCode = -305;
                    ERR.m_errorMsg = errBase + "Can't parse value: " + tokens[iToken];
                    Array.Resize(ref list, iToken);
                    return ERR.m_errorCode;
                }
                list[iToken] = val;
            }

            // Normal exit
            return 0;
        }

        // Convert the response message text (txMsgString) to LP states
        // in the m_txMsg array and put the state count in
        // m_txMsgLPStateCnt.  If autoLPDT is checked, the message is
        // preceded by an escape mode entry with the 0x87 escape code
        // and followed by a packet termination sequence.
        public int BuildTxMsg(string txMsgString, bool autoLPDT)
        {
            int[] list;
            int iByte;

            // Parse the message into a list of ints
            int status = ParseTxMsgList(txMsgString, "Error parsing response message: ", out list);
            // Values 0 to 255 are data bytes, -1 asks for an ECC, -2 for a CRC, and 256 to 259 are
            // raw LP states 0 to 3; anything else fails below.
            if (status < 0) return status;

            // Parse message list and build an array of bits
            BitPack bp = new BitPack();

            if (autoLPDT)
            {
                // We are sending a LP packet in Tx Response with LP state sequences from table below,
                // the instrument direction should have just changed from Rx to Tx, so we must first
                // send four 1 sync bits (HS dat = 0 => TxSync)
                bp.AddData(0, 12);
                bp.AddData(2, 2);
                bp.AddData(3, 2);

                // Check if we have escape entry (0x87) field
                if (list.Length != 0)
                {
                    // 8 LP bits to send 0x87 escape code in LL mode
                    bp.AddData(2, 2);
                    bp.AddData(0, 2);
                    bp.AddData(1, 2);
                    bp.AddData(0, 2);
                    AddRespDataByte(bp, 0x87);
                }
            }

            // first_inx and last_inx mark the current run of data bytes. Each ECC, CRC or raw
            // state ends the run, so an ECC or CRC covers only bytes added since the previous
            // marker.
            int first_inx = -1;
            int last_inx = -1;
            int val;

            for (int i = 0; i < list.Length; i++)
            {
                val = list[i];
                if (val >= 0 && val < 256) // Normal byte
                {
                    last_inx = i;
                    if (first_inx == -1) first_inx = i;
                    AddRespDataByte(bp, val);
                }
                else if (val == -1) // Auto ECC
                {
                    // Three bytes are needed: a run at indexes 0, 1 and 2 gives 2 - 0 = 2 and
                    // passes, while -1 with no run gives 0 and fails.
                    if (last_inx - first_inx < 2)
                    {
                        return ERR.RErr(-1, "Error: not enough bytes in response message preceding -1 for auto-ECC generation");
                    }
                    else
                    {
                        // Use last 3 bytes in current message for ECC
                        byte[] ecc_data = new byte[3];
                        // The run is contiguous in list, so its last three entries are last_inx-2
                        // to last_inx.
                        for (iByte = 0; iByte < 3; iByte++)
                            ecc_data[iByte] = (byte) list[last_inx - 2 + iByte];

                        // Compute ECC of the last 3 data bytes in the byte stream
                        int ecc = MIPISupport.ComputeECC(ecc_data, 0);

                        // Put ECC in TxMsg String
                        AddRespDataByte(bp, ecc);

                        first_inx = -1;
                        last_inx = -1;
                    }
                }
                else if (val == -2) // Auto-CRC
                {
                    if (first_inx == -1)
                    {
                        return ERR.RErr(-1, "Error: at least one byte is required in response message preceding -2 for auto-CRC generation");
                    }
                    else
                    {
                        iByte = 0;
                        int n_data;
                        // A run at indexes 3 to 8 gives a 6-byte CRC input.
                        n_data = last_inx - first_inx + 1;
                        byte[] crc_data = new byte[n_data];

                        // Use all bytes from start of message for CRC
                        for (iByte = 0; iByte < n_data; iByte++)
                            crc_data[iByte] = (byte) list[first_inx + iByte];

                        // Compute CRC of all data bytes in the byte stream
                        int crcval = MIPISupport.ComputeCRC(crc_data, 0, n_data);

                        // Put auto CRC in TxMsg String, LSB first
                        AddRespDataByte(bp, (crcval >> 0) & 0xFF);
                        AddRespDataByte(bp, (crcval >> 8) & 0xFF);

                        first_inx = -1;
                        last_inx = -1;
                    }
                }
                else if (val >= 256 && val < 260)
                {
                    // LP state, simply add state to stream
                    int lp_state = val - 0x100;
                    // 0x102, for example, adds state 2.
                    bp.AddData(lp_state, 2);

                    first_inx = -1;
                    last_inx = -1;                
                }
                else if (val < 0)
                {
                    // Other negative values are shown in decimal, and values of 260 or more in
                    // three hex digits, so 0x104 appears as "104".
                    return ERR.RErr(-1, "Error: unexpected value in response message: " + val.ToString());
                }
                else
                    return ERR.RErr(-1, "Error: unexpected value in response message: " + val.ToString("X3"));
            }

            // If we're automatically sending an LPDT, we need to terminate it
            if (autoLPDT)
            {
                // Check if we have escape entry (0x87) field or not data bytes
                if (list.Length != 0)
                {
                    // For an even nibble count need LP-10 total after last send data byte
                    // to end packet nicely.
                    bp.AddData(2, 2);
                    bp.AddData(3, 2);
                }

                bp.AddData(2, 2);
                bp.AddData(0, 2);
                bp.AddData(2, 2);
                bp.AddData(0, 8);
            }

            int iBit = bp.GetBitCnt();
            // The limit counts every state, including sync, escape entry and termination: 256 bits
            // at 2 bits per state is 128 states.
            if (iBit > 256)
            {
                return ERR.RErr(-1, "Error: too many LP states in response message (max 128) ");
            }
            byte[] temp = bp.Close(false, true, false);
            {
                // Copy LSB first data to LSB of first word, etc.
                int n_bytes = (iBit + 7) / 8;
                // (iBit + 7) / 8 rounds up, so 70 bits need 9 bytes. Byte i goes to word i / 4 at
                // bit 8 * (i % 4), so byte 5 fills bits 8 to 15 of word 1. A word's first byte is
                // assigned rather than ORed, which clears the rest of that word.
                for (iByte = 0; iByte < n_bytes; iByte++)
                {
                    int iWord = iByte / 4;
                    int iByteInWord = iByte & 3; // i_byte % 4

                    if (iByteInWord == 0) m_txMsg[iWord] = temp[iByte];
                    else m_txMsg[iWord] |= (UInt32)temp[iByte] << (iByteInWord * 8);
                }
            }

            // Continuing the example, 70 bits give 35 states.
            m_txMsgLPStateCnt = iBit / 2;  // 2 bits per state

            return 0;
        }

        private void AutoLPDTCheckBox_CheckedChanged(object sender, EventArgs e)
        {
            if (m_ignoreEvent)
                return;

            // A change is sent with recvCfgOnly set and without a stats update.
            GetAndSendControlData(false, true, false, true);
        }

        private void LPBitTimeUpDown_ValueChanged(object sender, EventArgs e)
        {
            if (m_ignoreEvent)
                return;

            GetAndSendControlData(false, true, false, true);
        }

        private void CustomTerminationsCheckBox_CheckedChanged(object sender, EventArgs e)
        {
            if (m_ignoreEvent)
                return;

            // Unlike the neighbouring handlers, this one passes reSet, so SetControlData(false)
            // runs after the controls are read and before the send.
            GetAndSendControlData(true, true, false, true);
        }

        private void RadioButton_CheckedChanged(object sender, EventArgs e)
        {
            if (m_ignoreEvent)
                return;

            // The sender control seems to receive multiple radio button checked events, with one of them always
            // being false, so we want to filter out false events
            if (!((RadioButton) sender).Checked)
                return;
            if (m_ignoreEvent)
                return;

            GetAndSendControlData(false, true, false, true);
        }

        private void HSClkResetButton_Click_1(object sender, EventArgs e)
        {
            Status("");

            // This toggles the same register bit that CalMeas uses for its HS logic reset. Stats
            // are cleared whether or not the toggle reports an error.
            if (m_comm.ToggleReg(51, 1L << 18) < 0)
                Status("Error resetting input clock logic.");
            else
                Status("Input clock logic reset.");

            ClearStats(true, true);
        }

        protected override void Dispose(bool disposing)
        {
            // Components are disposed only on an explicit dispose, not from a finalizer.
            if (disposing && components != null)
            {
                components.Dispose();
            }
            base.Dispose(disposing);
        }
    }
}
