/*
 * Moves the decoder form's settings to the instrument and reads its state back, using m_comm
 * register calls. SendControlData packs the form's fields into control registers. ReadStatus
 * snapshots packet counters, error flags and lane activity into fields that InitStatus and
 * ClearStats reset, and it can call MeasHSClkFreq to estimate the HS bit rate. Register sequences
 * run inside lock(m_comm), so calls from the timer, UI and remote paths do not interleave.
 * RPCCallback hands remote commands to the UI thread, and the UI option handlers read or change
 * settings and then re-send the configuration; the activity word that ReadStatus builds is read
 * back by SendControlData and UIBuildActivityResponse.
 */
using System;
using System.Windows.Forms;
using System.Threading;
using BelriTia;
using static DPhyDecoderHS.ExtensionMethods;

namespace DPhyDecoderHS
{
    public partial class DPhyDecoderHSCtlForm : Form
    {
        /// <summary>
        /// Returns 0 on success or when the send is skipped, and a negative status when it is
        /// refused or fails. recvCfgOnly limits the work to the termination, message and lane-delay
        /// writes. updateStats is passed on to ClearStats, and verbose controls whether success is
        /// reported through Status.
        /// </summary>
        public int SendControlData(bool updateStats, bool recvCfgOnly, bool verbose)
        {
            int setClkMode = 0;
            int status = 0;
            // Rev B hardware gets a different settle time and sample delay for the CalMeas call
            // near the end: 1 and -1 instead of 4 and 50.
            bool rev5b = IsRevBHW();
            int lpSampleDelay = rev5b ? -1 : 50;
            int lpMinSettleTime = rev5b ? 1 : 4;

            // While an RPC call is running and the suspend option is set, the send is dropped and
            // reports success.
            if (m_suspendSendForRPC && m_RPCInProgress)
                return 0;

            // A zero m_serNum skips the whole send and reports success without touching m_comm.
            if (m_serNum == 0)
                return 0;

            if (m_calibrating)
                return ERRStatus(-1, "Can't send configuration while calibration is in progress.", verbose);

            if (m_capturing | m_uploading | m_calibrating)
                return ERRStatus(-1, "Can't send configuration while capture/upload is in progress.", verbose);

            if (m_errorConnection)
                return ERRStatus(-1, "Sending configuration is disabled because of connection error. Please reconnect to instrument", verbose);

            // m_sending guards against re-entry: a send that starts while another is in progress,
            // or while m_ignoreEvent is set, returns 0 at once. The finally block below clears it,
            // so an exception or early return cannot leave it set.
            if (m_sending | m_ignoreEvent)
                return 0;

            m_sending = true;

            // construct and send configuration
            lock (m_comm)
            {
                try
                {
                    // The do/while(false) block lets each failed write break straight to the
                    // status check, skipping all later writes; registers already written keep
                    // their new values.
                    do
                    {
                        // Send Control Register 1-3
                        int reg = 0;
                        // The termination force mask occupies the low byte and the sense mask
                        // starts at bit 8; receive mode also adds both host-select flags.
                        reg |= m_forceTermMask;
                        reg |= m_forceTermSenseMask << 8;
                        if (m_recvMode)
                        {
                            reg |= NORMAL_HOST_FLAG_SEL; // invert sense
                            reg |= PERIPHERAL_HOST_FLAG_SEL;
                        }
                        if ((status = m_comm.SetReg(60, reg)) < 0)
                            break;

                        // Entries 8 and 9 of the message buffer are overwritten with the LP state
                        // count and repeat count just before the buffer is written, so they always
                        // match the current fields.
                        m_txMsg[8] = (uint)m_txMsgLPStateCnt;
                        m_txMsg[9] = (uint)m_txRepl;
                        if ((status = m_comm.SetWData(60, (1 << 18), m_txMsg)) < 0)
                            break;

                        // Each of the four lanes gets its delay set point from the receive or the
                        // sniff calibration table, depending on m_recvMode.
                        for (int laneIdx = 0; laneIdx < 4; laneIdx++)
                        {
                            int laneDlySetting = m_recvMode ? m_calData.recvDlySetPoint[laneIdx] : m_calData.sniffDlySetPoint[laneIdx];
                            if ((status = WriteLaneDelaySetting(laneIdx, laneDlySetting)) < 0)
                                break;                        
                        }
                        // The break inside the lane loop only leaves the for loop, so status is
                        // checked again here to stop the rest of the sequence.
                        if (status < 0)
                            break;

                        // Everything in this block is skipped when only the receive configuration
                        // is requested.
                        if (!recvCfgOnly)
                        {
                            if ((status = m_comm.SetOrClearRegField(4, 1u << 1, G.m_isCSI)) < 0)
                                break;

                            if ((status = m_comm.SetOrClearRegField(55, 1u << 11, m_hsRespSupport > 0)) < 0)
                                break;

                            // An m_hsRespSupport of 2 writes 2 into the two-bit field and any
                            // other value writes 0, while bit 11 above is set for any value above
                            // zero.
                            int selResp = (m_hsRespSupport == 2) ? 2 : 0;
                            if ((status = m_comm.SetRegField(55, selResp, FPGA.DUT_QUARTER_PHASE0, 2)) < 0)
                                break;

                            if ((status = m_comm.SetRegField(4, m_laneCnt, 3, 3)) < 0)
                                break;

                            if ((status = m_comm.SetOrClearRegField(4, 1u << 27, m_disableSyncDet)) < 0)
                                break;

                            if ((status = m_comm.SetOrClearRegField(4, 1u << 7, G.m_isDSI && m_dsi2Scrambling)) < 0)
                                break;

                            if ((status = m_comm.SetOrClearRegField(56, 1 << 5, G.m_isCSI && m_enableVCX)) < 0)
                                break;

                            // The ToggleReg on bit 1 of register 66 runs before the CSI scrambling
                            // bit is set or cleared.
                            if ((status = m_comm.ToggleReg(66, 1 << 1)) < 0)
                                break;
                            if ((status = m_comm.SetOrClearRegField(66, 1 << 0, G.m_isCSI && m_csi2Scrambling)) < 0)
                                break;

                            if ((status = m_comm.SetOrClearRegField(30, 1 << 13, !m_trigOutOnCaptureOnly)) < 0)
                                break;

                            if ((status = m_comm.SetReg(67, 0xF82 << 0)) < 0)
                                break;

                            if ((status = m_comm.ToggleReg(67, 1 << 30)) < 0)
                                break;

                            if ((status = m_comm.SetReg(62, m_dataLaneMap)) < 0)
                                break;

                            if ((status = SetClockDelay()) < 0)
                                break;

                            // Register 51 packs the zero hold-off in the low byte, the clock
                            // prepare wait from bit 8, the bypass flag at bit 16 and the coarse
                            // delay from bit 24; the coarse delay is always 0 here. The hold-off
                            // shrinks as the rate rises: 150 gives 6, 120 gives 24, and 100 gives
                            // 36, because a rate of exactly 100 falls into the last branch.
                            reg = 0;
                            int hsrxDlyCoarse = 0;
                            if (m_hsBitRate > 130)
                            {
                                m_hsZeroHoldOff = 6;
                            }
                            else if (m_hsBitRate > 100)
                            {
                                m_hsZeroHoldOff = 24;
                            }
                            else
                            {
                                m_hsZeroHoldOff = 36;
                            }
                            reg |= m_hsZeroHoldOff << 0;
                            reg |= m_clkPrepWaitTime << 8;
                            reg |= hsrxDlyCoarse << 24;
                            if (m_dlyBypass)
                                reg |= 1 << 16;
                            if ((status = m_comm.SetReg(51, reg)) < 0)
                                break;

                            // The timeout period is scaled by 200000000 and clamped to the 24-bit
                            // maximum: 0.05 gives 10,000,000 and is kept, while 0.1 gives
                            // 20,000,000 and is clamped to 16,777,215.
                            int toRaw = (int)(m_deltaTimeoutPeriod * 200000000);
                            if (toRaw > 0xFFFFFF)
                                toRaw = 0xFFFFFF;

                            if ((status = m_comm.SetReg(54, toRaw)) < 0)
                                break;

                            // Bit 10 is always set; bit 0 follows escape mode and bit 1 follows
                            // delta mode.
                            uint cfg = 1 << 10;
                            if (m_escapeMode)
                                cfg |= 1 << 0;
                            if (m_deltaMode)
                                cfg |= 1 << 1;
                            if ((status = m_comm.SetReg(53, cfg)) < 0)
                                break;

                            if ((status = SendTriggerConfig()) < 0)
                                break;

                            // After a 10 ms pause, CalMeas runs with the hardware-dependent settle
                            // and delay values and returns setClkMode by reference, which picks
                            // the success note below; ClearStats then resets the counters.
                            Thread.Sleep(10);
                            CalMeas(lpMinSettleTime, lpSampleDelay, ref setClkMode);

                            ClearStats(updateStats, true);
                        }
                    }
                    while (false);

                    if (status < 0)
                    {
                        // A status of -999 ends the send without any error message and returns 0.
                        if (status == -999)
                            return 0;
                        // The error name is found by matching the status against ERR's integer
                        // fields; if no field matches, errorName stays empty.
                        string errorName = "";
                        Util.FindIntFieldNameInClass(new ERR(), status, ref errorName);
                        int ret = ERRStatus(status, String.Format("Send configuration failed ({0}).", errorName));
                        return ret;
                    }

                    // Uses the activity word from the last ReadStatus. Bits 16-19 are lane 4's
                    // activity field, and bits 28-29 are its LP flag, which ReadStatus sets to 3
                    // when that lane counted as LP. A lane-4 field of 5 with that flag set adds a
                    // note to the message, but only on non-Rev-B hardware and only when CalMeas
                    // reported a nonzero setClkMode.
                    bool slaveResetWithoutLPTran = ((m_activity >> 16 & 0xF) == 5) && ((m_activity >> 28 & 3) == 3);
                    if (verbose)
                    {
                        if (!IsRevBHW() && slaveResetWithoutLPTran && setClkMode != 0)
                        {
                            if (setClkMode == -1)
                            {
                                Status("Send configuration successful.  " +
                                    "(Note: reset without clk transition to LP and no traffic may result in pkt errors");
                            }
                            else
                            {
                                Status("Send configuration successful.  (Note: reset without clk transition to LP may result in pkt errors. Try re-clicking Send)");
                            }
                                
                        }
                        else
                        {
                            Status("Send configuration successful.");
                        }
                    }

                    // The modified mark is cleared only after a send that got here without error.
                    SetModified(false);
                }
                finally
                {
                    m_sending = false;
                }
            }

            return 0; // m_successful
        }

        /// <summary>
        /// Returns a negative status on a communication failure and 0 otherwise, including when the
        /// measurement did not finish. m_measHSBitRate is zeroed first, so it stays 0 in those
        /// cases. The finally block clears register 61 however the method exits. The method takes
        /// no lock itself; ReadStatus calls it inside lock(m_comm).
        /// </summary>
        public int MeasHSClkFreq()
        {
            int status;

            int MEAS_FREQ_SEL_POS = 0;
            int MEAS_START_POS = 1;
            int MEAS_NEXT_SAMPLE_POS = 2;
            int MEAS_RAW_READ_POS = 3;
            int MEAS_RAW_TEST_DATA_IN_POS = 4;
            int MEAS_DONE_POS = 30;
            int MEAS_ACTIVE_POS = 31;

            int MEAS_RAW_TEST_DATA_IN_MASK =
                1 << MEAS_RAW_TEST_DATA_IN_POS;

            int MEAS_RAW_READ_MASK =
                1 << MEAS_RAW_READ_POS;

            int[] reg = null;

            m_measHSBitRate = 0;

            try
            {
                // Makes up to two start attempts; the first also sets the raw test-data-in bit and
                // the second does not. Each attempt writes the start bit, drops it, waits 5 ms and
                // reads the status words, and the loop stops once bit 31 of the second word is
                // set.
                for (int i = 0; i < 2; i++)
                {
                    int clk_sel = 1 << MEAS_FREQ_SEL_POS;
                    if (i == 0)
                    {
                        clk_sel |= (MEAS_RAW_TEST_DATA_IN_MASK);
                    }
                    if ((status = m_comm.SetReg(61, clk_sel | (1 << MEAS_START_POS))) < 0)
                    {
                        return status;
                    }
                    if ((status = m_comm.SetReg(61, clk_sel)) < 0)
                    {
                        return status;
                    }
                    Util.Sleep(5);
                    if ((status = m_comm.GetRData(61, MEAS_RAW_READ_MASK, ref reg)) < 0)
                    {
                        return status;
                    }
                    if (reg[1].IsBitSet(MEAS_ACTIVE_POS))
                    {
                        break;
                    }                   
                }
                // If done bit 30 is still clear after the attempts, the method returns 0 and the
                // rate stays 0.
                if (!reg[1].IsBitSet(MEAS_DONE_POS))
                {
                    return 0;   // didn't complete
                } 

                if ((status = m_comm.SetReg(61, 0)) < 0) // stop capture
                {
                    return status;
                }
                // Reads 256 words of 32 samples each, one word at a time, and toggles bit 2 after
                // each read to advance the capture, giving 8192 sample positions.
                int recordCount = 256;
                uint[] data = new uint[recordCount];

                for (int i = 0; i < recordCount; i++)
                {
                    if ((status = m_comm.GetRData(61, MEAS_RAW_READ_MASK, ref data[i])) < 0)
                    {
                        return status;
                    }
                    if ((status = m_comm.ToggleReg(61, 1 << MEAS_NEXT_SAMPLE_POS)) < 0) // advance to next sample
                    {
                        return status;
                    }
                }
                int[] lowCnts = new int[data.Length];
                int lowCntsIdx = 0;
                bool firstTranDetected = false;
                int lastTran = 0;
                int[] trans = new int[data.Length];
                int transIdx = 0;
                int lastBit = 1;
                int dataBit;

                // Scans each word from bit 0 upward. The first rising edge only sets the
                // reference, and each later rising edge stores its distance in samples from the
                // previous one, so trans holds periods. Scanning stops once trans is full. lastBit
                // starts at 1, so a record that begins high does not count a rising edge at
                // position 0.
                for (int i = 0; i < recordCount; i++)
                {
                    for (int j = 0; j < 32; j++)
                    {
                        dataBit = (int)((data[i] >> j) & 0x1);
                        if (dataBit == 1 && lastBit == 0)
                        {
                            if (!firstTranDetected)
                            {
                                lastTran = (i * 32) + j;
                                firstTranDetected = true;
                            }
                            else
                            {
                                int trTime = (i * 32) + j;
                                trans[transIdx++] = trTime - lastTran;
                                lastTran = trTime;
                                if (transIdx >= trans.Length)
                                {
                                    i = recordCount; // stop loop
                                    break;
                                }
                            }
                        }
                        else if (dataBit == 0 && lastBit == 1)
                        {
                            // For each falling edge, stores its distance from the last rising
                            // edge, as long as the array has room.
                            if (lowCntsIdx < lowCnts.Length)
                                lowCnts[lowCntsIdx++] = ((i * 32) + j) - lastTran;
                        }
                        lastBit = dataBit;
                    }
                }

                // The average skips the first three periods and starts at index 3. A longer period
                // at index 3 means fewer periods are averaged: above 400 uses 5, above 200 uses
                // 10, otherwise 20. For example, a trans[3] of 250 averages trans[3] through
                // trans[12].
                int sum = 0;

                int min = trans[3];
                int max = trans[3];

                int testLen = 20;
                if (trans[3] > 400)
                {
                    testLen = 5;
                }
                else if (trans[3] > 200)
                {
                    testLen = 10;
                }

                for (int i = 3; i < (testLen + 3); i++)
                {
                    sum += trans[i];
                    min = Math.Min(min, trans[i]);
                    max = Math.Max(max, trans[i]);
                }
                // The rate is 8 times 6e9 divided by the average period in samples; an average of
                // 48 gives 8 × 125,000,000 = 1,000,000,000.
                double avg = ((double)sum / (double)testLen);
                m_measHSBitRate = 8 * (6e9 / avg);
            }
            finally
            {
                m_comm.SetReg(61, 0); // disable meas, and clock enable
            }

            return 0;
        }

        /// <summary>
        /// Reads the instrument's clock frequencies while holding the m_comm lock, and returns the
        /// negative status on failure or 0 otherwise.
        /// </summary>
        public int MeasClkFreq()
        {
            int status;

            lock (m_comm)
            {
                if ((status = m_comm.GetClkFreqs(out double[] freqs, out uint[] divisors)) < 0)
                {
                    return status;
                }
            }

            return 0;
        }

        /// <summary>
        /// Copies the instrument's counters and status bits into the form's fields, or resets them
        /// through InitStatus when m_serNum is zero or m_errorConnection is set. measClk requests
        /// an HS clock measurement, which runs only when no capture, upload or calibration is
        /// active. Bit 25 of register 57 is set first and cleared in the finally block, so the
        /// reads below come from one snapshot.
        /// </summary>
        private int ReadStatus(bool measClk)
        {
            int status = 0;
            bool ignoreErrors = m_capturing | m_uploading | m_calibrating;

            if (m_serNum == 0 || m_errorConnection)
            {
                InitStatus();
                return 0;
            }

            lock (m_comm)
            {
                try
                {
                    // trigger snapshot into regs loaded
                    if ((status = m_comm.OrReg(57, 1 << 25)) < 0)
                    {
                        return status;
                    }

                    // All eight counters come back in one read. Their order in raw is trigger,
                    // long, short, ECC error, CRC error, LP, HS and burst error, which differs
                    // from the order of the assignments below.
                    uint[] raw = null;
                    if ((status = m_comm.GetRData(57, 1 << 28, ref raw)) < 0)
                    {
                        return status;
                    }

                    m_trigCnt = raw[0];
                    m_longPktCnt = raw[1];
                    m_shortPktCnt = raw[2];
                    m_LPPktCnt = raw[5];
                    m_HSPktCnt = raw[6];
                    m_ECCErrorCnt = raw[3];
                    m_CRCErrorCnt = raw[4];
                    m_burstErrorCnt = raw[7];

                    if ((status = m_comm.GetRData(60, 1 << 19, ref m_BTACnt)) < 0)
                    {
                        return status;
                    }

                    uint[] regs = null;
                    if ((status = m_comm.GetRData(57, 1u << 30, ref regs)) < 0)
                    {
                        return status;
                    }

                    // The current flags come from bits 0, 3, 4 and 7 of regs[0]. Each sticky copy
                    // is ORed in, so it stays set until ClearStats or InitStatus clears it.
                    m_trig = (regs[0] & 0x1) == 1;
                    m_trigSticky |= m_trig;

                    m_ECCError = ((regs[0] >> 3) & 0x1) == 1;
                    m_ECCStickyError |= m_ECCError;
                    m_CRCError = ((regs[0] >> 4) & 0x1) == 1;
                    m_CRCStickyError |= m_CRCError;
                    m_burstError = ((regs[0] >> 7) & 0x1) == 1;
                    m_burstStickyError |= m_burstError;

                    m_activity = (int)regs[1];
                    m_hostOwnsBus = ((regs[2] >> 0) & 0x1) == 1;
                    m_activeLaneCnt = (int)(regs[2] >> 1);

                    // Hide errors if scrambling enabled but not supported
                    if (!FwSupportsScrambling())
                    {
                        // DSI scrambling zeroes only the CRC flag, count and sticky flag, while
                        // CSI scrambling zeroes both the ECC and CRC sets.
                        if (G.m_isDSI && m_dsi2Scrambling)
                        {
                            m_CRCError = false;
                            m_CRCErrorCnt = 0;
                            m_CRCStickyError = false;
                        }
                        if (G.m_isCSI && m_csi2Scrambling)
                        {
                            m_ECCError = false;
                            m_ECCErrorCnt = 0;
                            m_ECCStickyError = false;

                            m_CRCError = false;
                            m_CRCErrorCnt = 0;
                            m_CRCStickyError = false;
                        }
                    }

                    // regs[1] holds five 4-bit lane fields in bits 0-19 and five per-lane LP bits
                    // in bits 20-24. Those LP bits are saved before the word is cut to 20 bits,
                    // and each lane then gets a 2-bit flag at bit 20+2i: 3 for LP, 1 otherwise. A
                    // lane is not LP if either half of its field equals 2, and lane 4 with a field
                    // of 5 is always LP. For example, lane 0 with field 9 (1001b) has an upper
                    // half of 2, so bits 20-21 become 01.
                    int laneStatsCntCfg = (m_activity >> 20) & 0x1F;
                    m_activity &= 0xFFFFF;
                    for (int i = 0; i < 5; i++)
                    {
                        bool lp = ((laneStatsCntCfg >> i) & 0x01) == 1;
                        int vals = (m_activity >> (4 * i)) & 0xF;
                        if (((vals >> 2) & 0x3) == 2 || (vals & 0x3) == 2)
                        {
                            // both front and back must agree that they were lp
                            lp = false;
                        }
                        if (i == 4 && vals == 5)
                        {
                            // adj hack for disabled reporting for centered case
                            lp = true;
                        }
                        if (lp)
                        {
                            m_activity |= 3 << (20 + 2 * i);
                        }
                        else
                        {
                            m_activity |= 1 << (20 + 2 * i);
                        }
                    }

                    // toggle latch on and off
                    if ((status = m_comm.ToggleReg(57, (1 << 31) | (1 << 27))) < 0)
                    {
                        return status;
                    }

                    if (!ignoreErrors & measClk)
                    {
                        status = MeasHSClkFreq();
                    }

                    // In per-iteration mode, bit 26 of register 57 is toggled after every read;
                    // ClearStats toggles the same bit together with bit 27.
                    if (m_deltaCnts)
                    {
                        if ((status = m_comm.ToggleReg(57, 1 << 26)) < 0)
                        {
                            return status;
                        }

                    }
                }

                finally
                {
                    m_comm.AndNotReg(57, 1 << 25);
                }
            }
            return 0;
        }
        /// <summary>
        /// Puts every status field back to its idle value: flags false, counts, activity and
        /// measured rate zero, and host bus ownership true. It also resets m_commStatusErrCnt.
        /// </summary>
        public void InitStatus()
        {
            m_trig = false;
            m_trigSticky = false;
            m_ECCError = false;
            m_ECCStickyError = false;
            m_CRCError = false;
            m_CRCStickyError = false;
            m_burstError = false;
            m_burstStickyError = false;

            m_activeLaneCnt = 0;
            m_hostOwnsBus = true;
            m_trigCnt = 0;
            m_shortPktCnt = 0;
            m_longPktCnt = 0;
            m_LPPktCnt = 0;
            m_HSPktCnt = 0;
            m_ECCErrorCnt = 0;
            m_CRCErrorCnt = 0;
            m_burstErrorCnt = 0;
            m_BTACnt = 0;

            m_measHSBitRate = 0;            
            m_activity = 0;
            m_commStatusErrCnt = 0;

        }

        /// <summary>
        /// Toggles bits 26 and 27 of register 57 under the m_comm lock, then clears the four sticky
        /// flags whether or not that write succeeded. A failed write is reported only through
        /// Status, and the return value is 0 either way. When update is set and the write
        /// succeeded, TimerTick runs at once with null arguments.
        /// </summary>
        public int ClearStats(bool update, bool includePktCnt)
        {
            int status = 0;

            lock (m_comm)
            {
                status = m_comm.ToggleReg(57, (1 << 26) | (1 << 27));
            }

            m_ECCStickyError = false;
            m_CRCStickyError = false;
            m_burstStickyError = false;
            m_trigSticky = false;

            if (status < 0)
            {
                Status("Error communicating with DPhy Decoder HS.");
            }
            else if (update)
            {
                TimerTick(null, null);
            }

            return 0; // m_successful
        }

        /// <summary>
        /// Get RPC server listening state for ASM and decoder.
        /// </summary>
        /// <returns>true if listening</returns>
        public bool GetRPCEnable()
        {
            return m_RPCEnable;
        }

        /// <summary>
        /// Set RPC server listening state for ASM and decoder.
        /// </summary>
        /// <param name="enable">enable/disable RPC server listening state.</param>
        /// <returns>0 if successful</returns>
        public int SetRPCEnable(bool enable)
        {
            m_RPCEnable = enable;
            // Re-applies the current port, so the server is started or stopped to match the new
            // enable state.
            return SetRPCPort(m_RPCPort);
        }

        /// <summary>
        /// Set RPC server listening state and port for ASM and decoder.
        /// </summary>
        /// <param name="enable">enable/disable RPC server listening state.</param>
        /// <param name="port">port value</param>
        /// <returns>0 if successful</returns>
        public int SetRPCEnable(bool enable, int port)
        {
            m_RPCEnable = enable;
            return SetRPCPort(port);
        }

        /// <summary>
        /// Get RPC server port for ASM and decoder.
        /// </summary>
        /// <returns>port</returns>
        public int GetRPCPort()
        {
            return m_RPCPort;
        }

        /// <summary>
        /// Set RPC server port for ASM and decoder.
        /// If borth ASM and decoder have a port that is the same but a feature
        /// for only one is enabled, some commands will fail
        /// </summary>
        /// <param name="port">port</param>
        /// <returns>0 if successful</returns>
        public int SetRPCPort(int port)
        {
            // Any existing server is disposed first, so every call restarts listening, even on the
            // same port. A positive port is stored and, when enabled, a new server is built with
            // RPCCallback as its handler. If that server is not Ready, enable is turned off and an
            // error is returned. A port of zero or less stores 0, and it returns an error only
            // when enable was on, turning enable off.
            if (m_RPCServer != null)
            {
                m_RPCServer.Dispose();
                m_RPCServer = null;
            }
            if (port > 0)
            {
                m_RPCPort = port;
                if (m_RPCEnable == true)
                {
                    m_RPCServer = new DPhyDecoderHSCtlRPC.RPCServer(port, RPCCallback);
                    if (!m_RPCServer.Ready)
                    {
                        m_RPCEnable = false;
                        return ERR.RErr(-1, "Error creating RPC server for port " + port + ".  Is is in use?");
                    }
                }
            }
            else
            {
                m_RPCPort = 0;
                if (m_RPCEnable == true)
                {
                    m_RPCEnable = false;
                    return ERR.RErr(-1, "Error creating RPC server for port " + port + ".  Invalid port number.");
                }
            }
            
            return 0;
        }

        /// <summary>
        /// Upper-cases the token, then looks for a field of that name first in RPCCmds and then in
        /// RPCDefs, and returns its value as an int; -179 is returned when neither class has it.
        /// </summary>
        public int GetRPCScriptCmdCode(string token, ref int cmdCode)
        {
            object val = null;
            token = token.ToUpper();
            if (Util.FindFieldValueInClass(new RPCCmds(), token, ref val))
                return (int)val;
            if (Util.FindFieldValueInClass(new RPCDefs(), token, ref val))
                return (int)val;           
            return -179;
        }

        /// <summary>
        /// Called by the RPC server built in SetRPCPort, it passes the command to UIProcessRPCCmd
        /// on the UI thread through Invoke and waits for the result. The error globals are cleared
        /// first, so a message from an earlier call is not returned. m_RPCInProgress and the
        /// message-box auto-response flag stay set for the duration and are reset in finally, even
        /// after an exception.
        /// </summary>
        public int RPCCallback(int cmd, byte[] args, ref byte[] resp)
        {
            int status = 0;

            ERR.m_errorCode = 0;
            ERR.m_errorMsg = "";
            m_RPCInProgress = true;
            MsgBox.m_autoResponseEnable = true;
            object[] paramt = new object[3];
            paramt[0] = cmd;
            paramt[1] = args;
            try
            {
                status = (int)Invoke(new UICmdDelegate(UIProcessRPCCmd), paramt);
                // A failure that left no message of its own uses the main form's status text
                // instead.
                if (status < 0 && ERR.m_errorMsg == "")
                {
                    ERR.m_errorMsg = G.mainFrm.GetStatus();
                }
                // Slot 2 of the parameter array is where the UI handler leaves a response value.
                // When it stays null, only the error message and status text are marshalled into
                // resp.
                if (paramt[2] == null)
                {
                    MyMarshal.MarshalArgs(out resp, ERR.m_errorMsg, G.mainFrm.GetStatus());
                }
                else
                {
                    MyMarshal.MarshalArgs(out resp, paramt[2], ERR.m_errorMsg, G.mainFrm.GetStatus());
                }

                return status;
            }
            catch
            {
                // Any exception from Invoke or the handler gives -1 and leaves resp as it was.
                return -1;
            }
            finally
            {
                m_RPCInProgress = false;
                MsgBox.m_autoResponseEnable = false;
            }
        }

        /// <summary>
        /// Rebuilds the activity word in physical lane order: each logical lane's 4-bit field and
        /// 2-bit LP flag move to the positions of the lane that MapLogToPhyLane returns. For
        /// example, if logical lane 1 maps to 3, bits 4-7 move to 12-15 and bits 22-23 move to
        /// 26-27.
        /// </summary>
        public int UIBuildActivityResponse()
        {
            int cfg = 0;
            for (int laneIdx = 0; laneIdx < 5; laneIdx++)
            {
                int tbLaneIdx = MapLogToPhyLane(laneIdx);

                int errData = (m_activity >> (4 * laneIdx)) & 0xF;
                cfg |= errData << (4 * tbLaneIdx);

                errData = (m_activity >> (20 + (2 * laneIdx))) & 3;
                cfg |= errData << (20 + (2 * tbLaneIdx));
            }
            return cfg;
        }

        /// <summary>
        /// Reads one option id from args and returns 1 or 0 for its value, a negative status when
        /// parsing or the m_asmForm lookup fails, or -108 for an unknown id. OPT_HOLD_STATS reports
        /// the inverse of m_enableStatusUpdate. The display and decode options in the last group
        /// are read from the main form's m_asmForm.
        /// </summary>
        public int UIGetOption(int cmd, byte[] args)
        {
            int status;
            int opt = 0;
            object result = null;
            bool val = false;

            status = UIParseSingleParam(args, ref opt);
            if (status < 0)
                return status;

            switch (opt)
            {
                case RPCDefs.OPT_AUTO_HS_FREQ:
                    val = m_autoHSFreq;
                    break;
                case RPCDefs.OPT_ESCAPE_MODE:
                    val = m_escapeMode;
                    break;
                case RPCDefs.OPT_RECEIVE_MODE:
                    val = m_recvMode;
                    break;
                case RPCDefs.OPT_DISABLE_SYNC_DET:
                    val = m_disableSyncDet;
                    break;
                case RPCDefs.OPT_STATS_PER_ITER:
                    val = m_deltaCnts;
                    break;
                case RPCDefs.OPT_HOLD_STATS:
                    val = !m_enableStatusUpdate;
                    break;
                case RPCDefs.OPT_SUSPEND_SEND_FOR_RPC:
                    val = m_suspendSendForRPC;
                    break;
                case RPCDefs.OPT_CUSTOM_TERMINATIONS:
                    val = m_forceTermEnable;
                    break;
                case RPCDefs.OPT_AUTO_LPDT_RESPONSE:
                    val = m_recvAutoLPDT;
                    break;
                case RPCDefs.OPT_TRIG_OUT_ON_CAPTURE_ONLY:
                    val = m_trigOutOnCaptureOnly;
                    break;
                case RPCDefs.OPT_ENABLE_DSI2_SCRAMBLING:
                    val = m_dsi2Scrambling;
                    break;
                case RPCDefs.OPT_ENABLE_CSI2_SCRAMBLING:
                    val = m_csi2Scrambling;
                    break;
                case RPCDefs.OPT_ALLOW_TRIGGER_BEFORE_PREFILL:
                case RPCDefs.OPT_SHOW_LP_HS_SIGNALING:
                case RPCDefs.OPT_DISABLE_DISASSEMBLY:
                case RPCDefs.OPT_HIGHLIGHT_FILTER_GAPS:
                case RPCDefs.OPT_SHOW_VIDEO_PAYLOAD_AS_PIXELS:
                case RPCDefs.OPT_SHOW_PKT_FIELDS_ON_PAYLOAD_BYTES:
                case RPCDefs.OPT_INTERPRET_WRITEMEM_AS_VIDEO:
                case RPCDefs.OPT_USE_FILE_PPS:
                case RPCDefs.OPT_DISABLE_PACKET_DECODE:
                    status = G.mainFrm.m_asmForm.GetOption(opt, ref result);
                    if (status < 0)
                    {
                        return status;
                    }
                    val = (bool)result;
                    break;
                default:
                    return -108;
            }

            return val ? 1 : 0;
        }


        /// <summary>
        /// Reads an option id and a bool from args and stores the value; OPT_HOLD_STATS is stored
        /// inverted and the last group is passed to m_asmForm. An unknown id returns -108 before
        /// anything changes. After a change, SetControlData runs, and a negative status from it
        /// returns before the SendControlData overload is called.
        /// </summary>
        public int UISetOption(int cmd, byte[] args)
        {
            int status;
            int opt = 0;
            bool val = false;

            status = UIParseDualParam(args, ref opt, ref val);
            if (status < 0)
                return status;

            switch (opt)
            {
                case RPCDefs.OPT_AUTO_HS_FREQ:
                    m_autoHSFreq = val;
                    break;
                case RPCDefs.OPT_ESCAPE_MODE:
                    m_escapeMode = val;
                    break;
                case RPCDefs.OPT_RECEIVE_MODE:
                    m_recvMode = val;
                    break;
                case RPCDefs.OPT_DISABLE_SYNC_DET:
                    m_disableSyncDet = val;
                    break;
                case RPCDefs.OPT_STATS_PER_ITER:
                    m_deltaCnts = val;
                    break;
                case RPCDefs.OPT_HOLD_STATS:
                    m_enableStatusUpdate = !val;
                    break;
                case RPCDefs.OPT_SUSPEND_SEND_FOR_RPC:
                    m_suspendSendForRPC = val;
                    break;
                case RPCDefs.OPT_CUSTOM_TERMINATIONS:
                    m_forceTermEnable = val;
                    break;
                case RPCDefs.OPT_AUTO_LPDT_RESPONSE:
                    m_recvAutoLPDT = val;
                    break;
                case RPCDefs.OPT_TRIG_OUT_ON_CAPTURE_ONLY:
                    m_trigOutOnCaptureOnly = val;
                    break;
                case RPCDefs.OPT_ENABLE_DSI2_SCRAMBLING:
                    m_dsi2Scrambling = val;
                    break;
                case RPCDefs.OPT_ENABLE_CSI2_SCRAMBLING:
                    m_csi2Scrambling = val;
                    break;
                case RPCDefs.OPT_ALLOW_TRIGGER_BEFORE_PREFILL:
                case RPCDefs.OPT_SHOW_LP_HS_SIGNALING:
                case RPCDefs.OPT_DISABLE_DISASSEMBLY:
                case RPCDefs.OPT_HIGHLIGHT_FILTER_GAPS:
                case RPCDefs.OPT_SHOW_VIDEO_PAYLOAD_AS_PIXELS:
                case RPCDefs.OPT_SHOW_PKT_FIELDS_ON_PAYLOAD_BYTES:
                case RPCDefs.OPT_INTERPRET_WRITEMEM_AS_VIDEO:
                case RPCDefs.OPT_USE_FILE_PPS:
                case RPCDefs.OPT_DISABLE_PACKET_DECODE:
                    status = G.mainFrm.m_asmForm.SetOption(opt, val);
                    if (status < 0)
                    {
                        return status;
                    }
                    break;
                default:
                    return -108;
            }

            if ((status = SetControlData(false)) < 0)
                return status;

            return SendControlData(true);
        }

        /// <summary>
        /// Reads a list of values and stores it, with a text form, in one of four custom lists
        /// chosen by cmd 32 to 35; any other cmd returns -1 without storing anything. Each value is
        /// written as hex with at least two digits plus "h ", so {0x1A, 0x05} gives "1Ah 05h " with
        /// a trailing space, and an empty list gives an empty string. SetControlData and
        /// SendControlData then run as in UISetOption.
        /// </summary>
        public int UISetCustomPkts(int cmd, byte[] args)
        {
            int[] vals = new int[0];
            int status = UIParseSingleParam(args, ref vals);
            if (status < 0)
                return status;

            string valStr = "";
            for (int i = 0; i < vals.Length; i++)
            {
                valStr += (vals[i].ToString("X2")) + "h ";
            }
            switch (cmd)
            {
                case 32:
                    m_customShortDataTypes = vals;
                    m_customShortDataTypesString = valStr;
                    break;
                case 33:
                    m_customLongDataTypes = vals;
                    m_customLongDataTypesString = valStr;
                    break;
                case 34:
                    m_customShortDCSCmds = vals;
                    m_customShortDCSCmdsString = valStr;
                    break;
                case 35:
                    m_customLongDCSCmds = vals;
                    m_customLongDCSCmdsString = valStr;
                    break;
                default:
                    return -1;
            }

            if ((status = SetControlData(true)) < 0)
                return status;

            return SendControlData(true);
        }
    }// end class
}// end namespace
