/*
 * Keeps the owner menu's items in step with the base class's list. Each RebuildMenu call removes
 * and disposes the items it made before, then inserts fresh ones right after the placeholder,
 * tagging each with its list position so that OnEntryClick can find the file.
 */
using System;
using System.Collections.Generic;
using System.Windows.Forms;

namespace BelriTia
{
    /// <summary>
    /// Shows the recent files as items of the owner menu itself, in the place of the placeholder
    /// item. The placeholder stays there, disabled, only while the list is empty.
    /// </summary>
    public class MruStripMenuInline : MruStripMenu
    {
        private ToolStripMenuItem m_ownerMenu;
        private ToolStripMenuItem m_placeholder;
        private List<ToolStripMenuItem> m_items = new List<ToolStripMenuItem>();

        public MruStripMenuInline(ToolStripMenuItem ownerMenu, ToolStripMenuItem placeholder, ClickedHandler clickedHandler, string registryKeyName, int maxEntries)
            : base(clickedHandler, registryKeyName, maxEntries)
        {
            m_ownerMenu = ownerMenu;
            m_placeholder = placeholder;
            // The base constructor only loads the list from the registry, so this call makes the
            // first items once the owner and placeholder are set.
            RebuildMenu();
        }

        protected override void RebuildMenu()
        {
            if (m_ownerMenu == null)
                return;

            foreach (ToolStripMenuItem item in m_items)
            {
                m_ownerMenu.DropDownItems.Remove(item);
                item.Dispose();
            }
            m_items.Clear();

            int pos = m_ownerMenu.DropDownItems.IndexOf(m_placeholder);
            // With no placeholder in the menu, pos is Count-1, so the entries go after the current
            // last item.
            if (pos < 0)
                pos = m_ownerMenu.DropDownItems.Count - 1;
            for (int i = 0; i < m_files.Count; i++)
            {
                ToolStripMenuItem item = new ToolStripMenuItem(EntryText(i));
                // OnEntryClick reads this index back to pick the file from m_files.
                item.Tag = i;
                item.ToolTipText = m_files[i];
                item.BackColor = Clr.MenuItemBgClr;
                item.ForeColor = Clr.MenuItemFgClr;
                item.Click += new EventHandler(OnEntryClick);
                m_ownerMenu.DropDownItems.Insert(pos + 1 + i, item);
                m_items.Add(item);
            }

            if (m_placeholder != null)
            {
                m_placeholder.Enabled = false;
                m_placeholder.Available = m_files.Count == 0;
            }
        }
    }
}
