/*
 * Arms a hardware trace capture through decoder registers, polls its progress on a 10 ms UI timer,
 * and then copies the captured ring region of DDR memory into a byte array on a worker thread. A
 * start call writes the addresses and arms the hardware. Each tick reads status and, once the
 * trace is done or a trigger is forced, CaptureStop clears the arm bit and UploadStart launches
 * UploadThread. Later ticks poll the thread until UploadStop ends the run. The UI thread and the
 * upload thread share the m_capturing/m_uploading/m_triggered flags, the percentages and
 * m_captureData, and all register access is serialised by lock(m_comm). NotifyState codes are 1
 * for triggered, 2 for upload started, 0 for success and negative for errors. A second class holds
 * per-lane and QUAD delay calibration values and derives tick/picosecond conversions and clock set
 * points from them.
 */
using System;
using System.Threading;
using System.Windows.Forms;
using System.Drawing.Drawing2D;
using CyUSB;
using BelriTia;

namespace DPhyDecoderHS
{
	public partial class DPhyDecoderHSCtlForm : Form
	{
		//--------------------------------------------------------
		//	User API interface
		//
		public int UserCaptureStart(int startDDRAddr, int endDDRAddr, int prefillByteCnt, bool allowTrigBeforePrefill, 
								NotifyStatusCallBack notifyStatus, BelriTia.Util.CallbackIRetI notifyState)
		{
			// Only the flags are checked, so a second start is refused while either phase runs,
			// whatever the hardware is doing.
			if( m_capturing || m_uploading )
				return ERR.RErr(-1, "Error: capture already in progress");

			// On failure the callbacks are not replaced and the timer is not started, so the
			// caller gets the error code and no notifications.
			int retVal = CaptureStart(startDDRAddr, endDDRAddr, prefillByteCnt, allowTrigBeforePrefill);
			if( retVal < 0 )
				return ERR.RErr(-1, string.Format("Error {0} initializing probe for capture", retVal));

			m_notifyStatus		= notifyStatus;
			m_notifyState		= notifyState;
			// The bit rates are snapshotted here so that UserGetCaptureBuffer reports the rates of
			// this capture even if the live values change later.
			m_captureBitRate	= m_hsBitRate;
			m_captureMeasBitRate= m_measHSBitRate;
			m_fwSupportsScrambling	= FwSupportsScrambling();
			// The handler is removed first, so the timer keeps a single Tick handler over captures.
			m_captureTimer.Tick -= new EventHandler(CaptureTimerTick);
			m_captureTimer.Tick += new EventHandler(CaptureTimerTick);
			// Each tick stops the timer and restarts it only after its work, so ticks never
			// overlap even when a register read takes longer than 10 ms.
			m_captureTimer.Interval = 10;
			m_captureTimer.Start();
			return 0;
		}


		public void UserEnableStatusUpdate(bool enable)
		{
		}

		/// <summary>
		/// Keeps byteLen bytes starting at startByteOff, for example 100 and 50 keep bytes
		/// 100..149. The trigger offset is reset to 0, not shifted, and a byteLen of 0 leaves an
		/// empty array.
		/// </summary>
		public void UserTruncateCaptureBuffer(int startByteOff, int byteLen)
		{
			byte[] newBuf = new byte[byteLen];
			if( byteLen > 0 )
				System.Array.Copy(m_captureData, startByteOff, newBuf, 0, byteLen);
			m_captureData = newBuf;
			m_traceTrigOff = 0;
		}

		/// <summary>
		/// The out values are filled even while busy, but the buffer is withheld as null until both
		/// capture and upload have ended, because UploadThread replaces and fills it.
		/// </summary>
		public byte[] UserGetCaptureBuffer(ref int trigOff, ref double captBitRate, ref double captMeasBitRate)	
		{
			trigOff			= m_traceTrigOff;
			captBitRate		= m_captureBitRate;
			captMeasBitRate = m_captureMeasBitRate;
			if( m_capturing || m_uploading )
				return null;
			return m_captureData;
		}

		/// <summary>
		/// pctComplete is the capture percentage while capturing; otherwise it is the upload
		/// percentage, which keeps its last value after an upload ends.
		/// </summary>
		public void UserGetCaptureStatus(ref bool captureOngoing, ref bool uploadOngoing, 
										ref bool triggered, ref int pctComplete)	
		{
			captureOngoing	= m_capturing;
			uploadOngoing	= m_uploading;
			triggered		= m_triggered;
			if( captureOngoing )
				pctComplete	= m_capturePct;
			else
				pctComplete	= m_uploadPct;
		}

		/// <summary>
		/// Returns 0 without action when no capture is running. Otherwise it sets bit 256 of
		/// register 30 to force the trigger and, if asked, waits up to timeout milliseconds for
		/// trace done before starting the upload.
		/// </summary>
		public int UserCaptureForceTrigger(bool startUpload, int timeout)
		{
			if( !m_capturing )
				return 0;

			try
			{
				// Stop the capture timer, so there is nothing in our queue that might cause this thread
				// to block trying to acquire critical sections.  So, we shouldn't be holding any critical
				// sections locked while we make calls to sleep or get the UX thread to update status.
				m_captureTimer.Stop();

				// The lock serialises this register write with the status reads and with the DDR
				// reads done by UploadThread.
				lock(m_comm)
				{
					int retVal = m_comm.OrReg(30, 256);
					if( retVal < 0 )
					{
						// The error code reaches NotifyState as a terminal state, which stops the
						// timer and frees the capture buffer.
						CaptureStop("Error forcing capture trigger in decoder hardware.", false, retVal);					
						return retVal;
					}
				}

				// No need to poll handshake signal.  Generate a state notification, then exit loop.
				m_triggered = true;
				// m_triggered is set first, so the tick handler will not raise a second state-1
				// notification for the same capture.
				NotifyState(1);		// generate capture triggered state.

				// Do upload phase.
				if( startUpload )
				{
					NotifyStatus("Waiting for capture buffer to fill...", "");
					DateTime startTime = DateTime.Now;
					while(true)
					{
						// The loop polls every 20 ms and also exits on timeout, in which case the
						// upload still starts with whatever range the hardware reports.
						if( (DateTime.Now-startTime).TotalMilliseconds > timeout || CaptureGetStatusIsTraceDone() )
							break;
						Util.Sleep(20);
					}
					CaptureStop("Capture stopped.  Starting upload...", true, 0);
				}
			}
			finally
			{
				// Restarted even on the error path; a tick that finds neither flag set returns
				// without restarting, so the timer then stops itself.
				m_captureTimer.Start();
			}
			return 0;
		}

		/// <summary>
		/// Code -114 is nonzero, so the resulting NotifyState also deallocates the capture buffer.
		/// </summary>
		public int UserCaptureAbort()
		{
			int retVal = 0;
			if( m_capturing )
				retVal = CaptureStop(string.Format("Capture aborted."), false, -114);
			else if( m_uploading )
				retVal = UploadStop(string.Format("Upload aborted."), -114);
			return retVal;
		}

		public void UserDeallocCaptureBuffer()
		{
			// An empty array rather than null, so later reads return a zero-length buffer.
			m_captureData	= new byte[0];
			m_traceTrigOff	= 0;
		}

		//--------------------------------------------------------
		//	Capture/Upload state machine 
		//
		public delegate int NotifyStatusCallBack(string arg1, string arg2);
		public delegate void StandardChangedHandler();
		public delegate int UICmdDelegate(int cmd, byte[] args, out byte[] resp);

		private void NotifyStatus(string s, string runStatus)
		{
			if( m_notifyStatus != null )
				m_notifyStatus(s, runStatus);
		}
		/// <summary>
		/// rc &lt;= 0 is terminal: it stops polling and re-enables status updates, and any nonzero
		/// terminal code also drops the buffer. Positive codes (1 triggered, 2 upload started) are
		/// only forwarded.
		/// </summary>
		private void NotifyState(int rc)
		{
			if( rc <= 0 )
			{
				m_captureTimer.Stop();
				m_enableStatusUpdate		= true;
				if( rc != 0 )
					UserDeallocCaptureBuffer();
			}

			if( m_notifyState != null )
				m_notifyState(rc);
		}

		/// <summary>
		/// Advances the capture/upload state machine by one step per tick, reading hardware during
		/// capture and thread status during upload.
		/// </summary>
		private void CaptureTimerTick(Object o, EventArgs e)	// runs on UX thread
		{
			int		traceAddr				= 0;
			int		traceCnt				= 0;
			int		triggerAddr				= 0;
			bool	trig					= false;
			bool	dataErr					= false;
			bool	reqErr					= false;
			bool	traceDone				= false;
			bool	captWrap				= false;

			// Stop the next timer event until this one finishes (keep UI responsive)
			m_captureTimer.Stop();

			// Determine capture status as needed
			if( m_capturing )
			{
				// m_capturePct is passed by ref, so the percentage shown below is refreshed by
				// this read.
				int retVal = CaptureGetStatus(ref traceAddr, ref traceCnt, ref triggerAddr, 
											ref trig, ref traceDone, ref captWrap, ref dataErr, ref reqErr, 
											ref m_capturePct);
				if( retVal < 0 )
				{
					CaptureStop(string.Format("Error {0} getting capture status... capture aborted", retVal), false, -114);
					return;
				}
				// Status bits 0x02 and 0x04 from register 163 both end the capture without upload.
				if( dataErr || reqErr )
				{
					CaptureStop(string.Format("Fifo overflow error during capture... capture aborted"), false, -114);
					return;
				}

				// traceDone is tested before trig, so a capture that triggers and finishes between
				// two ticks goes straight to upload without a state-1 notification.
				if( traceDone )
				{
					// Capture buffer filled.  Upload and done.
					CaptureStop(string.Format("Capture complete."), true, 0);
				}
				else if( trig )
				{
					// Continue capture...
					if( !m_triggered )
					{
						NotifyState(1);			// generate capture triggered state.
						m_triggered		= true;
					}
					NotifyStatus(string.Format("Capture triggered... completing trace capture ({0}%)", m_capturePct), "Capt " + m_capturePct + "%");
				}
				else
				{
					NotifyStatus(string.Format("Waiting for trigger..."), "Waiting");
				}
			}
			else if( m_uploading )
			{
				// 1 means the thread is still running; any other value is the thread's result.
				int retVal = ThreadGetStatus();
				if( retVal == 1 )
				{
					NotifyStatus(string.Format("Uploading... ({0}% complete)", m_uploadPct), "Upld " + m_uploadPct + "%");
				}
				else if( retVal == 0 )
				{
					// The read refreshes m_capturePct after upload; its return value and other
					// outputs are discarded.
					CaptureGetStatus(ref traceAddr, ref traceCnt, ref triggerAddr, 
								ref trig, ref traceDone, ref captWrap, ref dataErr, ref reqErr, 
								ref m_capturePct);
					UploadStop(string.Format("Upload complete."), 0);
				}
				else if( retVal == -198 )
				{
					UploadStop(string.Format("Upload error: out of memory."), retVal);
					BelriTia.MsgBox.OK("Error: out of memory... aborting upload.  It may help to close applications to free up additional memory.  Large acquisitions may require a 64-bit machine with at least 4 GB of memory.  Otherwise, please reduce the acquisition buffer size in the Options tab.");
				}
				else
					UploadStop(string.Format("Upload error {0}", retVal), retVal);
			}
			else
				return;

			// Restart timer for next tick
			m_captureTimer.Start();
		}

		/// <summary>
		/// A read error leaves traceDone at its initial false, so callers treat it as not done yet.
		/// </summary>
		private bool CaptureGetStatusIsTraceDone()
		{
			int		traceAddr				= 0;
			int		traceCnt				= 0;
			int		triggerAddr				= 0;
			bool	trig					= false;
			bool	dataErr					= false;
			bool	reqErr					= false;
			bool	traceDone				= false;
			bool	captWrap				= false;
			int		pctComplete				= 0;
			CaptureGetStatus(ref traceAddr, ref traceCnt, ref triggerAddr, 
								ref trig, ref traceDone, ref captWrap, ref dataErr, ref reqErr, 
								ref pctComplete);
			return traceDone;
		}

		/// <summary>
		/// Performs a full status read and returns only its error code.
		/// </summary>
		private int CaptureGetStatus()
		{
			int		traceAddr				= 0;
			int		traceCnt				= 0;
			int		triggerAddr				= 0;
			bool	trig					= false;
			bool	dataErr					= false;
			bool	reqErr					= false;
			bool	traceDone				= false;
			bool	captWrap				= false;
			int		pctComplete				= 0;
			int		retVal = CaptureGetStatus(ref traceAddr, ref traceCnt, ref triggerAddr, 
								ref trig, ref traceDone, ref captWrap, ref dataErr, ref reqErr, 
								ref pctComplete);
			return retVal;
		}

		/// <summary>
		/// Each of the three addresses is read by setting a select bit in register 30, reading
		/// register 140, then clearing the bit. The finally clears all three select bits even after
		/// an early error return.
		/// </summary>
		private int CaptureGetStatus(ref int		traceAddr, 
									ref int		traceCnt, 
									ref int		triggerAddr,
									ref bool	trig, 
									ref bool	traceDone, 
									ref bool	captWrap, 
									ref bool	dataErr,
									ref bool	reqErr,
									ref int		pctComplete)
		{
			int retVal;
			int		regVal					= 0;

			lock(m_comm)
			{
				try
				{
					// Get trace start address
					retVal = m_comm.OrReg(30, 64);
					if( retVal < 0 )
						return retVal;
					retVal = m_comm.GetReg(140, ref traceAddr);
					if( retVal < 0 )
						return retVal;
					retVal = m_comm.AndNotReg(30, 64);	// Strobe lo->hi->lo
					if( retVal < 0 )
						return retVal;

					// Get trace count
					retVal = m_comm.OrReg(30, 128);
					if( retVal < 0 )
						return retVal;
					retVal = m_comm.GetReg(140, ref traceCnt);
					if( retVal < 0 )
						return retVal;
					retVal = m_comm.AndNotReg(30, 128);
					if( retVal < 0 )
						return retVal;
			
					// Get trigger location
					retVal = m_comm.OrReg(30, 512);
					if( retVal < 0 )
						return retVal;
					retVal = m_comm.GetReg(140, ref triggerAddr);
					if( retVal < 0 )
						return retVal;
					retVal = m_comm.AndNotReg(30, 512);		// Strobe lo->hi->lo
					if( retVal < 0 )
						return retVal;

					// Get Finished state
					retVal = m_comm.GetReg(163, ref regVal);
					if( retVal < 0 )
						return retVal;
					trig			= (regVal & 0x01)	!= 0; 
					dataErr			= (regVal & 0x02)	!= 0; 
					reqErr			= (regVal & 0x04)	!= 0; 
					traceDone		= (regVal & 0x08)	!= 0; 
					captWrap		= (regVal & 0x20)	!= 0; 

					// Uses the stored aligned range, not the 0x40-reduced end written to hardware.
					// For example, a 0x100000-byte range with traceCnt 0x40000 gives 25; an empty
					// range gives 0.
					int captCnt		= m_endDDRAddr - m_startDDRAddr;

					pctComplete		= 0;
					if( captCnt > 0 )
						pctComplete = (int)((100.0*traceCnt) / captCnt);
					return 0;
				}
				finally
				{
					m_comm.AndNotReg(30, 64 + 128 + 512);	// Make sure these aren't set anymore...
				}
			}
		}
		
		private int CaptureStart(int startDDRAddr, int endDDRAddr, int prefillByteCnt, bool allowTrigBeforePrefill)
		{
			// Clearing the low 6 bits rounds down to a multiple of 64, for example 0x12345 becomes
			// 0x12340. A prefill under 64 rounds to 0 and is then raised to 64.
			startDDRAddr			= startDDRAddr	& ~0x3F;		// 64-byte alignment
			endDDRAddr				= endDDRAddr	& ~0x3F;		// 64-byte alignment
			prefillByteCnt			= prefillByteCnt& ~0x3F;
			if( prefillByteCnt == 0 )
				prefillByteCnt		= 64;

			m_capturePct			= 0;

			m_startDDRAddr			= startDDRAddr;
			m_endDDRAddr			= endDDRAddr;
			// These stored values are the ones UploadThread uses for ring wrap-around and
			// CaptureGetStatus uses for the percentage.
			m_prefillByteCnt		= prefillByteCnt;
		
			// Only the end address sent to hardware is reduced by 64 bytes; m_endDDRAddr keeps the
			// aligned value.
			endDDRAddr				-= 0x40;				// Adjust ending addr because of 512-bit fifo in ddr controller

			int retVal;
			lock(m_comm)
			{
				// Clear control register
				retVal = m_comm.SetReg(30, 0);
				if( retVal < 0 )
					return retVal;

				// Set start, end and prefill count
				retVal= m_comm.SetReg(40, startDDRAddr);
				if( retVal < 0 )
					return retVal;
				retVal= m_comm.ToggleReg(30, 8);
				if( retVal < 0 )
					return retVal;
				retVal= m_comm.SetReg(40, endDDRAddr);
				if( retVal < 0 )
					return retVal;
				retVal = m_comm.ToggleReg(30, 16);
				if( retVal < 0 )
					return retVal;
				retVal= m_comm.SetReg(40, prefillByteCnt);
				if( retVal < 0 )
					return retVal;
				retVal = m_comm.ToggleReg(30, 32);
				if( retVal < 0 )
					return retVal;

				// Configure trigger before prefill
				retVal = m_comm.SetOrClearRegField(30, 4096, allowTrigBeforePrefill);

				// Reset the capture clock circuit
				m_comm.AndNotReg(31, 1);
			
				// Arm for capture
				retVal = m_comm.ToggleReg(30, 4);
				if( retVal < 0 )
					return retVal;
				retVal = m_comm.OrReg(30, 2);
				if( retVal < 0 )
					return retVal;
			}

			// The flags are set only after every checked register write succeeds; an early return
			// leaves m_capturing false.
			m_capturing				= true;
			m_triggered				= false;
			return 0;			// success
		}

		/// <summary>
		/// m_capturing is cleared before the hardware is touched so the next tick stops polling
		/// capture status. If clearing arm bit 2 fails, the error is reported as a terminal state
		/// and no upload starts.
		/// </summary>
		private int CaptureStop(string notifyMsg, bool uploadStart, int notifyCompleteCode)
		{
			NotifyStatus(notifyMsg, "");
			m_capturing = false;
			lock(m_comm)
			{
				int retVal = m_comm.AndNotReg(30, 2);
				if( retVal < 0 )
				{
					m_captureTimer.Stop();
					NotifyStatus(string.Format("Error {0} stopping capture in decoder.", retVal), "");
					NotifyState(retVal);
					return retVal;
				}
			}
			if( uploadStart )
				UploadStart();
			else
				NotifyState(notifyCompleteCode);
			return 0;
		}
	
		/// <summary>
		/// Repeated calls during an upload do nothing. Each upload gets a new ThreadIF and runs
		/// UploadThread asynchronously after the state-2 notification.
		/// </summary>
		private int UploadStart()
		{
			if( m_uploading )
				return 0;

			m_uploading = true;
			m_abort		= false;
			m_uploadPct	= 0;
			NotifyState(2);

			m_threadIF = new BelriTia.ThreadIF();
			m_threadIF.AsyncRunFunc(new BelriTia.ThreadIF.ThreadFunc(UploadThread), "UploadThread", null);
			return 0;
		}

		/// <summary>
		/// Clears m_uploading and, if the thread is still running, asks it to abort. NotifyState in
		/// the finally runs even when the abort times out and -1 is returned.
		/// </summary>
		private int UploadStop(string notifyMsg, int notifyCompleteCode)
		{
			try
			{
				m_captureTimer.Stop();
				if( m_uploading )
				{
					m_uploading		= false;
					if( ThreadGetStatus() == 1 )
					{
						if( !ThreadAbort("Upload") )
							return -1;
					}
				}
				NotifyStatus(notifyMsg, "");
			}
			finally
			{
				NotifyState(notifyCompleteCode);
			}
			return 0;
		}

		/// <summary>
		/// m_abort is checked by UploadThread's loop and handed to ReadDDR by ref. The wait is up
		/// to 100 polls of about 1 ms each, pumping UI messages between polls, and returns false if
		/// the thread is still running.
		/// </summary>
		private bool ThreadAbort(string threadName)
		{
			m_abort		= true;
			for(int i = 0; i < 100; i++)
			{
				if( ThreadGetStatus() != 1 )
				{
					if( i != 0 )
						NotifyStatus(string.Format("{0} thread exited.", threadName), "");
					return true;	// success..	
				}
				if( i == 0 )
					NotifyStatus(string.Format("Waiting for {0} thread to exit...", threadName), "");
				Util.Sleep(1);
				Application.DoEvents();
			}

			NotifyStatus(string.Format("Timeout waiting for upload thread to finish", threadName), "");
			return false;
		}

		/// <summary>
		/// Wait(0) does not block; it only tests whether the thread has finished.
		/// </summary>
		private int ThreadGetStatus()
		{
			if( !m_threadIF.Wait(0) )
				return 1;	// Still running!
			return m_threadIF.m_threadResult;
		}

		/// <summary>
		/// Holds a name, byte offset and mask, plus an optional value that stays 0 with the
		/// three-argument constructor.
		/// </summary>
		public class Off
		{
			public string			name	= "";
			public int				byteOff;
			public int				mask;
			public int				val;
			public Off(string n, int o, int m)
			{
				name					= n;
				byteOff					= o;
				mask					= m;
			}
			public Off(string n, int o, int m, int v)
			{
				name					= n;
				byteOff					= o;
				mask					= m;
				val						= v;
			}

		}

		/// <summary>
		/// Runs on the worker thread. It reads the final write pointer, count and trigger address,
		/// works out where the oldest wanted byte lies in the DDR ring, allocates m_captureData,
		/// then reads it in chunks. Returns 0 on success or abort and a negative code on failure.
		/// </summary>
		public int UploadThread(object arg, ref object result)
		{
			int pageSize			= 1024*1024;
			int startAddr			= 0;

			int dataPtr				= 0;
			int bytesToGo			= 0;
			int bytesToUpload		= 0;
			int retVal				= 0;
			int trigAddr			= 0;

			int						regVal	= 0;

			bool	trig					= false;
			bool	dataErr					= false;
			bool	reqErr					= false;
			bool	traceDone				= false;
			bool	captWrap				= false;

			try
			{
				m_uploadState			= 1;			// still running

				// Compute start address, # bytes to upload
				retVal	= CaptureGetStatus(ref startAddr, ref bytesToGo, ref trigAddr,
											ref trig, ref traceDone, ref captWrap, ref dataErr, ref reqErr,
											ref regVal);
				if( retVal < 0 )
					return retVal;									// error

				lock(m_comm)
				{
					uint cnt			= 0;
					m_comm.GetReg(151, ref cnt);
					m_trigOutTime		= cnt;
				}

				// So now, startAddr is the startaddr of the trace (load it up before enabling capture)
				// bytesToGo is the trace capture count
				// trigAddr is the trigger offset (at the time trigger occurred)
				
				// Now we need to clip registers to 512-bit boundary amounts for upload purposes
				bytesToGo				= bytesToGo		& ~0x3F;
				trigAddr				= trigAddr		& ~0x3F;
				startAddr				= startAddr		& ~0x3F;

				// Triggered and wrapped: the start is the write pointer minus the count, wrapped
				// back into the region. For example, region 0..0x1000, write pointer 0x300 and
				// count 0x800 give -0x500 + 0x1000 = 0xB00.
				if( trig )
				{
					if( !captWrap )
						dataPtr			= m_startDDRAddr;		// Start of upload should be same as start of capture
					else
					{
						dataPtr			= startAddr - bytesToGo;
						if( dataPtr < m_startDDRAddr )
							dataPtr		+= m_endDDRAddr-m_startDDRAddr;
					}

					// Compute upload destination:
					int endAddr			= startAddr;
					// If the trigger address lies in the part of the ring outside the span from
					// dataPtr to the write pointer, the start moves back to the trigger. This
					// happens when trigAddr is below dataPtr for an unwrapped span, or between the
					// write pointer and dataPtr for a wrapped one.
					if( dataPtr < endAddr )
					{
						if( trigAddr < dataPtr )
							dataPtr		= trigAddr;				// trigger occured within prefill portion
					}
					else
					{
						if( trigAddr < dataPtr && trigAddr >= endAddr)
							dataPtr		= trigAddr;				// trigger occured within prefill portion
					}
				}
				else
				{
					// Untriggered and wrapped: the oldest data is taken to begin one 64-byte block
					// past the write pointer.
					if( !captWrap )
						dataPtr		= m_startDDRAddr;
					else
						dataPtr		= startAddr+0x40;
				}
				
				// Recompute bytesToGo:
				if( dataPtr <= startAddr )
					bytesToGo		= startAddr - dataPtr;
				else
					bytesToGo		= m_endDDRAddr-dataPtr + (startAddr-m_startDDRAddr);

				// Compute trigger location within uploaded data (if we saw it)
				if( trigAddr >= dataPtr )
					m_traceTrigOff	= trigAddr - dataPtr;
				else
					m_traceTrigOff	= m_endDDRAddr-dataPtr + (trigAddr-m_startDDRAddr);

				// Allocate buffer
				bytesToUpload		= bytesToGo;
				int srcAddr			= dataPtr;
				int srcCnt			= bytesToGo;
				int dBytePtr		= 0;
				// The old buffer is released and a collection forced before allocating, so both
				// arrays need not fit in memory at once. An allocation failure returns -198.
				m_captureData		= null;
				System.GC.Collect();
				try
				{
					m_captureData	= new byte[srcCnt];
				}
				catch(System.Exception)
				{
					retVal			= -198;
					return retVal;
				}


				// Each chunk is the smallest of 1 MiB, the bytes left and the bytes before the
				// region end. With the end at 0x1000, srcAddr 0xB00 and 0x800 left, it reads
				// 0x500, wraps to the region start, then reads 0x300.
				while( srcCnt > 0 && !m_abort )
				{
					int n			= pageSize;
					if( n > srcCnt )
						n			= srcCnt;

					if( srcAddr + n > m_endDDRAddr )
						n			= m_endDDRAddr-srcAddr;

					lock(m_comm)
					{
						// The lock is taken per chunk, so UI-thread status reads can run between
						// chunks.
						retVal		= m_comm.ReadDDR(0, srcAddr, n, m_captureData, dBytePtr, ref m_abort);
						if( retVal < 0 )
							return retVal;
					}

					srcAddr			+= n;
					if( srcAddr >= m_endDDRAddr )
						srcAddr		= m_startDDRAddr + (srcAddr-m_endDDRAddr);
					dBytePtr		+= n;
					srcCnt			-= n;
					m_uploadPct		= (int)((100.0*dBytePtr)/bytesToUpload);		// upload percentage

					Application.DoEvents();
				}
			}
			finally
			{
				// Records the last retVal, so early error returns leave their code here and a
				// completed loop leaves ReadDDR's last result.
				m_uploadState			= retVal;
			}

			return 0;
		}
	}

	/// <summary>
	/// Holds delay limits in ps and set points in ticks for four lanes (indices 0..3) and the QUAD
	/// clock (index 4). DeriveCalDelays turns these into the calibrated values that the tick/ps
	/// conversion and set-point methods read, so it must be re-run after the inputs change.
	/// </summary>
	public class DPhyDecoderHSEEPROMData
	{
		public int version = 2;

		public int[]		minDlyInPs = new int[5];	// 0..3 is lane, 4 is QUAD
		public int[]		maxDlyInPs = new int[5];
		
		public int[]		recvDlySetPoint = new int[5];
		public int			recvClkZeroPoint;
		public int[]		sniffDlySetPoint = new int[5];
		public int			sniffClkZeroPoint;
		public int			inputToRefSkewInPs;
		public int			recvQuadClkDlyTgtInPs;
		public int			sniffQuadClkDlyTgtInPs;

		/// <summary>
		/// Filled by DeriveCalDelays as the raw limit minus inputToRefSkewInPs, for example 9050 -
		/// 3200 = 5850 for the default QUAD minimum.
		/// </summary>
		public int[]		calMinDlyInPs = new int[5];	// 0..3 is lane, 4 is QUAD
		public int[]		calMaxDlyInPs = new int[5];
		private int[]		calRecvDlyInPs = new int[5];
		private int[]		calSniffDlyInPs = new int[5];
		
		private int[]		recvDemuxSetupInPs = new int[4];
		private int[]		sniffDemuxSetupInPs = new int[4];
		/// <summary>
		/// Ps per delay tick, spread over 1023 steps between the minimum and maximum; the default
		/// QUAD value is 8950/1023 ≈ 8.749.
		/// </summary>
		public double[]		psPerDlyTick = new double[5];

		public DPhyDecoderHSEEPROMData()
		{
			Default();
		}

		public void Default()
		{
			minDlyInPs[4]			= 9050;
			maxDlyInPs[4]			= 18000;
			recvDlySetPoint[4]		= 660;
			sniffDlySetPoint[4]		= 660;
			inputToRefSkewInPs		= 3200;

			for(int i = 0; i < 4; i++)
			{
				minDlyInPs[i]		= 7500;
				maxDlyInPs[i]		= 12500;
				recvDlySetPoint[i]	= 0;
				sniffDlySetPoint[i]	= 0;
			}
			DeriveCalDelays();
		}

		/// <summary>
		/// Returns -311 at the first out-of-range value. Only lane set points are checked, not QUAD
		/// set points or the skew.
		/// </summary>
		public int CheckValid()
		{
			if( minDlyInPs[4] < 5000 || minDlyInPs[4] > 30000 )
				return -311;
			if( maxDlyInPs[4] < 8000 || maxDlyInPs[4] > 30000 )
				return -311;
			for(int i = 0; i < 4; i++)
			{
				if( minDlyInPs[i] < 5000  || minDlyInPs[i] > 10000)
					return -311;
				if( maxDlyInPs[i] < 8000  || maxDlyInPs[i] > 15000)
					return -311;
				if( recvDlySetPoint[i] < 0  || recvDlySetPoint[i] > 1000)
					return -311;
				if( sniffDlySetPoint[i] < 0  || sniffDlySetPoint[i] > 1000)
					return -311;
			}
			return 0;
		}

		public void DeriveCalDelays()
		{
			int		clkInTicks, clkInPs, clkQuadInTicks;
			for(int i = 0; i < 5; i++)
			{
				calMinDlyInPs[i]	= minDlyInPs[i]-inputToRefSkewInPs;
				calMaxDlyInPs[i]	= maxDlyInPs[i]-inputToRefSkewInPs;
			}

			for(int i = 0; i < 5; i++)
			{
				psPerDlyTick[i]		= (maxDlyInPs[i]-minDlyInPs[i])/1023.0;
			}

			// clkInPs is 2500 for version 1 and 250 otherwise. clkInMHz is 1e6/clkInPs, giving 400
			// or 4000.
			clkInPs					= version == 1 ? 2500 : 250;
			int clkInMHz			= 1000*1000/clkInPs;

			// clkInPs is passed where a bit rate is expected. With defaults and 250, 1e6/250 =
			// 4000 ps gives 914 ticks for the full clock and 228 for the quad value, so
			// recvClkZeroPoint = 660 - 228 = 432.
			clkInTicks				= ClkPerInTicks(clkInPs);
			clkQuadInTicks			= ClkQuadPerInTicks(clkInPs);
			
			recvClkZeroPoint		= recvDlySetPoint[4] - clkQuadInTicks;
			if( recvClkZeroPoint < 0 )
				recvClkZeroPoint	+= clkInTicks;

			sniffClkZeroPoint		= sniffDlySetPoint[4] - clkQuadInTicks;
			if( sniffClkZeroPoint < 0 )
				sniffClkZeroPoint	+= clkInTicks;

			for(int i = 0; i < 5; i++)
			{
				calRecvDlyInPs[i]	= (int)(recvDlySetPoint[i]*psPerDlyTick[i] + calMinDlyInPs[i] + 0.5);
				calSniffDlyInPs[i]	= (int)(sniffDlySetPoint[i]*psPerDlyTick[i] + calMinDlyInPs[i] + 0.5);
			}

			// Compute lane vs. QUAD demux setups
			for(int i = 0; i < 4; i++)
			{
				// Starts from the QUAD-minus-lane delay plus half of clkInMHz and steps down by
				// clkInMHz until the value is at most 0. With defaults, 11624 - 4300 + 2000 = 9324
				// steps down to -2676.
				recvDemuxSetupInPs[i]	= calRecvDlyInPs[4] - calRecvDlyInPs[i] + clkInMHz/2;
				while( recvDemuxSetupInPs[i] > 0 )
					recvDemuxSetupInPs[i]	-= clkInMHz;

				sniffDemuxSetupInPs[i]	= calSniffDlyInPs[4] - calSniffDlyInPs[i] + clkInMHz/2;
				while( sniffDemuxSetupInPs[i] > 0 )
					sniffDemuxSetupInPs[i]	-= clkInMHz;
			}
			
			int[]		recvLanePosInPs = new int[4];
			int[]		sniffLanePosInPs = new int[4];
			for(int i = 0; i < 4; i++)
			{
				// With defaults, -2676 + 4300 - 5850 = -4226; only lane 0's result becomes the
				// QUAD clock target.
				recvLanePosInPs[i]	= recvDemuxSetupInPs[i] + calRecvDlyInPs[i] - calMinDlyInPs[4];
				sniffLanePosInPs[i]	= sniffDemuxSetupInPs[i] + calSniffDlyInPs[i] - calMinDlyInPs[4];
			}

			recvQuadClkDlyTgtInPs	= recvLanePosInPs[0];
			sniffQuadClkDlyTgtInPs	= sniffLanePosInPs[0];
		}

		/// <summary>
		/// Returns the ticks in twice one period of the given rate; at 1000 Mbps that is 2000 /
		/// 8.749 ≈ 228.
		/// </summary>
		public int ClkPerInTicks(double bitRateInMbps)
		{
			double		refClkInPs	= (1000.0*1000.0)/bitRateInMbps;
			return (int)(2*refClkInPs/psPerDlyTick[4]);
		}

		/// <summary>
		/// Returns the ticks in half a period; at 1000 Mbps that is 500 / 8.749 ≈ 57.
		/// </summary>
		public int ClkQuadPerInTicks(double bitRateInMbps)
		{
			return (int)(1000.0*1000.0/bitRateInMbps/2.0/psPerDlyTick[4]);
		}

		/// <summary>
		/// Measures from the mode's zero point; for example, 500 ticks in receive mode with
		/// defaults give (500 - 432) × 8.749 ≈ 594 ps.
		/// </summary>
		public int ClkTicksToCalTimeInPs(int clkTicks, bool sniffMode)
		{	
			int			clkZero			= sniffMode ? sniffClkZeroPoint : recvClkZeroPoint;
			int			calTicks		= clkTicks - clkZero;
			return (int)(psPerDlyTick[4]*calTicks);
		}

		/// <summary>
		/// Version 1 adds half a period's worth of ticks to the zero point. Otherwise the target
		/// delay is raised by whole periods until it reaches 500 ps and then converted to ticks;
		/// -4226 at 1000 Mbps becomes 774 ps, which is 88 ticks. The result is capped at 1023.
		/// </summary>
		public int QuadClkSetPoint(bool recvMode, double hsBitRate)
		{
			double			clkTicks		= psPerDlyTick[4];
			double			periodInPs		= 1000*1000/hsBitRate;
			double			clkQuadTicks	= periodInPs/clkTicks;
			int				setPoint		= 0;
			if( version == 1 )
				setPoint					= (int)((recvMode ? recvClkZeroPoint : sniffClkZeroPoint) + clkQuadTicks/2.0);
			else
			{
				int			tgtDlyInPs	= recvMode ? recvQuadClkDlyTgtInPs : sniffQuadClkDlyTgtInPs;
				while(tgtDlyInPs < 500)
					tgtDlyInPs	+= (int)periodInPs;
				setPoint = (int)(tgtDlyInPs/clkTicks);
			}
			if( setPoint > 1023 )
				setPoint = 1023;
			return setPoint;
		}
	}
}
