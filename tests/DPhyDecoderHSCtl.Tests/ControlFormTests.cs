using System;
using System.IO;
using System.Linq;
using System.Net;
using System.Net.Sockets;
using System.Reflection;
using System.Text.RegularExpressions;
using System.Threading.Tasks;
using System.Windows.Forms;
using BelriTia;
using CyUSB;
using DPhyDecoderHS;
using Xunit;

/// <summary>
/// The control form's jobs, each through the form as MainForm makes it, connected to
/// the stand-in unit 1234, whose registers (and the words it latched on the strobes) show what
/// the form sent. RPC goes over 127.0.0.1 while the test thread runs the UI message loop.
/// </summary>
[Collection("Instrument")]
public class ControlFormTests : IDisposable
{
    const BindingFlags Any = BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.Instance;
    const double PS_PER_TAP = (18000 - 9050) / 1023.0;     // the unit's EEPROM clock delay line

    readonly ProgramUnderTest m_p = new ProgramUnderTest();
    int m_port;

    public ControlFormTests()
    {
        // connected, and past the first poll, which sends the settings again and takes up the
        // measured bit rate
        if (Ctl.m_serNum != 1234 || !ProgramUnderTest.Pump(() => !Ctl.m_firstTimerTick && Ctl.m_hsBitRate == 1000 && Count(5) > 0, 10000))
        {
            m_p.Dispose();
            Assert.Fail("Not connected to unit 1234, or no poll: " + m_p.Main.GetStatus());
        }
    }

    public void Dispose()
    {
        Environment.SetEnvironmentVariable("DPHYHS_CAPTURE_FILE", null);
        if (m_port != 0)
            Ctl.SetRPCEnable(false);
        m_p.Dispose();
        G.m_standard = 0;                   // statics outlive the program: back to DSI
        G.m_isDSI = true;
        G.m_isCSI = false;
    }

    DPhyDecoderHSCtlForm Ctl { get { return m_p.Ctl; } }

    T Field<T>(string name) { return (T)typeof(DPhyDecoderHSCtlForm).GetField(name, Any).GetValue(Ctl); }

    static uint Reg(int r) { return Instrument.Unit.m_reg[r]; }

    static void Leave(Control c) { typeof(Control).GetMethod("OnLeave", Any).Invoke(c, new object[] { EventArgs.Empty }); }

    string Status { get { return m_p.Main.GetStatus(); } }

    Label Result(int row) { return (Label)Ctl.m_statusGrid[row][5]; }

    long Count(int row) { long n; return long.TryParse(Result(row).Text, out n) ? n : -1; }

    long ErrCount(int row) { long n; return long.TryParse(Ctl.m_statusGrid[row][2].Text, out n) ? n : -1; }

    /// <summary>A response message byte as the LP states go out: per bit, LSB first, 2 (one) or 1 (zero) then 0.</summary>
    static uint LpWord(byte b)
    {
        uint w = 0;
        for (int i = 0; i < 8; i++)
            w |= (((b >> i) & 1) != 0 ? 2u : 1u) << (4 * i);
        return w;
    }

    int EnableRpc()
    {
        TcpListener l = new TcpListener(IPAddress.Loopback, 0);
        l.Start();
        m_port = ((IPEndPoint)l.LocalEndpoint).Port;
        l.Stop();
        return Ctl.SetRPCEnable(true, m_port);
    }

    /// <summary>One request over TCP; the reply's status, and its response bytes in resp.</summary>
    int Rpc(int cmd, out byte[] resp, params object[] args)
    {
        byte[] a;
        MyMarshal.MarshalArgs(out a, args);
        byte[] req = new byte[8 + a.Length];
        BitConverter.GetBytes(4 + a.Length).CopyTo(req, 0);
        BitConverter.GetBytes(cmd).CopyTo(req, 4);
        a.CopyTo(req, 8);
        Task<byte[]> t = Task.Run(() =>
        {
            using (TcpClient c = new TcpClient())
            {
                c.Connect(IPAddress.Loopback, m_port);
                NetworkStream s = c.GetStream();
                s.Write(req, 0, req.Length);
                return Read(s, BitConverter.ToInt32(Read(s, 4), 0));
            }
        });
        Assert.True(ProgramUnderTest.Pump(() => t.IsCompleted, 60000));
        MsgBox.m_autoResponseEnable = true;     // each command turns it off when done
        resp = t.Result.Skip(4).ToArray();
        return BitConverter.ToInt32(t.Result, 0);
    }

    int Rpc(int cmd, params object[] args)
    {
        byte[] resp;
        return Rpc(cmd, out resp, args);
    }

    static byte[] Read(Stream s, int n)
    {
        byte[] b = new byte[n];
        for (int off = 0; off < n; )
        {
            int got = s.Read(b, off, n - off);
            Assert.True(got > 0);
            off += got;
        }
        return b;
    }

    /// <summary>The reply's error message (the first of its two closing strings).</summary>
    static string ErrMsg(byte[] resp)
    {
        string err = null, status = null;
        Assert.Equal(0, MyMarshal.ParseArgs(resp, ref err, ref status));
        return err;
    }

    /// <summary>A getter's value, marshalled with its type inside the reply's first byte array.</summary>
    static T Payload<T>(byte[] resp)
    {
        byte[] p = null;
        string err = null, status = null;
        T val = default(T);
        Assert.Equal(0, MyMarshal.ParseArgs(resp, ref p, ref err, ref status));
        Assert.Equal(0, MyMarshal.ParseArgs(p, ref val));
        return val;
    }

    /// <summary>The records without their first 8 bytes (lane state, time), which the decoder rewrites.</summary>
    static byte[] Unstamped(byte[] recs)
    {
        return recs.Where((b, i) => i % 32 >= 8).ToArray();
    }

    bool Idle()
    {
        return !Ctl.m_capturing && !Ctl.m_uploading && !m_p.Asm.IsUpdating();
    }

    [Fact]
    public void StatusPanelShowsTheUnitsCountsAndClearStartsThemAgain()
    {
        Assert.True(ProgramUnderTest.Pump(() => Count(5) > 10000, 5000));      // long packets, 20000/s since the last clear
        Assert.Equal("1000 Mbps", Result(9).Text);
        int lanes = Ctl.m_laneCnt;
        Assert.Equal(lanes.ToString(), Result(8).Text);
        Assert.Equal("Host", Result(10).Text);
        Assert.Equal("1000.0", Field<TextBox>("HSBitRateTextBox").Text);       // the rate follows the measured one
        long before = Count(5);

        ((Button)Ctl.m_statusGrid[0][0]).PerformClick();                         // Clear
        Assert.InRange(Count(5), 0, before / 2);
    }

    [Fact]   // Hold and Per Iter
    public void HoldFreezesThePanelAndPerIterationCountsOnlySinceTheLastPoll()
    {
        Button hold = (Button)Ctl.m_statusGrid[2][0];
        hold.PerformClick();
        Assert.Equal("Resume", hold.Text);
        string frozen = Result(5).Text;
        ProgramUnderTest.Pump(() => false, 1500);
        Assert.Equal(frozen, Result(5).Text);
        hold.PerformClick();

        Button delta = (Button)Ctl.m_statusGrid[4][0];
        delta.PerformClick();
        Assert.Equal("Totals", delta.Text);
        ProgramUnderTest.Pump(() => false, 3500);
        Assert.InRange(Count(5), 1, 45000);                                    // about one second's worth
    }

    [Fact]   // error LEDs and counts
    public void ErrorsOutsideTheClockWindowLightTheErrorLeds()
    {
        Button ecc = (Button)Ctl.m_statusGrid[0][2], eccSticky = (Button)Ctl.m_statusGrid[1][2];
        NumericUpDown adjust = Field<NumericUpDown>("HSClockAdjustUpDown");
        decimal inEye = adjust.Value;
        adjust.Value = inEye + 500;                                             // half a bit later: out of the unit's eye
        Assert.True(ProgramUnderTest.Pump(() => ecc.BackColor == Clr.DullRed && ErrCount(2) > 0, 5000));
        Assert.Equal(Clr.DullRed, eccSticky.BackColor);

        adjust.Value = inEye;                                                   // a new delay clears the counts
        Assert.Equal(Clr.LightGreenBlue, ecc.BackColor);
        Assert.Equal(Clr.LightGreenBlue, eccSticky.BackColor);
        Assert.Equal(0, ErrCount(2));
    }

    [Fact]
    public void SettingsChangedAndSentReachTheirRegisters()
    {
        Field<ComboBox>("LaneCntComboBox").SelectedIndex = 1;
        Field<ComboBox>("LaneMapCombo").SelectedItem = "3201";
        Field<ComboBox>("IdleTimeoutComboBox").SelectedItem = "1 ms";
        Field<CheckBox>("DisableSyncDetCheckBox").Checked = true;
        Field<CheckBox>("TrigOutOnCaptureOnlyCheckBox").Checked = false;
        Field<CheckBox>("AutoHSFreqCheckBox").Checked = false;
        Field<TextBox>("HSBitRateTextBox").Text = "800";
        Field<Button>("SendButton").PerformClick();

        Assert.Equal(2u, (Reg(4) >> 3) & 7);            // lanes
        Assert.Equal(0x3201u, Reg(62));                 // lane map
        Assert.Equal(200000u, Reg(54));                 // 1 ms in 5 ns counts
        Assert.NotEqual(0u, Reg(4) & (1u << 27));       // sync detection off
        Assert.NotEqual(0u, Reg(30) & (1u << 13));      // trigger out on every match
        Assert.Equal(800, Ctl.m_hsBitRate);
        Assert.Equal(6u | 30u << 8, Reg(51) & 0xFFFF);  // hold-off for > 130 Mbps, prepare wait
        Assert.Equal("", Field<Label>("ModifiedLabel").Text);
        Assert.Equal("Send configuration successful.", Status);
    }

    [Fact]   // the HS hold-off follows the bit rate typed in
    public void BitRateEnteredSetsTheHoldOffOfItsBand()
    {
        Field<CheckBox>("AutoHSFreqCheckBox").Checked = false;
        TextBox rate = Field<TextBox>("HSBitRateTextBox");
        foreach (var c in new[] { Tuple.Create("120", 24u), Tuple.Create("90", 36u) })
        {
            rate.Text = c.Item1;
            Leave(rate);
            Assert.Equal(c.Item2, Reg(51) & 0xFF);
        }
    }

    [Fact]   // settings that can't be read are refused with their message and not sent
    public void UnreadableSettingsAreRefusedWithTheirMessage()
    {
        Field<CheckBox>("AutoHSFreqCheckBox").Checked = false;
        TextBox rate = Field<TextBox>("HSBitRateTextBox");
        rate.Text = "abc";
        Leave(rate);
        Assert.Equal("Error parsing HS Bit Rate: abc", Status);
        Assert.Equal("Modified", Field<Label>("ModifiedLabel").Text);
        rate.Text = "1000";

        TextBox mask = (TextBox)Ctl.m_triggerGrid[1][3];
        mask.Text = "zz";
        Field<Button>("SendButton").PerformClick();
        Assert.Equal("Error parsing trigger mask for term 1 (mask = zz)", Status);
        mask.Text = "0000h";

        ((TextBox)Ctl.m_triggerGrid[2][5]).Text = "1FFFFh";
        Field<Button>("SendButton").PerformClick();
        Assert.Equal("Trigger value for term 2 (value = 1FFFFh) is out of range", Status);
        Assert.Equal("Modified", Field<Label>("ModifiedLabel").Text);
    }

    [Fact]
    public void TriggerOnAPacketTypeAndEquationReachesTheUnit()
    {
        Field<ComboBox>("TriggerTypeCombo").SelectedIndex = 1;                  // Packet Fields
        TreeView tree = Field<TreeView>("TriggerTreeView");
        Assert.True(tree.Enabled);
        tree.Nodes.Cast<TreeNode>().SelectMany(n => n.Nodes.Cast<TreeNode>()).First(n => n.Text == "Generic Long Write").Checked = true;
        for (int term = 1; term <= 3; term++)
            ((ComboBox)Ctl.m_triggerGrid[term][1]).SelectedItem = "DataType";
        TextBox eq = Field<TextBox>("TriggerEqTextBox");
        eq.Text = "1 & (2 | 3)";
        Field<Button>("SendButton").PerformClick();

        Assert.Equal(1u << 20 | 1u << 4, Reg(57) & 0xFFFFFF);                   // type 1, sniff
        Assert.Equal(new[] { 0x29, 0x69, 0xA9, 0xE9 }, Enumerable.Range(0, 1024).Where(i => Instrument.Unit.m_trigLkup[i] == 1));
        long table = 0;     // true where term 1 and term 2 or 3; terms 4-6 are unused (true)
        for (int c = 0; c < 64; c++)
            if ((c & 1) != 0 && (c & 6) != 0)
                table |= 1L << c;
        uint[] eqWords = { 0, 0, (uint)table, (uint)(table >> 32) };                // type 1: no mask
        Assert.Equal(eqWords, Instrument.Unit.m_trigEq);

        eq.Text = "1 & 7";
        Field<Button>("SendButton").PerformClick();
        Assert.Equal("Error: invalid character in trigger equation: '7'", Status);
        Assert.Equal(eqWords, Instrument.Unit.m_trigEq);
    }

    [Fact]   // the escape command trigger sends the user's terms and equation, not "any escape"
    public void EscapeCommandTriggerKeepsTheChosenCommands()
    {
        Field<ComboBox>("TriggerTypeCombo").SelectedIndex = 4;                  // Escape Command
        ((ComboBox)Ctl.m_triggerGrid[1][1]).SelectedItem = "ULPS";
        ((ComboBox)Ctl.m_triggerGrid[2][1]).SelectedItem = "LPDT";
        Field<TextBox>("TriggerEqTextBox").Text = "1 | 2";
        Field<Button>("SendButton").PerformClick();

        Assert.Equal(4u << 20, Reg(57) & 0xF00000);
        Assert.Equal(Enumerable.Repeat(0xEEEEEEEEu, 4), Instrument.Unit.m_trigEq);     // term 1 or term 2
    }

    [Fact]
    public void CalibrationCentresTheClockInTheUnitsWindow()
    {
        Field<Button>("CalDlyButton").PerformClick();

        Match m = Regex.Match(Status, @"^Best valid clock window found at (-?\d+) ps \(window size = (\d+) ps\)\.$");
        Assert.True(m.Success, Status);
        Assert.InRange(int.Parse(m.Groups[2].Value), 430, 570);                 // the unit's eye: 450..950 ps of each 1000
        double phase = ((Reg(58) & 0x3FF) * PS_PER_TAP) % 1000;
        Assert.InRange(phase, 640, 760);
        NumericUpDown adjust = Field<NumericUpDown>("HSClockAdjustUpDown");
        Assert.Equal(int.Parse(m.Groups[1].Value), (int)adjust.Value);

        uint tap = Reg(58) & 0x3FF;
        adjust.Value += 175;                                                    // 20 taps later
        Assert.InRange((int)(Reg(58) & 0x3FF) - (int)tap, 19, 21);
    }

    [Fact]
    public void ReceiveModeTerminationsAndLpPeriodGoToRegister60()
    {
        TabControl tabs = Field<TabControl>("TabCtl");
        tabs.SelectedTab = Field<TabPage>("ReceivePage");
        Field<CheckBox>("ReceiveModeCheckBox").Checked = true;
        Field<CheckBox>("CustomTerminationCheckBox").Checked = true;
        Field<RadioButton>("radioButton2").Checked = true;                      // lane 0: forced, sense set
        Field<RadioButton>("radioButton4").Checked = true;                      // lane 1: forced, sense clear
        Field<NumericUpDown>("LPStatePeriodUpDown").Value = 150;

        Assert.Equal(0x30103u, Reg(60) & 0x3FFFF);                              // receive mode, force 0+1, sense 0
        Assert.Equal(30u, Instrument.Unit.m_txMsg[9]);                          // each LP state 30 x 5
    }

    [Fact]   // hex tokens, -1 auto ECC, -2 auto CRC (BuildTxMsg), set over RPC
    public void ResponseMessagePacksItsBytesWithAutoEccAndCrc()
    {
        Field<CheckBox>("AutoLPDTCheckBox").Checked = false;
        Assert.Equal(0, EnableRpc());
        Assert.Equal(0, Rpc(45, "29 01 00 -1 5A -2"));

        Assert.Equal("29 01 00 -1 5A -2", Field<TextBox>("ResponseMsgTextBox").Text);
        byte[] pkt = CaptureRecords.LongPacket(0x29, new byte[] { 0x5A });      // header, ECC, payload, CRC
        Assert.Equal(pkt.Select(LpWord), Instrument.Unit.m_txMsg.Take(7));
        Assert.Equal(7u * 16, Instrument.Unit.m_txMsg[8]);                      // LP states
    }

    [Fact]   // auto LPDT (the default) sends the message as an escape-mode LPDT
    public void AutoLpdtWrapsTheMessageInAnLpdtEscape()
    {
        TextBox msg = Field<TextBox>("ResponseMsgTextBox");
        msg.Text = "05";
        Leave(msg);

        uint[] w = Instrument.Unit.m_txMsg;
        Func<int, uint> bits32 = pos => (uint)((((ulong)w[pos / 32 + 1] << 32) | w[pos / 32]) >> (pos % 32));
        Assert.Equal(0u, w[0] & 0xFFF);                                         // sync: twelve 0 bits
        Assert.Equal(0x12Eu, (w[0] >> 12) & 0xFFF);                             // states 2 3, then the escape entry 2 0 1 0
        Assert.Equal(LpWord(0x87), bits32(24));                                 // the LPDT escape code
        Assert.Equal(LpWord(0x05), bits32(56));
        Assert.Equal(53u, w[8]);                                                // and the exit: 2 3, 2 0 2, four 0
    }

    [Fact]   // messages BuildTxMsg can't make
    public void BadResponseMessagesAreRefusedWithTheirMessage()
    {
        Field<CheckBox>("AutoLPDTCheckBox").Checked = false;
        TextBox msg = Field<TextBox>("ResponseMsgTextBox");
        msg.Text = "05";
        Leave(msg);
        uint[] sent = (uint[])Instrument.Unit.m_txMsg.Clone();

        string[][] cases = {
            new[] { "01 02 -1", "Error: not enough bytes in response message preceding -1 for auto-ECC generation" },
            new[] { "-2", "Error: at least one byte is required in response message preceding -2 for auto-CRC generation" },
            new[] { "01 104", "Error: unexpected value in response message: 104" },
            new[] { "01 02 03 04 05 06 07 08 09", "Error: too many LP states in response message (max 128) " },
            new[] { "01 zz", "Error parsing response message: Can't parse value: zz" } };
        foreach (string[] c in cases)
        {
            msg.Text = c[0];
            Leave(msg);
            Assert.Equal(c[1], Status);
        }
        Assert.Equal(sent, Instrument.Unit.m_txMsg);
    }

    [Fact]
    public void ChangingToCsiReachesTheUnitAndTheDisassembly()
    {
        Field<ComboBox>("MIPIStandardComboBox").SelectedIndex = 1;              // CSI, "are you sure" answered Yes

        Assert.True(G.m_isCSI);
        Assert.NotEqual(0u, Reg(4) & 2);
        CheckedListBox types = (CheckedListBox)typeof(Disassembly.DisassemblyForm).GetField("FilterListBox", Any).GetValue(m_p.Asm);
        Assert.Contains("Frame Start", types.Items.Cast<string>());
        Assert.DoesNotContain("Set Display On", types.Items.Cast<string>());
        Assert.Contains("RGB Commands", Field<TreeView>("TriggerTreeView").Nodes.Cast<TreeNode>().Select(n => n.Text));
    }

    [Fact]
    public void CaptureRunUploadsTheRecordsAndTheTriggerOffset()
    {
        CaptureRecords recs = new CaptureRecords(2).Burst(CaptureRecords.ShortPacket(0x05, 0x29, 0x00), CaptureRecords.LongPacket(0x29, new byte[] { 1, 2, 3 }));
        byte[] cap = recs.ToArray();
        if (cap.Length % 64 != 0)
            cap = recs.Lp(1).ToArray();         // whole 64-byte words, as the unit uploads
        cap[2 * 32 + 31] |= 0x10;               // the trigger on record 2
        string fn = Path.GetTempFileName();
        try
        {
            CaptureRecords.WriteFile(fn, cap);
            Environment.SetEnvironmentVariable("DPHYHS_CAPTURE_FILE", fn);
            Assert.Equal(0, m_p.Asm.RunStopAbort(true, false, false));
            Assert.True(ProgramUnderTest.Pump(Idle, 20000));

            Assert.Equal(Unstamped(cap), Unstamped(Ctl.m_captureData));
            Assert.Equal(64, Ctl.m_traceTrigOff);
            Assert.Equal(2, m_p.Asm.m_dphyData.GetPacketCount());
        }
        finally
        {
            File.Delete(fn);
        }
    }

    [Fact]
    public void RpcClientGetsRunStatusAndSetsTheLaneCount()
    {
        Assert.Equal(0, EnableRpc());
        byte[] resp;
        Assert.Equal(0, Rpc(171, out resp));                                    // idle
        Assert.Equal(0, Payload<int>(resp));

        Assert.Equal(0, Rpc(36, 2));
        Assert.Equal(2u, (Reg(4) >> 3) & 7);
        Assert.Equal(2, Rpc(68));
    }

    [Fact]   // only run status and run/stop/abort while a capture runs
    public void SettingsAreRefusedWhileACaptureRuns()
    {
        Assert.Equal(0, EnableRpc());
        Assert.Equal(0, Rpc(130, 1));           // Packet Fields: Run waits for the trigger
        Assert.Equal(0, Rpc(168));
        Assert.Equal(1, Rpc(171));
        Assert.Equal(-197, Rpc(36, 2));
        uint cfg = Reg(53);
        Field<CheckBox>("EscapeModeCheckBox").Checked = !Ctl.m_escapeMode;
        Assert.Equal("Can't send configuration while capture/upload is in progress.", ERR.m_errorMsg);
        Assert.Equal(cfg, Reg(53));

        Assert.Equal(0, Rpc(169));              // Stop: forced trigger, empty upload
        Assert.True(ProgramUnderTest.Pump(Idle, 20000));
        Assert.Equal(0, Rpc(171));
        Assert.Equal(0, Rpc(36, 2));
    }

    [Fact]   // idle timeout, a float in seconds
    public void IdleTimeoutOverRpcTakesTheFirstPeriodNotShorter()
    {
        Assert.Equal(0, EnableRpc());
        foreach (var c in new[] { Tuple.Create(0.001f, 200000u), Tuple.Create(0.002f, 2000000u), Tuple.Create(1f, 10000000u) })
        {
            Assert.Equal(0, Rpc(37, c.Item1));
            Assert.Equal(c.Item2, Reg(54));                                     // in 5 ns counts
        }
        byte[] resp;
        Assert.Equal(0, Rpc(69, out resp));
        Assert.Equal(0.05f, Payload<float>(resp));
    }

    [Fact]   // refused commands
    public void BadRpcCommandsGetTheirCodeAndMessage()
    {
        Assert.Equal(0, EnableRpc());
        uint lanes = Reg(4) & 0x38;
        byte[] resp;
        Assert.Equal(-108, Rpc(36, 5));
        Assert.Equal(lanes, Reg(4) & 0x38);
        Assert.Equal(-176, Rpc(36, out resp, "2"));
        Assert.Equal("Argument 1: expected Int32, got String", ErrMsg(resp));
        Assert.Equal(-3, Rpc(999));
    }

    [Fact]   // over RPC: equations that can't be used
    public void TriggerEquationsThatCantBeEvaluatedAreRefused()
    {
        Assert.Equal(0, EnableRpc());
        byte[] resp;
        Assert.Equal(-1, Rpc(129, out resp, "1 & (2 | 3"));
        Assert.Equal("Error: unbalanced parentheses in trigger equation.", ErrMsg(resp));
        Assert.Equal(-1, Rpc(129, out resp, ")1 & 2("));
        Assert.Equal("Error: can't evaluate trigger equation.", ErrMsg(resp));
        Assert.Equal("1 & 2 & 3 & 4 & 5 & 6", Ctl.m_trigEq);
    }

    [Fact]   // custom packet types
    public void CustomLongPacketTypeSetOverRpcJoinsTheTriggerTree()
    {
        Assert.Equal(0, EnableRpc());
        Assert.Equal(0, Rpc(33, new int[] { 0x30 }));
        TreeNode custom = Field<TreeView>("TriggerTreeView").Nodes.Cast<TreeNode>().First(n => n.Text == "Custom Commands");
        Assert.Contains("Custom Long Pkt: DataType = 30h", custom.Nodes.Cast<TreeNode>().Select(n => n.Text));
        byte[] resp;
        Assert.Equal(0, Rpc(65, out resp));
        Assert.Equal(new[] { 0x30 }, Payload<int[]>(resp));
    }

    [Fact]
    public void SimulatedCsiFramesGoToTheUnitsSimulator()
    {
        Field<ComboBox>("MIPIStandardComboBox").SelectedIndex = 1;
        Instrument.Unit.m_simRecords.Clear();
        typeof(MainForm).GetMethod("simulateAcquisitionToolStripMenuItem_Click", Any).Invoke(m_p.Main, new object[] { null, EventArgs.Empty });

        Assert.Equal(2u, Reg(64));                                              // simulator on
        var recs = Instrument.Unit.m_simRecords;
        Assert.Equal(new uint[] { 0xFFFFFFFF, 0xFFFFFFFF, 0xFFFF00FF, 0 }, recs[0]);
        // each burst: the start of transmission ends with a 0x04 flag record, then HS records (0xFC)
        var bursts = Enumerable.Range(0, recs.Count).Where(i => (recs[i][2] >> 24) == 0x04).ToList();
        Assert.Equal(3 * (2 + 110 * 3), bursts.Count);                          // 3 frames: FS, FE, 10 + 100 lines LS/line/LE
        // lane 0's bytes 4 and 5 (after 32 HS-zero bits): the sync byte and the data type of FS, LS, a blank line
        Assert.Equal(new uint[] { 0x00B8, 0x02B8, 0x11B8 }, bursts.Take(3).Select(b => recs[b + 3][0] & 0xFFFF));
    }
}
