/// <summary>
/// Packet data types that carry video, as the MIPI CSI-2 and DSI specifications number them. The
/// two standards reuse some codes (0x1E is YUV422 8-bit in CSI and packed RGB 666 in DSI), so a
/// code only has a meaning together with its standard.
/// </summary>
public enum VideoCmdCode
{
    // CSI-2
    CSI_YUV420_8 = 0x18,
    CSI_YUV420_10 = 0x19,
    CSI_YUV420_8L = 0x1A,
    CSI_YUV420_8S = 0x1C,
    CSI_YUV420_10S = 0x1D,
    CSI_YUV422_8 = 0x1E,
    CSI_YUV422_10 = 0x1F,
    CSI_RGB444 = 0x20,
    CSI_RGB555 = 0x21,
    CSI_RGB565 = 0x22,
    CSI_RGB666 = 0x23,
    CSI_RGB888 = 0x24,
    CSI_RAW6 = 0x28,
    CSI_RAW7 = 0x29,
    CSI_RAW8 = 0x2A,
    CSI_RAW10 = 0x2B,
    CSI_RAW12 = 0x2C,
    CSI_RAW14 = 0x2D,
    CSI_RAW16 = 0x2E,
    CSI_RAW20 = 0x2F,

    // DSI
    DSI_DSC = 0x0B,
    DSI_YUV422_20LOOSE = 0x0C,
    DSI_RGB_101010 = 0x0D,
    DSI_RGB_565 = 0x0E,
    DSI_RGB_121212 = 0x1D,
    DSI_YUV422_24 = 0x1C,
    DSI_RGB_666P = 0x1E,
    DSI_YUV422_16 = 0x2C,
    DSI_RGB_666L = 0x2E,
    DSI_YUV420_12 = 0x3D,
    DSI_RGB_888 = 0x3E,
}
