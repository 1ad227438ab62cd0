using System;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Text;

namespace BelriTia
{
    /// <summary>
    /// Typed values to and from bytes (the RPC argument and reply streams) and text (settings
    /// files).
    ///
    /// Binary form, little-endian: each value is a type byte followed by its data.
    ///   1 bool (1 byte, 0/1)  2 byte  3 short (2)  4 ushort (2)  5 int (4)  6 uint (4)
    ///   7 long (8)  8 ulong (8)  9 float (4, IEEE)  10 double (8, IEEE)
    ///   11 string: int32 byte count (-1 = null), then UTF-8 bytes
    ///   type | 0x80 is an array of that type: int32 element count (-1 = null), then the
    ///   elements' data without type bytes.
    /// The type numbers are also the OrdType codes.
    /// </summary>
    public static class MyMarshal
    {
        const int T_BOOL = 1;
        const int T_BYTE = 2;
        const int T_SHORT = 3;
        const int T_USHORT = 4;
        const int T_INT = 5;
        const int T_UINT = 6;
        const int T_LONG = 7;
        const int T_ULONG = 8;
        const int T_FLOAT = 9;
        const int T_DOUBLE = 10;
        const int T_STRING = 11;
        const int T_ARRAY = 0x80;

        static readonly Type[] s_types = new Type[] { null, typeof(bool), typeof(byte), typeof(short), typeof(ushort),
            typeof(int), typeof(uint), typeof(long), typeof(ulong), typeof(float), typeof(double), typeof(string) };

        /// <summary>
        /// The type code of a System.Type (0 if not supported).
        /// </summary>
        static int TypeCode(Type t)
        {
            if (t == null)
                return 0;
            if (t.IsArray)
            {
                if (t.GetArrayRank() != 1)
                    return 0;
                int ec = TypeCode(t.GetElementType());
                return (ec == 0 || (ec & T_ARRAY) != 0) ? 0 : ec | T_ARRAY;
            }
            for (int i = 1; i < s_types.Length; i++)
            {
                if (s_types[i] == t)
                    return i;
            }
            return 0;
        }

        /// <summary>
        /// The type code of a value; 0 for null or a type that can't be marshalled.
        /// </summary>
        public static int OrdType(object o)
        {
            return o == null ? 0 : TypeCode(o.GetType());
        }

        //
        // Binary
        //

        /// <summary>
        /// Marshals the arguments one after the other, each with its type. A null argument is
        /// written as a null string. Returns 0, or -176 for a type that can't be marshalled.
        /// </summary>
        public static int MarshalArgs(out byte[] buf, params object[] args)
        {
            buf = null;
            MemoryStream ms = new MemoryStream();
            BinaryWriter bw = new BinaryWriter(ms);

            for (int i = 0; i < args.Length; i++)
            {
                int rc = WriteValue(bw, args[i], true);
                if (rc < 0)
                    return rc;
            }
            bw.Flush();
            buf = ms.ToArray();
            return 0;
        }

        /// <summary>
        /// Marshals one value, with its type byte when withType is true. Returns 0, or -176 for a
        /// type that can't be marshalled.
        /// </summary>
        public static int MarshalArgsWT(out byte[] buf, bool withType, object val)
        {
            buf = null;
            MemoryStream ms = new MemoryStream();
            BinaryWriter bw = new BinaryWriter(ms);

            int rc = WriteValue(bw, val, withType);
            if (rc < 0)
                return rc;
            bw.Flush();
            buf = ms.ToArray();
            return 0;
        }

        static int WriteValue(BinaryWriter bw, object val, bool withType)
        {
            int code = val == null ? T_STRING : OrdType(val);
            if (code == 0)
                return ERR.RErr(ERR.WRONG_TYPE, "Can't marshal a value of type " + val.GetType().Name);

            if (withType)
                bw.Write((byte)code);

            if ((code & T_ARRAY) != 0)
            {
                Array a = (Array)val;
                bw.Write(a.Length);
                foreach (object e in a)
                    WriteScalar(bw, code & ~T_ARRAY, e);
            }
            else
            {
                WriteScalar(bw, code, val);
            }
            return 0;
        }

        static void WriteScalar(BinaryWriter bw, int code, object v)
        {
            switch (code)
            {
                case T_BOOL: bw.Write((byte)((bool)v ? 1 : 0)); break;
                case T_BYTE: bw.Write((byte)v); break;
                case T_SHORT: bw.Write((short)v); break;
                case T_USHORT: bw.Write((ushort)v); break;
                case T_INT: bw.Write((int)v); break;
                case T_UINT: bw.Write((uint)v); break;
                case T_LONG: bw.Write((long)v); break;
                case T_ULONG: bw.Write((ulong)v); break;
                case T_FLOAT: bw.Write((float)v); break;
                case T_DOUBLE: bw.Write((double)v); break;
                case T_STRING:
                    if (v == null)
                    {
                        bw.Write(-1);
                    }
                    else
                    {
                        byte[] b = Encoding.UTF8.GetBytes((string)v);
                        bw.Write(b.Length);
                        bw.Write(b);
                    }
                    break;
            }
        }

        public static int ParseArgs<T1>(byte[] args, ref T1 arg1)
        {
            int pos = 0;
            return ReadArg(args, ref pos, 1, ref arg1);
        }

        public static int ParseArgs<T1, T2>(byte[] args, ref T1 arg1, ref T2 arg2)
        {
            int pos = 0;
            int rc = ReadArg(args, ref pos, 1, ref arg1);
            if (rc < 0)
                return rc;
            return ReadArg(args, ref pos, 2, ref arg2);
        }

        public static int ParseArgs<T1, T2, T3>(byte[] args, ref T1 arg1, ref T2 arg2, ref T3 arg3)
        {
            int pos = 0;
            int rc = ReadArg(args, ref pos, 1, ref arg1);
            if (rc < 0)
                return rc;
            rc = ReadArg(args, ref pos, 2, ref arg2);
            if (rc < 0)
                return rc;
            return ReadArg(args, ref pos, 3, ref arg3);
        }

        public static int ParseArgs<T1, T2, T3, T4>(byte[] args, ref T1 arg1, ref T2 arg2, ref T3 arg3, ref T4 arg4)
        {
            int pos = 0;
            int rc = ReadArg(args, ref pos, 1, ref arg1);
            if (rc < 0)
                return rc;
            rc = ReadArg(args, ref pos, 2, ref arg2);
            if (rc < 0)
                return rc;
            rc = ReadArg(args, ref pos, 3, ref arg3);
            if (rc < 0)
                return rc;
            return ReadArg(args, ref pos, 4, ref arg4);
        }

        /// <summary>
        /// Reads the next value into val. Its type byte must be the type of T: otherwise -176.
        /// Data ending early gives -192. val is only written on success.
        /// </summary>
        static int ReadArg<T>(byte[] args, ref int pos, int argNum, ref T val)
        {
            int want = TypeCode(typeof(T));
            if (want == 0)
                return ERR.RErr(ERR.WRONG_TYPE, string.Format("Argument {0}: type {1} can't be unmarshalled", argNum, typeof(T).Name));

            if (args == null || pos >= args.Length)
                return ERR.RErr(ERR.PARSE_ERROR, string.Format("Argument {0} is missing", argNum));

            int got = args[pos];
            if (got != want)
                return ERR.RErr(ERR.WRONG_TYPE, string.Format("Argument {0}: expected {1}, got {2}", argNum, TypeName(want), TypeName(got)));

            int p = pos + 1;
            object o;
            if (!ReadValue(args, ref p, want, out o))
                return ERR.RErr(ERR.PARSE_ERROR, string.Format("Argument {0}: data too short", argNum));

            val = (T)o;
            pos = p;
            return 0;
        }

        static string TypeName(int code)
        {
            int ec = code & ~T_ARRAY;
            if (ec <= 0 || ec >= s_types.Length)
                return "unknown type " + code.ToString();
            return s_types[ec].Name + ((code & T_ARRAY) != 0 ? "[]" : "");
        }

        static bool ReadValue(byte[] b, ref int p, int code, out object o)
        {
            o = null;
            if ((code & T_ARRAY) != 0)
            {
                if (p + 4 > b.Length)
                    return false;
                int n = BitConverter.ToInt32(b, p);
                p += 4;
                if (n < 0)
                    return true;
                int ec = code & ~T_ARRAY;
                Array a = Array.CreateInstance(s_types[ec], n);
                for (int i = 0; i < n; i++)
                {
                    object e;
                    if (!ReadScalar(b, ref p, ec, out e))
                        return false;
                    a.SetValue(e, i);
                }
                o = a;
                return true;
            }
            return ReadScalar(b, ref p, code, out o);
        }

        static bool ReadScalar(byte[] b, ref int p, int code, out object o)
        {
            o = null;
            int[] sizes = new int[] { 0, 1, 1, 2, 2, 4, 4, 8, 8, 4, 8, 4 };
            if (p + sizes[code] > b.Length)
                return false;

            switch (code)
            {
                case T_BOOL: o = b[p] != 0; break;
                case T_BYTE: o = b[p]; break;
                case T_SHORT: o = BitConverter.ToInt16(b, p); break;
                case T_USHORT: o = BitConverter.ToUInt16(b, p); break;
                case T_INT: o = BitConverter.ToInt32(b, p); break;
                case T_UINT: o = BitConverter.ToUInt32(b, p); break;
                case T_LONG: o = BitConverter.ToInt64(b, p); break;
                case T_ULONG: o = BitConverter.ToUInt64(b, p); break;
                case T_FLOAT: o = BitConverter.ToSingle(b, p); break;
                case T_DOUBLE: o = BitConverter.ToDouble(b, p); break;
                case T_STRING:
                    {
                        int n = BitConverter.ToInt32(b, p);
                        if (n >= 0)
                        {
                            if (p + 4 + n > b.Length)
                                return false;
                            o = Encoding.UTF8.GetString(b, p + 4, n);
                            p += n;
                        }
                    }
                    break;
            }
            p += sizes[code];
            return true;
        }

        //
        // Text
        //

        const int ELEMS_PER_LINE = 16;

        /// <summary>
        /// The text of a value: TRUE/FALSE, decimal integers, round-trip floats, strings in double
        /// quotes. An array gives its elements separated by blanks, 16 to a string; the first
        /// string goes after the name, the others on lines of their own. Returns 0, or -176 for a
        /// type that can't be written.
        /// </summary>
        public static int WriteObjectToStringArray(object o, ref string[] ss)
        {
            int code = OrdType(o);
            if (code == 0)
                return ERR.RErr(ERR.WRONG_TYPE, "Can't write a value of this type");

            if ((code & T_ARRAY) == 0)
            {
                ss = new string[] { ScalarToString(code, o) };
                return 0;
            }

            Array a = (Array)o;
            List<string> lines = new List<string>();
            StringBuilder sb = new StringBuilder();
            for (int i = 0; i < a.Length; i++)
            {
                if (i % ELEMS_PER_LINE != 0)
                    sb.Append(' ');
                sb.Append(ScalarToString(code & ~T_ARRAY, a.GetValue(i)));
                if (i % ELEMS_PER_LINE == ELEMS_PER_LINE - 1 || i == a.Length - 1)
                {
                    lines.Add(sb.ToString());
                    sb.Length = 0;
                }
            }
            if (lines.Count == 0)
                lines.Add("");
            ss = lines.ToArray();
            return 0;
        }

        static string ScalarToString(int code, object v)
        {
            switch (code)
            {
                case T_BOOL:
                    return (bool)v ? "TRUE" : "FALSE";
                case T_FLOAT:
                    return ((float)v).ToString("R", CultureInfo.InvariantCulture);
                case T_DOUBLE:
                    return ((double)v).ToString("R", CultureInfo.InvariantCulture);
                case T_STRING:
                    return "\"" + (string)v + "\"";
                default:
                    return Convert.ToString(v, CultureInfo.InvariantCulture);
            }
        }

        /// <summary>
        /// Reads a value of obj's type from s; integers without a radix mark are read in radix
        /// (10 or 16). A scalar replaces obj. An array (blank or comma separated elements) comes
        /// back wrapped: obj becomes an object[] whose element 0 is the new array. Returns 0,
        /// -192 if the text can't be read, -311 for an integer out of the type's range, -176 for a
        /// type that can't be read.
        /// </summary>
        public static int ParseObjectFromString(string s, int radix, ref object obj)
        {
            int code = OrdType(obj);
            if (code == 0)
                return ERR.RErr(ERR.WRONG_TYPE, "Can't read a value of this type");

            if ((code & T_ARRAY) == 0)
            {
                object v;
                int rc = ParseScalar(s, radix, code, out v);
                if (rc < 0)
                    return rc;
                obj = v;
                return 0;
            }

            int ec = code & ~T_ARRAY;
            string[] tokens = FileIO.SplitLineIntoTokens(s, true);
            Array a = Array.CreateInstance(s_types[ec], tokens.Length);
            for (int i = 0; i < tokens.Length; i++)
            {
                object v;
                int rc = ParseScalar(tokens[i], radix, ec, out v);
                if (rc < 0)
                    return rc;
                a.SetValue(v, i);
            }
            obj = new object[] { a };
            return 0;
        }

        static int ParseScalar(string s, int radix, int code, out object v)
        {
            v = null;
            string t = s == null ? "" : s.Trim();

            switch (code)
            {
                case T_STRING:
                    if (t.Length >= 2 && t[0] == '"' && t[t.Length - 1] == '"')
                        t = t.Substring(1, t.Length - 2);
                    v = t;
                    return 0;

                case T_BOOL:
                    {
                        string u = t.ToUpper();
                        if (u == "" || u == "T" || u == "TRUE")
                            v = true;
                        else if (u == "F" || u == "FALSE")
                            v = false;
                        else
                        {
                            long n;
                            ulong m;
                            uint bits;
                            int r;
                            if (!Util.ParseNumber(t, 0, radix, false, out n, out m, out bits, out r))
                                return ERR.RErr(ERR.PARSE_ERROR, "Can't read a boolean from \"" + t + "\"");
                            v = n != 0;
                        }
                        return 0;
                    }

                case T_FLOAT:
                case T_DOUBLE:
                    {
                        double d = 0;
                        if (!Util.ParseDouble(t, 0, ref d))
                            return ERR.RErr(ERR.PARSE_ERROR, "Can't read a number from \"" + t + "\"");
                        if (code == T_FLOAT)
                            v = (float)d;
                        else
                            v = d;
                        return 0;
                    }

                default:
                    {
                        long n;
                        ulong m;
                        uint bits;
                        int r;
                        if (!Util.ParseNumber(t, 0, radix, false, out n, out m, out bits, out r))
                            return ERR.RErr(ERR.PARSE_ERROR, "Can't read an integer from \"" + t + "\"");
                        return ToIntType(n, r, code, t, out v);
                    }
            }
        }

        /// <summary>
        /// Converts to an integer type. A decimal value must lie in the type's range; a hex or
        /// binary value may also fill the type's whole bit width (FFFFh as a short is -1).
        /// </summary>
        static int ToIntType(long n, int radix, int code, string t, out object v)
        {
            v = null;
            long min, max, umax;
            switch (code)
            {
                case T_BYTE: min = 0; max = byte.MaxValue; umax = byte.MaxValue; break;
                case T_SHORT: min = short.MinValue; max = short.MaxValue; umax = ushort.MaxValue; break;
                case T_USHORT: min = 0; max = ushort.MaxValue; umax = ushort.MaxValue; break;
                case T_INT: min = int.MinValue; max = int.MaxValue; umax = uint.MaxValue; break;
                case T_UINT: min = 0; max = uint.MaxValue; umax = uint.MaxValue; break;
                case T_LONG: min = long.MinValue; max = long.MaxValue; umax = long.MaxValue; break;
                default: // ulong
                    if (n < 0 && radix == 10)
                        return ERR.RErr(ERR.OUT_OF_RANGE, "Value out of range: " + t);
                    v = unchecked((ulong)n);
                    return 0;
            }

            if (n < min || n > (radix == 10 ? max : umax))
                return ERR.RErr(ERR.OUT_OF_RANGE, "Value out of range: " + t);

            switch (code)
            {
                case T_BYTE: v = (byte)n; break;
                case T_SHORT: v = unchecked((short)n); break;
                case T_USHORT: v = (ushort)n; break;
                case T_INT: v = unchecked((int)n); break;
                case T_UINT: v = (uint)n; break;
                default: v = n; break;
            }
            return 0;
        }

        public static bool IsArray(object o)
        {
            return o is Array;
        }

        /// <summary>
        /// The length of an array, or -1 for anything else.
        /// </summary>
        public static int GetLengthOfObjectArray(object o)
        {
            Array a = o as Array;
            return a == null ? -1 : a.Length;
        }

        public static int GetElemInObjectArray(object o, int inx, ref object elem)
        {
            Array a = o as Array;
            if (a == null || inx < 0 || inx >= a.Length)
                return ERR.RErr(ERR.OUT_OF_RANGE, "Array index out of range: " + inx.ToString());
            elem = a.GetValue(inx);
            return 0;
        }

        public static int SetElemInObjectArray(object o, int inx, object elem)
        {
            Array a = o as Array;
            if (a == null || inx < 0 || inx >= a.Length)
                return ERR.RErr(ERR.OUT_OF_RANGE, "Array index out of range: " + inx.ToString());
            try
            {
                a.SetValue(elem, inx);
            }
            catch (InvalidCastException)
            {
                return ERR.RErr(ERR.WRONG_TYPE, "Array element of the wrong type");
            }
            return 0;
        }

        /// <summary>
        /// Replaces the array in o by one of length n with the same element type, keeping the
        /// elements that fit.
        /// </summary>
        public static int ResizeObjectArray(int n, ref object o)
        {
            Array a = o as Array;
            if (a == null || n < 0)
                return ERR.RErr(ERR.ILLEGAL_PARAMETER, "Can't resize: not an array");
            Array b = Array.CreateInstance(a.GetType().GetElementType(), n);
            Array.Copy(a, b, Math.Min(n, a.Length));
            o = b;
            return 0;
        }
    }
}
