using System;
using System.Collections.Generic;
using System.Drawing;
using System.Windows.Forms;

namespace CustomControls
{
    /// <summary>
    /// A checked list box whose items can be disabled: a disabled item is drawn grayed and the
    /// user cannot change its check, while the program still can through SetItemChecked.
    /// </summary>
    public class DisableListBox : System.Windows.Forms.CheckedListBox
    {
        private List<bool> m_itemEnable = new List<bool>();
        private bool m_settingCheck = false;
        private Color m_itemHighlightBgColor = SystemColors.Highlight;

        public DisableListBox()
            : base()
        {
            this.ItemCheck += new ItemCheckEventHandler(DisableListBox_ItemCheck);
        }

        /// <summary>
        /// Background of the selected item.
        /// </summary>
        public Color ItemHighlightBgColor
        {
            get { return m_itemHighlightBgColor; }
            set { m_itemHighlightBgColor = value; Invalidate(); }
        }

        public int AddItem(string text, bool enabled)
        {
            int inx = Items.Add(text);
            m_itemEnable.Insert(inx, enabled);
            return inx;
        }

        public void ClearItems()
        {
            Items.Clear();
            m_itemEnable.Clear();
        }

        public bool GetItemEnable(int index)
        {
            if (index < 0 || index >= m_itemEnable.Count)
                return false;
            return m_itemEnable[index];
        }

        public new void SetItemChecked(int index, bool value)
        {
            m_settingCheck = true;
            try
            {
                base.SetItemChecked(index, value);
            }
            finally
            {
                m_settingCheck = false;
            }
        }

        void DisableListBox_ItemCheck(object sender, ItemCheckEventArgs e)
        {
            // clicks and keys on a disabled item leave its check as it was
            if (!m_settingCheck && !GetItemEnable(e.Index))
                e.NewValue = e.CurrentValue;
        }

        protected override void OnDrawItem(DrawItemEventArgs e)
        {
            if (e.Index >= 0 && e.Index < Items.Count)
            {
                bool selected = (e.State & DrawItemState.Selected) == DrawItemState.Selected;
                Color fore = GetItemEnable(e.Index) ? (selected ? SystemColors.HighlightText : ForeColor) : SystemColors.GrayText;
                Color back = selected ? m_itemHighlightBgColor : BackColor;
                e = new DrawItemEventArgs(e.Graphics, e.Font, e.Bounds, e.Index, e.State, fore, back);
            }
            base.OnDrawItem(e);
        }
    }
}
