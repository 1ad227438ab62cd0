/*
 * Decodes hand-built captures through DPhyMgr, with no window shown, and checks the decoded
 * mnemonics, payload bytes and ECC/CRC flags. Decode must set the global standard flags and the
 * long-packet lookup before ProcessData, and must run AllocBufs before BuildLogMapping. Mnemonics
 * and Field then read the result through the log row mapping.
 */
using System.Linq;
using System.Windows.Forms;
using Disassembly;
using DPhyDecoderHS;
using Xunit;

/// <summary>
/// The capture decoder as the disassembly window drives it (ProcessAndDisplayData): DPhyData.ProcessData,
/// then DPhyMgr.AllocBufs and the log map, and the grid's cell text.
/// </summary>
public class DecoderTests
{
    /// <summary>
    /// G and the lookup live in statics, so each call overwrites what an earlier decode left there.
    /// </summary>
    static DPhyMgr Decode(byte[] capture, bool csi)
    {
        G.m_standard = csi ? 1 : 0;
        G.m_isCSI = csi;
        G.m_isDSI = !csi;
        G.mainFrm = new MainForm();
        G.mainFrm.m_dphyDecoderHSCtlForm = new DPhyDecoderHSCtlForm();
        G.mainFrm.m_dphyDecoderHSCtlForm.BuildLongPktLkup();

        DPhyMgr mgr = new DPhyMgr();
        mgr.Init(new DataGridView(), true);
        mgr.m_dphyData.SetOptions(new DisassemblyOptions());
        Assert.Equal(0, mgr.m_dphyData.ProcessData(capture, 0, 0, 0));
        Assert.Equal(0, mgr.AllocBufs());
        mgr.BuildLogMapping(null);
        return mgr;
    }

    static string[] Mnemonics(DPhyMgr mgr)
    {
        int mnemCol = mgr.FindColDesc("Mnem").columnIndex;
        // Log rows count from 1, so Range(1, n) reads rows 1 to n: for the two-packet sample, rows
        // 1 and 2.
        return Enumerable.Range(1, mgr.GetLogRowCount()).Select(row => mgr.GetLogCellText(row, mnemCol)).ToArray();
    }

    static long Field(DPhyMgr mgr, int logRow, string name)
    {
        bool inRec;
        int bits;
        // inRec must come back true, so a field the record does not carry fails here instead of
        // yielding a stray value.
        long v = mgr.GetFieldValue(mgr.FindColDesc(name), mgr.LogRowInxToRecInx(logRow), out inRec, out bits);
        Assert.True(inRec);
        return v;
    }

    [Fact]
    public void DsiBurstGivesItsPacketsWithTypesAndGoodChecks()
    {
        DPhyMgr mgr = Decode(CaptureRecords.Sample(false, 2), false);

        Assert.Equal(new[] { "Set Display On", "Generic Long Write" }, Mnemonics(mgr));
        byte[] longPkt = null;
        mgr.m_dphyData.GetPacketData(1, ref longPkt);
        // Skip(4) passes the 4-byte packet header, leaving the 8 payload bytes.
        Assert.Equal(new byte[] { 0x10, 0x21, 0x32, 0x43, 0x54, 0x65, 0x76, 0x87 }, longPkt.Skip(4).Take(8));
        Assert.Equal(1, Field(mgr, 1, "ECCOk"));
        Assert.Equal(1, Field(mgr, 2, "ECCOk"));
        Assert.Equal(1, Field(mgr, 2, "CRCOk"));

        // the header at or after a record, from either side of the last header found
        DPhyData d = mgr.m_dphyData;
        d.m_lastUsedHdrRecInx = 1;
        Assert.Equal(1, d.FindSubsequentHdrRecInx(d.m_hdrRecs[1].asmRecInx));
        // With the last header set to index 1, a search from header 0's record must go back to 0
        // rather than return 1.
        Assert.Equal(0, d.FindSubsequentHdrRecInx(d.m_hdrRecs[0].asmRecInx));

        // a DCS short write, and a compression mode packet, cut to their first byte at the burst's end
        foreach (byte cut in new byte[] { 0x05, 0x07 })
        {
            // The single trailing byte must neither fail ProcessData nor displace the complete
            // packet before it.
            mgr = Decode(new CaptureRecords(2).Burst(CaptureRecords.ShortPacket(0x05, 0x29, 0x00), new[] { cut }).ToArray(), false);
            Assert.Equal("Set Display On", Mnemonics(mgr)[0]);
        }
    }

    [Fact]
    public void ChangedPayloadByteIsFlaggedAsCrcError()
    {
        DPhyMgr mgr = Decode(CaptureRecords.Sample(false, 2, true), false);

        Assert.Equal("Generic Long Write", Mnemonics(mgr)[1]);
        Assert.Equal(1, Field(mgr, 2, "ECCOk"));
        Assert.Equal(0, Field(mgr, 2, "CRCOk"));
        Assert.Contains(mgr.m_dphyData.m_packetCounts, c => c.arg2 == DPhyData.DT_FLAG_CRC_ERR_PACKETS && c.arg4 == 1);
    }
}
