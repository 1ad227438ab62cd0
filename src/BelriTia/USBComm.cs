using System;
using System.IO;
using CyUSB;

namespace BelriTia
{
    /// <summary>
    /// USB link to one instrument through the CyUSB library: PLD registers, FPGA registers (with
    /// the WDATA/RDATA staging registers), bulk reads and writes of FPGA address windows, FPGA
    /// configuration (SOF) and PLD flash programming.
    /// </summary>
    public class USBComm
    {
        // Vendor requests on the control endpoint. Addresses and counts are little-endian.
        const byte REQ_PLD_READ = 0xB0;      // Value = PLD reg; 1 byte in
        const byte REQ_PLD_WRITE = 0xB1;     // Value = PLD reg, Index = value
        const byte REQ_REG_READ = 0xB2;      // Value = FPGA reg; 4 bytes in
        const byte REQ_REG_WRITE = 0xB3;     // Value = FPGA reg; 4 bytes out
        const byte REQ_FPGA_WINDOW = 0xB4;   // Value | Index << 16 = window; 8 bytes out {count, flags}; then bulk
        const byte REQ_SOF_START = 0xB5;     // Value = select; 4 bytes out {length}; then bulk out
        const byte REQ_SOF_END = 0xB6;       // Value = select; 1 byte in, 0 = configured
        const byte REQ_FLASH_ERASE = 0xB7;   // Value = PLD select, Index = 1 for the new flash
        const byte REQ_FLASH_WRITE = 0xB8;   // Value = PLD select; 4 bytes out {addr}; then bulk out
        const byte REQ_FLASH_READ = 0xB9;    // Value = PLD select, Index = flash select; 8 bytes out {addr, count}; then bulk in

        const int WDATA = 40;                // 10 staging registers 40-49
        const int RDATA = 140;               // 10 read-back registers 140-149
        const int DATA_REGS = 10;
        const int BULK_CHUNK = 0x100000;
        const int FLASH_BLOCK = 0x10000;

        USBDeviceList m_devList;
        CyUSBDevice m_dev;
        int m_vid;
        int m_pid;
        int m_serNum;
        bool m_lost;
        bool m_newFlash;

        /// <summary>
        /// Serial number of the open unit, 0 when none is open.
        /// </summary>
        public int SerNum
        {
            get { return m_serNum; }
        }

        /// <summary>
        /// A unit is open and has not gone away.
        /// </summary>
        public bool DevPresent
        {
            get { return m_dev != null && !m_lost; }
        }

        /// <summary>
        /// The open unit went away and is attached again (re-enumerated), so its state is lost.
        /// </summary>
        public bool DevRecon
        {
            get { return m_dev != null && m_lost && ListedUnit() != null; }
        }

        public bool IsUSB2
        {
            get { return m_dev != null && m_dev.bHighSpeed; }
        }

        /// <summary>
        /// Opens the unit with this VID, PID and serial number; serial 0 only closes (offline).
        /// </summary>
        public int Open(int vid, int pid, int serNum)
        {
            lock (this)
            {
                if (m_devList != null)
                {
                    m_devList.Dispose();
                }
                m_devList = null;
                m_dev = null;
                m_serNum = 0;
                m_lost = false;
                if (serNum == 0)
                {
                    return 0;
                }
                m_vid = vid;
                m_pid = pid;
                USBDeviceList list = new USBDeviceList(CyConst.DEVICES_CYUSB);
                CyUSBDevice dev = FindUnit(list, vid, pid, serNum);
                if (dev == null)
                {
                    list.Dispose();
                    return -1;
                }
                m_devList = list;
                m_dev = dev;
                m_serNum = serNum;
                return 0;
            }
        }

        static CyUSBDevice FindUnit(USBDeviceList list, int vid, int pid, int serNum)
        {
            foreach (USBDevice d in list)
            {
                CyUSBDevice cd = d as CyUSBDevice;
                if (cd != null && cd.VendorID == vid && cd.ProductID == pid && cd.SerialNumber == serNum.ToString())
                {
                    return cd;
                }
            }
            return null;
        }

        // The open unit's serial in a fresh enumeration.
        CyUSBDevice ListedUnit()
        {
            using (USBDeviceList list = new USBDeviceList(CyConst.DEVICES_CYUSB))
            {
                return FindUnit(list, m_vid, m_pid, m_serNum);
            }
        }

        // A failed transfer: if the unit is no longer listed, it has gone away.
        int XferFailed()
        {
            if (ListedUnit() == null)
            {
                m_lost = true;
            }
            return -1;
        }

        int Control(byte req, int value, int index, bool toDevice, byte[] buf, int len)
        {
            lock (this)
            {
                if (m_dev == null)
                {
                    return -1;
                }
                CyControlEndPoint ep = m_dev.ControlEndPt;
                ep.Target = CyConst.TGT_DEVICE;
                ep.ReqType = CyConst.REQ_VENDOR;
                ep.Direction = toDevice ? CyConst.DIR_TO_DEVICE : CyConst.DIR_FROM_DEVICE;
                ep.ReqCode = req;
                ep.Value = (ushort)value;
                ep.Index = (ushort)index;
                if (buf == null)
                {
                    buf = new byte[0];
                }
                int n = len;
                if (!ep.XferData(ref buf, ref n) || n != len)
                {
                    return XferFailed();
                }
                return 0;
            }
        }

        int BulkOut(byte[] data, long off, int cnt)
        {
            byte[] buf = new byte[Math.Min(cnt, BULK_CHUNK)];
            while (cnt > 0)
            {
                int n = Math.Min(cnt, BULK_CHUNK);
                Array.Copy(data, off, buf, 0, n);
                int len = n;
                if (!m_dev.BulkOutEndPt.XferData(ref buf, ref len) || len != n)
                {
                    return XferFailed();
                }
                off += n;
                cnt -= n;
            }
            return 0;
        }

        int BulkIn(byte[] data, long off, int cnt)
        {
            byte[] buf = new byte[Math.Min(cnt, BULK_CHUNK)];
            while (cnt > 0)
            {
                int n = Math.Min(cnt, BULK_CHUNK);
                int len = n;
                if (!m_dev.BulkInEndPt.XferData(ref buf, ref len) || len != n)
                {
                    return XferFailed();
                }
                Array.Copy(buf, 0, data, off, n);
                off += n;
                cnt -= n;
            }
            return 0;
        }

        static byte[] Words(params long[] w)
        {
            byte[] b = new byte[4 * w.Length];
            for (int i = 0; i < w.Length; i++)
            {
                Array.Copy(BitConverter.GetBytes((uint)w[i]), 0, b, 4 * i, 4);
            }
            return b;
        }

        //--------------------------------------------------------
        //  PLD
        //
        public int ReadPLD(int addr, ref byte val)
        {
            byte[] buf = new byte[1];
            int status = Control(REQ_PLD_READ, addr, 0, false, buf, 1);
            if (status < 0)
            {
                return status;
            }
            val = buf[0];
            return 0;
        }

        public int WritePLD(int addr, int val)
        {
            return Control(REQ_PLD_WRITE, addr, val & 0xFF, true, null, 0);
        }

        /// <summary>
        /// Selects the flash programming of PLD version 1.2 and later.
        /// </summary>
        public void SetNewFlash(bool newFlash)
        {
            m_newFlash = newFlash;
        }

        //--------------------------------------------------------
        //  FPGA registers
        //
        public int GetReg(int reg, ref uint val)
        {
            byte[] buf = new byte[4];
            int status = Control(REQ_REG_READ, reg, 0, false, buf, 4);
            if (status < 0)
            {
                return status;
            }
            val = BitConverter.ToUInt32(buf, 0);
            return 0;
        }

        public int GetReg(int reg, ref int val)
        {
            uint v = 0;
            int status = GetReg(reg, ref v);
            if (status < 0)
            {
                return status;
            }
            val = (int)v;
            return 0;
        }

        public int SetReg(int reg, uint val)
        {
            return Control(REQ_REG_WRITE, reg, 0, true, BitConverter.GetBytes(val), 4);
        }

        public int SetReg(int reg, int val)
        {
            return SetReg(reg, (uint)val);
        }

        public int OrReg(int reg, long mask)
        {
            lock (this)
            {
                uint v = 0;
                int status = GetReg(reg, ref v);
                if (status < 0)
                {
                    return status;
                }
                return SetReg(reg, v | (uint)mask);
            }
        }

        public int AndNotReg(int reg, long mask)
        {
            lock (this)
            {
                uint v = 0;
                int status = GetReg(reg, ref v);
                if (status < 0)
                {
                    return status;
                }
                return SetReg(reg, v & ~(uint)mask);
            }
        }

        /// <summary>
        /// Pulses the mask bits: set, then clear.
        /// </summary>
        public int ToggleReg(int reg, long mask)
        {
            lock (this)
            {
                uint v = 0;
                int status = GetReg(reg, ref v);
                if (status < 0)
                {
                    return status;
                }
                status = SetReg(reg, v | (uint)mask);
                if (status < 0)
                {
                    return status;
                }
                return SetReg(reg, v & ~(uint)mask);
            }
        }

        public int SetOrClearRegField(int reg, long mask, bool set)
        {
            return set ? OrReg(reg, mask) : AndNotReg(reg, mask);
        }

        /// <summary>
        /// Writes val into the width bits of reg starting at bit pos, keeping the other bits.
        /// </summary>
        public int SetRegField(int reg, long val, int pos, int width)
        {
            uint mask = (width >= 32 ? 0xFFFFFFFF : ((1u << width) - 1)) << pos;
            lock (this)
            {
                uint v = 0;
                int status = GetReg(reg, ref v);
                if (status < 0)
                {
                    return status;
                }
                return SetReg(reg, (v & ~mask) | (((uint)val << pos) & mask));
            }
        }

        /// <summary>
        /// Stages cnt words from data[off] in WDATA (regs 40..) and pulses the strobe bits of reg.
        /// </summary>
        int WData(int reg, long strobe, long[] data, int off, int cnt)
        {
            if (data == null || cnt < 0 || cnt > DATA_REGS || off < 0 || off + cnt > data.Length)
            {
                return -108;
            }
            lock (this)
            {
                for (int i = 0; i < cnt; i++)
                {
                    int status = SetReg(WDATA + i, (uint)data[off + i]);
                    if (status < 0)
                    {
                        return status;
                    }
                }
                return ToggleReg(reg, strobe);
            }
        }

        static long[] ToLongs(int[] data)
        {
            return data == null ? null : Array.ConvertAll(data, v => (long)v);
        }

        public int SetWData(int reg, long strobe, long[] data)
        {
            return WData(reg, strobe, data, 0, data == null ? 0 : data.Length);
        }

        public int SetWData(int reg, long strobe, int[] data)
        {
            return WData(reg, strobe, ToLongs(data), 0, data == null ? 0 : data.Length);
        }

        public int SetWData(int reg, long strobe, uint[] data)
        {
            long[] d = data == null ? null : Array.ConvertAll(data, v => (long)v);
            return WData(reg, strobe, d, 0, data == null ? 0 : data.Length);
        }

        /// <summary>
        /// Stages data[off .. off+cnt) only.
        /// </summary>
        public int SetWData(int reg, long strobe, int[] data, int off, int cnt)
        {
            return WData(reg, strobe, ToLongs(data), off, cnt);
        }

        /// <summary>
        /// Pulses the strobe bits of reg, then reads cnt words from RDATA (regs 140..).
        /// </summary>
        int RData(int reg, long strobe, uint[] data)
        {
            if (data.Length > DATA_REGS)
            {
                return -108;
            }
            lock (this)
            {
                int status = ToggleReg(reg, strobe);
                if (status < 0)
                {
                    return status;
                }
                for (int i = 0; i < data.Length; i++)
                {
                    status = GetReg(RDATA + i, ref data[i]);
                    if (status < 0)
                    {
                        return status;
                    }
                }
                return 0;
            }
        }

        /// <summary>
        /// Reads cnt RDATA words after the strobe; val gets the first.
        /// </summary>
        public int GetRData(int reg, long strobe, int cnt, out int val)
        {
            val = 0;
            if (cnt < 1)
            {
                return -108;
            }
            uint[] d = new uint[cnt];
            int status = RData(reg, strobe, d);
            if (status < 0)
            {
                return status;
            }
            val = (int)d[0];
            return 0;
        }

        public int GetRData(int reg, long strobe, ref uint val)
        {
            uint[] d = new uint[1];
            int status = RData(reg, strobe, d);
            if (status < 0)
            {
                return status;
            }
            val = d[0];
            return 0;
        }

        /// <summary>
        /// A null array is made to hold all ten RDATA words; otherwise its length is read.
        /// </summary>
        public int GetRData(int reg, long strobe, ref uint[] data)
        {
            uint[] d = data ?? new uint[DATA_REGS];
            int status = RData(reg, strobe, d);
            if (status < 0)
            {
                return status;
            }
            data = d;
            return 0;
        }

        public int GetRData(int reg, long strobe, ref int[] data)
        {
            uint[] d = new uint[data == null ? DATA_REGS : data.Length];
            int status = RData(reg, strobe, d);
            if (status < 0)
            {
                return status;
            }
            data = Array.ConvertAll(d, v => (int)v);
            return 0;
        }

        //--------------------------------------------------------
        //  FPGA address windows (bulk)
        //
        public int ReadFPGA(long addr, int cnt, int flags, byte[] data, uint dataOff)
        {
            if (cnt < 0 || data == null || dataOff + (long)cnt > data.Length)
            {
                return -108;
            }
            lock (this)
            {
                int status = Control(REQ_FPGA_WINDOW, (int)(addr & 0xFFFF), (int)(addr >> 16), true, Words(cnt, flags), 8);
                if (status < 0)
                {
                    return status;
                }
                return BulkIn(data, dataOff, cnt);
            }
        }

        public int WriteFPGA(long addr, int cnt, int flags, byte[] data, int dataOff)
        {
            if (cnt < 0 || data == null || dataOff < 0 || dataOff + (long)cnt > data.Length)
            {
                return -108;
            }
            lock (this)
            {
                int status = Control(REQ_FPGA_WINDOW, (int)(addr & 0xFFFF), (int)(addr >> 16), true, Words(cnt, flags), 8);
                if (status < 0)
                {
                    return status;
                }
                return BulkOut(data, dataOff, cnt);
            }
        }

        /// <summary>
        /// Configures the FPGA(s) selected by sel from an RBF file (SRAM object file load).
        /// </summary>
        public int SOF(int sel, string rbfFileName)
        {
            byte[] rbf;
            try
            {
                rbf = File.ReadAllBytes(rbfFileName);
            }
            catch (Exception)
            {
                return -105;
            }
            lock (this)
            {
                int status = Control(REQ_SOF_START, sel, 0, true, Words(rbf.Length), 4);
                if (status < 0)
                {
                    return status;
                }
                status = BulkOut(rbf, 0, rbf.Length);
                if (status < 0)
                {
                    return status;
                }
                byte[] done = new byte[1];
                status = Control(REQ_SOF_END, sel, 0, false, done, 1);
                if (status < 0)
                {
                    return status;
                }
                return done[0] == 0 ? 0 : -1;
            }
        }

        //--------------------------------------------------------
        //  PLD flash
        //
        /// <summary>
        /// Erases the flash of the PLD(s) in pldSel and writes data[0 .. dataLen). Runs on a
        /// worker thread: progress goes to state under lock(state); state.abort stops it
        /// (statusCode 2, -114); the end sets statusCode 3.
        /// </summary>
        public int ProgramPLDFlash(int pldSel, byte[] data, int dataLen, ProgState state)
        {
            if (data == null || dataLen <= 0 || dataLen > data.Length)
            {
                return -108;
            }
            StartProgress(state, "Programming flash:", "Erasing flash...", dataLen);
            int status = Control(REQ_FLASH_ERASE, pldSel, m_newFlash ? 1 : 0, true, null, 0);
            if (status < 0)
            {
                return status;
            }
            for (int off = 0; off < dataLen; off += FLASH_BLOCK)
            {
                lock (state)
                {
                    if (state.abort)
                    {
                        EndProgress(state, "Programming aborted.", ProgState.PROG_ABORTED);
                        return -114;
                    }
                    state.UpdateStatus(off);
                }
                int n = Math.Min(FLASH_BLOCK, dataLen - off);
                lock (this)
                {
                    status = Control(REQ_FLASH_WRITE, pldSel, 0, true, Words(off), 4);
                    if (status >= 0)
                    {
                        status = BulkOut(data, off, n);
                    }
                }
                if (status < 0)
                {
                    return status;
                }
            }
            EndProgress(state, "Programming complete.", ProgState.PROG_COMPLETED);
            return 0;
        }

        /// <summary>
        /// Reads back dataLen bytes of the flash of pldSel/flashSel and compares them with data.
        /// quiet leaves the progress text alone; stopAtMismatch ends at the first difference,
        /// otherwise the differing bytes are counted. A difference returns -113; either way the
        /// end sets statusCode 3 (abort: 2, -114).
        /// </summary>
        public int VerifyPLDFlash(int pldSel, int flashSel, byte[] data, int dataLen, bool quiet, ProgState state, bool stopAtMismatch)
        {
            if (data == null || dataLen <= 0 || dataLen > data.Length)
            {
                return -108;
            }
            StartProgress(state, "Verifying flash:", "Verifying flash...", dataLen);
            byte[] buf = new byte[FLASH_BLOCK];
            long firstDiff = -1;
            long diffCnt = 0;
            for (int off = 0; off < dataLen; off += FLASH_BLOCK)
            {
                lock (state)
                {
                    if (state.abort)
                    {
                        EndProgress(state, "Verify aborted.", ProgState.PROG_ABORTED);
                        return -114;
                    }
                    if (!quiet)
                    {
                        state.UpdateStatus(off);
                    }
                }
                int n = Math.Min(FLASH_BLOCK, dataLen - off);
                int status;
                lock (this)
                {
                    status = Control(REQ_FLASH_READ, pldSel, flashSel, true, Words(off, n), 8);
                    if (status >= 0)
                    {
                        status = BulkIn(buf, 0, n);
                    }
                }
                if (status < 0)
                {
                    return status;
                }
                for (int i = 0; i < n; i++)
                {
                    if (buf[i] != data[off + i])
                    {
                        if (firstDiff < 0)
                        {
                            firstDiff = off + i;
                        }
                        diffCnt++;
                    }
                }
                if (firstDiff >= 0 && stopAtMismatch)
                {
                    break;
                }
            }
            string result;
            if (firstDiff < 0)
            {
                result = "Verify complete: flash matches the file.";
            }
            else if (stopAtMismatch)
            {
                result = String.Format("Verify failed: flash differs from the file at byte 0x{0:X}.", firstDiff);
            }
            else
            {
                result = String.Format("Verify failed: {0} bytes differ, the first at 0x{1:X}.", diffCnt, firstDiff);
            }
            EndProgress(state, result, ProgState.PROG_COMPLETED);
            return firstDiff < 0 ? 0 : -113;
        }

        /// <summary>
        /// Starts a flash task's progress over len bytes (statusCode 1).
        /// </summary>
        static void StartProgress(ProgState state, string task, string status, int len)
        {
            lock (state)
            {
                state.taskString = task;
                state.startVal = 0;
                state.endVal = len;
                state.statusString = status;
                state.statusCode = ProgState.PROG_RUNNING;
                state.StartTime();
            }
        }

        /// <summary>
        /// Ends a flash task's progress with its closing text and code.
        /// </summary>
        static void EndProgress(ProgState state, string status, int code)
        {
            lock (state)
            {
                state.StopTime();
                state.statusString = status;
                state.statusCode = code;
            }
        }
    }
}
