/*
 * Turns the bytes of a DSC picture parameter set into a text listing and shows it in a modal
 * read-only dialog. ShowPPS builds the dialog and fills its text box from PPSText. PPSText first
 * walks the m_ppsFields table, reading each field with GetBits. It then adds fields laid out at
 * fixed offsets: the rc_buf_thresh bytes, the 15 rc_range_parameters entries and the later single
 * fields. Each part is listed only when the array is long enough to hold it, so short input gives
 * a shorter listing rather than an error. No state is kept between calls.
 */
using System;
using System.Drawing;
using System.Text;
using System.Windows.Forms;

namespace BelriTia
{
    /// <summary>
    /// Shows the fields of a VESA DSC picture parameter set.
    /// </summary>
    public static class DSCSupport
    {
        /// <summary>
        /// PPS fields: name, first bit and bit count, bits numbered from the PPS start with the most
        /// significant bit of each byte first (byte 4 bits 1:0 are bits 38..39).
        /// </summary>
        private static readonly object[][] m_ppsFields = new object[][]
        {
            new object[] { "dsc_version_major", 0, 4 },
            new object[] { "dsc_version_minor", 4, 4 },
            new object[] { "pps_identifier", 8, 8 },
            new object[] { "bits_per_component", 24, 4 },
            new object[] { "linebuf_depth", 28, 4 },
            new object[] { "block_pred_enable", 34, 1 },
            new object[] { "convert_rgb", 35, 1 },
            new object[] { "simple_422", 36, 1 },
            new object[] { "vbr_enable", 37, 1 },
            new object[] { "bits_per_pixel (1/16)", 38, 10 },
            new object[] { "pic_height", 48, 16 },
            new object[] { "pic_width", 64, 16 },
            new object[] { "slice_height", 80, 16 },
            new object[] { "slice_width", 96, 16 },
            new object[] { "chunk_size", 112, 16 },
            new object[] { "initial_xmit_delay", 134, 10 },
            new object[] { "initial_dec_delay", 144, 16 },
            new object[] { "initial_scale_value", 170, 6 },
            new object[] { "scale_increment_interval", 176, 16 },
            new object[] { "scale_decrement_interval", 196, 12 },
            new object[] { "first_line_bpg_offset", 219, 5 },
            new object[] { "nfl_bpg_offset", 224, 16 },
            new object[] { "slice_bpg_offset", 240, 16 },
            new object[] { "initial_offset", 256, 16 },
            new object[] { "final_offset", 272, 16 },
            new object[] { "flatness_min_qp", 291, 5 },
            new object[] { "flatness_max_qp", 299, 5 },
            new object[] { "rc_model_size", 304, 16 },
            new object[] { "rc_edge_factor", 324, 4 },
            new object[] { "rc_quant_incr_limit0", 331, 5 },
            new object[] { "rc_quant_incr_limit1", 339, 5 },
            new object[] { "rc_tgt_offset_hi", 344, 4 },
            new object[] { "rc_tgt_offset_lo", 348, 4 },
        };

        /// <summary>
        /// Builds the value from bitCnt bits taken most significant first, so the caller must make
        /// sure the bytes exist. For example, firstBit 38 with bitCnt 10 takes the low two bits of
        /// byte 4 and then all of byte 5; with pps[4]=0x01 and pps[5]=0x00 the result is 256, which
        /// is 16 bits per pixel.
        /// </summary>
        private static int GetBits(byte[] pps, int firstBit, int bitCnt)
        {
            int v = 0;
            for (int bit = firstBit; bit < firstBit + bitCnt; bit++)
                v = (v << 1) | ((pps[bit / 8] >> (7 - bit % 8)) & 1);
            return v;
        }

        /// <summary>
        /// Text listing of the PPS fields present in pps (a PPS cut short lists only the fields it
        /// holds).
        /// </summary>
        private static string PPSText(byte[] pps)
        {
            StringBuilder sb = new StringBuilder();
            int bitCnt = 8 * pps.Length;
            foreach (object[] f in m_ppsFields)
            {
                int first = (int)f[1], cnt = (int)f[2];
                // A field is listed only when all of its bits lie inside the array; a partly
                // present field is left out.
                if (first + cnt <= bitCnt)
                    sb.AppendFormat("{0,-28}{1}\r\n", (string)f[0], GetBits(pps, first, cnt));
            }
            // Repeats bits_per_pixel as a real number, because the 10-bit value counts sixteenths
            // of a bit: 200 shows as 12.5.
            if (8 * 38 + 10 <= bitCnt)
                sb.AppendFormat("{0,-28}{1:0.####}\r\n", "(bits per pixel)", GetBits(pps, 38, 10) / 16.0);
            // The 14 thresholds are whole bytes 44 to 57, printed raw; entry i needs the array to
            // reach byte 44+i.
            for (int i = 0; i < 14; i++)
                if (8 * (44 + i + 1) <= bitCnt)
                    sb.AppendFormat("{0,-28}{1}\r\n", "rc_buf_thresh[" + i + "] (/64)", pps[44 + i]);
            // The 15 entries are 16 bits each from byte 58, split into 5 bits min_qp, 5 bits
            // max_qp and 6 bits bpg_offset. Entries start further into the array as i grows, so
            // the loop stops at the first one that does not fit.
            for (int i = 0; i < 15; i++)
            {
                int first = 8 * (58 + 2 * i);
                if (first + 16 > bitCnt)
                    break;
                int offset = GetBits(pps, first + 10, 6);
                // For example, a raw 62 becomes -2, while 31 stays 31.
                if (offset >= 32)
                    offset -= 64;   // 6-bit two's complement
                sb.AppendFormat("{0,-28}min_qp {1}, max_qp {2}, bpg_offset {3}\r\n", "rc_range_parameters[" + i + "]",
                    GetBits(pps, first, 5), GetBits(pps, first + 5, 5), offset);
            }
            // Bits 710 and 711 are the two lowest bits of byte 88, so the array needs 89 bytes.
            if (8 * 89 <= bitCnt)
            {
                sb.AppendFormat("{0,-28}{1}\r\n", "native_420", GetBits(pps, 710, 1));
                sb.AppendFormat("{0,-28}{1}\r\n", "native_422", GetBits(pps, 711, 1));
            }
            if (8 * 90 <= bitCnt)
                sb.AppendFormat("{0,-28}{1}\r\n", "second_line_bpg_offset", GetBits(pps, 715, 5));
            if (8 * 92 <= bitCnt)
                sb.AppendFormat("{0,-28}{1}\r\n", "nsl_bpg_offset", GetBits(pps, 720, 16));
            if (8 * 94 <= bitCnt)
                sb.AppendFormat("{0,-28}{1}\r\n", "second_line_offset_adj", GetBits(pps, 736, 16));
            return sb.ToString();
        }

        /// <summary>
        /// Shows the fields of the PPS bytes pps in a dialog owned by owner.
        /// </summary>
        public static void ShowPPS(Form owner, byte[] pps)
        {
            // The using block disposes the dialog and its controls once ShowDialog returns.
            using (Form dlg = new Form())
            {
                dlg.Text = "Picture Parameter Set (" + pps.Length + " bytes)";
                dlg.StartPosition = FormStartPosition.CenterParent;
                dlg.Size = new Size(520, 600);
                dlg.MinimizeBox = false;
                dlg.MaximizeBox = false;
                dlg.ShowInTaskbar = false;

                TextBox text = new TextBox();
                text.Multiline = true;
                text.ReadOnly = true;
                text.ScrollBars = ScrollBars.Vertical;
                text.Font = new Font("Courier New", 9);
                text.Dock = DockStyle.Fill;
                text.Text = PPSText(pps);

                Button ok = new Button();
                ok.Text = "OK";
                ok.DialogResult = DialogResult.OK;
                ok.Dock = DockStyle.Bottom;

                // The Fill text box is added before the Bottom button. WinForms docks the
                // later-added control first, so the button takes its strip at the bottom and the
                // text box fills the rest.
                dlg.Controls.Add(text);
                dlg.Controls.Add(ok);
                // Both Enter and Esc press the single OK button, and its DialogResult closes the
                // modal dialog.
                dlg.AcceptButton = ok;
                dlg.CancelButton = ok;
                dlg.ShowDialog(owner);
            }
        }
    }
}
