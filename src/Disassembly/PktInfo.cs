/*
 * Holds per-packet display state: its header record (-1 until set), flags, byte position, packet
 * bytes, view state and descriptor.
 */
namespace Disassembly
{
    public class PktInfo
    {
        public const int NOT_SET = int.MinValue;

        public int hdrRecInx   = -1;
        public int flags;
        public int pktByteInx;

        public int LPLaneState = NOT_SET;

        public byte[] pktBytes;

        public int viewState;

        public PktDesc pktDesc;

        public PktInfo()
        {
        }

    }
}
