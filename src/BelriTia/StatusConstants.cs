namespace BelriTia
{
    /// <summary>
    /// Status codes returned by the instrument helpers; the negative ones are errors.
    /// </summary>
    public class StatusConstants
    {
        public const int NO_ERROR = 0;
        public const int PELNOFEN_ERROR_ILLEGAL_PARAMETER = ERR.ILLEGAL_PARAMETER;
        public const int CALIBRATION_NOT_AVAIL = ERR.CALIBRATION_NOT_AVAIL;
    }
}
