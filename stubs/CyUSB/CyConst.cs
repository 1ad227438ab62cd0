// Stand-in for Cypress's CyUSB library (CyUSB.dll), which cannot be had here: the constants
// USBComm uses. Behind these types sits the plain instrument stand-in (Instrument.cs).
namespace CyUSB
{
    public static class CyConst
    {
        public const byte DEVICES_CYUSB = 0x01;
        public const byte TGT_DEVICE = 0x00;
        public const byte REQ_VENDOR = 0x40;
        public const byte DIR_TO_DEVICE = 0x00;
        public const byte DIR_FROM_DEVICE = 0x80;
    }
}
