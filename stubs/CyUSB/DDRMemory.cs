// Part of the plain instrument stand-in behind the CyUSB stand-in (see Instrument.cs): the
// instrument's DDR memory, which cannot be had here.
using System;
using System.Collections.Generic;

namespace CyUSB
{
    /// <summary>
    /// Sparse byte store. A page that was never written reads zero. A page the memory test
    /// filled whole is kept as its pattern number until a byte in it is written.
    /// </summary>
    internal class DDRMemory
    {
        public const int PAGE_SIZE = 0x10000;

        public readonly long m_size;
        Dictionary<long, byte[]> m_pages = new Dictionary<long, byte[]>();
        Dictionary<long, uint> m_patPages = new Dictionary<long, uint>();

        public DDRMemory(long size)
        {
            m_size = size;
        }

        public bool InRange(long addr, long cnt)
        {
            return addr >= 0 && cnt >= 0 && addr + cnt <= m_size;
        }

        /// <summary>
        /// The memory test's word at byte address addr (a multiple of 4): the pattern number
        /// XOR the word address, so every word of a test differs from its neighbours.
        /// </summary>
        public static uint PatternWord(uint pat, long addr)
        {
            return pat ^ (uint)(addr >> 2);
        }

        static void PutWord(byte[] b, int off, uint w)
        {
            b[off] = (byte)w;
            b[off + 1] = (byte)(w >> 8);
            b[off + 2] = (byte)(w >> 16);
            b[off + 3] = (byte)(w >> 24);
        }

        // The bytes of page pg, made (from its pattern, or zero) when it has none yet.
        byte[] OwnPage(long pg)
        {
            byte[] p;
            if (m_pages.TryGetValue(pg, out p))
            {
                return p;
            }
            p = new byte[PAGE_SIZE];
            uint pat;
            if (m_patPages.TryGetValue(pg, out pat))
            {
                for (int i = 0; i < PAGE_SIZE; i += 4)
                {
                    PutWord(p, i, PatternWord(pat, pg * PAGE_SIZE + i));
                }
                m_patPages.Remove(pg);
            }
            m_pages[pg] = p;
            return p;
        }

        public void Write(long addr, byte[] src, int srcOff, int cnt)
        {
            while (cnt > 0)
            {
                long pg = addr / PAGE_SIZE;
                int inPg = (int)(addr % PAGE_SIZE);
                int n = Math.Min(cnt, PAGE_SIZE - inPg);
                Buffer.BlockCopy(src, srcOff, OwnPage(pg), inPg, n);
                addr += n;
                srcOff += n;
                cnt -= n;
            }
        }

        public void Read(long addr, byte[] dst, int dstOff, int cnt)
        {
            while (cnt > 0)
            {
                long pg = addr / PAGE_SIZE;
                int inPg = (int)(addr % PAGE_SIZE);
                int n = Math.Min(cnt, PAGE_SIZE - inPg);
                byte[] p;
                uint pat;
                if (m_pages.TryGetValue(pg, out p))
                {
                    Buffer.BlockCopy(p, inPg, dst, dstOff, n);
                }
                else if (m_patPages.TryGetValue(pg, out pat))
                {
                    // addresses are multiples of 32, so whole words are copied
                    for (int i = 0; i < n; i += 4)
                    {
                        PutWord(dst, dstOff + i, PatternWord(pat, addr + i));
                    }
                }
                else
                {
                    Array.Clear(dst, dstOff, n);
                }
                addr += n;
                dstOff += n;
                cnt -= n;
            }
        }

        /// <summary>
        /// The memory test's write: [addr, addr+cnt) gets pattern pat (addr and cnt multiples of
        /// 64).
        /// </summary>
        public void FillPattern(long addr, long cnt, uint pat)
        {
            while (cnt > 0)
            {
                long pg = addr / PAGE_SIZE;
                int inPg = (int)(addr % PAGE_SIZE);
                int n = (int)Math.Min(cnt, PAGE_SIZE - inPg);
                if (n == PAGE_SIZE)
                {
                    m_pages.Remove(pg);
                    m_patPages[pg] = pat;
                }
                else
                {
                    byte[] p = OwnPage(pg);
                    for (int i = 0; i < n; i += 4)
                    {
                        PutWord(p, inPg + i, PatternWord(pat, addr + i));
                    }
                }
                addr += n;
                cnt -= n;
            }
        }

        /// <summary>
        /// The memory test's read: compares [addr, addr+cnt) with pattern pat. Returns the byte
        /// offset of the first word that differs, or -1; mask gets the bits that differ there.
        /// </summary>
        public long ComparePattern(long addr, long cnt, uint pat, out uint mask)
        {
            mask = 0;
            long start = addr;
            byte[] tmp = new byte[PAGE_SIZE];
            while (cnt > 0)
            {
                long pg = addr / PAGE_SIZE;
                int inPg = (int)(addr % PAGE_SIZE);
                int n = (int)Math.Min(cnt, PAGE_SIZE - inPg);
                uint pgPat;
                if (!(m_patPages.TryGetValue(pg, out pgPat) && pgPat == pat))
                {
                    Read(addr, tmp, 0, n);
                    for (int i = 0; i < n; i += 4)
                    {
                        uint w = BitConverter.ToUInt32(tmp, i);
                        uint x = w ^ PatternWord(pat, addr + i);
                        if (x != 0)
                        {
                            mask = x;
                            return addr + i - start;
                        }
                    }
                }
                addr += n;
                cnt -= n;
            }
            return -1;
        }
    }
}
