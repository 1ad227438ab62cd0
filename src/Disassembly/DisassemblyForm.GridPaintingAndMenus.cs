/*
 * Handles the disassembly grid's mouse, paint and context-menu events, and runs the column and
 * navigation commands those menus trigger. Before each cell is drawn, FillCellPaintingArgs picks
 * its colors and splits its text into lines, and Grid_CellPainting then draws those lines itself.
 * A right-click stores the clicked grid row and column in m_contextGridRow and m_contextGridCol.
 * The click handlers read those fields later to act on the same cell. Most commands end in
 * SafeGridRefresh, which updates row heights before repainting.
 */
using System;
using System.Collections.Generic;
using System.Drawing;
using System.IO;
using System.Windows.Forms;
using BelriTia;
using static DPhyDecoderHS.RPCDefs;


namespace Disassembly
{
    public partial class DisassemblyForm:Form
    {
        #region Private Member Functions

        // Stops autoscrolling when user stops dragging
        private void DragTimerTick(object o, EventArgs e)
        {
            // margin is the width in pixels of the hot zone at each edge, and maxCols caps the
            // scroll speed factor.
            int margin = 10, maxCols = 3;
            double xdist, offset = 1;
            // The timer keeps running only while the left button is held, so releasing it ends
            // autoscroll on the next tick.
            if ((Control.MouseButtons & MouseButtons.Left) != 0)
            {
                // The right hot zone begins margin pixels inside the grid's right edge, less the
                // width of the grid's second child control.
                xdist = Grid.Right - Grid.Controls[1].Width - margin;
                if (m_mouseX > xdist)
                {
                    // Speed grows with how far the mouse is past the zone edge. For example, 5 px
                    // past gives 0.5 + 3*5/10 = 2.0, so the grid scrolls 20 px this tick.
                    offset = 0.5 + maxCols * (m_mouseX - xdist) / margin;
                    // Capping the factor at 3.5 limits a tick to 35 px, however far outside the
                    // grid the mouse is.
                    if (offset > maxCols + 0.5) offset = maxCols + 0.5;
                    Grid.HorizontalScrollingOffset += (int)(margin * offset);


                }
                else
                {
                    // The left hot zone ends margin pixels past the first column, which is column
                    // 0 in the manager's width table.
                    xdist = m_dphyMgr.GetColWidth(0) + margin;
                    if (m_mouseX < xdist)
                    {
                        offset = 0.5 + maxCols * (xdist - m_mouseX) / margin;
                        if (offset > maxCols + 0.5) offset = maxCols + 0.5;
                        // Scrolling stops at 0 instead of going negative when the step would
                        // overshoot the left end.
                        if (Grid.HorizontalScrollingOffset > (int)(margin * offset))
                            Grid.HorizontalScrollingOffset -= (int)(margin * offset);
                        else
                            Grid.HorizontalScrollingOffset = 0;
                    }
                    else return;
                }
                // Only reached after a scroll happened; a mouse outside both zones returns early
                // without repainting.
                SafeGridRefresh();
            }
            else
                m_dragTimer.Stop();
        }


        // Schedules a column drag when a non-frozen column changes its display position
        private void Grid_ColumnDisplayIndexChanged(object sender, DataGridViewColumnEventArgs e)
        {
            // Only the first display-index change is recorded while m_scheduleColDrag is -1.
            // Frozen columns and changes made while m_changingDisplayIndex is set are ignored.
            if (!m_changingDisplayIndex && !e.Column.Frozen && m_scheduleColDrag == -1) m_scheduleColDrag = e.Column.DisplayIndex;
        }


        // This only happens on mouse up after dragging column dividor, from within a column header cell
        private void Grid_ColumnWidthChanged(object sender, DataGridViewColumnEventArgs e)
        {
            // The width is stored by column index, not display index, so it stays with the column
            // after reordering.
            m_dphyMgr.SetColWidth(e.Column.Index, e.Column.Width);
        }


        // Happens for any mouse down on a real row or cell - but not column header row
        private void Grid_CellMouseDown(object sender, DataGridViewCellMouseEventArgs e)
        {
        }


        // This only happens in middle of a column header cell (only triggered if you don't also drag column width wider/narrower)
        private void Grid_CellClick(object sender, DataGridViewCellEventArgs e)
        {

        }


        // Occurs on mouse double click within a grid cell (not on column header).
        private void Grid_CellDoubleClick(object sender, DataGridViewCellEventArgs e)
        {
            // Left null so MapRecInxToPktInfo supplies the packet info for the current record.
            PktInfo pktInfo = null;
            // Maps the double-clicked record to its packet. The result is false if the record
            // has none (pktInfo is filled in either way).
            bool inPkt = m_dphyMgr.m_dphyData.MapRecInxToPktInfo(m_currentCellRecInx, ref pktInfo);

            // check mipi-dsi packet
            if (inPkt && pktInfo.pktBytes.Length >= 6 && ((pktInfo.pktBytes[0] &0x3F) == 0x0A))
            {
                // The first 4 and last 2 packet bytes are dropped. For example, a 20-byte packet
                // passes 14 bytes, indexes 4 through 17, to ShowPPS.
                int len = pktInfo.pktBytes.Length - 6;
                byte[] samTime = new byte[len];
                Array.Copy(pktInfo.pktBytes, 4, samTime, 0, len);
                DSCSupport.ShowPPS(this, samTime);
            }
        }


        // Occurs on mouse double click within the column header cell
        private void Grid_ColumnHeaderMouseDoubleClick(object sender, DataGridViewCellMouseEventArgs e)
        {
            // The true flag is passed through, as in the other column-property updates.
            UpdateColumnProperties(e.ColumnIndex, true);
        }


        // Occurs on any mouse click; even single clicks in the column header.
        // (Clicks in the header between columns do not produce MouseClick events.)
        private void Grid_ColumnHeaderMouseClick(object sender, DataGridViewCellMouseEventArgs e)
        {

        }


        // This happens for the header columns and before displaying each cell to the user
        // This function doesn't require raw cell value to be formatted.
        private void Grid_CellFormatting(object sender, DataGridViewCellFormattingEventArgs e)
        {

        }


        // This method highlights a previously set colors
        private void HilightCell(ref Color foreColor, ref Color backColor, bool select)
        {
            // Search-row highlights use the select color; current cell, selected columns and
            // selected rows use the hilite color.
            Color hilite = select ? Clr.GridSelectClr : Clr.GridHiliteClr;
            double grayY = Clr.Y(backColor);
            // The highlight color is scaled by the background's Clr.Y value. Because of this,
            // stacked highlights and dark base colors like cursor rows stay distinguishable.
            backColor = Clr.ScaleClr(hilite, grayY);
            grayY = Clr.Y(backColor);
            // The text color is recomputed from the new background, so text turns white below 0.5
            // and black otherwise.
            if (grayY < 0.5) foreColor = Color.White;
            else foreColor = Color.Black;
        }


        // This method highlights a previously set colors
        private void HilightCell(DataGridViewCellPaintingEventArgs e, bool select)
        {
            // Copies the cell style colors out because the ref overload needs variables, then
            // writes the results back.
            Color foreColor = e.CellStyle.ForeColor;
            Color backColor = e.CellStyle.BackColor;
            HilightCell(ref foreColor, ref backColor, select);
            e.CellStyle.ForeColor = foreColor;
            e.CellStyle.BackColor = backColor;
        }


        // Called before painting a cell;  colors should only be overridden here before cell is painted 
        public void FillCellPaintingArgs(DataGridViewCellPaintingEventArgs e, ref string[] vals, 
            ref bool indentFirstLine, ref bool boldFirstLine, ref int fieldAlignment, ref bool skippedHighlight, 
            ref Color pktFieldColor)
        {
            Color fgColor = e.CellStyle.ForeColor;
            Color bgColor = e.CellStyle.BackColor;
            // Grid rows are mapped to logical rows so cursor, trigger and selection checks compare
            // like with like.
            int logRowInx = m_dphyMgr.GridRowInxToLogRowInx(e.RowIndex);
            // noHighlight is false, so every highlight layer applies when painting.
            FillCellPaintingArgs(logRowInx, e.ColumnIndex, (string)e.Value, false, 
                ref fgColor, ref bgColor, 
                ref vals, ref indentFirstLine, ref boldFirstLine, ref fieldAlignment, ref skippedHighlight, 
                ref pktFieldColor);
            e.CellStyle.ForeColor = fgColor;
            e.CellStyle.BackColor = bgColor;
            // Selection colors are set equal to the computed ones so the grid's own selection
            // coloring never replaces them.
            e.CellStyle.SelectionForeColor = fgColor;
            e.CellStyle.SelectionBackColor = bgColor;
        }


        // This one lets you get cell color scheme without having to call paint handler
        public void FillCellPaintingArgs(int logRowInx, int colInx, string val, bool noHighlight, 
            ref Color fgColor, ref Color bgColor, 
            ref string[] vals, ref bool indentFirstLine, ref bool boldFirstLine, ref int fieldAlignment, 
            ref bool skippedHighlight, ref Color pktFieldColor)
        {
            // color header cells
            if (logRowInx <= 0 || colInx < 0)
            {
                // column header cell
                bgColor = Clr.GridHdrBgClr;
                // Header cells return here with vals, bold, alignment and the other outputs left
                // as the caller passed them.
                fgColor = Clr.GridHdrFgClr;
                // pktFieldColor is also left unchanged on this path.
                return;
            }

            // color remainder of cells...
            int recInx = m_dphyMgr.LogRowInxToRecInx(logRowInx);
            // Left null so MapRecInxToPktInfo fills in packet info for the record.
            PktInfo p = null;
            m_dphyMgr.m_dphyData.MapRecInxToPktInfo(recInx, ref p);
            // A header record index of -1 marks an LLP byte, meaning a record that belongs to no
            // packet header. p is never null: MapRecInxToPktInfo makes one when none is passed.
            bool isLLP = (p.hdrRecInx == -1);      // LLP byte?
            // Bold and the filter for search-header-only highlighting both use this. It is true
            // for an LLP byte and for the first byte of a packet, where pktByteInx is 0.
            bool isFirstRow = isLLP || p.pktByteInx == 0;
            // Gray used for the text of non-first packet rows. Cursor and trigger rows switch it
            // to a lighter gray so it reads on their backgrounds.
            pktFieldColor = Color.FromArgb(120, 120, 120);

            // Priority order is cursor 1, cursor 2, trigger, column 0, then the plain column
            // color. A row holding two markers shows only the first one that is enabled.
            if (logRowInx == m_dphyMgr.m_cursor1LogInx && cursorPanel.GetCursorEn(1))
            {
                bgColor = Clr.GridCursor1BgClr;
                fgColor = Clr.GridCursor1FgClr;
                pktFieldColor = Color.FromArgb(200, 200, 200);
            }
            else if (logRowInx == m_dphyMgr.m_cursor2LogInx && cursorPanel.GetCursorEn(2))
            {
                bgColor = Clr.GridCursor2BgClr;
                fgColor = Clr.GridCursor2FgClr;
                pktFieldColor = Color.FromArgb(200, 200, 200);
            }
            else if (logRowInx == m_dphyMgr.m_triggerLogInx && cursorPanel.GetCursorEn(0))
            {
                bgColor = Clr.GridTriggerBgClr;
                fgColor = Clr.GridTriggerFgClr;
                pktFieldColor = Color.FromArgb(200, 200, 200);
            }
            else if (colInx == 0)
            {
                // Column 0 gets header colors on data rows too, unless a cursor or trigger row
                // overrides it.
                bgColor = Clr.GridHdrBgClr;
                fgColor = Clr.GridHdrFgClr;
            }
            else
            {
                // LLP records get their own text color so they stand out from packet bytes.
                bgColor = GetColBgColor(colInx);
                if (isLLP)
                    fgColor = Color.FromArgb(100, 40, 190);
                else 
                    fgColor = Clr.GridFgClr;
                
            }

            // color search results (that get de-highlighted when a search row is selected)
            if (colInx > 0 && (!m_options.m_searchOnlyPktHdrs || isFirstRow))
            {
                // MIPI highlight
                if (m_dphyMgr.m_highlightSelected && m_dphyMgr.ValidLogRowInx(logRowInx) && m_dphyMgr.AnyValidSearchTerms() &&
                    m_dphyMgr.EvalSearch(recInx))
                    HilightCell(ref fgColor, ref bgColor, true);   // selected search row
            }
            // color the selected cell
            if (colInx == m_currentCellColInx && recInx == m_currentCellRecInx && !noHighlight && colInx > 0 && logRowInx > 0 && !noHighlight)
                HilightCell(ref fgColor, ref bgColor, false);

            // color the selected cols
            if (m_dphyMgr.GetColSelected(colInx) && !noHighlight) HilightCell(ref fgColor, ref bgColor, false);

            // color the selected rows
            if (!noHighlight)
            {
                // The selection is kept as an inclusive range of record indexes, not grid rows. A
                // start or end of 0 or less means nothing is selected.
                int rowSelectStart = m_dphyMgr.GetRowSelectStart();
                int rowSelectEnd = m_dphyMgr.GetRowSelectEnd();
                // For example, start 10 and end 12 highlight records 10, 11 and 12 in every
                // column, including column 0.
                if (rowSelectStart > 0 && rowSelectEnd > 0 && recInx >= rowSelectStart &&
                    recInx <= rowSelectEnd)
                {
                    // Each HilightCell call scales the color left by the previous layer. A
                    // selected row that is also a search hit is therefore highlighted twice.
                    HilightCell(ref fgColor, ref bgColor, false);
                }
            }
            // colDesc may be null, and that is handled here and in the Mnem check.
            ColDesc colDesc = m_dphyMgr.GetColDesc(colInx);
            // The Mnem column is found by name, not by index, since columns can be reordered.
            bool isMnemCol = colDesc != null && colDesc.name == "Mnem";
            if (isFirstRow && isMnemCol)
            {
                // When header flag 49 is set on the packet's header record, the first Mnem row is
                // forced to white on red. This runs after all highlight layers.
                if (m_dphyMgr.m_dphyData.GetHdrFlag(p.hdrRecInx, 49))
                {
                    // This override ignores noHighlight and any cursor colors.
                    bgColor = System.Drawing.Color.FromArgb(185, 40, 40);
                    fgColor = System.Drawing.Color.FromArgb(255, 255, 255);
                }
            }
            // calculate formatting args
            try
            {
                // Cell text holds one line per newline. vals gets one entry per line, and
                // Grid_CellPainting draws them one below another.
                vals = FileIO.SplitLineIntoTokens(val, new char[] { '\n' }, false);
                // Continuation rows of a packet get their Mnem text indented by a tab.
                indentFirstLine = isMnemCol && !isFirstRow;
                // The first row is bold unless its first line starts with '-'.
                boldFirstLine = isFirstRow && (vals == null || vals.Length==0 || vals[0][0] != '-');
                // The manager turns the column description into an alignment code that
                // Grid_CellPainting maps to a StringAlignment.
                fieldAlignment = m_dphyMgr.GetFieldAlignment(colDesc);
                // The top border line in Grid_CellPainting is drawn only when this option is on
                // and the record is flagged.
                skippedHighlight = m_options.m_displaySkippedLinesHighlight && m_dphyData.GetRecInxHighlight(recInx);
                // Non-bold data cells draw all their text in pktFieldColor, gray or light gray
                // depending on the row.
                if (!boldFirstLine && colInx > 0)       // MIPI
                    fgColor = pktFieldColor;
            }
            catch
            {
            }
        }


        // This function draws a cell
        // Custom paint the cells.  We do this just to invert colors of selected cell  
        // (Can only do this here because we changed cell values to legal strings instead of hex numbers)
        private void Grid_CellPainting(object sender, DataGridViewCellPaintingEventArgs e)
        {
            // Receives pktFieldColor, which is used below for every line after the first.
            Color fgColor = default(Color);
            String[] vals = null;
            bool indentFirstLine = false, boldFirstLine = false, skippedHighlight = false;
            int fieldAlignment = 0;
            // Runs before the header check so the header and column-0 colors are still written
            // into the cell style for the default painter.
            FillCellPaintingArgs(e, ref vals, ref indentFirstLine, ref boldFirstLine, ref fieldAlignment,
                ref skippedHighlight, 
                ref fgColor);

            // If row header or column header rows, fall through to base class painter.
            if (e.RowIndex <= 0 || e.ColumnIndex <= 0) return;
            // vals stays null if the split returned nothing or the formatting block threw first;
            // the cell is then painted the default way.
            if (vals == null) return;

            // Disposable brushes and a pen are created per cell and freed in the finally block.
            SolidBrush gridBrush = new SolidBrush(this.Grid.GridColor);
            Pen gridLinePen = new Pen (gridBrush);
            SolidBrush bg = new SolidBrush (e.CellStyle.BackColor);
            SolidBrush fg = new SolidBrush (e.CellStyle.ForeColor);
            SolidBrush fg2 = new SolidBrush (fgColor);
            Font font1 = e.CellStyle.Font;
            // Bold uses pixel units with the cell font's size value.
            if (boldFirstLine) font1 = new Font(font1.FontFamily, font1.Size, FontStyle.Bold, GraphicsUnit.Pixel);
            try {
                // clear entire cell and draw border lines
                e.Graphics.FillRectangle (bg, e.CellBounds);
                // Bounds are exclusive at the right and bottom, so lines are drawn at Right-1 and
                // Bottom-1 to stay inside the cell.
                int left = e.CellBounds.Left, right = e.CellBounds.Right, top = e.CellBounds.Top, bottom = e.CellBounds.Bottom;
                e.Graphics.DrawLine(gridLinePen, left, bottom-1, right - 1, bottom-1);
                e.Graphics.DrawLine(gridLinePen, right-1 , top, right-1, bottom);
                // A top line marks records flagged as highlighted skipped lines.
                if (skippedHighlight) e.Graphics.DrawLine(gridLinePen, left, top, right - 1, top);

                // print out substrings with different colors
                Font font2 = e.CellStyle.Font;
                StringFormat format = new StringFormat();
                // The second stop starts as 80 but is replaced below by 11 times the font size; a
                // 12-size font gives 132.
                float[] tabStops = { 8, 80 };       // specify tab stops in pixels
                tabStops[1] = font1.Size * 11;
                // tabStops[0] is also passed as the first tab offset.
                format.SetTabStops(tabStops[0], tabStops);
                // Codes: 3 is Near, 1 is Far, and any other value is Center.
                if (fieldAlignment == 3) format.Alignment = StringAlignment.Near;
                else if (fieldAlignment == 1) format.Alignment = StringAlignment.Far;
                else format.Alignment = StringAlignment.Center;

                int leading = 0, height = 0;
                // height is the pixel height of one text line. Each line of vals is moved down by
                // that amount.
                m_dphyMgr.GetRowHeightMetrics (font2, ref leading, ref height);
                RectangleF rec = new RectangleF ();
                // Leaves 2 px of padding on the left and right of the text box.
                rec.Width = right - 2 - (left + 2);
                rec.Height = height;
                rec.X = e.CellBounds.X + 2;
                rec.Y = e.CellBounds.Y + 1;
                e.Graphics.TextRenderingHint = System.Drawing.Text.TextRenderingHint.ClearTypeGridFit;
                // The first line uses font1 and the cell ForeColor, with a tab only when
                // indentFirstLine is set. Later lines always start with a tab and use the regular
                // font and pktFieldColor.
                for (int i = 0; i < vals.Length; i++)
                {
                    if (i == 0)
                    {
                        if (indentFirstLine)
                            e.Graphics.DrawString("\t" + vals[i], font1, fg, rec, format);
                        else
                            e.Graphics.DrawString(vals[i], font1, fg, rec, format);
                    }
                    else
                        e.Graphics.DrawString("\t" + vals[i], font2, fg2, rec, format);
                    // Lines past the cell's height are still drawn but fall outside the cell
                    // rectangle.
                    rec.Y += rec.Height;
                }
                // Tells the grid not to paint the cell again over the custom drawing.
                e.Handled = true;
            } 
            finally
            {
                // font1 is not released here.
                bg.Dispose();
                fg2.Dispose();
                gridBrush.Dispose();
                gridLinePen.Dispose();
                fg.Dispose();
            }
        }


        // This is executed at the end after the grid has already been painted.
        private void Grid_Paint(object sender, PaintEventArgs e)
        {

        }


        // This happens on a mouse click in an cell, just prior to displaying the context menu.
        // The type of context menu displayed depends on the cell location (row/col).
        private void Grid_CellContextMenuStripNeeded(object sender, DataGridViewCellContextMenuStripNeededEventArgs e)
        {
            // vis starts true, so radix items before the time-reference entries stay visible.
            bool enabled = false, chk = false, vis = true;

            // Saved for later menu-click handlers, which act on the right-clicked cell instead of
            // the current cell.
            m_contextGridRow = e.RowIndex;
            m_contextGridCol = e.ColumnIndex;
            
            // if time or sample cell selected, show the column properties menu
            if (e.RowIndex == 0)
            {
                // Grid row 0 gets the radix/time menu; any other row gets the column-operations
                // menu.
                ColDesc desc = m_dphyMgr.GetColDesc(m_contextGridCol);
                if (desc != null)
                {
                    bool colIsSample = desc.name == "Sample";
                    bool colIsTime = desc.name == "Time";
                    // Menu item positions match the values of the Radix enum cases. The numbered
                    // cases are fixed positions of the separator, time-style and reference
                    // entries.
                    for (int i = 0; i < m_radixStrip.Items.Count; i++)
                    {
                        switch (i)
                        {
                            // The separator is skipped so its state is never changed.
                            case 5:     // sep line
                                continue;
                            case (int)Radix.Hex:
                                chk = i == (int)desc.radix;
                                enabled = desc.isNumeric;
                                break;
                            case (int)Radix.Bin:
                                chk = i == (int)desc.radix;
                                enabled = desc.isNumeric;
                                break;
                            case (int)Radix.Dec:
                                chk = i == (int)desc.radix;
                                // Decimal is offered for numeric columns other than Time and
                                // Sample.
                                enabled = desc.isNumeric && !colIsTime && !colIsSample;
                                break;
                            case (int)Radix.SymDef:
                                chk = i == (int)desc.radix;
                                enabled = desc.hasSymDef;
                                break;
                            case (int)Radix.SymFile:
                                chk = i == (int)desc.radix;
                                enabled = desc.symFn != null;
                                // The text is reset before the filename is appended, so repeated
                                // openings don't keep adding suffixes.
                                m_radixStrip.Items[i].Text = "Symbolic (File)";
                                if (desc.symFn != null)
                                    m_radixStrip.Items[i].Text += ": " + Path.GetFileName(desc.symFn);
                                break;
                            // Item 6 is never checked. It is enabled under the same rule as
                            // Decimal.
                            case 6:
                                chk = false;
                                enabled = desc.isNumeric && !colIsTime && !colIsSample;
                                break;
                            case 7:     // time style
                                // The time-style item is shown only for the Time column and skips
                                // the shared updates below.
                                m_radixStrip.Items[i].Enabled = colIsTime;
                                m_radixStrip.Items[i].Visible = colIsTime;
                                continue;
                            case 8:     // ref to start
                                enabled = colIsTime;
                                // Items 8 through 12 are checked when m_timeDispMode is 1 through
                                // 5, the same codes radixMenu_Click sets.
                                chk = m_dphyMgr.m_timeDispMode == 1;
                                vis = colIsTime;
                                break;
                            case 9:     // ref to prev
                                enabled = colIsTime;
                                chk = m_dphyMgr.m_timeDispMode == 2;
                                vis = colIsTime;
                                break;
                            case 10:     // ref to trig
                                // The trigger and cursor references are enabled by whether that
                                // marker is on, not by the column type.
                                enabled = cursorPanel.GetCursorEn(0);
                                chk = m_dphyMgr.m_timeDispMode == 3;
                                vis = colIsTime;
                                break;
                            case 11:     // ref to cursor 1
                                enabled = cursorPanel.GetCursorEn(1);
                                chk = m_dphyMgr.m_timeDispMode == 4;
                                vis = colIsTime;
                                break;
                            case 12:     // ref to cursor 2
                                enabled = cursorPanel.GetCursorEn(2);
                                chk = m_dphyMgr.m_timeDispMode == 5;
                                vis = colIsTime;
                                break;
                        }
                        // Cases that break share these three updates. enabled, chk and vis keep
                        // their last values for any item without its own case.
                        m_radixStrip.Items[i].Enabled = enabled;
                        m_radixStrip.Items[i].Visible = vis;
                        ((ToolStripMenuItem)m_radixStrip.Items[i]).Checked = chk;
                    }
                }
                // The radix menu is returned even when the column has no description, with its
                // items left as before.
                e.ContextMenuStrip = m_radixStrip;      // set this as type of menu to display
                return;
            }

            // else if in column header, display column methods menu
            bool colVisible = m_contextGridRow > 0;
            bool isHdrRow = m_contextGridRow == -1;
            // Configure and remove columns work only from the column header, and column 0 can
            // never be removed.
            m_columnStrip.Items[0].Enabled = isHdrRow;                  // configure columns
            m_columnStrip.Items[1].Enabled = isHdrRow && m_contextGridCol != 0;    // remove columns
            m_columnStrip.Items[5].Enabled = cursorPanel.GetCursorEn(1);// goto cur1
            m_columnStrip.Items[6].Enabled = cursorPanel.GetCursorEn(2);// goto cur2
            m_columnStrip.Items[7].Enabled = cursorPanel.GetCursorEn(0);// goto trig
            m_columnStrip.Items[8].Enabled = true;   // goto sample
            // Properties needs at least one selected column.
            m_columnStrip.Items[2].Enabled = m_firstSelectedColumn >= 0;            // properties
            m_columnStrip.Items[10].Enabled = colVisible;                           // move cur1
            m_columnStrip.Items[11].Enabled = colVisible;                           // move cur2
            m_columnStrip.Items[14].Enabled = colVisible;
            m_columnStrip.Items[15].Enabled = colVisible;
            m_columnStrip.Items[16].Enabled = colVisible;
            // Navigation, filter and search commands need a data row to take their value from.
            m_columnStrip.Items[NEXT_SAME_MNEM].Enabled = colVisible;
            m_columnStrip.Items[NEXT_SAME_VAL].Enabled = colVisible;
            m_columnStrip.Items[NEXT_SAME_MNEM_AND_VAL].Enabled = colVisible;
            m_columnStrip.Items[PREV_SAME_MNEM].Enabled = colVisible;
            m_columnStrip.Items[PREV_SAME_VAL].Enabled = colVisible;
            m_columnStrip.Items[PREV_SAME_MNEM_AND_VAL].Enabled = colVisible;
            m_columnStrip.Items[MODIFY_FILTER_TERM].Enabled = colVisible;             // modify filter term
            m_columnStrip.Items[MODIFY_SEARCH_TERM].Enabled = colVisible;            // modify search term
            // The filter and search submenus are attached each time the menu opens, both using
            // FilterAndSearchSubMenu_Click.
            AddContextSubMenu(m_columnStrip, m_columnMenuStrings[MODIFY_FILTER_TERM], m_filterSubMenuStrings, m_filterSubMenuKeys,
                new EventHandler(FilterAndSearchSubMenu_Click));
            AddContextSubMenu(m_columnStrip, m_columnMenuStrings[MODIFY_SEARCH_TERM], m_searchSubMenuStrings, m_searchSubMenuKeys,
                new EventHandler(FilterAndSearchSubMenu_Click));
            // The menu strip returned for a row other than 0 is the column-operations menu.
            e.ContextMenuStrip = m_columnStrip;
        }


        // Refreshes the grid, reporting a status message if the refresh fails
        private void SafeGridRefresh()
        {
            // Exceptions are reported in the status bar instead of being thrown to the caller.
            try
            {
                // Row heights are updated before Refresh so the repaint uses current row heights.
                UpdateRowHeights();
                Grid.Refresh();
            }
            catch
            {
                Status("Internal error updating grid");
            }   // sometimes these calls don't happen on the main thread and we get an exception
        }


        // Mono asks for row heights (Grid_RowHeightInfoNeeded) only when rows are added or when told
        // to, so the rows are told to take the heights of what they show now.
        private void UpdateRowHeights()
        {
            // UpdateRowHeightInfo(0, true) would fail on an empty grid. true updates every row
            // from 0 to the end.
            if (Grid.RowCount > 0)
                Grid.UpdateRowHeightInfo(0, true);
        }


        // This only happens in the <time> or <start sample#> column  -- Changes properties of this column only.
        private void radixMenu_Click(object sender, EventArgs e)
        {
            // Set by SetSymFileName when it fails, and shown to the user.
            string err;
            // The clicked menu item's Text gives the command.
            string filt = sender.ToString();
            ColDesc desc = m_dphyMgr.GetColDesc(m_contextGridCol);
            // Without a column description nothing can change.
            if (desc == null) return;

            // Only time and start sample cols can do ref-to-something options
            if (filt.Length >= 8 && filt.Substring(0, 8) == "Relative")
            {
                // Maps menu text to time modes 1 to 5. Text starting with "Relative" that matches
                // none keeps the mode but still refreshes.
                if (filt == "Relative to Start")
                    m_dphyMgr.m_timeDispMode = 1;
                else if (filt == "Relative to Previous")
                    m_dphyMgr.m_timeDispMode = 2;
                else if (filt == "Relative to Trigger")
                    m_dphyMgr.m_timeDispMode = 3;
                else if (filt == "Relative to Cursor1")
                    m_dphyMgr.m_timeDispMode = 4;
                else if (filt == "Relative to Cursor2")
                    m_dphyMgr.m_timeDispMode = 5;
                // Cursor status depends on the time reference, so it is updated along with the
                // column.
                UpdateColumnProperties(desc, true);
                UpdateCursorStatusGrid();
                SafeGridRefresh();
                return;
            }

            // browse for sym file
            if (filt == "<New Symbolic File>")
            {
                // Opens at the column's current symbol file and accepts only existing .txt files.
                OpenFileDialog fd = new OpenFileDialog();
                fd.FileName = desc.symFn;
                fd.Filter = "TXT Files|*.txt";
                fd.CheckFileExists = true;
                // Cancelling the dialog leaves the column's radix and file unchanged.
                if (fd.ShowDialog() == DialogResult.OK)
                {
                    desc.symFn = fd.FileName;
                    // filt is set to the SymFile menu text so the radix loop below matches it.
                    sender = m_radixMenuStrings[(int)Radix.SymFile];
                    // filt now matches the SymFile radix string, so the loop below applies the new
                    // file.
                    filt = sender.ToString();
                }
                else
                    return;
            }

            // Scans the radixes from Hex to SymFile and matches by prefix. Text like "Symbolic
            // (File): x.txt" still matches the SymFile name.
            for (int i = (int)Radix.Hex; i <= (int)Radix.SymFile; i++)
            {
                if (filt.StartsWith(DPhyMgr.RadixToString((Radix)i)))
                {
                    // SetSymFileName runs on every radix change, and a failure is shown while the
                    // new radix is still applied.
                    desc.radix = (Radix)i;
                    if (!m_dphyMgr.SetSymFileName(desc, desc.symFn, out err))
                        MsgBox.OK(err);
                    UpdateColumnProperties(desc, true);
                    SafeGridRefresh();
                }
            }
        }


        // moves the selected columns locations in order (left/rt); note we don't 
        // really move columns here; instead we copy attributes from neighbor columns to our 
        // columns, then reset the other columns properties to base them
        void MoveSelectedColumns(int incr)
        {
            // Display positions are read before any change so that all columns move from their
            // starting positions.
            List<int> colInxs = m_dphyMgr.GetSelectedCols();
            if (colInxs.Count < 1)
                return;
            int visCols = m_dphyMgr.GetVisibleColCnt();
            int[] colDisplayInxs = new int[colInxs.Count];
            // 1000 is the starting minimum. Any real display index replaces it.
            int minInx = 1000, maxInx = 0;

            // get current display indexes
            for (int i = 0; i < colInxs.Count; i++)
            {
                colDisplayInxs[i] = m_dphyMgr.GetColDisplayIndex(colInxs[i]);
                if (colDisplayInxs[i] < minInx) minInx = colDisplayInxs[i];
                if (colDisplayInxs[i] > maxInx) maxInx = colDisplayInxs[i];
            }

            // update col display indexes - process columns in display order to avoid overwriting one another in display order 
            if (incr < 0)
            {
                // Moving left is a negative step.
                incr = -incr;
                // Clamped so no column goes below display index 1; index 0 stays with the first
                // column. For example, positions 2 and 4 with a step of -3 get a step of 1 and end
                // at 1 and 3.
                if (minInx <= incr)
                    incr = minInx - 1;
                if (incr <= 0)
                    return;
                // Columns are placed in ascending display order when moving left, so a column is
                // moved before its neighbor takes its old position.
                for (int cnt = 0; cnt < colInxs.Count; cnt++)
                {
                    int bestInx = -1;
                    for (int i = 0; i < colInxs.Count; i++)
                    {
                        if (colDisplayInxs[i] != -1)
                        {
                            // Entries set to -1 are already placed and are skipped.
                            if (bestInx == -1 || colDisplayInxs[i] < colDisplayInxs[bestInx])
                                bestInx = i;
                        }
                    }
                    m_dphyMgr.SetColDisplayIndex(colInxs[bestInx], colDisplayInxs[bestInx] - incr);
                    colDisplayInxs[bestInx] = -1;
                }
            }
            else
            {
                // Clamped so the rightmost selected column ends at display index visCols-1 at
                // most. For example, with 6 visible columns, max 4 and step 3, the step becomes 1.
                if ((visCols - 1 - maxInx) < incr)
                    incr = visCols - 1 - maxInx;
                if (incr == 0)
                    return;
                // Columns are placed in descending order when moving right, for the same reason.
                for (int cnt = 0; cnt < colInxs.Count; cnt++)
                {
                    int bestInx = -1;
                    for (int i = 0; i < colInxs.Count; i++)
                    {
                        if (colDisplayInxs[i] != -1)
                        {
                            if (bestInx == -1 || colDisplayInxs[i] > colDisplayInxs[bestInx])
                                bestInx = i;
                        }
                    }
                    m_dphyMgr.SetColDisplayIndex(colInxs[bestInx], colDisplayInxs[bestInx] + incr);
                    colDisplayInxs[bestInx] = -1;
                }
            }
            // Applies the changed display indexes to the grid columns.
            UpdateAllColumnProperties(false);
        }


        // similar to clear /clear-all funcs
        void DeleteSelectedColumns()
        {
            // Asks for confirmation only when more than one column is selected. A single column is
            // hidden without a prompt.
            List<int> colInxs = m_dphyMgr.GetSelectedCols();
            if (colInxs.Count > 1 && !MsgBox.YesNo("Please confirm deletion of selected columns...",
                "Confirm?", MsgBox.DefBtn.Btn2))
                return;
            // Columns are hidden, not removed, so Configure Columns can bring them back.
            for (int i = 0; i < colInxs.Count; i++)
                m_dphyMgr.SetColVisible(colInxs[i], false);
            UpdateAllColumnProperties(false);
            ClearSelection();
        }


        // specialized handler for executing shortcut filter commands
        void FilterAndSearchSubMenu_Click(object sender, EventArgs e)
        {
            // Uses the clicked item's position in the filter submenu, or else in the search
            // submenu. That position is the method code in FillFilterAndSearchFields.
            int inx = Array.IndexOf(m_filterSubMenuStrings, sender.ToString());
            if (inx < 0) inx = Array.IndexOf(m_searchSubMenuStrings, sender.ToString());
            // The selected tab picks filter or search, whichever submenu was used. useContext
            // makes it read the right-clicked cell.
            if (inx >= 0) FillFilterAndSearchFields(inx, m_customTabCtrl.SelectedTab == filterPage, true);
        }


        // These only happens on a cell context menu click - (performs column ops)
        void ColMenuCmd(int opCode)
        {
            const int NEXT_SEARCH_SHORTCUT = 105;
            // Does nothing while the form is busy. m_abort is cleared so a stale abort doesn't
            // stop the command.
            if (!IsIdle()) return;
            m_dphyMgr.m_abort = false;
            Status("");
            if (opCode == (int)MenuStripOps.SHOW_COLUMN_SUBSET)
            {
                // subset lists visible columns in display order. superSet lists every column, for
                // the dialog's two lists.
                List<string> subset = m_dphyMgr.GetColNamesInVisibleOrder();
                List<string> superSet = m_dphyMgr.GetColNames();
                // Sample (column 0) is kept out of the dialog and always put back at position 0,
                // so it can never be hidden or moved.
                subset.Remove("Sample");
                superSet.Remove("Sample");
                AddRemoveDlg dlg = new AddRemoveDlg("Configure Columns", subset, superSet);
                dlg.ShowDialog(this);
                if (dlg.m_cancel)
                {
                    Status("Canceled.");
                }
                else
                {
                    // The dialog's order becomes the new visible order after Sample.
                    List<string> visCols = dlg.m_includeList;
                    visCols.Insert(0, "Sample");
                    m_dphyMgr.SetVisibleColumns(visCols.ToArray());
                    UpdateAllColumnProperties(false);
                }
            }
            else if (opCode == (int)MenuStripOps.REMOVE_COLUMNS)
            {
                DeleteSelectedColumns();
            }
            else if (opCode == (int)MenuStripOps.SELECT_ALL)
            {
                SelectAll();
            }
            else if (opCode == (int)MenuStripOps.GOTO_CUR1)
            {
                ScrollRelSelected(cursorPanel.GetCursorPos(1), false);
            }
            else if (opCode == (int)MenuStripOps.GOTO_CUR2)
            {
                ScrollRelSelected(cursorPanel.GetCursorPos(2), false);
            }
            else if (opCode == (int)MenuStripOps.GOTO_TRIG)
            {
                ScrollRelSelected(cursorPanel.GetCursorPos(0), false);
            }
            else if (opCode == (int)MenuStripOps.GOTO_SAM)
            {
                // Sample numbers are limited to 1 through the record count minus one, and
                // converted to a logical row before scrolling.
                CustomControls.GetIntValueDlg dlg = new CustomControls.GetIntValueDlg("Goto Dlg", "Enter Sample#:", 1, m_dphyMgr.GetRecInxCount() - 1);
                dlg.ShowDialog(this);
                if (dlg.m_accept) 
                {
                    int targLogInx = m_dphyMgr.RecInxToLogRowInx(dlg.m_value);
                    ScrollRelSelected(targLogInx, false);
                }
            }
            else if (opCode == (int)MenuStripOps.MOVE_CUR1)
            {
                // Checking the box turns the cursor on. Grid row 1 is the first row in view, so
                // the cursor goes to FirstRowInView() + row - 1, e.g. 100 + 3 - 1 = 102.
                cursor1Check.Checked = true; SetCursorPos(1, FirstRowInView() + m_contextGridRow - 1, true);
            }
            else if (opCode == (int)MenuStripOps.MOVE_CUR2)
            {
                cursor2Check.Checked = true; SetCursorPos(2, FirstRowInView() + m_contextGridRow - 1, true);
            }
            else if (opCode == (int)MenuStripOps.PROPERTIES)
            {
                // Opens properties for each selected column, not just the right-clicked one.
                foreach(int contextGridCol in m_dphyMgr.GetSelectedCols()) UpdateColumnProperties(contextGridCol, true);
            }
            else if (opCode == (int)MenuStripOps.NEXT_SEARCH || opCode == NEXT_SEARCH_SHORTCUT ||
                     opCode == NEXT_PACKET || opCode == NEXT_FRAME_START || opCode == NEXT_SAME_MNEM || opCode == NEXT_SAME_VAL || opCode == NEXT_SAME_MNEM_AND_VAL || opCode == NEXT_NONNULL_FIELD_VAL ||
                     opCode == PREV_SEARCH || opCode == PREV_PACKET || opCode == PREV_FRAME_START || opCode == PREV_SAME_MNEM || opCode == PREV_SAME_VAL || opCode == PREV_SAME_MNEM_AND_VAL || opCode == PREV_NONNULL_FIELD_VAL ||
                     opCode == (int)MenuStripOps.SEARCH_DOWN || opCode == (int)MenuStripOps.SEARCH_UP ||
                     opCode == (int)MenuStripOps.FILTER_DOWN || opCode == (int)MenuStripOps.FILTER_UP)
            {
                // Next and previous commands of every kind go to NextPrev with the opcode
                // unchanged.
                NextPrev(opCode, true);
            }
            else if (opCode == EXCLUDE_ALL_BUT_FRAME_START) ShowFilter((int)FilterType.EXCLUDE_ALL_BUT_FRAME_STARTS);
            else if (opCode == EXCLUDE_ALL_BUT_SAME_MNEM) ShowFilter((int)FilterType.EXCLUDE_ALL_BUT_SAME_MNEM);
            else if (opCode == EXCLUDE_ALL_BUT_SAME_VAL) ShowFilter((int)FilterType.EXCLUDE_ALL_BUT_SAME_VAL);
            else if (opCode == EXCLUDE_ALL_BUT_SAME_MNEM_AND_VAL) ShowFilter((int)FilterType.EXCLUDE_ALL_BUT_SAME_MNEM_AND_VAL);
            else if (opCode == CYCLE_MNEM_VIEW)
            {
                // The cycle uses the current cell's record, then the display is updated.
                m_dphyMgr.CycleMnemView(m_currentCellRecInx);
                UpdateDisplay(false, false);
            }
            else if (opCode == DISABLE_DISASSEMBLY_FILTER)
            {
                // Only acts when the filter is still on. It turns the filter off and centers the
                // current record.
                if (!DisableButton.Checked) {     // filt OFF
                    DisableButton.Checked = true;
                    int curLogInx = m_dphyMgr.RecInxToLogRowInx(m_currentCellRecInx);
                    ScrollToCenter(curLogInx);
                }
            }
            else if (opCode == CENTER_DISASSEMBLY)
            {
                // The current record is mapped to its logical row before centering.
                int curLogInx = m_dphyMgr.RecInxToLogRowInx(m_currentCellRecInx);
                ScrollToCenter(curLogInx);
            }
            else if (opCode == TRIM_DISASSEMBLY_TO_SELECTION)
            {
                int rowSelectStart = m_dphyMgr.GetRowSelectStart();
                int rowSelectEnd = m_dphyMgr.GetRowSelectEnd();
                if (rowSelectStart > 0 && rowSelectEnd > 0)
                {
                    // Trimming drops all records outside the selection, so it needs a
                    // confirmation.
                    if (!MsgBox.OKCancel("Are you sure you want to trim the disassembly to the selected rows (unselected record data will be lost)?"))
                    {
                        Status("Canceled.");
                        return;
                    }
                    int srcClipStart = 0, srcClipLen = 0;
                    // The inclusive record range is turned into a start and length in the capture
                    // buffer. A negative result is an error code.
                    int result = m_dphyData.MapRecInxRangeToCaptByteRange(rowSelectStart, rowSelectEnd, ref srcClipStart, ref srcClipLen);
                    if (result < 0)
                    {
                        Status("Error " + result.ToString() + " trimming capture buffer to selection");
                        return;
                    }
                    else
                    {
                        result = G.mainFrm.m_dphyDecoderHSCtlForm.ClipCaptureData(srcClipStart, srcClipLen);
                        // The error text is read before ProcessAndDisplayData runs and shown only
                        // when the clip failed.
                        string err = ERR.m_errorMsg;
                        // The clipped capture is reprocessed even when the clip failed.
                        ProcessAndDisplayData(false, true, true);
                        if(result < 0) Status(err);
                    }
                }
                else Status("No rows selected.");
            }
            else if (opCode == SAVE_SELECTION_TO_CFG)
            {
                // Starts as "Canceled." and is replaced by the outcome on the paths below.
                Status("Canceled.");
                int rowSelectStart = m_dphyMgr.GetRowSelectStart();
                int rowSelectEnd = m_dphyMgr.GetRowSelectEnd();
                if (rowSelectStart > 0 && rowSelectEnd > 0)
                {
                    int srcClipStart = 0, srcClipLen = 0;
                    string fn = "c:\\jobs\\mytest.cfg";
                    // The user picks the target .cfg file. Cancelling ends the command without the
                    // final refresh.
                    if (!FileIO.BrowseSaveFile("", ".cfg", ref fn, new string[] { "cfg" }))
                    {
                        Status("Canceled.");
                        return;
                    }
                    // The same record-to-byte mapping as trimming, but the capture is left as it
                    // is.
                    int result = m_dphyData.MapRecInxRangeToCaptByteRange(rowSelectStart, rowSelectEnd, ref srcClipStart, ref srcClipLen);
                    if (result < 0) Status("Error " + result.ToString() + " saving selection to configation file");
                    else
                    {
                        result = G.mainFrm.m_dphyDecoderHSCtlForm.SaveClippedCfgFile(fn, srcClipStart, srcClipLen);
                        if (result < 0) Status(ERR.m_errorMsg);
                        else
                        {
                            Status("Configuration file " + fn + " saved successfully");
                        }
                    }
                }
                else Status("No rows selected.");
            }
            // Repaints after every command that gets this far. The early returns for busy, cancel
            // and errors skip it.
            SafeGridRefresh(); cursorPanel.Refresh();
        }


        // happens after a menu item is clicked in the cell context menu strip
        void columnMenu_Click(object sender, EventArgs e)
        {
            // The opcode is the clicked item's position in m_columnMenuStrings, so menu order must
            // match the MenuStripOps values. Unmatched text does nothing.
            for (int k = 0; k < m_columnMenuStrings.Length; k++)
            {
                if (sender.ToString() == m_columnMenuStrings[k])
                {
                    ColMenuCmd(k);
                    return;
                }
            }
        }


        // get raw values, not including tab placeholder strings
        private int GetGridValueNoTabs(int gridColInx, int gridRowInx, ref string val, ref ColDesc desc)
        {
            try
            {
                desc = m_dphyMgr.GetColDesc(gridColInx);
                // Reads the displayed text. A null cell value or a null description throws and
                // returns the general error.
                val = Grid[gridColInx, gridRowInx].Value.ToString();
                // Adds a radix suffix, e.g. "1F" in a hex column becomes "1Fh", so search and
                // filter terms keep the radix.
                if(desc.radix == Radix.Hex) val += "h";
                else if(desc.radix == Radix.Bin) val += "b";
                if (desc.radix == Radix.SymDef || desc.radix == Radix.SymFile)
                {
                    // Symbolic cells keep only the text before the first tab.
                    int inx = val.IndexOf('\t');
                    if (inx >= 0) val = val.Substring(0, inx);
                }
            }
            catch
            {
                return ((int)MyErr.GENERAL);
            }
            return ((int)MyErr.NONE);
        }
        /// <summary>
        /// The current cell is tracked by record index, not grid row.
        /// </summary>
        public int GetCurrentRecInx() { return m_currentCellRecInx; }
        public int GetCurrentColInx() { return m_currentCellColInx; }


        // This function fills in the search or filter terms according to some method paradigm
        private void FillFilterAndSearchFields(int method, bool filterType, bool useContext) 
            // method = EXCLUDE_SELECTED_ROW, INCLUDE_SELECTED_ROW, MODIFY_SEARCH(FILTER)_TERM
        {
            // These codes are positions in the filter and search submenu strings.
            const int MODIFY_TERM = 0, INCLUDE_SELECTED_ROW = 1, EXCLUDE_SELECTED_ROW = 2;
            int row, col, targGridRowInx, targGridColInx;
            CustomControls.FilterGrid targGrid = null;
            try
            {
                if (useContext)
                {
                    // Context mode uses the right-clicked cell. Otherwise the current record is
                    // mapped through its logical row to a grid row.
                    targGridRowInx = m_contextGridRow; targGridColInx = m_contextGridCol;
                }
                else
                {
                    int logRowInx = m_dphyMgr.RecInxToLogRowInx(m_currentCellRecInx);
                    targGridRowInx = m_dphyMgr.LogRowInxToGridRowInx(logRowInx);
                    targGridColInx = m_currentCellColInx;
                    // A grid row below 1 means the current record is not a data row on screen.
                    if (targGridRowInx < 1)
                    {
                        Status("No active current cell to use for searching.");
                        return;
                    }
                }
                // filterType picks the filter or search term grid.
                targGrid = filterType ? filterGrid : searchGrid;
                ColDesc desc = null;
                string val = null;
                if (GetGridValueNoTabs(targGridColInx, targGridRowInx, ref val, ref desc) < 0)
                {
                    Status("Error getting grid value for row " + targGridRowInx + ", col " + targGridColInx);
                    return;
                }
                // Include and exclude add a new term row first. Modify edits the term row already
                // current. Any other code does nothing.
                if (method == INCLUDE_SELECTED_ROW)
                    targGrid.InsertTermFromCurrentRow(true);
                else if (method == EXCLUDE_SELECTED_ROW)
                    targGrid.InsertTermFromCurrentRow(false);
                else if (method != MODIFY_TERM) return;
                row = targGrid.CurrentCell.RowIndex;
                col = targGrid.CurrentCell.ColumnIndex;
                // A term is written only if the target grid offers this column as a field.
                if (targGrid.GetFields().Contains(desc.name))
                {
                    // CurrentCell is moved off each cell before its value is written, and set back
                    // to the original column at the end.
                    targGrid.CurrentCell = targGrid[3, row];
                    // Columns 1, 2 and 3 of a term row hold the field, the "==" operator and the
                    // cell value.
                    targGrid[1, row].Value = desc.name;
                    targGrid[2, row].Value = "==";
                    targGrid.CurrentCell = targGrid[1, row];
                    targGrid[3, row].Value = val;
                    targGrid.CurrentCell = targGrid[col, row];
                    targGrid.Refresh();
                    if(filterType)
                    {
                        // Enables the matching Apply button so the user can apply the new term.
                        FilterApplyButton.Enabled = true;
                    }
                    else
                    {
                        SearchApplyButton.Enabled = true;
                    }
                }
                else
                {
                    Status("Can't add fields to filter from " + desc.name + " column");
                }

            }
            catch
            {
            }
        }
        #endregion

    }
}
