/*
 * Keeps the program's last error as a shared static code and message, and gives names to the
 * integer error codes as constants. RErr records a code with its message and returns the code, so
 * a caller can set the error and return it in one statement. ErrID maps a code back to its
 * constant's name by reflection.
 */
using System;
using System.Reflection;

/// <summary>
/// Last error of the program: code and message, plus the named error codes.
/// </summary>
public class ERR
{
    public const int NO_ERROR = 0;
    public const int GENERAL_ERROR = -1;
    public const int FILE_NOT_FOUND = -105;
    public const int FILE_READ_ERROR = -107;
    public const int ILLEGAL_PARAMETER = -108;
    public const int BAD_MAGIC_NUMBER = -110;
    public const int DDR_ADDRESS_ERROR = -111;
    public const int DDR_NOT_DONE = -112;
    public const int VERIFY_MISMATCH = -113;
    public const int ABORTED = -114;
    public const int TIMED_OUT = -115;
    public const int SEMAPHORE_BUSY = -116;
    public const int NO_SERIAL_NUMBER = -118;
    public const int BAD_SECURITY_HEADER = -121;
    public const int SESSION_CHANGED = -148;
    public const int WRONG_TYPE = -176;
    public const int NOT_IMPLEMENTED = -179;
    public const int CALIBRATION_NOT_AVAIL = -180;
    public const int PARSE_ERROR = -192;
    public const int NAME_NOT_FOUND = -193;
    public const int CONVERSION_ERROR = -196;
    public const int BUSY = -197;
    public const int OUT_OF_MEMORY = -198;
    public const int OUT_OF_RANGE = -311;
    public const int HS_SEGMENT_AT_END = -316;
    public const int NO_ERROR_MESSAGE = -999;

    public static int m_errorCode = 0;
    public static string m_errorMsg = "";

    /// <summary>
    /// Overwrites any earlier error, so only the latest call's code and message remain.
    /// </summary>
    public static int RErr(int code, string msg)
    {
        m_errorCode = code;
        m_errorMsg = msg;
        return code;
    }

    /// <summary>
    /// The name of an error code, or the number when no constant has that value.
    /// </summary>
    public static string ErrID(int code)
    {
        foreach (FieldInfo fi in typeof(ERR).GetFields(BindingFlags.Public | BindingFlags.Static))
        {
            // IsLiteral keeps only const fields, which skips m_errorCode; for example, ErrID(-115)
            // gives "TIMED_OUT" and ErrID(-5) gives "-5".
            if (fi.IsLiteral && fi.FieldType == typeof(int) && (int)fi.GetRawConstantValue() == code)
                return fi.Name;
        }
        return code.ToString();
    }
}
