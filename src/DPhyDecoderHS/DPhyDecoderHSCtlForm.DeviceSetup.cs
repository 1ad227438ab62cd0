/*
 * Drives the decoder hardware through the shared m_comm register interface and holds the simulator
 * sequences used to generate test traffic. Calibration data moves from EEPROM bytes into 16-bit
 * fields of a DPhyDecoderHSEEPROMData, which NewSession loads into m_calData. SetClockDelay and
 * MeasClkWindow then turn m_calData into clock-delay tap settings. For triggers, checked tree
 * nodes are mapped by FindLkupInx into a 1024-entry table by BuildTrigLkup, and BuildLongPktLkup
 * builds a 256-bit long-packet table; SendTriggerConfig uploads both. Multi-step register
 * sequences take a lock on m_comm so that another thread locking the same object cannot interleave
 * its own register access.
 */
using System;
using System.Collections.Generic;
using System.Collections.Concurrent;
using System.Data;
using System.Text;
using System.Windows.Forms;
using System.Threading;
using System.Runtime.Remoting.Messaging;


using System.Linq;
using System.Drawing.Imaging;
using BelriTia;
using CyUSB;

namespace DPhyDecoderHS
{
    public partial class DPhyDecoderHSCtlForm : Form
    {
        public void SimSendVideo()
        {
            // In DSI mode two DSC images are streamed one after the other; otherwise three
            // identical CSI frames are sent.
            if (G.m_isDSI)
            {
                string dscFile = FileIO.AppDir() + "\\colors200x128.dsc";
                DSCImage image = null;
                DSCCodec.ParseDSCFile(dscFile, false, out image);
                // Bytes per picture row, taken as chunks per line times chunk size; for example 2
                // chunks of 100 bytes give 200, so row r starts at offset r * 200 in chunkData.
                int lineLength = image.chunksPerLine * image.chunkSize;
                // The PPS long packet is sent before any row, and only the first 128 bytes of
                // ppsBuf are used.
                SimSendHSPkt(true /*setECC*/, true /*setCRC*/, 0x0A /*dataID*/, image.ppsBuf, 0 /*payloadOff*/, 128 /*max 128 bytes for long packet*/);
                for (int row = 0; row < image.picHeight; row++)
                {
                    // The first row uses command 44 and every later row uses 60, so the receiver
                    // sees one start followed by continuations.
                    int cmd = (row == 0) ? 44 : 60;
                    SimSendHSDCSPkt(true /*setECC*/, true /*setCRC*/, 57 /*dataID*/, cmd, image.chunkData, row * lineLength, lineLength);
                }
                // The second image repeats the same PPS-then-rows sequence with its own line
                // length, so the two files may differ in chunk geometry.
                string dscFile2 = FileIO.AppDir() + "\\ramp200x128.dsc";
                DSCImage image2 = null;
                DSCCodec.ParseDSCFile(dscFile2, false, out image2);
                int lineLength2 = image2.chunksPerLine * image2.chunkSize;
                SimSendHSPkt(true /*setECC*/, true /*setCRC*/, 0x0A /*dataID*/, image2.ppsBuf, 0 /*payloadOff*/, 128 /*max 128 bytes for long packet*/);
                for (int row = 0; row < image2.picHeight; row++)
                {
                    int cmd = (row == 0) ? 44 : 60;
                    SimSendHSDCSPkt(true /*setECC*/, true /*setCRC*/, 57 /*dataID*/, cmd, image2.chunkData, row * lineLength2, lineLength2);
                }
            }
            else
            {
                SimSendCSIFrame(true /*useLSLE*/, 0x24, 0x0a, 100, 100, 600);
                SimSendCSIFrame(true /*useLSLE*/, 0x24, 0x0a, 100, 100, 600);
                SimSendCSIFrame(true /*useLSLE*/, 0x24, 0x0a, 100, 100, 600);
            }
        }

        public void SimSendDemo()
        {
            // Fixed demo sequence: a skew calibration burst, two HS bursts of 26 mixed packets, a
            // burst of five short packets, BTA and LPDT traffic, one more HS burst, an escape
            // packet, another skew calibration and a dummy LP state.
            SimSendSkewCalBurst(10);
            for (int k = 0; k < 2; k++)
            {
                // Each HS burst is built in the same order: SimNewHS, zero fill, sync, packets,
                // trail, and then SimSendHSBurst sends what was collected.
                SimNewHS();
                SimAddHSZero(32);
                // The first pass syncs with argument 0 and the second with 2, so the two bursts
                // differ only in sync placement.
                SimAddHSSync(k == 0 ? 0 : 2); // align to byte boundary in all lanes
                byte[] longPkt = new byte[] { 0x29, 0x00, 0x00, 0x00, 0x11, 0x22, 0x33, 0x00, 0x00 };
                byte[] shortPkt = new byte[] { 0x12, 0x00, 0x00, 0x55 };
                SimAddPkt(true, false, false, shortPkt);
                SimAddPkt(true, true, true, longPkt);
                SimAddPkt(true, false, false, shortPkt);
                SimAddPkt(true, true, true, longPkt);
                SimAddPkt(true, false, false, shortPkt);
                SimAddPkt(true, false, false, shortPkt);
                SimAddPkt(true, true, true, longPkt);
                SimAddPkt(true, false, false, shortPkt);
                SimAddPkt(true, true, true, longPkt);
                SimAddPkt(true, false, false, shortPkt);
                SimAddPkt(true, false, false, shortPkt);
                SimAddPkt(true, true, true, longPkt);
                SimAddPkt(true, false, false, shortPkt);
                SimAddPkt(true, true, true, longPkt);
                SimAddPkt(true, false, false, shortPkt);
                SimAddPkt(true, false, false, shortPkt);
                SimAddPkt(true, true, true, longPkt);
                SimAddPkt(true, false, false, shortPkt);
                SimAddPkt(true, true, true, longPkt);
                SimAddPkt(true, false, false, shortPkt);
                SimAddPkt(true, false, false, shortPkt);
                SimAddPkt(true, true, true, longPkt);
                SimAddPkt(true, false, false, shortPkt);
                SimAddPkt(true, true, true, longPkt);
                SimAddPkt(true, false, false, shortPkt);
                // The final long packet of each burst passes false as its third flag, unlike the
                // earlier long packets.
                SimAddPkt(true, true, false, longPkt);
                SimAddHSTrail(32);
                SimSendHSBurst();
            }
            SimNewHS();
            SimAddHSZero(32);
            SimAddHSSync(0);
            SimAddPkt(true, false, false, new byte[] { 0x12, 0x13, 0x14, 0x55 });
            SimAddPkt(true, false, false, new byte[] { 0x12, 0x13, 0x14, 0x55 });
            SimAddPkt(true, false, false, new byte[] { 0x12, 0x13, 0x14, 0x55 });
            SimAddPkt(true, false, false, new byte[] { 0x12, 0x13, 0x14, 0x55 });
            // Only this last packet of the burst passes false as its first flag.
            SimAddPkt(false, false, false, new byte[] { 0x12, 0x13, 0x14, 0x55 });
            SimAddHSTrail(32);
            SimSendHSBurst();
            // This packet is added after SimSendHSBurst and before any new SimNewHS call.
            SimAddPkt(true, false, false, new byte[] { 0x12, 0x00, 0x00, 0x55 });
            SimSendBTA(10);
            SimSendLPDTPkt(true, false, false, new byte[] { 0x02, 0x03, 0x04, 0x55 });
            SimSendLPDTPkt(true, false, false, new byte[] { 0x11, 0x12, 0x00, 0x55});
            SimSendLPDTPkt(false, false, false, new byte[] { 0x12, 0x13, 0x14, 0x55 });
            SimSendBTA(10);
            SimNewHS();
            SimAddHSZero(32);
            SimAddHSSync(0);
            SimAddPkt(true, false, false, new byte[] { 0x12, 0x13, 0x14, 0x55 });
            SimAddHSTrail(32);
            SimSendHSBurst();
            SimSendEscPkts(1);
            SimSendSkewCalBurst(10);
            SimSendDummyLP();
        }

        public void SimSendProgram()
        {
            // The simulator is initialised with the current lane count before the video sequence,
            // so SimSendVideo relies on SimInit having run.
            SimInit(m_laneCnt);
            SimSendVideo();
        }

        /// <summary>
        /// mode selects the phases: 0 only arms the capture, 1 arms it, waits and uploads, 2 only
        /// uploads a capture armed earlier. Any other mode does nothing. captFifo stays null unless
        /// mode is 1 or 2, and the return value is 0 in every case.
        /// </summary>
        public int ProcCapt(int captSel, int mode, int trigSel, int trigCnt, int prefillCnt, out uint[] captFifo)
        {
            captFifo = null;

            if (mode == 0 || mode == 1)
                EnableProcCaptFifo(true, captSel, trigSel, trigCnt, prefillCnt);
            if (mode == 1)
                BelriTia.Util.Sleep(100);
            if (mode == 1 || mode == 2)
                UploadProcCaptFifo(out captFifo);
            return 0;
        }

        public int EnableProcCaptFifo(bool enable, int captSel, int trigSel, int trigCnt, int prefillCnt)
        {
            int rc = 0;

            if (enable)
            {
                // The prefill count goes to index 26 before the control word at 25 is written and
                // toggled, so the setting is in place before the capture is started.
                rc = m_comm.SetReg(26, prefillCnt);
                if (rc < 0) return rc;
                // Control word layout: trigSel in bits 4-5, captSel in bits 8-11, trigCnt in bits
                // 16-31; higher input bits are masked off. Example: trigSel 2, captSel 3, trigCnt
                // 100 give 0x20 | 0x300 | 0x640000 = 0x640320.
                int val = (trigSel & 0x3) << 4;
                val |= (captSel & 0xF) << 8;
                val |= (trigCnt & 0xFFFF) << 16;

                rc = m_comm.SetReg(25, val);
                if (rc < 0) return rc;

                rc = m_comm.ToggleReg(25, 1);
                if (rc < 0) return rc;
            }
            // Bit 2 of index 25 follows enable. With enable false, only this step runs and the
            // other fields keep their old values.
            rc = m_comm.SetOrClearRegField(25, 2, enable);

            return rc;
        }

        public int UploadProcCaptFifo(out uint[] captFifo)
        {
            int rc = 0;
            int cnt = 0;
            // 259 reads of 10 words each fill exactly 2590 entries.
            captFifo = new uint[2590];

            // The enable field is cleared before readout starts.
            rc = m_comm.SetOrClearRegField(25, 2, false);
            if (rc < 0) return rc;

            // Bit 8 of index 25 stays set for the whole readout and is cleared again after the
            // last row.
            m_comm.OrReg(25, 8);

            // Each pass reads indices 140 through 149 into the next ten array slots, then toggles
            // bit 4 of index 25 before the next pass. Return codes from these calls are not
            // checked, and 0 is returned.
            for (int j = 0; j < 259; j++)
            {
                for (int r = 0; r < 10; r++)
                {
                    m_comm.GetReg(140 + r, ref captFifo[cnt++]);
                }
                m_comm.ToggleReg(25, 4);
            }

            m_comm.AndNotReg(25, 8);

            return 0;
        }

        public void DebugTest()
        {

        }

        /// <summary>
        /// Reads one byte by setting the address at index 59 and then fetching the data. The lock
        /// keeps these two steps together against other code that locks m_comm. On success val is
        /// masked to 0..255; on failure the negative code is returned and val may be unchanged.
        /// </summary>
        public int ReadEEPROMByte(int addr, ref int val)
        {
            lock (m_comm)
            {
                int rc = m_comm.SetReg(59, addr);
                if (rc < 0) return rc;
                rc = m_comm.GetRData(4, 0x10000000L, 1, out val);
                if (rc < 0) return rc;
                val = val & 0xFF;
            }
            return 0;
        }

        /// <summary>
        /// Byte overload used by the float reader, which narrows the int result. On failure val
        /// receives whatever the int call left in tmp.
        /// </summary>
        public int ReadEEPROMByte(int addr, ref byte val)
        {
            int tmp = 0;
            int rc = ReadEEPROMByte(addr, ref tmp);
            val = (byte)tmp;
            return rc;
        }

        /// <summary>
        /// Little-endian 16-bit read: the low byte comes from addr and the high byte from addr + 1.
        /// For example, 0x34 and 0x12 give 0x1234. The result is never negative.
        /// </summary>
        public int ReadEEPROMShort(int addr, ref int val)
        {
            int rc;
            int val2 = 0;

            rc = ReadEEPROMByte(addr, ref val2);
            if (rc < 0) return rc;
            val = val2;

            rc = ReadEEPROMByte(addr + 1, ref val2);
            if (rc < 0) return rc;
            val = val | (val2 << 8);
            return 0;
        }

        /// <summary>
        /// Reads four consecutive bytes from addr upward and reinterprets them with
        /// BitConverter.ToSingle, which uses the machine's byte order. A failure on any byte
        /// returns at once and leaves val untouched.
        /// </summary>
        public int ReadEEPROMFloat(int addr, ref float val)
        {
            int rc;
            byte [] tmp = new byte[4];
            for (int j = 0; j < 4; j++)
            {
                rc = ReadEEPROMByte(addr++, ref tmp[j]);
                if (rc < 0) return rc;
            }
            val = BitConverter.ToSingle(tmp, 0);
            return 0;
        }

        /// <summary>
        /// Writes one byte, then waits 7 ms before any verify read. The verify read takes the same
        /// lock from inside this lock, which is allowed because C# locks are reentrant. Since the
        /// read-back is masked to 8 bits, verification only matches when val is within 0..255; a
        /// mismatch returns -113.
        /// </summary>
        public int WriteEEPROMByte(int addr, int val, bool verify)
        {
            int rc;
            lock (m_comm)
            {
                rc = m_comm.SetReg(59, addr);
                if (rc < 0) return rc;
                rc = m_comm.SetWData(4, 0x20000000L, new long[] { val } );
                if (rc < 0) return rc;
                Thread.Sleep(7);
                if (verify)
                { 
                    int vv = 0;
                    rc = ReadEEPROMByte(addr, ref vv);
                    if (rc < 0) return rc;
                    if (vv != val) return -113;
                }
            }
            return 0;
        }

        /// <summary>
        /// Stores the low byte at addr and the high byte at addr + 1, matching ReadEEPROMShort.
        /// Each byte is masked to 0..255 first, so verification can match.
        /// </summary>
        public int WriteEEPROMShort(int addr, int val, bool verify)
        {
            int rc = WriteEEPROMByte(addr, val & 0xFF, verify);
            if (rc < 0) return rc;
            rc = WriteEEPROMByte(addr + 1, (val >> 8) & 0xFF, verify);
            if (rc < 0) return rc;
            return 0;
        }

        /// <summary>
        /// Writes the four bytes from ExtensionMethods.GetBytes at addr..addr+3 in array order. The
        /// first failing byte stops the write, so earlier bytes stay written.
        /// </summary>
        public int WriteEEPROMFloat(int addr, float val, bool verify)
        {
            int rc;
            byte[] tmp = ExtensionMethods.GetBytes(val);
            for (int j = 0; j < 4; j++)
            {
                rc = WriteEEPROMByte(addr++, tmp[j], verify);
                if (rc < 0) return rc; 
            }
            return 0;
        }

        /// <summary>
        /// Layout in 16-bit little-endian words: 0 minDlyInPs[4], 2 maxDlyInPs[4], 4-11
        /// minDlyInPs[0..3], 12-19 maxDlyInPs[0..3], 20-27 recvDlySetPoint[0..3], 28-35
        /// sniffDlySetPoint[0..3], 36 recvDlySetPoint[4], 38 sniffDlySetPoint[4], 40 version, 42
        /// inputToRefSkewInPs. With no device the data is set to defaults and 0 is returned.
        /// </summary>
        public int ReadEEPROMData(DPhyDecoderHSEEPROMData data)
        {
            int rc;
            int addr = 0;

            if (!m_comm.DevPresent)
            {
                data.Default();
                return 0;
            }
            rc = ReadEEPROMShort(addr, ref data.minDlyInPs[4]);
            if (rc < 0) goto badexit;
            addr += 2;
            rc = ReadEEPROMShort(addr, ref data.maxDlyInPs[4]);
            if (rc < 0) return rc; // this one is kind of a sanity check, if its coming back with success, then the board is programmed
            addr += 2;

            for (int i = 0; i < 4; i++)
            {
                rc = ReadEEPROMShort(addr, ref data.minDlyInPs[i]);
                if (rc < 0) goto badexit;
                addr += 2;
            }
            for (int i = 0; i < 4; i++)
            {
                rc = ReadEEPROMShort(addr, ref data.maxDlyInPs[i]);
                if (rc < 0) goto badexit;
                addr += 2;
            }
            for (int i = 0; i < 4; i++)
            {
                rc = ReadEEPROMShort(addr, ref data.recvDlySetPoint[i]);
                if (rc < 0) goto badexit;
                addr += 2;
            }
            for (int i = 0; i < 4; i++)
            {
                rc = ReadEEPROMShort(addr, ref data.sniffDlySetPoint[i]);
                if (rc < 0) goto badexit;
                addr += 2;
            }
            rc = ReadEEPROMShort(addr, ref data.recvDlySetPoint[4]);
            if (rc < 0) goto badexit;
            addr += 2;
            rc = ReadEEPROMShort(addr, ref data.sniffDlySetPoint[4]);
            if (rc < 0) return rc;
            addr += 2;
            rc = ReadEEPROMShort(addr, ref data.version);
            if (rc < 0) return rc;
            addr += 2;
            // Any version outside 2..20 is treated as 1, and then the skew word at address 42 is
            // not read.
            if (data.version < 2 || data.version > 20)
                data.version = 1;
            if (data.version >= 2)
            { 
                rc = ReadEEPROMShort(addr, ref data.inputToRefSkewInPs);
                if (rc < 0) return rc;
                addr += 2;
            }
            // Data that fails CheckValid is replaced with defaults and -1 is returned. Only valid
            // data reaches DeriveCalDelays.
            if (data.CheckValid() < 0) goto badexit;
            data.DeriveCalDelays();
            return 0;
        badexit:
            data.Default();
            return -1;
        }

        /// <summary>
        /// Writes the same address layout that ReadEEPROMData reads, including version and skew at
        /// 40 and 42. With no device present it returns 0 without writing. A failure stops at that
        /// field and returns its code, leaving earlier fields already written.
        /// </summary>
        public int WriteEEPROMData(DPhyDecoderHSEEPROMData data, bool verify)
        {
            int rc;
            int addr = 0;

            if (!m_comm.DevPresent) return 0;

            rc = WriteEEPROMShort(addr, data.minDlyInPs[4], true);
            if (rc < 0) goto badexit;
            addr += 2;
            rc = WriteEEPROMShort(addr, data.maxDlyInPs[4], true);
            if (rc < 0) goto badexit;
            addr += 2;

            for (int i = 0; i < 4; i++)
            {
                rc = WriteEEPROMShort(addr, data.minDlyInPs[i], true);
                if (rc < 0) goto badexit;
                addr += 2;
            }
            for (int i = 0; i < 4; i++)
            {
                rc = WriteEEPROMShort(addr, data.maxDlyInPs[i], true);
                if (rc < 0) goto badexit;
                addr += 2;
            }
            for (int i = 0; i < 4; i++)
            {
                rc = WriteEEPROMShort(addr, data.recvDlySetPoint[i], true);
                if (rc < 0) goto badexit;
                addr += 2;
            }
            for (int i = 0; i < 4; i++)
            {
                rc = WriteEEPROMShort(addr, data.sniffDlySetPoint[i], true);
                if (rc < 0) goto badexit;
                addr += 2;
            }
            rc = WriteEEPROMShort(addr, data.recvDlySetPoint[4], true);
            if (rc < 0) goto badexit;
            addr += 2;
            rc = WriteEEPROMShort(addr, data.sniffDlySetPoint[4], true);
            if (rc < 0) goto badexit;
            addr += 2;
            rc = WriteEEPROMShort(addr, data.version, true);
            if (rc < 0) goto badexit;
            addr += 2;
            rc = WriteEEPROMShort(addr, data.inputToRefSkewInPs, true);
            if (rc < 0) goto badexit;
            addr += 2;
        	return 0;
        badexit:
            return rc;
        }

        public bool IsOffline()
        {
            return (!m_comm.DevPresent);
        }

        /// <summary>
        /// Returns bits 12-15 of register 0x86 as a value from 0 to 15, or the negative read code.
        /// For example, 0x3000 gives 3.
        /// </summary>
        public int ReadHWJumpers()
        {
            int reg = 0;
            int rc = m_comm.GetReg(0x86, ref reg);
            if (rc < 0) return rc;
            return (reg >> 12) & 0xF;
        }

        /// <summary>
        /// Rev B is reported when bit 12 of register 0x86 is clear. Offline, a connection error or
        /// a failed read all give false.
        /// </summary>
        public bool IsRevBHW()
        {
            if (IsOffline() || m_errorConnection) return false;
            int reg86 = 0;
            if (m_comm.GetReg(0x86, ref reg86) < 0)
                return false;
            return !((reg86 & 0x1000) != 0);
        }

        /// <summary>
        /// Offline, a connection error or a failed version read all report no scrambling support.
        /// Otherwise the FPGA version must be at least 2.1.
        /// </summary>
        public bool FwSupportsScrambling()
        {
            if (IsOffline() || m_errorConnection) return false;
            float fpgaVersion = 0;
            if (G.m_comm.GetFPGAVersion(0, ref fpgaVersion) < 0)
                return false;
            return (fpgaVersion >= 2.1f);
        }

        public bool FwSupportsTrigOnGPInput()
        {
            if (IsOffline() || m_errorConnection) return true;  // return the one that matches the sucessfully programmed bit file
            float fpgaVersion = 0;
            // Once online, a failed version read gives false and support needs FPGA version 2.3 or
            // later.
            if (G.m_comm.GetFPGAVersion(0, ref fpgaVersion) < 0)
                return false;
            return (fpgaVersion >= 2.3f);
        }

        /// <summary>
        /// Compares the session register with m_session, which was last written by NewSession. A
        /// mismatch returns -148 and a read failure returns its own code.
        /// </summary>
        public int CheckSession()
        {
            int val = 0;
            int rc = m_comm.GetReg(FPGA.SESSION_ID_INX, ref val);
            if (rc < 0) return rc;
            if (val != m_session)
                return -148;
            return 0;
        }

        public int NewSession()
        {
            // Calibration is reloaded into m_calData first. If that fails, m_session is not
            // incremented and the register is not written.
            int rc = ReadEEPROMData(m_calData);
            if (rc < 0) return rc;
            m_session++;
            rc = m_comm.SetReg(FPGA.SESSION_ID_INX, m_session);
            return rc;
        }

        public void SetCalData(DPhyDecoderHSEEPROMData data)
        {
            m_calData = data;
        }

        /// <summary>
        /// Returns the command code in bits 0-7, a DCS command in bits 8-15 and a flag that selects
        /// the table region. The first name match wins, in this order: the CSI or DSI command list,
        /// then (DSI only) the DCS list, then the custom dictionary. An unknown name gives -1.
        /// </summary>
        public int FindLkupInx(string cmdName)
        {
            List<CmdDef> s;
            if (G.m_isCSI)
                s = CmdDefs.m_CSICmdDefList;
            else
                s = CmdDefs.m_DSICmdDefList;
            foreach (CmdDef d in s)
                if (d.name == cmdName)
                {
                    // Group 2 commands are tagged as peripheral, and all others in the list as
                    // normal host.
                    if (d.cmdGroup == 2)
                        return PERIPHERAL_HOST_FLAG_SEL | d.cmdCode;
                    return NORMAL_HOST_FLAG_SEL | d.cmdCode;
                }
            if (G.m_isDSI)
            {
                foreach (DCSCmdDef d in CmdDefs.m_DCSAllCmdsList)
                    if (d.name == cmdName)
                    {
                        // Code 57 is the long DCS write and gets the long flag; every other DCS
                        // entry gets the short flag. Both carry the DCS command byte in bits 8-15.
                        if (d.cmdCode == 57 /* cmd_long */ )
                            return DCS_LONG_FLAG_SEL | (d.DCSCmd << 8) | d.cmdCode;
                        return DCS_SHORT_FLAG_SEL | (d.DCSCmd << 8) | d.cmdCode;
                    }
            }
            if (m_customLkupInxDict.ContainsKey (cmdName))
            {
                return m_customLkupInxDict[cmdName];
            }
            return -1;
        }

        /// <summary>
        /// Builds a 1024-entry table of 0/1 flags; it stays all zero unless the trigger type is
        /// LKUP. Normal host codes go in 0x000-0x0FF, DCS command bytes in 0x100-0x1FF and
        /// peripheral codes from 0x200.
        /// </summary>
        public int[] BuildTrigLkup()
        {
            int[] lkup = new int[1024];

            if (m_trigType == (int)Received.TRIGGER_TYPE.LKUP)
            {
                foreach (string s in GetCheckedNodes(TriggerTreeView))
                {
                    int lkupCmdCode = FindLkupInx(s);
                    if (lkupCmdCode >= 0)
                    {
                        int cmdCode = lkupCmdCode & 0xFF;
                        int data = (lkupCmdCode >> 8) & 0xFF;
                        if ((lkupCmdCode & NORMAL_HOST_FLAG_SEL) != 0)
                        {
                            int offset = 0x000;
                            // A normal code below 64 is set in all four 64-entry blocks, so it
                            // matches whatever the top two bits of the 8-bit index are. For
                            // example, code 5 sets entries 5, 69, 133 and 197. Codes of 64 and
                            // above set a single entry.
                            if (cmdCode < 64)
                            {
                                for (int l = 0; l < 4; l++)
                                    lkup[offset + (l << 6) + cmdCode] = 1;
                            }
                            else
                            {
                                lkup[offset + cmdCode] = 1;
                            }
                        }
                        else if ((lkupCmdCode & PERIPHERAL_HOST_FLAG_SEL) != 0)
                        {
                            int offset = 0x200;
                            for (int l = 0; l < 4; l++)
                                lkup[offset + (l << 6) + cmdCode] = 1;
                        }
                        else
                        {
                            // DCS entries are indexed by the DCS command byte taken from bits
                            // 8-15, not by the packet code.
                            int offset = 0x100;
                            lkup[offset + data] = 1;
                        }
                    }
                }
            }
            return lkup;
        }

        /// <summary>
        /// Tests bit dataID of a 256-bit table held in four longs: word dataID / 64, bit dataID %
        /// 64. For example, 0x69 (105) reads word 1, bit 41. BuildLongPktLkup must have run first,
        /// and dataID must be in 0..255.
        /// </summary>
        public bool IsLongPkt(int dataID)
        {
            int arrInx = dataID >> 6;
            return (((m_longPktLkup[arrInx] >> (dataID & 63)) & 0x1) != 0);
        }

        public void BuildLongPktLkup()
        {
            m_longPktLkup = new long[4] { 0, 0, 0, 0 };

            int[] arrDefaultLongPkts;

           if (G.m_isDSI)
            {
                arrDefaultLongPkts = new int[] { // these are dsi long pkts
                    9,      25,     41,     57,
                    10,     11,     12,     28,
                    44,     13,     29,     61,
                    14,     30,     46,     62
                };
                // A type below 64 is set in all four words, so every ID sharing the low six bits
                // matches. For example, type 41 marks IDs 41, 105, 169 and 233. An entry in the
                // custom short dictionary always removes the type from the table.
                for (int g = 0; g < 64; g++) // for DSI, if in custom list, these are defined as long pkt, so need to set in lkup
                {
                    if (m_customLongPktDict.ContainsValue(g) || arrDefaultLongPkts.Contains(g))
                    {
                        if (!m_customShortPktDict.ContainsValue(g))  // but only if not in short pkt dict "override", in which case don't call it a long packet
                        {
                            for (int l = 0; l < 4; l++)
                                m_longPktLkup[l] |= 1L << g;
                        }
                    }
                }
            }
            else // CSI, gen long pkts are 16..63
            {
                for (int g = 0; g < 64; g++) // for CSI, datatypes >= 16 are long pkts with some exceptions
                {
                    if (m_customLongPktDict.ContainsValue(g) || g >= 16)
                    {
                        if (!m_customShortPktDict.ContainsValue(g))  // but only if not in short pkt dict "override", in which case don't call it a long packet
                        {
                            for (int l = 0; l < 4; l++)
                                m_longPktLkup[l] |= 1L << g;
                        }
                    }
                }
            }
            // Custom codes 64-255 set only their own word. For long values C# uses only the low
            // six bits of the shift count, so 1L << b is bit b % 64; for example, 70 sets word 1,
            // bit 6.
            for (int b = 64; b < 256; b++) // not relevant for DSI but look in the custom "override" dict
            {
                if (m_customLongPktDict.ContainsValue(b) & !m_customShortPktDict.ContainsValue(b))
                {
                    m_longPktLkup[b / 64] |= 1L << b;
                }
            }
        }

        public int SendTriggerConfig()
        {
            int rc = 0;

            bool escTrig = (m_trigType == (int)Received.TRIGGER_TYPE.LP_ESC ||
                            m_trigType == (int)Received.TRIGGER_TYPE.MIPI_REMOTE);

            // Both tables are rebuilt here from the current settings, so any change to the custom
            // packet dictionaries or the checked trigger nodes takes effect on the next call.
            BuildLongPktLkup();
            int[] indList = BuildTrigLkup();

            int onOffBits = 0;
            // Bit l-1 of onOffBits is set for each trigger row 1-6 whose combo box is at index 0
            // ("OFF").
            for (int l = 1; l < 7; l++)  // l = trigOp index (first is don't care)
                if ((m_triggerGrid[l][1] as ComboBox).SelectedIndex == 0) // equal to zero is "OFF"
                    onOffBits |= 1 << (l - 1);

            rc = ParseTriggerEq(m_trigType, m_trigEq, onOffBits, ref m_trigEqLkup);
            if (rc < 0) return rc;
            int opCnt = 6;  // ignore the 7th
            long[] eqBits = m_trigEqLkup;
            int[] opInx = m_triggerOpIndexes;
            int[] mask = m_triggerMasks;
            int[] value = m_triggerValues;
            // Escape and remote triggers replace the equation with every odd bit set in both words
            // (0xAAAAAAAAAAAAAAAA), and replace the term arrays with zeros except term 1, which
            // gets op index 1 and mask 0xFFFF. m_trigEqLkup and the configured terms are not
            // changed.
            if (escTrig)
            {
                eqBits = new long[2];
                for (int j = 1; j < 64; j += 2)
                    eqBits[0] |= 1L << j;
                eqBits[1] = eqBits[0];
                opInx = new int[opCnt + 1];
                mask = new int[opCnt + 1];
                value = new int[opCnt + 1];
                opInx[1] = 1;
                mask[1] = 0xFFFF;
            }

            // The whole upload runs under one lock so other code that locks m_comm cannot
            // interleave writes into the shared WDATA registers between a fill and its toggle.
            lock (m_comm)
            {
                rc = m_comm.SetWData(FPGA.TRIG_CTL_INX, FPGA.TERM_OP_WRITE, opInx, 1, opCnt);
                if (rc < 0) return rc;
                rc = m_comm.SetWData(FPGA.TRIG_CTL_INX, FPGA.TERM_MASK_WRITE, mask, 1, opCnt);
                if (rc < 0) return rc;
                rc = m_comm.SetWData(FPGA.TRIG_CTL_INX, FPGA.TERM_VAL_WRITE, value, 1, opCnt);
                if (rc < 0) return rc;
                rc = m_comm.SetWData(FPGA.TRIG_CTL_INX, FPGA.TERM_SHIFT_WRITE, m_triggerOffIndexes, 1, opCnt);
                if (rc < 0) return rc;
                for (int i = 0; i < 1024; i++)
                {
                    // Each of the 1024 entries is written as a {value, index} pair, in index
                    // order.
                    rc = m_comm.SetWData(FPGA.TRIG_CTL_INX, FPGA.TRIG_LKUP_WRITE, new long[] { indList[i], i });
                    if (rc < 0) return rc;
                }

                for (int i = 0; i < 4; i++)
                {
                    // Each 64-bit word is split into two 32-bit registers: the cast keeps the low
                    // half and the shift gives the high half. The four words fill WDATA_INX
                    // through WDATA_INX+7 before WRITE_LONG_PKT_LKUP latches them.
                    rc = m_comm.SetReg(FPGA.WDATA_INX + 2 * i, (int)(m_longPktLkup[i]     ));
                    if (rc < 0) return rc;
                    rc = m_comm.SetReg(FPGA.WDATA_INX + 2 * i + 1, (int)(m_longPktLkup[i] >> 32));
                    if (rc < 0) return rc;
                }
                rc = m_comm.ToggleReg(FPGA.HDR_DET_INX, FPGA.WRITE_LONG_PKT_LKUP);
                if (rc < 0) return rc;

                // Only the first four WDATA registers are refilled for the two equation words
                // before TRIG_EQ_WRITE is toggled.
                for (int i = 0; i < 2; i++)
                {
                    rc = m_comm.SetReg(FPGA.WDATA_INX + 2 * i, (int)(eqBits[i]));
                    if (rc < 0) return rc;
                    rc = m_comm.SetReg(FPGA.WDATA_INX + 2 * i + 1, (int)(eqBits[i] >> 32));
                    if (rc < 0) return rc;
                }

                rc = m_comm.ToggleReg(FPGA.TRIG_CTL_INX, FPGA.TRIG_EQ_WRITE);
                if (rc < 0) return rc;

                int trigOnGP = 0;
                if (G.m_isDSI)
                {
                    // Lookup entries 5, 0x15, 6 and 0x39 become bits 0-3 of trigOnGP.
                    if (indList[5] != 0) trigOnGP |= 1;  // DSI only - These are general purpose input bits, 1 2 and 4 are small packet EOT sync errors
                    if (indList[0x15] != 0) trigOnGP |= 2;
                    if (indList[6] != 0) trigOnGP |= 4;
                    if (indList[0x39] != 0) trigOnGP |= 8;
                }
                // Register 57 is written last: trigger type shifted by TRIG_MODE0, bit 4 always
                // set, and trigOnGP in bits 8-11.
                int val = (m_trigType << FPGA.TRIG_MODE0);
                int sniffPhyOnly = 1;
                val |= (sniffPhyOnly << 4);
                val |= (trigOnGP << 8);
                rc = m_comm.SetReg (57, val);
                if (rc < 0) return rc;
            }
            return rc;
        }
        public int ERRStatus(int rc, string errMsg)
        {
            return ERRStatus(rc, errMsg, true);
        }

        /// <summary>
        /// Reports through ERR.RErr and Status and returns ERR.m_errorCode, not rc itself.
        /// </summary>
        public int ERRStatus(int rc, string errMsg, bool verbose)
        {
            ERR.RErr(rc, errMsg);
            Status(ERR.m_errorMsg);
            return ERR.m_errorCode;
        }

        /// <summary>
        /// Sweeps the clock delay around the nominal set point, counts errors at each step, and
        /// then moves to the centre of the best error-free run. Returns the window width in ps, or
        /// a negative code. Rev B hardware uses an error-select bit of -1 and a count setting of 1;
        /// other hardware uses 0x14 and 4.
        /// </summary>
        public int MeasClkWindow()
        {
            bool revB = IsRevBHW();
            int rc;
            int errSelBit = (revB) ? -1 : 0x14;
            int noCntBits = (revB) ? 0x1 : 0x4;

            double psPerTap = m_calData.psPerDlyTick[4];
            // One bit period in ps divided by ps per tap gives the half-width of the sweep in
            // taps. For example, 1000 Mbps gives 1000 ps, and at 10 ps per tap that is 100 taps.
            double sampThresholdInPs = (1000000 / (m_hsBitRate)) / psPerTap; // ps

            if (m_hsBitRate <= 0 || m_hsBitRate > 1000000)
                return ERRStatus(-1, 
                    System.String.Format("HS Bit Rate is invalid ({0})  Units are Mbps.", m_hsBitRate));
            CheckAndUpdateHSBitRate(true);
            SetClockDelay();
            int nomClkSetPt = m_calData.QuadClkSetPoint(m_recvMode, m_hsBitRate);
            int startSetPt;
            int endSetPt;
            // The half-width is capped at 1500 ps worth of taps (150 at 10 ps per tap). The range
            // is then clamped to taps 0..1023; for example, nominal 500 sweeps 400..600.
            int startEndMargin = (int)(1500.0 / psPerTap);
            if (sampThresholdInPs > startEndMargin)
                sampThresholdInPs = startEndMargin;
            startSetPt = nomClkSetPt - (int)sampThresholdInPs;
            if (startSetPt < 0)
                startSetPt = 0;
            endSetPt = nomClkSetPt + (int)sampThresholdInPs;
            if (endSetPt > 1023)
                endSetPt = 1023;

            int numScans = 150;
            // The step is the range divided by 151. For example, 200 / 151 ≈ 1.32 taps per step
            // over 150 scans. If the step falls below one tap, one scan is made per tap instead.
            double windowPerMeasuredPoint = (endSetPt - startSetPt) / (double)(numScans + 1);  // measure a window slightly smaller than tap size

            if (windowPerMeasuredPoint < 1)
            {
                windowPerMeasuredPoint = 1;
                numScans = endSetPt - startSetPt + 1;
            }
            try
            {
                // m_ignoreEvent stays true and status updates stay off while the loop changes
                // HSClockAdjustUpDown; the finally block restores both and resends control data on
                // every exit path.
                m_ignoreEvent = true;
                EnableStatusUpdate(false);
                int[] numErrs = new int[numScans];
                bool succ = false;
                for (int i = 0; i < numScans; i++)
                {
                    int clkSetPt = (int)(startSetPt + i * windowPerMeasuredPoint);
                    rc = WriteClockDelaySetting(clkSetPt);
                    if (rc < 0)
                        return ERRStatus(-1, "Error " + rc + " writing clock delay setting.");
                    int adj = (int)((clkSetPt - nomClkSetPt) * psPerTap);
                    HSClockAdjustUpDown.Value = (decimal)(adj);
                    string msg = System.String.Format("Measuring at clock delay {0} ps: ", adj);
                    rc = CalMeas(noCntBits, errSelBit, ref numErrs[i]);
                    // The sweep fails only if no scan at all returns 0.
                    succ |= (rc == 0);
                    if (rc == 0)
                        msg += System.String.Format("  errCnt = {0}", numErrs[i]);
                    else
                        msg += "  too few packets received";
                    Status(msg);
                }
                if (!succ)
                    return ERRStatus(-1, "Measurement failed: too few packets received for all clock delays.  Is valid traffic being sent on the DPhy bus?");
                int bestStart = 0;
                int bestWindow = 0;
                CalFindBest(numErrs, ref bestStart, ref bestWindow);
                if (bestWindow > 0)
                {
                    // bestStart and bestWindow are in scan steps. Centre = startSetPt + (bestStart
                    // + bestWindow / 2) * step. For example, 400 + (40 + 15) * 1.32 gives tap 472,
                    // an adjustment of (472 - 500) * 10 = -280 ps and a width of 30 * 1.32 * 10 =
                    // 396 ps.
                    int clkSetPt = (int)(bestStart * windowPerMeasuredPoint + bestWindow * windowPerMeasuredPoint / 2) + startSetPt;
                    int ps = (int)(bestWindow * windowPerMeasuredPoint * psPerTap);

                    m_clockAdjust = (int)((clkSetPt - nomClkSetPt) * psPerTap);
                    if ((decimal)m_clockAdjust < HSClockAdjustUpDown.Minimum || (decimal)m_clockAdjust > HSClockAdjustUpDown.Maximum)
                        return ERRStatus(-1, "Internal error: clock adjustment out of range.");
                    HSClockAdjustUpDown.Value = (decimal)m_clockAdjust;
                    Status(System.String.Format("Best valid clock window found at {0} ps (window size = {1} ps).", m_clockAdjust, ps));
                    return ps;
                }
                // With no error-free window, the control returns to the m_clockAdjust value it
                // held before the sweep.
                HSClockAdjustUpDown.Value = (decimal)m_clockAdjust;
                return ERRStatus(-1, "Can't find clock delay adjustment that has no errors.");
            }
            finally
            {
                EnableStatusUpdate(true);
                m_ignoreEvent = false;
                SendControlData(true, false, false);
            }
        }
        /// <summary>
        /// The up-down limits are set to the ps range that keeps the tap within 0..1023. For
        /// example, nominal 500 at 10 ps per tap gives -5000..5230. The current ps value is then
        /// converted to taps by truncating division, so 285 ps adds 28 taps and writes 528.
        /// </summary>
        public int SetClockDelay()
        {
            if (m_hsBitRate <= 0 || m_hsBitRate > 1000000)
                return ERRStatus(-1,
                    System.String.Format("HS Bit Rate is invalid ({0})  Units are Mbps.", m_hsBitRate));
            int clkSetPt = m_calData.QuadClkSetPoint(m_recvMode, m_hsBitRate);
            double psPerTap = m_calData.psPerDlyTick[4];
            if (psPerTap > 0)
            {
                HSClockAdjustUpDown.Minimum = (int)(-clkSetPt * psPerTap);
                HSClockAdjustUpDown.Maximum = (int)((1023 - clkSetPt) * psPerTap);
            }
            m_clockAdjust = (int)HSClockAdjustUpDown.Value;
            int tapAdj = (int)(m_clockAdjust / psPerTap);
            int setPt = clkSetPt + tapAdj;
            return WriteClockDelaySetting(setPt);
        }

        /// <summary>
        /// Shorthand overloads: the receive-configuration-only flag defaults to false, and the
        /// third argument defaults to true.
        /// </summary>
        public int SendControlData(bool updateStats)
        {
            return SendControlData(updateStats, false, true);
        }

        public int SendControlData(bool updateStats, bool recvCfgOnly)
        {
            return SendControlData(updateStats, recvCfgOnly, true);
        }
    }
}
