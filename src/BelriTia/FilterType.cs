namespace BelriTia
{
    /// <summary>
    /// Quick filters of the disassembly window; the values are the term-list opcodes the form
    /// builds them with (CMD_ADD_EQUAL .. CMD_SAME_MNEM_AND_VALUE).
    /// </summary>
    public enum FilterType
    {
        EXCLUDE_ALL_BUT_FRAME_STARTS = 13,
        EXCLUDE_ALL_BUT_SAME_MNEM = 14,
        EXCLUDE_ALL_BUT_SAME_VAL = 15,
        EXCLUDE_ALL_BUT_SAME_MNEM_AND_VAL = 16
    }
}
