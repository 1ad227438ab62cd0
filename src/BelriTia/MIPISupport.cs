using System;

namespace BelriTia
{
    /// <summary>
    /// Packet checks and scrambling of MIPI D-PHY links, as the DSI and CSI-2 specifications define
    /// them. Bit 0 of a byte is the first bit on the wire.
    /// - ECC: the Hamming code of the packet header. Data bits D0..D23 are the three header bytes
    ///   (D0 = bit 0 of the data ID), D24..D25 are the two top bits of the ECC byte (CSI-2 v2
    ///   virtual channel extension; 0 in DSI). The parity bits P0..P5 fill bits 0..5 of the ECC byte.
    /// - CRC: CRC-16 with polynomial x^16 + x^12 + x^5 + 1 over the payload, bits taken LSB first,
    ///   seed 0xFFFF, no final inversion; sent low byte first.
    /// - Scrambling: the 16-bit LFSR x^16 + x^5 + x^4 + x^3 + 1, stepped once a bit; each data bit
    ///   (LSB first) is XORed with the LFSR's bit 15. DSI starts it at 0xFFFF for each packet's
    ///   payload; CSI-2 starts it after the sync byte of each burst, one LFSR a lane, each lane with
    ///   its own seed.
    /// </summary>
    public static class MIPISupport
    {
        /// <summary>
        /// Bit i of mask Pn is set when data bit Di enters parity bit Pn.
        /// </summary>
        private static readonly int[] m_eccParityMasks = new int[]
        {
            // P0 = D0^D1^D2^D4^D5^D7^D10^D11^D13^D16^D20^D21^D22^D23^D24
            Bits(0, 1, 2, 4, 5, 7, 10, 11, 13, 16, 20, 21, 22, 23, 24),
            // P1 = D0^D1^D3^D4^D6^D8^D10^D12^D14^D17^D20^D21^D22^D23^D25
            Bits(0, 1, 3, 4, 6, 8, 10, 12, 14, 17, 20, 21, 22, 23, 25),
            // P2 = D0^D2^D3^D5^D6^D9^D11^D12^D15^D18^D20^D21^D22^D24^D25
            Bits(0, 2, 3, 5, 6, 9, 11, 12, 15, 18, 20, 21, 22, 24, 25),
            // P3 = D1^D2^D3^D7^D8^D9^D13^D14^D15^D19^D20^D21^D23^D24^D25
            Bits(1, 2, 3, 7, 8, 9, 13, 14, 15, 19, 20, 21, 23, 24, 25),
            // P4 = D4^D5^D6^D7^D8^D9^D16^D17^D18^D19^D20^D22^D23^D24^D25
            Bits(4, 5, 6, 7, 8, 9, 16, 17, 18, 19, 20, 22, 23, 24, 25),
            // P5 = D10^D11^D12^D13^D14^D15^D16^D17^D18^D19^D21^D22^D23^D24^D25
            Bits(10, 11, 12, 13, 14, 15, 16, 17, 18, 19, 21, 22, 23, 24, 25),
        };

        private const int DSI_SCRAMBLER_SEED = 0xFFFF;

        /// <summary>
        /// CSI-2 D-PHY lane seeds, lane 0 first.
        /// </summary>
        private static readonly int[] CSI_LANE_SEEDS = new int[] { 0x0810, 0x0990, 0x0A51, 0x0B02 };

        /// <summary>
        /// Bytes of each lane's sequence held in m_CSILFSRSeq: two periods of the LFSR (65535 bytes
        /// each), more than one lane carries in a burst of the longest CSI-2 packet.
        /// </summary>
        private const int CSI_LFSR_SEQ_LEN = 2 * 65535;

        /// <summary>
        /// m_CSILFSRSeq[lane][n] is the byte XORed with the n-th byte on that lane after the sync
        /// byte of a CSI-2 burst.
        /// </summary>
        public static readonly byte[][] m_CSILFSRSeq = BuildCSILFSRSeq();

        private static int Bits(params int[] bitNums)
        {
            int mask = 0;
            foreach (int b in bitNums)
                mask |= 1 << b;
            return mask;
        }

        /// <summary>
        /// ECC of the header at buf[off..off+2], with the two top bits of the ECC byte at 0.
        /// </summary>
        public static int ComputeECC(byte[] buf, int off)
        {
            return ComputeECC(buf, off, 0);
        }

        /// <summary>
        /// ECC byte of the header at buf[off..off+2] when the ECC byte's top two bits are top2bits:
        /// those bits are covered by the parity and returned in bits 6..7.
        /// </summary>
        public static int ComputeECC(byte[] buf, int off, int top2bits)
        {
            int data = buf[off] | (buf[off + 1] << 8) | (buf[off + 2] << 16) | ((top2bits & 3) << 24);
            int ecc = 0;
            for (int p = 0; p < 6; p++)
            {
                int v = data & m_eccParityMasks[p];
                int parity = 0;
                while (v != 0)
                {
                    parity ^= 1;
                    v &= v - 1;
                }
                ecc |= parity << p;
            }
            return ecc | ((top2bits & 3) << 6);
        }

        /// <summary>
        /// CRC-16 of len bytes at buf[off]; 0xFFFF for no bytes.
        /// </summary>
        public static int ComputeCRC(byte[] buf, int off, int len)
        {
            int crc = 0xFFFF;
            for (int i = off; i < off + len; i++)
            {
                crc ^= buf[i];
                for (int bit = 0; bit < 8; bit++)
                {
                    if ((crc & 1) != 0)
                        crc = (crc >> 1) ^ 0x8408;  // x^16 + x^12 + x^5 + 1, bit-reversed
                    else
                        crc >>= 1;
                }
            }
            return crc;
        }

        /// <summary>
        /// Next scrambling byte from an LFSR state, which is advanced by 8 bits.
        /// </summary>
        private static byte NextScrambleByte(ref int lfsr)
        {
            int outByte = 0;
            for (int bit = 0; bit < 8; bit++)
            {
                int msb = (lfsr >> 15) & 1;
                outByte |= msb << bit;
                lfsr = (lfsr << 1) & 0xFFFF;
                if (msb != 0)
                    lfsr ^= 0x0039;  // x^5 + x^4 + x^3 + 1
            }
            return (byte)outByte;
        }

        /// <summary>
        /// Scrambles (or, the same operation, descrambles) the DSI packet bytes buf[start..end-1],
        /// the payload and checksum of one packet.
        /// </summary>
        public static void ScrambleDSIPkt(ref byte[] buf, int start, int end)
        {
            int lfsr = DSI_SCRAMBLER_SEED;
            for (int i = start; i < end; i++)
                buf[i] ^= NextScrambleByte(ref lfsr);
        }

        /// <summary>
        /// Scrambles (or descrambles) the CSI-2 burst bytes buf[start..end-1], which follow the sync
        /// bytes: byte n is on lane n % laneCnt.
        /// </summary>
        public static void ScrambleCSIPkt(ref byte[] buf, int start, int end, int laneCnt)
        {
            for (int i = start; i < end; i++)
            {
                int n = i - start;
                buf[i] ^= m_CSILFSRSeq[n % laneCnt][(n / laneCnt) % CSI_LFSR_SEQ_LEN];
            }
        }

        private static byte[][] BuildCSILFSRSeq()
        {
            byte[][] seq = new byte[CSI_LANE_SEEDS.Length][];
            for (int lane = 0; lane < CSI_LANE_SEEDS.Length; lane++)
            {
                seq[lane] = new byte[CSI_LFSR_SEQ_LEN];
                int lfsr = CSI_LANE_SEEDS[lane];
                for (int n = 0; n < CSI_LFSR_SEQ_LEN; n++)
                    seq[lane][n] = NextScrambleByte(ref lfsr);
            }
            return seq;
        }
    }
}
