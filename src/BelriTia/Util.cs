using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Globalization;
using System.Reflection;
using System.Threading;
using System.Windows.Forms;

namespace BelriTia
{
    /// <summary>
    /// Small helpers shared by the whole program: callback delegates, number parsing, clamping,
    /// time strings, reflection look-ups on constant sets, control lists and sleeps.
    /// </summary>
    public static class Util
    {
        public delegate void CallbackB(bool b);
        public delegate void CallbackS(string s);
        public delegate int CallbackRetI();
        public delegate int CallbackIRetI(int i);
        public delegate bool CallbackIRetB(int i);
        public delegate int CallbackORetI(object o);
        public delegate string CallbackORetS(object o);

        //
        // Parsing
        //

        /// <summary>
        /// Parses a floating point number, in the current culture or, failing that, the invariant
        /// one. Leading and trailing blanks are ignored.
        /// </summary>
        public static bool ParseDouble(string s, ref double val)
        {
            return ParseDouble(s, 0, ref val);
        }

        /// <summary>
        /// Parses a floating point number starting at character startInx of s.
        /// </summary>
        public static bool ParseDouble(string s, int startInx, ref double val)
        {
            if (s == null || startInx < 0 || startInx > s.Length)
                return false;

            string t = s.Substring(startInx).Trim();
            double d;
            if (double.TryParse(t, NumberStyles.Float, CultureInfo.CurrentCulture, out d) ||
                double.TryParse(t, NumberStyles.Float, CultureInfo.InvariantCulture, out d))
            {
                val = d;
                return true;
            }
            return false;
        }

        /// <summary>
        /// Parses an integer written in decimal, or in another radix marked by a suffix
        /// ('h' hex, 'b' binary, 'd' decimal) or a "0x" prefix.
        /// </summary>
        public static bool ParseIntRadix(string s, ref int val)
        {
            int radix = 10;
            return ParseIntRadix(s, 0, 10, ref val, ref radix);
        }

        /// <summary>
        /// radix holds the default radix on entry and the radix the text was read in on return.
        /// </summary>
        public static bool ParseIntRadix(string s, int startInx, ref int val, ref int radix)
        {
            return ParseIntRadix(s, startInx, radix, ref val, ref radix);
        }

        /// <summary>
        /// Parses an integer starting at character startInx of s. Without a radix mark the text
        /// is read in defRadix. An 'h' suffix or "0x" prefix always means hex; 'd' and 'b'
        /// suffixes mean decimal and binary unless defRadix is 16 (where they are hex digits).
        /// Hex and binary text may fill all 32 bits (FFFFFFFFh is -1); decimal must fit an int.
        /// usedRadix receives the radix the number was read in.
        /// </summary>
        public static bool ParseIntRadix(string s, int startInx, int defRadix, ref int val, ref int usedRadix)
        {
            long v;
            ulong mask;
            uint bits;
            int radix;

            if (!ParseNumber(s, startInx, defRadix, false, out v, out mask, out bits, out radix))
                return false;

            if (radix == 10)
            {
                if (v < int.MinValue || v > int.MaxValue)
                    return false;
            }
            else if (v < int.MinValue || v > uint.MaxValue)
            {
                return false;
            }

            val = unchecked((int)v);
            usedRadix = radix;
            return true;
        }

        /// <summary>
        /// Parses a 64-bit integer that may contain don't-care digits ('X', 'x' or '?') in hex or
        /// binary. Each don't-care digit reads as 0 in val and clears its bits in mask; every other
        /// bit of mask is set. bits receives the number of bits the digits cover (4 per hex digit,
        /// 1 per binary digit, the significant bits of a decimal value). The radix rules are those
        /// of ParseIntRadix with decimal as the default.
        /// </summary>
        public static bool ParseInt64RadixDontCare(string s, int startInx, ref long val, ref uint bits, ref ulong mask)
        {
            long v;
            ulong m;
            uint b;
            int radix;

            if (!ParseNumber(s, startInx, 10, true, out v, out m, out b, out radix))
                return false;

            val = v;
            bits = b;
            mask = m;
            return true;
        }

        /// <summary>
        /// Reads a value of type T (a number or bool type) from s; integers are decimal unless
        /// marked ("1Fh", "0x1F", "101b"). Returns 0, -192 if the text can't be read, -311 if the
        /// value is out of T's range.
        /// </summary>
        public static int ParseValFromString<T>(string s, ref T val) where T : struct
        {
            object o = default(T);
            int rc = MyMarshal.ParseObjectFromString(s, 10, ref o);
            if (rc < 0)
                return rc;
            val = (T)o;
            return 0;
        }

        /// <summary>
        /// Returns s without any of the characters in chars.
        /// </summary>
        public static string RemoveChars(string s, string chars)
        {
            if (s == null)
                return "";

            System.Text.StringBuilder sb = new System.Text.StringBuilder(s.Length);
            foreach (char c in s)
            {
                if (chars.IndexOf(c) < 0)
                    sb.Append(c);
            }
            return sb.ToString();
        }

        /// <summary>
        /// The common integer reader. Returns false when the text is empty, holds a character
        /// that is not a digit of its radix, or does not fit 64 bits.
        /// </summary>
        internal static bool ParseNumber(string s, int startInx, int defRadix, bool allowDontCare,
                                out long val, out ulong mask, out uint bits, out int radix)
        {
            val = 0;
            mask = ulong.MaxValue;
            bits = 0;
            radix = defRadix;

            if (s == null || startInx < 0 || startInx > s.Length)
                return false;

            string t = s.Substring(startInx).Trim();
            bool neg = false;

            if (t.StartsWith("-"))
            {
                neg = true;
                t = t.Substring(1).Trim();
            }
            else if (t.StartsWith("+"))
            {
                t = t.Substring(1).Trim();
            }

            if (t.StartsWith("0x") || t.StartsWith("0X"))
            {
                radix = 16;
                t = t.Substring(2);
            }
            else if (t.Length > 1)
            {
                char last = char.ToLower(t[t.Length - 1]);
                if (last == 'h')
                {
                    radix = 16;
                    t = t.Substring(0, t.Length - 1);
                }
                else if (defRadix != 16 && last == 'd')
                {
                    radix = 10;
                    t = t.Substring(0, t.Length - 1);
                }
                else if (defRadix != 16 && last == 'b')
                {
                    radix = 2;
                    t = t.Substring(0, t.Length - 1);
                }
            }

            if (t.Length == 0)
                return false;

            int bitsPerDigit = radix == 16 ? 4 : (radix == 2 ? 1 : 0);
            ulong acc = 0;
            ulong careMask = 0;

            foreach (char ch in t)
            {
                int digit;
                bool dontCare = false;

                if (ch >= '0' && ch <= '9')
                    digit = ch - '0';
                else if (ch >= 'a' && ch <= 'f' && radix == 16)
                    digit = ch - 'a' + 10;
                else if (ch >= 'A' && ch <= 'F' && radix == 16)
                    digit = ch - 'A' + 10;
                else if (allowDontCare && bitsPerDigit > 0 && (ch == 'x' || ch == 'X' || ch == '?'))
                {
                    digit = 0;
                    dontCare = true;
                }
                else
                    return false;

                if (digit >= radix)
                    return false;

                if (bitsPerDigit > 0)
                {
                    if ((acc >> (64 - bitsPerDigit)) != 0)
                        return false;
                    ulong digitMask = (1UL << bitsPerDigit) - 1;
                    acc = (acc << bitsPerDigit) | (uint)digit;
                    careMask = (careMask << bitsPerDigit) | (dontCare ? 0 : digitMask);
                    if (bits < 64)
                        bits += (uint)bitsPerDigit;
                }
                else
                {
                    if (acc > (ulong.MaxValue - (uint)digit) / 10)
                        return false;
                    acc = acc * 10 + (uint)digit;
                }
            }

            if (radix == 10)
            {
                if (acc > (neg ? 0x8000000000000000UL : (ulong)long.MaxValue))
                    return false;
                bits = 0;
                for (ulong a = acc; a != 0; a >>= 1)
                    bits++;
            }
            else
            {
                // Bits above the written digits are cared about (they must be 0).
                if (bits < 64)
                    careMask |= ~((1UL << (int)bits) - 1);
                mask = careMask;
            }

            val = unchecked((long)acc);
            if (neg)
                val = unchecked(-val);
            return true;
        }

        //
        // Clamping
        //

        /// <summary>
        /// Limits val to the range min..max. When max is below min, max wins.
        /// </summary>
        public static void Clip<T>(T min, T max, ref T val) where T : IComparable<T>
        {
            val = ClipVal(min, max, val);
        }

        public static T ClipVal<T>(T min, T max, T val) where T : IComparable<T>
        {
            if (val.CompareTo(min) < 0)
                val = min;
            if (val.CompareTo(max) > 0)
                val = max;
            return val;
        }

        /// <summary>
        /// True when min &lt;= val &lt;= max.
        /// </summary>
        public static bool InRange<T>(T min, T max, T val) where T : IComparable<T>
        {
            return val.CompareTo(min) >= 0 && val.CompareTo(max) <= 0;
        }

        //
        // Text
        //

        /// <summary>
        /// Formats a time in seconds with a unit chosen from its size (s, ms, us, ns or ps) and as
        /// many decimals as the resolution res (in seconds) calls for, e.g. (1.2345678e-3, 1e-9)
        /// gives "1.234568 ms" and (-2.5e-8, 1e-10) gives "-25.0 ns".
        /// </summary>
        public static string BuildTimeString(double sec, double res)
        {
            string[] units = new string[] { "s", "ms", "us", "ns", "ps" };
            double[] scales = new double[] { 1.0, 1e-3, 1e-6, 1e-9, 1e-12 };

            if (res <= 0)
                res = 1e-12;

            // Round to the resolution first so that the unit matches the digits shown.
            double t = Math.Round(sec / res) * res;
            double mag = Math.Abs(t);

            int u = 0;
            while (u < scales.Length - 1 && mag < scales[u] * (1 - 1e-9))
                u++;
            if (mag == 0)
            {
                // Zero takes the unit in which the resolution shows as 1 to 3 decimals.
                u = 0;
                while (u < scales.Length - 1 && scales[u] / res >= 1000)
                    u++;
            }

            int decimals = (int)Math.Ceiling(Math.Log10(scales[u] / res) - 1e-9);
            if (decimals < 0)
                decimals = 0;

            return (t / scales[u]).ToString("F" + decimals.ToString(), CultureInfo.InvariantCulture) + " " + units[u];
        }

        /// <summary>
        /// Looks up a field (a constant included) by exact name on obj's class and its bases.
        /// </summary>
        public static bool FindFieldValueInClass(object obj, string name, ref object val)
        {
            FieldInfo fi = obj.GetType().GetField(name, BindingFlags.Public | BindingFlags.NonPublic |
                BindingFlags.Static | BindingFlags.Instance | BindingFlags.FlattenHierarchy);
            if (fi == null)
                return false;

            val = fi.GetValue(fi.IsStatic ? null : obj);
            return true;
        }

        /// <summary>
        /// Finds the name of the first int field (a constant included) of obj's class or its bases
        /// holding val.
        /// </summary>
        public static bool FindIntFieldNameInClass(object obj, int val, ref string name)
        {
            FieldInfo[] fields = obj.GetType().GetFields(BindingFlags.Public | BindingFlags.Static |
                BindingFlags.Instance | BindingFlags.FlattenHierarchy);
            foreach (FieldInfo fi in fields)
            {
                if (fi.FieldType != typeof(int))
                    continue;
                if ((int)fi.GetValue(fi.IsStatic ? null : obj) == val)
                {
                    name = fi.Name;
                    return true;
                }
            }
            return false;
        }

        //
        // Controls
        //

        /// <summary>
        /// All controls of the collection and, recursively, all controls they contain.
        /// </summary>
        public static Control[] BuildControlList(Control.ControlCollection controls)
        {
            List<Control> list = new List<Control>();
            AddControls(controls, list);
            return list.ToArray();
        }

        static void AddControls(Control.ControlCollection controls, List<Control> list)
        {
            foreach (Control c in controls)
            {
                list.Add(c);
                AddControls(c.Controls, list);
            }
        }

        public static bool IsControlKeyPressed()
        {
            return (Control.ModifierKeys & Keys.Control) == Keys.Control;
        }

        /// <summary>
        /// Sets a property of a control or a tool strip item from any thread; the set runs on the
        /// thread that owns the control (for an item, the thread of the strip that holds it).
        /// </summary>
        public static void SetControlPropertyThreadSafe(object target, string propertyName, object value)
        {
            Control owner = target as Control;
            if (owner == null && target is ToolStripItem)
                owner = ((ToolStripItem)target).GetCurrentParent() ?? ((ToolStripItem)target).Owner;

            if (owner != null && owner.InvokeRequired)
            {
                owner.Invoke(new Action<object, string, object>(SetControlPropertyThreadSafe), target, propertyName, value);
                return;
            }

            target.GetType().InvokeMember(propertyName, BindingFlags.SetProperty, null, target, new object[] { value });
        }

        //
        // Timing
        //

        public static void Sleep(int ms)
        {
            Thread.Sleep(ms);
        }

        /// <summary>
        /// Waits ms milliseconds while the UI keeps handling its messages.
        /// </summary>
        public static void SleepDoEvents(int ms)
        {
            int start = Environment.TickCount;
            do
            {
                Application.DoEvents();
                int left = ms - (Environment.TickCount - start);
                if (left <= 0)
                    break;
                Thread.Sleep(Math.Min(left, 5));
            } while (true);
        }
    }
}
