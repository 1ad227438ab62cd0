/*
 * Converts lane delays in seconds to 10-bit delay settings through per-lane calibration limits and
 * writes them, or the clock delay, to registers on m_comm under a lock. The rest drives a link
 * simulator by writing four-word records with m_comm.SetWData(64, 1, ...), where word 2 holds a
 * 2-bit line-state field per lane at bit 16 + 2 * lane. Low-power and escape traffic is written
 * record by record on lane 0. High-speed packets are first built in the five m_simBitPack streams:
 * SimNewHS, SimAddHSZero, a sync call, SimAddPkt and SimAddHSTrail fill them in that order, and
 * SimSendHSBurst packs them into records. SimInit must run first, since it sets m_simLaneCnt,
 * which every builder uses to tell active lanes from idle ones.
 */
using System;
using System.ComponentModel;
using System.Windows.Forms;
using System.Runtime.Remoting;
using CyUSB;
using BelriTia;
using DPhyDecoderHSCtlRPC;

namespace DPhyDecoderHS
{
    public partial class DPhyDecoderHSCtlForm : System.Windows.Forms.Form
    {
        /// <summary>
        /// Count of lanes that carry packet data in the simulator, set by SimInit; streams at or
        /// above this index get idle fill (1 bits or 0xff bytes).
        /// </summary>
        public int m_simLaneCnt;
        /// <summary>
        /// Stream that gets the next packet byte in SimAddPkt, which deals bytes round robin;
        /// SimNewHS resets it to 0, and SimAddHSTrail uses a nonzero value to pad the streams that
        /// are one byte short.
        /// </summary>
        public int m_simLaneInx;

        private RPCServer m_RPCServer;
        private int m_RPCPort;
        private bool m_RPCEnable;
        private bool m_RPCInProgress;

        /// <summary>
        /// Argument-shape codes; NO_ARGS is -1 and the others run from 0 to 7 without gaps.
        /// </summary>
        public const int NO_ARGS = -1;
        public const int DUAL_INT_FLOAT = 0;
        public const int SINGLE_FLOAT = 1;
        public const int SINGLE_BOOL = 2;
        public const int SINGLE_INT = 3;
        public const int SINGLE_STRING = 4;
        public const int SINGLE_BYTE_ARRAY = 5;
        public const int SINGLE_INT_ARRAY = 6;
        public const int DUAL_INT_BOOL = 7;

        public const int SETTINGS_FILE_VERSION = 1;

        /// <summary>
        /// The button tags (2 to 7), counter tags (10 to 23) and LED tags (100 to 107) use separate
        /// numeric ranges, so no two tags share a value.
        /// </summary>
        public const int TAG_CLEAR_ALL_BUTTON = 2;
        public const int TAG_CRC_CLEAR_BUTTON = 3;
        public const int TAG_TRIG_CLEAR_BUTTON = 4;
        public const int TAG_PKTCNT_CLEAR_BUTTON = 5;
        public const int TAG_HOLD_BUTTON = 6;
        public const int TAG_DELTA_COUNT_BUTTON = 7;

        public const int TAG_ECC_ERROR_CNT = 10;
        public const int TAG_CRC_ERROR_CNT = 11;
        public const int TAG_TRIG_CNT = 12;
        public const int TAG_ACTIVE_LANE_CNT = 13;
        public const int TAG_MEAS_HSCLK_FREQ = 14;
        public const int TAG_SHORT_PKT_CNT = 15;
        public const int TAG_LONG_PKT_CNT = 16;
        public const int TAG_BURST_ERROR_CNT = 18;
        public const int TAG_LP_PKT_CNT = 19;
        public const int TAG_HS_PKT_CNT = 20;
        public const int TAG_TOTAL_PKT_CNT = 21;
        public const int TAG_BUS_OWNER = 22;
        public const int TAG_BTA_CNT = 23;

        public const int TAG_ECC_ERROR_LED = 100;
        public const int TAG_ECC_STICKY_ERROR_LED = 101;
        public const int TAG_CRC_ERROR_LED = 102;
        public const int TAG_CRC_STICKY_ERROR_LED = 103;
        public const int TAG_TRIG_LED = 104;
        public const int TAG_TRIG_STICKY_LED = 105;
        public const int TAG_BURST_ERROR_LED = 106;
        public const int TAG_BURST_ERROR_STICKY_LED = 107;

        public const int OP_EQ = 0;
        public const int OP_NEQ = 1;
        public const int OP_LT = 2;
        public const int OP_LTE = 3;
        public const int OP_GT = 4;
        public const int OP_GTE = 5;

        public const int MAX_BYTE_OFFSET = 10;
        /// <summary>
        /// Each selector is a single bit, 16 to 19, above the low 16 bits, so they can be ORed
        /// together and with a value below 0x10000 without overlap.
        /// </summary>
        public const int NORMAL_HOST_FLAG_SEL = 0x10000;
        public const int PERIPHERAL_HOST_FLAG_SEL = 0x20000;
        public const int DCS_SHORT_FLAG_SEL = 0x40000;
        public const int DCS_LONG_FLAG_SEL = 0x80000;

        public bool m_enableStatusUpdate;

        public bool m_deltaCnts;
        public int m_commStatusErrCnt;
        public int m_activeLaneCnt;
        public bool m_ulpsState;
        public int m_ulpsStates;
        public int m_eclResetState;
        public double m_measHSBitRate;
        public UInt32 m_trigCnt;
        public UInt32 m_shortPktCnt;
        public UInt32 m_longPktCnt;
        public UInt32 m_LPPktCnt;
        public UInt32 m_HSPktCnt;
        public UInt32 m_ECCErrorCnt;
        public UInt32 m_CRCErrorCnt;
        public UInt32 m_burstErrorCnt;
        public UInt32 m_BTACnt;
        public bool m_trigSticky;
        public bool m_ECCError;
        public bool m_ECCStickyError;
        public bool m_CRCError;
        public bool m_CRCStickyError;
        public bool m_burstError;
        public bool m_burstStickyError;

        public int m_activity;

        public int m_saveTrigCntInx;

        public bool m_modified;
        public bool m_suspendSendForRPC;
        public bool m_sending;
        public double m_deltaTimeoutPeriod;
	    public int m_hsRespSupport;

	    public int m_txMsgLPStateCnt;

	    public bool m_forceTermEnable;
        public int m_forceTermMask;
        public int m_forceTermSenseMask;

        public bool m_recvMode;
        public bool m_txEnable;
        public bool m_disableSyncDet;
        public bool m_dsi2Scrambling;
        public bool m_csi2Scrambling;
        public bool m_fwSupportsScrambling;

        public int m_clockAdjust;
        public int m_curDlySet;
        public int m_quadDlySet;
        public bool m_dlyBypass;
        public int m_crudeDly;

        private RadioButton[] m_recvRadioList;

        public bool m_initialized;
        public bool m_errorConnection;
        public bool m_settingControlData;
        public bool m_ignoreEvent;

        public StandardChangedHandler m_standardChangedHandler;

        public int m_serNum;
        public PELNOFENComm m_comm;

        public const int GRIDW = 6;
        public const int GRIDH = 16;
        public const int TGRIDW = 6;
        public const int TGRIDH = 7;

        private IContainer components;
        private VScrollBar vScrollBar1;
        private CheckBox cursor1Check;
        private CheckBox cursor2Check;
        private Label label3;
        private CheckBox EscapeModeCheckBox;
        private ComboBox MIPIStandardComboBox;
        private Label label2;
        private Button ClearAllTriggerPktsButton;
        private Button SetAllTriggerPktsButton;
        private Label label4;
        private ComboBox TriggerTypeCombo;
        private GroupBox StatusGroupBox;
        private Label label9;
        private TextBox TriggerEqTextBox;
        private Button DefaultTriggerButton;
        private Button SendButton;
        private Label label5;
        private ComboBox IdleTimeoutComboBox;
        private Label label7;
        private ComboBox LaneCntComboBox;
        private TextBox HSBitRateTextBox;
        private Label label1;
        private CustomTabControl TabCtl;
        private GroupBox ConfigGroupBox;
        private Label ModifiedLabel;
        private CheckBox AutoHSFreqCheckBox;
        private Label label6;
        private NumericUpDown HSClockAdjustUpDown;
        private TreeView TriggerTreeView;
        private Button TriggerExpandButton;
        private Button TriggerCollapseButton;
        private Button CalDlyButton;
        private Button TrigShowDisasmButton;
        private Button CalConfigButton;
        private CheckBox DisableSyncDetCheckBox;
        private CheckBox ReceiveModeCheckBox;
        private Label label10;
        private Label label8;
        private Panel panel6;
        private RadioButton radioButton15;
        private RadioButton radioButton14;
        private RadioButton radioButton13;
        private Panel panel5;
        private RadioButton radioButton12;
        private RadioButton radioButton11;
        private RadioButton radioButton10;
        private Panel panel4;
        private RadioButton radioButton9;
        private RadioButton radioButton8;
        private RadioButton radioButton7;
        private Panel panel3;
        private RadioButton radioButton6;
        private RadioButton radioButton5;
        private RadioButton radioButton4;
        private Panel panel2;
        private RadioButton radioButton3;
        private RadioButton radioButton2;
        private RadioButton radioButton1;
        private ComboBox LaneMapCombo;
        private Label label11;
        private Label label19;
        private CheckBox AutoLPDTCheckBox;
        private TextBox ResponseMsgTextBox;
        private Label label18;
        private CheckBox CustomTerminationCheckBox;
        private GroupBox groupBox1;
        private Label label12;
        private Label label17;
        private Label label16;
        private Label label15;
        private Label label14;
        private Label label13;
        private Label label20;
        private NumericUpDown LPStatePeriodUpDown;
        private CheckBox TrigOutOnCaptureOnlyCheckBox;
        private Button HSClkResetButton;
        private CheckBox DSI2ScramblingCB;
        private CheckBox CSI2ScramblingCB;
        private ComboBox HSRespSupportComboBox;
        private Label label21;

        public const int STATE_TRIGGERED = 1;
        public const int STATE_UPLOADING = 2;

        public int m_startDDRAddr;
        public int m_endDDRAddr;
        public int m_traceTrigOff;
        public int m_prefillByteCnt;
        public long m_trigOutTime;
        /// <summary>
        /// Equals 2^31; as a double, ratios taken against it keep their fraction instead of
        /// truncating.
        /// </summary>
        public const double MEM_DEPTH = 2147483648.0;
        public int m_uploadPct;
        public int m_capturePct;
        public bool m_calibrating;
        public bool m_capturing;
        public bool m_uploading;
        public bool m_triggered;
        public bool m_scanning;
        public int m_uploadState;
        public bool m_abort;
        public ThreadIF m_threadIF;
        public NotifyStatusCallBack m_notifyStatus;
        public Util.CallbackIRetI m_notifyState;

        /// <summary>
        /// Accepts lanes 0 to 3 only. The seconds value is mapped to a 0 to 1023 setting first; any
        /// negative mapping result is handed back unchanged as the status, and only a valid setting
        /// reaches the register write.
        /// </summary>
        public int SetLaneDelay(int lane, double dly)
        {
            if (lane < 0 || lane > 3)
                return BelriTia.StatusConstants.PELNOFEN_ERROR_ILLEGAL_PARAMETER;
            int dlySetting = MapLaneDelayToDelaySetting(lane, dly);

            if (dlySetting < 0)
                return dlySetting;
            return WriteLaneDelaySetting(lane, dlySetting);
        }
        /// <summary>
        /// Linear interpolation between the lane's calibrated minimum and maximum delays in
        /// picoseconds. Example with min 0 ps and max 1000 ps: dly 250e-12 becomes 250 ps, frac
        /// 0.25, and 1023 * 0.25 = 255.75, which truncates to 255.
        /// </summary>
        public int MapLaneDelayToDelaySetting(int lane, double dly)
        {
            if (lane < 0 || lane > 3)
                return StatusConstants.PELNOFEN_ERROR_ILLEGAL_PARAMETER;

            // Without valid calibration data the min and max tables cannot be used, so the status
            // is returned in place of a setting.
            if (m_calData.CheckValid() < 0)
                return StatusConstants.CALIBRATION_NOT_AVAIL;

            // convert to delay setting
            double frac = ((int)(dly * 1e12 + 0.5) - m_calData.minDlyInPs[lane]) / (double)(m_calData.maxDlyInPs[lane] - m_calData.minDlyInPs[lane]);
            // The cast truncates toward zero, so a frac just below 0 (down to about -0.00097)
            // still gives 0. Delays further outside the calibrated range give a value beyond 0 to
            // 1023 and are refused.
            int dlySetting = (int)(1023 * frac);
            if (dlySetting < 0 || dlySetting > 1023)
                return BelriTia.StatusConstants.PELNOFEN_ERROR_ILLEGAL_PARAMETER;
            return dlySetting;
        }
        /// <summary>
        /// Inverse of MapLaneDelayToDelaySetting, returning seconds truncated to whole picoseconds.
        /// With min 0 and max 1000, setting 255 gives 249.27 ps, then 249e-12, so a round trip from
        /// 250 ps comes back 1 ps low. On a bad lane or missing calibration, the status constant is
        /// returned as a double in place of a delay.
        /// </summary>
        public double MapDelaySettingToLaneDelay(int lane, int dlySetting)
        {
            if (lane < 0 || lane > 3)
                return StatusConstants.PELNOFEN_ERROR_ILLEGAL_PARAMETER;

            if (m_calData.CheckValid() < 0)
                return StatusConstants.CALIBRATION_NOT_AVAIL;

            double frac = dlySetting / 1023.0;
            int dlyInPs = (int)(m_calData.minDlyInPs[lane] + frac * (m_calData.maxDlyInPs[lane] - m_calData.minDlyInPs[lane]));
            return dlyInPs * 1e-12;
        }

        /// <summary>
        /// Takes channels 0 to 4. It returns the first negative status from the three register
        /// calls, or 0; a failure after the first call leaves the earlier writes in place.
        /// </summary>
        public int WriteLaneDelaySetting(int chan, int dlySetting)
        {
            if (dlySetting < 0 || dlySetting > 1023)
                return StatusConstants.PELNOFEN_ERROR_ILLEGAL_PARAMETER;
            if (chan < 0 || chan > 4)
                return StatusConstants.PELNOFEN_ERROR_ILLEGAL_PARAMETER;
            int status;

            // The three register writes must not interleave with other users of m_comm. The value
            // goes into register 40 first, then the channel is selected in register 63, and the
            // toggle of its write bit (bit 3) comes last, so that the write acts on the value and
            // channel already in place.
            lock (m_comm)
            {
                status = m_comm.SetReg(FPGA.WDATA_INX, dlySetting);
                // Returning from inside the lock still releases it.
                if (status < 0)
                    return status;
                status = m_comm.SetReg(FPGA.DATA_DLY_CTL_INX, (uint)chan);
                if (status < 0)
                    return status;
                status = m_comm.ToggleReg(FPGA.DATA_DLY_CTL_INX, FPGA.DATA_DLY_WRITE);
                if (status < 0)
                    return status;
            }
            return 0;
        }

        /// <summary>
        /// SetRegField gets register 58, start 0 and width 10, which matches the 0 to 1023 range
        /// checked here; the lock keeps the write from interleaving with other users of m_comm.
        /// </summary>
        public int WriteClockDelaySetting(int dlySetting)
        {
            if (dlySetting < 0 || dlySetting > 1023)
                return StatusConstants.PELNOFEN_ERROR_ILLEGAL_PARAMETER;

            int status;

            lock (m_comm)
            {
                status = m_comm.SetRegField(58, dlySetting, 0, 10);
            }
            return status;
        }

        /// <summary>
        /// Stores both arguments in fields, then sets or clears bit 0x10000 of register 51 for
        /// bypass and writes the 2-bit crude value at bit 11 of register 58, both under a single
        /// lock. The returned status is that of the register 58 write.
        /// </summary>
        public int WriteClockDelayMode(bool dlyBypass, int crudeDly)
        {
            m_dlyBypass = dlyBypass;

            // Requests 0 and 1 pass through, 2 is stored as 3, and every other value, including 3
            // or a negative, is stored as 2.
            if (crudeDly == 0)
                m_crudeDly = 0;
            else if (crudeDly == 1)
                m_crudeDly = 1;
            else if (crudeDly == 2)
                m_crudeDly = 3;
            else
                m_crudeDly = 2;

            int status;

            lock (m_comm)
            {
                status = m_comm.SetOrClearRegField(51, 0x10000, m_dlyBypass);
                status = m_comm.SetRegField(58, m_crudeDly, 11, 2);
            }
            return status;
        }

        /// <summary>
        /// Writes one record with words 0 and 1 all ones and word 2 set to 0xffff00ff, sets
        /// register 64 to 2, and toggles bit 0x40000 of register 51. It then stores the lane count
        /// and starts empty bit streams.
        /// </summary>
        public void SimInit(int laneCnt)
        {
            uint[] info = new uint[4];

            info[0] = 0xffffffff;
            info[1] = 0xffffffff;
            info[2] = 0x000000ff | 0xffff0000;
            m_comm.SetWData(64, 1, info);
            m_comm.SetReg(64, 2);
            m_comm.ToggleReg(51, 0x40000);
            m_simLaneCnt = laneCnt;
            SimNewHS();
        }
        /// <summary>
        /// Replaces all five streams (indices 0 to 4) with new BitPack objects initialised with
        /// 1000 and true, and restarts the round-robin byte dealing at stream 0.
        /// </summary>
        public void SimNewHS()
        {
            m_simLaneInx = 0;
            for (int i = 0; i < 5; i++)
            {
                m_simBitPack[i] = new BitPack();
                m_simBitPack[i].Init(1000, true);
            }
        }
        /// <summary>
        /// Active streams get bitCnt zero bits and idle streams get bitCnt one bits, so every
        /// stream grows by the same length.
        /// </summary>
        public int SimAddHSZero(int bitCnt)
        {
            for (int i = 0; i < 5; i++)
            {
                int hsBit = (i < m_simLaneCnt) ? 0 : 1;
                m_simBitPack[i].ReplAddBit(hsBit, bitCnt);
            }
            return BelriTia.StatusConstants.NO_ERROR;
        }
        /// <summary>
        /// Each active stream gets a byte one greater than its current byte position, so position 3
        /// gives 0x04, and position 255 wraps to 0x00 through the byte cast; idle streams get 0xff.
        /// </summary>
        public int SimAddSkewCalByte()
        {
            for (int i = 0; i < 5; i++)
            {
                int bytePos = m_simBitPack[i].GetBytePos();
                int expBytePat = (i < m_simLaneCnt) ? bytePos+1 : 0xff;
                m_simBitPack[i].AddDataByte((byte)expBytePat);
            }
            return BelriTia.StatusConstants.NO_ERROR;
        }
        /// <summary>
        /// Two 0xff bytes go to all five streams, whatever the lane count.
        /// </summary>
        public int SimAddSkewCalSync()
        {
            for (int i = 0; i < 5; i++)
            {
                m_simBitPack[i].AddDataByte(0xff);
                m_simBitPack[i].AddDataByte(0xff);
            }
            return BelriTia.StatusConstants.NO_ERROR;
        }
        /// <summary>
        /// Active streams get 0xb8 and idle ones 0xff. A set bit i in errMask puts 0xb9 on stream i
        /// even if that lane is idle; errMask 0x2 changes only stream 1.
        /// </summary>
        public int SimAddHSSync(int errMask)
        {
            for (int i = 0; i < 5; i++)
            {
                int expBytePat = (i < m_simLaneCnt) ? 0xb8 : 0xff;
                if ((errMask & (1 << i)) != 0)
                    expBytePat = 0xb9;
                m_simBitPack[i].AddDataByte((byte)expBytePat);
            }
            return BelriTia.StatusConstants.NO_ERROR;
        }

        /// <summary>
        /// Streams 0 to 3 continue with their last bit, inverted on active lanes, and stream 4
        /// always uses 1. If the packet ended partway through a round, streams from m_simLaneInx
        /// upward get 8 extra bits to match the byte the lower streams already hold. Example: 10
        /// bytes on 3 lanes give stream 0 four bytes and streams 1 to 4 three each, with
        /// m_simLaneInx 1, so streams 1 to 4 are padded. All streams then get bitCnt + 8 bits and
        /// are aligned.
        /// </summary>
        public int SimAddHSTrail(int bitCnt)
        {
            int[] hsBit = new int[5];

            hsBit[4] = 1;
            for (int i = 0; i < 4; i++)
            {
                hsBit[i] = m_simBitPack[i].PrevBit();
                if (i < m_simLaneCnt)
                    hsBit[i] = 1 - hsBit[i];
            }
            if (m_simLaneInx > 0)
            {
                for (int i = m_simLaneInx; i < 5; i++)
                {
                    m_simBitPack[i].ReplAddBit(hsBit[i], 8);
                }
            }
            for (int i = 0; i < 5; i++)
            {
                m_simBitPack[i].ReplAddBit(hsBit[i], bitCnt+8);
                m_simBitPack[i].Align();
            }
            return BelriTia.StatusConstants.NO_ERROR;
        }
        /// <summary>
        /// Layout: byte 0 header, bytes 1 and 2 word count low byte first, byte 3 ECC over the
        /// header, payload from byte 4, and the last two bytes CRC low byte first. The caller's
        /// array is changed in place. Bytes are dealt round robin over active streams, and after
        /// each full round every idle stream gets 0xff, keeping all streams equal in length.
        /// </summary>
        public int SimAddPkt(bool setECC, bool setWC, bool setCRC, params byte[] pkt)
        {
            // The payload length excludes the four header bytes and the two CRC bytes: a 10-byte
            // array gives 4. For a 4-byte short packet it is -2, which the length guards below
            // keep out of bytes 1 and 2 and out of the CRC.
            int datLen = pkt.Length-6;

            if (setWC && pkt.Length >= 6)
            {
                pkt[1] = (byte)(datLen & 0xff);
                pkt[2] = (byte)((datLen >> 8) & 0xff);
            }

            if (setECC)
            {
                int ecc = MIPISupport.ComputeECC(pkt, 0);
                pkt[3] = (byte)ecc;
            }
            if (setCRC && pkt.Length >= 6)
            {
                int crcPat = MIPISupport.ComputeCRC(pkt, 4, datLen);
                pkt[pkt.Length - 2] = (byte)(crcPat & 0xff);
                pkt[pkt.Length - 1] = (byte)((crcPat >> 8) & 0xff);
            }
            for (int i = 0; i < pkt.Length; i++)
            {
                int value = pkt[i];
                // Example with two active lanes and a 4-byte packet: stream 0 gets bytes 0 and 2,
                // stream 1 gets bytes 1 and 3, and streams 2 to 4 each get two 0xff bytes.
                m_simBitPack[m_simLaneInx].AddDataByte((byte)value);
                if (++m_simLaneInx == m_simLaneCnt)
                {
                    for (int j = m_simLaneCnt; j < 5; j++)
                        m_simBitPack[j].AddDataByte(0xff);
                    m_simLaneInx = 0;
                }
            }
            return BelriTia.StatusConstants.NO_ERROR;
        }

        /// <summary>
        /// Lane 0 states, each held for recCnt records: 3, mark 2, mark 2, 0, 2, 3; each mark
        /// itself adds its symbol and then state 0.
        /// </summary>
        public int SimSendBTA(int recCnt)
        {
            SimSendLane0LP(recCnt, 0x3);
            SimSendLane0Mark(recCnt, 0x2);
            SimSendLane0Mark(recCnt, 0x2);
            SimSendLane0LP(recCnt, 0x0);
            SimSendLane0LP(recCnt, 0x2);
            SimSendLane0LP(recCnt, 0x3);
            return BelriTia.StatusConstants.NO_ERROR;
        }


        /// <summary>
        /// Every record sets all four lanes' 2-bit fields in word 2. The first puts them all at 3.
        /// The next sets active lanes to 1 and idle lanes to 3, then three records set active lanes
        /// to 0 and idle lanes to 3. With two lanes these are 0x00f50000 and 0x00f00000.
        /// </summary>
        public int SimSendSOT()
        {
            uint[] buf = new uint[4] { 0xffffffff, 0xffffffff, 0x00000000, 0x00000000 };

            // buf[2] starts at 0, so this only sets bits 16 to 23, putting every lane field at 3.
            buf[2] = (buf[2] & ~0x00ff0000u) | 0x00ff0000;
            m_comm.SetWData(64, 1, buf);
            buf[2] &= ~0x00ff0000u;
            for (int i = 0; i < 4; i++)
            {
                if (i < m_simLaneCnt)
                    buf[2] |= 0x1u << (16 + 2 * i);
                else
                    buf[2] |= 0x3u << (16 + 2 * i);
            }
            m_comm.SetWData(64, 1, buf);
            buf[2] &= ~0x00ff0000u;
            for (int i = 0; i < 4; i++)
            {
                if (i < m_simLaneCnt)
                    buf[2] |= 0x0u << (16 + 2 * i);
                else
                    buf[2] |= 0x3u << (16 + 2 * i);
            }
            m_comm.SetWData(64, 1, buf);
            m_comm.SetWData(64, 1, buf);
            m_comm.SetWData(64, 1, buf);
            // Words 0 and 1 use the layout of SimSendHSBurst, with 16 bits per lane from bit 0.
            // Halves for lanes at or beyond the count are all ones; one lane gives 0xffff0000 in
            // word 0 and all ones in word 1. Any count other than 1, 2 or 3 takes the all-zero
            // case.
            if (m_simLaneCnt == 1)
                buf = new uint[4] { 0xffff0000, 0xffffffff, 0x00000000, 0x00000000 };
            else if (m_simLaneCnt == 2)
                buf = new uint[4] { 0x00000000, 0xffffffff, 0x00000000, 0x00000000 };
            else if (m_simLaneCnt == 3)
                buf = new uint[4] { 0x00000000, 0xffff0000, 0x00000000, 0x00000000 };
            else  // 4
                buf = new uint[4] { 0x00000000, 0x00000000, 0x00000000, 0x00000000 };
            // All lane fields at 3, plus bit 26.
            buf[2] = (buf[2] & ~0x00ff0000u) | 0x04ff0000;
            m_comm.SetWData(64, 1, buf);
            return BelriTia.StatusConstants.NO_ERROR;
        }

        /// <summary>
        /// Writes recCnt identical records, none if recCnt is 0 or less, with words 0 and 1 all
        /// ones and every lane field at 3 except lane 0's, which takes LPState; state 2 gives word
        /// 2 = 0x00fe0000.
        /// </summary>
        public int SimSendLane0LP(int recCnt, int LPState)
        {
            uint[] buf = new uint[4] { 0xffffffff, 0xffffffff, 0x00ff0000, 0x00000000 };
            buf[2] = (buf[2] & ~0x00030000u) | (uint)(LPState << 16);
            for (int i = 0; i < recCnt; i++)
            {
                m_comm.SetWData(64, 1, buf);
            }
            return BelriTia.StatusConstants.NO_ERROR;
        }

        public int SimSendLane0Mark(int recCnt, int markSym)
        {
            // mark sym
            // LP-00
            SimSendLane0LP(recCnt, markSym);
            SimSendLane0LP(recCnt, 0);
            return BelriTia.StatusConstants.NO_ERROR;
        }

        /// <summary>
        /// Bits go out least significant first, eight marks per byte: a 1 becomes mark 2 and a 0
        /// mark 1. 0x05 sends 2, 1, 2, 1, 1, 1, 1, 1, and each byte costs 16 * recCnt records.
        /// </summary>
        public int SimSendEscData(int recCnt, params byte[] burstData)
        {
            for (int i = 0; i < burstData.Length; i++)
            {
                int dat = burstData[i];
                for (int j = 0; j < 8; j++)
                {
                    SimSendLane0Mark(recCnt, dat.IsBitSet(0) ? 0x2 : 0x1);
                    dat >>= 1;
                }
            }
            return BelriTia.StatusConstants.NO_ERROR;
        }

        /// <summary>
        /// Entry is state 3, mark 2, mark 1; then the command byte and any data bytes go out
        /// through SimSendEscData, and the burst closes with states 2 and 3. An empty burstData
        /// sends the command only.
        /// </summary>
        public int SimSendEscBurst(int recCnt, int escCmd, params byte[] burstData)
        {
            SimSendLane0LP(recCnt, 0x3);
            SimSendLane0Mark(recCnt, 0x2);
            SimSendLane0Mark(recCnt, 0x1);
            SimSendEscData(recCnt, (byte)escCmd);
            SimSendEscData(recCnt, burstData);
            SimSendLane0LP(recCnt, 0x2);
            SimSendLane0LP(recCnt, 0x3);
            return BelriTia.StatusConstants.NO_ERROR;
        }
        /// <summary>
        /// Prepares the packet like SimAddPkt but without its six-byte guard, so callers pass setWC
        /// and setCRC only for packets of at least six bytes, as SimSendEscPkts does. Every record
        /// is written once (recCnt 1), inside an escape burst with command 0x87.
        /// </summary>
        public int SimSendLPDTPkt(bool setECC, bool setWC, bool setCRC, params byte[] pkt)
        {
            int recCnt = 1;
            int datLen = pkt.Length-6;

            if (setWC)
            {
                pkt[1] = (byte)(datLen & 0xff);
                pkt[2] = (byte)((datLen >> 8) & 0xff);
            }

            if (setECC)
            {
                int ecc = MIPISupport.ComputeECC(pkt, 0);
                pkt[3] = (byte)ecc;
            }
            if (setCRC)
            {
                int crcPat = MIPISupport.ComputeCRC(pkt, 4, datLen);
                pkt[pkt.Length - 2] = (byte)(crcPat & 0xff);
                pkt[pkt.Length - 1] = (byte)((crcPat >> 8) & 0xff);
            }
            int escCmd = 0x87;
            SimSendEscBurst(recCnt, escCmd, pkt);
            return BelriTia.StatusConstants.NO_ERROR;
        }

        /// <summary>
        /// A fixed test sequence: eight single-byte escape bursts, with the commands taken from the
        /// locals in the order written, not the order declared. Nine LPDT packets follow,
        /// alternating a 4-byte packet whose byte 3 (0x55) ECC replaces, and a 9-byte packet with
        /// word count 3, payload 0x11 0x22 0x33 and a computed CRC. recCnt applies to the bursts
        /// only; the packets always use 1.
        /// </summary>
        public int SimSendEscPkts(int recCnt)
        {
            int trigCnt = 0x78;
            int lpPktCnt = 0x46;
            int totalPktCnt = 0xba;
            int busOwner = 0x84;
            int ctrlErr = 0x05;
            SimSendEscBurst(recCnt, 0x14);
            SimSendEscBurst(recCnt, 0x15);
            SimSendEscBurst(recCnt, 0x16);
            SimSendEscBurst(recCnt, lpPktCnt);     // lp pkt count
            SimSendEscBurst(recCnt, totalPktCnt);     // total pkt count
            SimSendEscBurst(recCnt, busOwner);     // bus owner
            SimSendEscBurst(recCnt, ctrlErr);     // ctrlErr
            SimSendEscBurst(recCnt, trigCnt);     // trig count
            SimSendLPDTPkt(true, false, false, 18, 0, 0, 0x55);
            SimSendLPDTPkt(true, true, true, 41, 0, 0, 0, 0x11, 0x22, 0x33, 0, 0);
            SimSendLPDTPkt(true, false, false, 18, 0, 0, 0x55);
            SimSendLPDTPkt(true, true, true, 41, 0, 0, 0, 0x11, 0x22, 0x33, 0, 0);
            SimSendLPDTPkt(true, false, false, 18, 0, 0, 0x55);
            SimSendLPDTPkt(true, true, true, 41, 0, 0, 0, 0x11, 0x22, 0x33, 0, 0);
            SimSendLPDTPkt(true, false, false, 18, 0, 0, 0x55);
            SimSendLPDTPkt(true, true, true, 41, 0, 0, 0, 0x11, 0x22, 0x33, 0, 0);
            SimSendLPDTPkt(true, false, false, 18, 0, 0, 0x55);
            SimSendLane0LP(recCnt, 0x3);
            return BelriTia.StatusConstants.NO_ERROR;
        }
        /// <summary>
        /// Writes 2000 records that alternate lane 0's field between 3 (0x00ff0000) and 1
        /// (0x00fd0000), with the other lanes held at 3.
        /// </summary>
        public int SimSendDummyLP()
        {
            uint[] buf = new uint[4] { 0xffffffff, 0xffffffff, 0x00ff0000, 0x00000000 };
            uint[] buf1 = new uint[4] { 0xffffffff, 0xffffffff, 0x00fd0000, 0x00000000 };

            for (int i = 0; i < 1000; i++)
            {
                m_comm.SetWData(64, 1, buf);
                m_comm.SetWData(64, 1, buf1);
            }
            return BelriTia.StatusConstants.NO_ERROR;
        }
        /// <summary>
        /// Sends the start sequence and closes all five streams into byte arrays. Each record then
        /// carries two consecutive bytes per stream in a 16-bit slot at bit 16 * lane: lane 0 in
        /// word 0 bits 0 to 15, lane 1 in word 0 bits 16 to 31, lanes 2 and 3 in word 1, stream 4
        /// in word 2 bits 0 to 15. It ends with 10 records in state 3.
        /// </summary>
        public int SimSendHSBurst()
        {
            SimSendSOT();
            byte[][] laneData = new byte[5][];

            for (int i = 0; i < 5; i++)
                laneData[i] = m_simBitPack[i].Close(true, true, true);
            {
                // Record count comes from lane 0's array length rounded down to even, so an odd
                // last byte is dropped; the loop relies on every other stream's array being at
                // least that long.
                int bitCnt = laneData[0].Length & ~1;
                for (int bitInx = 0; bitInx < bitCnt; bitInx += 2)
                {
                    // Word 2 starts with lane 0's field at 0 and the other lane fields at 3.
                    uint[] buf = new uint[] { 0x0, 0x0, 0x00fc0000, 0x0 };
                    for (int lane = 0; lane < 5; lane++)
                    {
                        // Example for lane 3 at bitInx 4: x = 48, y = 1, z = 16, so bytes 4 and 5
                        // land in word 1 bits 16 to 23 and 24 to 31.
                        int x = 16 * lane;
                        int y = x >> 5;
                        int z = x & 0x1f;
                        buf[y] |= (uint)laneData[lane][bitInx] << z;
                        buf[y] |= (uint)laneData[lane][bitInx + 1] << (z + 8);
                    }
                    m_comm.SetWData(64, 1, buf);
                }
            }
            SimSendLane0LP(10, 3);
            return BelriTia.StatusConstants.NO_ERROR;
        }
        /// <summary>
        /// Builds one high-speed burst: 32 zero bits, two 0xff bytes on every stream, byteCnt
        /// rounds of position-based bytes, then a 32-bit trail.
        /// </summary>
        public void SimSendSkewCalBurst(int byteCnt)
        {
            SimNewHS();
            SimAddHSZero(32);
            SimAddSkewCalSync();
            for (int i = 0; i < byteCnt; i++)
            {
                SimAddSkewCalByte();
            }
            SimAddHSTrail(32);
            SimSendHSBurst();

        }
        /// <summary>
        /// Passes setWC true, but SimAddPkt's six-byte guard skips the word count for this 4-byte
        /// packet, so arg1 and arg2 stay in bytes 1 and 2; byte 3 is 0 unless ECC overwrites it.
        /// </summary>
        public int SimSendShortHSPkt(bool setECC, int cmdCode, int arg1, int arg2)
        {
            SimNewHS();
            SimAddHSZero(32);
            SimAddHSSync(0);
            byte[] pkt = new byte[] { (byte)cmdCode, (byte)arg1, (byte)arg2, (byte)0 };
            SimAddPkt(setECC, true, false, pkt);
            SimAddHSTrail(32);
            SimSendHSBurst();
            return BelriTia.StatusConstants.NO_ERROR;
        }

        /// <summary>
        /// The packet is payloadLen + 6 bytes, with the payload copied to byte 4 and two CRC bytes
        /// left at the end. The word count is always written, so payloadLen 0 gives a 6-byte packet
        /// with count 0, not a 4-byte one. Array.Copy throws if the range runs past payloadBuf.
        /// </summary>
        public int SimSendHSPkt(bool setECC, bool setCRC, int cmdCode, byte[] payloadBuf, int payloadOff, int payloadLen)
        {
            SimNewHS();
            SimAddHSZero(32);
            SimAddHSSync(0);
            byte[] pkt = new byte[payloadLen + 6];
            pkt[0] = (byte)cmdCode;
            Array.Copy(payloadBuf, payloadOff, pkt, 4, payloadLen);
            SimAddPkt(setECC, true, setCRC, pkt);
            SimAddHSTrail(32);
            SimSendHSBurst();
            return BelriTia.StatusConstants.NO_ERROR;
        }

        /// <summary>
        /// One extra byte holds dcsCmdCode at byte 4, and the payload moves to byte 5, so the word
        /// count includes it: payloadLen 2 makes a 9-byte packet with count 3.
        /// </summary>
        public int SimSendHSDCSPkt(bool setECC, bool setCRC, int cmdCode, int dcsCmdCode, byte[] payloadBuf, int payloadOff, int payloadLen)
        {
            SimNewHS();
            SimAddHSZero(32);
            SimAddHSSync(0);
            byte[] pkt = new byte[payloadLen + 7];
            pkt[0] = (byte)cmdCode;
            pkt[4] = (byte)dcsCmdCode;
            Array.Copy(payloadBuf, payloadOff, pkt, 5, payloadLen);
            SimAddPkt(setECC, true, setCRC, pkt);
            SimAddHSTrail(32);
            SimSendHSBurst();
            return BelriTia.StatusConstants.NO_ERROR;
        }

        /// <summary>
        /// payloadLen 0 sends a 4-byte packet with bytes 1 and 2 left at zero. Otherwise the
        /// payload is the low byte of payloadPat, rising by one per byte when bit 8 is set: 0x1fe
        /// with three bytes gives 0xfe, 0xff, 0x00. The decision is read once, so it holds after
        /// the count passes 0x1ff.
        /// </summary>
        public int SimSendHSPkt(bool setECC, bool setCRC, int cmdCode, int payloadLen, int payloadPat)
        {
            SimNewHS();
            SimAddHSZero(32);
            SimAddHSSync(0);
            if (payloadLen == 0)
            {
                SimAddPkt(setECC, false, setCRC, (byte)cmdCode, 0x00, 0x00, 0x00);
            }
            else
            {
                byte[] pkt = new byte[6 + payloadLen];
                pkt[0] = (byte)cmdCode;
                bool datInc = ((payloadPat & 0x100) != 0);
                for (int i = 0; i < payloadLen; i++)
                {
                    pkt[4 + i] = (byte)payloadPat;
                    if (datInc)
                        payloadPat++;
                }
                SimAddPkt(setECC, true, setCRC, pkt);
            }
            SimAddHSTrail(32);
            SimSendHSBurst();
            return BelriTia.StatusConstants.NO_ERROR;
        }
        /// <summary>
        /// Each packet goes out as its own burst, with start sequence and trail. Lane 0 holds state
        /// 3 for the given record counts after the sync packet, before the active packet and after
        /// it. Outside event mode, an extra 0x31 packet follows the first hold.
        /// </summary>
        public int SimSendDSILine(int syncCmdCode, int actCmdCode, bool eventMode,
                int syncRecCnt, int hbpRecCnt, int hfpRecCnt, byte[] payloadBuf, int payloadOff, int payloadLen)
        {
            SimSendHSPkt(true, true, syncCmdCode, 0, 0);
            SimSendLane0LP(syncRecCnt, 0x3);
            if (!eventMode)
            {
                SimSendHSPkt(true, true, 0x31, 0, 0);
            }
            SimSendLane0LP(hbpRecCnt, 0x3);
            SimSendHSPkt(true, true, actCmdCode, payloadBuf, payloadOff, payloadLen);
            SimSendLane0LP(hfpRecCnt, 0x3);
            return BelriTia.StatusConstants.NO_ERROR;
        }

        /// <summary>
        /// Same sequence as the buffer overload, but the active payload comes from the byte pattern
        /// rules of SimSendHSPkt.
        /// </summary>
        public int SimSendDSILine(int syncCmdCode, int actCmdCode, bool eventMode,
                        int syncRecCnt, int hbpRecCnt, int hfpRecCnt, int activeBytes, int payloadPat)
        {
            SimSendHSPkt(true, true, syncCmdCode, 0, 0);
            SimSendLane0LP(syncRecCnt, 0x3);
            if (!eventMode)
            {
                SimSendHSPkt(true, true, 0x31, 0, 0);
            }
            SimSendLane0LP(hbpRecCnt, 0x3);
            SimSendHSPkt(true, true, actCmdCode, activeBytes, payloadPat);
            SimSendLane0LP(hfpRecCnt, 0x3);
            return BelriTia.StatusConstants.NO_ERROR;
        }

        /// <summary>
        /// In event mode the back-porch lines are counted as sync lines. The first sync line uses
        /// 0x01, the last uses 0x11 outside event mode only, and all others use 0x21; with one sync
        /// line the first-line case wins. Blanking lines carry activeBytes of 0x19 payload with a
        /// constant byte i &amp; 0xff.
        /// </summary>
        public int SimSendDSIFrame(int actCmdCode, bool eventMode, int vsyncLines, int vbpLines, int vfpLines, int actLines,
            int syncRecCnt, int hbpRecCnt, int hfpRecCnt, int activeBytes, byte[] frameData, int startFrameOff)
        {
            if (eventMode)
            {
                vsyncLines += vbpLines;
                vbpLines = 0;
            }
 

            // Example: event mode with vsync 3 and vbp 2 gives five lines, 0x01 then four 0x21;
            // without event mode, vsync 3 gives 0x01, 0x21, 0x11 and then two back-porch lines.
            for (int i = 0; i < vsyncLines; i++)
            {
                int syncCode = 0x21;
                if (i == 0)
                    syncCode = 0x01;
                else if (i == (vsyncLines-1) && !eventMode)
                    syncCode = 0x11;
                SimSendDSILine(syncCode, 0x19, eventMode, syncRecCnt, hbpRecCnt, hfpRecCnt,
                    activeBytes, i & 0xff);
            }
                
            for (int i = 0; i < vbpLines; i++)
            {
                SimSendDSILine(0x21, 0x19, eventMode, syncRecCnt, hbpRecCnt, hfpRecCnt,
                    activeBytes, i & 0xff);
            }
            // frameData must hold startFrameOff + actLines * activeBytes bytes, since line i reads
            // activeBytes from startFrameOff + i * activeBytes. Without it, each line uses a
            // rising pattern seeded with its index.
            if (frameData != null)
            {
                for (int i = 0; i < actLines; i++)
                {
                    SimSendDSILine(0x21, actCmdCode, eventMode, syncRecCnt, hbpRecCnt, hfpRecCnt,
                        frameData, startFrameOff + i * activeBytes, activeBytes);
                }
            }
            else
            {
                for (int i = 0; i < actLines; i++)
                {
                    SimSendDSILine(0x21, actCmdCode, eventMode, syncRecCnt, hbpRecCnt, hfpRecCnt,
                        activeBytes, 0x100 | (i & 0xff));
                }
            }
            for (int i = 0; i < vfpLines; i++)
            {
                SimSendDSILine(0x21, 0x19, eventMode, syncRecCnt, hbpRecCnt, hfpRecCnt,
                        activeBytes, i & 0xff);
            }
            return BelriTia.StatusConstants.NO_ERROR;
        }

        /// <summary>
        /// Lane 0 holds state 3 for hblankRecCnt records before the line. With useLSLE, 0x2 and 0x3
        /// packets come before and after the active packet, each as a separate burst.
        /// </summary>
        public int SimSendCSILine(bool useLSLE, int actCmdCode, int hblankRecCnt, int activeBytes, int payloadPat)
        {
            SimSendLane0LP(hblankRecCnt, 0x3);
            if (useLSLE)
                SimSendHSPkt(true, true, 0x2, 0, 0);
            SimSendHSPkt(true, true, actCmdCode, activeBytes, payloadPat);
            if (useLSLE)
                SimSendHSPkt(true, true, 0x3, 0, 0);
            return BelriTia.StatusConstants.NO_ERROR;
        }

        /// <summary>
        /// The frame opens with a 0x0 packet and closes with a 0x1 packet. Blanking lines use 0x11
        /// with a constant byte per line, and active lines use actCmdCode with a rising pattern
        /// seeded from the line index.
        /// </summary>
        public int SimSendCSIFrame(bool useLSLE, int actCmdCode, int vblankLines, int actLines,
            int hblankRecCnt, int activeBytes)
        {
            SimSendHSPkt(true, true, 0x0, 0, 0);
            // vblank
            for (int i = 0; i < vblankLines; i++)
            {
                SimSendCSILine(useLSLE, 0x11, hblankRecCnt, activeBytes, i & 0xff);
            }
            // active
            for (int i = 0; i < actLines; i++)
            {
                SimSendCSILine(useLSLE, actCmdCode, hblankRecCnt, activeBytes, 0x100 | (i & 0xff));
            }
            SimSendHSPkt(true, true, 0x1, 0, 0);
            return BelriTia.StatusConstants.NO_ERROR;
        }
    }

}
