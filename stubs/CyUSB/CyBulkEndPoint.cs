// Stand-in for Cypress's CyUSB library (CyUSB.dll), which cannot be had here: a bulk endpoint,
// in or out. The plain instrument stand-in (Instrument.cs) takes or gives the bytes.
namespace CyUSB
{
    public class CyBulkEndPoint
    {
        Instrument m_unit;
        bool m_out;

        internal CyBulkEndPoint(Instrument unit, bool isOut)
        {
            m_unit = unit;
            m_out = isOut;
        }

        /// <summary>
        /// Moves len bytes from (out) or into (in) buf[0..len). len comes back as the count
        /// moved; false means the device stalled or had nothing to send.
        /// </summary>
        public bool XferData(ref byte[] buf, ref int len)
        {
            if (buf == null || len < 0 || len > buf.Length)
            {
                len = 0;
                return false;
            }
            return m_out ? m_unit.BulkOut(buf, ref len) : m_unit.BulkIn(buf, ref len);
        }
    }
}
