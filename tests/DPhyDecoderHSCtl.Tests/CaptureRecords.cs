using System;
using System.Collections.Generic;
using System.Drawing;
using System.IO;

/// <summary>
/// Builds a capture as the instrument uploads it: 32-byte records (layout: the CaptRec* accessors
/// of DPhyData.cs). Use:
///
///     byte[] cap = new CaptureRecords(2)                        // lane count 1..4
///         .Burst(CaptureRecords.ShortPacket(0x05, 0x29, 0x00),
///                CaptureRecords.LongPacket(0x29, new byte[] { 1, 2, 3 }))
///         .ToArray();
///
/// - A capture starts with an LP stretch (LP-11 stop records).
/// - Burst(packets) adds an HS request record, the LP record flagged HS-Zero, one HS-Zero record,
///   the sync record (sync byte 0xB8 on each lane, then the packet bytes spread over the lanes,
///   16 bytes a record), the HS trail, and LP stop records again. All records carry the host flag;
///   the timestamps fit a 1 Gbit/s HS bit rate. CSI links carry one packet a burst.
/// - ShortPacket/LongPacket make packet bytes with their ECC and CRC, computed here, not by the
///   program. LongPacket(..., badByte) changes that payload byte after the CRC is made.
/// - Rgb888Frame(pixels) adds a CSI frame: Frame Start, one RGB888 line packet (0x24) a burst,
///   Frame End; pixels[line, x].
/// - Sample(csi, lanes, badPayloadByte) is a ready capture: DSI: one burst with a DCS short write
///   (Set Display On) and a generic long write of 8 bytes; CSI: a generic short packet and a long
///   non-image packet of 8 bytes, in two bursts. badPayloadByte spoils the long packet's first byte.
/// - WriteFile(fn, capture) writes a capture file for DPHYHS_CAPTURE_FILE: the records, nothing else.
/// </summary>
public class CaptureRecords
{
    const int TICKS_PER_LP_RECORD = 20;     // 100 ns in 5 ns ticks
    const int HS_BITS_PER_TICK = 5;         // 1 Gbit/s
    const int TRAIL_BYTES_PER_LANE = 12;

    readonly int m_lanes;
    readonly List<byte[]> m_records = new List<byte[]>();
    long m_time = 1000;

    public CaptureRecords(int lanes = 4)
    {
        m_lanes = lanes;
        Lp(4);
    }

    public static byte[] ShortPacket(int dataId, int data0, int data1)
    {
        byte[] p = { (byte)dataId, (byte)data0, (byte)data1, 0 };
        p[3] = Ecc(p);
        return p;
    }

    public static byte[] LongPacket(int dataId, byte[] payload, int badByte = -1)
    {
        byte[] p = new byte[payload.Length + 6];
        p[0] = (byte)dataId;
        p[1] = (byte)payload.Length;
        p[2] = (byte)(payload.Length >> 8);
        p[3] = Ecc(p);
        Array.Copy(payload, 0, p, 4, payload.Length);
        int crc = Crc(payload);
        p[p.Length - 2] = (byte)crc;
        p[p.Length - 1] = (byte)(crc >> 8);
        if (badByte >= 0)
            p[4 + badByte] ^= 0x5A;
        return p;
    }

    public static byte[] Sample(bool csi, int lanes = 4, bool badPayloadByte = false)
    {
        byte[] payload = { 0x10, 0x21, 0x32, 0x43, 0x54, 0x65, 0x76, 0x87 };
        int bad = badPayloadByte ? 0 : -1;
        CaptureRecords c = new CaptureRecords(lanes);
        if (csi)
            c.Burst(ShortPacket(0x08, 0x34, 0x12)).Burst(LongPacket(0x12, payload, bad));
        else
            c.Burst(ShortPacket(0x05, 0x29, 0x00), LongPacket(0x29, payload, bad));
        return c.ToArray();
    }

    public CaptureRecords Rgb888Frame(Color[,] pixels)
    {
        Burst(ShortPacket(0x00, 1, 0));
        for (int y = 0; y < pixels.GetLength(0); y++)
        {
            byte[] line = new byte[3 * pixels.GetLength(1)];
            for (int x = 0; x < pixels.GetLength(1); x++)
            {
                line[3 * x] = pixels[y, x].B;
                line[3 * x + 1] = pixels[y, x].G;
                line[3 * x + 2] = pixels[y, x].R;
            }
            Burst(LongPacket(0x24, line));
        }
        return Burst(ShortPacket(0x01, 1, 0));
    }

    public CaptureRecords Lp(int count)
    {
        for (int i = 0; i < count; i++)
            AddLp(1, 0x3FF, false);     // Stop, all lanes and the clock LP-11
        return this;
    }

    public CaptureRecords Burst(params byte[][] packets)
    {
        int laneBits = (1 << (2 * m_lanes)) - 1;
        AddLp(11, 0x3FF & ~laneBits | (0x155 & laneBits), false);     // HS-Rqst: data lanes LP-01
        long tHsZero = m_time;
        AddLp(12, 0x3FF & ~laneBits, true);                              // HS-Prepare, HS-Zero flag

        // bytes from the sync record on: sync bytes, packets, trail (byte n on lane n % lanes)
        List<byte> stream = new List<byte>();
        List<int> pktStarts = new List<int>();
        for (int l = 0; l < m_lanes; l++)
            stream.Add(0xB8);
        foreach (byte[] p in packets)
        {
            pktStarts.Add(stream.Count);
            stream.AddRange(p);
        }
        int trailStart = stream.Count;
        byte[] trail = new byte[m_lanes];
        for (int n = trailStart - m_lanes; n < trailStart; n++)
            trail[n % m_lanes] = (byte)((stream[n] & 0x80) != 0 ? 0x00 : 0xFF);   // inverse of the last bit
        while (stream.Count < trailStart + TRAIL_BYTES_PER_LANE * m_lanes || stream.Count % 16 != 0)
            stream.Add(trail[stream.Count % m_lanes]);

        AddHs(new byte[16], false);                                      // HS-Zero
        int firstDataRec = m_records.Count;
        for (int off = 0; off < stream.Count; off += 16)
            AddHs(stream.GetRange(off, 16).ToArray(), off == 0);
        for (int i = 0; i < packets.Length; i++)
        {
            int bit = 1 << (pktStarts[i] % 16);
            byte[] rec = m_records[firstDataRec + pktStarts[i] / 16];
            Or16(rec, 20, bit);                                          // header
            if (packets[i].Length > 4)
                Or16(rec, 22, bit);                                      // long packet
            Or16(rec, 24, bit);                                          // ECC ok
        }
        Or16(m_records[firstDataRec + trailStart / 16], 26, 1 << (trailStart % 16));

        // as the decoder counts them: 32 bits a lane for the HS-Zero record, the rest spread
        int bitsPerLane = 32 + 8 * (stream.Count / m_lanes);
        m_time = tHsZero + (bitsPerLane + HS_BITS_PER_TICK - 1) / HS_BITS_PER_TICK;
        return Lp(2);
    }

    public byte[] ToArray()
    {
        byte[] cap = new byte[32 * m_records.Count];
        for (int i = 0; i < m_records.Count; i++)
            Array.Copy(m_records[i], 0, cap, 32 * i, 32);
        return cap;
    }

    public static void WriteFile(string fn, byte[] capture)
    {
        File.WriteAllBytes(fn, capture);
    }

    void AddLp(int laneState, int lpState, bool hsZero)
    {
        byte[] r = new byte[32];
        r[1] = (byte)(laneState | (hsZero ? 0x80 : 0));
        r[2] = (byte)lpState;
        r[3] = (byte)(lpState >> 8);
        Array.Copy(BitConverter.GetBytes((uint)m_time), 0, r, 4, 4);
        r[31] = 0x08;                                                    // host
        m_records.Add(r);
        m_time += TICKS_PER_LP_RECORD;
    }

    void AddHs(byte[] data, bool sync)
    {
        byte[] r = new byte[32];
        Array.Copy(data, r, 16);
        r[16] = (byte)(sync ? 0x08 : 0);
        r[18] = (byte)(m_lanes << 4);
        r[31] = 0x48;                                                    // HS, host
        m_records.Add(r);
    }

    static void Or16(byte[] rec, int off, int bits)
    {
        rec[off] |= (byte)bits;
        rec[off + 1] |= (byte)(bits >> 8);
    }

    /// <summary>
    /// Header ECC: XOR of the 6-bit syndromes of the set data bits D0..D23.
    /// </summary>
    static byte Ecc(byte[] hdr)
    {
        int[] syndromes = { 0x07, 0x0B, 0x0D, 0x0E, 0x13, 0x15, 0x16, 0x19, 0x1A, 0x1C, 0x23, 0x25,
                            0x26, 0x29, 0x2A, 0x2C, 0x31, 0x32, 0x34, 0x38, 0x1F, 0x2F, 0x37, 0x3B };
        int d = hdr[0] | (hdr[1] << 8) | (hdr[2] << 16);
        int ecc = 0;
        for (int i = 0; i < 24; i++)
            if (((d >> i) & 1) != 0)
                ecc ^= syndromes[i];
        return (byte)ecc;
    }

    /// <summary>
    /// Payload CRC: x^16 + x^12 + x^5 + 1, LSB first, seed 0xFFFF.
    /// </summary>
    static int Crc(byte[] data)
    {
        int crc = 0xFFFF;
        foreach (byte b in data)
            for (int i = 0; i < 8; i++)
            {
                int fb = (crc ^ (b >> i)) & 1;
                crc >>= 1;
                if (fb != 0)
                    crc ^= 0x8408;
            }
        return crc;
    }
}
