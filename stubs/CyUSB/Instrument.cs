// Stand-in for the instrument itself (the USB D-PHY HS decoder unit) behind the CyUSB stand-in,
// which cannot be had here. It is plain: PLD and FPGA registers that keep what is written, the
// strobe / WDATA (regs 40-49) / RDATA (regs 140-149) conventions the program's code uses, an
// EEPROM, status counters, the clock measurement, a PLD flash, DDR memory with its memory test,
// and a capture that only places the records of the file named by the environment variable
// DPHYHS_CAPTURE_FILE into DDR. It makes up no packets of its own.
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.IO;

namespace CyUSB
{
    /// <summary>
    /// The one unit (VID 0x8776, PID 0x5436, serial 1234; none while DPHYHS_NO_UNIT is 1).
    /// USBComm reaches it with the vendor requests below on the control endpoint and with bulk
    /// transfers to the port the last request opened.
    /// </summary>
    internal class Instrument
    {
        // Vendor requests (USBComm's protocol). Addresses and counts are little-endian.
        public const byte REQ_PLD_READ = 0xB0;      // Value = PLD reg; 1 byte in
        public const byte REQ_PLD_WRITE = 0xB1;     // Value = PLD reg, Index = value
        public const byte REQ_REG_READ = 0xB2;      // Value = FPGA reg; 4 bytes in
        public const byte REQ_REG_WRITE = 0xB3;     // Value = FPGA reg; 4 bytes out
        public const byte REQ_FPGA_WINDOW = 0xB4;   // Value | Index << 16 = window; 8 bytes out {count, flags}
        public const byte REQ_SOF_START = 0xB5;     // Value = select; 4 bytes out {length}; then bulk out
        public const byte REQ_SOF_END = 0xB6;       // Value = select; 1 byte in, 0 = configured
        public const byte REQ_FLASH_ERASE = 0xB7;   // Value = PLD select, Index = 1 for the new flash
        public const byte REQ_FLASH_WRITE = 0xB8;   // Value = PLD select; 4 bytes out {addr}; then bulk out
        public const byte REQ_FLASH_READ = 0xB9;    // Value = PLD select, Index = flash select; 8 bytes out {addr, count}; then bulk in

        public const ushort VID = 0x8776;
        public const ushort PID = 0x5436;
        public const string SERIAL = "1234";

        const long DDR_WRITE_WINDOW = 0x0A000000;  // header {addr, count}, then the data
        const long DDR_READ_WINDOW = 0x0B000000;   // streams reg 32.. for reg 33 bytes
        const long DDR_SIZE = 1L << 30;
        const int FLASH_SIZE = 16 << 20;

        // The signal the unit sees: HS traffic at 1000 Mbps. The clock measurement sees a
        // period of 8 * 6000 / 1000 = 48 sample bits, which the code turns into 1000 Mbps.
        const int BIT_RATE_MBPS = 1000;
        const int CLK_PERIOD_BITS = 8 * 6000 / BIT_RATE_MBPS;
        const double BIT_PERIOD_PS = 1000000.0 / BIT_RATE_MBPS;
        // Clock delay line (reg 58[9:0]) as the EEPROM's quad fields describe it.
        const double PS_PER_TAP = (18000 - 9050) / 1023.0;
        // Within each bit period the data is sampled cleanly only for this span of delay.
        const double EYE_OPEN_PS = 450;
        const double EYE_CLOSE_PS = 950;
        // Counter rates per second of that traffic; ECC and CRC errors only outside the eye.
        const double LONG_PKTS_PER_S = 20000;
        const double SHORT_PKTS_PER_S = 10000;
        const double LP_PKTS_PER_S = 1000;
        const double HS_BURSTS_PER_S = 30000;
        const double ECC_ERRS_PER_S = 2000;
        const double CRC_ERRS_PER_S = 1000;

        static readonly object s_lock = new object();
        static Instrument s_unit;
        static CyUSBDevice s_dev;

        byte[] m_pld = new byte[256];
        public uint[] m_reg = new uint[256];
        uint[] m_rdata = new uint[10];
        byte[] m_eeprom = new byte[256];
        byte[] m_flash;
        DDRMemory m_ddr = new DDRMemory(DDR_SIZE);
        public List<uint[]> m_simRecords = new List<uint[]>();   // reg 64 records (4 words each), kept
        public uint[] m_txMsg = new uint[10];        // reg 60 bit18: the LP response message as latched
        public uint[] m_trigLkup = new uint[1024];   // reg 57 bit16: trigger lookup entries {value, index}
        public uint[] m_trigEq = new uint[4];        // reg 57 bit17: trigger equation (mask lo/hi, value lo/hi)
        Stopwatch m_statsClock = Stopwatch.StartNew();
        int m_measIdx;

        enum Port { None, DDRWrite, DDRRead, SOF, FlashWrite, FlashRead }
        Port m_outPort = Port.None;
        Port m_inPort = Port.None;

        // DDR write port: header bytes, then data
        byte[] m_hdr = new byte[8];
        int m_hdrGot;
        bool m_wrPending;
        bool m_wrBad;
        long m_wrAddr;
        long m_wrLeft;
        uint m_wrStatus;                 // reg 162: bit6 done, bit7 address error, bit8 test write done
        // DDR read port and memory test read
        long m_rdAddr;
        long m_rdLeft;
        uint[] m_ddrStat = new uint[4];  // regs 140-143 while reg 34 bit3 is set

        long m_flashAddr;
        long m_flashLeft;
        int m_sofLen;
        int m_sofGot;

        // capture (reg 30)
        uint m_captStart;
        uint m_captEnd;
        bool m_armed;
        uint m_captWrPtr;
        uint m_captCnt;
        uint m_captTrig;
        uint m_captStatus;               // reg 163: bit0 triggered, bit3 trace done

        Instrument()
        {
            m_pld[3] = 0x12;             // PLD version 1.2
            m_pld[7] = 0xA3;             // PLD magic

            // EEPROM: 22 little-endian shorts (the layout ReadEEPROMData reads), rest erased
            int[] img = { 9050, 18000, 7500, 7500, 7500, 7500, 12500, 12500, 12500, 12500,
                          0, 0, 0, 0, 0, 0, 0, 0, 660, 660, 2, 3200 };
            for (int i = 0; i < m_eeprom.Length; i++)
            {
                m_eeprom[i] = 0xFF;
            }
            for (int i = 0; i < img.Length; i++)
            {
                m_eeprom[2 * i] = (byte)img[i];
                m_eeprom[2 * i + 1] = (byte)(img[i] >> 8);
            }
        }

        /// <summary>
        /// The attached unit's device, or null while DPHYHS_NO_UNIT is 1. A unit attached again
        /// after that is a fresh one (power cycled) with a new device object.
        /// </summary>
        public static CyUSBDevice Attached()
        {
            lock (s_lock)
            {
                if (Environment.GetEnvironmentVariable("DPHYHS_NO_UNIT") == "1")
                {
                    s_unit = null;
                    s_dev = null;
                    return null;
                }
                if (s_dev == null)
                {
                    s_unit = new Instrument();
                    s_dev = new CyUSBDevice(s_unit, VID, PID, SERIAL, true);
                }
                return s_dev;
            }
        }

        /// <summary>
        /// The attached unit (null while none is), for tests that look at what it was sent.
        /// </summary>
        public static Instrument Unit
        {
            get
            {
                lock (s_lock)
                {
                    return s_unit;
                }
            }
        }

        bool IsAttached()
        {
            return Attached() != null && s_unit == this;
        }

        static bool Bit(uint v, int pos)
        {
            return ((v >> pos) & 1) != 0;
        }

        static uint U32(byte[] b, int off)
        {
            return BitConverter.ToUInt32(b, off);
        }

        static void PutU32(byte[] b, int off, uint v)
        {
            b[off] = (byte)v;
            b[off + 1] = (byte)(v >> 8);
            b[off + 2] = (byte)(v >> 16);
            b[off + 3] = (byte)(v >> 24);
        }

        //--------------------------------------------------------
        //  USB side
        //
        public bool Control(byte req, ushort value, ushort index, bool toDevice, byte[] buf, int len)
        {
            lock (this)
            {
                if (!IsAttached())
                {
                    return false;
                }
                switch (req)
                {
                    case REQ_PLD_READ:
                        if (toDevice || len != 1 || value > 255)
                            return false;
                        buf[0] = m_pld[value];
                        return true;
                    case REQ_PLD_WRITE:
                        if (!toDevice || value > 255)
                            return false;
                        if (value != 3 && value != 7)   // version and magic are read-only
                            m_pld[value] = (byte)index;
                        return true;
                    case REQ_REG_READ:
                        if (toDevice || len != 4 || value > 255)
                            return false;
                        PutU32(buf, 0, ReadReg(value));
                        return true;
                    case REQ_REG_WRITE:
                        if (!toDevice || len != 4 || value > 255)
                            return false;
                        WriteReg(value, U32(buf, 0));
                        return true;
                    case REQ_FPGA_WINDOW:
                        if (!toDevice || len != 8)
                            return false;
                        long win = value | ((long)index << 16);
                        if (win == DDR_WRITE_WINDOW)
                            m_outPort = Port.DDRWrite;
                        else if (win == DDR_READ_WINDOW)
                            m_inPort = Port.DDRRead;
                        else
                            return false;
                        return true;
                    case REQ_SOF_START:
                        if (!toDevice || len != 4)
                            return false;
                        m_sofLen = (int)U32(buf, 0);
                        m_sofGot = 0;
                        m_outPort = Port.SOF;
                        return true;
                    case REQ_SOF_END:
                        if (toDevice || len != 1)
                            return false;
                        buf[0] = (byte)((m_sofLen > 0 && m_sofGot == m_sofLen) ? 0 : 1);
                        m_outPort = Port.None;
                        return true;
                    case REQ_FLASH_ERASE:
                        if (!toDevice)
                            return false;
                        for (int i = 0; i < Flash().Length; i++)
                            m_flash[i] = 0xFF;
                        return true;
                    case REQ_FLASH_WRITE:
                        if (!toDevice || len != 4)
                            return false;
                        m_flashAddr = U32(buf, 0);
                        m_outPort = Port.FlashWrite;
                        return true;
                    case REQ_FLASH_READ:
                        if (!toDevice || len != 8)
                            return false;
                        m_flashAddr = U32(buf, 0);
                        m_flashLeft = U32(buf, 4);
                        if (m_flashAddr + m_flashLeft > FLASH_SIZE)
                            return false;
                        m_inPort = Port.FlashRead;
                        return true;
                }
                return false;
            }
        }

        public bool BulkOut(byte[] buf, ref int len)
        {
            lock (this)
            {
                bool ok = IsAttached();
                if (ok && m_outPort == Port.DDRWrite && HostOwnsDDR())
                {
                    DDRWriteStream(buf, len);
                }
                else if (ok && m_outPort == Port.SOF)
                {
                    m_sofGot += len;
                }
                else if (ok && m_outPort == Port.FlashWrite && m_flashAddr + len <= FLASH_SIZE)
                {
                    Buffer.BlockCopy(buf, 0, Flash(), (int)m_flashAddr, len);
                    m_flashAddr += len;
                }
                else
                {
                    ok = false;
                }
                if (!ok)
                {
                    len = 0;
                }
                return ok;
            }
        }

        public bool BulkIn(byte[] buf, ref int len)
        {
            lock (this)
            {
                int n = 0;
                if (IsAttached() && m_inPort == Port.DDRRead && HostOwnsDDR() && m_rdLeft > 0)
                {
                    n = (int)Math.Min(len, m_rdLeft);
                    m_ddr.Read(m_rdAddr, buf, 0, n);
                    m_rdAddr += n;
                    m_rdLeft -= n;
                    if (m_rdLeft == 0)
                    {
                        m_ddrStat[0] = 0x6;      // done, all bytes sent
                    }
                }
                else if (IsAttached() && m_inPort == Port.FlashRead && m_flashLeft > 0)
                {
                    n = (int)Math.Min(len, m_flashLeft);
                    Buffer.BlockCopy(Flash(), (int)m_flashAddr, buf, 0, n);
                    m_flashAddr += n;
                    m_flashLeft -= n;
                }
                len = n;
                return n > 0;   // nothing to send: the transfer times out
            }
        }

        byte[] Flash()
        {
            if (m_flash == null)
            {
                m_flash = new byte[FLASH_SIZE];
                for (int i = 0; i < FLASH_SIZE; i++)
                    m_flash[i] = 0xFF;
            }
            return m_flash;
        }

        //--------------------------------------------------------
        //  FPGA registers
        //
        uint ReadReg(int r)
        {
            switch (r)
            {
                case 0x80: return 0xC1A3A0A3;    // magic
                case 0x81: return 0x23;          // FPGA version 2.3
                case 0x86: return 0;             // jumpers (bits 12-15) all clear: rev B
                case 160: return 1;              // DDR ready
                case 162: return m_wrStatus;
                case 163: return m_captStatus;
            }
            if (r >= 140 && r < 150)
            {
                return ReadData(r - 140);
            }
            return r < 128 ? m_reg[r] : 0;
        }

        // The read mux at regs 140-149.
        uint ReadData(int i)
        {
            if ((m_reg[30] & 0x40) != 0)
                return i == 0 ? m_captWrPtr : 0;
            if ((m_reg[30] & 0x80) != 0)
                return i == 0 ? m_captCnt : 0;
            if ((m_reg[30] & 0x200) != 0)
                return i == 0 ? m_captTrig : 0;
            if ((m_reg[34] & 0x8) != 0)
                return i < m_ddrStat.Length ? m_ddrStat[i] : 0;
            if ((m_reg[25] & 0x8) != 0)
                return 0;                        // the processing-capture FIFO holds no rows
            return m_rdata[i];
        }

        // A strobe's answer in RDATA; the words it does not give read 0.
        void LoadRData(params uint[] w)
        {
            Array.Clear(m_rdata, 0, m_rdata.Length);
            Array.Copy(w, m_rdata, w.Length);
        }

        // Regs 0-127 keep what is written; a bit going 0 -> 1 is a strobe.
        void WriteReg(int r, uint v)
        {
            if (r >= 128)
            {
                return;
            }
            uint rise = v & ~m_reg[r];
            m_reg[r] = v;
            if (rise == 0)
            {
                return;
            }
            switch (r)
            {
                case 4:     // EEPROM at the reg 59 address: bit28 read to RDATA0, bit29 write WDATA0
                    if (Bit(rise, 28))
                        LoadRData(m_eeprom[m_reg[59] & 0xFF]);
                    if (Bit(rise, 29))
                        m_eeprom[m_reg[59] & 0xFF] = (byte)m_reg[40];
                    break;
                case 30:
                    CaptureStrobe(rise);
                    break;
                case 31:    // bit2: DDR controller hard reset
                    if (Bit(rise, 2))
                    {
                        WriteSideReset();
                        ReadSideReset();
                    }
                    break;
                case 34:    // DDR read side: bit0 reset, bit2 go (block read, or test read with bit1)
                    if (Bit(rise, 0))
                        ReadSideReset();
                    if (Bit(rise, 2))
                    {
                        if ((m_reg[34] & 0x2) != 0)
                            TestRead();
                        else
                            BlockReadStart();
                    }
                    break;
                case 36:    // DDR write side: bit0 reset, bit1 test write of the pending header
                    if (Bit(rise, 0))
                        WriteSideReset();
                    if (Bit(rise, 1))
                        TestWrite();
                    break;
                case 57:    // bit16 lookup entry, bit17 equation, bit26 clear counters, bit28 counters, bit30 status words
                    if (Bit(rise, 16))
                        m_trigLkup[m_reg[41] & 0x3FF] = m_reg[40];
                    if (Bit(rise, 17))
                        Array.Copy(m_reg, 40, m_trigEq, 0, 4);
                    if (Bit(rise, 26))
                        m_statsClock = Stopwatch.StartNew();
                    if (Bit(rise, 28))
                        Counters();
                    if (Bit(rise, 30))
                        StatusWords();
                    break;
                case 60:    // bit18: response message from WDATA0-9; bit19: BTA count (none seen)
                    if (Bit(rise, 18))
                        Array.Copy(m_reg, 40, m_txMsg, 0, 10);
                    if (Bit(rise, 19))
                        LoadRData(0);
                    break;
                case 61:    // clock measurement: bit1 start, bit2 next sample, bit3 read
                    if (Bit(rise, 1))
                        m_measIdx = 0;
                    if (Bit(rise, 2))
                        m_measIdx++;
                    if (Bit(rise, 3))
                        LoadRData(ClockSample(m_measIdx), 0xC0000000);  // w1: bit31 active, bit30 done
                    break;
                case 64:    // bit0: one host-simulator record from WDATA0-3
                    if (Bit(rise, 0))
                        m_simRecords.Add(new uint[] { m_reg[40], m_reg[41], m_reg[42], m_reg[43] });
                    break;
            }
        }

        //--------------------------------------------------------
        //  Status counters and clock
        //
        bool InEye()
        {
            double ps = (m_reg[58] & 0x3FF) * PS_PER_TAP;
            double phase = ps % BIT_PERIOD_PS;
            return phase >= EYE_OPEN_PS && phase < EYE_CLOSE_PS;
        }

        // RDATA0-7: trigger, long, short, ECC, CRC, LP, HS, burst error counts since the clear.
        void Counters()
        {
            double s = m_statsClock.Elapsed.TotalSeconds;
            bool errs = !InEye();
            LoadRData(0,
                      (uint)(s * LONG_PKTS_PER_S),
                      (uint)(s * SHORT_PKTS_PER_S),
                      errs ? (uint)(s * ECC_ERRS_PER_S) : 0,
                      errs ? (uint)(s * CRC_ERRS_PER_S) : 0,
                      (uint)(s * LP_PKTS_PER_S),
                      (uint)(s * HS_BURSTS_PER_S),
                      0);
        }

        // RDATA0: bit0 triggered, bit3/bit4 ECC/CRC errors now. RDATA1: per lane 4 bits of
        // activity (HS = 0xA) and LP flags at bits 20-24. RDATA2: bit0 host owns the bus, lane
        // count from bit 1.
        void StatusWords()
        {
            int laneCnt = (int)((m_reg[4] >> 3) & 7);
            uint act = 0xAu << 16;               // clock lane (4) in HS
            for (int i = 0; i < 4; i++)
            {
                if (i < laneCnt)
                    act |= 0xAu << (4 * i);
                else
                    act |= 1u << (20 + i);
            }
            LoadRData((m_captStatus & 1) | (InEye() ? 0u : 0x18u), act, 1u | ((uint)laneCnt << 1));
        }

        // Sample word k of the clock lane: a square wave of CLK_PERIOD_BITS, LSB first.
        static uint ClockSample(int k)
        {
            uint w = 0;
            for (int j = 0; j < 32; j++)
            {
                long p = 32L * k + j;
                if ((p / (CLK_PERIOD_BITS / 2)) % 2 == 1)
                    w |= 1u << j;
            }
            return w;
        }

        //--------------------------------------------------------
        //  DDR
        //
        bool HostOwnsDDR()
        {
            return (m_reg[31] & 1) != 0;
        }

        void WriteSideReset()
        {
            m_hdrGot = 0;
            m_wrPending = false;
            m_wrStatus = 0;
        }

        void ReadSideReset()
        {
            m_rdLeft = 0;
            Array.Clear(m_ddrStat, 0, m_ddrStat.Length);
        }

        void DDRWriteStream(byte[] buf, int len)
        {
            int i = 0;
            while (i < len)
            {
                if (!m_wrPending)
                {
                    int n = Math.Min(8 - m_hdrGot, len - i);
                    Buffer.BlockCopy(buf, i, m_hdr, m_hdrGot, n);
                    m_hdrGot += n;
                    i += n;
                    if (m_hdrGot == 8)
                    {
                        m_hdrGot = 0;
                        m_wrAddr = U32(m_hdr, 0);
                        m_wrLeft = U32(m_hdr, 4);
                        m_wrBad = !m_ddr.InRange(m_wrAddr, m_wrLeft);
                        m_wrPending = m_wrLeft > 0;
                        m_wrStatus = m_wrPending ? 0 : 0x40u;
                    }
                }
                else
                {
                    int n = (int)Math.Min(m_wrLeft, len - i);
                    if (!m_wrBad)
                        m_ddr.Write(m_wrAddr, buf, i, n);
                    m_wrAddr += n;
                    m_wrLeft -= n;
                    i += n;
                    if (m_wrLeft == 0)
                    {
                        m_wrPending = false;
                        m_wrStatus = m_wrBad ? 0xC0u : 0x40u;
                    }
                }
            }
        }

        void BlockReadStart()
        {
            Array.Clear(m_ddrStat, 0, m_ddrStat.Length);
            m_rdAddr = m_reg[32];
            m_rdLeft = m_ddr.InRange(m_rdAddr, m_reg[33]) ? m_reg[33] : 0;
        }

        // Memory test write: the pending header's range gets the pattern of reg 37.
        void TestWrite()
        {
            if (m_wrPending && !m_wrBad)
            {
                m_ddr.FillPattern(m_wrAddr, m_wrLeft, m_reg[37]);
            }
            m_wrStatus |= m_wrBad ? 0x180u : 0x100u;
            m_wrPending = false;
        }

        // Memory test read of reg 32/33 against the pattern of reg 35. Regs 140-143: bit1 done
        // and bit0 failed; words checked (the failing word + 3, as the pipeline runs ahead);
        // the bits that differ; complete.
        void TestRead()
        {
            long addr = m_reg[32];
            long cnt = m_reg[33];
            uint mask = 0;
            long bad = m_ddr.InRange(addr, cnt) ? m_ddr.ComparePattern(addr, cnt, m_reg[35], out mask) : 0;
            m_ddrStat[0] = bad < 0 ? 0x2u : 0x3u;
            m_ddrStat[1] = bad < 0 ? (uint)(cnt / 4) : (uint)(bad / 4 + 3);
            m_ddrStat[2] = mask;
            m_ddrStat[3] = 1;
        }

        //--------------------------------------------------------
        //  Capture
        //
        // bit3/4 latch WDATA0 as ring start / end (less 0x40), bit5 (prefill) is taken, bit2
        // arms, bit1 runs, bit8 forces the trigger. Regs 140 (with bit6 / bit7 / bit9) give the write
        // address, the byte count and the trigger address.
        void CaptureStrobe(uint rise)
        {
            if (Bit(rise, 3))
                m_captStart = m_reg[40];
            if (Bit(rise, 4))
                m_captEnd = m_reg[40];
            if (Bit(rise, 2))
            {
                m_armed = true;
                m_captStatus = 0;
                m_captWrPtr = m_captStart;
                m_captCnt = 0;
                m_captTrig = m_captStart;
            }
            if (Bit(rise, 1) && m_armed)
            {
                m_armed = false;
                CaptureFile();
            }
            if (Bit(rise, 8) && (m_reg[30] & 0x2) != 0 && (m_captStatus & 1) == 0)
            {
                m_captTrig = m_captWrPtr;
                m_captStatus = 0x09;
            }
        }

        // The bus as recorded in DPHYHS_CAPTURE_FILE (32-byte records) goes into the ring from
        // its start, as many whole records as leave the write address inside the ring. The
        // trigger is the first record with b31 bit4 set, else the first record. With no file
        // the unit sees nothing and waits for a trigger.
        void CaptureFile()
        {
            string fn = Environment.GetEnvironmentVariable("DPHYHS_CAPTURE_FILE");
            if (string.IsNullOrEmpty(fn) || !File.Exists(fn))
            {
                return;
            }
            byte[] recs = File.ReadAllBytes(fn);
            long room = (long)m_captEnd - m_captStart;
            int n = recs.Length / 32;
            if (n * 32L > room)
            {
                n = room > 0 ? (int)(room / 32) : 0;
            }
            if (!m_ddr.InRange(m_captStart, n * 32L))
            {
                return;
            }
            m_ddr.Write(m_captStart, recs, 0, n * 32);
            int t = 0;
            for (int i = 0; i < n; i++)
            {
                if ((recs[i * 32 + 31] & 0x10) != 0)
                {
                    t = i;
                    break;
                }
            }
            m_captCnt = (uint)(n * 32);
            m_captWrPtr = m_captStart + m_captCnt;
            m_captTrig = m_captStart + (uint)(t * 32);
            m_captStatus = 0x09;
        }
    }
}
