/*
 * Turns a raw capture, a byte array of fixed 32-byte records, into display records and decoded
 * packets for DSI or CSI traffic, then answers index, timing, lane, trigger and visibility queries
 * about them. ProcessData runs the pipeline in a fixed order. BuildSegMap splits the capture into
 * LP and HS segments and gives each a contiguous range of assembled record indices (recInx).
 * ProcessSegMap turns each segment into HdrDesc packets in m_hdrRecs, and the timestamp, trigger,
 * bitmap, video and packet-count steps then read m_captData, m_segMap and m_hdrRecs in that order.
 * Lookups go recInx → segment through MapRecInxToSegInx and recInx → packet through
 * FindPrecedingHdrRecInx, and both keep their last answer in a field so that nearby queries start
 * close to the target.
 */
using System;
using System.Text;
using System.Drawing.Imaging;
using System.Collections.Generic;
using System.Data;
using System.Linq;
using DPhyDecoderHS;
using BelriTia;

namespace Disassembly
{
   /// <summary>
   /// Holds one decoded capture. Queries are only meaningful after ProcessData has filled
   /// m_captData, m_segMap and m_hdrRecs. DeallocBufs resets all three to empty.
   /// </summary>
   public class DPhyData
   {
      /// <summary>
      /// These DT_FLAG bits share the flags word with lower bits that the code tests by literal
      /// value: 0x0001 no sync, 0x0002 raw, 0x0004 LPDT, 0x0008 host, 0x0010 ECC, 0x0020 CRC,
      /// 0x0040 partial and 0x0080 escape. AnalyzePacketContent also uses them as pseudo data
      /// types, and because they start at 0x100 they never collide with a 6-bit data type.
      /// </summary>
      public const int DT_FLAG_PERIPHERAL_OWNED = 0x00100;
      public const int DT_FLAG_BURST_ERROR = 0x00200;
      public const int DT_FLAG_RAW_PACKETS = 0x00400;
      public const int DT_FLAG_ESCAPE_PACKETS = 0x00800;
      public const int DT_FLAG_CRC_ERR_PACKETS = 0x01000;
      public const int DT_FLAG_ECC_ERR_PACKETS = 0x02000;
      public const int DT_FLAG_SKEW_CAL_PACKETS = 0x04000;
      public const int DT_FLAG_ALT_CAL_PACKETS = 0x08000;

      /// <summary>
      /// GetRecInxLane returns these negative codes in place of a lane number when a record holds
      /// no packet payload on one lane. A non-negative result is a real lane index.
      /// </summary>
      public const int LANE_NA = -1;
      public const int LANE_HSRAW_OR_ERR = -2;
      public const int LANE_HSZERO = -3;
      public const int LANE_HSSYNC = -4;
      public const int LANE_HSTRAIL = -5;
      public const int LANE_SKEWCAL_SYNC = -6;
      public const int LANE_SKEWCAL = -7;
      public const int LANE_ALTCAL_SYNC = -8;
      public const int LANE_ALTCAL = -9;

      // header view states, kept in flags bits 24..25
      public const int VIEW_COLLAPSED = 0;
      public const int VIEW_BRACKET = 1;
      /// <summary>
      /// UpdateRecInxVisiblePktFlags tests for view state 2 to decide whether a packet's payload
      /// records are shown with per-pixel detail.
      /// </summary>
      public const int VIEW_OPEN = 2;

      /// <summary>
      /// Selects one of the four m_pps slots. AnalyzeVideoContent sets it from bits 4..5 of byte 1
      /// of a DSI 0x07 packet, and that 2-bit mask keeps it inside the array.
      /// </summary>
      public int m_ppsInx = 0;
      /// <summary>
      /// The slots start out null. DSCCodec.ParsePPS receives a slot by ref, and GetCurrentPPS may
      /// hand back a slot that was never filled.
      /// </summary>
      public DSCImage[] m_pps = new DSCImage[4];
      /// <summary>
      /// Set by SetTrigCaptRecInx. It holds -1 when no trigger record could be mapped to a recInx.
      /// </summary>
      public int m_trigRecInx = 0;
      /// <summary>
      /// Shared starting point for FindPrecedingHdrRecInx and FindSubsequentHdrRecInx. It is
      /// clamped on each use, so a stale value from an earlier capture is harmless.
      /// </summary>
      public int m_lastUsedHdrRecInx = 0;
      /// <summary>
      /// Cached result of MapRecInxToSegInx. A failed walk can leave it one step outside m_segMap,
      /// which is why it is clipped before each use.
      /// </summary>
      public int m_lastMappedSegInx = 0;
      /// <summary>
      /// AnalyzeVideoContent sets this to true. Until then, WriteMemoryPktsInTrace and
      /// DSCNeedDisassembly answer true, so callers assume both packet kinds may be present.
      /// </summary>
      public bool m_videoTraceAnalyzed = false;
      public bool m_WMInTrace = false;
      public bool m_DSCInTrace = false;

      /// <summary>
      /// Number of whole 32-byte records in m_captData. Any trailing bytes past the last multiple
      /// of 32 are ignored.
      /// </summary>
      public int m_captRecCnt;
      public double m_captBitRate;
      /// <summary>
      /// HS bit rate in bits per second. It comes from the caller, or from SetMeasBitRate when the
      /// caller passes 0. Timestamps count 5 ns ticks, so ticks × 5e-9 × this rate gives bits.
      /// </summary>
      public double m_captMeasBitRate;
      public int m_hdrRecsCnt;
      /// <summary>
      /// Total recInx count across all segments. NewSegMap adds each closed segment's count, which
      /// also sets where the next segment starts.
      /// </summary>
      public int m_asmRecCnt;
      /// <summary>
      /// Taken once from the first non-LPDT HS record. Many index and timing formulas divide by it.
      /// </summary>
      public int m_activeLaneCnt;
      /// <summary>
      /// Absolute 32-bit timestamp of the first LP record. BuildSegMap rewrites later LP timestamps
      /// relative to it.
      /// </summary>
      public long m_time0;
      /// <summary>
      /// One-shot probes. BuildHdrPkt clears each one after its first scrambled recheck, so only
      /// one ECC probe and one CRC probe run per ProcessData call.
      /// </summary>
      public bool m_checkScramblingECC;
      public bool m_checkScramblingCRC;
      /// <summary>
      /// True when a packet that failed ECC or CRC passes once a scrambled copy of it is checked.
      /// </summary>
      public bool m_scramblingMismatch;

      /// <summary>
      /// One VideoInfo per frame per virtual channel, in trace order. AnalyzeVideoContent rebuilds
      /// it on each run.
      /// </summary>
      public List<VideoInfo> m_videoInfo = new List<VideoInfo>();

      /// <summary>
      /// Returns false unless the header is a viable host packet with a data ID. videoDataType
      /// equals the packet's data type, except that write-memory packets take the configured
      /// m_wmDataType when m_wmIsVideo is set. Callers treat videoFmt &gt;= 0 as an active-video
      /// packet.
      /// </summary>
      public bool GetVideoDataType(int hdrRecInx, ref int dataType, ref int videoDataType, ref int videoFmt, ref bool isWMStart, ref bool isWMContinue)
      {
         if (!GetDataType(hdrRecInx, true, ref dataType))
            return false;

         videoDataType = dataType;
         if (IsWMPkt(hdrRecInx, ref isWMStart, ref isWMContinue) && m_options.m_wmIsVideo)
            videoDataType = m_options.m_wmDataType;

         CmdDefs.VideoCmdCodeToFormat(videoDataType, m_options.m_rawDecodeFormat != 4, G.m_standard, ref videoFmt);
         return true;
      }

      /// <summary>
      /// Only DSI type 0x39 packets with at least five bytes qualify. Byte 4, the first byte after
      /// the 4-byte header, picks the role: 0x2c marks a start packet and 0x3c a continue packet.
      /// Any other value returns false with both outputs cleared.
      /// </summary>
      public bool IsWMPkt(int hdrRecInx, ref bool isWMStart, ref bool isWMContinue)
      {
         isWMStart = false;
         isWMContinue = false;

         if (!G.m_isDSI)
            return false;

         int dataType = 0;
         if (!GetDataType(hdrRecInx, true, ref dataType) || dataType != 0x39 || m_hdrRecs[hdrRecInx].pktBytes.Length <= 4)
            return false;

         int payload0 = m_hdrRecs[hdrRecInx].pktBytes[4];
         isWMStart = payload0 == 0x2c;
         isWMContinue = payload0 == 0x3c;

         return isWMContinue | isWMStart;
      }

      /// <summary>
      /// True until video analysis has run. After that it is true only if a write-memory packet was
      /// seen.
      /// </summary>
      public bool WriteMemoryPktsInTrace() { return !m_videoTraceAnalyzed || m_WMInTrace; }

      public bool DSCNeedDisassembly()
      {
         return !m_videoTraceAnalyzed || m_DSCInTrace;
      }

      // this form (without PktInfo parameter tests) is for use in the Xlat case where info is not available
      public bool IsVideoPixStart(bool isWriteMemory, int dataType, int pktByteInx)
      {
         // The dummies absorb the pixel value and number. With info null, the format cases return
         // right after their start test.
         long dummy0 = 0;
         int dummy1 = 0;
         return IsVideoPixStart(isWriteMemory, dataType, pktByteInx, null, ref dummy0, ref dummy1);
      }

      /// <summary>
      /// pktByteInx counts from the first header byte. Each format case turns the payload offset
      /// pInx into a position inside a repeating packing group and decides whether that byte begins
      /// a pixel. When info is given, it also sets pByte (the group's first payload byte), pBit
      /// (the pixel's bit offset in the group) and pixBits. The shared tail then reads the value
      /// and its pixel number from info.pktBytes.
      /// </summary>
      public bool IsVideoPixStart(bool isWriteMemory, int dataType, int pktByteInx, PktInfo info, ref long pixData, ref int pixNum)
      {
         bool pixStart = false;
         // The payload starts after the 4-byte header. Write-memory packets carry one more leading
         // byte (the 0x2c/0x3c marker), so their payload starts at 5.
         int pStart = isWriteMemory ? 5 : 4;
         int pInx = pktByteInx - pStart;
         int pByte = 0;       // offset from element 4 (beyond DI/WC) to first byte containing pixel of interest
         int pBit = 0;	      // offset in bits of LSB of pixel from LSB of element 0 of first byte containing pixel of interest
         int pixBits = 0;     // number of bits in a pixel including padding
         int pix2Num = 0;
         int pix3Num = 0;
         int pix4Num = 0;
         bool pixUnRotate = false;

         pixData = 0;
         if (G.m_isCSI)
         {
            switch (dataType)
            {
               // Two bytes per unit, so only even payload offsets start a pixel.
               case 0x20: case 0x21: case 0x22:
                  pixStart = (pInx & 1) == 0;
                  if (!pixStart || info == null)
                     return pixStart;
                  pByte = pInx;
                  pBit = 0;
                  pixBits = 16;
                  break;
               // A 9-byte group holds four 18-bit units starting at offsets 0, 2, 4 and 6. For
               // pInx 13, pix3Num is 4, so pByte is 9 and pBit is 36.
               case 0x23:
                  pix3Num = pInx % 9;
                  pixStart = pix3Num == 0 || pix3Num == 2 || pix3Num == 4 || pix3Num == 6;
                  if (!pixStart || info == null)
                     return pixStart;
                  pByte = 9 * (pInx / 9);
                  pBit = 18 * (pix3Num / 2);
                  pixBits = 18;
                  break;
               // Three bytes per unit, so starts fall on multiples of 3.
               case 0x24:
                  pixStart = (pInx % 3) == 0;
                  if (!pixStart || info == null)
                     return pixStart;
                  pByte = pInx;
                  pBit = 0;
                  pixBits = 24;
                  break;
               // A 3-byte group holds two 12-bit units, at offsets 0 (pBit 0) and 1 (pBit 12).
               case 0x28:
                  pix3Num = pInx % 3;
                  pixStart = pix3Num <= 1;
                  if (!pixStart || info == null)
                     return pixStart;
                  pByte = 3 * (pInx / 3);
                  pBit = 12 * pix3Num;
                  pixBits = 12;
                  break;
               // A 7-byte group holds four 14-bit units at offsets 0, 2, 4 and 6. For pInx 11,
               // pix3Num is 4, so pByte is 7 and pBit is 28.
               case 0x29:
                  pix3Num = pInx % 7;
                  pixStart = (pix3Num & 1) == 0;
                  if (!pixStart || info == null)
                     return pixStart;
                  pByte = 7 * (pInx / 7);
                  pBit = 14 * (pix3Num / 2);
                  pixBits = 14;
                  break;
               case 0x2A: // Raw8
                  pixStart = (pInx % 2) == 0;
                  if (!pixStart || info == null)
                     return pixStart;
                  pByte = pInx;
                  pBit = 0;
                  pixBits = 16;
                  break;
               // A 5-byte group is read whole as 40 bits. Offsets 0 and 2 start a value, and
               // pix2Num (0 or 1) tells the unrotate step which of the two values to rebuild.
               case 0x2B:
                  pix3Num = pInx % 5;
                  pixStart = pix3Num == 0 || pix3Num == 2;
                  if (!pixStart || info == null)
                     return pixStart;
                  pByte = 5 * (pInx / 5);
                  pBit = 0;
                  pixBits = 40;
                  pix2Num = pix3Num / 2;
                  pixUnRotate = true;
                  break;
               // The 3-byte group is read whole and rearranged into one value by the 0x2C unrotate
               // branch.
               case 0x2C:
                  pix3Num = pInx % 3;
                  pixStart = pix3Num == 0;
                  if (!pixStart || info == null)
                     return pixStart;
                  pByte = pInx;
                  pBit = 0;
                  pixBits = 24;
                  pixUnRotate = true;
                  break;
               // A 7-byte group is read as 56 bits. Offsets 0 and 3 start a value, and pix2Num
               // selects the first or the second.
               case 0x2D: // Raw14
                  pix3Num = pInx % 7;
                  pixStart = pix3Num == 0 || pix3Num == 3;
                  if (!pixStart || info == null)
                     return pixStart;
                  pByte = 7 * (pInx / 7);
                  pBit = 0;
                  pixBits = 56;
                  pix2Num = pix3Num / 3;
                  pixUnRotate = true;
                  break;
               // Four bytes per unit, so starts fall on multiples of 4.
               case 0x2E:
                  pixStart = (pInx & 3) == 0;
                  if (!pixStart || info == null)
                     return pixStart;
                  pByte = pInx;
                  pBit = 0;
                  pixBits = 32;
                  break;
               // A 5-byte group is read as 40 bits and rearranged by the 0x2F unrotate branch.
               case 0x2F:
                  pixStart = (pInx % 5) == 0;
                  if (!pixStart || info == null)
                     return pixStart;
                  pByte = pInx;
                  pBit = 0;
                  pixBits = 40;
                  pixUnRotate = true;
                  break;
               // Two bytes per unit, read straight without rearranging.
               case 0x18: case 0x1C: case 0x1E:
                  pix3Num = pInx % 2;
                  pixStart = pix3Num == 0;
                  if (!pixStart || info == null)
                     return pixStart;
                  pByte = pInx;
                  pBit = 0;
                  pixBits = 16;
                  break;
               // Same grouping as 0x2B: two values per 40-bit, 5-byte group, with pix2Num choosing
               // which one.
               case 0x19: case 0x1D: case 0x1F:
                  pix3Num = pInx % 5;
                  pixStart = pix3Num == 0 || pix3Num == 2;
                  if (!pixStart || info == null)
                     return pixStart;
                  pByte = 5 * (pInx / 5);
                  pBit = 0;
                  pixBits = 40;
                  pix2Num = pix3Num / 2;
                  pixUnRotate = true;
                  break;
               // Three bytes per unit, read straight.
               case 0x1A:
                  pix3Num = pInx % 3;
                  pixStart = pix3Num == 0;
                  if (!pixStart || info == null)
                     return pixStart;
                  pByte = pInx;
                  pBit = 0;
                  pixBits = 24;
                  break;
               // Any other CSI type leaves pixStart false.
               default:
                  break;
            }
         }
         else if (G.m_isDSI)
         {
            // Each byte counts as a start. pixData is the raw byte only when it lies before the
            // 2-byte checksum, and pixNum is left unchanged.
            if (dataType == 0x0B)
            {
               pixStart = true;
               if (info != null && pktByteInx < info.pktBytes.Length - 2)
                  pixData = info.pktBytes[pktByteInx];

               return pixStart;
            }
            else if (dataType == 0x0E)
            {
               // Two bytes per unit, starts on even payload offsets.
               pixStart = (pInx % 2) == 0;
               if (!pixStart || info == null)
                  return pixStart;
               pByte = pInx;
               pBit = 0;
               pixBits = 16;
            }
            else if (dataType == 0x1E)
            {
               // Same packing as CSI 0x23: four 18-bit units per 9 bytes.
               pix3Num = pInx % 9;
               pixStart = pix3Num == 0 || pix3Num == 2 || pix3Num == 4 || pix3Num == 6;
               if (!pixStart || info == null)
                  return pixStart;
               pByte = 9 * (pInx / 9);
               pBit = 18 * (pix3Num / 2);
               pixBits = 18;
            }
            else if (dataType == 0x3E || dataType == 0x2E)
            {
               // Three bytes per unit for either type.
               pixStart = (pInx % 3) == 0;
               if (!pixStart || info == null)
                  return pixStart;

               pByte = pInx;
               pBit = 0;
               pixBits = 24;
            }
            else if (dataType == 0x0D)
            { // four pixels in 15 bytes
               // Starts at offsets 0, 4, 8 and 12, with pBit 30 × (pix4Num / 4). For pInx 19,
               // pix4Num is 4, so pByte is 15 and pBit is 30.
               pix4Num = pInx % 15;
               pixStart = pix4Num == 0 || pix4Num == 4 || pix4Num == 8 || pix4Num == 12;
               if (!pixStart || info == null)
                  return pixStart;
               pByte = 15 * (pInx / 15);
               pBit = 30 * (pix4Num / 4);
               pixBits = 30;
            }
            else if (dataType == 0x1D)
            {
               // A 9-byte group holds two 36-bit units, at offsets 0 (pBit 0) and 4 (pBit 36).
               pix3Num = pInx % 9;
               pixStart = pix3Num == 0 || pix3Num == 4;
               if (!pixStart || info == null)
                  return pixStart;
               pByte = 9 * (pInx / 9);
               pBit = 36 * (pix3Num / 4);
               pixBits = 36;
            }
            else if (dataType == 0x3D)
            {
               // Three bytes per unit, read straight.
               pix3Num = pInx % 3;
               pixStart = pix3Num == 0;
               if (!pixStart || info == null)
                  return pixStart;
               pByte = pInx;
               pBit = 0;
               pixBits = 24;
            }
            else if (dataType == 0x2C)
            {
               // Two bytes per unit, starts on even offsets.
               pix3Num = pInx % 2;
               pixStart = (pix3Num == 0);
               if (!pixStart || info == null)
                  return pixStart;
               pByte = pInx;
               pBit = 0;
               pixBits = 16;
            }
            else if (dataType == 0x1C || dataType == 0x0C)
            {
               // A 6-byte group holds two 24-bit units, at offsets 0 and 3 (pBit 0 or 24).
               pix3Num = pInx % 6;
               pixStart = (pix3Num == 0 || pix3Num == 3);
               if (!pixStart || info == null)
                  return pixStart;
               pByte = 6 * (pInx / 6);
               pBit = 24 * (pix3Num / 3);
               pixBits = 24;
            }
            else
               return false;
         }

         // got here if pixel start and info != null and value is wanted
         pixNum = (8 * pByte + pBit) / pixBits;
         // pixNum was taken from the payload bit position. Now pByte becomes an absolute packet
         // index: the header bytes plus the whole bytes of pBit are added, and pBit keeps only the
         // remainder. For 0x29 with pInx 11 and no write-memory byte, pixNum is (56 + 28) / 14 =
         // 6, pByte is 7 + 4 + 3 = 14, pBit is 4 and pLast is 16.
         pByte += pStart + (pBit / 8);
         pBit = pBit % 8;
         // pLast is the last byte holding any bit of the value. A value that would reach the
         // 2-byte checksum at the packet end is rejected.
         int pLast = pByte + (pBit + pixBits - 1) / 8;
         if (pLast >= info.pktBytes.Length - 2)
            return false;

         // Bytes are gathered from pLast down to pByte, so pktBytes[pByte] ends up in the low
         // byte. The right shift then drops the bits below the pixel.
         for (int i = pLast; i >= pByte; i--)
            pixData = (pixData << 8) | info.pktBytes[i];
         pixData = pixData >> pBit;

         // For the grouped formats, the bits of one value sit in separate bytes of the group. The
         // shifts and masks below move those pieces next to each other to form each value.
         if (pixUnRotate)
         {
            // The whole 40-bit group is rearranged into one wide value, using the same byte and
            // 2-bit fields that the 0x19-style branch uses.
            if (dataType == 0x2F)
               pixData = ((pixData & 0xff) << 12) | (((pixData >> 8) & 0xff) << 2) | (((pixData >> 32) & 3) << 10) | ((pixData >> 34) & 3) | (((pixData >> 16) & 0xff) << 32) | (((pixData >> 24) & 0xff) << 22) | (((pixData >> 36) & 3) << 30) | (((pixData >> 38) & 3) << 20);

            // Each 40-bit group yields two values, so pixNum counts groups twice plus the
            // selector. For 0x2B with pInx 7: pix3Num is 2, pByte is 5, pix2Num is 1, and pixNum
            // (40 / 40 = 1) becomes 2 × 1 + 1 = 3.
            if (dataType == 0x19 || dataType == 0x1D || dataType == 0x1F || dataType == 0x2B)
            {
               // The first value takes bytes 0..1 and bits 32..35. The second takes bytes 2..3 and
               // bits 36..39. The byte and 2-bit fields are placed at bit offsets 12, 10, 2 and 0.
               pixNum = 2 * pixNum + pix2Num;
               if (pix2Num == 0)
                  pixData = (((pixData >> 8) & 0xff) << 12) | (((pixData >> 34) & 3) << 10) | ((((pixData >> 0) & 0xff) << 2) | ((pixData >> 32) & 3));
               else
                  pixData = (((pixData >> 24) & 0xff) << 12) | (((pixData >> 38) & 3) << 10) | ((((pixData >> 16) & 0xff) << 2) | ((pixData >> 36) & 3));
            }
            else if (dataType == 0x2C)
               pixData = (((pixData >> 8) & 0xff) << 16) | (((pixData >> 20) & 0xf) << 12) | (((pixData >> 0) & 0xff) << 4) | ((pixData >> 16) & 0xf);
            else if (dataType == 0x2D)
            {
               // Two values per 56-bit group. For pInx 10, pix3Num is 3, pByte is 7 and pix2Num is
               // 1, so pixNum goes from 56 / 56 = 1 to 3. The 6-bit fields come from bits 32..43
               // for the first value and from bits 44..55 for the second.
               pixNum = 2 * pixNum + pix2Num;
               if (pix2Num == 0)
                  pixData = (((pixData >> 8) & 0xff) << 20) | (((pixData >> 38) & 0x3f) << 14) | ((pixData & 0xff) << 6) | ((pixData >> 32) & 0x3f);
               else
                  pixData = (((pixData >> 24) & 0xff) << 20) | (((pixData >> 50) & 0x3f) << 14) | (((pixData >> 16) & 0xff) << 6) | ((pixData >> 44) & 0x3f);
            }
         }

         return true;
      }

      /// <summary>
      /// Returns the 1-based line position of the packet among the lines of its own data type in
      /// its frame. The result comes from a binary search of lineHdrRecInx, which is ascending
      /// because AnalyzeVideoContent adds lines in trace order. Returns -1 when there is no data
      /// ID, no frame on the packet's virtual channel covers it, or the frame saw neither a frame
      /// start nor a VSync end.
      /// </summary>
      public int GetActLineInx(int hdrRecInx)
      {
         int VC = 0, dataID = 0, dataType = 0;
         if (!GetDataID(hdrRecInx, true, ref dataID, ref dataType, ref VC))
            return -1;

         for (int i = 0; i < m_videoInfo.Count; i++)
         {
            VideoInfo vi = m_videoInfo[i];
            if (vi.VC == VC && hdrRecInx >= vi.firstHdrRecInx && hdrRecInx <= vi.lastHdrRecInx)
            {
               if (vi.frameStartHdrRecInx == -1 && vi.VSyncEndHdrRecInx == -1)
                  return -1;

               for (int j = 0; j < vi.vipt.Count; j++)
               {
                  VideoInfoPerType vipt = vi.vipt[j];
                  if (vipt.dataType == dataType)
                     return Array.BinarySearch(vipt.lineHdrRecInx, hdrRecInx) + 1;
               }
            }
         }
         return -1;
      }

      /// <summary>
      /// Finds the frame on the packet's virtual channel that spans the packet. If one per-type
      /// entry matches the packet's data type, only that frame index is returned. Otherwise the
      /// indices of all the frame's per-type entries are returned.
      /// </summary>
      public int[] GetFrameInxs(int hdrRecInx)
      {
         int dataID = 0, dataType = 0, VC = 0;
         if (!GetDataID(hdrRecInx, true, ref dataID, ref dataType, ref VC))
            return null;

         for (int i = 0; i < m_videoInfo.Count; i++)
         {
            VideoInfo vi = m_videoInfo[i];
            if (vi.VC == VC && hdrRecInx >= vi.firstHdrRecInx && hdrRecInx <= vi.lastHdrRecInx)
            {
               if (vi.vipt.Count == 0)
                  return null;

               int[] frameInxs = new int[vi.vipt.Count];
               for (int j = 0; j < vi.vipt.Count; j++)
               {
                  frameInxs[j] = vi.vipt[j].frameInx;
                  if (vi.vipt[j].dataType == dataType)
                  {
                     // A matching data type replaces the partial list built so far with a
                     // one-element result.
                     frameInxs = new int[1];
                     frameInxs[0] = vi.vipt[j].frameInx;
                     return frameInxs;
                  }
               }
               return frameInxs;
            }
         }
         return null;
      }

      /// <summary>
      /// Maps a global frame index to the recInx where that frame's first header record starts, or
      /// -1 when no entry has that index.
      /// </summary>
      public int GetFrameRecInx(int frameInx)
      {
         VideoInfo vi = null;
         VideoInfoPerType vipt = null;
         GetFrame(frameInx, ref vi, ref vipt);
         if (vi == null)
            return -1;
         return MapHdrRecInxToRecInx(vi.firstHdrRecInx);
      }

      /// <summary>
      /// Linear search over every VideoInfo and its per-type entries. The loop reuses vi and vipt
      /// as cursors, so both are reset to null when nothing matches.
      /// </summary>
      public void GetFrame(int frameInx, ref VideoInfo vi, ref VideoInfoPerType vipt)
      {

         for (int i = 0; i < m_videoInfo.Count; i++)
         {
            vi = m_videoInfo[i];
            for (int j = 0; j < vi.vipt.Count; j++)
            {
               vipt = vi.vipt[j];
               if (vipt.frameInx == frameInx)
                  return;
            }
         }
         vi = null;
         vipt = null;
      }

      /// <summary>
      /// Returns true only when an entry for dataType already exists. Otherwise it appends a new
      /// one, whose bytesPerPix is set only when CmdDefs knows a video format for the type, and
      /// returns false with vipt pointing at the new entry.
      /// </summary>
      public bool FindVideoInfoPerFrame(VideoInfo vi, int dataType, ref VideoInfoPerType vipt)
      {
         for (int i = 0; i < vi.vipt.Count; i++)
            if (vi.vipt[i].dataType == dataType)
            {
               vipt = vi.vipt[i];
               return true;
            }

         vipt = new VideoInfoPerType();
         vipt.dataType = dataType;
         if (CmdDefs.VideoCmdCodeToFormat(vipt.dataType, true, G.m_standard, ref vipt.videoFormat))
            vipt.bytesPerPix = FrameConvert.MaxBytesPerPixel(vipt.videoFormat);
         vi.vipt.Add(vipt);
         return false;
      }

      /// <summary>
      /// Searches from the newest entry back for an open (not closed) frame on this virtual
      /// channel. If none exists, it appends a new VideoInfo. The return value tells
      /// AnalyzeVideoContent whether the frame was already in use, so a new frame start can close
      /// it.
      /// </summary>
      public bool FindVideoInfo(int VC, ref VideoInfo vi)
      {
         for (int i = m_videoInfo.Count - 1; i >= 0; i--)
            if (m_videoInfo[i].VC == VC && !m_videoInfo[i].closed)
            {
               vi = m_videoInfo[i];
               return true;
            }

         vi = new VideoInfo(VC);
         m_videoInfo.Add(vi);
         return false;
      }

      /// <summary>
      /// Keeps the largest gap, in 5 ns ticks, between successive line starts in the frame. The
      /// first call only records where a line started.
      /// </summary>
      public void RecordLineTime(VideoInfo vi, int hdrRecInx)
      {
         if (vi.lastLineStartHdrRecInx != -1)
         {
            // asmRecInx is a recInx, which is what GetRecInxTimeStamp expects.
            double time0 = GetRecInxTimeStamp(m_hdrRecs[vi.lastLineStartHdrRecInx].asmRecInx);
            long ltd = (long)(GetRecInxTimeStamp(m_hdrRecs[hdrRecInx].asmRecInx) - time0);
            if (ltd > vi.maxLineTimestampDiff)
               vi.maxLineTimestampDiff = ltd;
         }
         vi.lastLineStartHdrRecInx = hdrRecInx;
      }

      /// <summary>
      /// The first call fixes firstHdrRecInx, and each call moves lastHdrRecInx forward.
      /// GetActLineInx and GetFrameInxs use these two bounds to find which frame a packet belongs
      /// to.
      /// </summary>
      private void RecordFirstLastHdrRec(VideoInfo vi, int hdrRecInx)
      {
         if (vi.firstHdrRecInx == -1)
            vi.firstHdrRecInx = hdrRecInx;
         vi.lastHdrRecInx = hdrRecInx;
      }

      /// <summary>
      /// Counts each DSI line start into one bucket, based on frame progress at that moment.
      /// </summary>
      public void SawDSILineStart(VideoInfo vi, int hdrRecInx)
      {
         RecordLineTime(vi, hdrRecInx);
         RecordFirstLastHdrRec(vi, hdrRecInx);

         // Before a frame start the line is unknown. Before both the VSync end and any active line
         // it is a VSync line. After the VSync end but before active video it counts in
         // VBPLineCnt. After active video it counts in VFPLineCnt.
         if (vi.frameStartHdrRecInx == -1)
            vi.VUnknownLineCnt++;
         else if (vi.VSyncEndHdrRecInx == -1 && !vi.sawActive)
            vi.VSyncLineCnt++;
         else if (!vi.sawActive)
            vi.VBPLineCnt++;
         else
            vi.VFPLineCnt++;
      }

      /// <summary>
      /// May return null, since m_pps slots start empty. AnalyzeVideoContent checks for that before
      /// using it.
      /// </summary>
      public DSCImage GetCurrentPPS()
      {
         // either user selection or CSI2 decode using last saw selector 
         if (m_options.m_useFilePPS)
            return m_options.m_userPPS;
         else
            return m_pps[m_ppsInx];
      }

      /// <summary>
      /// Makes two passes. The first walks every header in trace order and assigns packets to
      /// per-channel frames: it opens and closes frames on start packets, counts DSI lines, tracks
      /// PPS state and collects the active-line packets of each data type. The second pass drops
      /// entries that never got a record, copies each data type's payloads into one contiguous
      /// buffer, and derives line length and line count.
      /// </summary>
      public void AnalyzeVideoContent()
      {
         VideoInfo vi = null;

         // Earlier results are discarded so repeated runs don't accumulate frames.
         m_videoInfo.Clear();

         GC.Collect();

         // Set before the loop, so WriteMemoryPktsInTrace and DSCNeedDisassembly now depend on the
         // flags this pass sets.
         m_videoTraceAnalyzed = true;

         for (int hdrRecInx = 0; hdrRecInx < m_hdrRecsCnt; hdrRecInx++)
         {
            int dataID = 0, dataType = 0, VC = 0;
            // Only viable host packets with a data ID take part.
            if (!GetDataID(hdrRecInx, true, ref dataID, ref dataType, ref VC))
               continue;

            bool isWMStart = false, isWMContinue = false;
            // After this call vi is non-null for every branch below, because FindVideoInfo appends
            // a new frame when none is open.
            bool viInUse = FindVideoInfo(VC, ref vi);
            int dataTypeActiveLine = 0, videoFmt = -1;

            // Refreshes dataType, and sets dataTypeActiveLine to the configured type for
            // write-memory packets. videoFmt stays -1 unless the type maps to a video format.
            GetVideoDataType(hdrRecInx, ref dataType, ref dataTypeActiveLine, ref videoFmt, ref isWMStart, ref isWMContinue);

            // Bit 0x0010 is the flag that BuildHdrPkt sets on an ECC mismatch or a header shorter
            // than 4 bytes. Such a packet cannot start a frame.
            bool burstErr = m_hdrRecs[hdrRecInx].flags.IsFlagSet(0x00010);
            if (G.m_isDSI)
            {
               // Any write-memory packet, start or continue, marks the trace as containing them.
               m_WMInTrace |= (isWMStart | isWMContinue);

               // A DSI frame starts on type 0x01, or on a write-memory start when m_wmIsVideo is
               // set. An open frame on the same channel is closed at this packet and a fresh one
               // takes its place.
               if (!burstErr && (dataType == 0x01 || (isWMStart && m_options.m_wmIsVideo)))
               {
                  if (viInUse)
                  {
                     vi.frameEndHdrRecInx = hdrRecInx;
                     vi.closed = true;
                     vi = new VideoInfo(VC);
                     m_videoInfo.Add(vi);
                  }

                  if (dataType == 1)
                  {
                     // For type 1 packets, bit 3 of byte 1 marks 3D, and byte 2 is kept as the 3D
                     // control value.
                     vi.is3D = ((m_hdrRecs[hdrRecInx].pktBytes[1] & 0x08) != 0);
                     if (vi.is3D)
                        vi.ctl3D = m_hdrRecs[hdrRecInx].pktBytes[2];
                  }
                  vi.frameStartHdrRecInx = hdrRecInx;
                  vi.isWM = isWMStart;

                  SawDSILineStart(vi, hdrRecInx);
               }
               else if (dataType == 0x11)
               {
                  // These line types are not expected inside a write-memory frame, so errFlags bit
                  // 0x01 is set.
                  if (vi.isWM)
                     vi.errFlags |= 0x01;

                  // Type 0x11 ends VSync, which moves SawDSILineStart's counting into VBPLineCnt.
                  vi.VSyncEndHdrRecInx = hdrRecInx;
                  SawDSILineStart(vi, hdrRecInx);
               }
               else if (dataType == 0x21)
               {
                  if (vi.isWM)
                     vi.errFlags |= 0x01;

                  SawDSILineStart(vi, hdrRecInx);
               }
               else if (dataType == 0x19 || dataType == 0x31)
               {
                  if (vi.isWM)
                     vi.errFlags |= 0x01;
                  // These types only widen the frame's header range. They are not counted as
                  // lines.
                  RecordFirstLastHdrRec(vi, hdrRecInx);
               }
               else if (dataType == 0x0A)
               {
                  // ParsePPS reads the payload from offset 4 into the slot chosen by the last 0x07
                  // packet.
                  DSCCodec.ParsePPS(m_hdrRecs[hdrRecInx].pktBytes, 4, ref m_pps[m_ppsInx]);
               }
               else if (dataType == 0x07 && m_hdrRecs[hdrRecInx].pktBytes.Length > 1)
               {
                  int byte1 = m_hdrRecs[hdrRecInx].pktBytes[1];
                  // Bits 4..5 of byte 1 choose the slot for later 0x0A packets and for
                  // GetCurrentPPS.
                  m_ppsInx = (byte1 >> 4) & 0x03;
               }
            }
            else if (G.m_isCSI)
            {
               // On CSI, type 0x00 starts a frame unless it carries the 0x0010 flag, type 0x01
               // ends one, and 0x02, 0x03 and 0x11 only widen the range. There is no line classing
               // here.
               if (!burstErr && dataType == 0x00)
               {
                  if (viInUse)
                  {
                     vi.frameEndHdrRecInx = hdrRecInx;
                     vi.closed = true;
                     vi = new VideoInfo(VC);
                     m_videoInfo.Add(vi);
                  }
                  vi.frameStartHdrRecInx = hdrRecInx;
                  RecordFirstLastHdrRec(vi, hdrRecInx);
               }
               else if (dataType == 0x01)
               {
                  vi.frameEndHdrRecInx = hdrRecInx;
                  RecordFirstLastHdrRec(vi, hdrRecInx);
               }
               else if (dataType == 0x02 || dataType == 0x03 || dataType == 0x11)
                  RecordFirstLastHdrRec(vi, hdrRecInx);
            }

            // Any packet whose type maps to a video format counts as an active line of its data
            // type. CSI records line times here, while DSI line times come from SawDSILineStart.
            if (videoFmt >= 0)
            {
               vi.sawActive = true;
               RecordFirstLastHdrRec(vi, hdrRecInx);
               if (G.m_isCSI)
                  RecordLineTime(vi, hdrRecInx);

               VideoInfoPerType vipt = null;
               FindVideoInfoPerFrame(vi, dataTypeActiveLine, ref vipt);
               // Payload length is the packet length minus the 4-byte header and the 2-byte
               // checksum. A DSI write-memory frame drops one more byte for the marker. A 106-byte
               // write-memory packet therefore gives 99.
               int pktBytesLen = m_hdrRecs[hdrRecInx].pktBytes.Length - 6;

               if (G.m_isDSI && vi.isWM)
                  pktBytesLen--;
               if (pktBytesLen > 0)
                  vipt.frameByteCnt += pktBytesLen;

               // Write-memory lines take their line length and bit order from the options. Other
               // lines keep the longest length seen, and set vipt errFlags bit 0x04 when a line
               // longer than an earlier one appears.
               if ((isWMStart || isWMContinue))
               {
                  vipt.bytesPerLine = m_options.m_wmBytesPerLine;
                  vipt.RGBBitOrder = m_options.m_wmRGBBitOrder;
               }
               else if (vipt.bytesPerLine < pktBytesLen)
               {
                  if (vipt.bytesPerLine > 0)
                     vipt.errFlags |= 0x04; // variable line length

                  vipt.bytesPerLine = pktBytesLen;
               }
               // Lines are appended in hdrRecInx order, which keeps the later array ascending for
               // GetActLineInx's binary search.
               vipt.lineHdrRecInxList.Add(hdrRecInx);
               vipt.activeLineCnt++;
            }

         }
         int totalBytes = 0;
         for (int i = 0; i < m_videoInfo.Count; i++)
         {
            vi = m_videoInfo[i];
            // A frame with no first record came from FindVideoInfo for a packet that never joined
            // a frame. It is removed, and i-- re-examines the entry that shifted into place.
            if (vi.firstHdrRecInx == -1)
            {
               // single non-video data packet
               m_videoInfo.RemoveAt(i);
               i--;
               continue;
            }

            for (int j = 0; j < vi.vipt.Count; j++)
            {
               VideoInfoPerType vipt = vi.vipt[j];
               // The list becomes a fixed array for searching and is emptied so that its storage
               // can go.
               vipt.lineHdrRecInx = vipt.lineHdrRecInxList.ToArray();
               vipt.lineHdrRecInxList.Clear();

               // Sized from frameByteCnt. The copy loop below uses the same length rule (packet
               // minus 6, minus 1 more for write memory) so that the lines fill it in order.
               vipt.data = new byte[vipt.frameByteCnt];
               totalBytes += vipt.data.Length;
               int frameByteInx = 0;
               for (int lineInx = 0; lineInx < vipt.lineHdrRecInx.Length; lineInx++)
               {
                  int hdrRecInx = vipt.lineHdrRecInx[lineInx];
                  byte[] pktBytes = m_hdrRecs[hdrRecInx].pktBytes;
                  // Payload starts after the 4-byte header. Write-memory frames skip the marker
                  // byte as well.
                  int sourceIndex = 4;
                  int length = pktBytes.Length - 6;
                  if (vi.isWM)
                  {
                     sourceIndex++;
                     length--;
                  }
                  if (length > 0)
                  {
                     Array.Copy(pktBytes, sourceIndex, vipt.data, frameByteInx, length);
                     frameByteInx += length;
                  }
               }

               // if this is DSC data, create an image
               if (vipt.dataType == 0x0B)
               {
                  // Type 0x0B payload is DSC data. A copy of the current PPS gets the chunk data,
                  // and line geometry is taken from it, not from the packets.
                  m_DSCInTrace = true;
                  DSCImage dscImage = GetCurrentPPS();
                  if (dscImage != null)
                  {
                     vipt.dscImage = new DSCImage(dscImage);
                     vipt.dscImage.chunkData = vipt.data;
                     vipt.pixPerLine = vipt.dscImage.picWidth;
                     // Bytes per line is picWidth × TrueBitsPerPixel / 8. For example, 1080 pixels
                     // at 8 bits gives 1080 bytes, and a 1,080,000-byte frame then has 1000 lines.
                     vipt.bytesPerLine = (vipt.pixPerLine * vipt.dscImage.TrueBitsPerPixel()) / 8;
                     if (vipt.bytesPerLine > 0)
                        vipt.activeLineCnt = vipt.frameByteCnt / vipt.bytesPerLine;
                  }
               }
               else
               {
                  // Pixels per line comes from the longest line. For example, 2880 bytes at 3
                  // bytes per pixel gives 960 pixels.
                  if (vipt.bytesPerPix > 0)
                     vipt.pixPerLine = (int)(vipt.bytesPerLine / vipt.bytesPerPix);
                  // The line count is recomputed from total bytes, so it can differ from the
                  // number of packets counted in the first pass.
                  if (vipt.bytesPerLine > 0)
                     vipt.activeLineCnt = vipt.frameByteCnt / vipt.bytesPerLine;
               }
            }
         }
      }

      /// <summary>
      /// One bit per recInx, 32 per int. 1 + n / 32 ints covers indices 0..n-1; for example, n = 64
      /// allocates 3 ints.
      /// </summary>
      public void AllocRecInxFlags(int recInxCnt)
      {
         m_recInxVisible = new int[1 + (recInxCnt / 32)];
         m_recInxHighlight = new int[1 + (recInxCnt / 32)];
      }

      public void ClearRecInxVisibleFlags()
      {
         Array.Clear(m_recInxVisible, 0, m_recInxVisible.Length);
      }

      public void ClearRecInxHighlightFlags()
      {
         Array.Clear(m_recInxHighlight, 0, m_recInxHighlight.Length);
      }

      /// <summary>
      /// The Unck variants do no bounds check. recInx must be non-negative and inside the array, or
      /// the indexing throws.
      /// </summary>
      public void UnckSetRecInxVisible(int recInx, bool sense)
      {
         if (sense)
            m_recInxVisible[recInx / 32] |= 1 << (recInx & 0x1f);
         else
            m_recInxVisible[recInx / 32] &= ~(1 << (recInx & 0x1f));
      }

      public void UnckSetRecInxHighlight(int recInx, bool sense)
      {
         if (sense)
            m_recInxHighlight[recInx / 32] |= 1 << (recInx & 0x1f);
         else
            m_recInxHighlight[recInx / 32] &= ~(1 << (recInx & 0x1f));
      }

      public bool UnckGetRecInxVisible(int recInx)
      {
         return (m_recInxVisible[recInx / 32] & (1 << (recInx & 0x1f))) != 0;
      }

      public bool UnckGetRecInxHighlight(int recInx)
      {
         return (m_recInxHighlight[recInx / 32] & (1 << (recInx & 0x1f))) != 0;
      }

      /// <summary>
      /// The checked setter silently ignores indices outside the allocated bitmap.
      /// </summary>
      public void SetRecInxVisible(int recInx, bool sense)
      {
         if (recInx >= 0 && (recInx / 32) < m_recInxVisible.Length)
            UnckSetRecInxVisible(recInx, sense);
      }

      public void SetRecInxHighlight(int recInx, bool sense)
      {

         if (recInx >= 0 && (recInx / 32) < m_recInxHighlight.Length)
            UnckSetRecInxHighlight(recInx, sense);
      }

      /// <summary>
      /// The checked getter reports out-of-range indices as not visible.
      /// </summary>
      public bool GetRecInxVisible(int recInx)
      {
         return (recInx >= 0 && (recInx / 32) < m_recInxVisible.Length && UnckGetRecInxVisible(recInx));
      }

      public bool GetRecInxHighlight(int recInx)
      {
         return ((recInx >= 0) && (recInx / 32) < m_recInxVisible.Length && UnckGetRecInxHighlight(recInx));
      }

      /// <summary>
      /// Each capture record is 32 bytes. Bytes 0..15 carry lane data, four 4-byte words with lane
      /// n at offset 4n, which ExtractBurstData copies out. Bytes 16..31 are status fields. Byte 31
      /// holds HS (bit 6), LPDT (bit 5), trigger (bit 4) and host (bit 3).
      /// </summary>
      public bool IsHSCaptRec(int captRecInx)
      {
         return ((m_captData[32 * captRecInx + 31] >> 6) & 1) != 0;
      }

      public bool IsLPDTCaptRec(int captRecInx)
      {
         return ((m_captData[32 * captRecInx + 31] >> 5) & 1) != 0;
      }

      public bool IsTrigCaptRec(int captRecInx)
      {
         return ((m_captData[32 * captRecInx + 31] >> 4) & 1) != 0;
      }

      public bool IsHostCaptRec(int captRecInx)
      {
         return ((m_captData[32 * captRecInx + 31] >> 3) & 1) != 0;
      }

      /// <summary>
      /// Sync is byte 16, bit 3. IsBurstErrCaptRec reads bit 4 of the same byte.
      /// </summary>
      public bool IsSyncCaptRec(int captRecInx)
      {
         return ((m_captData[32 * captRecInx + 16] >> 3) & 1) != 0;
      }

      /// <summary>
      /// Partial is byte 18, bit 1. IsCalCaptRec reads bit 3 and CaptRecActCnt reads bits 4..6 of
      /// the same byte.
      /// </summary>
      public bool IsPartialCaptRec(int captRecInx)
      {
         return ((m_captData[32 * captRecInx + 18] >> 1) & 1) != 0;
      }

      /// <summary>
      /// A 5-bit phase (0..31) per lane from bytes 24..27. PrepHSZero uses it as a bit shift.
      /// </summary>
      public int PartialPh(int captRecInx, int lane)
      {
         return m_captData[32 * captRecInx + 24 + lane] & 0x1f;
      }
      /// <summary>
      /// One dummy bit per lane, bits 4..7 of byte 19, so lane must be 0..3.
      /// </summary>
      public bool IsLaneDummyCaptRec(int captRecInx, int lane)
      {
         return ((m_captData[32 * captRecInx + 19] >> (4 + lane) & 1) != 0);
      }

      public bool IsCalCaptRec(int captRecInx)
      {
         return ((m_captData[32 * captRecInx + 18] >> 3) & 1) != 0;
      }

      public bool IsBurstErrCaptRec(int captRecInx)
      {
         return ((m_captData[32 * captRecInx + 16] >> 4) & 1) != 0;
      }

      /// <summary>
      /// A 2-bit value from bits 1..2 of byte 31.
      /// </summary>
      public int CaptRecGPInput(int captRecInx)
      {
         return (m_captData[32 * captRecInx + 31] >> 1) & 3;
      }

      /// <summary>
      /// A 5-bit sync phase, 0..31, from bits 2..6 of byte 17.
      /// </summary>
      public int CaptRecSyncPhase(int captRecInx)
      {
         return (m_captData[32 * captRecInx + 17] >> 2) & 0x1f;
      }

      public int CaptRecActCnt(int captRecInx)
      {
         return (m_captData[32 * captRecInx + 18] >> 4) & 0x07;
      }

      /// <summary>
      /// A 5-bit index. Bits 5..7 of byte 16 form the low 3 bits and bits 0..1 of byte 17 the high
      /// 2. For byte 16 = 0xA0 and byte 17 = 0x01 the result is 5 | 8 = 13.
      /// </summary>
      public int CaptRecLPDTInx(int captRecInx)
      {
         int in54 = (m_captData[32 * captRecInx + 16] >> 5);
         int in10 = (m_captData[32 * captRecInx + 17] & 0x03);
         return in54 | (in10 << 3);
      }

      /// <summary>
      /// In LP records, byte 0 carries the escape-mode byte. Bits 4, 5 and 7 of byte 1 are read by
      /// the escape and HS-zero tests below.
      /// </summary>
      public byte CaptRecEscByte(int captRecInx)
      {
         return (byte)(m_captData[32 * captRecInx] & 0xff);
      }
      public bool IsFirstEscByteCaptRec(int captRecInx)
      {
         return ((m_captData[32 * captRecInx + 1] >> 5) & 1) != 0;
      }

      public bool IsEscByteCaptRec(int captRecInx)
      {
         return ((m_captData[32 * captRecInx + 1] >> 4) & 1) != 0;
      }

      public bool IsHSZeroCaptRec(int captRecInx)
      {
         return ((m_captData[32 * captRecInx + 1] >> 7) & 1) != 0;
      }

      /// <summary>
      /// Timestamps are 32-bit little-endian values at bytes 4..7. Only the low 32 bits of time are
      /// stored.
      /// </summary>
      public void SetCaptRecTimestamp(int captRecInx, long time)
      {
         int byteInx = 32 * captRecInx + 4;
         m_captData[byteInx++] = (byte)(time & 0xff);
         m_captData[byteInx++] = (byte)((time >> 8) & 0xff);
         m_captData[byteInx++] = (byte)((time >> 16) & 0xff);
         m_captData[byteInx++] = (byte)((time >> 24) & 0xff);
      }

      /// <summary>
      /// Read back unsigned, so the result is 0..2^32-1 and comparisons need TimeStampDiff to
      /// handle wrap-around.
      /// </summary>
      public long CaptRecTimeStamp(int captRecInx)
      {
         return BitConverter.ToUInt32(m_captData, 32 * captRecInx + 4);
      }

      /// <summary>
      /// The LP line state is the low 10 bits of bytes 2..3.
      /// </summary>
      public int CaptRecLPState(int captRecInx)
      {
         return Get16(captRecInx, 2) & 0x03ff;
      }

      /// <summary>
      /// The lane state is the low nibble of byte 1. The high nibble, which holds the escape and
      /// HS-zero flags, is preserved. laneState must be 0..15, or it would set those flag bits.
      /// </summary>
      public void SetCaptRecLaneState(int captRecInx, int laneState)
      {
         int lastData = m_captData[32 * captRecInx + 1];
         m_captData[32 * captRecInx + 1] = (byte)((lastData & 0xf0) | laneState);
      }

      public int CaptRecLaneState(int captRecInx)
      {
         return (m_captData[32 * captRecInx + 1] & 0x0f);
      }

      /// <summary>
      /// Reads a little-endian 16-bit field at byteOff within the record, as an unsigned value.
      /// </summary>
      public int Get16(int captRecInx, int byteOff)
      {
         return BitConverter.ToUInt16(m_captData, 32 * captRecInx + byteOff);
      }

      /// <summary>
      /// Index of the lowest set bit, or -1 for 0. For example, 0x0018 gives 3.
      /// </summary>
      public int FirstOneInFlags16(int flag16)
      {
         for (int i = 0; i < 16; i++)
            if (((flag16 >> i) & 1) != 0)
               return i;

         return -1;
      }

      /// <summary>
      /// Index of the highest clear bit among bits 0..7. 0x7f gives 7, and 0xff gives -1.
      /// </summary>
      public int LastZeroInFlags8(int flag8)
      {
         for (int i = 7; i >= 0; i--)
            if (((flag8 >> i) & 1) == 0)
               return i;

         return -1;
      }

      /// <summary>
      /// The status bytes 20..29 hold five 16-bit bit masks, read by these accessors. The trailer
      /// mask has one bit per data byte of the record (see ExtractBurstData).
      /// </summary>
      public int CaptRecTrigBits(int captRecInx)
      {
         return Get16(captRecInx, 28);
      }

      public int CaptRecTrailBits(int captRecInx)
      {
         return Get16(captRecInx, 26);
      }

      public int CaptRecECCOkBits(int captRecInx)
      {
         return Get16(captRecInx, 24);
      }

      public int CaptRecLongPktBits(int captRecInx)
      {
         return Get16(captRecInx, 22);
      }

      public int CaptRecHdrBits(int captRecInx)
      {
         return Get16(captRecInx, 20);
      }

      /// <summary>
      /// The timestamp counter is 32 bits, so a negative difference means one wrap. For ts0 =
      /// 0xFFFFFFF0 and ts1 = 0x10 the result is 0x20.
      /// </summary>
      public long TimeStampDiff(long ts0, long ts1)
      {
         long tdiff = ts1 - ts0;
         if (tdiff < 0)
            tdiff += (long)0xffffffff + 1;
         return tdiff;
      }

      public bool ValidHdrRecInx(int hdrRecInx)
      {
         return (hdrRecInx >= 0 && hdrRecInx < m_hdrRecsCnt);
      }

      /// <summary>
      /// An invalid index counts as host. Otherwise it uses the 0x0008 flag from ProcessSegMap,
      /// flipped by m_invertIsHostPkt.
      /// </summary>
      public bool IsHostPkt(int hdrRecInx)
      {
         if (!ValidHdrRecInx(hdrRecInx))
            return true;
         // Same flag and inversion as IsHostOwnedRecInx uses for HS segments.
         return ((m_hdrRecs[hdrRecInx].flags & 0x0008) != 0) ^ (m_options.m_invertIsHostPkt);
      }

      /// <summary>
      /// No bounds check. It tests the no-sync and raw bits that ProcessSegMap sets on HS segments.
      /// </summary>
      public bool UnckIsErrPkt(int hdrRecInx)
      {
         return m_hdrRecs[hdrRecInx].flags.IsFlagSet(0x0003);
      }

      public bool IsBurstErrPkt(int hdrRecInx)
      {
         if (!ValidHdrRecInx(hdrRecInx))
            return false;
         return ((m_hdrRecs[hdrRecInx].flags & 0x0001) != 0);
      }

      public bool IsPartialPkt(int hdrRecInx)
      {
         if (!ValidHdrRecInx(hdrRecInx))
            return false;
         return ((m_hdrRecs[hdrRecInx].flags & 0x0040) != 0);
      }

      public bool IsHSRawPkt(int hdrRecInx)
      {
         if (!ValidHdrRecInx(hdrRecInx))
            return false;
         return ((m_hdrRecs[hdrRecInx].flags & 0x0002) != 0);
      }

      /// <summary>
      /// Rejects no-sync (0x1), raw (0x2), LP escape (0x80), peripheral-owned (0x100) and
      /// burst-error/decode-disabled (0x200) packets. Only what remains is parsed for data ID and
      /// video.
      /// </summary>
      public bool IsViablePkt(int hdrRecInx)
      {
         if (!ValidHdrRecInx(hdrRecInx))
            return false;
         int badPktMask = 0x0001 | 0x0002 | 0x0080 | 0x0100 | 0x0200;

         return ((m_hdrRecs[hdrRecInx].flags & badPktMask) == 0);
      }

      public bool IsViableHostPkt(int hdrRecInx)
      {
         if (!IsViablePkt(hdrRecInx))
            return false;

         return IsHostPkt(hdrRecInx);
      }

      public long PktByteTimeStamp(int hdrRecInx, int pktByteInx)
      {
         if (!ValidHdrRecInx(hdrRecInx))
            return 0;

         int segInx = m_hdrRecs[hdrRecInx].segInx;

         return 0;
      }

      /// <summary>
      /// Clears bits 24..25 and stores the new state there. viewState must be 0..2, because wider
      /// values would spill into higher flag bits.
      /// </summary>
      public void SetHdrViewState(int hdrRecInx, int viewState)
      {
         if (!ValidHdrRecInx(hdrRecInx))
            return;

         m_hdrRecs[hdrRecInx].flags &= ~(0x03 << 24);
         m_hdrRecs[hdrRecInx].flags |= (viewState << 24);
      }

      /// <summary>
      /// Invalid indices read as view state 0.
      /// </summary>
      public int GetHdrViewState(int hdrRecInx)
      {
         if (!ValidHdrRecInx(hdrRecInx))
            return 0;

         return (m_hdrRecs[hdrRecInx].flags >> 24) & 0x03;
      }
      public bool GetHdrFlag(int hdrRecInx, int flag)
      {
         if (!ValidHdrRecInx(hdrRecInx))
            return false;

         return  !((m_hdrRecs[hdrRecInx].flags & flag) == 0);
      }

      /// <summary>
      /// The mask keeps the state within bits 24..25 for every header.
      /// </summary>
      public void SetGlobalHdrViewState(int viewState)
      {
         viewState = viewState = viewState & 0x03;
         for (int hdrRecInx = 0; hdrRecInx < m_hdrRecsCnt; hdrRecInx++)
         {
            m_hdrRecs[hdrRecInx].flags &= ~(0x03 << 24);
            m_hdrRecs[hdrRecInx].flags |= (viewState << 24);
         }
      }

      /// <summary>
      /// Applies a view state to every header from the one at or before startRecInx through the one
      /// at or before endRecInx. A start before the first header begins at header 0. If no header
      /// precedes endRecInx, the call does nothing and returns 0. States outside 0..2 are reported
      /// through ERR.RErr with -108.
      /// </summary>
      public int SetHdrViewStateForRecInxRange(int startRecInx, int endRecInx, int viewState)
      {
         int firstHdrInxToApply = FindPrecedingHdrRecInx(startRecInx);
         int lastHdrInxToApply = FindPrecedingHdrRecInx(endRecInx);
         if (lastHdrInxToApply == -1)
            return 0;
         if (firstHdrInxToApply == -1)
            firstHdrInxToApply = 0;

         switch (viewState)
         {
            case 0:
            case 1:
            case 2:
               break;
            default:
               return ERR.RErr(-108, "Invalid view state: " + viewState);
         }

         for (int hdrRecInx = firstHdrInxToApply; hdrRecInx <= lastHdrInxToApply; hdrRecInx++)
         {
            m_hdrRecs[hdrRecInx].flags &= ~(0x03 << 24);
            m_hdrRecs[hdrRecInx].flags |= (viewState << 24);
         }

         return 0;
      }

      /// <summary>
      /// Reorders the records just before an HS segment's sync record and re-phases their lane
      /// words, so that the HS-zero data lines up with the sync record. It only acts on HS segments
      /// that have a sync record and a partial record directly before it.
      /// </summary>
      public void PrepHSZero(DPhySegMap seg)
      {
         if (!seg.m_hsSeg)
            return;

         if (seg.m_syncCaptRecInx < 0)
            return;

         int syncInx = seg.m_syncCaptRecInx;
         int startInx = seg.m_startCaptRecInx;
         // partAdj: the record before sync is partial. dummyAdj: the record two before sync has
         // lane 0's dummy bit. Both checks stay within the segment.
         bool partAdj = syncInx - 1 >= startInx && IsPartialCaptRec(syncInx - 1);
         bool dummyAdj = syncInx - 2 >= startInx && IsLaneDummyCaptRec(syncInx - 2, 0);

         // when insufficient data is present to detect the transmitter's HS_ZERO,
         // the receiver sync logic sends a dummy record to get the sequence ISB
         // aligned as expected.
         // when the data capability is too short by 2 ISBs, we get this three-record
         // sequence: dummy partial dummy sync.  if only one ISB is missing we get:
         // partial dummy sync; in this case we need to move the partial record
         // to the second record position
         if (!partAdj)
            return;

         // The one or two records in front of sync are moved to the segment start, and the records
         // between shift up. For start 10, sync 15 and dummyAdj, records 13..14 go to 10..11 and
         // 10..12 move to 12..14.
         int movCnt = dummyAdj ? 2 : 1;
         int len = 32 * movCnt;
         int partOff = 32 * (syncInx - movCnt);

         byte[] tmpData = new byte[len];
         Array.Copy(m_captData, partOff, tmpData, 0, len);
         // Array.Copy handles the overlapping source and destination correctly, so the shift up
         // can be done in place.
         Array.Copy(m_captData, 32 * startInx, m_captData, 32 * startInx + len, 32 * (syncInx - startInx - movCnt));
         Array.Copy(tmpData, 0, m_captData, 32 * startInx, len);

         // From here on, the records from dummyDstInx to syncInx - 1 are the ones rewritten per
         // lane.
         int dummyDstInx = seg.m_startCaptRecInx + (dummyAdj ? 1 : 0); // good dummy will be here
         int sourceInx = seg.m_startCaptRecInx;       // source for the 32-bit items we will examine

         // at this point we have dummy+partial+sync+n*ISB
         // from this we need to get LS 4-byte pieces from dummy[0]+partial[0]+ISB[0]
         for (int lane = 0; lane < m_activeLaneCnt; lane++)
         {
            int syncOutInx = (syncInx - 1); // last output goes here
            int outInx = syncOutInx;
            // The word of this lane in the dummy-position record provides the leading bits.
            ulong word32 = BitConverter.ToUInt32(m_captData, 32 * dummyDstInx + 4 * lane);
            int dummyPhase = PartialPh(dummyDstInx, lane);
            // Shifting left by 64 - phase puts the low phase bits of the word at the top of the
            // 64-bit accumulator.
            int shiftAmt = 64 - dummyPhase;
            ulong outputWord = word32 << shiftAmt;
            shiftAmt -= 32;
            // Needed because a ulong shift in C# uses only the low 6 bits of the count. A shift by
            // 64 would leave the word unshifted instead of empty.
            if (dummyPhase == 0)
               outputWord = 0;

            // The first word to merge comes from the segment's first record when a dummy record
            // was moved and this lane isn't a dummy. Otherwise it comes from the records just
            // before sync.
            if (dummyAdj && !IsLaneDummyCaptRec(sourceInx, lane))
               word32 = BitConverter.ToUInt32(m_captData, 32 * sourceInx + 4 * lane);
            else
            {
               word32 = 0;
               if (outInx > dummyDstInx)
                  word32 = BitConverter.ToUInt32(m_captData, 32 * outInx-- + 4 * lane);
            }

            // Walks from syncInx - 1 down to dummyDstInx. Each step ORs the next word into the
            // accumulator at shiftAmt, writes bytes 4..7 of the 8-byte form into that record's
            // lane word, then shifts the accumulator up 32 bits so that the leftover bits carry
            // into the next lower record.
            while (syncOutInx >= dummyDstInx)
            { // output loop; decrements with each loop
               outputWord |= (word32 << shiftAmt);
               word32 = 0;
               if (outInx > dummyDstInx)
                  word32 = BitConverter.ToUInt32(m_captData, 32 * outInx-- + 4 * lane);
               byte[] output = ExtensionMethods.GetBytes(outputWord);
               Array.Copy(output, 4, m_captData, 32 * syncOutInx-- + 4 * lane, 4);
               outputWord = outputWord << 32;
            }
         }
         // Clears bytes 20..27 of the dummy-position record: the header, long-packet, ECC-ok and
         // trailer masks, plus the PartialPh bytes.
         Array.Clear(m_captData, 32 * dummyDstInx + 5 * 4, 2 * 4);

         // The segment now starts at dummyDstInx, which drops one leading record when a dummy was
         // moved.
         seg.m_startCaptRecInx = dummyDstInx;
      }

      /// <summary>
      /// Closes the current segment at captRecInx (exclusive) and records its recInx count and
      /// per-lane bit count. With createNew it then opens the next segment at the same capture
      /// index and at the running m_asmRecCnt, so segments tile both the capture and the recInx
      /// space with no gaps.
      /// </summary>
      public void NewSegMap(ref DPhySegMap seg, bool hsSeg, int captRecInx, bool createNew)
      {
         int asmRecCnt = 0;
         if (seg != null)
         {
            // PrepHSZero can move m_startCaptRecInx, so it runs before the counts are taken.
            PrepHSZero(seg);
            int captRecCnt = captRecInx - seg.m_startCaptRecInx;
            if (seg.m_hsSeg)
            {
               // HS segments get 4 recInx per record before sync and 16 per record from sync on (4
               // + 12). For start 100, sync 103 and end 110: 40 + 84 = 124, the same as 12 + 112.
               asmRecCnt = 4 * captRecCnt;
               if (IsLPDTCaptRec(seg.m_startCaptRecInx))
               {
                  int in10 = CaptRecLPDTInx(seg.m_startCaptRecInx);
                  // LPDT bursts get 16 recInx per record after the first, plus the first record's
                  // LPDT index. For 5 records with index 3, that is 16 × 4 + 3 = 67. Sync is
                  // placed at the segment start.
                  asmRecCnt = (32 / 2) * (captRecInx - seg.m_startCaptRecInx - 1) + in10;
                  seg.m_syncCaptRecInx = seg.m_startCaptRecInx;
                  seg.m_syncAsmRecInx = seg.m_startAsmRecInx;
               }
               else
               {
                  int syncCaptInx = seg.m_syncCaptRecInx;
                  int startCaptInx = seg.m_startCaptRecInx;
                  if (syncCaptInx >= 0)
                  {
                     // Adds the extra 12 recInx per record from sync on, as described above.
                     asmRecCnt += 12 * (captRecInx - syncCaptInx);
                     seg.m_syncAsmRecInx = seg.m_startAsmRecInx + 4 * (syncCaptInx - startCaptInx);
                     // Bits per lane are 32 per record before sync, plus 8 × (16 bytes / lanes)
                     // per record from sync on. For sync 3 records in, 7 records after and 4
                     // lanes: 96 + 224 = 320. The sync phase is then subtracted as 32 - phase for
                     // a partial start, or added otherwise.
                     seg.m_bitCntPerLane = 32 * (syncCaptInx - startCaptInx);
                     seg.m_bitCntPerLane += 8 * ((16 * (captRecInx - syncCaptInx)) / m_activeLaneCnt);
                     if (IsPartialCaptRec(seg.m_startCaptRecInx))
                        seg.m_bitCntPerLane -= 32 - CaptRecSyncPhase(seg.m_syncCaptRecInx);
                     else
                        seg.m_bitCntPerLane += CaptRecSyncPhase(seg.m_syncCaptRecInx);
                  }
                  else
                     seg.m_bitCntPerLane = 32 * captRecCnt;
               }
            }
            else
            {
               // LP segments map one capture record to one recInx.
               asmRecCnt = captRecCnt;
            }
            seg.m_captRecCnt = captRecCnt;
            seg.m_asmRecCnt = asmRecCnt;

            // Accumulating m_asmRecCnt here is what gives the next segment its starting recInx.
            m_segMap.Add(seg);
            m_asmRecCnt += asmRecCnt;
         }
         if (createNew)
         {
            seg = new DPhySegMap();
            seg.m_hsSeg = hsSeg;
            seg.m_startAsmRecInx = m_asmRecCnt;
            seg.m_asmRecCnt = 0;
            seg.m_startCaptRecInx = captRecInx;
            seg.m_captRecCnt = 0;
         }

      }

      /// <summary>
      /// Walks the capture once and splits it wherever records change between LP and HS. Within an
      /// HS run it notes calibration records and the last sync record without a burst error.
      /// Leading HS records before the first LP record are skipped. LP timestamps are rewritten
      /// relative to the first LP record; HS records keep theirs. Returns 0 in each case.
      /// </summary>
      public int BuildSegMap()
      {
         m_segMap.Clear();
         // An empty capture leaves the map empty.
         if (m_captRecCnt == 0)
            return 0;

         int offset = 0;
         bool inHSMode = false;
         m_asmRecCnt = 0;
         m_activeLaneCnt = 0;

         // skip leading HS records, and set zero time stamp reckoning to first LP record
         for (offset = 0; offset < m_captRecCnt; offset++)
            if (!IsHSCaptRec(offset))
               break;
         // A capture with no LP record yields no segments.
         if (offset == m_captRecCnt)
            return 0;
         // The first LP record becomes time 0. Later LP records are rewritten as wrap-safe offsets
         // from m_time0.
         m_time0 = CaptRecTimeStamp(offset);
         SetCaptRecTimestamp(offset, 0);

         DPhySegMap seg = null;
         // The first segment is LP and starts at that record.
         NewSegMap(ref seg, false, offset, true);
         offset++;
         for (; offset < m_captRecCnt; offset++)
         {
            if (inHSMode)
            {
               // A non-HS record ends the HS run and opens an LP segment there.
               if (!IsHSCaptRec(offset))
               {
                  NewSegMap(ref seg, false, offset, true);
                  inHSMode = false;
               }
               else if (IsCalCaptRec(offset))
                  seg.m_flags |= DPhyData.DT_FLAG_PERIPHERAL_OWNED;
               else if (IsSyncCaptRec(offset) && !IsBurstErrCaptRec(offset))
               {
                  // Later sync records overwrite earlier ones, so the last clean sync in the run
                  // is kept.
                  seg.m_syncCaptRecInx = offset;
                  seg.m_syncPhase = CaptRecSyncPhase(offset);
               }
            }
            else //!inHSMode
            {
               if (IsHSCaptRec(offset))
               {
                  NewSegMap(ref seg, true, offset, true);
                  inHSMode = true;
                  // The lane count is taken once, from the first HS record that isn't LPDT. LPDT
                  // records don't carry a usable count.
                  if (m_activeLaneCnt == 0 && !IsLPDTCaptRec(offset))
                     m_activeLaneCnt = CaptRecActCnt(offset);
                  // A calibration record marks the segment peripheral-owned. That flag later feeds
                  // packet counting and the trigger type 0x00 path.
                  if (IsCalCaptRec(offset))
                     seg.m_flags |= DPhyData.DT_FLAG_PERIPHERAL_OWNED;
                  else if (IsSyncCaptRec(offset) && !IsBurstErrCaptRec(offset))
                  {
                     seg.m_syncCaptRecInx = offset;
                     seg.m_syncPhase = CaptRecSyncPhase(offset);
                  }
               }
            }
            // Only LP records are re-based. HS timing is derived later by SetSegTimestampInfo.
            if (!inHSMode && m_time0 != 0)
            {
               long absTimeStamp = CaptRecTimeStamp(offset);
               long relTimeStamp = TimeStampDiff(m_time0, absTimeStamp);
               SetCaptRecTimestamp(offset, relTimeStamp);
            }
         }

         // Closes the last segment at the end of the capture without opening another.
         NewSegMap(ref seg, false, offset, false);

         // Bit-rate estimation needs the per-lane bit counts set by NewSegMap, so it runs after
         // the map is complete.
         SetMeasBitRate();

         return 0;
      }

      /// <summary>
      /// Converts the HS segment's duration to bits per lane: ticks × 5e-9 s × bit rate, rounded.
      /// 2000 ticks at 1e9 bit/s gives 10000 bits. A negative result is the error code from
      /// GetHSSegTimeStampBounds, and -1 means a non-positive duration.
      /// </summary>
      public int HSBurstBitsPerLaneFromTS(int segInx)
      {
         DPhySegMap seg = m_segMap[segInx];
         long tsHSZStart = 0;
         long tsSLP = 0;
         int ret = GetHSSegTimeStampBounds(segInx, ref tsHSZStart, ref tsSLP);
         if (ret < 0)
            return ret;

         long ts = TimeStampDiff(tsHSZStart, tsSLP);
         if (ts <= 0)
            return -1;

         // The 0.5 rounds to the nearest bit rather than truncating.
         return (int)(0.5 + (double)ts * 5.0e-9 * m_captMeasBitRate);
      }

      /// <summary>
      /// Concatenates bytes 0..15 of each record in the segment into one buffer and finds where the
      /// HS trailer begins. It also sets how many trailing bits per lane to discard, from the
      /// difference between decoded bits and the bits expected from the segment's duration.
      /// </summary>
      public byte[] ExtractBurstData(int segInx)
      {
         DPhySegMap seg = m_segMap[segInx];
         int firstInx = seg.m_startCaptRecInx;
         int len = seg.m_captRecCnt;
         int bdataByteCnt = 16 * len;
         byte[] burstData = new byte[bdataByteCnt]; //16 bytes contributed by each record
         int copyOff = 0;

         // By default the trailer offset sits at the buffer's end, meaning no trailer was found.
         seg.m_trailByteOff = bdataByteCnt;
         seg.m_discardTrailBitCntPerLane = 0;
         if (bdataByteCnt == 0)
            return burstData;


         // Trailer masks are only searched in ordinary HS bursts.
         bool checkTrailBits = !seg.IsHSRaw() && !seg.IsAltOrSkewCal() && !seg.IsBurstError() && !seg.IsLPDT();
         for (int rinx = firstInx; rinx < firstInx + len; rinx++)
         {
            if (checkTrailBits)
            {
               int flag16 = CaptRecTrailBits(rinx);
               if (flag16 != 0)
               {
                  // Each bit of the 16-bit trailer mask stands for one of the record's 16 data
                  // bytes. The first record with a non-zero mask sets the offset, copyOff + the
                  // lowest set bit, and the search stops.
                  seg.m_trailByteOff = copyOff + FirstOneInFlags16(flag16);
                  checkTrailBits = false;
               }
            }
            Array.Copy(m_captData, 32 * rinx, burstData, copyOff, 16);
            copyOff += 16;
         }

         // LPDT bursts need no trailer trimming.
         if (seg.IsLPDT())
            return burstData;

         int measHSPayloadBitsPerLane = HSBurstBitsPerLaneFromTS(segInx);
         if (measHSPayloadBitsPerLane < 0)
            measHSPayloadBitsPerLane = 0;
         int decodedHSPayloadBitsPerLane = seg.m_bitCntPerLane;
         // bitRateAdj is 50 ns worth of bits, 50 at 1e9 bit/s.
         int bitRateAdj = (int)(50.0e-9 * m_captMeasBitRate);
         // Decoded minus measured bits plus the margin. At 1e9 bit/s, with 200000 decoded and
         // 199900 measured bits, this gives 150.
         int discardTrailBitCntPerLane = decodedHSPayloadBitsPerLane - measHSPayloadBitsPerLane + bitRateAdj;
         // Large bursts pass the count to Clip with bounds bitRateAdj and 2 × bitRateAdj. Smaller
         // ones use the bounds 0 and the count itself.
         if (decodedHSPayloadBitsPerLane > 100000)
            seg.m_discardTrailBitCntPerLane = discardTrailBitCntPerLane.Clip(bitRateAdj, 2 * bitRateAdj);
         else
            seg.m_discardTrailBitCntPerLane = discardTrailBitCntPerLane.Clip(0, discardTrailBitCntPerLane);

         // The discard count is kept non-negative.
         if (seg.m_discardTrailBitCntPerLane < 0)
            seg.m_discardTrailBitCntPerLane = 0;

         // Calibration bursts have no trailer mask, so the trailer is found by scanning lane 0's
         // bytes.
         if (seg.IsAltOrSkewCal())
         {
            // skip past the sync bytes, then look for the HS trail, a byte
            // repeating the inverse of the last bit of the preceding byte

            int prevByte0 = 0;
            bool prevByte0IsSyncData = true;
            copyOff = 0;
            byte byte0 = burstData[copyOff];
            while (true)
            {
               // Reads only bytes 0..3 of each 16-byte record, lane 0's word. After every fourth
               // byte it skips the 12 bytes belonging to lanes 1..3.
               if (((++copyOff) & 0x03) == 0)
                  copyOff += 12;
               if (copyOff >= bdataByteCnt)
                  return burstData;
               // The first phase skips bytes until a 0xff or 0x0f appears. The second phase looks
               // for the trailer.
               byte byte1 = burstData[copyOff];
               if (prevByte0IsSyncData)
                  prevByte0IsSyncData = byte1 != 0xff && byte1 != 0x0f;
               else
               {
                  // The trailer byte repeats the inverse of bit 7 of the previous byte. After
                  // 0x9c, for example, the expected trailer byte is 0x00.
                  prevByte0 = (byte0 & 0x80) != 0 ? 0x00 : 0xff;
                  if (byte1 == prevByte0)
                  {
                     seg.m_trailByteOff = copyOff;
                     return burstData;
                  }
               }
               byte0 = byte1;
            }
         }

         return burstData;
      }

      /// <summary>
      /// Parses one packet from burstData at pktStartInx, with burstDataCnt as the end of the
      /// usable bytes. It sets the packet's recInx, validates the header ECC and, for long packets,
      /// the CRC, flags any failures, copies the bytes, and moves pktStartInx past the packet for
      /// the next call.
      /// </summary>
      public HdrDesc BuildHdrPkt(int segInx, byte[] burstData, int burstDataCnt, bool unscramble, bool disablePktDecode, bool isHostPkt, ref int pktStartInx)
      {
         int pktByteCnt = 0;
         DPhySegMap seg = m_segMap[segInx];
         HdrDesc pkt = new HdrDesc();
         // Bytes before the sync record don't count toward recInx after sync. A normal first
         // packet sits at pktStartInx = 16 × (sync - start) + lanes, so it gets recInx sync +
         // lanes.
         int custByteCntPerLane = 16 * (seg.m_syncCaptRecInx - seg.m_startCaptRecInx);
         int hdrByteCntPerLane = pktStartInx - custByteCntPerLane;
         pkt.asmRecInx = seg.m_syncAsmRecInx + hdrByteCntPerLane;
         pkt.segInx = segInx;
         pkt.flags |= seg.m_flags;
         int rawByteCnt = burstDataCnt - pktStartInx;

         // With decoding disabled, the rest of the burst becomes one packet flagged as a burst
         // error.
         if (disablePktDecode)
         {
            pkt.flags |= DT_FLAG_BURST_ERROR;
            pktByteCnt = (rawByteCnt > 0) ? rawByteCnt : 0;
         }
         else if (rawByteCnt < 4)
         {
            // Fewer than 4 bytes can't hold a header, so the packet is flagged partial (0x0040)
            // and ECC (0x0010).
            pkt.flags |= 0x0040 | 0x0010;
            pktByteCnt = (rawByteCnt > 0) ? rawByteCnt : 0;
         }
         else
         {
            int crc0 = 0;
            bool crcMismatch = false;
            bool eccMismatch = false;

            // Byte 3 holds the ECC. Its top two bits are passed to ComputeECC.
            int ecc0 = (int)burstData[pktStartInx + 3];
            int ecc = MIPISupport.ComputeECC(burstData, pktStartInx, ecc0 >> 6);

            if (ecc != ecc0)
            {
               pkt.flags |= (1 << 4);
               // Only CSI ECC failures trigger the scrambling probe below.
               eccMismatch = (G.m_isCSI && m_checkScramblingECC);
            }

            int VCDataType0 = (int)burstData[pktStartInx];
            bool longPkt = false;

            // Host packets ask the decoder form whether the data type is long. Other packets count
            // as long only for data types 26 and 28.
            if (isHostPkt)
               longPkt = G.mainFrm.m_dphyDecoderHSCtlForm.IsLongPkt(VCDataType0);
            else
               longPkt = ((VCDataType0 & 0x3f) == 28 || (VCDataType0 & 0x3f) == 26);

            pktByteCnt = 4;
            if (longPkt)
            {
               // Length is the 4-byte header plus the 16-bit word count from bytes 1..2
               // (little-endian) plus a 2-byte CRC. A word count of 288 gives 294 bytes.
               pktByteCnt += (burstData[pktStartInx + 1] + (burstData[pktStartInx + 2] << 8)) + 2;
               // A packet running past the usable bytes is cut to what remains, flagged partial
               // and CRC (0x0040 | 0x0020), and its CRC is not checked.
               if (pktByteCnt > rawByteCnt)
               {
                  pktByteCnt = rawByteCnt;
                  pkt.flags |= 0x0040 | 0x0020;
               }
               else
               {
                  // Unscrambling rewrites the payload and CRC in burstData itself, so the stored
                  // packet bytes are the processed ones.
                  if (unscramble)
                     MIPISupport.ScrambleDSIPkt(ref burstData, pktStartInx + 4, pktStartInx + pktByteCnt);

                  // The CRC covers the payload only (length minus 6) and is compared against the
                  // last two bytes, low byte first.
                  crc0 = MIPISupport.ComputeCRC(burstData, pktStartInx + 4, pktByteCnt - 6);
                  if (burstData[pktStartInx + pktByteCnt - 2] != (crc0 & 0xff) || burstData[pktStartInx + pktByteCnt - 1] != ((crc0 >> 8) & 0xff))
                  {
                     pkt.flags |= (1 << 5);
                     // Only DSI CRC failures trigger the scrambling probe below.
                     crcMismatch = G.m_isDSI && m_checkScramblingCRC;
                  }
               }
            }
            // One-shot probe: a copy of the header (for ECC) or of the whole packet (for CRC) is
            // scrambled and checked again. If it passes, m_scramblingMismatch is set. The probe
            // flag is cleared either way, so it runs at most once per capture. An ECC failure
            // takes precedence.
            if (crcMismatch | eccMismatch)
            {
               int len = eccMismatch ? 4 : pktByteCnt;
               byte[] scram = new byte[len];
               Array.Copy(burstData, pktStartInx, scram, 0, len);
               if (G.m_isDSI)
                  MIPISupport.ScrambleDSIPkt(ref scram, 4, len);
               else
                  MIPISupport.ScrambleCSIPkt(ref scram, 0, len, m_activeLaneCnt);
               if (eccMismatch)
               {
                  ecc0 = (int)scram[3];
                  ecc = MIPISupport.ComputeECC(scram, 0, ecc0 >> 6);
                  m_scramblingMismatch = (ecc == ecc0);
                  m_checkScramblingECC = false;
               }
               else
               {
                  crc0 = MIPISupport.ComputeCRC(scram, 4, pktByteCnt - 6);
                  m_scramblingMismatch = (scram[pktByteCnt - 2] == (crc0 & 0xff) && scram[pktByteCnt - 1] == ((crc0 >> 8) & 0xff));
                  m_checkScramblingCRC = false;
               }
            }
         }

         // The packet gets its own copy of the bytes, so later edits to burstData don't affect it.
         pkt.pktBytes = new byte[pktByteCnt];
         Array.Copy(burstData, pktStartInx, pkt.pktBytes, 0, pktByteCnt);
         pktStartInx = pktStartInx + pktByteCnt;		// next call continues at end of this one

         return pkt;
      }

      public int GetHSSegTimeStampBounds(int segInx, ref long tsStart, ref long tsEnd)
      {
         long tsPre = 0;
         return GetHSSegTimeStampBounds(segInx, ref tsStart, ref tsEnd, ref tsPre);
      }

      /// <summary>
      /// Finds the time bounds of an HS segment from its LP neighbours. tsStart is the timestamp of
      /// the preceding LP segment's last record, tsPre is the record before that, and tsEnd is the
      /// following LP segment's first record. Returns 0 on success or a negative code. -316 marks
      /// an HS segment at the end of the trace, which SetSegTimestampInfo tolerates for non-LPDT
      /// bursts.
      /// </summary>
      public int GetHSSegTimeStampBounds(int segInx, ref long tsStart, ref long tsEnd, ref long tsPre)
      {
         // search bounds for the preceding LP record
         try
         {
            // An HS segment must have an LP segment before it.
            if (segInx == 0)
               return ERR.RErr(-1, "GetHSSegTimeStampBounds: first segment in trace is unexpectedly of type HS");

            DPhySegMap segPre = m_segMap[segInx - 1];
            if (segPre.m_hsSeg)
               return ERR.RErr(-1, "SetSegTimeStampInfo: encountered consecutive type HS segments");
            // That last LP record must carry the HS-zero flag, except for LPDT bursts.
            int hzInx = segPre.LastCaptRecInx();
            tsStart = CaptRecTimeStamp(hzInx);

            // With a single-record LP segment, tsPre falls back to tsStart.
            if (segPre.m_captRecCnt == 1)
               tsPre = tsStart;
            else
               tsPre = CaptRecTimeStamp(hzInx - 1);

            if (!m_segMap[segInx].IsLPDT() && !IsHSZeroCaptRec(hzInx))
               return ERR.RErr(-1, "SetSegTimeStampInfo: HS_ZERO flag is not set in HS Zero record");
            if (segInx == m_segMap.Count - 1)
               return ERR.RErr(-316, "SetSegTimeStampInfo: last segment in trace is unexpectedly of type HS");
            DPhySegMap segPost = m_segMap[segInx + 1];
            if (segPost.m_hsSeg)
               return ERR.RErr(-1, "SetSegTimestampInfo: encountered consecutive type HS segments");

            // The end bound is the first record of the following LP segment.
            tsEnd = CaptRecTimeStamp(segPost.m_startCaptRecInx);
         }
         catch
         {
            // Any exception, such as an out-of-range record index, is turned into error -1.
            return ERR.RErr(-1, "SetSegTimestampInfo: internal eror");
         }
         return 0;
      }

      /// <summary>
      /// Runs only when no bit rate was supplied. It picks the non-LPDT HS segment with the most
      /// bits per lane, skipping the first and last segments, and estimates the rate from it. The
      /// rate stays 0 if no such segment exists or its estimate fails.
      /// </summary>
      public void SetMeasBitRate()
      {
         if (m_captMeasBitRate > 0)
            return;

         double estHSBitRate = 0;
         int maxSegBitsPerLane = 0; // bit time for each lane for this segment
         int maxSegInx = 0;
         for (int segInx = 1; segInx < m_segMap.Count - 1; segInx++)
         {
            DPhySegMap seg = m_segMap[segInx];
            if (!seg.m_hsSeg || seg.IsLPDT())
               continue;
            if (seg.m_bitCntPerLane > maxSegBitsPerLane)
            {
               maxSegBitsPerLane = seg.m_bitCntPerLane;
               maxSegInx = segInx;
            }
         }
         if (maxSegInx > 0)
            if (EstSegmentHSBitRate(maxSegInx, ref estHSBitRate) == 0)
               m_captMeasBitRate = estHSBitRate;
      }

      /// <summary>
      /// Gives each segment a start time in 5 ns ticks. HS segments also get the tick increment per
      /// byte time and a sync timestamp, which GetRecInxTimeStamp uses to interpolate timestamps
      /// inside bursts. Returns the first fatal error from GetHSSegTimeStampBounds, or 0.
      /// </summary>
      public int SetSegTimestampInfo()
      {
         long tsHS = 0, tsSLP = 0, tsPre = 0;
         int decodedHSPayloadBitsPerLane = 0;

         for (int segInx = 0; segInx < m_segMap.Count; segInx++)
         {
            DPhySegMap seg = m_segMap[segInx];
            // LP segments start at their first record's rewritten timestamp.
            if (!seg.m_hsSeg)
               seg.m_startTimeStamp = CaptRecTimeStamp(seg.m_startCaptRecInx);
            else
            {
               int ret = GetHSSegTimeStampBounds(segInx, ref tsHS, ref tsSLP, ref tsPre);
               // Only -316 (HS at the end of the trace) is tolerated, and only for non-LPDT
               // bursts.
               if (ret < 0 && (ret != -316 || seg.IsLPDT()))
                  return ret;

               if (seg.IsLPDT())
               {
                  // the time between the last preceding LP record and the following
                  // LP record is spread evenly over the LPDT bits
                  long tsd = TimeStampDiff(tsHS, tsSLP);
                  // The gap between LP records is spread over the LPDT bits. With 1000 ticks and
                  // 99 bits, each byte takes 8 × 1000 / 100 = 80 ticks and the burst starts 10
                  // ticks after tsHS.
                  if (seg.m_bitCntPerLane > 0)
                     seg.m_timeStampIncrPerByte = (double)(8 * tsd) / (seg.m_bitCntPerLane + 1);
                  tsHS += (long)(0.5 + seg.m_timeStampIncrPerByte / 8.0);
                  seg.m_startTimeStamp = tsHS;
                  seg.m_syncTimeStamp = tsHS;
               }
               else
               {
                  // Ticks per byte time: 8 bits ÷ bit rate ÷ 5 ns. At 1e9 bit/s that is 1.6 ticks.
                  seg.m_timeStampIncrPerByte = 8.0 / m_captMeasBitRate / 5.0e-9;
                  // Raw and error bursts use tsHS and the predicted rate, with no sync time.
                  if (seg.IsBurstError() || seg.IsHSRaw())
                  {
                     seg.m_startTimeStamp = tsHS;	// we will just use the predicted rate and offset here  
                     seg.m_syncTimeStamp = 0;
                  }
                  else
                  {
                     // A partial first record together with a sync record means the captured
                     // HS-zero began part of the way into a 32-bit word.
                     bool first16IsTrailing = IsPartialCaptRec(seg.m_startCaptRecInx) && seg.m_syncCaptRecInx >= 0;

                     // Bits per lane before sync: the HS-zero bytes minus one sync byte per lane,
                     // ÷ 4, × 8.
                     decodedHSPayloadBitsPerLane = 8 * (seg.m_hsZeroData.Length - m_activeLaneCnt) / 4;
                     if (first16IsTrailing)
                     {
                        // the captured sync word may start at any point in the sync sequence;
                        // back up by the sync phase to where HS-Zero started
                        int zeroPhase = 32 - seg.m_syncPhase;
                        // Moves the start back by the part of the sync word not captured. With
                        // phase 12, zeroPhase is 20, which is 20 × 1.6 / 8 = 4 ticks at 1e9 bit/s.
                        tsHS -= (long)(0.5 + (zeroPhase * seg.m_timeStampIncrPerByte / 8));
                        seg.m_startTimeStamp = tsHS;
                        seg.m_syncTimeStamp = (long)(0.5 + tsHS + decodedHSPayloadBitsPerLane * seg.m_timeStampIncrPerByte / 8);
                        // CP_time is a fixed 10-tick allowance. m_invisibleHSZeroByteCnt is the
                        // number of byte times, rounded up and at least 0, that
                        // UpdateRecInxVisibleFlags skips at the start of the burst.
                        int CP_time = 10;
                        seg.m_invisibleHSZeroByteCnt = (int)((tsSLP + CP_time - tsHS + seg.m_timeStampIncrPerByte - 1) / seg.m_timeStampIncrPerByte);
                        if (seg.m_invisibleHSZeroByteCnt < 0)
                           seg.m_invisibleHSZeroByteCnt = 0;

                     }
                     else
                     {
                        // Without a trailing partial record, the sync phase adds its bits before
                        // the sync time.
                        decodedHSPayloadBitsPerLane += seg.m_syncPhase;
                        seg.m_startTimeStamp = tsHS;
                        seg.m_syncTimeStamp = (long)(0.5 + tsHS + decodedHSPayloadBitsPerLane * seg.m_timeStampIncrPerByte / 8);
                     }
                  }
               }
            }
         }
         return 0;
      }

      /// <summary>
      /// Maps the trigger's capture byte offset to a recInx. It looks for a record with the trigger
      /// bit within two records of trigRecOff / 32, then applies the rules for m_trigType. Type
      /// 0x08 tries several of the per-type rules in turn. Returns false and leaves m_trigRecInx at
      /// -1 when nothing matches.
      /// </summary>
      public bool SetTrigCaptRecInx(int trigRecOff)
      {
         m_trigRecInx = -1;
         // trigRecOff is a byte offset, and 32 bytes make one record.
         int captRecTopLookIndex, start = trigRecOff / 32;
         int captRecBottomLookIndex = start - 2;

         if (captRecBottomLookIndex < 0)
            captRecBottomLookIndex = 0;

         captRecTopLookIndex = start + 2;
         if (captRecTopLookIndex >= m_captRecCnt)
            captRecTopLookIndex = m_captRecCnt - 1;

         // The search window is clamped to the capture.
         for (start = captRecBottomLookIndex; start <= captRecTopLookIndex; start++)
            if (IsTrigCaptRec(start))
               break;

         if (start > captRecTopLookIndex)
            return false;

         // Type 0x08 falls through to the later rules when an earlier one finds nothing.
         bool adjunct = (m_options.m_trigType == 0x08);

         for (int segInx = 0; segInx < m_segMap.Count; segInx++)
         {
            DPhySegMap seg = m_segMap[segInx];
            // captRecInx is the trigger record's offset inside the segment. Only the segment
            // containing it is used.
            int captRecInx = start - seg.m_startCaptRecInx;
            if (captRecInx >= 0 && captRecInx < seg.m_captRecCnt)
            {
               // Types 0x07 and 0x08 prefer a burst-error segment, this one or the one before, and
               // report its start.
               if (adjunct || m_options.m_trigType == 0x07)
               {
                  if (segInx > 0 && m_segMap[segInx - 1].IsBurstError())
                     seg = m_segMap[segInx - 1];
                  if (seg.IsBurstError())
                  {
                     m_trigRecInx = seg.m_startAsmRecInx;
                     return true;
                  }
                  else if (!adjunct)
                     return false;
               }
               // Type 0x00 only maps inside calibration bursts, at the first byte after the sync
               // character.
               if (m_options.m_trigType == 0x00)
               { // need to match to packet here
                  if (seg.IsAltOrSkewCal())
                  { // first byte after the sync character
                     m_trigRecInx = seg.m_syncAsmRecInx + 2;
                     return true;
                  }
                  else
                     return false;
               }
               // In HS segments, a trigger before sync (or with no sync) maps only for types 0x0A
               // and 0x0B, at 4 recInx per record.
               if (seg.m_hsSeg)
               {
                  if (seg.m_syncCaptRecInx == -1 || start < seg.m_syncCaptRecInx)
                  {
                     if (m_options.m_trigType == 0x0A || m_options.m_trigType == 0x0B)
                     { // trig counter or trig statemachine
                        m_trigRecInx = seg.m_startAsmRecInx + 4 * captRecInx;
                        return true;
                     }
                     else
                        return false;
                  }
                  captRecInx = start - seg.m_syncCaptRecInx;
                  // From sync on there are 16 recInx per record. Types 0x05 and 0x08 then scan up
                  // to 10 headers from the preceding one for a CRC-flagged packet and report its
                  // start.
                  m_trigRecInx = seg.m_syncAsmRecInx + 16 * captRecInx;
                  if (adjunct || m_options.m_trigType == 0x05)
                  {
                     int hdrRecInx = FindPrecedingHdrRecInx(m_trigRecInx);
                     for (int cnt = 0; cnt < 10; cnt++, hdrRecInx++)
                     {

                        if (!ValidHdrRecInx(hdrRecInx))
                        {
                           if (adjunct)
                              break;
                           return false;
                        }

                        // 0x0020 is the CRC flag set by BuildHdrPkt.
                        if (m_hdrRecs[hdrRecInx].flags.IsFlagSet(0x0020))
                        {
                           m_trigRecInx = m_hdrRecs[hdrRecInx].asmRecInx;
                           return true;
                        }
                     }
                     if (!adjunct)
                        return false;
                  }
                  // Otherwise the lowest set trigger bit picks the recInx within the record. For
                  // sync at capture 200 and recInx 5000, a trigger in record 203 with bits 0x0010
                  // gives 5048 + 4 = 5052.
                  int trigFlags = CaptRecTrigBits(start);
                  int trigBitInx = FirstOneInFlags16(trigFlags);
                  if (trigBitInx == -1)
                     return false;
                  m_trigRecInx += trigBitInx;
               }
               else
               {
                  // LP segments map one record to one recInx.
                  m_trigRecInx = seg.m_startAsmRecInx + captRecInx;
               }
               return true;
            }
         }
         return false;
      }

      /// <summary>
      /// Builds escape-mode packets from an LP segment. A record flagged as a first escape byte
      /// opens a packet. Following escape-byte records append their byte, and the first non-escape
      /// record closes the packet and appends it to hdrList. The segment's header count is taken
      /// from how far hdrList grew.
      /// </summary>
      public void ProcessLPSeg(int segInx, List<HdrDesc> hdrList)
      {
         DPhySegMap seg = m_segMap[segInx];
         HdrDesc pkt = null;
         int j = 0;
         // if the prior segment was LPDT, patch the lane state of the
         // first LP record as needed
         if (segInx > 0 && seg.m_captRecCnt > 0)
         {
            // After an LPDT burst, a first LP record in lane state 10 whose low two LP-state bits
            // are 2 is relabelled as state 14.
            DPhySegMap prevSeg = m_segMap[segInx - 1];
            if (prevSeg.m_hsSeg)
            {
               if (prevSeg.IsLPDT())
               {
                  int captRecInx = seg.m_startCaptRecInx;
                  int last = CaptRecLPState(captRecInx);
                  if (CaptRecLaneState(captRecInx) == 10)        // LP-Esc
                     if ((last & 0x3) == 0x02)
                        SetCaptRecLaneState(captRecInx, 14);     // LP-Esc-Exit
               }
            }
         }

         bool bldHdr = false;
         for (int i = 0; i < seg.m_captRecCnt; i++)
         {
            int captRecInx = seg.m_startCaptRecInx + i;
            if (IsFirstEscByteCaptRec(captRecInx))
            {
               // A new first escape byte starts a packet even if one is still open.
               bldHdr = true;
               pkt = new HdrDesc();
               pkt.asmRecInx = seg.m_startAsmRecInx + i;
               pkt.segInx = segInx;
               // 0x0080 marks an escape packet, which IsViablePkt rejects and AnalyzePacketContent
               // counts separately.
               pkt.flags = seg.m_flags | 0x0080;
               if (m_options.m_disablePktDecode)
                  pkt.flags |= DT_FLAG_BURST_ERROR;
               // The buffer starts at 100 bytes and doubles when full. It is trimmed to the real
               // length when the packet closes.
               pkt.pktBytes = new byte[100];

               j = 0;
               pkt.pktBytes[j++] = CaptRecEscByte(captRecInx);
            }
            else if (bldHdr && IsEscByteCaptRec(captRecInx))
            {
               if (j >= pkt.pktBytes.Length)
                  Array.Resize(ref pkt.pktBytes, 2 * pkt.pktBytes.Length);
               pkt.pktBytes[j++] = CaptRecEscByte(captRecInx);
            }
            else if (bldHdr)
            {
               // The closing record gets the same lane-state relabelling as after LPDT.
               int transitions = CaptRecLPState(captRecInx);
               if (CaptRecLaneState(captRecInx) == 10)           // LP-Esc
                  if ((transitions & 0x3) == 0x02)
                     SetCaptRecLaneState(captRecInx, 14);        // LP-Esc-Exit

               Array.Resize(ref pkt.pktBytes, j);
               hdrList.Add(pkt);
               bldHdr = false;
            }
         }
         // m_startHdrRecInx was set by ProcessSegMap before this call.
         seg.m_hdrRecCnt = hdrList.Count - seg.m_startHdrRecInx;
      }

      /// <summary>
      /// Rebuilds m_hdrRecs from every segment in order. LP segments go through ProcessLPSeg. HS
      /// segments are split three ways: LPDT bursts parsed as packets, raw/calibration/no-sync
      /// bursts kept as one block, and normal bursts split into HS-zero, packets and trailer. Each
      /// segment's headers form a contiguous run starting at m_startHdrRecInx.
      /// </summary>
      public void ProcessSegMap(bool hsRaw)
      {
         List<HdrDesc> hdrList = new List<HdrDesc>();

         HdrDesc pkt = null;
         int pktInx = 0;
         for (int segInx = 0; segInx < m_segMap.Count; segInx++)
         {
            DPhySegMap seg = m_segMap[segInx];
            // Keeps the headers of each segment contiguous and in segment order, which
            // FindPrecedingHdrRecInx relies on.
            seg.m_startHdrRecInx = hdrList.Count;

            // The host flag comes from the segment's first capture record only.
            bool hostPkt = IsHostCaptRec(seg.m_startCaptRecInx);
            if (hostPkt)
               seg.m_flags |= 0x8;

            if (!seg.m_hsSeg)
            {
               ProcessLPSeg(segInx, hdrList);
               continue;
            }

            // m_flags already includes the host bit set just above.
            bool hostOwned = seg.IsHostOwned(m_options.m_invertIsHostPkt);
            bool LPDT = IsLPDTCaptRec(seg.m_startCaptRecInx);
            bool skewCal = seg.IsAltOrSkewCal();
            // An HS burst that should carry packets but has no sync record is treated as no-sync.
            bool noSync = !LPDT && !hsRaw && !skewCal && seg.m_syncCaptRecInx == -1;

            if (hsRaw)
               seg.m_flags |= 0x2;
            if (noSync)
               seg.m_flags |= 0x1;
            if (LPDT)
               seg.m_flags |= 0x4;

            // This also sets m_trailByteOff and m_discardTrailBitCntPerLane, which the branches
            // below use.
            byte[] burstData = ExtractBurstData(segInx);

            // LPDT does not have hsZero
            if (LPDT)
            {
               // LPDT bursts get a one-byte HS-zero holding 0x87, the value GetEscCmdString labels
               // "LPDT".
               seg.m_hsZeroData = new byte[1] { 0x87 };
               seg.m_hsTrailData = new byte[0];
               int syncLPDTInx = CaptRecLPDTInx(seg.LastCaptRecInx());
               // Drops 16 minus the last record's LPDT index bytes from the end. For 3 records (48
               // bytes) and index 5, 11 bytes go, leaving 37 bytes and 296 bits.
               int burstDataOffLPDT = 16 - syncLPDTInx;
               if (burstDataOffLPDT < 0)
                  burstDataOffLPDT = 0;
               seg.m_bitCntPerLane = 8 * (burstData.Length - burstDataOffLPDT);
               int burstDataCnt = burstData.Length - burstDataOffLPDT;
               pktInx = 0 + 1;  // skip LPDT record
               while (pktInx < burstDataCnt)
                  hdrList.Add(BuildHdrPkt(segInx, burstData, burstDataCnt, false, m_options.m_disablePktDecode, hostOwned, ref pktInx));
            }
            else if (hsRaw || skewCal || noSync)
            {
               // Raw path: the discard count becomes whole bytes per lane, trimmed from the end.
               // The recInx count shrinks by the same number of byte times.
               int trailingByteCntToDiscard = seg.m_discardTrailBitCntPerLane / 8;
               int firstSyncByteInx = 0;

               // The last record contributes only 4 - (discard mod 4) byte positions.
               int endByteSpare = 4 - (trailingByteCntToDiscard & 3);
               // Each record carries 4 bytes per lane, so Length / 4 is byte times. For 5 records
               // and 2 discarded bytes this gives 18, over 5 records.
               int decodedBytesPerLane = burstData.Length / 4 - trailingByteCntToDiscard;
               if (decodedBytesPerLane < 0)
                  decodedBytesPerLane = 0;
               int trailingRecCnt = (decodedBytesPerLane + 3) / 4;
               seg.m_asmRecCnt -= trailingByteCntToDiscard;

               // outBytes interleaves lanes. For each byte time it holds one byte from each of the
               // four lane words, so four consecutive bytes form one byte time across lanes.
               byte[] outBytes = new byte[4 * decodedBytesPerLane];

               int outInx = 0;
               int inInx = 0;
               for (int i = 0; i < trailingRecCnt; i++)
               {
                  int byteCntInPkt = i == trailingRecCnt - 1 ? endByteSpare : 4;
                  for (int lane = 0; lane < byteCntInPkt; lane++)
                  {
                     // Byte position `lane` of lane words 0..3 sits at offsets +0, +4, +8 and +12
                     // of the record.
                     inInx = 16 * i + lane;
                     for (int j = 0; j < 4; j++)
                     {
                        outBytes[outInx++] = burstData[inInx];
                        inInx += 4;
                     }
                  }
               }

               int hsZeroByteCnt = 0;
               int hsTrailByteCnt = 0;
               // Calibration bursts look for the sync pattern in lane 0. Two byte times of 0xff
               // mark a lane sync, and a single 0x0f marks an escape sync, which sets
               // DT_FLAG_ESCAPE_PACKETS.
               if (skewCal)
               {
                  for (firstSyncByteInx = 0; firstSyncByteInx < decodedBytesPerLane - 1; firstSyncByteInx++)
                  {
                     int ptr = 4 * firstSyncByteInx;
                     bool isLaneSync = outBytes[ptr] == 0xff && outBytes[ptr + 4] == 0xff;
                     bool isEscSync = outBytes[ptr] == 0x0f;
                     if (isEscSync || isLaneSync)
                     {
                        if (isEscSync)
                           seg.m_flags |= DT_FLAG_ESCAPE_PACKETS;

                        // HS-zero runs through the sync byte times: 4 or 8 interleaved bytes past
                        // the last non-sync time.
                        hsZeroByteCnt = isEscSync ? ptr + 4 : ptr + 8;
                        // ptr counts interleaved bytes: ptr / 16 gives records and ptr / 4 gives
                        // byte times.
                        seg.m_syncCaptRecInx = seg.m_startCaptRecInx + ptr / 16;
                        seg.m_syncAsmRecInx = seg.m_startAsmRecInx + ptr / 4;
                        break;
                     }
                  }
                  if (hsZeroByteCnt > 0)
                  {
                     // The trailer offset splits into a record and a byte within it, and
                     // everything from there to the end becomes trailer bytes, 4 per byte time.
                     int startTrailInByte = seg.m_trailByteOff / 16;
                     int startTrailInOff = seg.m_trailByteOff & 15;
                     hsTrailByteCnt = 4 * (decodedBytesPerLane - (4 * startTrailInByte + startTrailInOff));
                     if (hsTrailByteCnt < 0)
                        hsTrailByteCnt = 0;
                  }
               }

               seg.m_hsZeroData = new byte[hsZeroByteCnt];
               seg.m_hsTrailData = new byte[hsTrailByteCnt];
               if (hsZeroByteCnt > 0)
                  Array.Copy(outBytes, 0, seg.m_hsZeroData, 0, hsZeroByteCnt);
               if (hsTrailByteCnt > 0)
                  Array.Copy(outBytes, outBytes.Length - hsTrailByteCnt, seg.m_hsTrailData, 0, hsTrailByteCnt);

               seg.m_bitCntPerLane = 8 * decodedBytesPerLane;
               pkt = new HdrDesc();
               // The block's recInx starts after the HS-zero byte times.
               pkt.asmRecInx = seg.m_startAsmRecInx + hsZeroByteCnt / 4;
               pkt.segInx = segInx;
               pkt.flags = seg.m_flags;
               // Zero and trailer bytes are cut from the block. Without either, the interleaved
               // buffer becomes the packet directly.
               if (hsZeroByteCnt + hsTrailByteCnt > 0)
               {
                  pkt.pktBytes = new byte[outBytes.Length - hsZeroByteCnt - hsTrailByteCnt];
                  Array.Copy(outBytes, hsZeroByteCnt, pkt.pktBytes, 0, pkt.pktBytes.Length);
               }
               else
                  pkt.pktBytes = outBytes;
               hdrList.Add(pkt);
            }
            else
            {
               // HS-zero is everything before the sync record plus its first m_activeLaneCnt
               // bytes, the sync bytes. Sync two records in with 4 lanes gives 36 bytes.
               int hsZeroByteCnt = 16 * (seg.m_syncCaptRecInx - seg.m_startCaptRecInx) + m_activeLaneCnt;
               seg.m_hsZeroData = new byte[hsZeroByteCnt];
               if (hsZeroByteCnt > 0)
                  Array.Copy(burstData, 0, seg.m_hsZeroData, 0, hsZeroByteCnt);
               // discard n bytes at end as per HS rates and long CP_time_LP_to_HS
               // worst case would be perfect match of the calculated bytes/lane and payload bytes
               // final bytes may have extra spare to make up in four byte units.
               int trailingByteCntToDiscard = (burstData.Length - hsZeroByteCnt) % m_activeLaneCnt + m_activeLaneCnt * ((seg.m_discardTrailBitCntPerLane + 7) / 8);
               // Bytes discarded at the end are those that don't fill a whole lane round, plus
               // lanes × discard bytes per lane. For 1000 bytes, 36 of HS-zero, 4 lanes and 20
               // discard bits: 0 + 4 × 3 = 12. If the trailer would be negative, its offset is
               // pulled back to 988.
               int trailLen = burstData.Length - seg.m_trailByteOff - trailingByteCntToDiscard;
               if (trailLen < 0)
               {
                  trailLen = 0;
                  seg.m_trailByteOff = burstData.Length - trailingByteCntToDiscard;
               }

               seg.m_hsTrailData = new byte[trailLen];
               if (trailLen > 0)
                  Array.Copy(burstData, seg.m_trailByteOff, seg.m_hsTrailData, 0, trailLen);

               // For CSI with scrambling enabled, firmware that supports it leaves only the
               // trailer to descramble here. Otherwise the packet area before the trailer is
               // descrambled by ScrambleCSIPkt.
               if ((G.m_isCSI) & m_options.m_CSI2Scrambling)
               {
                  if (m_options.m_fwSupportsScrambling)
                  {
                     // The trailer's distance from the end of HS-zero gives its position in the
                     // per-lane LFSR sequences. 40 bytes with 4 lanes starts at byte 10 of lane 0.
                     int adjTrailPhase = seg.m_trailByteOff - hsZeroByteCnt;
                     int scramByteInx = adjTrailPhase / m_activeLaneCnt;
                     int outPhaseInx = adjTrailPhase % m_activeLaneCnt;
                     for (int inx = 0; inx < trailLen; inx++)
                     {
                        // Bytes cycle through the lanes first, then advance the sequence index,
                        // matching the interleaved byte order.
                        byte scramVal = MIPISupport.m_CSILFSRSeq[outPhaseInx][scramByteInx];
                        seg.m_hsTrailData[inx] ^= scramVal;
                        if (++outPhaseInx == m_activeLaneCnt)
                        {
                           outPhaseInx = 0;
                           scramByteInx++;
                        }
                     }
                  }
                  else
                     MIPISupport.ScrambleCSIPkt(ref burstData, hsZeroByteCnt, seg.m_trailByteOff, m_activeLaneCnt);

               }

               // The recInx count shrinks by the discarded bytes.
               seg.m_asmRecCnt -= trailingByteCntToDiscard;
               bool firstPkt = true;
               // Packets are parsed back to back up to the trailer. The first is flagged
               // DT_FLAG_RAW_PACKETS. For CSI only one packet is taken per burst.
               for (pktInx = hsZeroByteCnt; pktInx < seg.m_trailByteOff; )
               {
                  pkt = BuildHdrPkt(segInx, burstData, seg.m_trailByteOff, m_options.m_DSI2Scrambling & G.m_isDSI, m_options.m_disablePktDecode, hostOwned, ref pktInx);
                  if (firstPkt)
                  {
                     pkt.flags |= DT_FLAG_RAW_PACKETS;
                     firstPkt = false;
                  }
                  hdrList.Add(pkt);
                  if (G.m_isCSI)
                     break;
               }
            }

            seg.m_hdrRecCnt = hdrList.Count - seg.m_startHdrRecInx;
         }
         // The new header array replaces the old one wholesale, along with its count.
         m_hdrRecsCnt = hdrList.Count;
         m_hdrRecs = hdrList.ToArray();
      }

      /// <summary>
      /// Estimates the bit rate as bits per lane over the segment's duration. 320 bits over 64
      /// ticks (320 ns) gives 1e9 bit/s. Returns -1 when the bounds fail, the duration isn't
      /// positive, or the segment has no bits.
      /// </summary>
      public int EstSegmentHSBitRate(int segInx, ref double estHSBitRate)
      {
         DPhySegMap seg = m_segMap[segInx];
         long estHSStart = 0;
         long estHSEnd = 0;
         int ret = GetHSSegTimeStampBounds(segInx, ref estHSStart, ref estHSEnd);
         if (ret < 0)
            return -1;

         long ts = TimeStampDiff(estHSStart, estHSEnd);
         if (ts <= 0)
            return -1;
         if (seg.m_bitCntPerLane == 0)
            return -1;
         double bittime = (double)ts * 5e-9;
         estHSBitRate = (double)seg.m_bitCntPerLane / bittime;
         return 0;
      }

      /// <summary>
      /// Converts 60 ns to bits per lane at the measured rate, 60 at 1e9 bit/s.
      /// </summary>
      public int EstHSExitBitCntPerLane()
      {
         return (int)(60e-9 * m_captMeasBitRate);
      }

      /// <summary>
      /// Clears the video-analysis flags so that the next AnalyzeVideoContent starts fresh.
      /// </summary>
      public void ResetProcessFlags()
      {
         m_videoTraceAnalyzed = false;
         m_WMInTrace = false;
         m_DSCInTrace = false;
      }

      /// <summary>
      /// Full decode of a new capture. Each step reads what the earlier ones built, so the order
      /// matters: segments, packets, timestamps, trigger, bitmaps sized to the recInx count, video
      /// and packet counts. An empty or null capture returns 0 with all buffers cleared. Any
      /// exception is logged and returns -198 for out-of-memory, or -1 otherwise.
      /// </summary>
      public int ProcessData(byte[] captureData, int trigRecOff, double captBitRate, double captMeasBitRate)
      {
         DeallocBufs(true);
         if ((captureData == null) || (captureData.Length == 0))
            return 0;
         m_captData = captureData;
         // Any bytes past the last whole 32-byte record are ignored.
         m_captRecCnt = m_captData.Length / 32;
         m_captBitRate = captBitRate;
         m_captMeasBitRate = captMeasBitRate;
         // Re-arms the one-shot scrambling probes for this capture.
         m_checkScramblingECC = true;
         m_checkScramblingCRC = true;
         m_scramblingMismatch = false;
         try
         {
            BuildSegMap();
            ProcessSegMap(m_options.m_hsRaw);
            SetSegTimestampInfo();
            SetTrigCaptRecInx(trigRecOff);
            AllocRecInxFlags(m_asmRecCnt);
            AnalyzeVideoContent();
            AnalyzePacketContent(true);
         }
         catch (Exception e)
         {
            Console.WriteLine(e.ToString());
            if (e is System.OutOfMemoryException)
               return -198;
            else
               return -1;
         }
         return 0;
      }

      public void SetOptions(DisassemblyOptions options)
      {
         m_options = options;
      }

      /// <summary>
      /// Only version 4 and later non-application settings carry the PPS index and table. Otherwise
      /// nothing is transferred.
      /// </summary>
      public int XferSettings(int version, SerialCfg cfg, bool toFile, bool appSettings)
      {
         if (version >= 4 && !appSettings)
         {
            cfg.Xfer(ref m_ppsInx);
            cfg.Xfer(ref m_pps);
         }
         return 0;
      }

      /// <summary>
      /// Replaces every per-capture buffer with an empty one, so later queries see zero records
      /// rather than stale data.
      /// </summary>
      public void DeallocBufs(bool collect)
      {
         m_hdrRecs = new HdrDesc[0];
         m_hdrRecsCnt = 0;

         m_recInxHighlight = new int[0];
         m_recInxVisible = new int[0];
         m_captData = new byte[0];
         m_captRecCnt = 0;
         m_videoInfo.Clear();
         m_packetCounts.Clear();
         m_segMap.Clear();
         if (collect)
            GC.Collect();
      }

      public bool GetDataType(int hdrRecInx, bool hostOnly, ref int dataType)
      {
         int dataID = 0, VC = 0;
         return GetDataID(hdrRecInx, hostOnly, ref dataID, ref dataType, ref VC);
      }

      /// <summary>
      /// Parses the data ID byte: the low 6 bits are the data type and the top 2 bits the virtual
      /// channel. With m_enableVCX on CSI, the top 2 bits of byte 3 extend the channel. ID 0x6B
      /// with byte 3 = 0xC0 gives type 0x2B and channel 1 | 12 = 13.
      /// </summary>
      public bool GetDataID(int hdrRecInx, bool hostOnly, ref int dataID, ref int dataType, ref int VC)
      {
         // hostOnly limits this to viable host packets. Otherwise any viable packet qualifies.
         if (hostOnly ? !IsViableHostPkt(hdrRecInx) : !IsViablePkt(hdrRecInx))
            return false;
         if (m_hdrRecs[hdrRecInx].pktBytes == null || m_hdrRecs[hdrRecInx].pktBytes.Length < 1)
            return false;
         dataID = m_hdrRecs[hdrRecInx].pktBytes[0];

         dataType = dataID & 0x3F;
         VC = (dataID >> 6) & 0x3;

         // A CSI packet too short to hold byte 3 is rejected when the channel extension is on.
         if (G.m_isCSI && m_options.m_enableVCX)
         {
            if (m_hdrRecs[hdrRecInx].pktBytes.Length < 4)
               return false;
            VC |= m_hdrRecs[hdrRecInx].pktBytes[3] >> 6 << 2;
         }
         return true;
      }

      public bool GetSegBurstError(int segInx)
      {
         return m_segMap[segInx].IsBurstError();

      }

      public bool GetSegHostOwned(int segInx)
      {
         return m_segMap[segInx].IsHostOwned(m_options.m_invertIsHostPkt);
      }

      public bool GetSegHS(int segInx)
      {
         return m_segMap[segInx].m_hsSeg;
      }

      /// <summary>
      /// Unlisted escape commands fall back to "LP-Esc".
      /// </summary>
      public string GetEscCmdString(int escCmd)
      {
         if (escCmd == 0x87)
            return "LPDT";
         else if (escCmd == 0x78)
            return "ULPS";
         else if (escCmd == 0xF9)
            return "Undef-1";
         else if (escCmd == 0x7B)
            return "Undef-2";
         else if (escCmd == 0x46)
            return "Rst Trig";
         else if (escCmd == 0xBA)
            return "Unk Trig-3";
         else if (escCmd == 0x84)
            return "Unk Trig-4";
         else if (escCmd == 0x05)
            return "Unk Trig-5";
         else
            return "LP-Esc";
      }

      /// <summary>
      /// The table is indexed by the low nibble. Entries 8 and 9 are empty strings, and 15 falls
      /// outside the table and returns "LP-Unk".
      /// </summary>
      public string GetLane0SeqStateString(int seqState)
      {
         string[] seqStateStrings = { "LP-Unk", "Stop", "LP-Rqst", "LP-320", "LP-3202", "BTA", "BTA-Exit", "LP-3201", "", "", "LP-Esc", "HS-Rqst", "HS-Prepare", "HS", "LP-Esc-Exit" };
         seqState = seqState & 0x0f;
         if (seqState < 0 || seqState >= seqStateStrings.Length)
            return "LP-Unk";
         else
            return seqStateStrings[seqState];
      }


      /// <summary>
      /// HS segments report 10 for LPDT and 13 otherwise. LP records report their stored lane
      /// state, and a recInx outside every segment reports 0.
      /// </summary>
      public int GetLane0SeqState(int recInx)
      {
         int segInx = MapRecInxToSegInx(recInx);
         if (segInx == -1)
            return 0;       // LP-Unk
         DPhySegMap seg = m_segMap[segInx];
         if (seg.m_hsSeg)
         {
            if (seg.IsLPDT())
               return 10;   // LP-Esc
            else
               return 13;   // HS
         }
         int captRecInx = seg.m_startCaptRecInx + (recInx - seg.m_startAsmRecInx);
         return CaptRecLaneState(captRecInx);
      }

      /// <summary>
      /// A non-LPDT HS segment reports 2 cleared bits per active lane at the low end, so 2 lanes
      /// give 0xf0. An LPDT burst reads from the LP segment before it, and gives 0xfc when it is
      /// the first segment.
      /// </summary>
      public int GetLPLaneState(int recInx)
      {
         int segInx = MapRecInxToSegInx(recInx);
         if (segInx == -1)
            return 0;
         DPhySegMap seg = m_segMap[segInx];
         if (seg.m_hsSeg)
         {
            if (seg.IsLPDT())
            {
               if (segInx > 0)
                  seg = m_segMap[segInx - 1];
               else
                  return 0xfc;
            }
            else
               return (0xff << (2 * m_activeLaneCnt)) & 0xff;
         }
         int captRecInx = seg.m_startCaptRecInx + (recInx - seg.m_startAsmRecInx);
         return CaptRecLPState(captRecInx);
      }

      /// <summary>
      /// The capture record is found with 4 recInx per record before sync (or with no sync) and 16
      /// from sync on, or one per record in LP segments.
      /// </summary>
      public int GetGPInputFromRecInx(int segInx, int recInx)
      {
         int captRecInx = 0;
         DPhySegMap seg = m_segMap[segInx];
         if (seg.m_hsSeg)
         {
            if (seg.NoHSSync() || recInx < seg.m_syncAsmRecInx)
               captRecInx = seg.m_startCaptRecInx + (recInx - seg.m_startAsmRecInx) / 4;
            else
               captRecInx = seg.m_syncCaptRecInx + (recInx - seg.m_syncAsmRecInx) / 16;
         }
         else
         {
            captRecInx = seg.m_startCaptRecInx + (recInx - seg.m_startAsmRecInx);
         }
         return CaptRecGPInput(captRecInx);
      }
      /// <summary>
      /// HS segments use the segment's host flag. LP records use their own host bit, and recInx
      /// outside the segment counts as not host. Both honour m_invertIsHostPkt.
      /// </summary>
      public bool IsHostOwnedRecInx(int segInx, int recInx)
      {
         DPhySegMap seg = m_segMap[segInx];
         if (seg.m_hsSeg)
            return seg.IsHostOwned(m_options.m_invertIsHostPkt);
         int recOfs = recInx - seg.m_startAsmRecInx;
         if (recOfs < 0 || recOfs >= seg.m_asmRecCnt)
            return false;
         int captRecInx = seg.m_startCaptRecInx + recOfs;
         return IsHostCaptRec(captRecInx) ^ (m_options.m_invertIsHostPkt);
      }

      public bool IsHSRecInx(int recInx)
      {
         int segInx = MapRecInxToSegInx(recInx);
         if (segInx == -1)
            return false;
         return m_segMap[segInx].m_hsSeg;
      }

      public int GetPacketCount()
      {
         return m_hdrRecsCnt;
      }

      public int GetPacketData(int hdrRecInx, ref byte[] data)
      {
         if (!ValidHdrRecInx(hdrRecInx))
            return -1;
         data = m_hdrRecs[hdrRecInx].pktBytes;
         return 0;
      }

      public int GetPacketFlags(int hdrRecInx, ref int flags)
      {
         if (!ValidHdrRecInx(hdrRecInx))
            return -1;
         flags = m_hdrRecs[hdrRecInx].flags & 0xffff;
         return 0;
      }

      public int GetRecInxCount()
      {
         return m_asmRecCnt;
      }
      /// <summary>
      /// Packets flagged 0x0103 (no sync, raw, peripheral-owned) are shown as one recInx per 4
      /// bytes, one byte time across lanes. Others use one recInx per byte.
      /// </summary>
      public int GetPktBytePerRecInx(int hdrRecInx)
      {
         int pktBytePerRecInx = 1;
         if (ValidHdrRecInx(hdrRecInx) && (m_hdrRecs[hdrRecInx].flags.IsFlagSet(0x0103)))
            pktBytePerRecInx = 4;	// err, raw or cal packets
         return pktBytePerRecInx;
      }

      // These two return the first record index that applies to the requested asm rec	
      public int MapHdrRecInxToRecInx(int hdrRecInx)
      {
         if (!ValidHdrRecInx(hdrRecInx))
            return -1;
         return m_hdrRecs[hdrRecInx].asmRecInx;
      }

      /// <summary>
      /// The end is the start plus bytes per record minus 1, and at least the start. 10 bytes at
      /// one per recInx from 500 gives 500..509.
      /// </summary>
      public int MapHdrRecInxToRecInxBounds(int hdrRecInx, ref int recInxStart, ref int recInxEnd)
      {
         if (!ValidHdrRecInx(hdrRecInx))
         {
            recInxStart = -1;
            recInxEnd = -1;
            return -1;
         }

         int pktBytePerRecInx = GetPktBytePerRecInx(hdrRecInx);
         int pktByteCnt = m_hdrRecs[hdrRecInx].pktBytes.Length;
         recInxStart = m_hdrRecs[hdrRecInx].asmRecInx;
         recInxEnd = recInxStart + pktByteCnt / pktBytePerRecInx - 1;
         if (recInxEnd < recInxStart)
            recInxEnd = recInxStart;
         return 0;
      }

      /// <summary>
      /// Returns -1 when recInx lies in a gap past the end of the preceding packet, for example in
      /// HS-zero or trailer records.
      /// </summary>
      public int MapRecInxToHdrRecInx(int recInx)
      {
         int recInxStart = 0, recInxEnd = 0;

         int hdrRecInx = FindPrecedingHdrRecInx(recInx);
         if (MapHdrRecInxToRecInxBounds(hdrRecInx, ref recInxStart, ref recInxEnd) < 0)
            return -1;
         if (recInx < recInxStart || recInx > recInxEnd)
            return -1;
         return hdrRecInx;
      }

      /// <summary>
      /// Allocates info when null. pktByteInx is the record's offset in the packet times bytes per
      /// record, and pktBytes refers to the same array as the header.
      /// </summary>
      public bool MapRecInxToPktInfo(int recInx, ref PktInfo info)
      {
         if (info == null)
            info = new PktInfo();

         info.hdrRecInx = MapRecInxToHdrRecInx(recInx);
         if (info.hdrRecInx == -1)
            return false;

         int pktBytePerRec = GetPktBytePerRecInx(info.hdrRecInx);
         info.pktByteInx = (recInx - m_hdrRecs[info.hdrRecInx].asmRecInx) * pktBytePerRec;
         info.viewState = GetHdrViewState(info.hdrRecInx);
         info.flags = m_hdrRecs[info.hdrRecInx].flags;
         info.pktBytes = m_hdrRecs[info.hdrRecInx].pktBytes;
         return true;
      }

      /// <summary>
      /// Returns -1 before the segment, 1 after it and 0 inside it. MapRecInxToSegInx uses this as
      /// a direction to walk.
      /// </summary>
      public int RecInxRelToSeg(int recInx, int segInx)
      {
         DPhySegMap seg = m_segMap[segInx];
         if (recInx < seg.m_startAsmRecInx)
            return -1;
         if (recInx >= seg.m_startAsmRecInx + seg.m_asmRecCnt)
            return 1;
         return 0;
      }

      /// <summary>
      /// Converts a recInx range to capture byte offsets with an exclusive end. An HS start is
      /// moved back to the last record of the LP segment before it, and an HS end forward to the
      /// first record of the LP segment after it.
      /// </summary>
      public int MapRecInxRangeToCaptByteRange(int startRecInx, int endRecInx, ref int startCaptByteInx, ref int endCaptByteInx)
      {
         int segInx = MapRecInxToSegInx(startRecInx);
         int endSegInx = MapRecInxToSegInx(endRecInx);
         if (segInx == -1 || endSegInx == -1)
            return -1;

         // advance one seg into either direction to get unreported partial captures
         int captInxDiff;
         if (m_segMap[segInx].m_hsSeg)
         {
            segInx--;
            if (segInx < 0)
               return -1;
            captInxDiff = m_segMap[segInx].m_captRecCnt - 1;
         }
         else
            captInxDiff = startRecInx - m_segMap[segInx].m_startAsmRecInx;

         int endCaptInxDiff;
         if (m_segMap[endSegInx].m_hsSeg)  // whether we need two after will depend on sync index in new seg
         {
            endSegInx++;
            if (endSegInx >= m_segMap.Count)
               return -1;
            endCaptInxDiff = 0;
         }
         else
            endCaptInxDiff = endRecInx - m_segMap[endSegInx].m_startAsmRecInx;

         startCaptByteInx = 32 * (m_segMap[segInx].m_startCaptRecInx + captInxDiff);
         endCaptByteInx = 32 * (m_segMap[endSegInx].m_startCaptRecInx + endCaptInxDiff + 1);
         return 0;
      }

      /// <summary>
      /// Segments are contiguous and ascending in recInx, so starting from the cached segment and
      /// walking in the direction RecInxRelToSeg gives reaches the match. Returns -1 when the walk
      /// runs off either end.
      /// </summary>
      public int MapRecInxToSegInx(int recInx)
      {
         if (m_segMap.Count == 0)
            return -1;
         // Clipping keeps the cache within the list, since a failed walk leaves it one step
         // outside and the map can shrink between captures.
         m_lastMappedSegInx = m_lastMappedSegInx.Clip(0, m_segMap.Count - 1);
         int dir = RecInxRelToSeg(recInx, m_lastMappedSegInx);
         if (dir == 0)
            return m_lastMappedSegInx;
         int last = dir >= 0 ? m_segMap.Count : -1; // one past end

         while (true)
         {
            m_lastMappedSegInx += dir;
            if (m_lastMappedSegInx == last)
               break;
            if (RecInxRelToSeg(recInx, m_lastMappedSegInx) == 0)
               return m_lastMappedSegInx;
         }

         return -1;
      }

      /// <summary>
      /// Only LP segments map one recInx to one capture record. HS recInx give -1.
      /// </summary>
      public int MapLPRecInxToCaptRecInx(int recInx)
      {
         int segInx = MapRecInxToSegInx(recInx);
         if (segInx == -1)
            return -1;
         DPhySegMap seg = m_segMap[segInx];
         if (seg.m_hsSeg)
            return -1;
         return seg.m_startCaptRecInx + (recInx - seg.m_startAsmRecInx);
      }

      /// <summary>
      /// Answers per m_trigType. Type 0x00 tests the packet's peripheral-owned flag, 0x05 and 0x08
      /// its CRC flag, and 0x07 and 0x08 the segment's no-sync bit. Unless m_showPktFieldsOnPayload
      /// is set, a match counts only at the packet's or segment's first recInx. Remaining cases
      /// read the capture record's trigger bits.
      /// </summary>
      public bool IsTrigRecInx(int recInx)
      {
         bool trigRec = false;
         int captRecInx = 0;
         if (m_options.m_trigType == 0x00)
         {
            int hdrRecInx = MapRecInxToHdrRecInx(recInx);
            if (ValidHdrRecInx(hdrRecInx))
            {
               trigRec = m_hdrRecs[hdrRecInx].flags.IsFlagSet(DT_FLAG_PERIPHERAL_OWNED);
               if (!m_options.m_showPktFieldsOnPayload && m_hdrRecs[hdrRecInx].asmRecInx != recInx)
                  trigRec = false;
            }
            return trigRec;
         }
         else if (m_options.m_trigType == 0x05 || m_options.m_trigType == 0x08)
         {
            int hdrRecInx = MapRecInxToHdrRecInx(recInx);
            if (ValidHdrRecInx(hdrRecInx))
            {
               trigRec = m_hdrRecs[hdrRecInx].flags.IsFlagSet(0x0020);
               if (!m_options.m_showPktFieldsOnPayload && m_hdrRecs[hdrRecInx].asmRecInx != recInx)
                  trigRec = false;
            }
            if (trigRec || m_options.m_trigType != 0x08)
               return trigRec;
            // search anyway with other sub type
         }
         int segInx = MapRecInxToSegInx(recInx);
         if (segInx == -1)
            return false;
         DPhySegMap seg = m_segMap[segInx];

         if (m_options.m_trigType == 0x07 || m_options.m_trigType == 0x08)
         {
            trigRec = seg.m_flags.IsFlagSet(0x0001);
            if (!m_options.m_showPktFieldsOnPayload && seg.m_startAsmRecInx != recInx)
               trigRec = false;

            if (trigRec || m_options.m_trigType != 0x08)
               return trigRec;
         }

         // Before sync, each record's 16 trigger bits cover 4 recInx, one nibble each. From sync
         // on, one bit covers each of 16 recInx.
         if (seg.m_hsSeg)
         {
            int trigBitInx;
            if (seg.NoHSSync() || recInx < seg.m_syncAsmRecInx)
            {
               // Offset 6 before sync reads record start + 1 and nibble 2 (bits 8..11).
               captRecInx = seg.m_startCaptRecInx + (recInx - seg.m_startAsmRecInx) / 4;
               trigBitInx = (recInx - seg.m_startAsmRecInx) % 4;
               int trigRecInx = CaptRecTrigBits(captRecInx);
               return ((trigRecInx >> (4 * trigBitInx)) & 0xf) != 0;
            }
            else
            {
               captRecInx = seg.m_syncCaptRecInx + (recInx - seg.m_syncAsmRecInx) / 16;
               trigBitInx = (recInx - seg.m_syncAsmRecInx) % 16;
               return ((CaptRecTrigBits(captRecInx) >> trigBitInx) & 0x01) != 0;
            }
         }
         else
         {
            // LP records use trigger bit 0.
            captRecInx = seg.m_startCaptRecInx + (recInx - seg.m_startAsmRecInx);
            return ((CaptRecTrigBits(captRecInx) & 0x01) != 0);
         }
      }

      /// <summary>
      /// Returns a lane index for packet payload, or a negative LANE_ code for other HS records, or
      /// LANE_NA for LP records without an escape byte. nonPktBytes, when given, must hold at least
      /// 4 entries. It is reset to LANE_NA and, for HS-zero, sync and trailer records, receives
      /// each lane's byte.
      /// </summary>
      public int GetRecInxLane(int recInx, ref int[] nonPktBytes, ref bool isHSSeg, ref bool isLPDT)
      {
         int captRecInx = 0;
         isHSSeg = false;
         if (nonPktBytes != null)
            for (int i = 0; i < 4; i++)
               nonPktBytes[i] = LANE_NA;

         int segInx = MapRecInxToSegInx(recInx);
         if (segInx == -1)
            return LANE_NA;
         DPhySegMap seg = m_segMap[segInx];
         isHSSeg = seg.m_hsSeg;
         isLPDT = seg.IsLPDT();
         if (seg.m_hsSeg)
         {
            // The trailer takes the last hsTrailData.Length recInx of the segment.
            int trailingAsmRecCnt = seg.m_hsTrailData.Length;
            int trailingAsmRecInx = seg.m_startAsmRecInx + seg.m_asmRecCnt - trailingAsmRecCnt;
            if (seg.IsBurstError() || seg.IsHSRaw())
               return (LANE_HSRAW_OR_ERR);

            else if (seg.IsAltOrSkewCal())
            {
               // Alt-cal has one sync byte time and skew-cal two. Both sit at the end of
               // hsZeroData, which is stored 4 interleaved bytes per recInx.
               int syncLineCnt = seg.IsAltCalSync() ? 1 : 2;
               int recOff = recInx - seg.m_startAsmRecInx;
               int zeroAsmRecCnt = seg.m_hsZeroData.Length / 4 - syncLineCnt;
               if (recOff < zeroAsmRecCnt)
               {
                  if (nonPktBytes != null)
                     for (int i = 0; i < m_activeLaneCnt; i++)
                        nonPktBytes[i] = seg.m_hsZeroData[4 * recOff + i];
                  return (LANE_HSZERO);
               }
               else if (recOff < zeroAsmRecCnt + syncLineCnt)
               {
                  if (nonPktBytes != null)
                     for (int i = 0; i < m_activeLaneCnt; i++)
                        nonPktBytes[i] = seg.m_hsZeroData[4 * recOff + i];
                  if (syncLineCnt != 2)
                     return (LANE_ALTCAL_SYNC);
                  return (LANE_SKEWCAL_SYNC);
               }
               // Bytes between sync and trailer report LANE_HSRAW_OR_ERR. The trailer's
               // interleaved bytes map 4 per recInx.
               zeroAsmRecCnt = seg.m_asmRecCnt - seg.m_hsTrailData.Length / 4;
               if (recOff < zeroAsmRecCnt)
                  return (LANE_HSRAW_OR_ERR);
               else if (recOff < seg.m_asmRecCnt)
               {
                  if (nonPktBytes != null)
                  {
                     int first = 4 * (recOff - zeroAsmRecCnt);
                     for (int i = 0; i < m_activeLaneCnt; i++)
                        nonPktBytes[i] = seg.m_hsTrailData[first + i];
                  }
                  return (LANE_HSTRAIL);
               }
               return LANE_NA;
            }

            else if (recInx < seg.m_syncAsmRecInx)
            {
               int HSByteOff = recInx - seg.m_startAsmRecInx;
               // Before sync there are 4 recInx per record, and lane i's byte sits at +4i. Offset
               // 6 reads index 16 + 2 = 18, giving lanes at 18, 22, 26 and 30.
               int HSZIndex = 16 * (HSByteOff / 4) + (HSByteOff & 3);
               if (HSZIndex < seg.m_hsZeroData.Length - 3 * 4 && nonPktBytes != null)
                  for (int i = 0; i < m_activeLaneCnt; i++)
                     nonPktBytes[i] = seg.m_hsZeroData[HSZIndex + 4 * i];
               return (LANE_HSZERO);
            }

            else if (recInx == seg.m_syncAsmRecInx)
            {	//This is a  sync bytes
               int HSByteOff = recInx - seg.m_startAsmRecInx;
               int HSZIndex = 4 * HSByteOff;
               // LPDT bursts have a single sync byte. Others have one per lane.
               int HSZOffset = seg.IsLPDT() ? 1 : m_activeLaneCnt;
               if (HSZIndex < seg.m_hsZeroData.Length - HSZOffset + 1 && nonPktBytes != null)
                  for (int i = 0; i < HSZOffset; i++)
                     nonPktBytes[i] = seg.m_hsZeroData[HSZIndex + i];
               return (LANE_HSSYNC);
            }

            else if (recInx >= trailingAsmRecInx)
            {
               int byteOff = recInx - trailingAsmRecInx;
               // Trailer bytes are spread across lanes in sync-relative order, so the copy begins
               // at the lane of this recInx.
               int first = (recInx - seg.m_syncAsmRecInx) % m_activeLaneCnt;
               int cnt = m_activeLaneCnt - first;
               if (byteOff < seg.m_hsTrailData.Length - cnt + 1 && nonPktBytes != null)
               {
                  Array.Copy(seg.m_hsTrailData, byteOff, nonPktBytes, first, cnt);
               }
               return (LANE_HSTRAIL);
            }

            else if (seg.IsLPDT())
               return 0;

            else
               return ((recInx - seg.m_syncAsmRecInx) % m_activeLaneCnt);
         }
         else
         {
            // LP records count as lane 0 only when they carry an escape byte.
            captRecInx = seg.m_startCaptRecInx + (recInx - seg.m_startAsmRecInx);
            if (!IsEscByteCaptRec(captRecInx))
               return LANE_NA;
            return 0;
         }
      }

      /// <summary>
      /// Returns ticks of 5 ns. LP records read their stored timestamp. HS records interpolate: one
      /// byte time per recInx before sync, and from sync on one byte time per m_activeLaneCnt
      /// recInx, since a byte time spans all lanes. With 4 lanes and 1.6 ticks, sync + 10 gives
      /// syncTs + 2 × 1.6.
      /// </summary>
      public double GetRecInxTimeStamp(int recInx)
      {
         int captRecInx = 0;
         double ts = 0;

         int segInx = MapRecInxToSegInx(recInx);
         if (segInx == -1)
            return 0;
         DPhySegMap seg = m_segMap[segInx];
         if (seg.m_hsSeg)
         {
            double inc = seg.m_timeStampIncrPerByte;
            if (seg.IsLPDT() || seg.NoHSSync() || recInx < seg.m_syncAsmRecInx)
               ts = seg.m_startTimeStamp + (recInx - seg.m_startAsmRecInx) * inc;
            else
               ts = seg.m_syncTimeStamp + ((recInx - seg.m_syncAsmRecInx) / m_activeLaneCnt) * inc;
         }
         else
         {
            captRecInx = seg.m_startCaptRecInx + (recInx - seg.m_startAsmRecInx);
            ts = CaptRecTimeStamp(captRecInx);
         }
         return ts;
      }

      /// <summary>
      /// Ticks × 5 ns gives seconds.
      /// </summary>
      public double MapRecInxToTime(int recInx)
      {
         return GetRecInxTimeStamp(recInx) * 5.0e-9;
      }

      /// <summary>
      /// True only when recInx is exactly where a packet starts.
      /// </summary>
      public bool IsHdrRecInx(int recInx)
      {
         int hdrRecInx = FindPrecedingHdrRecInx(recInx);
         if (hdrRecInx == -1)
            return false;
         return m_hdrRecs[hdrRecInx].asmRecInx == recInx;
      }

      /// <summary>
      /// Returns the last header whose asmRecInx is ≤ recInx, or -1 when there is none. It relies
      /// on asmRecInx never decreasing along m_hdrRecs. It walks from the cached index, so
      /// sequential lookups are cheap. For starts [0, 5, 12] and recInx 7 the result is 1.
      /// </summary>
      public int FindPrecedingHdrRecInx(int recInx)
      {
         if (m_hdrRecsCnt == 0)
            return -1;
         if (recInx < 0)
            return -1;
         int hdrInx = m_lastUsedHdrRecInx;
         if (hdrInx < 0)
            hdrInx = 0;
         else if (hdrInx >= m_hdrRecsCnt)
            hdrInx = m_hdrRecsCnt - 1;
         // Walking down can end at -1, meaning the recInx lies before the first header.
         if (m_hdrRecs[hdrInx].asmRecInx > recInx)
         {
            while ((-- hdrInx) >= 0 && m_hdrRecs[hdrInx].asmRecInx > recInx) ;
         }
         else
         {
            // Walks up past every header starting at or before recInx, then steps back one.
            do
            {
               hdrInx++;
            } while (hdrInx < m_hdrRecsCnt && m_hdrRecs[hdrInx].asmRecInx <= recInx);
            hdrInx--;
         }
         m_lastUsedHdrRecInx = hdrInx;
         return hdrInx;
      }

      /// <summary>
      /// Returns the first header whose asmRecInx is ≥ recInx, or -1 when all start earlier. It
      /// shares the cached starting index with FindPrecedingHdrRecInx.
      /// </summary>
      public int FindSubsequentHdrRecInx(int recInx)
      {
         if (m_hdrRecs.Length == 0)
            return -1;
         if (recInx < 0)
            return -1;
         int hdrInx = m_lastUsedHdrRecInx;
         if (hdrInx < 0)
            hdrInx = 0;
         else if (hdrInx >= m_hdrRecsCnt)
            hdrInx = m_hdrRecsCnt - 1;
         if (m_hdrRecs[hdrInx].asmRecInx >= recInx)
         {
            do
            {
               hdrInx--;
            } while (hdrInx >= 0 && m_hdrRecs[hdrInx].asmRecInx >= recInx);
            // The downward walk stops at the first header that starts too early, and stepping
            // forward gives the first one at or after recInx.
            hdrInx++;
         }
         else
         {
            do
            {
               hdrInx++;
            } while (hdrInx < m_hdrRecsCnt && m_hdrRecs[hdrInx].asmRecInx < recInx);
         }
         m_lastUsedHdrRecInx = hdrInx;
         if (hdrInx == m_hdrRecsCnt)
            return -1;

         return hdrInx;
      }
      public int m_hdrRecInxSeqInx = 0; // these three used for global header iteration

      /// <summary>
      /// Positions the iterator on the first header whose starting recInx is visible, or past the
      /// end when none is.
      /// </summary>
      public void HdrRecSeqInit()
      {
         m_hdrRecInxSeqInx = 0;
         if (m_hdrRecsCnt > 0 && !GetRecInxVisible(m_hdrRecs[0].asmRecInx))
            HdrRecSeqGetNextVisibleRecInx();
      }

      public int HdrRecSeqGetCurrentVisibleRecInx()
      {
         if (m_hdrRecInxSeqInx < m_hdrRecsCnt)
            return m_hdrRecs[m_hdrRecInxSeqInx].asmRecInx;
         return -1;
      }

      /// <summary>
      /// Advances to the next header with a visible starting recInx, or returns -1 at the end.
      /// </summary>
      public int HdrRecSeqGetNextVisibleRecInx()
      {
         while (++m_hdrRecInxSeqInx < m_hdrRecsCnt)
         {
            int recInx = m_hdrRecs[m_hdrRecInxSeqInx].asmRecInx;
            if (GetRecInxVisible(recInx))
               return recInx;
         }
         return -1;
      }

      /// <summary>
      /// One bit per recInx, 32 per int, set through the Set and Unck helpers.
      /// </summary>
      public int[] m_recInxVisible = new int[0];
      /// <summary>
      /// Same layout as the visibility bits.
      /// </summary>
      public int[] m_recInxHighlight = new int[0];
      public byte[] m_captData = new byte[0];     // index by 32 * tableIndex
      public HdrDesc[] m_hdrRecs = new HdrDesc[0];	    // display header.  Index by headerTableIndex

      // m_recInxVisible has bit set if recInx is visible in table control
      // called each time there's a change to the checkbox filters
      public void UpdateRecInxVisibleFlags()
      {
         ClearRecInxVisibleFlags();

         // Signalling records are only shown when the option is set. Packet visibility is added
         // afterwards regardless.
         if (m_options.m_showLPHSSignaling)
         {
            for (int segInx = 0; segInx < m_segMap.Count; segInx++)
            {
               DPhySegMap seg = m_segMap[segInx];
               if (seg.m_hsSeg)
               {
                  if (seg.m_syncAsmRecInx >= 0)
                  {
                     // Collapsed view shows only the first visible HS-zero recInx and the sync
                     // recInx. Otherwise every recInx between them is shown.
                     if (m_options.m_collapseZeroTrail)
                     {
                        SetRecInxVisible(seg.m_syncAsmRecInx, true);
                        SetRecInxVisible(seg.m_startAsmRecInx + seg.m_invisibleHSZeroByteCnt, true);
                     }
                     else
                     {
                        for (int i = seg.m_startAsmRecInx + seg.m_invisibleHSZeroByteCnt; i <= seg.m_syncAsmRecInx; i++)
                           SetRecInxVisible(i, true);
                     }
                  }
                  int trailingByteCnt = seg.m_hsTrailData.Length;
                  int trailStart = seg.m_startAsmRecInx + seg.m_asmRecCnt;
                  // Calibration bursts show the byte after sync for skew-cal, plus the trailer
                  // records (only the first one when collapsed).
                  if (seg.IsAltOrSkewCal())
                  {
                     if (seg.m_syncAsmRecInx >= 0 && !seg.IsAltCalSync())
                        SetRecInxVisible(seg.m_syncAsmRecInx + 1, true);		// full for skewcal when non-implied rec is displayed
                     int endCnt = trailingByteCnt / 4;
                     for (int j = trailStart - endCnt; j < trailStart; j++)
                     {
                        SetRecInxVisible(j, true);
                        if (m_options.m_collapseZeroTrail)
                           break;
                     }
                  }
                  else if (trailingByteCnt > 0)
                  {
                     // Trailer recInx shown are the first one and then one per lane round, aligned
                     // to sync. For sync 1000, trailer 1203 and 4 lanes, syncToTrail is 3 and the
                     // steps run 1204, 1208 and onward.
                     int trailFirstIndex = trailStart - trailingByteCnt;
                     int syncToTrail = (trailFirstIndex - seg.m_syncAsmRecInx) % m_activeLaneCnt;
                     SetRecInxVisible(trailFirstIndex, true);
                     if (!m_options.m_collapseZeroTrail)
                     {
                        int j = trailFirstIndex + (m_activeLaneCnt - syncToTrail);
                        while (j < trailStart)
                        {
                           SetRecInxVisible(j, true);
                           j += m_activeLaneCnt;
                        }
                     }
                  }
               }
               else
               {
                  // For LP segments, records are hidden in runs of state changes closer together
                  // than 25 ns (5 ticks), using the sequence state before, at and after each
                  // record. topCaptInx holds the segment's last recInx.
                  int captInx = seg.m_startCaptRecInx;
                  int topCaptInx = seg.m_startAsmRecInx + seg.m_asmRecCnt - 1;
                  long fromStamp = CaptRecTimeStamp(captInx);
                  int prevSeqState = -1;
                  int curSeqState = GetLane0SeqState(seg.m_startAsmRecInx);
                  int seqState = 0;
                  double lpShortTime = 25.0e-9;
                  bool close = false;
                  for (int k = seg.m_startAsmRecInx; k <= topCaptInx; k++)
                  {
                     long toStamp;
                     if (k != topCaptInx)
                        toStamp = CaptRecTimeStamp(captInx + 1);
                     else
                        toStamp = 0;
                     close = (toStamp - fromStamp) * 5.0e-9 < lpShortTime;
                     seqState = GetLane0SeqState(k + 1);
                     bool hide = false;
                     // Escape-byte and HS-zero records are skipped here. Escape packets become
                     // visible through UpdateRecInxVisiblePktFlags.
                     if (!IsEscByteCaptRec(captInx) && !IsHSZeroCaptRec(captInx))
                     {
                        if (k < topCaptInx && close)
                        {
                           if (curSeqState == 0 && seqState == 0)
                           {
                              bool closeNext = (((k + 1 == topCaptInx) ? 0 : CaptRecTimeStamp(captInx + 2)) - fromStamp) * 5.0e-9 < lpShortTime;
                              int nextSeqState = GetLane0SeqState(k + 2);
                              if (closeNext)
                                 hide |= (nextSeqState == 1);
                           }
                           // Hidden patterns: state 0 followed by 1; 1 after 1; 11 after 11; and
                           // two 0s followed closely by a 1.
                           hide |= curSeqState == 0 && seqState == 1;	// 1,0,1
                           hide |= prevSeqState == 1 && curSeqState == 1;	// 1,1,1
                           hide |= prevSeqState == 11 && curSeqState == 11;	// 11, 11, 11, all close
                        }
                        if (!hide)
                           m_recInxVisible[k >> 5] |= 1 << (k & 0x01f);
                     }
                     captInx++;
                     prevSeqState = curSeqState;
                     fromStamp = toStamp;
                     curSeqState = seqState;
                  }
               }
            }
         }

         // Packet records are applied last, so they can override visibility set for signalling.
         UpdateRecInxVisiblePktFlags(0, m_hdrRecsCnt);
      }

      /// <summary>
      /// For each header, shows its first recInx and then decides for the rest of the packet.
      /// Flagged packets take one recInx per 4 bytes. Unless the view state is 2, the rest is
      /// hidden. In state 2, video packets with pixel mnemonics show the header bytes, the 2
      /// checksum bytes and each pixel start, and other packets show everything.
      /// </summary>
      public void UpdateRecInxVisiblePktFlags(int hdrRecInxStart, int hdrCnt)
      {
         // highlight active video
         for (int hdrRecInx = hdrRecInxStart; hdrRecInx < hdrRecInxStart + hdrCnt; hdrRecInx++)
         {
            bool isWMStart = false, isWMContinue = false;
            int dataTypeWC = 0, videoFmt = -1, dataType = 0;

            GetVideoDataType(hdrRecInx, ref dataType, ref dataTypeWC, ref videoFmt, ref isWMStart, ref isWMContinue);
            int pByteCnt = m_hdrRecs[hdrRecInx].pktBytes.Length;

            int recInx = m_hdrRecs[hdrRecInx].asmRecInx;
            SetRecInxVisible(recInx++, true);

            bool longPkt = m_hdrRecs[hdrRecInx].flags.IsFlagSet(0x0103);

            // A 40-byte flagged packet gets 10 recInx.
            int adjPByteCnt = longPkt ? pByteCnt / 4 : pByteCnt;  // give each 4 byte cluster a record postion
            if (GetHdrViewState(hdrRecInx) != 2)  // visible without pixel info
            { // show no pixel detail
               for (int i = 1; i < adjPByteCnt; i++)
                  SetRecInxVisible(recInx++, false);
            }
            else if (!longPkt && videoFmt >= 0 && m_options.m_mnemShowPixels)
            {
               int firstPixPByte = (isWMContinue | isWMStart) ? 5 : 4;

               for (int i = 1; i < adjPByteCnt; i++)
               {
                  // The first 4 or 5 bytes and the 2 checksum bytes are shown, and in between only
                  // bytes that start a pixel.
                  bool visible = (i < firstPixPByte || i >= pByteCnt - 2 || IsVideoPixStart(isWMContinue | isWMStart, dataTypeWC, i));
                  SetRecInxVisible(recInx++, visible);
               }
            }
            else
            { // show all pixels or all of a line when pixels not displayable
               for (int i = 1; i < adjPByteCnt; i++)
                  SetRecInxVisible(recInx++, true);
            }
         }
      }

      /// <summary>
      /// Ordered by recInx, and each segment's recInx range follows the previous one with no gap.
      /// </summary>
      public List<DPhySegMap> m_segMap = new List<DPhySegMap>(); // LP and HS records, index by BDataTableIndex

      /// <summary>
      /// Counts are tuples of (VC, dataType, DCSCmd, count). With separateVC false the VC is
      /// ignored when matching, so counts for all channels merge into the first tuple found, which
      /// keeps the VC it was added with.
      /// </summary>
      public void IncrPacketTupleCount(List<MyTuple<int, int, int, int>> pktCounts, int VC, int dataType, int DCSCmd, bool separateVC)
      {
         bool found = false;
         for (int i = 0; i < pktCounts.Count; i++)
         {
            if (!separateVC || pktCounts[i].arg1 == VC)
            { // considered a match - update or add
               if (pktCounts[i].arg2 == dataType && pktCounts[i].arg3 == DCSCmd)
               {
                  pktCounts[i].arg4++;   // increment count
                  found = true;
                  break;
               }
            }
         }

         if (!found)
         {
            MyTuple<int, int, int, int> pktCount = new MyTuple<int, int, int, int>(VC, dataType, DCSCmd, 1);
            pktCounts.Add(pktCount);
         }
      }

      public List<MyTuple<int, int, int, int>> m_packetCounts = new List<MyTuple<int, int, int, int>>();
      public DisassemblyOptions m_options = new DisassemblyOptions();


      /// <summary>
      /// Rebuilds m_packetCounts. A header can add a category count keyed by a DT_FLAG constant,
      /// with VC 0 and channels merged, plus a data-type count. DCS packets add one more keyed by
      /// their command byte.
      /// </summary>
      public void AnalyzePacketContent(bool separateVC)
      {
         m_packetCounts.Clear();

         for (int hdrRecInx = 0; hdrRecInx < m_hdrRecsCnt; hdrRecInx++)
         {
            int dataID = 0, dataType = 0, DCSCmd = -1, VC = 0;
            int pktFlags = m_hdrRecs[hdrRecInx].flags;
            // Categories are checked in order and only the first match counts. A peripheral-owned
            // packet counts as alt-cal when it also carries the escape flag, and as skew-cal
            // otherwise.
            if (pktFlags.IsFlagSet(0x0080))
               IncrPacketTupleCount(m_packetCounts, 0, DT_FLAG_ESCAPE_PACKETS, 0, false);
            else if (pktFlags.IsFlagSet(0x0001))
               IncrPacketTupleCount(m_packetCounts, 0, DT_FLAG_BURST_ERROR, 0, false);
            else if (pktFlags.IsFlagSet(0x0002))
               IncrPacketTupleCount(m_packetCounts, 0, DT_FLAG_RAW_PACKETS, 0, false);
            else if (pktFlags.IsFlagSet(DT_FLAG_PERIPHERAL_OWNED))
            {
               if (pktFlags.IsFlagSet(DT_FLAG_ESCAPE_PACKETS))
                  IncrPacketTupleCount(m_packetCounts, 0, DT_FLAG_ALT_CAL_PACKETS, 0, false);
               else
                  IncrPacketTupleCount(m_packetCounts, 0, DT_FLAG_SKEW_CAL_PACKETS, 0, false);
            }
            else if (pktFlags.IsFlagSet(0x0020))
               IncrPacketTupleCount(m_packetCounts, 0, DT_FLAG_CRC_ERR_PACKETS, 0, false);
            else if (pktFlags.IsFlagSet(0x0010))
               IncrPacketTupleCount(m_packetCounts, 0, DT_FLAG_ECC_ERR_PACKETS, 0, false);

            if (GetDataID(hdrRecInx, false, ref dataID, ref dataType, ref VC))
            {
               bool hostPkt = IsHostPkt(hdrRecInx);
               // Non-host packets have 0x100 OR'd into the type so they count apart from host
               // packets. The 0x3f mask removes it again for the CmdDefs lookup.
               if (!hostPkt)
                  dataType |= DT_FLAG_PERIPHERAL_OWNED;
               IncrPacketTupleCount(m_packetCounts, VC, dataType, DCSCmd, separateVC);
               // The first count for each type uses DCSCmd -1. Only command groups 4 and 5 add a
               // second count keyed by the command byte.
               CmdDef cmdDef = CmdDefs.FindCmdDef(dataType & 0x3f, G.m_standard, hostPkt);
               if (cmdDef != null && m_hdrRecs[hdrRecInx].pktBytes.Length > 1)
               {

                  if (cmdDef.cmdGroup == 4 || cmdDef.cmdGroup == 5)
                  {
                     // Short packets carry the DCS command in byte 1; long packets carry it in
                     // byte 4. A packet cut before byte 1 is counted without its command.
                     if (m_hdrRecs[hdrRecInx].pktBytes.Length <= 4)
                        DCSCmd = m_hdrRecs[hdrRecInx].pktBytes[1];
                     else
                        DCSCmd = m_hdrRecs[hdrRecInx].pktBytes[4];
                     IncrPacketTupleCount(m_packetCounts, VC, dataType, DCSCmd, separateVC);
                  }
               }
            }
         }
      }
   }
}
