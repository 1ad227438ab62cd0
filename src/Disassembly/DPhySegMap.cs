/*
 * Describes one segment of decoded capture data as ranges of assembled, capture and header
 * records, together with its timing, and answers questions about the segment by testing bits of
 * m_flags. The bit values tested here are the same as the FLAG_ constants in HdrDesc.
 */
using BelriTia;
using DPhyDecoderHS;

namespace Disassembly
{
    public class DPhySegMap
    {

        public bool m_hsSeg;
        public int m_startAsmRecInx;
        public int m_asmRecCnt;
        public int m_startCaptRecInx;
        public int m_captRecCnt;
        public int m_syncPhase;
        public int m_startHdrRecInx;
        public int m_hdrRecCnt;
        public int m_flags;
        public int m_trailByteOff;
        public int m_discardTrailBitCntPerLane;
        public int m_bitCntPerLane;

        public long m_startTimeStamp;
        public double m_timeStampIncrPerByte;

        public int m_syncCaptRecInx = -1; // the capture record within the segment where sync occurs, or -1 if no HS sync
        public int m_syncAsmRecInx = -1;  // the assembled record associted in time with m_syncCaptRecInx, or -1 if no HS sync
        public long m_syncTimeStamp;

        public int m_invisibleHSZeroByteCnt;
        public byte[] m_hsZeroData = new byte[0];
        public byte[] m_hsTrailData = new byte[0];

        public bool IsPktBytes()
        {
            return  (m_flags & 0x0200) != 0 ? true : false; // (m_flags & SEG_FLAG_PKT_BYTES)
        }


        public bool IsHSRaw()
        {
            return  (m_flags & 2) != 0 ? true : false;
        }


        public bool IsLPDT()
        {
            return  (m_flags & 4) != 0 ? true : false;
        }


        public bool IsAltOrSkewCal()
        {
            return  (m_flags & 0x0100) != 0 ? true : false;
        }


        public bool IsAltCalSync()
        {
            return (IsAltOrSkewCal() && (m_flags & 0x0800) != 0) ? true : false; // HDR_DESC_FLAG_HAS_ALT_SYNC
        }

        /// <summary>
        /// Example: with bit 0x0008 set and invertIsHostSense true the result is false, and with
        /// the bit clear and invertIsHostSense true the result is true.
        /// </summary>
        public bool IsHostOwned(bool invertIsHostSense) // some implementations get it backwards
        {
            return  ((m_flags & 0x0008) != 0) ^ invertIsHostSense;
        }


        public bool NoHSSync()
        {
            // The mask 0x0103 combines bits 0x0001, 0x0002 and 0x0100, which IsBurstError, IsHSRaw
            // and IsAltOrSkewCal each test on their own.
            return ExtensionMethods.IsFlagSet(m_flags, 0x0103L); // SEG_FLAG_HS_RAW, SEG_FLAG_BURST_ERROR or SEG_FLAG_ALT_OR_SKEW_CAL
        }


        public bool IsBurstError()
        {
            return  (m_flags & 1) != 0 ? true : false;
        }


        public int LastCaptRecInx()
        {
            // Example: a start of 10 with a count of 3 gives 12, and a count of 0 gives one less
            // than the start.
            return  m_startCaptRecInx + m_captRecCnt - 1;
        }
    }
}
