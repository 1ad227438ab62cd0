using System.Linq;

/// <summary>
/// App dependent constants related to the PGA firmware
/// </summary>
public class FPGA
{
    // global...
    
    public const double MAIN_CLK_FREQ = 200.0e6;     // in Hz, main clk freq in FPGA
    /// <summary>
    /// 1 / 200e6 = 5e-9 s, so one clock count is 5 ns.
    /// </summary>
    public const double MAIN_CLK_PERIOD = (1.0 / MAIN_CLK_FREQ);
    /// <summary>
    /// One clock period spans 50 steps of this resolution (5e-9 / 1e-10).
    /// </summary>
    public const double TIME_RESOLUTION = 1e-10;     // in sec., MAIN_CLK_PERIOD is 5n
    /// <summary>
    /// At 3e9 bits/s one bit lasts about 0.333 ns, roughly 3.3 resolution steps.
    /// </summary>
    public const double MAX_DELAY_USE_BIT_RATE = 3e9;// in bits/sec., determines max time in simulation                                                     
    /// <summary>
    /// (1 &lt;&lt; 24) - 1 = 16,777,215 counts, about 83.9 ms at 5 ns per count; a longer timeout
    /// does not fit the 24-bit register.
    /// </summary>
    public const int MAX_DELTA_TIMEOUT = (1 << 24) - 1;  // 24 bit reg counting MAIN_CLK_PERIOD

    /// <summary>
    /// 512 * 1024 * 1024 = 536,870,912 (2^29), which still fits in an int.
    /// </summary>
    public const int MAX_DDR_ADDR = (512 * 1024 * 1024);   // address space in 64-byte words
    
    // Reg. chain numbers
    // from DPhyDecoderHSRcvr_top_arch.v in FPGA firmware
    public const int DBG_CNT_INX = 3;
    /// <summary>
    /// Chain indices must match the firmware numbering; a wrong value addresses a different
    /// register.
    /// </summary>
    public const int HOST_CTL_INX = 4;
    public const int HOST_MEMIO_CTL_INX = 19;
    public const int TP_SEL_INX = 20;
    public const int GLOBAL_CTL_INX = 21; 
    public const int SESSION_ID_INX = 23; // back to sync with GUI
    public const int MEASCLK_CTL_INX = 24;  // back to sync with GUI
    public const int PROC_CAPT_FIFO_INX = 25;  // back to sync with GUI
    public const int PROC_CAPT_FIFO2_INX = 26;  // back to sync with GUI

    public const int WDATA_INX = 40;     // back to sync with GUI
    // FPGA INIT DDR STUFF
    public const int DDRIF_CTL_BASE_INX = 30;
    // END INIT DDR STUFF
    
    public const int TIME_INX = 50;
    public const int HS_INPUT_CTL_INX = 51;
    public const int LP_MODE_DETECT_INX = 52;
    public const int LP_MODE_AGG_INX = 53;
    public const int LP_MODE_TIMEOUT_INX = 54;
    public const int HS_AGG_INPUT_INX = 55;
    public const int HDR_DET_INX = 56;
    public const int TRIG_CTL_INX = 57;
    public const int CLK_DLY_CTL_INX = 58;
    public const int ADDR_INX = 59;  // back to sync with GUI
    public const int RECV_CTL_INX = 60;
    public const int MEAS_OSAMP_FREQ_INX = 61;
    public const int LANE_MAP_INX = 62;
    public const int DATA_DLY_CTL_INX = 63;
    public const int HOST_SIM_INX = 64;
    public const int RX_DESERIEAL_INX = 65;
    public const int CSI_SCRAMBLE_INX = 66;
    public const int TRIG_OUT_INX = 67;

    public const int MAGIC_INX = 128;
    public const int VERSION_INX = 129;
    public const int ABUS_INX = 130;
    public const int DBUS_INX = 131;     // *** changed from 140 ***
    public const int BUS_CTL_INX = 132;  // *** changed from 141 ***
    
    public const int STATUS_INX = 134;
    public const int MODULE_STATUS_INX = 135;
    public const int RESP_ID_INX = 138;
    public const int TP_DATA_INX = 139;  // Test Point Data

    public const int RDATA_INX = 140;

    public const int TRIG_FLAG_INX = 150;
    public const int TRIG_TIME_INX = 151;

    // FPGA INIT DDR STUFF
    public const int DDRIF_STATUS_BASE_INX = 153;
    // END INIT DDR STUFF

    public const int RX_DESERIAL_STATUS_INX = 169;

    public const int CAPT_DATA_INX = 170;

    public const int MEAS_CLKS_CNT_INX = 179; // *** changed from 160 ***
    // registers 180-253 now free ***

    public const int CLK_INX = 254;
    public const int GND_INX = 255;

    
    // Reg. file
    // from DPhyDecoderHSRcvr_top_arch.v in FPGA firmware
    // Some big pieces of code have been commented out of the .v
    // file because we don't need them for CSI or DSI
    
    public const int REGFILE_ID = 0;
    public const int CLKCTL_ID = 1;

    /// <summary>
    /// Same value as DDRBLKWRITER_ID below.
    /// </summary>
    public const int DDRIF_BASE_ID = 10;

    // for DSI .v app only
    public const int HS_INPUT_CTL_ID = 30;           
    public const int LP_MODE_DETECT_ID0 = 31;
    public const int LP_MODE_AGG_ID = 35;
    public const int HS_AGG_INPUT_ID = 36;
    public const int HS_SYNC_ID0 = 37;
    public const int REC_MUX_ID = 41;
    
    public const int HDR_DET_ID = 42;
    public const int HS_TRAIL_ID = 43;
    
    public const int TRIG_ID = 44;
    public const int GUTS_ID = 57;
    public const int REGFILE_IN_ID = 58;
    public const int REGFILE_BUS_ID = 59;
    public const int REGFILE_FIN_ID = 60;
    public const int REGFILE_FOUT_ID = 61;
    public const int REGFILE_DATA_ID = 62;

    public const int MEASCLKS_ID = 89;

    // .v to C# reg file signal mapping

    public const int WREQ_BIT = (1 <<0);

    // for DSI
    public const int RREQ_BIT = (1 << 1);
    public const int WACK_BIT = (1 << 2);
    public const int RACK_BIT = (1 << 3);
    public const int BUS_REQ0 = (1 << 8);
    public const int BUS_GNT0 = (1 << 4);
    
    /// <summary>
    /// Same value as WREQ_BIT. Masks here only mean something for their own register, so equal
    /// values in different groups are expected.
    /// </summary>
    public const int GUI_RESET_BIT = (1 << 0);
    
    public const int IS_CSI = (1 << 1);

    // FPGAINIT
    public const int PIPE_RESET = (1 << 2);


    // GLOBAL_CTL_INX
    public const int MAX_LANE_CNT0 = 3;    // MAX_LANE_CNT0 bits
    public const int DSI_SCRAMBLING = (1 << 7);
    public const int DISABLE_SYNC_DET = (1 << 27);
    public const int READ_EEPROM = (1 << 28);
    public const int WRITE_EEPROM = (1 << 29);
    /// <summary>
    /// Unlike the JUMPERS0-3 masks, these hold bit positions (5 and 7), in the same pattern as
    /// MAX_LANE_CNT0.
    /// </summary>
    public const int GPINPUT0 = 5;
    public const int GPOUTPUT0 = 7;
    public const int JUMPERS0 = (1 << 12);
    public const int JUMPERS1 = (1 << 13);
    public const int JUMPERS2 = (1 << 14);
    public const int JUMPERS3 = (1 << 15);
    // registers 31-48 free


    // MEASCLK_CTL_INX
    public const int MEASCLK_ENABLE = (1 << 0);
    public const int MEASCLK_RESET= (1 << 1);
    // registers 27-31 free not into ram yet


    // HOST_CTL_INX
    public const int FORCE_LP_MODE_TO_HS = 1;
    public const int HOST_RESET_LP_MODE = (1 << 1);
    // registers 32-39 free

    // HOST_MEMIO_CTL_INX
    public const int ESCAPE_MODE = (1 << 0);
    public const int DELTA_MODE = (1 << 1);
    public const int SET_HOST_OWNS_BUS = (1 << 2);
    public const int SET_PERIPHERAL_OWNS_BUS = (1 << 3);

    // HS_INPUT_CTL_INX 
    public const int SUBSAMP_CNT0 = 8;   // SUBSAMP_CNT0 bits
    // these are done only for DSI .v comp.
    public const int OUTPUT_ON_GPINPUT = 9;

    // HS_AGG_INPUT_INX 
    public const int RESET_HS_FIFO = 1;
    public const int HOLD_HS_FIFO = (1 << 1);
    public const int READ_HS_FIFO = (1 << 2);
    public const int ASSERT_HS_FIFO = (1 << 3);
    public const int DUT_QUARTER_HS_RATE = (1 << 11);
    /// <summary>
    /// Bit position 12, directly above the DUT_QUARTER_HS_RATE mask at bit 11.
    /// </summary>
    public const int DUT_QUARTER_PHASE0 = 12;  // DUT_QUARTER_PHASE0 bits

    public const int TERM_VAL_WRITE = 1;
    public const int TERM_MASK_WRITE = (1 << 1);
    public const int TERM_SHIFT_WRITE = (1 << 2);
    public const int TERM_OP_WRITE = (1 << 3);

    public const int TRIG_DCS_CATEGORY0 = 8;
    public const int TRIG_LKUP_WRITE = (1 << 16);
    public const int TRIG_EQ_WRITE = (1 << 17);
    public const int TRIG_MODE0 = 20;
    public const int TRIG_HOST_OWNS_BUS = (1 << 24);
    public const int TRIG_HOLD_CNTS = (1 << 25);
    public const int TRIG_RESET_CNTS = (1 << 26);
    public const int TRIG_RESET_STICKY = (1 << 27);
    public const int TRIG_READ_CNTS = (1 << 28);
    public const int TRIG_IS_DSI = (1 << 29);
    public const int TRIG_READ_ACTIVITY = (1 << 30);
    /// <summary>
    /// 1 &lt;&lt; 31 is int.MinValue (-2147483648); widening a value that contains it to long
    /// sign-extends into the upper 32 bits.
    /// </summary>
    public const int TRIG_RESET_ACTIVITY = (1 << 31);

    public const int CSI_SCRAMBLE_EN = 1;
    public const int CSI_SCRAMBLE_INIT = (1 << 1);

    public const int TRIG_OUT_LATENCY0 = 0;
    /// <summary>
    /// Also bit 31, so this constant is negative as an int.
    /// </summary>
    public const int TRIG_OUT_IMMEDIATE_MODE = (1 << 31);
    public const int TRIG_OUT_RESET = (1 << 30);

    public const int WRITE_LONG_PKT_LKUP = 1;
    public const int ENABLE_VCX = (1 << 5);

    /// <summary>
    /// The channel field sits in bits 0-2, below DATA_DLY_WRITE at bit 3, so it holds 0-7.
    /// </summary>
    public const int DATA_DLY_CHAN0 = 0;
    public const int DATA_DLY_WRITE = (1 << 3);
    public const int DATA_DLY_READ = (1 << 4);


    // CLK_DLY_CTL_INX 

    public const int HS_ZERO_HOLD_OFF0 = 0;  // HS_ZERO_HOLD_OFF0 bits
    /// <summary>
    /// Fields start at bit 0 and bit 8; each can be at most 8 bits wide before reaching DLY_BYPASS
    /// at bit 16.
    /// </summary>
    public const int CLK_PREP_WAIT_TIME0 = 8;   // CLK_PREP_WAIT_TIME bits
    public const int DLY_BYPASS = (1 << 16);
    public const int ALT_CLK_SEL_BYPASS = (1 << 17);
    public const int HOST_HS_RESET = (1 << 18);

    /// <summary>
    /// The field starts at bit 24, so a value with its top bit set makes the register word negative
    /// as an int.
    /// </summary>
    public const int HS_ZERO_TIMEOUT_OFF0 = 24; // HS_ZERO_TIMEOUT_OFF0 bits


    // TERM_VAL_INX 
    public const int FORCE_TERM0 = 0;


    // TERM_SENSE_INX 
    public const int FORCE_TERM_SENSE0 = 8;  // FORCE_TERM_SENSE0 bits
 
    // RECV_CTL_INX 
    public const int RECEIVE_MODE = (1 << 16);
    public const int TX_ENABLE = (1 << 17);
    public const int WRITE_TX_MSG = (1 << 18);
    public const int READ_BTA_COUNT = (1 << 19);
    // registers 32-61 free

 
    // MEAS_OSAMP_FREQ_INX 
    public const int OSAMP_EDGE_CNT_THRESH0 = 0;


    // MEAS_OSAMP_STATUS_INX 
    public const int OSAMP_RESET = (1 << 16);
    public const int OSAMP_TRIGGER_MODE = (1 << 17);
    public const int OSAMP_READ =  (1 << 18);
    // registers 43-61 free


    // OSAMP_EDGE_SEL_INX
    public const int OSAMP_START_EDGE0 = 0;
    public const int OSAMP_END_EDGE0 = 8;


    // OSAMP_EDGE_CNT_THRESH_STATUS_INX 
    public const int OSAMP_THRESH_REACHED = (1 << 16);
    public const int OSAMP_SAW_START_EDGE = (1 << 17);
    public const int OSAMP_DONE = (1 << 18);
    public const int OSAMP_WAIT_FOR_START = (1 << 19);


    // PROC_CAPT_FIFO_INX 
    public const int PROC_CAPT_RESET = (1 << 0);
    public const int PROC_CAPT_ENABLE = (1 << 1);
    public const int PROC_CAPT_READ = (1 << 2); 
    public const int PROC_CAPT_ASSERT = (1 << 3);  // last bit 


    // PROC_CAPT_FIFO2_INX
    public const int PROC_CAPT_TRIG_SEL0 = 4;
    /// <summary>
    /// Fields start at bit positions 4, 8 and 16, so TRIG_SEL spans at most bits 4-7 and SEL at
    /// most bits 8-15.
    /// </summary>
    public const int PROC_CAPT_SEL0 = 8;
    public const int PROC_CAPT_TRIG_SEL_COUNT0 = 16;


    // HOST_SIM_RCV_BITS_INX
    public const int HOST_SIM_WRITE = 1;
    public const int HOST_SIM_EN = (1 << 1);
    /// <summary>
    /// Bit position, above the masks at bits 0 and 1.
    /// </summary>
    public const int HOST_SIM_PH0 = 2;   // HOST_SIM_PH0 bits


    // Hi Speed Records
    public const int HSREC_DATA0 = 0;
    /// <summary>
    /// 1 &lt;&lt; 7 is 128, the first of the consecutive positions 128-132. The HSREC values are
    /// bit positions in a record, not masks.
    /// </summary>
    public const int HSREC_START_FLAG = (1 << 7);
    public const int HSREC_END_FLAG = 129;
    public const int HSREC_IN_BURST = 130;
    public const int HSREC_HAS_SYNC = 131;
    public const int HSREC_BURST_ERR = 132;
    public const int HSREC_HSZERO_REDGE0 = 133; // 128 + 5 --> HSREC_HSZERO_REDGE +15  
                                     // 4 data  lanes + 1 clock lanes =5                                       
    public const int HSREC_LPDT_REC_INX0 = 133;
    public const int HSREC_SYNC_PH = 138;    // 128 + HSREC_DATA_LANE1_ERROR of  dphydecode..v file
    public const int HSREC_HAS_CAL = 147; // 128 + HSREC_HS_CAL of  dphydecode..v file
    public const int HSREC_ACT_CNT0 = 148; // 128 + HSREC_ACT_CNT0 of  dphydecode..v file
    public const int HSREC_ALIGNED0 = 152; // 128 + HSREC_ALIGNED0 of  dphydecode..v file




    public const int LPREC_CMDDATA0 = 0;
    /// <summary>
    /// Lane state sits at bits 8-11, between the command data at 0 and the flag masks from bit 12.
    /// Every LPSTATE value (0-14) fits in those 4 bits.
    /// </summary>
    public const int LPREC_LANE0STATE = 8;
    public const int LPREC_CMDDATAVALID = (1 << 12);
    public const int LPREC_FIRSTCMDDATA = (1 << 13);
    public const int LPREC_INESCAPE = (1 << 14);
    public const int LPREC_HSZERO = (1 << 15);
    public const int LPREC_LPDATA0 = 16;  // 4 data lanes
    public const int LPREC_HOST_OWNS_BUS = (1 << 30);
    public const int LPREC_DUMMY = (1 << 31);
    /// <summary>
    /// Position 32 lies past a 32-bit word. C# masks int shift counts to 5 bits, so an int shifted
    /// by 32 comes back unchanged; use a long or the second word.
    /// </summary>
    public const int LPREC_TIMESTAMP = 32;  // 24-bit upper 24
    

    //   Mostly the same as for dphydecoderhs.v, and low bits replaced "PLPREC"
    public const int REC_INFO0 = (128 + 32);
    public const int REC_HDR0 = REC_INFO0 + 0;
    public const int REC_LONG0 = REC_INFO0 + 16;
    public const int REC_ECCOK0 = REC_INFO0 + 32;
    public const int REC_HSTRAIL0 = REC_INFO0 + 48;
    public const int REC_TRIG0 = REC_INFO0 + 64;


    /// <summary>
    /// GPINPUT1 (243) sits below GPINPUT0 (249); the two are not adjacent.
    /// </summary>
    public const int REC_GPINPUT0 = 128 + 121;
    public const int REC_GPINPUT1 = 128 + 115;
    public const int REC_HOST_OWNS_BUS = 128 + 123;
    public const int REC_AGG_TRIG = 128 + 124;
    public const int REC_LPDT = 128 + 125;
    public const int REC_HS = 128 + 126;
    /// <summary>
    /// 128 + 127 = 255, the highest position in this group.
    /// </summary>
    public const int REC_VALID = 128 + 127;


    // Low Speed States
    public const int LPSTATE_UNKNOWN = 0;
    public const int LPSTATE_3 = 1;
    public const int LPSTATE_32 = 2;
    public const int LPSTATE_320 = 3;
    public const int LPSTATE_3202 = 4;
    public const int LPSTATE_BTA = 5;
    public const int LPSTATE_BTA_EXIT = 6;
    public const int LPSTATE_3201 = 7;
    /// <summary>
    /// Values 8 and 9 are not assigned.
    /// </summary>
    public const int LPSTATE_ESCAPE = 10;
    public const int LPSTATE_31 = 11;
    public const int LPSTATE_HS_GO = 12;
    public const int LPSTATE_HS = 13;
    public const int LPSTATE_ESC_EXIT = 14;


    // Escape Modes
    public const int LPDT_CMD = 0x87;
    public const int ULPS_CMD = 0x78;


    // PGA Trigger types
    public const int NO_TRIG = 0;
    public const int TRIG_ON_PKT_DATA = 1;
    public const int TRIG_ON_SIG_STATE = 2;
    public const int TRIG_ON_SEQ_STATE = 3;
    public const int TRIG_ON_ESCAPE_CMD = 4;
    public const int TRIG_ON_CRC_ERROR = 5;
    public const int TRIG_ON_ECC_ERROR = 6;
    public const int TRIG_ON_BURST_ERROR = 7;
    public const int TRIG_ON_ANY_ERROR = 8;
    public const int TRIG_IMMEDIATELY = 9;
    public const int TRIG_ON_GPINPUT0 = 10;
    public const int TRIG_ON_GPINPUT1 = 11;


    // PGA Error masks
    public const int MASK_ECC_ERR = (1 << 0);
    public const int MASK_CRC_ERR = (1 << 1);
    public const int MASK_BURST_ERR = (1 << 2);
 

    /// <summary>
    /// Consecutive from 0, so they fit an 8-entry table indexed from 0.
    /// </summary>
    public const int STAT_TRIG_CNT_INX = 0;
    public const int STAT_LONG_CNT_INX = 1;
    public const int STAT_SHORT_CNT_INX = 2;
    public const int STAT_ECC_ERR_CNT_INX = 3;
    public const int STAT_CRC_ERR_CNT_INX = 4;
    public const int STAT_LPDT_PKT_CNT_INX = 5;
    public const int STAT_HS_PKT_CNT_INX = 6;
    public const int STAT_BURST_ERR_CNT_INX = 7;

    // DDR Related Constants
    //
    // The triggered log of high speed interface data (or simulator input data) is
    //       captured in burst mode to the dual data rate (DDR) memory. Or in other
    //       words to the DDR RAM (or DDRAM). Similarly, the simulator data is
    //       downloaded via a burst mode write to the DDRAM.  See the FTD2XX class
    //       or the VersaLib simulator or high speed interface capture module for
    //       the register level bus interface details.
    public const int DDR_BURST_LEN = 64;       // burst length in 32-bit chunks
    /// <summary>
    /// Equals DDR_BURST_LEN - 1, which works only because 64 is a power of two. addr &amp; 63 is
    /// the offset inside a burst, and addr &amp; ~63 rounds down to the burst start; for example,
    /// 200 gives 8 and 192.
    /// </summary>
    public const int DDR_BURST_MASK	= 63;       // for pointer arithmetic
    // Req FIFO and Write FIFO outputs in 64 bit chunks (high order word and then low order word)
    // DDRIO outputs to Read FIFO in 32 bit chunks
    public const int DDR_CAPT_INX = 30;
    public const int DDRIO_CTL_INX = 31;
    public const int DDRBR_ADDR_INX = 32;
    public const int DDRBR_LEN_INX = 33;
    public const int DDRBR_CTL_INX = 34;
    public const int DDRBR_TEST_INX = 35;
    public const int DDRBW_CTL_INX = 36;
    public const int DDRBW_TEST_INX = 37;
    /// <summary>
    /// Same index as DDRIF_STATUS_BASE_INX.
    /// </summary>
    public const int FIFO_ERR_INX = 153;
    public const int DDRIO_REQFIFO_ERR_RCNT = 154;
    public const int DDRIO_REQFIFO_ERR_WCNT = 155;
    public const int DDRIO_WFIFO_ERR_RCNT = 156;
    public const int DDRIO_WFIFO_ERR_WCNT = 157;
    public const int DDRIO_RFIFO_ERR_RCNT = 158;
    public const int DDRIO_RFIFO_ERR_WCNT = 159;
    /// <summary>
    /// These status registers occupy indices 160-163.
    /// </summary>
    public const int DDRIO_STATUS_INX = 160;
    public const int DDRBR_STATUS_INX = 161;
    public const int DDRBW_STATUS_INX = 162;
    public const int DDR_CAPT_STATUS_INX = 163;
       
    public const int DDRBLKWRITER_ID = 10;          // For GUI
    public const int DDRBLKREADER_ID = 11;          // For GUI
    public const int DDRIO_ID = 12;                 // For GUI
    public const int DDRMEMCTRL_ID = 13;            // For GUI
    public const int DDRMEMCTRL2_ID = 14;            // For GUI
    public const int DDR_CAPT_ID = 15;            // For GUI
    public const int DDR_CAPT2_ID = 16;            // For GUI
    /// <summary>
    /// A new setting needs a low-to-high transition. Changing other bits while this one stays high
    /// has no effect until it is cleared and set again.
    /// </summary>
    public const int HOST_DDR_ACCESS = 1;           // Host register changes only affect DDR at rising edge of this bit
    public const int RESET_REFRESH_ERR = (1 << 1);       // Host sets this too, under the rising edge of HOST_DDR_ACCESS
    public const int MEM_RESET = (1 << 2);       // Host sets this too, under the rising edge of HOST_DDR_ACCESS
    public const int DDRIO_RESET_FIFOS = (1 << 6);     // Host sets this too, under the rising edge of HOST_DDR_ACCESS

    // DDRBR stands for DDR Block Reader
    public const int DDRBR_RESET = (1 << 0);     // Reset Block Reader to Idle state (when issued to DDRBLOCKREADER).
    public const int DDRBR_PNTEST_EN = (1 << 1);     // Turn on the test code (when issued to DDRBLOCKREADER)
    public const int DDRBR_READ_EN = (1 << 2);     // false at power up. Host must set (via write reg 31) to go
    public const int DDRBR_READ_STATUS = (1 << 3);     // RO, set when Writing to output buffers is succesful or when
    //   internal error is detected.
    // DDRBW stands for DDR Block Writer
    public const int DDRBW_RESET = (1 << 0);     // Reset Block Writer to Idle state (when issued to DDRBLOCKWRITER).
    public const int DDRBW_TEST_ENABLE = (1 << 1);     // Turn on the test code (when issued to DDRBLOCKWRITER)
    public const int DDRBW_FOVF_MASK = (1 << 7);     // For reading
    public const int DDRBW_IDLE_MASK = (1 << 6);     // For reading
    public const int DDRBW_ALMOST_FULL_MASK = (1 << 5); // For reading	
    /// <summary>
    /// Low three bits, so state is 0-7. Mask first, because bits 5-7 carry the flags above.
    /// </summary>
    public const int DDRBW_STATE_MASK = 7;            // For reading
    /// <summary>
    /// Same value as DDRBR_RESET, but used for reading status rather than for control.
    /// </summary>
    public const int DDRBR_STATUS_ERR = (1 << 0);     // For reading, set when Writing to output buffers is not succesful
    public const int DDRBR_STATUS_IDLE = (1 << 1);     // For reading
    // For accessing regfile bit DDRIO_CTL_INX
    public const int DDRIO_WFIFO_READ = (1 << 0);
    public const int DDRIO_WFIFO_WRITE = (1 << 1);
    public const int DDRIO_REQFIFO_READ = (1 << 2);
    public const int DDRIO_REQFIFO_WRITE = (1 << 3);
    public const int DDRIO_RFIFO_READ = (1 << 4);
    public const int DDRIO_RFIFO_WRITE = (1 << 5);
    // For accessing regfile bits DDR_CAPT_CTL_INX or DDR_CAPT2_CTL_INX
    public const int DDR_CAPT_ENABLE = (1 << 1);
    public const int DDR_CAPT_RESET = (1 << 2);
    public const int WRITE_DDR_CAPT_START_ADDR = (1 << 3);
    public const int WRITE_DDR_CAPT_END_ADDR = (1 << 4);
    public const int WRITE_DDR_PREFILL_CNT = (1 << 5);
    public const int READ_DDR_CAPT_ADDR = (1 << 6);
    public const int READ_DDR_CAPT_TRACE_CNT = (1 << 7);
    public const int DDR_CAPT_FORCE_TRIG = (1 << 8);
    public const int READ_DDR_CAPT_TRIGGER_ADDR = (1 << 9);
    public const int DDR_CAPT_LATCH_DDR_REC = (1 << 10);
    public const int READ_DDR_CAPT_LATCHED_REC = (1 << 11);
    public const int ALLOW_TRIG_BEFORE_PREFILL = (1 << 12);
    public const int TRIG_OUT_ON_TRIGGER_CRITERIA = (1 << 13);
    public const int FORCE_TRIG_OUT = (1 << 14);
}




/// <summary>
/// PGA stuff in general
/// </summary>
internal static class G
{
    #region G consts
    // G consts, beginning of G class
    // App defines
    public const int PELNOFEN_VID = 0x8776;
    public const int PELNOFEN_DPHY_DECODER_HS_PID = 0x5436;   // dphydecoder app
    public const int PELNOFEN_DPHY_GENERATOR_PID = 0x5437;   // generator_pelnofen app
    public const int PELNOFEN_3PHASE_GENERATOR_PID = 0x5438;   // 3 phase generator app
    public const int PELNOFEN_3PHASE_DECODER_PID = 0x5439;   // 3 phase decoder app
    public const int PELNOFEN_VX1_GENERATOR_PID = 0x5440;   // vx1 serializer app
    public const int PELNOFEN_VX1_DECODER_PID = 0x5441;   // vx1 deserializer app
    public const int PELNOFEN_HTPP_PID = 0x5443;  //HDMI Test and Pre-Processor
    public const int PELNOFEN_IQAWG_6500_PID = 0x5444;  //IQ AWG 6500
    public const int PELNOFEN_PG_PID = 0x5445;  //   HDMI & DP & MIPI Pattern Generator
    public const int PELNOFEN_HTX_PID = 0x5446;     // HDMI Tx app for temp
    public const int PELNOFEN_DCU_PID = 0x5447;     // DCU_CLI app for temp
    public const int PELNOFEN_DPHY_PREPROC_PID = 0x5448;
    public const int PELNOFEN_P335_MIPI_MPHY_PROBE = 0x5449; // P335 MIPI MPHY Probe App
  
    /// <summary>
    /// Same values as the vendor ID and decoder product ID above, written as separate literals, so
    /// changing one does not change the other.
    /// </summary>
    public const int APP_VID = 0x8776;
    public const int APP_PID = 0x5436;
    public const string APP_SEMA_BASE = "DPhyDecoderHSSema";

    /// <summary>
    /// Four data lanes, matching the 4-lane notes on the record layouts.
    /// </summary>
    public const int MAX_LANE_CNT = 4;

    /// <summary>
    /// Starts as null until assigned.
    /// </summary>
    public static DPhyDecoderHS.MainForm mainFrm = null; // Main form


    // USB comm objects
    internal static BelriTia.PELNOFENCommSupport m_commSupport = null;
    internal static BelriTia.PELNOFENComm m_comm = null;

    /// <summary>
    /// These three fields are set independently and nothing here keeps them in agreement, so change
    /// m_standard, m_isDSI and m_isCSI together.
    /// </summary>
    public static int m_standard = 0;   // 0 = DSI, 1 = CSI
    public static bool m_isDSI = true;
    public static bool m_isCSI = false;
    
    // Serial number of currently open unit
    internal static int m_serNum = 0;
    #endregion
}
