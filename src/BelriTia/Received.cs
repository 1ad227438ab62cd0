namespace BelriTia
{
    /// <summary>
    /// Trigger kinds with special handling when the trigger set-up is sent.
    /// </summary>
    public class Received
    {
        /// <summary>
        /// LKUP is the packet-lookup trigger (trigger type 1, "Packet Fields"). LP_ESC and
        /// MIPI_REMOTE are trigger kinds this instrument does not have: their values lie outside
        /// its trigger types 0 to 11, so the escape command trigger (type 4) keeps the user's terms.
        /// </summary>
        public enum TRIGGER_TYPE
        {
            LKUP = 1,
            LP_ESC = 12,
            MIPI_REMOTE = 13
        }
    }
}
