using System;
using System.Collections.Generic;
using System.IO;
using System.Security.AccessControl;
using System.Security.Principal;
using System.Text;
using System.Windows.Forms;

namespace BelriTia
{
    /// <summary>
    /// File helpers. The int members return a count or 0 on success and a negative ERR code, with
    /// ERR set, on failure.
    /// </summary>
    public static class FileIO
    {
        /// <summary>
        /// The directory the program was started from (no trailing separator).
        /// </summary>
        public static string AppDir()
        {
            return Application.StartupPath.TrimEnd(Path.DirectorySeparatorChar);
        }

        /// <summary>
        /// Path.GetDirectoryName that gives "" for an empty or malformed path.
        /// </summary>
        public static string SafeGetDirectoryName(string path)
        {
            try
            {
                if (string.IsNullOrEmpty(path))
                    return "";
                return Path.GetDirectoryName(path) ?? "";
            }
            catch
            {
                return "";
            }
        }

        /// <summary>
        /// The length of a file in bytes.
        /// </summary>
        public static int FileLen(string fn)
        {
            try
            {
                if (!File.Exists(fn))
                    return ERR.RErr(ERR.FILE_NOT_FOUND, "Can't find file " + fn);
                return (int)new FileInfo(fn).Length;
            }
            catch (Exception e)
            {
                return ERR.RErr(ERR.FILE_READ_ERROR, "Error reading file " + fn + ": " + e.Message);
            }
        }

        /// <summary>
        /// Reads exactly n bytes at file offset fileOff into buf at bufOff. Returns n.
        /// </summary>
        public static int FileReadBytes(string fn, int fileOff, byte[] buf, int bufOff, int n)
        {
            try
            {
                if (!File.Exists(fn))
                    return ERR.RErr(ERR.FILE_NOT_FOUND, "Can't find file " + fn);
                using (FileStream fs = new FileStream(fn, FileMode.Open, FileAccess.Read, FileShare.ReadWrite))
                {
                    if (n < 0 || fileOff < 0 || (long)fileOff + n > fs.Length)
                        return ERR.RErr(ERR.FILE_READ_ERROR, string.Format("Can't read {0} bytes at offset {1} of file {2}", n, fileOff, fn));
                    fs.Seek(fileOff, SeekOrigin.Begin);
                    int got = 0;
                    while (got < n)
                    {
                        int r = fs.Read(buf, bufOff + got, n - got);
                        if (r <= 0)
                            return ERR.RErr(ERR.FILE_READ_ERROR, "Unexpected end of file " + fn);
                        got += r;
                    }
                    return got;
                }
            }
            catch (Exception e)
            {
                return ERR.RErr(ERR.FILE_READ_ERROR, "Error reading file " + fn + ": " + e.Message);
            }
        }

        /// <summary>
        /// Reads up to n bytes from the start of the file into buf. Returns the count read.
        /// </summary>
        public static int FileReadUpToBytes(string fn, byte[] buf, int n)
        {
            try
            {
                if (!File.Exists(fn))
                    return ERR.RErr(ERR.FILE_NOT_FOUND, "Can't find file " + fn);
                using (FileStream fs = new FileStream(fn, FileMode.Open, FileAccess.Read, FileShare.ReadWrite))
                {
                    int got = 0;
                    while (got < n)
                    {
                        int r = fs.Read(buf, got, n - got);
                        if (r <= 0)
                            break;
                        got += r;
                    }
                    return got;
                }
            }
            catch (Exception e)
            {
                return ERR.RErr(ERR.FILE_READ_ERROR, "Error reading file " + fn + ": " + e.Message);
            }
        }

        /// <summary>
        /// Writes the first n bytes of buf as the whole file (replacing it). Returns n.
        /// </summary>
        public static int FileWriteBytes(string fn, byte[] buf, int n)
        {
            try
            {
                using (FileStream fs = new FileStream(fn, FileMode.Create, FileAccess.Write))
                {
                    fs.Write(buf, 0, n);
                }
                return n;
            }
            catch (Exception e)
            {
                return ERR.RErr(ERR.GENERAL_ERROR, "Error writing file " + fn + ": " + e.Message);
            }
        }

        /// <summary>
        /// Appends s to the file (created if missing), followed by a line end when newLine is
        /// true.
        /// </summary>
        public static int FileAppendString(string fn, string s, bool newLine)
        {
            try
            {
                File.AppendAllText(fn, newLine ? s + Environment.NewLine : s);
                return 0;
            }
            catch (Exception e)
            {
                return ERR.RErr(ERR.GENERAL_ERROR, "Error writing file " + fn + ": " + e.Message);
            }
        }

        /// <summary>
        /// The lines of a text file (any line end), or null if it can't be read.
        /// </summary>
        public static string[] SplitFileByLine(string fn)
        {
            try
            {
                return File.ReadAllLines(fn);
            }
            catch (Exception e)
            {
                ERR.RErr(ERR.FILE_READ_ERROR, "Error reading file " + fn + ": " + e.Message);
                return null;
            }
        }

        static readonly char[] s_blanks = new char[] { ' ', '\t', ',', '\r', '\n' };

        /// <summary>
        /// Splits a line at blanks, tabs and commas.
        /// </summary>
        public static string[] SplitLineIntoTokens(string line, bool keepQuoted)
        {
            return SplitLineIntoTokens(line, s_blanks, keepQuoted);
        }

        /// <summary>
        /// Splits a line at any of the separators; empty tokens are dropped. With keepQuoted a
        /// double-quoted run stays in one token, quotes included ("a b" stays "\"a b\"").
        /// </summary>
        public static string[] SplitLineIntoTokens(string line, char[] separators, bool keepQuoted)
        {
            List<string> tokens = new List<string>();
            if (line == null)
                return tokens.ToArray();

            StringBuilder cur = new StringBuilder();
            bool inQuote = false;

            foreach (char c in line)
            {
                if (keepQuoted && c == '"')
                {
                    inQuote = !inQuote;
                    cur.Append(c);
                }
                else if (!inQuote && Array.IndexOf(separators, c) >= 0)
                {
                    if (cur.Length > 0)
                        tokens.Add(cur.ToString());
                    cur.Length = 0;
                }
                else
                {
                    cur.Append(c);
                }
            }
            if (cur.Length > 0)
                tokens.Add(cur.ToString());

            return tokens.ToArray();
        }

        /// <summary>
        /// Gives every user full control of the file (Windows); elsewhere file access is left as
        /// it is.
        /// </summary>
        public static bool GrantFullAccess(string fn)
        {
            if (Environment.OSVersion.Platform != PlatformID.Win32NT)
                return true;
            try
            {
                FileSecurity sec = File.GetAccessControl(fn);
                sec.AddAccessRule(new FileSystemAccessRule(new SecurityIdentifier(WellKnownSidType.WorldSid, null),
                    FileSystemRights.FullControl, AccessControlType.Allow));
                File.SetAccessControl(fn, sec);
                return true;
            }
            catch (Exception e)
            {
                ERR.RErr(ERR.GENERAL_ERROR, "Can't set access rights of " + fn + ": " + e.Message);
                return false;
            }
        }

        /// <summary>
        /// A new, unused file name in the temp directory with extension ext (".dsc").
        /// </summary>
        public static string TempFileWithExt(string ext)
        {
            return Path.Combine(Path.GetTempPath(), Guid.NewGuid().ToString("N") + ext);
        }

        public static bool Delete(string fn)
        {
            try
            {
                if (File.Exists(fn))
                    File.Delete(fn);
                return true;
            }
            catch (Exception e)
            {
                ERR.RErr(ERR.GENERAL_ERROR, "Can't delete " + fn + ": " + e.Message);
                return false;
            }
        }

        /// <summary>
        /// Shows an Open dialog listing files with the extensions exts (plus all files when
        /// allFiles). It starts at initPath (a file or a directory), else at fn. On OK fn gets the
        /// chosen file and the result is true.
        /// </summary>
        public static bool BrowseOpenFile(string initPath, bool allFiles, ref string fn, string[] exts)
        {
            using (OpenFileDialog dlg = new OpenFileDialog())
            {
                dlg.Filter = BuildFilter(exts, allFiles);
                dlg.CheckFileExists = true;
                SetStart(dlg, initPath, fn);
                if (dlg.ShowDialog() != DialogResult.OK)
                    return false;
                fn = dlg.FileName;
                return true;
            }
        }

        /// <summary>
        /// Shows a Save dialog for files with extensions exts and default extension ext. It starts
        /// at initPath (a file or a directory), else at fn. On OK fn gets the chosen file and the
        /// result is true.
        /// </summary>
        public static bool BrowseSaveFile(string initPath, string ext, ref string fn, string[] exts)
        {
            using (SaveFileDialog dlg = new SaveFileDialog())
            {
                dlg.Filter = BuildFilter(exts, false);
                dlg.DefaultExt = ext.TrimStart('.');
                dlg.AddExtension = true;
                dlg.OverwritePrompt = true;
                SetStart(dlg, initPath, fn);
                if (dlg.ShowDialog() != DialogResult.OK)
                    return false;
                fn = dlg.FileName;
                return true;
            }
        }

        static string BuildFilter(string[] exts, bool allFiles)
        {
            List<string> parts = new List<string>();
            if (exts != null)
            {
                foreach (string e in exts)
                {
                    string x = e.TrimStart('.', '*');
                    parts.Add(string.Format("{0} files (*.{1})|*.{1}", x.ToUpper(), x));
                }
            }
            if (allFiles || parts.Count == 0)
                parts.Add("All files (*.*)|*.*");
            return string.Join("|", parts.ToArray());
        }

        static void SetStart(FileDialog dlg, string initPath, string fn)
        {
            string start = string.IsNullOrEmpty(initPath) ? fn : initPath;
            if (string.IsNullOrEmpty(start))
                return;
            if (Directory.Exists(start))
            {
                dlg.InitialDirectory = start;
                return;
            }
            string dir = SafeGetDirectoryName(start);
            if (dir != "" && Directory.Exists(dir))
                dlg.InitialDirectory = dir;
            try
            {
                dlg.FileName = Path.GetFileName(start);
            }
            catch
            {
            }
        }
    }
}
