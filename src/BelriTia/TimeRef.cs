namespace BelriTia
{
    /// <summary>
    /// Time display references, compared with DPhyMgr.m_timeDispMode (1 start, 2 previous,
    /// 3 trigger, 4 cursor 1, 5 cursor 2). No display mode shows the cursor 1 to 2 delta, so
    /// Cursor12Delta has a value of its own.
    /// </summary>
    public static class TimeRef
    {
        public const int Triggermark = 3;
        public const int Cursor1mark = 4;
        public const int Cursor2mark = 5;
        public const int Cursor12Delta = 6;
    }
}
