/*
 * Plain data holders for video decoded on one virtual channel: VideoInfo keeps the channel's line
 * counters, status flags and record indices, and holds one VideoInfoPerType per data type in vipt.
 */
using System.Collections.Generic;
using BelriTia;

namespace Disassembly {
    public class VideoInfoPerType {
        public int dataType;
        public double bytesPerPix;
        public int activeLineCnt;
        public int bytesPerLine;
        /// <summary>
        /// Frame numbering starts at 1.
        /// </summary>
        public int frameInx = 1;
        public int frameByteCnt;
        public int pixPerLine;
        public int RGBBitOrder;
        public int errFlags;
        public byte[] data;
        /// <summary>
        /// Starts as the UnknownFormat value, stored as an int.
        /// </summary>
        public int videoFormat = (int)VideoFormat.UnknownFormat;
        /// <summary>
        /// Both the list and the array of line record indices start empty.
        /// </summary>
        public List<int> lineHdrRecInxList = new List<int>();
        public int[] lineHdrRecInx = new int[0];
        public DSCImage dscImage;
    }
    
    public class VideoInfo {
        public const int ERR_MIXED_WM_AND_VIDEO = 1;

        public int VC; // virtual channel
        public bool closed = false;
        public bool sawActive = false;
        public int VUnknownLineCnt = 0;
        public int VSyncLineCnt = 0;
        public int VBPLineCnt = 0;
        public int VFPLineCnt = 0;
        public bool isWM = false;
        public bool is3D = false;
        public int ctl3D = 0;
        public int errFlags;

        public List<VideoInfoPerType> vipt = new List<VideoInfoPerType>();

        /// <summary>
        /// All record index fields start at -1.
        /// </summary>
        public int frameStartHdrRecInx = -1;
        public int frameEndHdrRecInx = -1;
        public int firstHdrRecInx = -1;
        public int lastHdrRecInx = -1;
        public int lastLineStartHdrRecInx = -1;
        /// <summary>
        /// Also starts at -1, before any line timestamp difference is recorded.
        /// </summary>
        public long maxLineTimestampDiff = -1;

        public int VSyncStartHdrRecInx = -1;
        public int VSyncEndHdrRecInx = -1;

        public VideoInfo(int vc) {
            VC = vc;
        }
    }
}
