using System;
using System.Collections.Generic;
using System.Windows.Forms;
using Microsoft.Win32;

namespace BelriTia
{
    /// <summary>
    /// A most-recently-used file list: entry 0 is the newest, at most m_maxEntries are kept, and
    /// the list is loaded from and saved to string values File1..FileN under a registry key of
    /// the current user. How the entries appear in the menu is left to the derived class.
    /// </summary>
    public abstract class MruStripMenu
    {
        /// <summary>
        /// number is the entry's position in the list (0 = newest).
        /// </summary>
        public delegate void ClickedHandler(int number, string filename);

        protected ClickedHandler m_clickedHandler;
        protected List<string> m_files = new List<string>();
        protected int m_maxEntries;

        protected MruStripMenu(ClickedHandler clickedHandler, string registryKeyName, int maxEntries)
        {
            m_clickedHandler = clickedHandler;
            m_maxEntries = maxEntries < 1 ? 1 : maxEntries;
            LoadFromRegistry(registryKeyName);
        }

        /// <summary>
        /// Puts the file at the top; a file already in the list moves there instead of appearing
        /// twice (compared without regard to case). The oldest entry drops off beyond the maximum.
        /// </summary>
        public void AddFile(string filename)
        {
            if (string.IsNullOrEmpty(filename))
                return;
            int inx = FindFile(filename);
            if (inx >= 0)
                m_files.RemoveAt(inx);
            m_files.Insert(0, filename);
            while (m_files.Count > m_maxEntries)
                m_files.RemoveAt(m_files.Count - 1);
            RebuildMenu();
        }

        public void RemoveFile(int number)
        {
            if (number < 0 || number >= m_files.Count)
                return;
            m_files.RemoveAt(number);
            RebuildMenu();
        }

        /// <summary>
        /// Moves entry number to the top.
        /// </summary>
        public void SetFirstFile(int number)
        {
            if (number <= 0 || number >= m_files.Count)
                return;
            string fn = m_files[number];
            m_files.RemoveAt(number);
            m_files.Insert(0, fn);
            RebuildMenu();
        }

        public void RemoveAll()
        {
            m_files.Clear();
            RebuildMenu();
        }

        /// <summary>
        /// Writes File1..FileN and deletes the values left over from a longer list.
        /// </summary>
        public void SaveToRegistry(string registryKeyName)
        {
            try
            {
                using (RegistryKey key = Registry.CurrentUser.CreateSubKey(registryKeyName))
                {
                    if (key == null)
                        return;
                    for (int i = 0; i < m_files.Count; i++)
                        key.SetValue("File" + (i + 1).ToString(), m_files[i]);
                    foreach (string name in key.GetValueNames())
                    {
                        int n;
                        if (name.StartsWith("File") && int.TryParse(name.Substring(4), out n) && n > m_files.Count)
                            key.DeleteValue(name, false);
                    }
                }
            }
            catch (Exception)
            {
                // the list is a convenience; an unwritable registry leaves it unsaved
            }
        }

        protected void LoadFromRegistry(string registryKeyName)
        {
            m_files.Clear();
            try
            {
                using (RegistryKey key = Registry.CurrentUser.OpenSubKey(registryKeyName))
                {
                    if (key != null)
                    {
                        for (int i = 1; i <= m_maxEntries; i++)
                        {
                            string fn = key.GetValue("File" + i.ToString()) as string;
                            if (fn == null)
                                break;
                            if (fn != "" && FindFile(fn) < 0)
                                m_files.Add(fn);
                        }
                    }
                }
            }
            catch (Exception)
            {
                m_files.Clear();
            }
        }

        protected int FindFile(string filename)
        {
            for (int i = 0; i < m_files.Count; i++)
            {
                if (string.Compare(m_files[i], filename, StringComparison.OrdinalIgnoreCase) == 0)
                    return i;
            }
            return -1;
        }

        /// <summary>
        /// Menu text of entry i: its number as the access key and the path, shortened in the
        /// middle when long.
        /// </summary>
        protected string EntryText(int i)
        {
            string fn = m_files[i];
            const int MAX_LEN = 60;
            if (fn.Length > MAX_LEN)
            {
                int keep = (MAX_LEN - 3) / 2;
                fn = fn.Substring(0, keep) + "..." + fn.Substring(fn.Length - keep);
            }
            string num = (i + 1).ToString();
            if (i < 9)
                num = "&" + num;
            return num + "  " + fn.Replace("&", "&&");
        }

        protected void OnEntryClick(object sender, EventArgs e)
        {
            ToolStripItem item = sender as ToolStripItem;
            if (item == null || !(item.Tag is int))
                return;
            int number = (int)item.Tag;
            if (number < m_files.Count && m_clickedHandler != null)
                m_clickedHandler(number, m_files[number]);
        }

        protected abstract void RebuildMenu();
    }
}
