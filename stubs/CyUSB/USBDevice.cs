// Stand-in for Cypress's CyUSB library (CyUSB.dll), which cannot be had here: the base class of
// the devices a USBDeviceList holds.
namespace CyUSB
{
    public class USBDevice
    {
        public ushort VendorID { get; protected set; }
        public ushort ProductID { get; protected set; }
        public string SerialNumber { get; protected set; }
    }
}
