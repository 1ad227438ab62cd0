/*
 * Keeps a list of named settings and saves them to, or loads them from, a text settings file. Each
 * setting has a current value, a default value, a type code and flags. Callers first register
 * settings with AddMap, which upper-cases the name and takes the type code from MyMarshal.OrdType;
 * lookups then match by upper-cased name. The get and set methods check the type code and report
 * failures both in the return value and in the shared ERR code and message. WriteFile writes a
 * fixed comment header and then a '# NAME value' entry for each save-enabled setting, with
 * internal ones after a '# INTERNAL' line; ReadFile parses such a file line by line back into the
 * current values.
 */
using System;
using System.Security.Principal;
using Microsoft.Win32;
using System.Windows.Forms;
using System.Collections.Generic;
using BelriTia;

/// <summary>
/// Holds settings in registration order; that order is the order WriteFile emits them in, and the
/// first match wins on lookup.
/// </summary>
public class ArgMapping
{

    /// <summary>
    /// One registered setting; m_name is stored upper-cased so lookups ignore case.
    /// </summary>
    public class ArgMap
    {
        public string m_name;
        public object m_value;
        /// <summary>
        /// Kept separately from m_value so ReadFile can hand it to the parser as a value of the
        /// setting's type, and so callers can read or reset the default.
        /// </summary>
        public object m_defaultValue;
        /// <summary>
        /// Code from MyMarshal.OrdType for the default value; SetValue and SetDefaultValue reject
        /// values whose code differs.
        /// </summary>
        public int m_type;
        public bool m_saveEnable;
        public bool m_loadEnable;
        /// <summary>
        /// Cleared for every setting at the start of ReadFile and set only when a value for this
        /// setting was parsed from the file.
        /// </summary>
        public bool m_loaded;
        /// <summary>
        /// Internal settings are written after the '# INTERNAL' line; on reading they are treated
        /// like any other setting.
        /// </summary>
        public bool m_internal;
    }

    //
    // Type data members
    //
    List<ArgMap> m_map = new List<ArgMap>();
    /// <summary>
    /// Upper-cased names from the last ReadFile that matched no registered setting; cleared by
    /// ReadFile and Clear.
    /// </summary>
    List<string> m_unknown = new List<string>();
   
    public ArgMapping()
    {
    }

    /// <summary>
    /// Registers a setting that is saved, loaded and not internal, with its type taken from the
    /// default value.
    /// </summary>
    public int AddMap(string name, object defaultValue)
    {
        return AddMap(name, defaultValue, true, true, false);
    }


    public int AddMap(string name, object defaultValue, bool saveEnable, bool loadEnable, bool internalVal)
    {
        int type = MyMarshal.OrdType(defaultValue);

        // A zero type code means the default value's type is not supported, so nothing is
        // registered and -1 is returned.
        if (type == 0)
            return -1;

        return AddMap(name, type, defaultValue, saveEnable, loadEnable, internalVal);
    }
   
    /// <summary>
    /// Always returns 0. Names are not checked for duplicates; a second setting with the same name
    /// is added but never found, because FindMap returns the first match.
    /// </summary>
    public int AddMap(string name, int type, object defaultValue, bool saveEnable, bool loadEnable, bool internalFlag)
    {
        ArgMap map = new ArgMap();

        map.m_name = name.ToUpper();
        map.m_type = type;
        map.m_value = defaultValue;
        map.m_defaultValue = defaultValue;
        map.m_saveEnable = saveEnable;
        map.m_loadEnable = loadEnable;
        map.m_internal = internalFlag;

        m_map.Add(map);

        return 0;
    }

    /// <summary>
    /// Removes only the first setting whose upper-cased name matches, then stops scanning, so a
    /// duplicate registration would survive.
    /// </summary>
    public bool RemoveMap(string name)
    {
        for (int i = 0; i < m_map.Count; i++)
        {
            if(m_map[i].m_name == name.ToUpper())
            {
                m_map.Remove(m_map[i]);
                return true;
            }
        }

        return false;

    }

    public void Clear()
    {
        m_map.Clear();
        m_unknown.Clear();
    }

    /// <summary>
    /// Returns the list itself, so its contents change when ReadFile or Clear runs later.
    /// </summary>
    public List<string> GetUnknownArgs()
    {
        return m_unknown;
    }

    public ArgMap FindMap(string name)
    {
        for (int i = 0; i < m_map.Count; i++)
        {
            if (m_map[i].m_name == name.ToUpper())
                return m_map[i];
 
        }

        return null;
   }

    /// <summary>
    /// On a missing name or a type mismatch this returns default(T); the error is left in ERR.
    /// </summary>
    public T GetValue<T>(string name)
    {
        T value = default(T);
        GetValue(name, ref value);
        return value;
    }

    public int GetValue<T>(string name, ref T value)
    {

        ArgMap map = FindMap(name);

        if (map == null)
        {
            ERR.m_errorCode = -193;
            ERR.m_errorMsg = String.Format("Can't find setting named ({0})", name);
            return ERR.m_errorCode;
        }

        // The check compares the type of the value passed in by the caller. When that value is
        // null, as default(T) is for a reference type, the stored value is checked against T.
        if (value == null ? !(map.m_value is T) : MyMarshal.OrdType(value) != map.m_type)
        {
            ERR.m_errorCode = -176;
            ERR.m_errorMsg = String.Format("Unexpected setting type ({0})", name);
            return ERR.m_errorCode;
        }

        value = (T)map.m_value;

        return 0;

    }

    /// <summary>
    /// Returns the stored value without any type check, for callers that do not know the type.
    /// </summary>
    public int GetValue(string name, ref object value)
    {

        ArgMap map = FindMap(name);

        if (map == null)
        {
            ERR.m_errorCode = -193;
            ERR.m_errorMsg = String.Format("Can't find setting named ({0})", name);
            return ERR.m_errorCode;
        }

        value = map.m_value;  

        return 0;

    }

    public int SetValue(string name, object value)
    {
        ArgMap map = FindMap(name);

        if (map == null)
        {
            ERR.m_errorCode = -193;
            ERR.m_errorMsg = String.Format("Can't find setting named ({0})", name);
            return ERR.m_errorCode;
        }

        // The new value must have the same type code as the one fixed at registration, or the
        // setting keeps its old value and -176 is returned.
        if (MyMarshal.OrdType(value) != map.m_type)
        {
            ERR.m_errorCode = -176;
            ERR.m_errorMsg = String.Format("Unexpected setting type ({0})", name);
            return ERR.m_errorCode;
        }
        
        map.m_value = value;

        return 0;
    }

    /// <summary>
    /// As with GetValue, a failed lookup or a type mismatch returns default(T) and leaves the error
    /// in ERR.
    /// </summary>
    public T GetDefaultValue<T>(string name)
    {
        T value = default(T);
        GetDefaultValue(name, ref value);
        return value;
    }

    public int GetDefaultValue<T>(string name, ref T defaultValue)
    {
        ArgMap map = FindMap(name);

        if (map == null)
        {
            ERR.m_errorCode = -193;
            ERR.m_errorMsg = String.Format("Can't find setting named ({0})", name);
            return ERR.m_errorCode;
        }

        if (defaultValue == null ? !(map.m_defaultValue is T) : MyMarshal.OrdType(defaultValue) != map.m_type)
        {
            ERR.m_errorCode = -176;
            ERR.m_errorMsg = String.Format("Unexpected setting type ({0})", name);
            return ERR.m_errorCode;
        }

        defaultValue = (T)map.m_defaultValue;

        return 0;

    }

    public int GetDefaultValue(string name, ref object defaultValue)
    {
        ArgMap map = FindMap(name);

        if (map == null)
        {
            ERR.m_errorCode = -193;
            ERR.m_errorMsg = String.Format("Can't find setting named ({0})", name);
            return ERR.m_errorCode;
        }

        defaultValue = map.m_defaultValue;

        return 0;

    }

    public int SetDefaultValue(string name, object defaultValue)
    {
        ArgMap map = FindMap(name);

        if (map == null)
        {
            ERR.m_errorCode = -193;
            ERR.m_errorMsg = String.Format("Can't find setting named ({0})", name);
            return ERR.m_errorCode;
        }

        if (MyMarshal.OrdType(defaultValue) != map.m_type)
        {
            ERR.m_errorCode = -176;
            ERR.m_errorMsg = String.Format("Unexpected setting type ({0})", name);
            return ERR.m_errorCode;
        }
        
        map.m_defaultValue = defaultValue;

        return 0;
    }

    /// <summary>
    /// Unlike the value accessors, these flag accessors return -193 for an unknown name without
    /// touching ERR.
    /// </summary>
    public int GetSaveEnable(string name, ref bool saveEnable)
    {
        ArgMap map = FindMap(name);

        if (map == null)
            return -193;

        saveEnable = map.m_saveEnable;

        return 0;
    }

    public int SetSaveEnable(string name, bool saveEnable)
    {
        ArgMap map = FindMap(name);

        if (map == null)
            return -193;

        map.m_saveEnable = saveEnable;

        return 0;
     }

    public int GetLoadEnable(string name, ref bool loadEnable)
    {
        ArgMap map = FindMap(name);

        if (map == null)
            return -193;

        loadEnable = map.m_loadEnable;

        return 0;
    }

    public int SetLoadEnable(string name, bool loadEnable)
    {
        ArgMap map = FindMap(name);

        if (map == null)
            return -193;

        map.m_loadEnable = loadEnable;
        
        return 0;
    }

    /// <summary>
    /// With interact set, an existing file is replaced only after the user agrees; declining
    /// returns -114 and writes nothing. Without interact, an existing file is deleted
    /// unconditionally.
    /// </summary>
    public int WriteFile(string fn, bool interact)
    {
        if (System.IO.File.Exists(fn))
        {
            if (interact)
            {
                if (MsgBox.YesNo("Okay to overwrite file " + fn + "?", "Warning", 1))
                {
                    System.IO.File.Delete(fn);
                }
                else
                {
                    return -114;
                }
            }
            else
            {
                System.IO.File.Delete(fn);
            }
        }

        FileIO.FileAppendString(fn, "// Contoso Instruments Settings file", true);
        FileIO.FileAppendString(fn, "//", true);
        FileIO.FileAppendString(fn, "// The settings file format associates application variables (called parameters)", true);
        FileIO.FileAppendString(fn, "// with values in text readable form.  It may also contain commands which", true);
        FileIO.FileAppendString(fn, "// affect how the settings file is interpreted.  Please see the User's Manual for ", true);
        FileIO.FileAppendString(fn, "// more information on your application's supported parameters and their types.", true);
        FileIO.FileAppendString(fn, "//", true);
        FileIO.FileAppendString(fn, "// General syntax is as follows:", true);
        FileIO.FileAppendString(fn, "//", true);
        FileIO.FileAppendString(fn, "// 1) Comment lines begin with \"//\" and are ignored.", true);
        FileIO.FileAppendString(fn, "// ", true);
        FileIO.FileAppendString(fn, "// 2) Blank (or empty) lines consisting only of spaces and tabs are ignored.", true);
        FileIO.FileAppendString(fn, "// ", true);
        FileIO.FileAppendString(fn, "// 3) Command lines begin with the '#' character, followed by a space,", true);
        FileIO.FileAppendString(fn, "// followed by the command or parameter, followed by the command arguments", true);
        FileIO.FileAppendString(fn, "// or parameter value(s) (separated by spaces).", true);
        FileIO.FileAppendString(fn, "//", true);
        FileIO.FileAppendString(fn, "// 4) Only one command or parameter may be defined per line.  However, parameters", true);
        FileIO.FileAppendString(fn, "// that define an array of values may span multiple lines.", true);
        FileIO.FileAppendString(fn, "//", true);
        FileIO.FileAppendString(fn, "// 5) Command and parameter names are case insensitive.", true);
        FileIO.FileAppendString(fn, "//", true);
        FileIO.FileAppendString(fn, "// 6) The RADIX comamnd can be used to set the default radix (hexadecimal or", true);
        FileIO.FileAppendString(fn, "// decimal) of integer values.  By default the RADIX is decimal.  The RADIX ", true);
        FileIO.FileAppendString(fn, "// command has the following syntax: \"# RADIX HEX\" or \"# RADIX DEC\".", true);
        FileIO.FileAppendString(fn, "//", true);
        FileIO.FileAppendString(fn, "// 7) Individual integer value settings can override the default radix by appending", true);
        FileIO.FileAppendString(fn, "// them with an 'h' (hexadecimal), 'd' (decimal), or 'b' (binary).  For example", true);
        FileIO.FileAppendString(fn, "// \"32h\" represents the value 50.", true);
        FileIO.FileAppendString(fn, "// ", true);
        FileIO.FileAppendString(fn, "// 8) Boolean values are case insensitive.  True can be represented by the ", true);
        FileIO.FileAppendString(fn, "// absence of a value (implicit true), \"T\", \"TRUE\", or any non-zero integer ", true);
        FileIO.FileAppendString(fn, "// value.  False can be represented by \"F\", \"FALSE\", or zero.", true);
        FileIO.FileAppendString(fn, "//", true);
        FileIO.FileAppendString(fn, "// 9) String values should have double-quotes around its text.  A null string", true);
        FileIO.FileAppendString(fn, "// can be represented by a pair of double-quotes, e.g. \"\".  File name settings", true);
        FileIO.FileAppendString(fn, "// have should be a full path name with single backslashes, e.g. \"c:\\settings.txt\".", true);
        FileIO.FileAppendString(fn, "// ", true);
        FileIO.FileAppendString(fn, "// 10) String constants may be defined in your application's User's Manual", true);
        FileIO.FileAppendString(fn, "// that can be used instead of numeric values for command arguements or", true);
        FileIO.FileAppendString(fn, "// parameter values.  String constants are case insensitive and are not", true);
        FileIO.FileAppendString(fn, "// enclosed in quotes.", true);
        FileIO.FileAppendString(fn, "//", true);
        FileIO.FileAppendString(fn, "// 11) Applications use a special settings file called DefaultSettings.cfg to save", true);
        FileIO.FileAppendString(fn, "// and restore settings at launch and shutdown.  This file is generally located ", true);
        FileIO.FileAppendString(fn, "// in the application directory under \"c:\\Documents and Settings\\All Users\\Application Data\\Contoso Instruments", true);
        FileIO.FileAppendString(fn, "// ", true);
        FileIO.FileAppendString(fn, "// 12) To accommodate the definition of undocumented and internal ", true);
        FileIO.FileAppendString(fn, "// application parameters, the application appends these parameters", true);
        FileIO.FileAppendString(fn, "// to the end of the settings file, preceding the section by the ", true);
        FileIO.FileAppendString(fn, "// \"# INTERNAL\" command.  The user should not modify parameters", true);
        FileIO.FileAppendString(fn, "// defined in this section.", true);
        FileIO.FileAppendString(fn, "//", true);
        FileIO.FileAppendString(fn, "// 13) Parameters not present in the settings file upon application start", true);
        FileIO.FileAppendString(fn, "// use their default values.  Parameters not present in the settings file ", true);
        FileIO.FileAppendString(fn, "// upon user-requested load maintain their current values.", true);
        FileIO.FileAppendString(fn, "// ", true);

        // The loop makes two passes over the settings. Pass 0 writes save-enabled settings that
        // are not internal and notes whether any save-enabled internal setting exists. Pass 1 runs
        // only in that case and writes '# INTERNAL' followed by those internal settings.
        bool foundInternal = false;
        int rc = 0;
        int tmp = 0;
        string[] ss = null;

        for (int j = 0; j < 2; j++)
        {
            if (j == 1)
            {
                if (!foundInternal)
                    break;

                FileIO.FileAppendString(fn, "# INTERNAL", true);
            }

            for (int i = 0; i < m_map.Count; i++)
            {
                if (m_map[i].m_saveEnable)
                {
        
                    if (m_map[i].m_internal == true)
                    {
                        foundInternal = true;
                        if (j == 0)
                            continue;
                    }

                    else if (j == 1)
                        continue;
 
                    // Serialises the value into one or more text lines. The first line goes after
                    // the name on the '# NAME' line; any further lines are written on their own,
                    // which ReadFile reads back as array continuation lines.
                    tmp = MyMarshal.WriteObjectToStringArray(m_map[i].m_value, ref ss);

                    if (tmp < 0)
                    {
                        // Only the first serialisation failure is kept in rc and ERR. Later
                        // failures are skipped silently and the remaining settings are still
                        // written.
                        if (rc == 0)
                        {
                            rc = tmp;
                            ERR.m_errorMsg = String.Format("Error {0} writing parameter {1} to settings file.", tmp, m_map[i].m_name);
                            ERR.m_errorCode = tmp;
                        }
                        continue;
                    }

                    string str;

                    str = "# " + m_map[i].m_name.ToUpper() + " " + ss[0];
              
                    FileIO.FileAppendString(fn, str, true);

                    for (int k = 1; k < ss.Length; k++)
                    {
                        FileIO.FileAppendString(fn, ss[k], true);
                    }
                }
            }
   
        }
        return rc;
    }

    /// <summary>
    /// Records an error only if none has been recorded since ReadFile reset ERR.m_errorCode to 0,
    /// so the first parse error in a file is the one reported. It returns rc unchanged either way.
    /// </summary>
    public int SetErr(int rc, string baseErr, string err, string lineLoc)
    {

        if (ERR.m_errorCode == 0)
        {
            ERR.m_errorMsg = baseErr + "\n" + err + "\n" + lineLoc;
            ERR.m_errorCode = rc;
        }
        return rc;
    }

    /// <summary>
    /// Returns 0 when every line is accepted, -105 when the file does not exist, and otherwise the
    /// code of the first error. Parsing continues past bad lines, so valid settings later in the
    /// file are still applied.
    /// </summary>
    public int ReadFile(string fn)
    {
        int rc = 0;

        string[] ss = null;
        // The radix chosen by the last '# RADIX' line stays in force for every later value until
        // another RADIX line changes it.
        bool hex = false;
        // arrayMode is set after an array-valued parameter, so that following lines not starting
        // with '#' are appended to it. skipMode is set after a parameter that is not load-enabled,
        // so that its continuation lines are ignored quietly.
        bool arrayMode = false;
        bool skipMode = false;

        ArgMap map = null;
        m_unknown.Clear();

        for (int i = 0; i < m_map.Count; i++)
            m_map[i].m_loaded = false;


        ERR.m_errorCode = 0;

        if (!System.IO.File.Exists(fn))
        {
            ERR.m_errorMsg = String.Format("Error: can't read settings file {0}.", fn);
            ERR.m_errorCode = -105;
            return ERR.m_errorCode;
        }

        string[] lines = FileIO.SplitFileByLine(fn);

        if (lines == null)
            return 0;

        for (int i = 0; i < lines.Length; i++)
        {
            string baseErr = String.Format("Error parsing file {0} at line {1}:", fn, (i+1).ToString());
            string lineLoc = String.Format("\"{0}\"", lines[i]);

            ss = FileIO.SplitLineIntoTokens(lines[i], true);

            // A line whose first token starts with '//' is a comment, and a line with no tokens is
            // blank; both are skipped.
            if (ss.Length == 0 || ss[0].StartsWith("//"))
                continue;

            if (arrayMode && ss[0] != "#")
            {
                string str = lines[i];
                // Each continuation line is parsed on its own against the default value. Element 0
                // of the result holds the new elements, as for the first line of the array. For
                // example, with 4 elements already stored and 3 parsed here, the value is resized
                // to 7 and slots 4 to 6 are filled from the parsed 0 to 2.
                object obj = map.m_defaultValue;
                rc = MyMarshal.ParseObjectFromString(str, hex ? 16 : 10, ref  obj);

                if (rc < 0)
                {
                    SetErr(rc, baseErr, "can't parse parameter value", lineLoc);
                    // A continuation line that fails to parse is skipped, but array mode stays on
                    // for the lines after it.
                    continue;
                }

                int lenPrev = MyMarshal.GetLengthOfObjectArray(map.m_value);
                MyMarshal.GetElemInObjectArray(obj, 0, ref obj);
                int lenCurr = MyMarshal.GetLengthOfObjectArray(obj);
                MyMarshal.ResizeObjectArray(lenPrev + lenCurr, ref map.m_value);

                for (int j = lenPrev; j < (lenPrev + lenCurr); j++)
                {
                    object o = null;
                    MyMarshal.GetElemInObjectArray(obj, j - lenPrev, ref o);
                    MyMarshal.SetElemInObjectArray(map.m_value, j, o);
                }
                continue;
            }

            // Outside array mode, every non-comment line must start with '#'. The only exception
            // is the lines belonging to a parameter that is not load-enabled.
            if (ss[0] != "#")
            {
                if (skipMode)
                    continue;
                SetErr(-1, baseErr, "expected first token to be \"#\"", lineLoc);
                continue;
            }

            // Any '#' line ends the preceding parameter's array or skip mode before the new line
            // is interpreted.
            arrayMode = false;
            skipMode = false;

            if (ss.Length < 2)
                continue;

            string cmd = ss[1].ToUpper();

            if (cmd == "RADIX")
            {
                if (ss.Length < 3)
                {
                    SetErr(-1, baseErr, "unknown value for RADIX command", lineLoc);
                    continue;
                }

                string tmp = ss[2].ToUpper();

                if (tmp == "HEX")
                    hex = true;
                else if (tmp == "DEC")
                    hex = false;
                else
                {
                    SetErr(-1, baseErr, "unknown value for RADIX command", lineLoc);
                    continue;
                }
                continue;
            }

            // The INTERNAL marker is only a section divider; internal parameters after it are
            // matched and loaded like any others.
            if (cmd == "INTERNAL")
            {
                continue;
            }

            map = FindMap(cmd);

            if (map == null)
            {
                m_unknown.Add(cmd);
                SetErr(-1, baseErr, "unknown command/parameter name", lineLoc);
                continue;
            }
 
            // A parameter that is not load-enabled keeps its current value and m_loaded stays
            // false.
            if(!map.m_loadEnable)
            {
                skipMode = true;
                continue;
            }
            
            // The value text is everything after the first occurrence of the name token in the raw
            // line. When nothing at all follows the name, pos reaches the line length and the line
            // is reported as unparseable.
            int pos = lines[i].IndexOf(ss[1]);

            pos += ss[1].Length;

            if (pos < 0 || pos >= lines[i].Length)
            {
                SetErr(-1, baseErr, "can't parse parameter value", lineLoc);
                continue;
            }

            string str2 = lines[i].Substring(pos);

            // The default value is passed in so the parser starts from a value of the setting's
            // type. Only the local obj2 is reassigned through ref.
            object obj2 = map.m_defaultValue;

            rc = MyMarshal.ParseObjectFromString(str2, hex ? 16 : 10, ref obj2);
            if (rc < 0)
            {
                SetErr(rc, baseErr, "can't parse parameter value", lineLoc);
                continue;
            }
            
            // An array result puts its element 0 into m_value and turns on array mode, so
            // following lines without '#' extend the same array.
            if (MyMarshal.IsArray(obj2))
            {
                MyMarshal.GetElemInObjectArray(obj2, 0, ref map.m_value);
                arrayMode = true;

            }
            else
            {
                map.m_value = obj2;
            }

            map.m_loaded = true;
        }

        // Returning ERR.m_errorCode instead of rc reports the first error recorded by SetErr, not
        // the last parse result.
        return ERR.m_errorCode;
    }

} //class ArgMapping
