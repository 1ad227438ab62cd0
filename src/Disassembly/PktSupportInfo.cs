namespace Disassembly
{
    public class PktSupportInfo
    {
        /// <summary>
        /// int.MinValue marks a field as not filled, since 0 and negative values can be real
        /// values.
        /// </summary>
        public const int NOT_SET = int.MinValue;

        public int CRC       = NOT_SET; // pktDesc.CRC;
        public int ECC       = NOT_SET; // pktDesc.ECC;
        public int frame     = NOT_SET; // active frame number
        public int actLine   = NOT_SET; // actual line number which has the row that long packet is on. start long packet may be on one line and end packet may be slightly before on next line.
    }
}
