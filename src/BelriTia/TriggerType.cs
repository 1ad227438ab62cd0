namespace BelriTia
{
    /// <summary>
    /// Hardware trigger modes, numbered as the trigger type combo and FPGA.TRIG_ON_* are (0 to 11).
    /// The values are the ones the control form's uses call for; several names differ from the
    /// combo label of the same number (5 "CRC Error", 6 "ECC Error", 7 "Burst Error",
    /// 8 "Any Error", 9 "Immediately").
    /// </summary>
    public enum TriggerType
    {
        CmdDecoded = 1,
        ECCError = 5,
        LongPkt = 6,
        CRCError = 7,
        ShortPkt = 8,
        HS = 9,
        GPInput0 = 10,
        GPInput1 = 11
    }
}
