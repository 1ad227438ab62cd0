/*
 * Sets up and runs the decoder's control form. Init fills the combo boxes, builds the trigger-term
 * grid, the status grid and the lane activity indicators, wires text box and radio button handlers
 * and tooltips, then starts a one-second timer. On each tick, TimerTick locks the shared comm
 * object, reads and shows status and may retune the HS bit rate. ConnectionEvent reloads
 * calibration and pushes settings when a device connects. The capture-clipping methods copy a byte
 * range of m_captureData, either for good or only for the length of one save. The tree view
 * methods build the packet trigger list per protocol and keep its check marks in step with
 * m_triggerSelected.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text;
using System.Drawing;
using System.Threading;

using System.Windows.Forms;
using System.IO;
using System.Xml.Serialization;

using CyUSB;

using BelriTia;
using DPhyDecoderHS;

namespace DPhyDecoderHS
{
    public partial class DPhyDecoderHSCtlForm : Form
    {
        //---------------------------------------------------------------------
        // ClipCaptureDataForSave.
        public int ClipCaptureData( int startCaptByteInx, int endCaptByteInx ) {

            // Rejects a start below zero or an end past the current capture length. On that path
            // it returns whatever ERR.RErr gives for code -1, and m_captureData is left as it was.
            if ( startCaptByteInx < 0 || endCaptByteInx > m_captureData.Length ) {
                return ERR.RErr( -1, "ClipCaptureDataForSave: index out of range for clipping capture array" );
            }
            // The end index is exclusive. For example, start 100 and end 300 keep bytes 100
            // through 299, which is 200 bytes.
            int clippedLength = endCaptByteInx - startCaptByteInx;
            // Keeps a reference to the full array so Array.Copy can still read from it after
            // m_captureData is replaced by the smaller buffer.
            m_saveCaptureData = m_captureData;
            m_captureData = new byte[clippedLength];
            Array.Copy( m_saveCaptureData, startCaptByteInx, m_captureData, 0, clippedLength );

            // now clear out the saved original capture data that is no longer pointedto.
            m_saveCaptureData = null;
            // The original array has just been dropped from m_saveCaptureData, so a forced
            // collection lets its memory be reclaimed now instead of at some later collection.
            GC.Collect();
            // Unlike SaveClippedCfgFile, the clip is permanent. From here on m_captureData holds
            // only the selected range.
            return 0;
        }

        //---------------------------------------------------------------------
        // SaveClippedCfgFile.
        public int SaveClippedCfgFile( string fn, int startCaptByteInx, int endCaptByteInx ) {
            // Same range check as ClipCaptureData. On failure nothing is swapped and no save is
            // attempted.
            if ( startCaptByteInx < 0 || endCaptByteInx > m_captureData.Length ) {
                return ERR.RErr( -1, "ClipCaptureDataForSave: index out of range for clipping capture array" );
            }

            // Clip capture data for save
            int clippedLength = endCaptByteInx - startCaptByteInx;
            // m_captureData holds the clipped copy only while G.mainFrm.XferSettings runs. The
            // full array kept here is put back into m_captureData right after the save.
            m_saveCaptureData = m_captureData;
            m_captureData = new byte[clippedLength];
            Array.Copy( m_saveCaptureData, startCaptByteInx, m_captureData, 0, clippedLength );

            // Clears the status line first, so that the message after the save is the only one
            // shown.
            Status( "" );

            // Save it:
            if ( G.mainFrm.XferSettings( fn, true, false ) < 0 ) {
                // A negative result from the transfer shows the text of ERR.m_errorMsg instead of
                // the saved message.
                Status( ERR.m_errorMsg );
            } else {
                Status( String.Format( "{0} saved.", fn ) );
            }

            // reset capture data to capt array prior to clip upon return:
            m_captureData = m_saveCaptureData;

            // now clear out the saved original capture data that is no longer pointedto.
            GC.Collect();                  
            // Returns 0 whether or not the save succeeded. The outcome is reported only on the
            // status line.
            return 0;
        }

        private void aDPhyPreprocCtlForm_Resize( object sender, EventArgs e ) {
        }

        /// <summary>
        /// Forwards the text to the main form's status display, then pumps pending window messages.
        /// This lets the new text repaint even when the caller is doing long work on the UI thread.
        /// </summary>
        public void Status( string msg ) {
            G.mainFrm.Status( msg );
            Application.DoEvents();

			// Gives up the thread for about a millisecond after the repaint.
			Thread.Sleep(1);
        }

        /// <summary>
        /// Runs after a connection. It refreshes the serial number and status, loads calibration
        /// when possible, pushes the settings into the hardware and turns periodic status updates
        /// back on.
        /// </summary>
        public void ConnectionEvent() {
            m_serNum = G.m_commSupport.GetSerNum();
            InitStatus();
            // Short-circuit order matters: ReadEEPROMData is called only when the serial number is
            // positive. A read failure only produces a message, and setup continues with whatever
            // m_calData already holds.
            if ( m_serNum > 0 && ReadEEPROMData( m_calData ) < 0 ) {
                MsgBox.OK( "Error reading EEPROM data.  Proceeding using default settings." );
            }
            SendButton_Click( null, null );     // push the settings into the hardware
            // Re-enables polling, which may have been switched off by earlier comm errors in
            // TimerTick.
            EnableStatusUpdate(true);
        }

        /// <summary>
        /// Returns the previous setting so a caller can suspend updates around some work and
        /// restore them afterwards.
        /// </summary>
        public bool EnableStatusUpdate( bool enable ) {
            bool result = m_enableStatusUpdate;
            m_enableStatusUpdate = enable;

            // Refreshes the Hold/Resume label so the button matches the new state at once.
            InitButtonLabels();
            return result;
        }

        /// <summary>
        /// Relabels the two mode buttons in column 0 of the status grid. Each label names the
        /// action the button will take. The null checks are needed because InitStatusGrid calls
        /// this while it is still building rows, before a later row such as row 4 may exist.
        /// </summary>
        public void InitButtonLabels() {

            if ( m_statusGrid[2] != null && m_statusGrid[2][0] != null ) {
                // The slot is typed as Control, and InitStatusGrid creates a Button there, so the
                // cast succeeds for grids that method built.
                Button buttonC = ( Button )( Object )m_statusGrid[2][0];
                if ( m_enableStatusUpdate ) {
                    buttonC.Text = "Hold";
                } else {
                    buttonC.Text = "Resume";
                }
            }

            if ( m_statusGrid[4] != null && m_statusGrid[4][0] != null ) {
                Button buttonC = ( Button )( Object )m_statusGrid[4][0];
                // When per-iteration deltas are shown, the button offers "Totals", and the other
                // way round.
                if ( m_deltaCnts ) {
                    buttonC.Text = "Totals";
                } else {
                    buttonC.Text = "Per Iter";
                }
            }
        }

        /// <summary>
        /// Retunes the configured HS rate to the measured clock rate when automatic mode is on. It
        /// does nothing while capturing, uploading or after a connection error.
        /// </summary>
        public void CheckAndUpdateHSBitRate( bool forceUpdate ) {
            if ( m_capturing | m_uploading | m_errorConnection )   return;
            if ( !m_autoHSFreq )                                    return;

            // The measured rate is in bits per second and is truncated to whole Mbps, so
            // 449,700,000 becomes 449.
            int measBitRateMbps = ( int )(m_measHSBitRate / 1000000 );
            // Since | binds tighter than &&, forceUpdate only replaces the 5% test. A measured
            // value equal to the current rate, or below 20 Mbps, never triggers an update, even
            // when forced. Example: current 400 with measured 449 gives 49/449 ≈ 0.109, which is
            // over 0.05, so it updates. Measured 410 gives ≈ 0.024, so it updates only when
            // forced.
            if ( measBitRateMbps != (int) (m_hsBitRate) 
                && measBitRateMbps >= 20
                && Math.Abs(((double)m_hsBitRate - measBitRateMbps) / (double)measBitRateMbps ) > 0.05 | forceUpdate ) {

                // The new rate is stored before SendControlData so the control data sent carries
                // it.
                m_hsBitRate = measBitRateMbps;
                SendControlData(false);
                
                // Shows one decimal place, so 449 is displayed as "449.0".
                HSBitRateTextBox.Text = m_hsBitRate.ToString( "F1" );

                Thread.Sleep(10);
            }
        }

        /// <summary>
        /// Status poll, driven by m_statusTimer every 1000 ms.
        /// </summary>
        public void TimerTick( Object o, EventArgs e ) {
            // A local copy of m_comm is locked, so the same object is released in finally even if
            // m_comm is reassigned meanwhile. Other code that locks this object is held off for
            // the whole tick.
            PELNOFENComm pelnofenComm = m_comm;
            System.Threading.Monitor.Enter( pelnofenComm );
            try {
                // Labels are refreshed before the early-return checks, so Hold/Resume stays
                // correct even while polling is suspended.
                InitButtonLabels();

                // Returning inside try still runs finally and releases the lock. The timer has not
                // been stopped at this point, so later ticks keep arriving and checking again.
                if ( !m_enableStatusUpdate || m_sending )       return;

                // The device presence check applies only when a serial number was read. With a
                // zero serial number the form keeps polling without it.
                if ( m_serNum != 0 ) {
                    if ( !( G.m_comm ).DevPresent || ( G.m_comm ).DevRecon ) {
                        G.mainFrm.Disconnect();
                        G.mainFrm.Status( "USB communication with instrument has been interrupted.  Setting to offline mode." );
                        return;
                    }
                }

                // Stops the timer while reading, so ticks do not pile up when a read takes longer
                // than the interval. It is restarted at the end of the tick.
                m_statusTimer.Stop();

                // Settings are pushed once, on the first tick that gets this far.
                if ( m_firstTimerTick ) {
                    m_firstTimerTick = false;
                    SendButton_Click( null, null );          // push the settings into the hardware
                }

                // Failures count across ticks and are not reset in this method. For example, two
                // ticks on which both the read and the update fail reach the limit of 4.
                if ( ReadStatus( true ) < 0 )               m_commStatusErrCnt++;                             
                if ( UpdateStatus() < 0 )                   m_commStatusErrCnt++;

                // handle dynamic HS Bit rate:
                CheckAndUpdateHSBitRate( false );
                // Once the limit is reached, later ticks stop at the early return above until
                // EnableStatusUpdate turns polling back on.
                if ( m_commStatusErrCnt >= 4 )              m_enableStatusUpdate = false;           // too many errors -- deactivate status updating.

                m_statusTimer.Start();
            }
            finally {
                Monitor.Exit( pelnofenComm );
            }
        }

        /// <summary>
        /// Builds the whole form. It should run before the timer, because TimerTick locks m_comm
        /// and m_comm is assigned here.
        /// </summary>
        public void Init(string title, Icon icon) {

            Text = title;
            Icon = icon;

            // Stores the comm object that TimerTick locks on every tick.
            m_comm = G.m_comm;

            // Layout is suspended while many controls are created and positioned, then resumed
            // once at the end.
            TriggerPage.SuspendLayout();
            SuspendLayout();

            // The combo's item positions follow m_timeoutStringMap order, so a selected index maps
            // straight back into that array.
            IdleTimeoutComboBox.Items.Clear();
            for ( int i = 0; i < m_timeoutStringMap.Length; i++ ) {
                IdleTimeoutComboBox.Items.Add( m_timeoutStringMap[i] );
            }
            LaneMapCombo.Items.Clear();
            for ( int i = 0; i < m_laneMapSettings.Length; i++ ) {
                // Each lane map value is shown as four hex digits, so 0x3210 is listed as "3210",
                // the nybble-per-lane format the tooltip describes.
                LaneMapCombo.Items.Add( m_laneMapSettings[i].ToString( "X4" ) );
            }
            InitTriggerGrid();
            InitStatusGrid();

            // Index i of m_recvRadioList is radioButton(i+1), so 0 to 14 maps to buttons 1 to 15
            // in that order.
            m_recvRadioList = new RadioButton[] {
                 radioButton1 , radioButton2 , radioButton3 , radioButton4 , radioButton5
                ,radioButton6 , radioButton7 , radioButton8 , radioButton9 , radioButton10
                ,radioButton11 , radioButton12 , radioButton13 , radioButton14 , radioButton15
            };

            InitStatus();

            // Loads the current settings into the controls. This happens only after both grids
            // exist.
            SetControlData(true);           // set the data and the controls
            UpdateStatus();

            // hook in RPC port to PELNOFENComm
            SetRPCPort( m_RPCPort );

            UpdateColors();

            // Every TextBox and RadioButton in the returned list gets the shared Leave, KeyDown or
            // CheckedChanged handler.
            Control[] controlList = BelriTia.Util.BuildControlList( Controls );
            foreach ( Control control in controlList ) {
                if ( control is TextBox ) {
                    control.Leave += new EventHandler( TextBox_Leave );
                    control.KeyDown += new KeyEventHandler( TextBox_KeyDown );
                }

                if ( control is RadioButton ) {
                    (( RadioButton )control ).CheckedChanged += new EventHandler( RadioButton_CheckedChanged );
                }
            }

            // Layout resumes for the trigger page and the form only after every grid control has
            // been added.
            TriggerPage.ResumeLayout( false );
            TriggerPage.PerformLayout();
            ResumeLayout( false );
            PerformLayout();

            // tooltips
            m_toolTip.AutoPopDelay = 8000;  // 8 sec
            m_toolTip.InitialDelay = 500;              // 0.5 sec
            m_toolTip.ReshowDelay = 100;
            m_toolTip.ShowAlways = true;
            m_toolTip.SetToolTip( EscapeModeCheckBox, "Checking allows triggering and decoding of LPDT packets (rather than leaving as LP state transitions)" );
            m_toolTip.SetToolTip( ReceiveModeCheckBox, "Checking configures the instrument to act as an active receiver (applying terminations and responding to BTA) using the SMA inputs.  Otherwise, solder-in probe inputs are used." );
            m_toolTip.SetToolTip( AutoHSFreqCheckBox, "Checking enables automatic setting of the HS Clk Rate based on the measured input clock rate. " );
            m_toolTip.SetToolTip( DisableSyncDetCheckBox, "Checking prevents HS sync detection and protocol packet decoding.  Used for low-level debugging of HS burst data." );
            m_toolTip.SetToolTip( TrigOutOnCaptureOnlyCheckBox, "Checking causes TrigOut signal on instrument to pulse only on trigger event causing acquisition.  Otherwise, TrigOut is asserted whenever trigger criteria is met." );
            m_toolTip.SetToolTip( MIPIStandardComboBox, "Selects the current MIPI protocol." );
            m_toolTip.SetToolTip( LaneCntComboBox, "Sets the maximum number of active lanes to use for decoding.  HS bursts with active lanes equal to or less than this setting will be properly decoded." );
            m_toolTip.SetToolTip( IdleTimeoutComboBox, "Defines a timeout period to force insertion of duplicate LP state record when there is no bus activity." );
            m_toolTip.SetToolTip( LaneMapCombo, "Defines a physical-to-logical mapping of data lanes to use for decoding.  LS nybble indicates the physical lane to use as logical lane 0, etc.  \"3210\" is the default mapping" );
            m_toolTip.SetToolTip( HSBitRateTextBox, "Specifies the HS bit rate of traffic on the DPhy bus." );
            m_toolTip.SetToolTip( HSClockAdjustUpDown, "Clock delay adjustment relative to ideal quadrature to compensate for non-ideal operating conditions." );
            m_toolTip.SetToolTip( CalConfigButton, "Clicking initiates sweep of clock delay range to find best HS Clk Adjust setting for current input traffic.  Uses CRC/ECC error measurements to detect \"good\" setting." );
            m_toolTip.SetToolTip( TriggerEqTextBox, "Defines the trigger equation.  Use '1'  through '6' for terms and '&' and '|' in logical equation.  Parentheses are allowed  (e.g. \"1 & (2 | 3)\")" );
            m_toolTip.SetToolTip( SendButton, "Sends the current configuration settings to the DPhy Decoder HS instrument." );
            m_toolTip.SetToolTip( DefaultTriggerButton, "Resets the current trigger terms and trigger equation to their defaults." );
            // Sets an empty tooltip on the form itself.
            m_toolTip.SetToolTip( this, "" );

            // Marks setup as complete before the first tick can fire.
            m_initialized = true;
            m_statusTimer.Tick += new EventHandler( TimerTick );
            // One-second poll interval. TimerTick stops and restarts the timer around each read.
            m_statusTimer.Interval = 1000;
            m_statusTimer.Start();
        }

        // #####################################################################
        public ComboBox InitOpComboBox() {
            // Builds a comparison-operator picker for one trigger term, defaulting to "==".
            ComboBox cb = new System.Windows.Forms.ComboBox();
            string[] operators = new string[] { "==", "!=", "<", "<=", ">", ">=" };

            cb.Items.Clear();
            for ( int j = 0; j < operators.Length; j++ ) {
                cb.Items.Add( operators[j] );
            }
            cb.SelectedIndex = 0;
            // DropDownList stops free typing, so only the six listed operators can be chosen.
            cb.DropDownStyle = ComboBoxStyle.DropDownList;
            // The handler is attached after the default index is set, so building the combo does
            // not mark the form as modified.
            cb.SelectedIndexChanged += new EventHandler( ModifiedEvent );
            return cb;
        }

        //---------------------------------------------------------------------
        public void UpdateColors() {
            BelriTia.ColorMgr.UpdateColors( this );
        }
        
        //---------------------------------------------------------------------
        private void ModifiedEvent( Object sender, EventArgs e ) {
            // Shared by the grid's combo boxes and the mask and value text boxes. Any edit there
            // flags the settings as changed.
            SetModified( true );
        }

        // ##################################################
        public ComboBox InitFieldComboBox( int row ) {
            // Tag holds the trigger term number (1 to 6), so the shared handlers can tell which
            // row raised an event. The list starts with only "Unused".
            ComboBox cb = new ComboBox() {
                Text = "",
                Tag = row,
                DropDownHeight = 400
            };

            cb.Items.Clear();
            cb.Items.Add( "Unused" );
            cb.SelectedIndex = 0;
            cb.DropDownStyle = ComboBoxStyle.DropDownList;
            // Both handlers are attached after index 0 is chosen, so building the combo fires
            // neither of them.
            cb.SelectedIndexChanged += new EventHandler( TriggerFieldCombo_SelectedIndexChanged );
            cb.DropDown += new EventHandler( TriggerFieldCombo_DropDown );
            return cb;
        }

        // ##################################################
        public ComboBox InitOffsetComboBox( int row ) {
            // Byte-offset picker for one trigger term, offering offsets 0 through 10, which is 11
            // entries.
            ComboBox cb = new System.Windows.Forms.ComboBox();
            cb.Text = "";
            cb.Tag = row;
            cb.DropDownHeight = 400;
            // This handler is attached before SelectedIndex is set to 0. The change from -1 to 0
            // therefore raises TriggerOffsetCombo_SelectedIndexChanged during construction, unlike
            // the field and operator combos.
            cb.SelectedIndexChanged += new EventHandler( TriggerOffsetCombo_SelectedIndexChanged );
            cb.DropDownStyle = ComboBoxStyle.DropDownList;
            cb.Items.Clear();
            for ( int j = 0; j <= 10; j++ ) {
                cb.Items.Add( j.ToString() );
            }
            cb.SelectedIndex = 0;
            return cb;
        }

        //----------------------
        // InitTriggerGrid
        public void InitTriggerGrid() {

            // headerTop is used as the left edge of column 0, not as a top coordinate.
            int headerTop = 5;
            int gridTop = 320;
            int rowHeight = 24;
            int[] cntrlHeight = new int[] { 24, 24, 24, 24, 24, 24 };
            int[] defColWidth = new int[] { 40, 135, 55, 55, 45, 55 };
            // Controls are a few pixels narrower than their column, which leaves a gap. For
            // example, the field combo is 130 wide inside a 135-wide column.
            int[] valColWidth = new int[] { 40, 130, 50, 50, 40, 50 };
            int[] cntrlLeft = new int[] { 0, 0, 0, 0, 0, 0 };

            // Column lefts are running sums of defColWidth, giving 5, 45, 180, 235, 290 and 335.
            cntrlLeft[0] = headerTop;
            for ( int i = 1; i < 6; i++ ) {
                cntrlLeft[i] = cntrlLeft[i - 1] + defColWidth[i - 1];
            }

            String[] hdrLabels = new String[] { "", "    Field", "ByteOff", "   Mask", "   Op", "   Value" };

            // Row 0 holds the header labels. Rows 1 to 6 hold one trigger term each.
            m_triggerGrid[0] = new Control[6];
            for ( int i = 0; i < 6; i++ ) {
                m_triggerGrid[0][i] = new Label();
                ( m_triggerGrid[0][i] as Label ).Text = hdrLabels[i];
            }

            // Columns in each term row: term label, field combo, byte offset combo, mask text box,
            // operator combo, value text box.
            for ( int row = 1; row < 7; row++ ) {        // terms 1 - 6
                m_triggerGrid[row] = new Control[6];
                int col = 0;

                // term number label:
                m_triggerGrid[row][col] = new Label();
                (m_triggerGrid[row][col] as Label).Text = "Term" + row.ToString();
                col++;

                // field selection combobox:
                m_triggerGrid[row][col] = InitFieldComboBox( row );
                col++;

                // offset selection combobox:
                m_triggerGrid[row][col] = InitOffsetComboBox( row );
                col++;

                // mask value textbox:
                TextBox tb = new TextBox();
                // The mask text box marks the form modified when it loses focus, not on every
                // keystroke.
                m_triggerGrid[row][col] = tb;
                tb.Leave += new EventHandler( ModifiedEvent );
                col++;


                // operator combobox:
                m_triggerGrid[row][col] = InitOpComboBox();
                col++;

                // compare value text box:
                tb = new TextBox();
                // The compare-value text box marks the form modified when it loses focus, in the
                // same way as the mask.
                m_triggerGrid[row][col] = tb;
                tb.Leave += new EventHandler( ModifiedEvent );
                col++;
            }

            //--- set shared attributes ---
            for ( int row = 0; row < 7; row++ ) {
                for ( int col = 0; col < 6; col++ ) {
                    // The Top offsets work out as follows. Term rows move up 5 px and the label
                    // column moves down 4 px. Row 1 gives 320+24-5 = 339 for inputs and 343 for
                    // its label. The header row is 5 px shorter, with a height of 19.
                    int dy = 0;
                    int dHeight = 0;
                    if ( row > 0 ) {
                        dy = 5;
                    }
                    if ( row == 0 ) {
                        dHeight = 5;
                    }
                    if ( col == 0 ) {
                        dy -= 4;
                    }

                    if ( m_triggerGrid[row][col] is Label ) {
                        m_triggerGrid[row][col].TabStop = false;
                    }
                    // Column 0 sits at x = 5 and each following column at the next running sum.
                    m_triggerGrid[row][col].Left = cntrlLeft[col];
                    m_triggerGrid[row][col].Top = gridTop + row * rowHeight - dy;
                    m_triggerGrid[row][col].Height = cntrlHeight[col] - dHeight;
                    m_triggerGrid[row][col].Width = valColWidth[col];
                    if ( m_triggerGrid[row][col] is Label ) {
                        m_triggerGrid[row][col].TabStop = false;
                    }
                }
            }

            // add to form
            for ( int row = 0; row < 7; row++ ) {
                for ( int col = 0; col < 6; col++ ) {
                    // Every grid cell, headers included, is placed on the trigger tab page.
                    TriggerPage.Controls.Add( m_triggerGrid[row][col] );
                }
            }
        }


        //-------------------
        // InitStatusGrid()
        //
        public int InitStatusGrid() {
            // Status grid with 16 rows by 6 columns. Rows come in groups of four for ECC, CRC,
            // burst and trigger. The columns are mode buttons, captions, indicators or counts,
            // hidden clear buttons, value captions and values.
            int[] cntrlLeft = new int[] { 15, 0, 0, 0, 0, 0 };
            int top = 30;
            int rowHeight = 19;

            int[] cntrlWidth = new int[] { 25, 19, 19, 22, 19, 19 };
            int[] hdrWidth = new int[] { 58, 90, 60, 10, 90, 65 };
            int[] valWidth = new int[] { 50, 90, 65, 15, 90, 65 };

            cntrlLeft[0] = 15;
            // Column lefts are running sums of hdrWidth, giving 15, 73, 163, 223, 233 and 323.
            for ( int col = 1; col < 6; col++ ) {
                cntrlLeft[col] = cntrlLeft[col - 1] + hdrWidth[col - 1];
            }

            // ----- indicators -------------
            InitIndicators( cntrlLeft[1], cntrlLeft[2], 320 );
        
            // ----- stat line and clear button pictures -----
            for ( int row = 0; row < 16; row++ ) {

                m_statusGrid[row] = new Control[6];

                int col = 0;
                // Clear button
                m_statusGrid[row][col] = new Button();
                (m_statusGrid[row][col] as Button).Tag = 0;
                // Tag 0 is the default for column-0 buttons with no role. Only rows 0, 2 and 4 are
                // made visible below.
                if ( row == 0 ) {
                    (m_statusGrid[row][col] as Button).Text = "Clear";
                    (m_statusGrid[row][col] as Button).Tag = TAG_CLEAR_ALL_BUTTON;
                    m_toolTip.SetToolTip( m_statusGrid[row][col], "Resets all statistics to zero." );
                }
                else if ( row == 2 ) {
                    (m_statusGrid[row][col] as Button).Tag = TAG_HOLD_BUTTON;
                    // When row 2 is built, row 4 may not exist yet, and InitButtonLabels' null
                    // checks cover that.
                    InitButtonLabels();
                    m_toolTip.SetToolTip( m_statusGrid[row][col], "Suspends/resumes the updating of statistics." );
                }
                else if ( row == 4 ) {
                    (m_statusGrid[row][col] as Button).Tag = TAG_DELTA_COUNT_BUTTON;
                    InitButtonLabels();
                    m_toolTip.SetToolTip( m_statusGrid[row][col], "Selects total count values or only the count values since last update" );
                }
                // Only Clear, Hold/Resume and Totals/Per Iter show. The other column-0 buttons
                // exist but stay hidden.
                m_statusGrid[row][col].Visible = ( row == 0 | row == 2 | row == 4 );
                col++;

                // empty-place holder -- indicator grid
                m_statusGrid[row][col] = new Label();
                (m_statusGrid[row][col] as Label).Text = "";
                col++;
                
                // LP clear button pic or HS clear button
                int[] val = new int[] {
                     TAG_ECC_ERROR_LED, TAG_ECC_STICKY_ERROR_LED, TAG_ECC_ERROR_CNT, 0
                    ,TAG_CRC_ERROR_LED, TAG_CRC_STICKY_ERROR_LED, TAG_CRC_ERROR_CNT, 0
                    ,TAG_BURST_ERROR_LED, TAG_BURST_ERROR_STICKY_LED, TAG_BURST_ERROR_CNT, 0
                    ,TAG_TRIG_LED, TAG_TRIG_STICKY_LED, TAG_TRIG_CNT, 0
                };
                // The live and sticky LED rows get Button controls, which are later disabled and
                // shrunk to 10×10 squares. The count and blank rows get labels.
                if ( row == 0 | row == 1 | row == 4 | row == 5 | row == 8 | row == 9 | row == 12 | row == 13 ) {
                    m_statusGrid[row][col] = new Button();
                } else {
                    m_statusGrid[row][col] = new Label();
                }
                ( m_statusGrid[row][col] ).Text = "";
                ( m_statusGrid[row][col] ).Tag = val[row];

                col++;

                // LP and Short clear button:
                m_statusGrid[row][col] = new Button();
                (m_statusGrid[row][col] as Button).Text = "clear" + row.ToString();
                m_statusGrid[row][col].Visible = false;
                // Hidden clear buttons. Row 1's is tagged for CRC clear and all others for
                // packet-count clear.
                m_statusGrid[row][col].Tag = ( row == 1) ? TAG_CRC_CLEAR_BUTTON : TAG_PKTCNT_CLEAR_BUTTON;
                col++;

                // empty-place holder -- desc text
                m_statusGrid[row][col] = new Label();
                ( m_statusGrid[row][col] as Label ).Text = "";
                col++;

                // result
                val = new int[] {
                     TAG_LP_PKT_CNT, TAG_HS_PKT_CNT, TAG_TOTAL_PKT_CNT, 0 
                    ,TAG_SHORT_PKT_CNT, TAG_LONG_PKT_CNT, 0, 0 
                    ,TAG_ACTIVE_LANE_CNT, TAG_MEAS_HSCLK_FREQ, TAG_BUS_OWNER, 0 
                    ,TAG_BTA_CNT, 0, 0, 0
                };
                // Value labels whose Tag says which statistic they show. Rows with tag 0 stay
                // blank.
                m_statusGrid[row][col] = new Label();
                ( m_statusGrid[row][col] as Label ).Text = "";
                ( m_statusGrid[row][col] as Label ).Tag = val[row];
                col++;
            }

            // Tab order for the visible status buttons continues right after the trigger tree
            // view.
            int statusTabIndex = TriggerTreeView.TabIndex + 1;

            for ( int row = 0; row < 16; row++ ) {
                for ( int col = 0; col < 6; col++ ) {

                    m_statusGrid[row][col].TabStop = false;

                    // Any control whose Tag is at or above TAG_ECC_ERROR_LED is laid out as a
                    // small disabled indicator. This depends on the TAG_ constants for the
                    // clickable buttons being below that value.
                    if ( m_statusGrid[row][col].Tag != null 
                        && (( int )m_statusGrid[row][col].Tag >= TAG_ECC_ERROR_LED ) ) {       // indicator in clear column:

                        int sz = 10;      // indicator size
                        m_statusGrid[row][col].Left = cntrlLeft[col] + 3;
                        // Centres the indicator in its row. For column 2 of row 0 this is 30 + 0 +
                        // 19/2 - 7 = 32.
                        m_statusGrid[row][col].Top = top + row * rowHeight + cntrlWidth[col] / 2 - ( sz - 3 );
                        m_statusGrid[row][col].Height = sz;
                        m_statusGrid[row][col].Width = sz;
                        m_statusGrid[row][col].Enabled = false;
                    } else {
                        m_statusGrid[row][col].Left = cntrlLeft[col];
                        m_statusGrid[row][col].Top = top + row * rowHeight;
                        // cntrlWidth holds each column's row height, and valWidth gives the width.
                        m_statusGrid[row][col].Height = cntrlWidth[col];
                        m_statusGrid[row][col].Width = valWidth[col];
                    }

                    // Only buttons tagged below the indicator range become clickable tab stops.
                    // They all share StatusButton_Click, and their Tag is the only per-button
                    // value set here.
                    if ( ( m_statusGrid[row][col] as Button ) != null && ((int)m_statusGrid[row][col].Tag < TAG_ECC_ERROR_LED ) ) {
                        m_statusGrid[row][col].Font = new System.Drawing.Font( "Microsoft Sans Serif", 10F, FontStyle.Regular, GraphicsUnit.Pixel, 0 );
                        m_statusGrid[row][col].TabStop = true;
                        m_statusGrid[row][col].TabIndex = statusTabIndex++;
                        m_statusGrid[row][col].Click += new System.EventHandler( StatusButton_Click );
                    }
                }
            }

            // labels
            int r = 0;
            // Captions in column 1 follow the same four-row grouping as the indicator tags in
            // column 2.
            m_statusGrid[r++][1].Text = "ECC Error: ";
            m_statusGrid[r++][1].Text = "Sticky ECC Error: ";
            m_statusGrid[r++][1].Text = "ECC Error Cnt: ";
            m_statusGrid[r++][1].Text = " ";

            m_statusGrid[r++][1].Text = "CRC Error:";
            m_statusGrid[r++][1].Text = "Sticky CRC Error:";
            m_statusGrid[r++][1].Text = "CRC Error Cnt:";
            m_statusGrid[r++][1].Text = " ";

            m_statusGrid[r++][1].Text = "Burst Error: ";
            m_statusGrid[r++][1].Text = "Sticky Burst Err: ";
            m_statusGrid[r++][1].Text = "Burst Error Cnt: ";
            m_statusGrid[r++][1].Text = " ";

            m_statusGrid[r++][1].Text = "Trigger: ";
            m_statusGrid[r++][1].Text = "Sticky Trigger: ";
            m_statusGrid[r++][1].Text = "Trigger Cnt: ";
            m_statusGrid[r++][1].Text = " ";

            // count and pending
            r = 0;
            // Captions in column 4 line up with the value labels tagged in column 5.
            m_statusGrid[r++][4].Text = "LP Pkt Cnt:";
            m_statusGrid[r++][4].Text = "HS Pkt Cnt:";
            m_statusGrid[r++][4].Text = "Total Pkt Cnt";
            m_statusGrid[r++][4].Text = "";

            m_statusGrid[r++][4].Text = "Short Pkt Cnt:";
            m_statusGrid[r++][4].Text = "Long Pkt Cnt:";
            m_statusGrid[r++][4].Text = "";
            m_statusGrid[r++][4].Text = "";

            m_statusGrid[r++][4].Text = "HS Active Lanes:";
            m_statusGrid[r++][4].Text = "Meas. HS Clk:";
            m_statusGrid[r++][4].Text = " ";
            m_statusGrid[r++][4].Text = " ";

            m_statusGrid[r++][4].Text = "Processing:";
            m_statusGrid[r++][4].Text = " ";
            m_statusGrid[r++][4].Text = " ";
            m_statusGrid[r++][4].Text = " ";

            //---
            for ( int row = 0; row < 16; row++ ) {
                for ( int col = 0; col < 6; col++ ) {
                    // The whole grid goes into StatusGroupBox, including hidden and blank cells.
                    StatusGroupBox.Controls.Add( m_statusGrid[row][col] );
                }
            }
            return 0;
        }

        //---------------------------------------------------------------------
        public int InitIndicators( int leftHdr, int leftActivity, int top ) {
            // LP Activity
            String ipath = Application.StartupPath + @"/IndicatorLow10x14.png";
            // Four data lanes and the clock lane, in that order across the indicator row.
            String[] laneLabels = new String[] { "Ln0", "Ln1", "Ln2", "Ln3", "Clk" };
            int yoffset = 25;

            // Row captions sit at leftHdr: LP activity on the first indicator row and HS activity
            // 22 px lower.
            Label label = new Label();
            label.Left = leftHdr;
            label.Top = top + yoffset;
            label.Text = "LP Activity";
            label.Width = 70;
            StatusGroupBox.Controls.Add( label );

            label = new Label();
            label.Left = leftHdr;
            label.Top = top + yoffset + 22;
            label.Text = "HS Activity";
            label.Width = 70;
            StatusGroupBox.Controls.Add( label );

            // Lane captions are spaced 28 px apart, which matches the pitch of the indicator pairs
            // below.
            for ( int i = 0; i < 5; i++ ) {
                m_indicatorLabels[i] = new Label();
                m_indicatorLabels[i].Text = laneLabels[i];
                m_indicatorLabels[i].Left = leftActivity + i * 28;
                m_indicatorLabels[i].Top = top;
                m_indicatorLabels[i].Width = 28;
                StatusGroupBox.Controls.Add( m_indicatorLabels[i] );
            }

            // Ten LP indicators, two per lane. Integer i/2 adds a 6 px gap after each pair. With
            // leftActivity 163, the lefts are 163, 174, then 191, 202, giving a 28 px pitch per
            // lane.
            for ( int i = 0; i < 10; i++ ) {
                try {
                    // LP indicators
                    m_LPindicators[i] = new PictureBox();
                    m_LPindicators[i].Width = 11;
                    m_LPindicators[i].Height = 15;
                    m_LPindicators[i].Left = leftActivity + i * 11 + i / 2 * 6;        // create a gap between the data lanes and the clock lane
                    m_LPindicators[i].Top = top + yoffset;
                    // Each picture box loads its own Bitmap from the image next to the executable.
                    Bitmap image = new Bitmap( ipath );
                    m_LPindicators[i].Image = image;
                    StatusGroupBox.Controls.Add( m_LPindicators[i] );

                    // HS indicators
                    if ( i < 5 ) {
                        m_HSindicators[i] = new PictureBox();
                        m_HSindicators[i].Width = 11;
                        m_HSindicators[i].Height = 15;
                        m_HSindicators[i].Left = leftActivity + i * 28;
                        m_HSindicators[i].Top = top + yoffset + 20;
                        image = new Bitmap( ipath );
                        m_HSindicators[i].Image = image;
                        StatusGroupBox.Controls.Add( m_HSindicators[i] );
                    }
                } catch {
                    return -1;
                }
            }

            return 0;
        }

        //---------------------
        // InitializeTreeViews
        public void InitializeTreeViews() {
            // Only the trigger tree view is built here.
            InitializeTreeView( TriggerTreeView );
        }

        public void InitializeTreeView( TreeView tv ) {
            tv.Nodes.Clear();
            // Node indexes are the cmdGroup values used by the command definitions. Index 0 is
            // never added to the tree, so group-0 entries are not shown.
            TreeNode[] tn = new TreeNode[12];

            for ( int i = 0; i < tn.Length; i++ ) {
                tn[i] = new TreeNode();
            }
            tn[1].Text = "Custom Commands";
            tn[2].Text = "Read Response Commands";
            tn[3].Text = "Generic Commands";
            tn[4].Text = "DCS Write Commands";
            tn[5].Text = "DCS Read Commands";
            tn[6].Text = "Packed Pixel Stream Commands";
            tn[7].Text = "Generic Commands";
            tn[8].Text = "YUV Commands";
            tn[9].Text = "RGB Commands";
            tn[10].Text = "Raw Commands";
            tn[11].Text = "User Commands";    // CSI only

            // populate with predefined entries
            List<CmdDef> cmdList = null;
            // The command set comes from the CSI list when G.m_isCSI is set, and from the DSI list
            // otherwise.
            if ( G.m_isCSI) {
                cmdList = CmdDefs.m_CSICmdDefList;
            } else {
                cmdList = CmdDefs.m_DSICmdDefList;
            }
            foreach ( CmdDef cd in cmdList ) {
                // Each cmdGroup must be between 0 and 11, or the index into tn throws. Entries in
                // groups that the chosen protocol does not add below are built but not shown.
                tn[cd.cmdGroup].Nodes.Add( cd.name );
            }

            if (G.m_isDSI) {
                // The DCS command list is added only when G.m_isDSI is set.
                foreach ( DCSCmdDef cd in CmdDefs.m_DCSAllCmdsList ) {
                    tn[cd.cmdGroup].Nodes.Add( cd.name );
                }
            }

            // add the user-defined entries
            m_customShortPktDict.Clear();
            // Dictionaries are rebuilt along with the tree. Node text is the key, so a checked
            // node's text maps back to its data type or lookup index.
            m_customLongPktDict.Clear();
            m_customLkupInxDict.Clear();
            for ( int i = 0; i < m_customShortDataTypes.Length; i++ ) {
                int dt = m_customShortDataTypes[i];
                string nodeName = "Custom Short Pkt: DataType = " + dt.ToString( "X2" ) + "h";
                m_customShortPktDict[nodeName] = dt;
                // The lookup index is a flag OR'd with the data type. A repeated data type
                // overwrites the dictionary entry but still adds a second node.
                m_customLkupInxDict[nodeName] = NORMAL_HOST_FLAG_SEL | dt;
                tn[1].Nodes.Add( nodeName );
            }
            for ( int i = 0; i < m_customLongDataTypes.Length; i++ ) {
                int dt = m_customLongDataTypes[i];
                string nodeName = "Custom Long Pkt: DataType = " + dt.ToString( "X2" ) + "h";
                m_customLkupInxDict[nodeName] = NORMAL_HOST_FLAG_SEL | dt;
                m_customLongPktDict[nodeName] = dt;
                tn[1].Nodes.Add( nodeName );
            }
            for ( int i = 0; i < m_customShortDCSCmds.Length; i++ ) {
                string nodeName = "Custom Short DCS Pkt: DCS Cmd = " + m_customShortDCSCmds[i].ToString( "X2" ) + "h";
                // Shift binds tighter than |, so the DCS command goes into the second byte. For
                // example, command 29h gives DCS_SHORT_FLAG_SEL | 2900h.
                m_customLkupInxDict[nodeName] = DCS_SHORT_FLAG_SEL | m_customShortDCSCmds[i] << 8;
                tn[1].Nodes.Add( nodeName );
            }
            for ( int i = 0; i < m_customLongDCSCmds.Length; i++ ) {
                string nodeName = "Custom Long DCS Pkt: DCS Cmd = " + m_customLongDCSCmds[i].ToString( "X2" ) + "h";
                // Long DCS commands use the same layout with DCS_LONG_FLAG_SEL. Custom DCS entries
                // go only into the lookup dictionary, not the packet dictionaries.
                m_customLkupInxDict[nodeName] = DCS_LONG_FLAG_SEL | m_customLongDCSCmds[i] << 8;
                tn[1].Nodes.Add( nodeName );
            }

            // add branches in order of CSI- or DSI-appropriate
            if (G.m_isCSI) {
                // CSI shows groups 7 to 11 and DSI shows groups 2 to 6. The custom group 1 comes
                // last in both.
                tv.Nodes.Add( tn[7] );
                tv.Nodes.Add( tn[8] );
                tv.Nodes.Add( tn[9] );
                tv.Nodes.Add( tn[10] );
                tv.Nodes.Add( tn[11] );
                tv.Nodes.Add( tn[1] );
            } else {
                tv.Nodes.Add( tn[3] );
                tv.Nodes.Add( tn[4] );
                tv.Nodes.Add( tn[5] );
                tv.Nodes.Add( tn[2] );
                tv.Nodes.Add( tn[6] );
                tv.Nodes.Add( tn[1] );
            }
        }

        /// <summary>
        /// Collects the text of second-level nodes only. Branch names and anything deeper are
        /// skipped.
        /// </summary>
        public string[] GetAllNodes( TreeView tv ) {
            List<string> nodeList = new List<string>();
            for ( int node = 0; node < tv.Nodes.Count; node++ ) {
                TreeNode tn = tv.Nodes[node];
                for ( int subNode = 0; subNode < tn.Nodes.Count; subNode++ ) {
                    nodeList.Add( tn.Nodes[subNode].Text );
                }
            }
            return nodeList.ToArray();
        }

        /// <summary>
        /// Same walk as GetAllNodes, keeping only checked leaves. The result is what
        /// GetTriggerTreeViewData stores.
        /// </summary>
        public string[] GetCheckedNodes( TreeView tv ) {
            List<string> nodeList = new List<string>();
            for ( int node = 0; node < tv.Nodes.Count; node++ ) {
                TreeNode tn = tv.Nodes[node];
                for ( int subNode = 0; subNode < tn.Nodes.Count; subNode++ ) {
                    if ( tn.Nodes[subNode].Checked ) {
                        nodeList.Add( tn.Nodes[subNode].Text );
                    }
                }
            }
            return nodeList.ToArray();
        }

        //-----------------------
        // UpdateTreeView
        public void UpdateTreeViews() {
            // Suppresses event handling while check marks are set from code. The previous value is
            // restored rather than false, so a caller that was already suppressing events stays
            // suppressed.
            bool saveIgnore = m_ignoreEvent;
            m_ignoreEvent = true;
            // The packet tree is usable only for trigger type 1.
            bool treeViewEn = ( m_trigType == 1 );
            for ( int node = 0; node < TriggerTreeView.Nodes.Count; node++ ) {
                TreeNode tn = TriggerTreeView.Nodes[node];
                for ( int subNode = 0; subNode < tn.Nodes.Count; subNode++ ) {
                    string dt = tn.Nodes[subNode].Text;
                    // Matching is by node text. For other trigger types every node is unchecked,
                    // while m_triggerSelected itself is left intact.
                    tn.Nodes[subNode].Checked = m_triggerSelected.Contains( dt ) & treeViewEn;
                }
            }

            UpdateTreeViewParents( TriggerTreeView );

            TriggerTreeView.SelectedNode = null;
            TriggerTreeView.CollapseAll();
            // Disabling the tree also makes GetTriggerTreeViewData skip its read, so the saved
            // selection survives a switch away from trigger type 1 and back.
            TriggerTreeView.Enabled = treeViewEn;
            SetAllTriggerPktsButton.Enabled = treeViewEn;
            ClearAllTriggerPktsButton.Enabled = treeViewEn;
            TriggerCollapseButton.Enabled = treeViewEn;
            TriggerExpandButton.Enabled = treeViewEn;
            m_ignoreEvent = saveIgnore;
        }

        //-----------------------
        // GetTriggerTreeViewData
        public void GetTriggerTreeViewData() {
            // When the tree is disabled its check marks are all cleared, so reading them would
            // wipe m_triggerSelected.
            if ( !TriggerTreeView.Enabled ) return;

            string[] allNodes = GetCheckedNodes( TriggerTreeView );
            // Replaces the selection with the text of every checked leaf node.
            m_triggerSelected = allNodes.ToList();
        }

        private void TriggerTreeView_AfterSelect( object sender, TreeViewEventArgs e ) {
            // Selecting a node toggles its check box, so clicking a node's text works like
            // clicking the box.
            e.Node.Checked = !e.Node.Checked;       // toggle checked state
        }
    }
}
