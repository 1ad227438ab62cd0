/// <summary>
/// Pixel layouts of video frames. Negative values mean no known layout, so a format test is
/// "format >= 0". CSI_RGB888 (4) is also the layout FrameConvert produces: three bytes a pixel in
/// the order B, G, R, which is a 24-bit value with R in the most significant byte.
/// </summary>
public enum VideoFormat
{
    UnknownFormat = -1,
    NONE = -1,

    CSI_RGB444 = 0,
    CSI_RGB555 = 1,
    CSI_RGB565 = 2,
    CSI_RGB666 = 3,
    CSI_RGB888 = 4,

    CSI_RAW6 = 5,
    CSI_RAW7 = 6,
    CSI_RAW8 = 7,
    CSI_RAW10 = 8,
    CSI_RAW12 = 9,
    CSI_RAW14 = 10,
    CSI_RAW16 = 11,
    CSI_RAW20 = 12,

    CSI_RAW6_BYR = 13,
    CSI_RAW7_BYR = 14,
    CSI_RAW8_BYR = 15,
    CSI_RAW10_BYR = 16,
    CSI_RAW12_BYR = 17,
    CSI_RAW14_BYR = 18,
    CSI_RAW16_BYR = 19,
    CSI_RAW20_BYR = 20,

    CSI_YUV420_8 = 21,
    CSI_YUV420_10 = 22,
    CSI_YUV420_8L = 23,
    CSI_YUV420_8S = 24,
    CSI_YUV420_10S = 25,
    CSI_YUV422_8 = 26,
    CSI_YUV422_10 = 27,

    DSI_RGB_565 = 28,
    DSI_RGB_666P = 29,
    DSI_RGB_666L = 30,
    DSI_RGB_888 = 31,
    DSI_RGB_101010 = 32,
    DSI_RGB_121212 = 33,
    DSI_YUV422_20LOOSE = 34,
    DSI_YUV422_16 = 35,
    DSI_YUV422_24 = 36,
    DSI_YUV420_12 = 37,
    DSI_DSC = 38,
}
