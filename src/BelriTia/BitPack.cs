using System;

namespace BelriTia
{
    /// <summary>
    /// Builds a bit stream one bit or field at a time. Values go in least significant bit first,
    /// and stream bit i is stored in byte i/8 at bit i%8 (LSB-first packing), so a byte added on a
    /// byte boundary reads back unchanged, and one added after an odd number of bits straddles two
    /// bytes.
    /// </summary>
    public class BitPack
    {
        byte[] m_buf;
        int m_bitCnt;
        bool m_grow;

        public BitPack()
        {
            Init(64, true);
        }

        /// <summary>
        /// Starts an empty stream with room for capacity bytes. With grow false the stream never
        /// holds more than capacity bytes: bits past that are dropped.
        /// </summary>
        public void Init(int capacity, bool grow)
        {
            m_buf = new byte[Math.Max(capacity, 1)];
            m_bitCnt = 0;
            m_grow = grow;
        }

        void AddBit(int bit)
        {
            int byteInx = m_bitCnt >> 3;
            if (byteInx >= m_buf.Length)
            {
                if (!m_grow)
                    return;
                Array.Resize(ref m_buf, m_buf.Length * 2);
            }
            if ((bit & 1) != 0)
                m_buf[byteInx] |= (byte)(1 << (m_bitCnt & 7));
            m_bitCnt++;
        }

        /// <summary>
        /// Adds the low bitCnt bits of data, least significant first.
        /// </summary>
        public void AddData(int data, int bitCnt)
        {
            for (int i = 0; i < bitCnt; i++)
                AddBit((data >> i) & 1);
        }

        public void AddDataByte(byte data)
        {
            AddData(data, 8);
        }

        /// <summary>
        /// Adds bit repeated cnt times.
        /// </summary>
        public void ReplAddBit(int bit, int cnt)
        {
            for (int i = 0; i < cnt; i++)
                AddBit(bit);
        }

        /// <summary>
        /// The last bit added (0 for an empty stream).
        /// </summary>
        public int PrevBit()
        {
            if (m_bitCnt == 0)
                return 0;
            int i = m_bitCnt - 1;
            return (m_buf[i >> 3] >> (i & 7)) & 1;
        }

        /// <summary>
        /// Pads the stream to a byte boundary by repeating the last bit.
        /// </summary>
        public void Align()
        {
            int bit = PrevBit();
            while ((m_bitCnt & 7) != 0)
            {
                int before = m_bitCnt;
                AddBit(bit);
                if (m_bitCnt == before)
                    break;
            }
        }

        /// <summary>
        /// The index of the byte the next bit goes into.
        /// </summary>
        public int GetBytePos()
        {
            return m_bitCnt >> 3;
        }

        public int GetBitCnt()
        {
            return m_bitCnt;
        }

        /// <summary>
        /// Ends the stream and returns its bytes. align pads the last byte with the last bit (else
        /// its unused bits are 0); lsbFirst keeps stream bit i at bit i%8 of its byte (false
        /// reverses the bit order within each byte); trim returns exactly the bytes used (else the
        /// whole buffer, which may be longer).
        /// </summary>
        public byte[] Close(bool align, bool lsbFirst, bool trim)
        {
            if (align)
                Align();

            int usedBytes = (m_bitCnt + 7) >> 3;
            if (usedBytes > m_buf.Length)
                usedBytes = m_buf.Length;

            // Bits past the last one added are 0 in the buffer.
            byte[] outBuf = new byte[trim ? usedBytes : m_buf.Length];
            Array.Copy(m_buf, outBuf, outBuf.Length);

            if (!lsbFirst)
            {
                for (int i = 0; i < outBuf.Length; i++)
                {
                    int b = outBuf[i], r = 0;
                    for (int j = 0; j < 8; j++)
                        r |= ((b >> j) & 1) << (7 - j);
                    outBuf[i] = (byte)r;
                }
            }
            return outBuf;
        }
    }
}
