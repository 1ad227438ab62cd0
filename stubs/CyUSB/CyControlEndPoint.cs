// Stand-in for Cypress's CyUSB library (CyUSB.dll), which cannot be had here: the control
// endpoint. A transfer is the setup (Target, ReqType, Direction, ReqCode, Value, Index) plus len
// bytes of buf; the plain instrument stand-in (Instrument.cs) answers it.
namespace CyUSB
{
    public class CyControlEndPoint
    {
        Instrument m_unit;

        public byte Target;
        public byte ReqType;
        public byte Direction;
        public byte ReqCode;
        public ushort Value;
        public ushort Index;

        internal CyControlEndPoint(Instrument unit)
        {
            m_unit = unit;
        }

        /// <summary>
        /// Returns false when the device does not take the request (unknown request, or the
        /// unit is gone); len is then 0.
        /// </summary>
        public bool XferData(ref byte[] buf, ref int len)
        {
            if (Target != CyConst.TGT_DEVICE || ReqType != CyConst.REQ_VENDOR || len < 0 || len > (buf == null ? 0 : buf.Length))
            {
                len = 0;
                return false;
            }
            bool ok = m_unit.Control(ReqCode, Value, Index, Direction == CyConst.DIR_TO_DEVICE, buf, len);
            if (!ok)
            {
                len = 0;
            }
            return ok;
        }
    }
}
