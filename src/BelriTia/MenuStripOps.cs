namespace BelriTia
{
    /// <summary>
    /// Opcodes of the disassembly grid's context menu and keys. The numbers are the ones the menu
    /// handlers pass; SEARCH_DOWN .. FILTER_UP are the "same frame start / mnemonic / value"
    /// searches (13 to 16) and NEXT_SEARCH is the next-search opcode (18).
    /// </summary>
    public enum MenuStripOps
    {
        SHOW_COLUMN_SUBSET = 0,
        REMOVE_COLUMNS = 1,
        PROPERTIES = 2,
        SELECT_ALL = 3,
        GOTO_CUR1 = 5,
        GOTO_CUR2 = 6,
        GOTO_TRIG = 7,
        GOTO_SAM = 8,
        MOVE_CUR1 = 10,
        MOVE_CUR2 = 11,
        SEARCH_DOWN = 13,
        SEARCH_UP = 14,
        FILTER_DOWN = 15,
        FILTER_UP = 16,
        NEXT_SEARCH = 18
    }
}
