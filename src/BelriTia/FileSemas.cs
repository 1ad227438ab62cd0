using System;
using System.Collections.Generic;
using System.IO;

namespace BelriTia
{
    /// <summary>
    /// Claims numbered resources (instrument serial numbers) for this process with one lock file
    /// per id, named m_fnBase + id in the machine's temp directory and held open while the id
    /// is ours. Another process is kept out by FileShare.None and by a lock on the file's first
    /// byte (Mono enforces FileShare only inside one process). Id 0 (offline) needs no file.
    /// </summary>
    public class FileSemas
    {
        public string m_fnBase = "Sema";
        List<SemaDesc> m_semas = new List<SemaDesc>();

        // Lock files held anywhere in this process. A second open of a held file would fail, but
        // under Mono its close also drops the process's lock, so it is never tried.
        static HashSet<string> s_held = new HashSet<string>();

        string SemaFileName(int id)
        {
            return Path.Combine(Path.GetTempPath(), m_fnBase + id.ToString());
        }

        int FindSema(int id)
        {
            return m_semas.FindIndex(s => s.id == id);
        }

        public bool HaveSema(int id)
        {
            return FindSema(id) >= 0;
        }

        /// <summary>
        /// True when the id is ours now (already held, or 0); false when another holder has it.
        /// </summary>
        public bool AcquireSema(int id)
        {
            if (id == 0 || HaveSema(id))
            {
                return true;
            }
            SemaDesc sd = new SemaDesc();
            sd.id = id;
            sd.fn = SemaFileName(id);
            lock (s_held)
            {
                if (s_held.Contains(sd.fn))
                {
                    return false;
                }
                try
                {
                    sd.fs = new FileStream(sd.fn, FileMode.OpenOrCreate, FileAccess.ReadWrite, FileShare.None);
                }
                catch (Exception e) when (e is IOException || e is UnauthorizedAccessException)
                {
                    return false;
                }
                try
                {
                    sd.fs.Lock(0, 1);
                }
                catch (IOException)
                {
                    sd.fs.Close();
                    return false;
                }
                s_held.Add(sd.fn);
            }
            m_semas.Add(sd);
            return true;
        }

        /// <summary>
        /// Gives the id up; ids not held (and 0) are ignored.
        /// </summary>
        public void ReleaseSema(int id)
        {
            int i = FindSema(id);
            if (i < 0)
            {
                return;
            }
            SemaDesc sd = m_semas[i];
            m_semas.RemoveAt(i);
            lock (s_held)
            {
                try
                {
                    sd.fs.Unlock(0, 1);
                }
                catch (IOException)
                {
                }
                sd.fs.Close();
                s_held.Remove(sd.fn);
            }
        }
    }
}
