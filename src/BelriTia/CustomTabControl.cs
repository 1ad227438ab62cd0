using System;
using System.Drawing;
using System.Windows.Forms;

namespace BelriTia
{
    /// <summary>
    /// A tab control whose tabs are drawn in the Clr tab colours, and which can fold down to its
    /// row of tabs: clicking the tab at CollapseTabIndex folds or unfolds it (that tab is never
    /// selected), and clicking any other tab while folded unfolds it. Folding keeps the bottom
    /// edge in place and moves the top, then raises collapseEvent.
    /// </summary>
    public class CustomTabControl : TabControl
    {
        public delegate void CollapseEventHandler(bool collapsed);
        public event CollapseEventHandler collapseEvent;

        private int m_collapseTabIndex = -1;
        private bool m_collapsed = false;
        private int m_expandedHeight;

        public CustomTabControl()
        {
            DrawMode = TabDrawMode.OwnerDrawFixed;
        }

        /// <summary>
        /// Index of the tab that folds the control; -1 or an index past the last tab means none.
        /// </summary>
        public int CollapseTabIndex
        {
            get { return m_collapseTabIndex; }
            set { m_collapseTabIndex = value; }
        }

        private bool IsCollapseTab(int inx)
        {
            return inx >= 0 && inx == m_collapseTabIndex && inx < TabCount;
        }

        private void SetCollapsed(bool collapse)
        {
            if (collapse == m_collapsed)
                return;

            int bottom = Bottom;
            if (collapse)
            {
                m_expandedHeight = Height;
                int tabsHeight = TabCount > 0 ? GetTabRect(0).Bottom + 2 : ItemSize.Height + 4;
                Height = tabsHeight;
            }
            else
            {
                Height = m_expandedHeight;
            }
            Top = bottom - Height;
            m_collapsed = collapse;

            if (collapseEvent != null)
                collapseEvent(m_collapsed);
        }

        protected override void OnSelecting(TabControlCancelEventArgs e)
        {
            // the collapse tab only folds and unfolds; the page shown stays as it was
            if (IsCollapseTab(e.TabPageIndex))
                e.Cancel = true;
            base.OnSelecting(e);
        }

        protected override void OnMouseDown(MouseEventArgs e)
        {
            for (int i = 0; i < TabCount; i++)
            {
                if (GetTabRect(i).Contains(e.Location))
                {
                    if (IsCollapseTab(i))
                        SetCollapsed(!m_collapsed);
                    else if (m_collapsed)
                        SetCollapsed(false);
                    break;
                }
            }
            base.OnMouseDown(e);
        }

        protected override void OnDrawItem(DrawItemEventArgs e)
        {
            if (e.Index < 0 || e.Index >= TabCount)
                return;

            bool selected = e.Index == SelectedIndex;
            Color back = selected ? Clr.TabHiliteBgClr : Clr.TabBgClr;
            Color fore = selected ? Clr.TabHiliteTextClr : Clr.TabTextClr;
            using (SolidBrush brush = new SolidBrush(back))
            {
                e.Graphics.FillRectangle(brush, e.Bounds);
            }
            TextRenderer.DrawText(e.Graphics, TabPages[e.Index].Text, Font, e.Bounds, fore,
                TextFormatFlags.HorizontalCenter | TextFormatFlags.VerticalCenter | TextFormatFlags.SingleLine);
            base.OnDrawItem(e);
        }
    }
}
