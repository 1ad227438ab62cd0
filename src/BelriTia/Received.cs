namespace BelriTia
{
    /// <summary>
    /// Trigger kinds with special handling when the trigger set-up is sent.
    /// </summary>
    public class Received
    {
        /// <summary>
        /// LKUP is the packet-lookup trigger (trigger type 1, "Packet Fields") and LP_ESC the escape
        /// command trigger (type 4). This instrument has no remote-command trigger type, so
        /// MIPI_REMOTE matches none of its types 0 to 11.
        /// </summary>
        public enum TRIGGER_TYPE
        {
            LKUP = 1,
            LP_ESC = 4,
            MIPI_REMOTE = -1
        }
    }
}
