/*
 * Holds one header descriptor: the segment and assembled record it came from, its flag bits and
 * its packet bytes. The FLAG_ values are single bits combined in flags, with the same values that
 * DPhySegMap tests in m_flags, and the VIEW_STATE_ values are a separate small set of display
 * modes.
 */
using BelriTia;

namespace Disassembly
{
    public class HdrDesc
    {

        public int segInx;
        public int asmRecInx;
        public int flags;
        public byte[] pktBytes;


        public const int FLAG_BURST_ERROR = 0x0001;
        public const int FLAG_HS_RAW = 0x0002;
        public const int FLAG_LPDT = 0x0004;
        public const int FLAG_HOST_OWNED = 0x0008;
        public const int FLAG_ECC_ERR = 0x0010;
        public const int FLAG_CRC_ERR = 0x0020;        
        public const int FLAG_PARTIAL_PKT = 0x0040;
        public const int FLAG_ESCAPE_PKT = 0x0080;
        public const int FLAG_ALT_OR_SKEW_CAL = 0x0100;
        public const int FLAG_PKT_BYTES = 0x0200;
        public const int FLAG_FIRST_HS_PKT = 0x0400;
        public const int FLAG_HAS_ALT_SYNC = 0x0800;
        public const int FLAG_SELECT = 0x800000;

        public const int FLAG_VIEW_STATE0 = 0x0018;

        public const int VIEW_STATE_MNEM_ONLY = 0;
        public const int VIEW_STATE_MNEM_PLUS_MNEM_FIELDS = 1;
        public const int VIEW_STATE_MNEM_PLUS_PKT_BYTES = 2;

    }
}
