/*
 * Shows decoded video frames in an image dialog, steps through them and saves them to files.
 * SetVideoInfo gives every per-type entry of every VideoInfo one running frame index, and
 * GetFrame, navigation, saving and display all find frames by that index. The dialog's next and
 * previous buttons call VideoFrameNextPrevHandler, which moves m_curFrameInx and calls ShowFrame,
 * and ShowFrame builds a bitmap through BuildRGBBitmapFromFrame. DSC frames are decoded by having
 * BuildRGBBitmapFromFrame save them through VideoSaveFrame to a temporary .bmp and read that back,
 * so the two methods call each other.
 */
using System;
using System.Linq;
using System.Collections.Generic;
using System.IO;
using System.Drawing;
using BelriTia;
using System.Windows;

namespace Disassembly
{
    public class FrameDisplay
    {
        public delegate void ParentStatus(string status);

        /// <summary>
        /// These codes are compared against frame fields and against results from DSCCodec and
        /// FrameConvert; VideoSaveFrame also returns ERR_NO_PPS, and BuildRGBBitmapFromFrame
        /// recognises it.
        /// </summary>
        private const int VIDEO_DATA_TYPE_DSC = 11;
        private const int VIDEO_FORMAT_NOT_SUPPORTED = -1;
        private const int VIDEO_FORMAT_BYTE_MSB_RGB888 = 4;
        private const int ERR_NO_PPS = -200;
        private const int ERR_CONVERSION = -196;
        private const int ERR_USER_HIDE_WINDOW = -114;
        /// <summary>
        /// This is the size limit ShowFrame passes to BuildRGBBitmapFromFrame, while the view
        /// itself is limited separately to the screen size minus 100.
        /// </summary>
        private const int STARTING_VIDEO_WINDOW_MAX_WIDTH = 20000;
        private const int STARTING_VIDEO_WINDOW_MAX_HEIGHT = 20000;

        /// <summary>
        /// Each entry groups its per-type frames (vipt) with shared fields such as VC and the 3D
        /// control bits, and SetVideoInfo replaces the whole list.
        /// </summary>
        private List<VideoInfo> m_videoInfo = new List<VideoInfo>();
        public bool m_forceResize;

        CustomControls.ImageViewDlg m_dlg;
        /// <summary>
        /// This is set by SetVideoInfo, so valid frame indices run from 0 to m_videoFrameCnt - 1.
        /// </summary>
        public int m_videoFrameCnt;
        /// <summary>
        /// This holds the frame last shown, or the one chosen by VideoFrameNextPrevHandler, and it
        /// starts at 0.
        /// </summary>
        private int m_curFrameInx;
        private int m_bayerType;                // VIDEO_BAYER_RGGB, VIDEO_BAYER_BGGR, VIDEO_BAYER_GRBG, VIDEO_BAYER_GBRG
        private int m_display3DOrientation;     // VIDEO_DISPLAY_3D_LEFT, VIDEO_DISPLAY_3D_RIGHT

        public ParentStatus m_parentStatus = null; // pointer to function in parent window to print to status


        public FrameDisplay()
        {
            // The dialog is created once here and reused, and its next and previous buttons are
            // routed to VideoFrameNextPrevHandler.
            m_dlg = new CustomControls.ImageViewDlg(1);
            m_dlg.SetNextPrevHandler(new CustomControls.ImageViewDlg.NextPrevHandler(VideoFrameNextPrevHandler));
        }


        public void SetBayerType(int bayerType)
        {
            m_bayerType = bayerType;
        }

        public void SetDisplay3DOrientation(int display3DOrientation)
        {
            m_display3DOrientation = display3DOrientation;
        }


        public void UpdateColors()
        {
            BelriTia.ColorMgr.UpdateColors(m_dlg);
        }


        /// <summary>
        /// Finds the entry that holds frameInx, then scans later entries with the same VC for the
        /// first per-type entry with the same dataType, and returns that entry's frame index. It
        /// returns -1 when frameInx is unknown or when no later match exists. Example: for entries
        /// A (VC 0, types t1 and t2), B (VC 1) and C (VC 0, type t1), the t1 frame in A leads to
        /// the frame of C.
        /// </summary>
        public int GetNextFrameInx(int frameInx)
        {
            VideoInfo vi = null;
            VideoInfoPerType vipt = null;

            VideoInfo viNext = null;
            VideoInfoPerType viptNext = null;

            // for the video frame specified by frameInx, get the next frame relative to frameInx of identical data type and in the next VC

            //go through all frames

            for (int i = 0; i < m_videoInfo.Count; i++)
            {
                vi = m_videoInfo[i];
                for (int j = 0; j < vi.vipt.Count; j++)
                {
                    vipt = vi.vipt[j];

                    if (vipt.frameInx == frameInx)
                    {
                        //Move to next VC
                        for (int k = i + 1; k < m_videoInfo.Count; k++)
                        {
                            viNext = m_videoInfo[k];

                            if (viNext.VC == vi.VC)
                            {
                                for (int l = 0; l < viNext.vipt.Count; l++)
                                {
                                    viptNext = viNext.vipt[l];

                                    if (viptNext.dataType == vipt.dataType)
                                    {
                                        return viptNext.frameInx;
                                    }
                                }
                            }
                        }
                    }
                }
            }

            return -1;
        }


        public int GetPrevFrameInx(int frameInx) // for the video frame specified by frameInx, get the index of the previous video info entry in the same VC
        {
            VideoInfo vi = null;

            for (int i = 0; i < m_videoInfo.Count; i++)
            {
                vi = m_videoInfo[i];
                for (int j = 0; j < vi.vipt.Count; j++)
                {
                    if (vi.vipt[j].frameInx == frameInx)
                    {
                        // The search runs backwards from the matching entry's position and returns
                        // the list position k, not a frame index, so an unknown frameInx or the
                        // first entry of its VC gives -1.
                        for (int k = i - 1; k >= 0; k--)
                        {
                            if (m_videoInfo[k].VC == vi.VC)
                            {
                                return k;
                            }
                        }
                    }
                }
            }

            return -1;
        }


        public void SetVideoInfo(List<VideoInfo> videoInfo)
        {
            m_videoInfo = videoInfo;

            m_forceResize = true;  // set a flag to request that the display window be resized on next DisplayFrame()
            m_videoFrameCnt = 0;

            // Frame indices are reassigned across all entries in list order, overwriting any
            // earlier values. Example: two entries with 2 and 1 per-type entries get indices 0, 1
            // and 2, and the count becomes 3.
            for (int i = 0; i < m_videoInfo.Count; i++)
            {
                VideoInfo vi = m_videoInfo[i];
                for (int j = 0; j < vi.vipt.Count; j++)
                {
                    vi.vipt[j].frameInx = m_videoFrameCnt;
                    m_videoFrameCnt++;
                }
            }

            m_dlg.SetFrameCount(m_videoFrameCnt);
        }


        /// <summary>
        /// This is a linear search by frame index. On a hit, vi and vipt refer to the owning entry
        /// and its per-type entry; on a miss, including an empty list, both come back null, so
        /// callers test for null.
        /// </summary>
        public void GetFrame(int frameInx, ref VideoInfo vi, ref VideoInfoPerType vipt)
        {
            for (int i = 0; i < m_videoInfo.Count; i++)
            {
                vi = m_videoInfo[i];
                for (int j = 0; j < vi.vipt.Count; j++)
                {
                    vipt = vi.vipt[j];

                    if (vipt.frameInx == frameInx)
                    {
                        return;
                    }
                }
            }

            vi = null;
            vipt = null;
        }


        /// <summary>
        /// Chooses the output form from the file extension, which is upper-cased so case does not
        /// matter: .DSC writes the compressed image, the listed image extensions write a decoded
        /// picture, and any other extension writes vipt.data as raw bytes. Returns 0 or a negative
        /// code and puts the message in statusMsg, with frame numbers given 1-based.
        /// </summary>
        public int VideoSaveFrame(BelriTia.Util.CallbackS printStatusCallback, string baseStatusMsg, string fn, int frameInx, ref string statusMsg)
        {
            int iRet = 0;
            string[] imgTypes = { ".BMP", ".JPG", ".GIF", ".PNG", ".TIFF" };
            string fileExt = Path.GetExtension(fn).ToUpper();
            bool isDscFile = fileExt == ".DSC";
            // Example: out.raw and out.jpeg are not in imgTypes, so both are written as binary.
            bool isBinFile = !isDscFile && !imgTypes.Contains(fileExt);

            VideoInfo vi = null;
            VideoInfoPerType vipt = null;
            GetFrame(frameInx, ref vi, ref vipt);

            // A frame with no data cannot be saved in any form, so this check comes before the
            // extension branch.
            if (vipt == null || vipt.data == null)
            {
                statusMsg = string.Format("Error getting frame data {0} to save to file", frameInx + 1);
                return ERR.RErr(-1, statusMsg);
            }

            if (isBinFile)
            {
                iRet = FileIO.FileWriteBytes(fn, vipt.data, vipt.data.Length);
                if (iRet < 0)
                {
                    statusMsg = string.Format("Error {0} writing binary frame {1} to {2}", iRet, frameInx + 1, fn);
                    return ERR.RErr(-1, statusMsg);
                }
                statusMsg = string.Format("Binary frame data written to {0} successfully", fn);
            }
            else
            {
                // DSC frames take this branch for any image extension, including the .bmp that
                // BuildRGBBitmapFromFrame asks for, so the call back from that method ends here
                // without calling it again.
                if (vipt.dataType == VIDEO_DATA_TYPE_DSC)
                {
                    // A DSC frame needs a dscImage built from a PPS; without one the method
                    // returns ERR_NO_PPS, which BuildRGBBitmapFromFrame turns into its own
                    // message.
                    if (vipt.dscImage == null)
                    {
                        statusMsg = string.Format("Error writing  frame {0} to file: no associated PPS", frameInx + 1);
                        return ERR.RErr(ERR_NO_PPS, statusMsg);
                    }
                    string tempDscFn = fn;
                    if (!isDscFile)
                    {
                        // make up a temp dsc file name
                        tempDscFn = FileIO.TempFileWithExt(".dsc");
                    }
                    iRet = DSCCodec.WriteDSCFile(vipt.dscImage, tempDscFn);
                    if (iRet < 0)
                    {
                        statusMsg = ERR.m_errorMsg;
                        return iRet;
                    }
                    if (!isDscFile) // have to actually decode the .dsc file to another format
                    {
                        iRet = DSCCodec.DSCDecodeToImageFile(printStatusCallback, baseStatusMsg, tempDscFn, fn, true);
                        // The temporary .dsc file is deleted whether or not decoding worked, and
                        // only then is the result checked.
                        FileIO.Delete(tempDscFn);
                        if (iRet < 0)
                        {
                            statusMsg = ERR.m_errorMsg;
                            return iRet;
                        }
                    }
                }
                else
                {
                    //build an image from the frame data
                    //save it to the file
                    Bitmap bmp = null;
                    // Non-DSC frames are converted with a 10000 by 10000 limit, and this path
                    // never calls back into VideoSaveFrame.
                    iRet = BuildRGBBitmapFromFrame(printStatusCallback, baseStatusMsg, frameInx, 10000, 10000, ref bmp);
                    if (iRet < 0)
                    {
                        statusMsg = ERR.m_errorMsg;
                        return iRet;
                    }
                    iRet = ImageHandling.WriteImageToFile(bmp, fn);
                    if (iRet < 0)
                    {
                        statusMsg = string.Format("Error {0} writing frame {1} to {2}", iRet, frameInx + 1, fn);
                        return iRet;
                    }
                }
                statusMsg = string.Format("Frame written to {0} successfully", fn);
            }

            return 0;
        }


        /// <summary>
        /// Converts one frame into a Bitmap no larger than maxWidth by maxHeight and returns 0 or a
        /// negative code.
        /// </summary>
        public int BuildRGBBitmapFromFrame(BelriTia.Util.CallbackS printStatusCallback, string baseStatusMsg, int frameInx, int maxWidth, int maxHeight, ref Bitmap bmp)
        {
            int iRet = 0;
            int X = 0, Y = 0;

            VideoInfo vi = null;
            VideoInfoPerType vipt = null;

            // This placeholder means callers always hold a non-null bitmap, even when an early
            // error is returned.
            bmp = new Bitmap(10, 10);

            GetFrame(frameInx, ref vi, ref vipt);

            if (vipt == null)
            {
                return ERR.RErr(-1, "BuildRGBBitmapFromFrame: invalid frameInx"); // shouldn't really happen
            }

            if (vipt.videoFormat == VIDEO_FORMAT_NOT_SUPPORTED)
            {
                return ERR.RErr(-1, "BuildRGBBitmapFromFrame: unrecognized video dataType" + vipt.dataType.ToString()); // shouldn't really happen
            }

            FrameData fd = new FrameData();
            // DSC data is decoded by saving it to a temporary .bmp and reading that back as
            // RGB888; the temp file is deleted before the read result is checked.
            if (vipt.dataType == VIDEO_DATA_TYPE_DSC)
            {
                string statusMsg = "";
                //write DSC file to temp file
                string tempBmpFn = FileIO.TempFileWithExt(".bmp");
                iRet = VideoSaveFrame(printStatusCallback, baseStatusMsg, tempBmpFn, frameInx, ref statusMsg);
                if (iRet < 0)
                {
                    if (iRet == ERR_NO_PPS)
                    {
                        return ERR.RErr(iRet, "BuildRGBBitmapFromFrame: can't decode DSC frame as there is no associated PPS.");
                    }
                    return iRet;
                }
                fd.videoFormat = VIDEO_FORMAT_BYTE_MSB_RGB888;
                iRet = FrameConvert.ReadBMPOrJPG(fd, tempBmpFn);
                FileIO.Delete(tempBmpFn);
                if (iRet < 0)
                {
                    return iRet;
                }
            }
            else
            {
                // Other formats are converted in place to RGB888 from pixPerLine by activeLineCnt
                // pixels, using the Bayer pattern set by SetBayerType.
                X = vipt.pixPerLine;

                Y = vipt.activeLineCnt;

                fd.pixels = vipt.data;
                fd.RGBBitOrder = vipt.RGBBitOrder;
                fd.X = X;
                fd.Y = Y;
                fd.videoFormat = vipt.videoFormat;
                fd.bayerType = m_bayerType;
                int iRet2 = FrameConvert.FrameFormat_To_RGB888(fd, false);
                if (iRet2 < 0)
                {
                    // ERR_CONVERSION means the source format has no converter and gets its own
                    // message, while any other negative code is passed through with a general
                    // message.
                    if (iRet2 == ERR_CONVERSION)
                    {
                        return ERR.RErr(-1, "BuildRGBBitmapFromFrame: conversion of video frame format not supported");
                    }
                    return ERR.RErr(iRet2, "BuildRGBBitmapFromFrame: error converting video frame to RGB");
                }

                // ctl3D is decoded by bits. Bits 0-1 give is3D, where only 1 and 2 are valid and 2
                // sets is3DRight. Bits 2-3 select is3DLI when they equal 2 and is3DPI when they
                // equal 0, and bit 0x20 is the start-eye flag. Example: ctl3D 0x09 gives is3D 1
                // and is3DLI true, so the frame is deinterleaved and is3DRight is 0.
                if (vi.is3D)
                {
                    bool vipt3DInfoStartOnOrRightEye = (vi.ctl3D & 0x20) != 0;
                    bool is3DLI = ((vi.ctl3D >> 2) & 3) == 2;
                    bool is3DPI = ((vi.ctl3D >> 2) & 3) == 0;

                    int is3D = vi.ctl3D & 3;

                    bool isValid3D = is3D == 1 || is3D == 2;

                    int is3DRight = is3D == 2 ? 1 : 0;

                    if (isValid3D)
                    {
                        if (is3DLI | is3DPI)
                        {
                            iRet2 = FrameConvert.DeinterleaveRGB888Frame(fd, vipt3DInfoStartOnOrRightEye, is3DLI, is3DPI);
                            if (iRet2 < 0)
                            {
                                return iRet2;
                            }
                        }

                        // The frame is rotated only when is3DRight differs from the value set by
                        // SetDisplay3DOrientation; a value of 1 or 3 in bits 2-3 skips
                        // deinterleaving but can still lead to rotation.
                        if (is3DRight != m_display3DOrientation) //not default
                        {
                            FrameConvert.RotateFrameNeg90(fd);
                        }
                    }
                }
            }

            // Both paths end with an RGB888 FrameData that is scaled into a bitmap, and a null
            // result is reported as an error.
            bmp = CustomControls.ImageViewDlg.BuildImage(fd, maxWidth, maxHeight);
            if (bmp == null)
            {
                return ERR.RErr(-1, "BuildRGBBitmapFromFrame: error building bitmap from video frame");
            }

            return 0;
        }

  
        /// <summary>
        /// ShowFrame passes this in as the status callback, so progress appears in the dialog and
        /// also in the parent window when one is set.
        /// </summary>
        public void PrintStatus(string msg)
        {
            m_dlg.Status(msg);
            if (m_parentStatus != null)
            {
                m_parentStatus(msg);
            }
        }


        /// <summary>
        /// Clears the view to a blank 10 by 10 image with navigation turned off, while still
        /// showing the dialog so that a failed decode is visible.
        /// </summary>
        public void ShowEmptyFrame()
        {
            m_dlg.SetTitle("");

            m_dlg.EnableNextPrevButtons(false, false);

            int maxWidth = (int)System.Windows.SystemParameters.PrimaryScreenWidth - 100;
            int maxHeight = (int)System.Windows.SystemParameters.PrimaryScreenHeight - 100;

            Bitmap bmp = new Bitmap(10, 10);
            m_dlg.ViewImage(bmp, false, maxWidth, maxHeight, true);

            m_dlg.BringToFront();
            m_dlg.Show();
        }


        /// <summary>
        /// Displays frameInx and returns the build result, or -1 if the index is not found; on
        /// failure it shows the ERR message and returns ERR.m_errorCode.
        /// </summary>
        public int ShowFrame(int frameInx)
        {
            VideoInfo vi = null;
            VideoInfoPerType vipt = null;
            GetFrame(frameInx, ref vi, ref vipt);

            if (vi == null)
            {
                return -1;
            }

            string status = "Decoding frame " + (frameInx + 1).ToString() + " for display";
            m_dlg.Status(status);
            // Lets the window repaint the status line before a decode that may take a long time.
            System.Windows.Forms.Application.DoEvents();

            Bitmap bmp = null;

            // SetControlState is switched off for the build and switched back on after it,
            // whatever the result.
            m_dlg.SetControlState(false);
            int iRet = BuildRGBBitmapFromFrame(new BelriTia.Util.CallbackS(this.PrintStatus), status, frameInx, STARTING_VIDEO_WINDOW_MAX_WIDTH, STARTING_VIDEO_WINDOW_MAX_HEIGHT, ref bmp);
            m_dlg.SetControlState(true);

            if (iRet < 0)
            {
                // A generic message is filled in only when the failing call left ERR.m_errorMsg
                // empty.
                if (ERR.m_errorMsg == "")
                {
                    ERR.m_errorMsg = "Error displaying frame " + (frameInx + 1).ToString();
                }
                m_dlg.Status(ERR.m_errorMsg);
                if (m_parentStatus != null)
                {
                    m_parentStatus(ERR.m_errorMsg);
                }

                // ERR_USER_HIDE_WINDOW leaves the window as it is, and every other error blanks
                // the view.
                if (ERR.m_errorCode != ERR_USER_HIDE_WINDOW)
                {
                    // reset the view window to blank if for some reason we don't get an image, just to cue the user
                    ShowEmptyFrame();
                }

                return ERR.m_errorCode;
            }

            m_curFrameInx = frameInx;

            // Example: frame index 2 of 10 built at 640x480 gives "Frame 3 / 10 (640x480)". A
            // missing start header is checked first, so it wins over a missing end header.
            string title = string.Format("Frame {0} / {1} ({2}x{3})", frameInx + 1, m_videoFrameCnt, bmp.Width, bmp.Height);
            if (vi.frameStartHdrRecInx == -1)
            {
                title += " (Partial End)";
            }
            else if (vi.frameEndHdrRecInx == -1)
            {
                title += " (Partial Start)";
            }
            m_dlg.SetTitle(title);
            m_dlg.EnableNextPrevButtons(true, true);

            // This is passed to the dialog so that a frame missing its start header is shown as
            // partial.
            bool isPartialPkt = vi.frameStartHdrRecInx == -1;

            // The view is limited to the primary screen size minus 100 pixels in each direction.
            int maxWidth = (int)System.Windows.SystemParameters.PrimaryScreenWidth - 100;
            int maxHeight = (int)System.Windows.SystemParameters.PrimaryScreenHeight - 100;

            m_dlg.ViewImage(bmp, isPartialPkt, maxWidth, maxHeight, false);
            m_dlg.SetCurrentFrame(frameInx);
            m_dlg.BringToFront();
            m_dlg.Show();

            if (iRet == 0)
            {
                m_dlg.Status("Done.");
                if (m_parentStatus != null)
                {
                    m_parentStatus("Done.");
                }
            }

            return iRet;
        }


        /// <summary>
        /// Clears all frames, which sets the count to 0 and passes that count to the dialog, and
        /// then hides the dialog.
        /// </summary>
        public void Reset()
        {
            SetVideoInfo(new List<VideoInfo>());
            HideWindow();
        }

        public void HideWindow()
        {
            // The shown image is dropped before the dialog is hidden.
            m_dlg.ViewImage(null, false, 640, 480, false);
            m_dlg.Hide();
        }



        /// <summary>
        /// Called by the dialog to navigate. When abs is true, dir is a target index passed through
        /// ClipVal with the bounds 0 and m_videoFrameCnt - 1; otherwise dir is a step and the index
        /// wraps around. Example: with 5 frames at index 4, dir +1 gives 0, and at index 0, dir -1
        /// gives 4. Returns the new index, or the negative result of ShowFrame.
        /// </summary>
        public int VideoFrameNextPrevHandler(int dir, bool abs)
        {
            if (abs)
            {
                m_curFrameInx = BelriTia.Util.ClipVal(0, m_videoFrameCnt - 1, dir);
            }
            else
            {
                m_curFrameInx += dir;

                if (m_curFrameInx < 0)
                {
                    m_curFrameInx = m_videoFrameCnt - 1;
                }
                if (m_curFrameInx >= m_videoFrameCnt)
                {
                    m_curFrameInx = 0;
                }
            }
            int iRet = ShowFrame(m_curFrameInx);
            if (iRet < 0)
            {
                return iRet;
            }

            return m_curFrameInx;
        }
    }  
}
