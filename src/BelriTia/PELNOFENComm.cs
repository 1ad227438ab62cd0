/*
 * Drives a board over USB through the inherited PLD and FPGA register calls: version and
 * magic-number checks, a bring-up sequence, bulk DDR memory transfers, hardware DDR self-tests and
 * clock-frequency measurement. InitComm is the bring-up path; it validates the PLD, pulses PLD
 * register 0xb, optionally loads an image, then enables FPGA access and validates the FPGA. DDR
 * transfers and DDR tests call QuietFPGA before touching memory, and most of them call it again
 * with host access off when done. Most methods report failure as a negative status code and return
 * 0 on success.
 */
using System;
using System.Text;
using CyUSB;
using System.Threading;


namespace BelriTia
{
    /// <summary>
    /// Implement the board specific stuff.
    /// </summary>
    public class PELNOFENComm : USBComm
    {
        int m_saveTPSel;
        /// <summary>
        /// Reads PLD register 3 as a packed version: the high nibble is the major number and the
        /// low nibble the tenths. A failed read passes its status through and leaves version
        /// untouched.
        /// </summary>
        public int GetPLDVersion(ref float version)
        {
            int status;
            byte pldVer = 0;
            status = ReadPLD(3, ref pldVer);
            if (status < 0)
            {
                return status;
            }
            // Example: 0x12 gives 1 + 2/10 = 1.2, the value at which InitComm selects the new
            // flash mode.
            version = (float)(pldVer >> 4) + (pldVer & 0xf)/10.0F;
            return 0;
        }

        /// <summary>
        /// Writes PLD register 8 with bit 0 as the enable flag and bit 4 set when the link is USB
        /// 2; the method reports 0 in every case.
        /// </summary>
        public int EnableFPGAComm( bool enable)
        {
            int v = enable ? 1 : 0;
            if (IsUSB2)
            {
                v |= 0x10;
            }
            WritePLD(8, v);
            return 0;
        }

        /// <summary>
        /// Reads PLD register 7 and returns -110 unless it holds 0xA3, so a wrong value is told
        /// apart from a read failure, which passes its own negative status through.
        /// </summary>
        public int CheckPLDMagicNumber()
        {
            int status;
            byte magNum = 0;
            status = ReadPLD(7, ref magNum);
            if (status < 0)
            {
                return status;
            }
            if (magNum != 0xA3)
            {
                return -110;
            }
            return 0;
        }

        /// <summary>
        /// FPGAInx is not used; the version comes from register 0x81 with the same nibble layout as
        /// the PLD, except that a low nibble of 10 or more is read as hundredths.
        /// </summary>
        public int GetFPGAVersion(int FPGAInx, ref float version)
        {
            int status;
            uint fpgaVer = 0;
            status = GetReg( 0x81, ref fpgaVer);
            if (status < 0)
            {
                return status;
            }
            // Example: 0x2B gives 2 + 11/100 = 2.11, while 0x25 gives 2 + 5/10 = 2.5.
            if ((fpgaVer & 0xf) >= 10)
            {
                version = (float)(fpgaVer >> 4) + (fpgaVer & 0xf) / 100.0F;
            }
            else
            {
                version = (float)(fpgaVer >> 4) + (fpgaVer & 0xf) / 10.0F;
            }
            return 0;
        }

        /// <summary>
        /// Fills versions[i] for each index of FPGAs from register 0x81 using the tenths formula;
        /// versions must have at least as many entries as FPGAs, or -108 is returned before any
        /// read.
        /// </summary>
        public int GetFPGAVersion(int[] FPGAs, float[] versions)
        {
            int status;
            uint fpgaVer = 0;
            if (versions.GetUpperBound(0) < FPGAs.GetUpperBound(0))
            {
                return -108;
            }
            for (int i = 0; i <= FPGAs.GetUpperBound(0); i++)
            {
                status = GetReg( 0x81, ref fpgaVer);
                if (status < 0)
                {
                    return status;
                }
                versions[i] = (float)(fpgaVer >> 4) + (fpgaVer & 0xf) / 10.0F;
            }
            return 0;
        }

        /// <summary>
        /// Register 0x80 must read back 0xc1a3a0a3; any other value gives -110, and a failed read
        /// passes its status through.
        /// </summary>
        public int CheckFPGAMagicNumber(int FPGAInx)
        {
            int status;
            uint magNum = 0;
            status = GetReg( 0x80, ref magNum);
            if (status < 0)
            {
                return status;
            }
            if (magNum != 0xc1a3a0a3)
            {
                return -110;
            }
            return 0;
        }

        /// <summary>
        /// Repeats the register 0x80 check once per element of FPGAs and stops at the first
        /// failure; an empty array returns 0.
        /// </summary>
        public int CheckFPGAMagicNumber(int[] FPGAs)
        {
            int status;
            uint magNum = 0;
            foreach (int nn in FPGAs)
            {
                status = GetReg( 0x80, ref magNum);
                if (status < 0)
                {
                    return status;
                }
                if (magNum != 0xc1a3a0a3)
                {
                    return -110;
                }
            }
            return 0;
        }



        /// <summary>
        /// Each step's failure returns at once with that step's status, so every later step runs
        /// only after the earlier ones succeeded.
        /// </summary>
        public int InitComm( bool firmwareUpdate, bool SOFBoot, String SOFFN)
        {
            int status = 0;

            float pldVer = 0;
            status = GetPLDVersion( ref pldVer);
            // A PLD version of 1.2 or later selects the new flash mode.
            SetNewFlash(pldVer >= 1.2F);
            if (status < 0)
            {
                return status;
            }

            status = CheckPLDMagicNumber();
            if (status < 0)
            {
                return status;
            }

            // PLD register 0xb is written 4, 1, 2 and finally 0, in that order, before any image
            // load or FPGA access.
            status = WritePLD( 0xb, 4);
            if (status < 0)
            {
                return status;
            }
            status = WritePLD( 0xb, 1);
            if (status < 0)
            {
                return status;
            }
            status = WritePLD( 0xb, 2);
            if (status < 0)
            {
                return status;
            }
            status = WritePLD( 0xb, 0);
            if (status < 0)
            {
                return status;
            }

            // When SOFBoot is set, SOF is called with index 0 and the file name SOFFN before FPGA
            // access is enabled.
            if (SOFBoot)
            {
                status = SOF( 0, SOFFN);
                if (status < 0)
                {
                    return status;
                }
            }



            // FPGA access is enabled only for a normal start-up; a firmware update leaves it
            // disabled and returns right after, skipping the FPGA version and magic checks below,
            // which read FPGA registers.
            status = EnableFPGAComm(!firmwareUpdate);
            if (status < 0)
            {
                return status;
            }

            if (firmwareUpdate)
                return 0;

            float fpgaVer = 0;

            // The version value is discarded here; only the status of the read is used.
            status = GetFPGAVersion(0, ref fpgaVer);
            if (status < 0)
            {
                return status;
            }

            status = CheckFPGAMagicNumber(0);
            if (status < 0)
            {
                return status;
            }

            return 0;

        }

        /// <summary>
        /// Pulses bit 0 of register 4: set, then cleared. FPGAInx is not used.
        /// </summary>
        public int Reset(int FPGAInx)
        {
            int status;
            status = OrReg( 0x4, 0x1);
            if (status < 0)
            {
                return status;
            }
            status = AndNotReg( 0x4, 0x1);
            return status;
        }
        
        /// <summary>
        /// All set writes to bit 0 of register 4 happen, one per element, before any clear writes;
        /// an empty array does nothing and returns 0.
        /// </summary>
        public int Reset(int[] FPGAs)
        {
            int status;
            foreach (int nn in FPGAs)
            {
                status = OrReg( 0x4, 0x1);
                if (status < 0)
                {
                    return status;
                }
            }
            foreach (int nn in FPGAs)
            {
                status = AndNotReg( 0x4, 0x1);
                if (status < 0)
                {
                    return status;
                }
            }
            return 0;
        }

        public void QuietFPGA( int FPGAInx, bool enableHostAccess)
        {
            // Sets bit 0 of register 0x24, clears bit 1 and then bit 0, then writes 1 to register
            // 0x22 and clears that bit again.
            OrReg( 0x24, 0x1);
            AndNotReg( 0x24, 0x2);
            AndNotReg( 0x24, 0x1);
            SetReg( 0x22, 0x1);
            AndNotReg( 0x22, 0x1);
            // Bit 0 of register 0x1f follows enableHostAccess: set for true, cleared for false.
            SetOrClearRegField( 0x1f, 0x1, enableHostAccess);
            uint regVal = 0;
            // If bit 0 of register 0xa0 is already set, nothing more is done.
            GetReg( 0xa0, ref regVal);
            if ((regVal & 0x1) != 0)
                return;

            // When any of bits 2 to 4 are set, bit 6 of register 0x1f is held high for 10 ms.
            if ((regVal & 0x1c) != 0)
            {
                OrReg( 0x1f, 0x40);
                BelriTia.Util.Sleep(10);
                AndNotReg( 0x1f, 0x40);
            }

            int numTries = 0;
            // Polls register 160 (0xa0) for bit 0 up to four times, 20 ms apart; if it never
            // appears, ToggleReg(0x1f, 4) runs followed by a 50 ms wait, the same pair of calls
            // DDRHardReset makes.
            for (numTries = 0; numTries < 4; numTries++)
            {
                GetReg( 160, ref regVal);
                if ((regVal & 0x1) == 0x1)
                    break;
                Util.Sleep(20);
            }
            if (numTries == 4)
            {
                ToggleReg( 0x1f, 4);
                Util.Sleep(50);
            }
        }

        /// <summary>
        /// Reads DDRCnt bytes of DDR from DDRAddr into data at dataOff. Address and count must both
        /// be multiples of 32, or -108 is returned; a zero count returns 0 before touching the
        /// hardware. The abort flag is checked after each chunk and gives -114.
        /// </summary>
        public int ReadDDR(int FPGAInx, long DDRAddr, long DDRCnt, byte[] data, long dataOff, ref bool abort)
        {
            if (DDRCnt == 0)
            {
                return 0;
            }
            if (((DDRAddr & 31) != 0) || ((DDRCnt & 31) != 0))
            {
                return -108;
            }
            QuietFPGA( FPGAInx, true);
            long remainingBytes = DDRCnt;
            long curOff = DDRAddr;
            while (remainingBytes > 0)
            {
                // Chunks are capped at 0x7F00000 bytes. Example: 0x8000000 bytes are read as
                // 0x7F00000 and then 0x100000, the second chunk starting at DDRAddr + 0x7F00000.
                int curCnt = (int)Math.Min((long)0x7F00000, remainingBytes);
                // Registers 32 and 33 take the chunk's DDR address and byte count; bit 2 of
                // register 0x22 stays set only while the bulk read from the fixed FPGA address
                // runs.
                SetReg( 32, (uint)curOff);
                SetReg( 33, (uint)curCnt);
                int i = 0;
                int status = GetReg( 34, ref i);
                OrReg( 0x22, 0x4);
                // The destination is dataOff plus the bytes already read (DDRCnt -
                // remainingBytes), so the chunks land back to back in data.
                status = ReadFPGA(184549376L, curCnt, 0, data, (uint)(dataOff + DDRCnt - remainingBytes));
                AndNotReg( 0x22, 0x4);
                if (status < 0)
                {
                    return status;
                }
                if (abort)
                {
                    return -114;
                }
                remainingBytes = remainingBytes - curCnt;
                curOff = curOff + (long)curCnt;
            }
            // After all chunks, register 0x8c is read while bit 3 of register 0x22 is set; the
            // read succeeds only if bits 1 to 3 of that value equal 6 (bits 1 and 2 set, bit 3
            // clear), otherwise -1 is returned.
            int n = 0;
            int status2 = OrReg( 0x22, 0x8);
            status2 = GetReg(0x8c, ref n);
            status2 = AndNotReg( 0x22, 0x8);
            if (status2 < 0 || (n & 0xe) != 6)
            {
                int num3 = 0;
                int num4 = 0;
                status2 = GetReg( 160, ref num3);
                status2 = GetReg( 0x99, ref num4);
                return -1;
            }
            return 0;
        }

        /// <summary>
        /// This is used in the test DDR speed to write a int to a byte array.
        /// </summary>
        /// <param name="val"></param>
        /// <param name="byteArray"></param>
        /// <param name="offset"></param>
        public void WriteIntToByteArray(int val, byte[] byteArray, int offset)
        {
            // Copies the four bytes of val, in the machine byte order BitConverter uses, into
            // byteArray from offset on; the caller must leave room for four bytes.
            byte[] valArray = BitConverter.GetBytes(val);
            for (int i = 0; i < sizeof(int); i++)
            {
                byteArray[offset + i] = valArray[i];
            }
        }

        /// <summary>
        /// Writes DDRCnt bytes from the start of data to DDR at DDRAddr. Address and count must be
        /// multiples of 64, or -108 is returned; a zero count returns 0 at once.
        /// </summary>
        public int WriteDDR(int FPGAInx, int DDRAddr, int DDRCnt, byte[] data, ref bool abort)
        {
            int status;
            int curCnt;
            uint wrS = 0;
            uint magNum = 0;
            int remainingBytes;
            int curOff;
            int doneOff;
            if (DDRCnt == 0)
            {
                return 0;
            }
            if (((DDRAddr & 0x3f) != 0) || ((DDRCnt & 0x3f) != 0))
            {
                return -108;
            }
            QuietFPGA( FPGAInx, true);
            remainingBytes = DDRCnt;
            curOff = DDRAddr;
            doneOff = 0;
            try
            {
                while (remainingBytes > 0)
                {
                    // Chunks are capped at 0x1F00000 bytes; doneOff tracks the position in data
                    // and curOff the DDR address, and both advance by each chunk.
                    curCnt = Math.Min(0x1F00000, remainingBytes);
                    // Each chunk is preceded by an 8-byte header, the DDR address and then the
                    // byte count, sent to the same fixed FPGA address as the data.
                    byte[] adrAndSize = new byte[8];
                    WriteIntToByteArray(curOff, adrAndSize, 0);
                    WriteIntToByteArray(curCnt, adrAndSize, 4);
                    status = WriteFPGA(167772160L, 8, 0, adrAndSize, 0);
                    if (status < 0)
                    {
                        return status;
                    }
                    status = WriteFPGA(167772160L, curCnt, 0, data, doneOff);
                    if (status < 0)
                    {
                        return status;
                    }
                    status = GetReg( 160, ref magNum);
                    if (status < 0)
                    {
                        return status;
                    }
                    // Register 162 reports the chunk result: bit 7 is an address error (-111); bit
                    // 6 must be set and bits 0 to 2 must be zero, or -112 is returned.
                    status = GetReg( 162, ref wrS);
                    if (status < 0)
                    {
                        return status;
                    }
                    bool isAddrError = (wrS & 128) != 0;
                    bool isDone = (wrS & 64) != 0;
                    int lastErr = (int)(wrS & 7);
                    if (isAddrError)
                    {
                        return -111;
                    }
                    if (!isDone || lastErr != 0)
                    {
                        return -112;
                    }
                    if (abort)
                    {
                        return -114;
                    }
                    remainingBytes = remainingBytes - curCnt;
                    curOff = curOff + curCnt;
                    doneOff = doneOff + curCnt;
                }
            }
            finally
            {
                // Runs on every exit, including error returns and aborts, so host access is
                // cleared after any write attempt.
                QuietFPGA( FPGAInx, false);
            }
            return 0;
        }


        /// <summary>
        /// Measures DDR throughput over loopCnt round trips of DDRCnt bytes at DDRAddr through
        /// WriteDDR and ReadDDR, so address and count must meet WriteDDR's 64-byte alignment.
        /// </summary>
        public int TestDDRBW( int FPGAInx, int DDRAddr, int DDRCnt, int loopCnt, ref double avgReadRate, ref double avgWriteRate)
        {
            int status;
            int n;
            int j;
            byte[] ddrRd = new byte[DDRCnt];
            byte[] ddrWr = new byte[DDRCnt];
            long startTime;
            long ddrRdTime = 0;
            long ddrWrTime = 0;
            bool abort = false;

            for (n = 0; n < loopCnt; n++)
            {
                // Each pass fills ddrRd with ascending 32-bit values j + n, which shift from pass
                // to pass, and zeroes ddrWr, so data left over from an earlier pass cannot match.
                for (j = 0; j < DDRCnt/4; j++)
                {
                    WriteIntToByteArray(j + n, ddrRd, 4*j);
                    WriteIntToByteArray(0, ddrWr, 4*j);
                }
                startTime = Environment.TickCount;
                status = WriteDDR( FPGAInx, DDRAddr, DDRCnt, ddrRd, ref abort);
                if (status < 0)
                {
                    return status;
                }
                // Only the WriteDDR and ReadDDR calls are timed, in Environment.TickCount
                // milliseconds; filling and comparing the buffers is left out.
                ddrWrTime = ddrWrTime + Environment.TickCount - startTime;
                startTime = Environment.TickCount;
                status = ReadDDR( FPGAInx, DDRAddr, DDRCnt, ddrWr, 0, ref abort);
                if (status < 0)
                {
                    return status;
                }
                ddrRdTime = ddrRdTime + Environment.TickCount - startTime;
                // The bytes read back must equal the bytes written; any difference returns -113.
                for (j = 0; j < DDRCnt; j++)
                {
                    if (ddrRd[j] != ddrWr[j])
                    {
                        return -113;
                    }
                }
            }
            // Rates are in bytes per second: bytes per pass times 1000 over the average
            // milliseconds per pass. Example: 1,048,576 bytes at an average of 10 ms give
            // 104,857,600 B/s.
            avgReadRate = DDRCnt * 1000.0 / ((double) ddrRdTime / (double)loopCnt);
            avgWriteRate = DDRCnt * 1000.0/ ((double) ddrWrTime / (double)loopCnt);
            return 0;
        }

        /// <summary>
        /// Runs the bandwidth test at DDR address 0 for 1 MB over 10 passes and then for 0x8000000
        /// bytes once, printing each rate divided by 10^6 with one decimal, so 104,857,600 B/s
        /// prints as 104.9; the first error is printed in hex and returned.
        /// </summary>
        public int PrintTestDDRBW( int FPGAInx)
        {
            int status;
            double rd = 0.0;
            double wr = 0.0;
            status = TestDDRBW( FPGAInx, 0, 0x100000, 10, ref rd, ref wr);
            if (status < 0)
            {
                Console.WriteLine("TestDDR returned error 0x{0,8:x}", status);
                return status;
            }
            Console.WriteLine("For 1 MB blocks:");
            Console.WriteLine("Avg read time = {0} MB/s", (rd / 1E+06).ToString("F1"));
            Console.WriteLine("Avg write time = {0} MB/s", (wr / 1E+06).ToString("F1"));
            status = TestDDRBW( FPGAInx, 0, 0x8000000, 1, ref rd, ref wr);
            if (status < 0)
            {
                Console.WriteLine("TestDDR returned error 0x{0,8:x}", status);
                return status;
            }
            Console.WriteLine("\nFor 128 MB blocks:");
            Console.WriteLine("Avg read time = {0} MB/s", (rd / 1E+06).ToString("F1"));
            Console.WriteLine("Avg write time = {0} MB/s", (wr / 1E+06).ToString("F1"));
            return 0;
        }

        /// <summary>
        /// Runs the hardware pattern write and waits for it, then the read-back check and waits for
        /// that, stopping at the first negative status.
        /// </summary>
        public int RunDDRTest(int FPGAInx, int DDRAddr, int DDRCnt, int testPat, uint[] counts, uint[] masks, bool[] testsPassed)
        {
            int status;

            status = StartDDRTestWriteAll(FPGAInx, DDRAddr, DDRCnt, testPat);
            if (status < 0)
            {
                return status;
            }
            status = WaitForDDRTestWriteAll( FPGAInx);
            if (status < 0)
            {
                return status;
            }
            status = StartDDRTestReadAll(FPGAInx, DDRAddr, DDRCnt, testPat);
            if (status < 0)
            {
                return status;
            }
            status = WaitForDDRTestReadAll(FPGAInx, counts, masks, testsPassed);
            if (status < 0)
            {
                return status;
            }
            return 0;
        }

        public int StartDDRTestWriteAll(int FPGAInx, int DDRAddr, int DDRCnt, int testPat)
        {
            int status;

            {
                int i;
                // FPGAInx of -1 selects indexes 0 and 1; any other value runs only that index. The
                // three other ...All methods select indexes the same way.
                int loopEnd = FPGAInx == -1 ? 1 : FPGAInx;
                for (i = (FPGAInx == -1 ? 0 : FPGAInx); i <= loopEnd; i++)
                {
                    status = StartDDRTestWrite(i, DDRAddr, DDRCnt, testPat);
                    if (status < 0)
                    {
                        return status;
                    }
                }
            }
            return 0;
        }

        public int WaitForDDRTestWriteAll( int FPGAInx)
        {
            int status;
            {
                int i;
                int loopEnd = FPGAInx == -1 ? 1 : FPGAInx;
                for (i = (FPGAInx == -1 ? 0 : FPGAInx); i <= loopEnd; i++)
                {
                    status = this.WaitForDDRTestWrite( i);
                    if (status < 0)
                    {
                        return status;
                    }
                }
            }
            return 0;
        }

        public int StartDDRTestReadAll( int FPGAInx, int DDRAddr, int DDRCnt, int testPat)
        {
            int status;
            {
                int i;
                int loopEnd = FPGAInx == -1 ? 1 : FPGAInx;
                for (i = (FPGAInx == -1 ? 0 : FPGAInx); i <= loopEnd; i++)
                {
                    status = this.StartDDRTestRead( i, DDRAddr, DDRCnt, testPat);
                    if (status < 0)
                    {
                        return status;
                    }
                }
            }
            return 0;
        }

        public int WaitForDDRTestReadAll(int FPGAInx, uint[] counts, uint[] masks, bool[] testsPassed)
        {
            int status;
            // counts, masks and testsPassed must each hold at least two entries, even when only
            // one index runs, or -1 is returned.
            if (counts.Length < 2)
            {
                return -1;
            }
            if (masks.Length < 2)
            {
                return -1;
            }
            if (testsPassed.Length < 2)
            {
                return -1;
            }

            {
                int i;
                int loopEnd = FPGAInx == -1 ? 1 : FPGAInx;
                for (i = (FPGAInx == -1 ? 0 : FPGAInx); i <= loopEnd; i++)
                {
                    // testsPassed[i] is cleared before the wait, so a wait that fails early leaves
                    // it false.
                    testsPassed[i] = false;
                    status = this.WaitForDDRTestRead( i, ref counts[i], ref masks[i], ref testsPassed[i]);
                    if (status < 0)
                    {
                        return status;
                    }
                }
            }
            return 0;
        }

        /// <summary>
        /// Calls ToggleReg on register 31 (0x1f) with 4, waits 50 ms and returns the toggle's
        /// status.
        /// </summary>
        public int DDRHardReset()
        {
            int retVal;
            retVal = ToggleReg(31, 4);
            Util.Sleep(50);
            return retVal;
        }

        private ulong[] m_captData = new ulong[1400];
	
        /// <summary>
        /// Starts the hardware pattern write: after the 64-byte alignment check (-108) and a DDR
        /// hard reset, the pattern goes to register 37, the address and count header goes to the
        /// FPGA data address, and bit 1 of register 36 starts the write. A register failure returns
        /// -1; the QuietFPGA(true) here is undone by WaitForDDRTestWrite.
        /// </summary>
        private int StartDDRTestWrite( int FPGAInx, int DDRAddr, int DDRCnt, int testPat)
        {
            int status;
            if (DDRCnt == 0)
            {
                return 0;
            }
            if (((DDRAddr & 0x3f) != 0) || ((DDRCnt & 0x3f) != 0))
            {
                return -108;
            }

            DDRHardReset();

            status = SetReg( 37, testPat);
            if (status < 0)
            {
                return -1;
            }
            QuietFPGA( FPGAInx, true);    
            byte[] adrAndSize = new byte[8];
            WriteIntToByteArray(DDRAddr, adrAndSize, 0);
            WriteIntToByteArray(DDRCnt, adrAndSize, 4);
            status = WriteFPGA(167772160L, 8, 0, adrAndSize, 0);
            if (status < 0)
            {
                return -1;
            }
            status = OrReg( 36, 2L);
            if (status < 0)
            {
                return -1;
            }
            return 0;
        }

        private int WaitForDDRTestWrite( int FPGAInx)
        {
            int numTries = 0;
            int i = 0;
            // Polls bit 8 of register 162 up to 1000 times with 10 ms SleepDoEvents pauses, at
            // least about 10 seconds in all.
            for (numTries = 0; numTries < 1000; numTries++)
            {
                if (GetReg( 162, ref i) < 0)
                {
                    return -1;
                }
                if ((i & 0x100) != 0)
                {
                    break;
                }
                Util.SleepDoEvents(10);
            }
            // Host access is cleared whether the write finished or timed out; a timeout then
            // returns -1.
            QuietFPGA(FPGAInx, false);
            if (numTries == 1000)
            {
                return -1;
            }
            return 0;
        }

        /// <summary>
        /// Loads the pattern into register 35 and the address and count into registers 32 and 33,
        /// then sets bits 1 and 2 of register 34 to start the read-back check; the alignment rule
        /// matches the write.
        /// </summary>
        private int StartDDRTestRead( int FPGAInx, int DDRAddr, int DDRCnt, int testPat)
        {
            if (DDRCnt == 0)
            {
                return 0;
            }
            if (((DDRAddr & 0x3f) != 0) || ((DDRCnt & 0x3f) != 0))
            {
                return -108;
            }
            this.SetReg( 35, testPat);
            QuietFPGA( FPGAInx, true);
            this.SetReg( 32, DDRAddr);
            this.SetReg( 33, DDRCnt);
            this.OrReg( 34, 2L);
            this.OrReg( 34, 4L);
            return 0;
        }

        /// <summary>
        /// Waits for the read-back check and collects its results; the finally block clears host
        /// access on every exit.
        /// </summary>
        private int WaitForDDRTestRead( int FPGAInx, ref uint count, ref uint mask, ref bool testPassed)
        {
            int status = 0;
            int numTries;
            int testComplete = 0;
            uint data = 0;

            try
            {
                // Bit 3 of register 0x22 is set before polling register 140 (0x8c) for bit 0 or
                // bit 1, up to 1000 tries 10 ms apart.
                if (OrReg( 0x22, 0x8) < 0)
                {
                    return -1;
                }
                for (numTries = 0; numTries < 1000; numTries++)
                {
                    GetReg( 140, ref data);
                    if (((data & 0x2) != 0) || ((data & 0x1) != 0))
                    {
                        break;
                    }
                    Util.SleepDoEvents(10);
                }
                if (numTries == 1000)
                {
                    return -1;
                }
                // After a 1 ms pause, register 140 is read again as the final status, then
                // registers 0x8d, 0x8e and 0x8f; any read failure returns -1.
                System.Threading.Thread.Sleep(1);
                if (GetReg(140, ref status) < 0)
                {
                    return -1;
                }
                if (GetReg( 0x8d, ref count) < 0)
                {
                    return -1;
                }
                if (GetReg( 0x8e, ref mask) < 0)
                {
                    return -1;
                }
                if (GetReg( 0x8f, ref testComplete) < 0)
                {
                    return -1;
                }
                // The test passes when status bit 0 is clear. On a failure 3 is subtracted from
                // count before it is multiplied by 4. Example: a raw count of 10 gives 40 on a
                // pass and 28 on a failure.
                testPassed = (status & 1) == 0;
                if (!testPassed)
                {
                    count -= 3;
                }
                count = 4 * count;
            }
            finally
            {
                QuietFPGA( FPGAInx, false);
            }

            return 0;
        }

        /// <summary>
        /// Reads 16 counters through register 0x18 and counter register 0x8c, returning raw counts
        /// in cnts and scaled frequencies in freqs; the finally block writes 0 to register 0x18 on
        /// every exit.
        /// </summary>
        public int GetClkFreqs(out double[] freqs, out UInt32[] cnts)
        {
            int status;
            int numFreqs = 16;
            cnts = new UInt32[numFreqs];
            freqs = new Double[numFreqs];

            try  // It can be so dangerous to run with the DDRClk...
            {
                    
                bool test200MPhase = false;
                int numCrossings = 5;
                // The loop body runs once, with clkSel 0, and bit 2 of register 0x18 stays clear
                // because test200MPhase is false.
                for (int clkSel = 0; clkSel < 1; clkSel++)
	            {
                    status = SetReg(0x18, (UInt32)(test200MPhase ? 4 : 0));  // Ref clk and 200M Clk Phase Inverted?
                    if (status < 0)
                    {
                        return status;
                    }

                    // Allow clock to MMCM to stabilize
                    status = ToggleReg(0x18, 2);  // Reset MMCM
                     if (status < 0)
                     {
                         return status;
                     } 
                    
                    status = OrReg(0x18, 1);  //Enable clock mux.
                    if (status < 0)
                    {
                        return status;
                    }
                    // The mux stays enabled for numCrossings milliseconds, 5 ms, while the
                    // counters run.
                    Thread.Sleep(numCrossings); // Wait for each one to have crossed 5 times
                    status = AndNotReg(0x18, 1); //Disable clock mux
                    if (status < 0)
                    {
                        return status;
                    }
                    
                    status = SetReg( 0x18, 8);  // Enable the latching of the counters selected by Reg 24 [11:8]
                    // For each index 0 to 15, the field set in register 0x18 selects a counter
                    // whose value is then read from register 0x8c; only a failed read ends the
                    // loop early.
                    for (int i = 0; i < numFreqs; i++)
                    {
                        // Get the count for this frequency
                        status = SetRegField( 0x18, (UInt32)i, 5, 4); // Select the appropriate clock frequency
                        status = GetReg( 0x8c, ref cnts[i]);
                        if (status < 0)
                        {
                            return status;
                        }
                    }
                    for (int i = 0; i < numFreqs; i++)
                    {
                        // Each count is multiplied by 40e6 and divided by one more than the last
                        // count, then truncated to units of 10^6 with two decimals. Example:
                        // cnts[i] = 2500 and cnts[15] = 999 give 40e6 × 2500 / 1000 = 100,000,000,
                        // then 10000 / 100 = 100.00.
                        freqs[i] = 40.0E6 * cnts[i] / (1 + cnts[numFreqs - 1]); // Last freq is 200M or DDR3.
                        freqs[i] = (int)(freqs[i] * 0.0001) / 100.0;

                    }
                }
            }
            finally
            {
                int reg24OldValue = 0;
                GetReg(0x18, ref reg24OldValue); // Get the old value
                SetReg(0x18, 0);  //Returns the DDR Clk mux to the normal state
            }

            return 0;
        }

    }
}
