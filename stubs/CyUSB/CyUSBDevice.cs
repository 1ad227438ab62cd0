// Stand-in for Cypress's CyUSB library (CyUSB.dll), which cannot be had here: a device driven
// by the CyUSB driver, with its control endpoint and one bulk endpoint each way. All its
// transfers go to the plain instrument stand-in (Instrument.cs).
namespace CyUSB
{
    public class CyUSBDevice : USBDevice
    {
        public bool bHighSpeed { get; private set; }
        public CyControlEndPoint ControlEndPt { get; private set; }
        public CyBulkEndPoint BulkInEndPt { get; private set; }
        public CyBulkEndPoint BulkOutEndPt { get; private set; }

        internal CyUSBDevice(Instrument unit, ushort vid, ushort pid, string serial, bool highSpeed)
        {
            VendorID = vid;
            ProductID = pid;
            SerialNumber = serial;
            bHighSpeed = highSpeed;
            ControlEndPt = new CyControlEndPoint(unit);
            BulkInEndPt = new CyBulkEndPoint(unit, false);
            BulkOutEndPt = new CyBulkEndPoint(unit, true);
        }
    }
}
