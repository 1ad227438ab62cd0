// Stand-in for Cypress's CyUSB library (CyUSB.dll), which cannot be had here: the list of
// attached devices. It holds the one unit of the plain instrument stand-in (Instrument.cs),
// or none when the environment variable DPHYHS_NO_UNIT is 1.
using System;
using System.Collections;
using System.Collections.Generic;

namespace CyUSB
{
    public class USBDeviceList : IDisposable, IEnumerable
    {
        List<USBDevice> m_devs = new List<USBDevice>();

        public USBDeviceList(byte deviceMask)
        {
            if ((deviceMask & CyConst.DEVICES_CYUSB) != 0)
            {
                CyUSBDevice dev = Instrument.Attached();
                if (dev != null)
                {
                    m_devs.Add(dev);
                }
            }
        }

        public int Count
        {
            get { return m_devs.Count; }
        }

        public USBDevice this[int index]
        {
            get { return m_devs[index]; }
        }

        public IEnumerator GetEnumerator()
        {
            return m_devs.GetEnumerator();
        }

        public void Dispose()
        {
            m_devs.Clear();
        }
    }
}
