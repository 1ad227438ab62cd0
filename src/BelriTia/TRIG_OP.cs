namespace BelriTia
{
    /// <summary>
    /// Trigger term compare operators, in the order of the operator combo ("==", "!=", ...).
    /// </summary>
    public enum TRIG_OP
    {
        EQ = 0
    }
}
