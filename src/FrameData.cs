/*
 * Holds a pixel buffer together with its layout and format settings, and the second constructor
 * builds a field-by-field copy of another instance.
 */
using System;

public class FrameData
{
    /// <summary>
    /// Starts as an empty string rather than null, so a default-constructed instance can be read
    /// without a null check.
    /// </summary>
    public string srcFileName = "";
    public int videoFormat;
    public int X;
    public int Y;
    public int bytesPerLine;
    public int bitsPerPixel;
    public int startPix;
    public int startLine;
    public int bayerType = 3;
    public bool interlaced;
    public bool CSICompressEnable;
    public int CSICompressBitsPerPixel;
    public int videoErr;
    public int dataType;
    public int RGBBitOrder;
    public bool noConvert;
    public byte[] pixels;
    public System.DateTime lastModifiedTime;
    public BelriTia.DSCImage dscImage;
    public bool isBinary;

    public FrameData()
    {
    }

    /// <summary>
    /// Copies every field from fdSrc, so fdSrc must not be null.
    /// </summary>
    public FrameData(FrameData fdSrc)
    {
        srcFileName = fdSrc.srcFileName;
        videoFormat = fdSrc.videoFormat;
        X = fdSrc.X;
        Y = fdSrc.Y;
        bytesPerLine = fdSrc.bytesPerLine;
        bitsPerPixel = fdSrc.bitsPerPixel;
        startPix = fdSrc.startPix;
        startLine = fdSrc.startLine;
        bayerType = fdSrc.bayerType;
        interlaced = fdSrc.interlaced;
        CSICompressEnable = fdSrc.CSICompressEnable;
        CSICompressBitsPerPixel = fdSrc.CSICompressBitsPerPixel;
        videoErr = fdSrc.videoErr;
        dataType = fdSrc.dataType;
        noConvert = fdSrc.noConvert;
        // Shares the source's byte array rather than cloning it, so writing pixels through either
        // instance changes both.
        pixels = fdSrc.pixels;
        lastModifiedTime = fdSrc.lastModifiedTime;
        dscImage = fdSrc.dscImage;
        isBinary = fdSrc.isBinary;
        RGBBitOrder = fdSrc.RGBBitOrder;
    }
}
