/*
 * Answers remote command requests for the decoder control form. UIProcessRPCCmd takes an integer
 * command code and a marshaled argument buffer and returns an int, where negative values are
 * errors; some replies are also marshaled into resp. It reads the capture and search status first.
 * Command 171 and the run, stop and abort commands are answered at any time, but every other
 * command is refused while a capture, a finished hardware capture or a search update is pending.
 * Setter commands check their arguments, store them in the public fields declared here, and then
 * push the new state through SetControlData and SendControlData. XferSettings reads or writes the
 * same fields in a fixed, version-gated order for configuration files.
 */
using System;
using System.Linq;
using System.Windows.Forms;
using System.Collections.Generic;
using System.Collections.Concurrent;
using BelriTia;
using System.Threading;
using System.Runtime.Serialization.Formatters.Binary;

namespace DPhyDecoderHS
{
   public partial class DPhyDecoderHSCtlForm : Form
   {
      /// <summary>
      /// Runs one remote command and returns its result code. The value of err at return time
      /// decides what the caller sees, so each parse or setter call is checked right away and a
      /// negative value is passed back unchanged. Setters that end with break skip the early
      /// returns and reach the shared SetControlData and SendControlData calls at the bottom.
      /// Commands that only read state return directly and never resend control data.
      /// </summary>
      public int UIProcessRPCCmd(int cmd, Byte[] args, out byte[] resp)
      {
         ////////////////////
         int err = 0;
         // These scratch variables are typed targets for the generic parse helpers, which choose
         // how to decode args from the type of the ref argument.
         int intTemp = 0;
         String s = "";
         float fTemp = 0;
         object objTemp = null;
         int[] iTemp2 = new int[0];
         int[] marshalArgs = new int[0];
         String sTemp = "";
         // Clears the shared error code, the error message and the status text, so that text left
         // over from an earlier command is not reported with this one.
         ERR.m_errorCode = 0;
         ERR.m_errorMsg = "";
         G.mainFrm.Status("");

         resp = null;

         bool capturing = false;
         bool hwCaptureDone = false;
         bool errorFound = false;
         int hwCaptureSamples = 0;
         // Reads the capture state once, before any command runs. Every branch below, including
         // the busy gate, works from this one reading.
         UserGetCaptureStatus(ref capturing, ref hwCaptureDone, ref errorFound, ref hwCaptureSamples);
         bool searchUpdating = G.mainFrm.m_asmForm.IsUpdating();
         // forceNeeded is true only when no capture is running, no hardware capture result is
         // waiting and the search view is not updating. For example, if capturing is false,
         // hwCaptureDone is true and searchUpdating is false, forceNeeded is false and any command
         // in the second switch gets -197.
         bool forceNeeded = !(searchUpdating | capturing |hwCaptureDone);

         switch (cmd)
         {
            // Reports status with a priority order. Capturing without an error gives 1, capturing
            // with an error gives 2, a finished hardware capture gives 3, a search update gives 4,
            // and otherwise 0. For example, with capturing false, hwCaptureDone true and
            // searchUpdating true, the result is 3. The hardware sample count is always marshaled
            // into resp first.
            case 171:
               MyMarshal.MarshalArgsWT(out resp, true, hwCaptureSamples);
               if ((capturing == true) & (errorFound == false))
                  return 1;
               else if ((capturing == true) & (errorFound == true))
                  return 2;
               else if (hwCaptureDone == true)
                  return 3;
               else if (searchUpdating == true)
                  return 4;
               else
                  return 0;

            // Run, stop and abort each set exactly one of the three flags. They sit in the first
            // switch so they still work while a capture or search is busy, which lets a caller
            // stop a running capture.
            case 168:
               return G.mainFrm.m_asmForm.RunStopAbort(true, false, false);
            case 169:
               return G.mainFrm.m_asmForm.RunStopAbort(false, true, false);
            case 170:
               return G.mainFrm.m_asmForm.RunStopAbort(false, false, true);
         }

         //force not needed
         if (forceNeeded == false)
            return -197;

         // Only reached when the form is idle. Cases that return do not touch the hardware control
         // data. Cases that break fall through to the resend at the end.
         switch (cmd)
         {
            // Parses one integer into a one-element array and writes it with SetWData. The lock on
            // m_comm serializes this write with other code that locks the same object. The
            // SetWData result is returned directly, without the control-data resend at the end.
            case 255:
               marshalArgs = new int[1];
               err = MyMarshal.ParseArgs(args, ref marshalArgs);
               if (err < 0)
                  return err;

               //do just in case the wdata is manually adjusted
               lock (m_comm)
               {
                  err = m_comm.SetWData(0x40, 1, marshalArgs);
               }
               return err;
            // Loads a configuration file named by the string argument and returns LoadCfg's
            // result.
            case 1:
               {
                  err = UIParseSingleParam(args, ref s);
                  if (err < 0)
                     return err;
                  return G.mainFrm.LoadCfg(s, false);
               }

            // Saves the current configuration to the file named by the string argument.
            case 2:
               {
                  err = UIParseSingleParam(args, ref s);
                  if (err < 0)
                     return err;
                  return G.mainFrm.SaveCfg(s);
               }

            // Commands 32 to 35 share one handler, which gets the command code to tell which
            // custom packet list is being set.
            case 32:
               return UISetCustomPkts(cmd, args);
            case 33:
               return UISetCustomPkts(cmd, args);
            case 34:
               return UISetCustomPkts(cmd, args);
            case 35:
               return UISetCustomPkts(cmd, args);

            // Commands 64 to 67 return the current custom packet arrays marshaled into resp. The
            // int result is the marshaling result.
            case 64:
               return MyMarshal.MarshalArgsWT(out resp, true, m_customShortDataTypes);
            case 65:
               return MyMarshal.MarshalArgsWT(out resp, true, m_customLongDataTypes);
            case 66:
               return MyMarshal.MarshalArgsWT(out resp, true, m_customShortDCSCmds);
            case 67:
               return MyMarshal.MarshalArgsWT(out resp, true, m_customLongDCSCmds);

            // Sets the standard through SetStandard and returns its result directly, so this case
            // does not reach the control-data resend at the end.
            case 43:
               {
                  err = UIParseSingleParam(args, ref intTemp);
                  if (err < 0)
                     return err;
                  return SetStandard(intTemp);
               }

            // Accepts a lane count from 1 to 4 inclusive. Anything else returns -108 and leaves
            // m_laneCnt unchanged.
            case 36:
               {
                  err = UIParseSingleParam(args, ref intTemp);
                  if (err < 0)
                     return err;
                  if ((intTemp < 1) | (intTemp > 4))
                     return -108;
                  m_laneCnt = intTemp;
               }
               break;
            // Accepts 0, 1 or 2. Other values return -108 before the field is written.
            case 47:
               {
                  err = UIParseSingleParam(args, ref intTemp);
                  if (err < 0)
                     return err;
                  if ((intTemp < 0) | (intTemp > 2))
                     return -108;
                  m_hsRespSupport = intTemp;
               }
               break;

            // Rounds the requested timeout up to the first table entry that is at least as large.
            // For example, 5e-6 gives 10e-6, 0.02 gives 50e-3, and a negative value gives 0. A
            // request above every entry, such as 1.0, is clamped to the last entry, 50e-3.
            case 37:
               {
                  err = UIParseSingleParam(args, ref fTemp);
                  if (err < 0)
                     return err;
                  int i;
                  for (i = 0; i < m_timeoutPeriodMap.Length; i++)
                  {
                     if (fTemp <= (float)m_timeoutPeriodMap[i]) break;
                  }
                  // When the loop runs off the end, i equals the table length, so it is pulled
                  // back to the last valid index.
                  if (i == m_timeoutPeriodMap.Length)
                     i = m_timeoutPeriodMap.Length - 1;
                  m_deltaTimeoutPeriod = m_timeoutPeriodMap[i];
               }
               break;

            // Only lane maps listed in m_laneMapSettings are accepted. Any other value returns
            // -108.
            case 38:
               {
                  err = UIParseSingleParam(args, ref intTemp);
                  if (err < 0)
                     return err;
                  //verify the lane map is valid
                  if (m_laneMapSettings.Contains(intTemp) == false)
                     return -108;

                  //if we made it this far it means we're OK
                  m_dataLaneMap = intTemp;
               }
               break;
            // Runs the clock window measurement and returns its result without resending control
            // data.
            case 42:
               return MeasClkWindow();
            // Returns 1 when a device serial number is set (m_serNum greater than 0) and 0
            // otherwise.
            case 114:
               if (m_serNum <= 0)
                  return 0;
               else
                  return 1;
            // An argument of 0 only disconnects. A positive argument first disconnects any current
            // device when m_serNum is positive, then connects to the given number. Negative values
            // return -108.
            case 174:
               {
                  err = UIParseSingleParam(args, ref intTemp);
                  if (err < 0)
                     return err;
                  if (intTemp < 0)
                     return -108;
                  if ((intTemp == 0) || (m_serNum > 0))
                     G.mainFrm.Disconnect();
                  if (intTemp > 0)
                     err = G.mainFrm.Connect(intTemp);
               }
               break;
            // Bit rate must lie in the closed range 65 to 2600. Outside it, -108 is returned and
            // m_hsBitRate is kept.
            case 39:
               {
                  err = UIParseSingleParam(args, ref fTemp);
                  if (err < 0)
                     return err;
                  if ((fTemp < 65f) || (fTemp > 2600f))
                     return -108;
                  m_hsBitRate = fTemp;
               }
               break;
            // Passes the argument and the LPStatePeriodUpDown limits to Util.Clip, then stores a
            // fifth of the value using integer division. For example, 100 becomes 20 and 104 also
            // becomes 20.
            case 44:
               {
                  err = UIParseSingleParam(args, ref intTemp);
                  if (err < 0)
                     return err;
                  Util.Clip<int>((int)LPStatePeriodUpDown.Minimum, (int)LPStatePeriodUpDown.Maximum, ref intTemp);
                  m_txRepl = intTemp / 5;
               }
               break;
            // The string is stored before BuildTxMsg runs, so m_txMsgString keeps the new text
            // even when the build fails and its error is returned.
            case 45:
               {
                  err = UIParseSingleParam(args, ref s);
                  if (err < 0)
                     return err;
                  m_txMsgString = s;
                  err = BuildTxMsg(m_txMsgString, m_recvAutoLPDT);
                  if (err < 0)
                     return err;
               }
               break;
            // The first argument is a lane index from 0 to 4 and the second is a mode from 0 to 2.
            // Mode 2 clears the lane's bit in m_forceTermMask. Modes 0 and 1 set that bit and then
            // clear or set the same bit in m_forceTermSenseMask. For example, lane 3 with mode 1
            // sets bit 0x8 in both masks.
            case 46:
               {
                  int data1 = 0;
                  err = UIParseDualParam(args, ref intTemp, ref data1);
                  if (err < 0)
                     return err;
                  if ((intTemp < 0) | (intTemp > 4))
                     return -108;
                  if ((data1 < 0) | (data1 > 2))
                     return -108;
                  if (data1 == 2)
                     m_forceTermMask &= ~(1 << intTemp);
                  else
                  {
                     m_forceTermMask |= 1 << intTemp;

                     if (data1 == 0)
                        m_forceTermSenseMask &= ~(1 << intTemp);
                     else
                        m_forceTermSenseMask |= (1 << intTemp);
                  }
               }
               break;
            // Commands 40 and 72 are handed to the option setter and getter along with the command
            // code.
            case 40:
               return UISetOption(cmd, args);

            case 72:
               return UIGetOption(cmd, args);

            // Returns the global standard value without any argument parsing.
            case 74:
               return G.m_standard;
            case 68:
               return (int)m_laneCnt;
            case 75:
               return (int)m_hsRespSupport;
            case 69:
               return MyMarshal.MarshalArgsWT(out resp, true, (float)(m_deltaTimeoutPeriod));
            case 70:
               return Convert.ToInt32(m_dataLaneMap.ToString("X"), 16);
         //this value returns something a little cryptic (like 0x1023). It needs to be converted back to decimal form.
            case 71:
               return MyMarshal.MarshalArgsWT(out resp, true, (float)(m_hsBitRate));

            // Each counter is masked to its low 31 bits before the cast, so the returned value
            // cannot be negative like the error codes this method returns. For example, a count of
            // 0x80000005 is reported as 5.
            case 96:
               return (int)(m_ECCErrorCnt & 0x7fffffff);
            case 97:
               return (int)(m_CRCErrorCnt & 0x7fffffff);
            case 98:
               return ((int)(m_trigCnt & 0x7fffffff));
            case 99:
               return (int)(m_shortPktCnt & 0x7fffffff);
            case 100:
               return (int)(m_longPktCnt & 0x7fffffff);
            case 101:
               return (int)(m_LPPktCnt & 0x7fffffff);
            case 102:
               return (int)(m_HSPktCnt & 0x7fffffff);
            case 103:
               // Adds the long and short packet counts before masking, so their sum is also
               // reported as a non-negative 31-bit value.
               return (int)((m_longPktCnt + m_shortPktCnt) & 0x7fffffff);
            case 104:
               return (int)(m_burstErrorCnt & 0x7fffffff);
            case 105:
               return (int)(m_activeLaneCnt);
            case 106:
               // Divides the measured bit rate by 1,000,000 before marshaling it as a float. For
               // example, 1.5e9 is returned as 1500.
               return MyMarshal.MarshalArgsWT(out resp, true, (float)(m_measHSBitRate / 1000000));
            case 107:
               // Builds the activity reply and returns its result directly.
               return UIBuildActivityResponse();
            case 108:
               // Reports m_hostOwnsBus as 1 when true and 0 when false.
               if (m_hostOwnsBus == false)
                  return 0;
               else
                  return 1;
            case 109:
               return (int)(m_BTACnt & 0x7fffffff);

            case 112:
               //always send control data
               return SendControlData(true);

            case 113:
               //clear at the same time as settings to keep everything consistent
               return ClearStats(true, true);

            // Resets the state and then breaks, so the reset is followed by the SetControlData and
            // SendControlData calls at the end.
            case 128:
               ResetState(true, false, false);
               break;

            case 129:
               // The trigger equation is checked with ParseTriggerEq against the current trigger
               // type before it is stored. If parsing fails, the error is returned and m_trigEq
               // keeps its old text.
               err = UIParseSingleParam(args, ref s);
               if (err < 0)
                  return err;
               //test to make sure the trigEq string is formatted properly
               err = ParseTriggerEq(m_trigType, s, 0, ref m_trigEqLkup);
               if (err < 0)
                  return err;

               m_trigEq = s;
               break;

            case 130:
               {
                  err = UIParseSingleParam(args, ref intTemp);
                  if (err < 0)
                     return err;
                  // The trigger type must be a valid index into TriggerTypeCombo's items.
                  if ((intTemp < 0) | (intTemp >= TriggerTypeCombo.Items.Count))
                     return -108;

                  //verify custom command is not selected
                  if (this.FwSupportsScrambling() == false)
                  {
                     if (G.m_isDSI && m_dsi2Scrambling)
                     {
                        if ((intTemp == 8) || (intTemp == 5))
                           return -108;
                     }
                     if (G.m_isCSI && m_csi2Scrambling)
                     {
                        if ((intTemp == 8) || (intTemp == 5) || (intTemp == 6))
                           return -108;
                     }
                  }
                  m_trigType = intTemp;
               }
               break;

            // Expects exactly five integers: a trigger slot from 1 to 6, an offset index from 0 to
            // 10, a mask, an operator index from 0 to 6, and a value. Slot 0 cannot be written
            // through this command.
            case 131:
               {
                  int compTrigOff = 0;
                  err = UIParseSingleParam(args, ref iTemp2);
                  if (err < 0)
                     return err;
                  if (iTemp2.Length != 5)
                     return -108;
                  compTrigOff = iTemp2[0];
                  if (compTrigOff < 1 || compTrigOff >= 7)
                     return -108;
                  if ((iTemp2[1] < 0) || (iTemp2[1] > 10))
                     return -108;
                  if ((iTemp2[3] < 0) || (iTemp2[3] >= 7))
                     return -108;
                  // parse the mask or value strings
                  m_triggerFieldNames[compTrigOff] = "Custom"; // assume the caller knows the field is masked
                  m_triggerOffIndexes[compTrigOff] = iTemp2[1];
                  // Only the low 16 bits of the mask and value are kept. Each is written as four
                  // uppercase hex digits followed by "h". For example, 0x12345 becomes "2345h".
                  m_triggerMaskStrings[compTrigOff] = (iTemp2[2] & 0xffff).ToString("X4") + "h";
                  m_triggerOpIndexes[compTrigOff] = iTemp2[3];
                  m_triggerValueStrings[compTrigOff] = (iTemp2[4] & 0xffff).ToString("X4") + "h";
               }
               break;

            // Reuses the button handler with a null sender and null event arguments, so this
            // command does the same work as the button.
            case 132: //clear all triggers
               this.ClearAllTriggerPktsButton_Click(null, null);
               break;

            // Turns each command code into its name and adds it to m_triggerSelected unless the
            // name is already there. The first unknown code returns -108, and names added before
            // it stay in the list.
            case 133:
               {
                  err = UIParseSingleParam(args, ref marshalArgs);
                  if (err < 0)
                     return err;
                  //build up array
                  for (int i = 0; i < marshalArgs.Length; i++)
                  {
                     if (0 > MapCmdCodeToString(G.m_standard, marshalArgs[i], ref sTemp))
                        return -108;
                     if (!m_triggerSelected.Contains(sTemp))//don't add twice
                        m_triggerSelected.Add(sTemp);
                  }
               }
               break;

            // The range comes from the HSClockAdjustUpDown control's Minimum and Maximum, so
            // changing those limits changes what remote callers may set.
            case 41:
               {
                  err = UIParseSingleParam(args, ref intTemp);
                  if (err < 0)
                     return err;
                  if ((intTemp < HSClockAdjustUpDown.Minimum) | (intTemp > HSClockAdjustUpDown.Maximum))
                     return -108;
                  m_clockAdjust = intTemp;
               } 
               break;

            case 73:
               return m_clockAdjust;

            //////////////////////////

            case 168:
               return G.mainFrm.m_asmForm.RunStopAbort(true, false, false);
            // Commands 160 and 161 forward one integer to the search form's SetOption, using the
            // fixed option ids 3 and 2.
            case 160:
               {
                  err = UIParseSingleParam(args, ref intTemp);
                  if (err < 0)
                     return err;
                  return G.mainFrm.m_asmForm.SetOption(3 /*search check0*/, intTemp);
               }
            case 161:
               {
                  err = UIParseSingleParam(args, ref intTemp);
                  if (err < 0)
                     return err;
                  return G.mainFrm.m_asmForm.SetOption(2 /*search check1*/, intTemp);
               }
            // Reads option 3 or 2 as an object and returns it cast to int.
            case 172:
               err = G.mainFrm.m_asmForm.GetOption(3 /*search check0*/, ref objTemp);
               if (err < 0)
                  return err;
               return (int)objTemp;
            case 173:
               err = G.mainFrm.m_asmForm.GetOption(2 /*search check1*/, ref objTemp);
               if (err < 0)
                  return err;
               return (int)objTemp;
            // Forwards a string to search option 7 and returns the SetOption result.
            case 238:
               {
                  err = UIParseSingleParam(args, ref s);
                  if (err < 0)
                     return err;
                  return G.mainFrm.m_asmForm.SetOption(7, s);
               }
            // Returns the number of decoded packets, which is also the upper bound used by
            // UIParseHdrRecInx.
            case 233:
               return G.mainFrm.m_asmForm.m_dphyData.GetPacketCount();
            // Commands 232 and 234 to 236 check the header record index against the packet count
            // before using it, and return -108 when it is out of range.
            case 232:
               err = UIParseHdrRecInx(args, ref intTemp);
               if (err < 0)
                  return err;
               return G.mainFrm.m_asmForm.m_dphyData.MapHdrRecInxToRecInx(intTemp);
            // Reads a packet's time value in picoseconds as a long and marshals it into resp. The
            // long is needed because an int covers only about 2.1e9 ps.
            case 236:
               long ltemp = 0;
               err = UIParseHdrRecInx(args, ref intTemp);
               if (err < 0)
                  return err;
               err = G.mainFrm.m_asmForm.m_dphyMgr.GetTimeFieldValueInPs(intTemp, ref ltemp);
               if (err < 0)
                  return err;
               //billion is 1e9 a 32 bit number can represent 2147484647 which can represent 2 seconds in ps
               return MyMarshal.MarshalArgsWT(out resp, true, ltemp);
            // Fetches the packet's raw bytes and returns them marshaled in resp.
            case 234:
               byte[] abyTemp = null;
               err = UIParseHdrRecInx(args, ref intTemp);
               if (err < 0)
                  return err;
               err = G.mainFrm.m_asmForm.m_dphyData.GetPacketData(intTemp, ref abyTemp);
               if (err < 0)
                  return err;
               return MyMarshal.MarshalArgsWT(out resp, true, abyTemp);
            case 235:
               int hdrRecInx = 0;
               err = UIParseHdrRecInx(args, ref intTemp);
               if (err < 0)
                  return err;
               G.mainFrm.m_asmForm.m_dphyData.GetPacketFlags(intTemp, ref hdrRecInx);
               if (err < 0)
                  return err;
               return hdrRecInx;
            // Commands 239, 240 and 241 return counts from the search form directly.
            case 239:
               return G.mainFrm.m_asmForm.m_dphyMgr.GetSearchCount();
            case 240:
               return G.mainFrm.m_asmForm.GetFrameCount();
            // The caller's frame number is taken as 1-based and lowered by one before the lookup,
            // so frame 1 maps to index 0.
            case 244:
               err = UIParseSingleParam(args, ref intTemp);
               if (err < 0)
                   return err;
               return G.mainFrm.m_asmForm.m_dphyData.GetFrameRecInx(intTemp-1);
            case 241:
               return G.mainFrm.m_asmForm.GetSampleCount();
            // Parses three integers and passes them in the same order to
            // SetHdrViewStateForRecInxRange.
            case 247:
               int start = 0;
               int range = 0;
               int waveformStart = 0;
               err = UIParseTripleParam(args, ref start, ref range, ref waveformStart);
               if (err < 0)
                  return err;
               return G.mainFrm.m_asmForm.SetHdrViewStateForRecInxRange(start, range, waveformStart);
            // Commands 237 and 251 to 254 each forward one integer to the search form's SetOption
            // with a fixed option id: 50, 4, 5, 6 and 51.
            case 237:
               err = UIParseSingleParam(args, ref intTemp);
               if (err < 0)
                  return err;
               return G.mainFrm.m_asmForm.SetOption(50, intTemp);

            case 251:
               err = UIParseSingleParam(args, ref intTemp);
               if (err < 0)
                  return err;
               return G.mainFrm.m_asmForm.SetOption(4, intTemp);
            case 252:
               err = UIParseSingleParam(args, ref intTemp);
               if (err < 0)
                  return err;
               return G.mainFrm.m_asmForm.SetOption(5, intTemp);
            case 253:
               err = UIParseSingleParam(args, ref intTemp);
               if (err < 0)
                  return err;
               return G.mainFrm.m_asmForm.SetOption(6, intTemp);
            case 254:
               err = UIParseSingleParam(args, ref intTemp);
               if (err < 0)
                  return err;
               return G.mainFrm.m_asmForm.SetOption(51, intTemp);
            // Parses a frame number and a file string, then saves that frame with the number
            // lowered by one, which makes the caller's frame numbers 1-based.
            case 245:
               int intTemp2 = 0;
               String sTemp2 = "";
               err = UIParseDualParam(args, ref intTemp2, ref sTemp2);
               if (err < 0)
                  return err;
               return G.mainFrm.m_asmForm.VideoSaveFrame(null, "", sTemp2, intTemp2 - 1);
            // Unlike command 243, this passes FrameNum to GetFieldString unchanged. The returned
            // field string is marshaled into resp.
            case 242:
               int FrameNum = 0;
               string MeasCfg = "";
               err  = UIParseDualParam(args, ref FrameNum, ref MeasCfg);
               if (err < 0)
                  return err;
               err = G.mainFrm.m_asmForm.m_dphyMgr.GetFieldString(FrameNum, MeasCfg, ref s);
               if (err < 0)
                  return err;
               return MyMarshal.MarshalArgsWT(out resp, true, s);
            // Takes a 1-based frame number, lowers it by one and returns the video grid text
            // marshaled in resp.
            case 243:
               int FrameNumS = 0;
               string MeasCfgs = "";
               err = UIParseDualParam(args, ref FrameNumS, ref MeasCfgs);
               if (err < 0)
                  return err;
               s = G.mainFrm.m_asmForm.GetVideoGridString(FrameNumS - 1, MeasCfgs);
               return MyMarshal.MarshalArgsWT(out resp, true, s);
            // Hands the grid description string to the search form and returns its result.
            case 248:
               string gridString = "";
               err = UIParseSingleParam(args, ref gridString);
               if (err < 0)
                  return err;
               err = G.mainFrm.m_asmForm.SetSearchGridFromString(gridString);
               return err;
            case 246:
               err = UIParseSingleParam(args, ref intTemp);
               if (err < 0)
                  return err;
               return G.mainFrm.m_asmForm.ScrollRelSelectedFromRecInx(intTemp, false);
            // Steps the selection with NextPrev. A false result returns -1; otherwise the new
            // current record index is returned.
            case 249:
               int toFirstLast = 0;
               err = UIParseSingleParam(args, ref toFirstLast);
               if (err < 0)
                  return err;
               if (!G.mainFrm.m_asmForm.NextPrev(toFirstLast, true))
                  return -1;
               return G.mainFrm.m_asmForm.GetCurrentRecInx();
            // Argument order is maximum packets, wave seconds and file name. The write thread is
            // started with mode 2.
            case 250:
               int maxPkts = 0;
               int waveSec = 0;
               string fileName = "";
               err = UIParseTripleParam(args, ref maxPkts, ref waveSec, ref fileName);
               if (err < 0)
                  return err;
               return G.mainFrm.m_asmForm.StartWriteFileThread(fileName, maxPkts, waveSec, 2, true);

            // Argument order is wave start, wave range, file name and a decode flag. Any nonzero
            // flag turns on m_exportPktVisible before the write thread starts in mode 3.
            case 231:
               int waveStart = 0, waveRange = 0;
               int decodeSteps = 0;
               string fileName2 = "";
               err = UIParseQuadParam(args, ref waveStart, ref waveRange, ref fileName2, ref decodeSteps);
               if (err < 0)
                  return err;
               G.mainFrm.m_asmForm.m_exportPktVisible = (decodeSteps == 0 ) ? false : true;
               return G.mainFrm.m_asmForm.StartWriteFileThread(fileName2, waveStart, waveRange, 3, true);

            // An unrecognized command code returns -3.
            default:
               return -3;

         }
         // Setter cases that break end here. The settings are first moved into the control data,
         // then sent. If SetControlData fails, nothing is sent and its error is returned.
         err = SetControlData(false);
         if (err < 0)
            return err;
         return SendControlData(true);
      }

      /// <summary>
      /// Looks up a command name from a packed code. Bit 0x100 selects the DCS table, bit 0x200
      /// clear selects the modern CSI lookup, and the low 8 bits are the code. For example, 0x1A5
      /// searches the DCS table for 0xA5, and 0x21E searches the standard table for 0x1E with
      /// csiModern false. Returns -1 when nothing matches, leaving cmdName unchanged, and 0 on
      /// success.
      /// </summary>
      public int MapCmdCodeToString(int standard, int cmdCode, ref String cmdName)
      {
         bool isDcs = ((cmdCode & 0x100) != 0) ? true : false;
         bool csiModern = ((cmdCode & 0x200) != 0) ? false : true;
         cmdCode &= 0xff;

         CmdDef theDef;
         if( isDcs )
         {
            var dcsDef = CmdDefs.FindDCSCmdDef(cmdCode);
            if (dcsDef == null)
               return -1;
            cmdName = dcsDef.name;
            return 0;
         }
         
         theDef = CmdDefs.FindCmdDef(cmdCode, standard, csiModern);
         if (theDef == null) return -1;
         cmdName = theDef.name;
         return 0;
      }

      /// <summary>
      /// Parses one integer and accepts it only if it is a valid index below the current packet
      /// count. With no packets, every index returns -108.
      /// </summary>
      public int UIParseHdrRecInx(Byte[] args, ref int hdrRecInx)
      {
         int err = UIParseSingleParam(args, ref hdrRecInx);
         if (err < 0)
            return err;
         if ((hdrRecInx < 0) | (hdrRecInx >= G.mainFrm.m_asmForm.m_dphyData.GetPacketCount()))
            return -108;
         return 0;
      }
      /// <summary>
      /// These wrappers pass one to four typed arguments to MyMarshal.ParseArgs, and the types of
      /// the ref arguments decide how the bytes are decoded.
      /// </summary>
      public int UIParseSingleParam<T1>(byte[] args, ref T1 arg1)
      {
         return MyMarshal.ParseArgs(args, ref arg1);
      }
      public int UIParseDualParam<T1, T2>(byte[] args, ref T1 arg1, ref T2 arg2)
      {
         return MyMarshal.ParseArgs(args, ref arg1, ref arg2);
      }
      public int UIParseTripleParam<T1, T2, T3>(byte[] args, ref T1 arg1, ref T2 arg2, ref T3 arg3)
      {
         return MyMarshal.ParseArgs(args, ref arg1, ref arg2, ref arg3);
      }
      public int UIParseQuadParam<T1, T2, T3, T4>(byte[] args, ref T1 arg1, ref T2 arg2, ref T3 arg3, ref T4 arg4)
      {
         return MyMarshal.ParseArgs(args, ref arg1, ref arg2, ref arg3, ref arg4);
      }


      //shouldn't have to SurroundWith(PutMessage, PopMessage) since RPC already guarantees good behavior
      public BitPack[] m_simBitPack = new BitPack[5];
      //these members need to be accessible by the DLL
      public bool m_hostOwnsBus = true;
      //////////////////////////////////////////////
      public bool m_trig = true;
      /// <summary>
      /// Timeout choices in seconds, listed in ascending order because the timeout setter picks the
      /// first entry not smaller than the request. The entries line up by index with
      /// m_timeoutStringMap.
      /// </summary>
      public double[] m_timeoutPeriodMap = new double[] { 0, 1e-6, 10e-6, 100e-6, 1e-3, 10e-3, 50e-3 };
      public String[] m_timeoutStringMap = new String[] { "None", "1 us", "10 us", "100 us", "1 ms", "10 ms", "50 ms" };
      public int m_calStepPeriod = 10;
      public int m_laneCnt = 4;
      /// <summary>
      /// Holds one hex digit per lane; the default 0x3210 is the first entry in m_laneMapSettings.
      /// </summary>
      public int m_dataLaneMap = 0x3210;
      public double m_hsBitRate = 100.0;
      public double m_timestampPeriod = 5e-9;

      //allow the user to select which packets they would capture
      public int m_trigType = 9;
      public string m_txMsgString = "";
      /// <summary>
      /// Holds ten words of transmit message data.
      /// </summary>
      public uint[] m_txMsg = new uint[10];
      /// <summary>
      /// The timing command stores its argument divided by five here, so the default of 20
      /// corresponds to an input of 100.
      /// </summary>
      public int m_txRepl = 20;
      public bool m_recvAutoLPDT = true;
      public bool m_trigOutOnCaptureOnly = true;
      public bool m_enableVCX = true;
      public bool m_escapeMode = true;
      public bool m_deltaMode = true;
      public bool m_autoHSFreq = true;
      public List<string> m_filterSelected = new List<string>();
      public List<string> m_triggerSelected = new List<string>();
      /// <summary>
      /// The default equation joins trigger slots 1 to 6. Slot 0 of the seven-element arrays below
      /// is never written by the trigger field command.
      /// </summary>
      public string m_trigEq = "1 & 2 & 3 & 4 & 5 & 6";
      //trigger tab controls
      public String[] m_triggerFieldNames = new String[7];
      public int[] m_triggerOffIndexes = new int[7];
      public String[] m_triggerMaskStrings = new String[7];
      public int[] m_triggerOpIndexes = new int[7];
      public String[] m_triggerValueStrings = new String[7];
      public int[] m_triggerMasks = new int[7];
      public int[] m_triggerValues = new int[7];
      /// <summary>
      /// Filled by ParseTriggerEq when a new trigger equation is set.
      /// </summary>
      public long[] m_trigEqLkup = new long[2];
      //custom packet types
      public int[] m_customShortDataTypes = new int[0];
      public int[] m_customLongDataTypes = new int[0];
      public int[] m_customShortDCSCmds = new int[0];
      public int[] m_customLongDCSCmds = new int[0];
      public string m_customShortDataTypesString = "";
      public string m_customLongDataTypesString = "";
      public string m_customShortDCSCmdsString = "";
      public string m_customLongDCSCmdsString = "";
      //the long packet lookup with headers and crc values processed ahead of time from the custom packets
      public long[] m_longPktLkup = new long[4];

      public DPhyDecoderHSEEPROMData m_calData = new DPhyDecoderHSEEPROMData();
      public int m_hsZeroHoldOff = 4;
      public int m_clkPrepWaitTime = 30;
      public int[] m_logLaneMap = new int[] { 0, 1, 2, 3 };
      /// <summary>
      /// Lists the 24 orderings of lane digits 0 to 3, written in hex with any leading zero
      /// dropped. For example, 0x213 stands for 0x0213. The lane map command accepts only these
      /// values.
      /// </summary>
      public int[] m_laneMapSettings = new int[] { 0x3210, 0x3201, 0x3120, 0x3102, 0x3021, 0x3012, 0x2310, 0x2301, 0x2130, 0x2103, 0x2031, 0x2013,
                                            0x1230, 0x1203, 0x1320, 0x1302, 0x1023, 0x1032, 0x213 , 0x231 , 0x123 , 0x132 , 0x321, 0x312 };
      //message could get printed without ever initializing GUI
      public bool m_firstTimerTick = true;

      public List<Off> m_offs = new List<Off>();
      public Dictionary<String, int> m_customLkupInxDict = new Dictionary<string, int>();
      public Dictionary<String, int> m_customShortPktDict = new Dictionary<string, int>();
      public Dictionary<String, int> m_customLongPktDict = new Dictionary<string, int>();

      public int m_session = 1;
      public System.Windows.Forms.Timer m_statusTimer = new System.Windows.Forms.Timer();
      public ToolTip m_toolTip = new ToolTip();
      public PictureBox[] m_LPindicators = new PictureBox[10];
      public PictureBox[] m_HSindicators = new PictureBox[5];
      public Label[] m_indicatorLabels = new Label[5];
      public Control[][] m_statusGrid = new Control[16][];
      //trigger grid has headers
      public Control[][] m_triggerGrid = new Control[7][];
      TabPage TriggerPage = new TabPage();
      TabPage ReceivePage = new TabPage();

      /// <summary>
      /// Sets up the controls and turns on user painting and double buffering, then resets state
      /// with all three flags set. The reset comes after InitializeComponent, once the form's
      /// controls have been created.
      /// </summary>
      public DPhyDecoderHSCtlForm()
      {
         InitializeComponent();
         //huge performance improvement when setting these values
         this.SetStyle(ControlStyles.UserPaint |
                       ControlStyles.AllPaintingInWmPaint |
                       ControlStyles.OptimizedDoubleBuffer, true);
         // we should always have a COM port open and the control data updated
         ResetState(true, true, true);
      }

      /// <summary>
      /// Shows the custom packet dialog preloaded with the current strings. Only when the dialog
      /// reports a change are the arrays and strings copied back, followed by SetControlData and
      /// SendControlData, in that order, to apply them.
      /// </summary>
      public void ShowCustomCommandDlg()
      {
         CustomDlg dlg = new CustomDlg();
         //updates strings in the dialog
         dlg.m_customShortDataTypesString = m_customShortDataTypesString;
         dlg.m_customLongDataTypesString = m_customLongDataTypesString;
         dlg.m_customShortDCSCmdsString = m_customShortDCSCmdsString;
         dlg.m_customLongDCSCmdsString = m_customLongDCSCmdsString;
         dlg.ShowDialog(this);
         //since customize dialog was not closed with cancel then update the strings and send control data 
         if (dlg.m_changed == true)
         {
            m_customShortDataTypes = dlg.m_customShortDataTypes;
            m_customLongDataTypes = dlg.m_customLongDataTypes;
            m_customShortDCSCmds = dlg.m_customShortDCSCmds;
            m_customLongDCSCmds = dlg.m_customLongDCSCmds;
            m_customShortDataTypesString = dlg.m_customShortDataTypesString;
            m_customLongDataTypesString = dlg.m_customLongDataTypesString;
            m_customShortDCSCmdsString = dlg.m_customShortDCSCmdsString;
            m_customLongDCSCmdsString = dlg.m_customLongDCSCmdsString;
            SetControlData(true);
            SendControlData(true);
         }
      }

      /// <summary>
      /// Re-parses the stored custom strings without showing the dialog. If parsing fails, the
      /// previous arrays are kept, and the error text is shown only when verbose is true. The
      /// strings are never changed here.
      /// </summary>
      public void ParseCustomStrings(bool verbose)
      {
         CustomDlg dlg = new CustomDlg();
         //updates strings in the dialog
         dlg.m_customShortDataTypesString = m_customShortDataTypesString;
         dlg.m_customLongDataTypesString = m_customLongDataTypesString;
         dlg.m_customShortDCSCmdsString = m_customShortDCSCmdsString;
         dlg.m_customLongDCSCmdsString = m_customLongDCSCmdsString;
         if (dlg.ParseStrings() < 0)
         {
            if (verbose == true)
               MsgBox.OK(ERR.m_errorMsg);
         }
         else
         {
            m_customShortDataTypes = dlg.m_customShortDataTypes;
            m_customLongDataTypes = dlg.m_customLongDataTypes;
            m_customShortDCSCmds = dlg.m_customShortDCSCmds;
            m_customLongDCSCmds = dlg.m_customLongDCSCmds;
         }
      }

      public System.Windows.Forms.Timer m_captureTimer = new System.Windows.Forms.Timer();
      /// <summary>
      /// The capture buffer is included in settings transfers except when application settings are
      /// being written.
      /// </summary>
      public byte[] m_saveCaptureData = new byte[0];
      public byte[] m_captureData = new byte[0];
      public double m_captureBitRate = 100e6;
      public double m_captureMeasBitRate = 100e6;
      public string m_threadMsg = "";
      public string m_errMsg = "";
      public bool m_threadIdle = true;

      /// <summary>
      /// Reads or writes the settings through one call sequence, so the order of Xfer calls is the
      /// file layout. A field can only be added at the end under a new version check, or older
      /// files will be read out of alignment. On write, the UI values are first pulled into the
      /// fields with GetControlData.
      /// </summary>
      public int XferSettings(int version, SerialCfg cfg, bool write, bool appSettings)
      {
         if (write == true)
         {
            //the code below will programmatically set the UI components properly if it is in run or stop
            GetControlData();
         }
         cfg.Xfer<int>(ref G.m_standard);

         if (write == false)
         {
            // On read, the standard sets the flags: 1 means CSI and 0 means DSI. Any other value
            // clears both.
            G.m_isCSI = G.m_standard == 1 ? true : false;
            G.m_isDSI = G.m_standard == 0 ? true : false;
         }
         cfg.Xfer<int>(ref m_laneCnt);
         cfg.Xfer<double>(ref m_hsBitRate);
         cfg.Xfer<bool>(ref m_deltaMode);
         cfg.Xfer<double>(ref m_deltaTimeoutPeriod);
         cfg.Xfer<bool>(ref m_escapeMode);
         cfg.Xfer<List<String>>(ref m_filterSelected);
         cfg.Xfer<List<String>>(ref m_triggerSelected);
         cfg.Xfer<int>(ref m_trigType);
         cfg.Xfer<String[]>(ref m_triggerFieldNames);
         cfg.Xfer<int[]>(ref m_triggerOffIndexes);
         cfg.Xfer<String[]>(ref m_triggerMaskStrings);
         cfg.Xfer<int[]>(ref m_triggerOpIndexes);
         cfg.Xfer<String[]>(ref m_triggerValueStrings);
         cfg.Xfer<String>(ref m_trigEq);
         cfg.Xfer<String>(ref m_customShortDataTypesString);
         cfg.Xfer<String>(ref m_customLongDataTypesString);
         cfg.Xfer<String>(ref m_customShortDCSCmdsString);
         cfg.Xfer<String>(ref m_customLongDCSCmdsString);
         cfg.Xfer<bool>(ref m_autoHSFreq);
         cfg.Xfer<int>(ref m_clockAdjust);
         cfg.Xfer<int>(ref m_dataLaneMap);
         cfg.Xfer<int>(ref m_calStepPeriod);
         cfg.Xfer<double>(ref m_captureBitRate);
         // version 2
         if (version >= 2)
         {
            cfg.Xfer<bool>(ref m_disableSyncDet);
         }
         // version 3
         if (version >= 3)
         {
            cfg.Xfer<bool>(ref m_recvMode);
            cfg.Xfer<bool>(ref m_recvAutoLPDT);
            cfg.Xfer<String>(ref m_txMsgString);
            cfg.Xfer<int>(ref m_txRepl);
            cfg.Xfer<bool>(ref m_forceTermEnable);
            cfg.Xfer<int>(ref m_forceTermMask);
            cfg.Xfer<int>(ref m_forceTermSenseMask);
         }
         if (version >= 5)
         {
            cfg.Xfer<bool>(ref m_trigOutOnCaptureOnly);
         }
         if (version >= 6)
         {
            // version 6
            cfg.Xfer<double>(ref m_captureMeasBitRate);
         }

         //if we're just writing something out to disk throw away the caputure data
         if (write == true && appSettings == true)
         {
            //always save 0 in the capture byte[] (save space so you don't have to cal clear before saving)
            Byte[] zeroData = new Byte[0];
            cfg.Xfer<Byte[]>(ref zeroData);
         }
         else
            cfg.Xfer<byte[]>(ref m_captureData);

         // On read, the RPC values are always consumed to keep the stream aligned, but they are
         // applied only when loading application settings. A configuration file does not change
         // the RPC setup.
         if (write == true)
         {
            cfg.Xfer<bool>(ref m_RPCEnable);
            cfg.Xfer<int>(ref m_RPCPort);
         }
         else
         {
            bool RPCEnable = false;
            int RPCPort = 0;
            cfg.Xfer<bool>(ref RPCEnable);
            cfg.Xfer<int>(ref RPCPort);
            if (appSettings == true)
               SetRPCEnable(RPCEnable, RPCPort);
         }
         if (version >= 7)
         {
            cfg.Xfer<int>(ref m_traceTrigOff);
         }
         if (version >= 8)
         {
            cfg.Xfer<bool>(ref m_dsi2Scrambling);
         }
         if (version >= 9)
         {
            cfg.Xfer<bool>(ref m_csi2Scrambling);
            cfg.Xfer<bool>(ref m_enableVCX);
         }
         if (version >= 10)
         {
            cfg.Xfer<bool>(ref m_fwSupportsScrambling);
         }
         if (version >= 11)
         {
            cfg.Xfer<int>(ref m_hsRespSupport);
         }

         // After a read, the custom packet arrays are rebuilt from their strings, the control data
         // is regenerated, and then the long packet lookup is built. That lookup must come after
         // m_clockAdjust has been loaded.
         if (write == false)
         {
            //the cfg file may not have loaded correct custom packets so reparse the strings
            ParseCustomStrings(true);
            //rebuilds mask string built from cfg file
            SetControlData(true);
            //this can only be build after the m_clockAdjust gets set
            BuildLongPktLkup();
         }

         // Always returns 0. Failures in the post-read steps are not reported through this value.
         return 0;
      }
   }
}
