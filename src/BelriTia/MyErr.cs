/*
 * Two named result codes: NONE as zero and GENERAL as minus one.
 */
namespace BelriTia
{
    public enum MyErr
    {
        NONE = 0,
        GENERAL = -1
    }
}
