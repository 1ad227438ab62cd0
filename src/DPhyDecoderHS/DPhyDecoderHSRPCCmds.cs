/*
 * Defines the integer codes used by the decoder's RPC interface. RPCCmds holds the command
 * identifiers, RPCErrs adds nothing to ERR, and RPCDefs holds argument and result values.
 * Everything here is a compile-time constant with no behaviour. Commands are grouped by numeric
 * range, and several groups follow arithmetic patterns between related codes, which are noted
 * where they occur.
 */
namespace DPhyDecoderHS
{
	/// <summary>
	/// Command codes sit in ranges with gaps between them: 1-2, 32-47, 64-75, 96-109, 112-114,
	/// 128-133, 160-174 and 231-255. No two codes declared here share a value. Members of
	/// RPCBaseCmds can also be named through this class. The values are const, so each is copied
	/// into every compiled caller, and renumbering one means rebuilding all code that uses it.
	/// </summary>
	public class RPCCmds : DPhyDecoderHSCtlRPC.RPCBaseCmds
	{
		public const int LOAD_CONFIG_FILE	                    = 1;
		public const int SAVE_CONFIG_FILE	                    = 2;
		/// <summary>
		/// For the first ten setters, the matching getter is exactly 32 higher. For example,
		/// SET_CUSTOM_SHORT_PACKETS 32 pairs with GET_CUSTOM_SHORT_PACKETS 64, and SET_CLOCK_DELAY
		/// 41 pairs with GET_CLOCK_DELAY 73.
		/// </summary>
		public const int SET_CUSTOM_SHORT_PACKETS               = 32;
		public const int SET_CUSTOM_LONG_PACKETS                = 33;
		public const int SET_CUSTOM_SHORT_DCS_COMMANDS          = 34;
		public const int SET_CUSTOM_LONG_DCS_COMMANDS           = 35;
		public const int SET_MAX_LANE_COUNT                     = 36;
		public const int SET_IDLE_TIMEOUT                       = 37;
		public const int SET_DATA_LANE_MAP                      = 38;
		public const int SET_HS_BIT_RATE                        = 39;
		public const int SET_OPTION                             = 40;
		public const int SET_CLOCK_DELAY                        = 41;
		/// <summary>
		/// CAL_HS_CLOCK has no getter, and the +32 pattern stops here. SET_MIPI_STANDARD 43 pairs
		/// with GET_MIPI_STANDARD 74 and SET_HS_RESP_SUPPORT 47 pairs with GET_HS_RESP_SUPPORT 75,
		/// while 44 to 46 have no GET_ code.
		/// </summary>
		public const int CAL_HS_CLOCK                           = 42;
		public const int SET_MIPI_STANDARD                      = 43;
		public const int SET_RESPONSE_LP_STATE_PERIOD			= 44;
		public const int SET_RESPONSE_MESSAGE					= 45;
		public const int SET_LANE_TERMINATION					= 46;
		public const int SET_HS_RESP_SUPPORT					= 47;
		public const int GET_CUSTOM_SHORT_PACKETS               = 64;
		public const int GET_CUSTOM_LONG_PACKETS                = 65;
		public const int GET_CUSTOM_SHORT_DCS_COMMANDS          = 66;
		public const int GET_CUSTOM_LONG_DCS_COMMANDS           = 67;
		public const int GET_MAX_LANE_COUNT                     = 68;
		public const int GET_IDLE_TIMEOUT                       = 69;
		public const int GET_DATA_LANE_MAP                      = 70;
		public const int GET_HS_BIT_RATE                        = 71;
		public const int GET_OPTION                             = 72;
		public const int GET_CLOCK_DELAY                        = 73;
		public const int GET_MIPI_STANDARD                      = 74;
		public const int GET_HS_RESP_SUPPORT                    = 75;
		/// <summary>
		/// Codes 96 to 109 are read-only counts and measurements, and none has a SET_ counterpart
		/// in this class.
		/// </summary>
		public const int GET_ECC_ERROR_COUNT                    = 96;
		public const int GET_CRC_ERROR_COUNT                    = 97;
		public const int GET_TRIGGER_COUNT                      = 98;
		public const int GET_SHORT_PACKET_COUNT                 = 99;
		public const int GET_LONG_PACKET_COUNT                  = 100;
		public const int GET_LP_PACKET_COUNT			        = 101;
		public const int GET_HS_PACKET_COUNT			        = 102;
		public const int GET_TOTAL_PACKET_COUNT			        = 103;
		public const int GET_BURST_ERROR_COUNT                  = 104;
		public const int GET_HS_ACTIVE_LANES                    = 105;
		public const int GET_MEASURED_HS_BIT_RATE               = 106;
		public const int GET_LANE_ACTIVITY                      = 107;
		public const int GET_BUS_OWNER						    = 108;
		public const int GET_RECEIVE_READ_COUNT					= 109;
		public const int SEND_CONFIG			  		        = 112;
		public const int CLEAR_STATS			  		        = 113;
		public const int IS_CONNECTED			  		        = 114;
		/// <summary>
		/// Trigger setup uses 128 to 133, and none of these has a GET_ code here.
		/// </summary>
		public const int SET_TRIGGER_DEFAULTS                   = 128;
		public const int SET_TRIGGER_EQUATION                   = 129;
		public const int SET_TRIGGER_TYPE                       = 130;
		public const int SET_TRIGGER_TERM                       = 131;
		public const int CLEAR_TRIGGER_PACKET_TYPES             = 132;
		public const int ADD_TRIGGER_PACKET_TYPES               = 133;
		/// <summary>
		/// Capture settings and control occupy 160 to 174. Here the getters sit 12 above the
		/// setters: SET_PREFILL_PCT 160 pairs with GET_PREFILL_PCT 172, and SET_MEMORY_DEPTH 161
		/// pairs with GET_MEMORY_DEPTH 173.
		/// </summary>
		public const int SET_PREFILL_PCT                        = 160;
		public const int SET_MEMORY_DEPTH                       = 161;
		public const int RUN				                    = 168;
		public const int STOP			  		                = 169;
		public const int ABORT			   		                = 170;
		public const int GET_RUN_STATUS                         = 171;
		public const int GET_PREFILL_PCT                        = 172;
		public const int GET_MEMORY_DEPTH                       = 173;
		public const int CONNECT			  		            = 174;
		/// <summary>
		/// From 231 upward the codes run consecutively to HOST_SIM at 255. That is the largest code
		/// in this class and the highest value a single unsigned byte can hold.
		/// </summary>
		public const int EXPORT_PKT			  		            = 231;
		public const int GET_PACKET_SAMPLE			  	        = 232;		
		public const int GET_PACKET_COUNT			  	        = 233;		
		public const int GET_PACKET_DATA			  	        = 234;		
		public const int GET_PACKET_FLAGS			  	        = 235;		
		public const int GET_SAMPLE_TIME			  	        = 236;		
		public const int SET_3D_DISPLAY_ORIENTATION			    = 237;		
		public const int SET_PPS_FILE			  			    = 238;		
		public const int GET_SEARCH_COUNT			  	        = 239;		
		public const int GET_FRAME_COUNT			  	        = 240;		
		public const int GET_SAMPLE_COUNT			  	        = 241;		
		public const int GET_DISASM_FIELD_STRING		  	    = 242;		
		public const int GET_VIDEO_SUMMARY_FIELD_STRING		    = 243;		
		public const int GET_FRAME_START_SAMPLE		  		    = 244;		
		public const int SAVE_FRAME							    = 245;		
		public const int SET_CURRENT_SAMPLE			  		    = 246;		
		public const int SET_MNEM_VIEW_STATE			  	    = 247;		
		public const int SET_SEARCH_STRING			  		    = 248;		
		public const int NEXT_PREV							    = 249;		
		public const int EXPORT_CSV							    = 250;		
		public const int SET_RAW_DECODE_FORMAT				    = 251;		
		public const int SET_WRITEMEM_PIXEL_FORMAT			    = 252;		
		public const int SET_WRITEMEM_PIXELS_PER_LINE		    = 253;		
		public const int SET_WRITEMEM_RGB_BIT_ORDER			    = 254;		
		public const int HOST_SIM                               = 255;
	}

	/// <summary>
	/// Declares no members of its own, so anything it offers comes from ERR, whose static members
	/// can be named through RPCErrs.
	/// </summary>
	public class RPCErrs: ERR
	{
	}

	/// <summary>
	/// Values are grouped by name prefix, and each group starts its own numbering. The same number
	/// therefore means different things in different groups: 1 is STATUS_CAPTURING, STANDARD_CSI
	/// and LANDSCAPE_ORIENTATION.
	/// </summary>
	public class RPCDefs
	{
		/// <summary>
		/// STATUS_ codes run from 0 to 4 with no gaps.
		/// </summary>
		public const int STATUS_IDLE					        = 0;
		public const int STATUS_CAPTURING				        = 1;
		public const int STATUS_TRIGGERED				        = 2;
		public const int STATUS_UPLOADING				        = 3;
		public const int STATUS_DISASSEMBLING			        = 4;

		/// <summary>
		/// Only two standards are defined, 0 and 1.
		/// </summary>
		public const int STANDARD_DSI					        = 0;
		public const int STANDARD_CSI				            = 1;

		public const int PORTRAIT_ORIENTATION				    = 0;
		public const int LANDSCAPE_ORIENTATION				    = 1;

		/// <summary>
		/// OPT_ codes are numbered 1 to 22 without gaps, and no option uses 0.
		/// </summary>
		public const int OPT_ESCAPE_MODE				        = 1;
		public const int OPT_AUTO_HS_FREQ				        = 2;
		public const int OPT_DISABLE_SYNC_DET			        = 3;
		public const int OPT_STATS_PER_ITER				        = 4;
		public const int OPT_RECEIVE_MODE					    = 5;
		public const int OPT_HOLD_STATS					        = 6;
		public const int OPT_SUSPEND_SEND_FOR_RPC			    = 7;
		public const int OPT_ALLOW_TRIGGER_BEFORE_PREFILL		= 8;
		public const int OPT_SHOW_LP_HS_SIGNALING				= 9;
		public const int OPT_DISABLE_DISASSEMBLY				= 10;
		public const int OPT_HIGHLIGHT_FILTER_GAPS				= 11;
		public const int OPT_SHOW_VIDEO_PAYLOAD_AS_PIXELS		= 12;
		public const int OPT_SHOW_PKT_FIELDS_ON_PAYLOAD_BYTES	= 13;
		public const int OPT_INTERPRET_WRITEMEM_AS_VIDEO		= 14;
		public const int OPT_USE_FILE_PPS						= 15;
		public const int OPT_CUSTOM_TERMINATIONS				= 16;
		public const int OPT_AUTO_LPDT_RESPONSE      			= 17;
		public const int OPT_TRIG_OUT_ON_CAPTURE_ONLY			= 18;
		public const int OPT_COLLAPSE_HSZERO_HSTRAIL			= 19;
		public const int OPT_ENABLE_DSI2_SCRAMBLING				= 20;
		public const int OPT_DISABLE_PACKET_DECODE				= 21;
		public const int OPT_ENABLE_CSI2_SCRAMBLING				= 22;

		/// <summary>
		/// TRIGGER_ kinds run from 0 to 11, and TRIGGER_COUNT is 12, one past the last, matching
		/// the twelve kinds above it.
		/// </summary>
		public const int TRIGGER_SKEW_CAL						= 0;
		public const int TRIGGER_PACKET_FIELDS					= 1;
		public const int TRIGGER_LP_SIGNAL_STATE				= 2;
		public const int TRIGGER_LP_SEQUENCE_STATE			    = 3;
		public const int TRIGGER_ESCAPE_COMMAND					= 4;
		public const int TRIGGER_CRC_ERROR						= 5;
		public const int TRIGGER_ECC_ERROR						= 6;
		public const int TRIGGER_BURST_ERROR					= 7;
		public const int TRIGGER_ANY_ERROR						= 8;
		public const int TRIGGER_IMMEDIATELY					= 9;
		public const int TRIGGER_GPINPUT0						= 10;
		public const int TRIGGER_GPINPUT1						= 11;
		public const int TRIGGER_COUNT							= 12;

		/// <summary>
		/// The comparison codes run from 0 to 5 in the order equal, not equal, less, less-or-equal,
		/// greater, greater-or-equal.
		/// </summary>
		public const int OP_EQ									= 0;
		public const int OP_NEQ									= 1;
		public const int OP_LT									= 2;
		public const int OP_LTE									= 3;
		public const int OP_GT									= 4;
		public const int OP_GTE									= 5;
		public const int OP_COUNT								= 7;

		/// <summary>
		/// CATEGORY_ values are 256 apart, so each has its low eight bits clear: 0, 256 (0x100) and
		/// 512 (0x200).
		/// </summary>
		public const int CATEGORY_STANDARD					    = 0;
		public const int CATEGORY_DCS						    = 256;
		public const int CATEGORY_PERIPHERAL			        = 512;
		
		/// <summary>
		/// The three view states run from 0 to 2.
		/// </summary>
		public const int VIEW_STATE_MNEM_ONLY					= 0;
		public const int VIEW_STATE_MNEM_PLUS_MNEM_FIELDS	    = 1;
		public const int VIEW_STATE_MNEM_PLUS_PKT_BYTES		    = 2;

		/// <summary>
		/// Search codes follow a fixed offset. For a search kind at k, the NEXT_ code is k + 7 and
		/// the PREV_ code is k + 14; for example, SEARCH_FRAME_START is 13, NEXT_FRAME_START 20 and
		/// PREV_FRAME_START 27.
		/// </summary>
		public const int SEARCH_FRAME_START						= 13;
		public const int SEARCH_SAME_MNEM						= 14;
		public const int SEARCH_SAME_VAL						= 15;
		public const int SEARCH_SAME_MNEM_AND_VAL			    = 16;
		/// <summary>
		/// NEXT_SEARCH 18 and NEXT_PACKET 19 keep the same gap of 7 to PREV_SEARCH 25 and
		/// PREV_PACKET 26, but they have no SEARCH_ code of their own.
		/// </summary>
		public const int NEXT_SEARCH							= 18;
		public const int NEXT_PACKET							= 19;
		public const int NEXT_FRAME_START						= 20;
		public const int NEXT_SAME_MNEM							= 21;
		public const int NEXT_SAME_VAL							= 22;
		public const int NEXT_SAME_MNEM_AND_VAL					= 23;
		public const int PREV_SEARCH							= 25;
		public const int PREV_PACKET							= 26;
		public const int PREV_FRAME_START						= 27;
		public const int PREV_SAME_MNEM							= 28;
		public const int PREV_SAME_VAL							= 29;
		public const int PREV_SAME_MNEM_AND_VAL				    = 30;
		/// <summary>
		/// The non-null field steps sit apart at 100 and 101, outside the 13 to 30 span used by the
		/// other search codes.
		/// </summary>
		public const int NEXT_NONNULL_FIELD_VAL				    = 100;
		public const int PREV_NONNULL_FIELD_VAL				    = 101;

		/// <summary>
		/// WRITEMEM_ formats run from 0 to 9 with no gaps. The compressed entry is last.
		/// </summary>
		public const int WRITEMEM_PACKED_PIXEL_STREAM_565		= 0;
		public const int WRITEMEM_PACKED_PIXEL_STREAM_666       = 1;
		public const int WRITEMEM_LOOSE_PIXEL_STREAM_666        = 2;
		public const int WRITEMEM_PACKED_PIXEL_STREAM_888       = 3;
		public const int WRITEMEM_PACKED_PIXEL_STREAM_101010    = 4;
		public const int WRITEMEM_PACKED_PIXEL_STREAM_121212    = 5;
		public const int WRITEMEM_LOOSE_PIXEL_STREAM_20_YCBCR_422  = 6;
		public const int WRITEMEM_PACKED_PIXEL_STREAM_16_YCBCR_422 = 7;
		public const int WRITEMEM_PACKED_PIXEL_STREAM_24_YCBCR_422 = 8;
		public const int WRITEMEM_COMPRESSED_DSC                   = 9;

		/// <summary>
		/// RAW_DECODE_ values 0 to 3 are the four Bayer orders, and 4 is monochrome.
		/// </summary>
		public const int RAW_DECODE_BAYER_GRBG    = 0;
		public const int RAW_DECODE_BAYER_RGGB    = 1;
		public const int RAW_DECODE_BAYER_BGGR    = 2;
		public const int RAW_DECODE_BAYER_GBRG    = 3;
		public const int RAW_DECODE_BAYER_MONOCHROME = 4;

		/// <summary>
		/// Lane termination has three settings from 0 to 2, where 2 is the automatic choice.
		/// </summary>
		public const int LANE_TERM_OFF    = 0;
		public const int LANE_TERM_ON     = 1;
		public const int LANE_TERM_AUTO     = 2;
	}
}
