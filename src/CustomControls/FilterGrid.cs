/*
 * Edits a filter as grid rows, where each row shows one FilterTerm (field, comparison, value).
 * Rows whose startTerm is true open a group labelled IF or OR, and the rows after them are
 * labelled AND within that group. The rows and m_filterTermList are kept in step by
 * UpdateFilterTermList, which either rebuilds the list from row cells and Tags or clears and
 * redraws all rows from the list. Insertions and deletions edit the rows, read the list back and
 * then redraw the grid from it. Init must run first to name the four columns and add the opening
 * IF row, and the NotifyEvent callback fires on Enter, on leaving a cell and after combo choices.
 */
using BelriTia;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows.Forms;
using System.Drawing;

namespace CustomControls
{
    /// <summary>
    /// One filter row as plain data; startTerm marks a row that opens a group, and a row with it
    /// false belongs to the group above it.
    /// </summary>
    [Serializable()]
    public class FilterTerm
    {
        /// <summary>
        /// Compared by IsEqual; terms built from the grid leave it at 0.
        /// </summary>
        public int rowInx;
        public bool startTerm;
        public String field;
        public String comp;
        public String value;
        /// <summary>
        /// Defaults to Int64 in the parameterless constructor, and terms read back from the grid
        /// keep that default.
        /// </summary>
        public Type fieldType;

        public FilterTerm()
        {
            fieldType = typeof(System.Int64);
        }

        /// <summary>
        /// Copies term member by member, replacing a null field or value with "" and a null comp
        /// with "==", the same defaults UpdateFilterTermList uses when reading rows.
        /// </summary>
        public FilterTerm(FilterTerm term)
        {
            rowInx = term.rowInx;
            startTerm = term.startTerm;
            field = term.field;
            if (field == null)
                field = "";
            comp = term.comp;
            if (comp == null)
                comp = "==";
            value = term.value;
            if (value == null)
                value = "";
            fieldType = term.fieldType;
        }

        /// <summary>
        /// True only when all six members match; strings compare by value with ==, so a null comp
        /// does not equal "==".
        /// </summary>
        public bool IsEqual(FilterTerm term)
        {
            return (rowInx == term.rowInx &&
                startTerm == term.startTerm &&
                field == term.field &&
                comp == term.comp &&
                value == term.value &&
                fieldType == term.fieldType);
        }
    }

    /// <summary>
    /// Four-column grid (Op, Field, Comp, Value) in which row i shows m_filterTermList[i] and the
    /// row's Tag holds that term's startTerm.
    /// </summary>
    class FilterGrid : DataGridViewExt
        {
            /// <summary>
            /// Mirror of the rows; after SetFilterTermList it is the caller's own list object,
            /// which grid-to-list syncs clear and refill in place.
            /// </summary>
            List<FilterTerm> m_filterTermList = new List<FilterTerm>();
            /// <summary>
            /// Last clicked cell, so FilterGrid_CellClick acts only on the first click of a
            /// different cell.
            /// </summary>
            int m_prevCellColIndex = -1;
            int m_prevCellRowIndex = -1;

            public delegate MyTupleList<string, string[]> FieldValuesDelegate();
            /// <summary>
            /// Set while code assigns a combo's SelectedIndex, so SelectedIndexChanged ignores that
            /// change and runs no command.
            /// </summary>
            bool m_settingFilterIndex = false;
            /// <summary>
            /// Reentrancy guard for UpdateFilterTermList: InsertFilterRow calls it while the grid
            /// is being redrawn, and those nested calls must return at once.
            /// </summary>
            bool m_updatingFilterTermList = false;
            List<String> m_fields = new List<string>();
            ContextMenuStrip m_contextMenu = new ContextMenuStrip();
            /// <summary>
            /// Optional callback fired on Enter, on leaving a cell, after combo changes and after
            /// InsertTermFromCurrentRow; every call site checks it for null.
            /// </summary>
            Util.CallbackRetI NotifyEvent;
            private FieldValuesDelegate m_fieldValuesDelegate;

            /// <summary>
            /// Wires only the click, leave and editor handlers; Init adds the DataError and
            /// CellValidating handlers and the first row.
            /// </summary>
            public FilterGrid()
            {
                this.EditingControlShowing += new DataGridViewEditingControlShowingEventHandler(FilterGrid_EditingControlShowing);
                this.CellClick += new System.Windows.Forms.DataGridViewCellEventHandler(FilterGrid_CellClick);
                this.CellLeave += new System.Windows.Forms.DataGridViewCellEventHandler(FilterGrid_CellLeave);
                LostFocus += new EventHandler(FilterGrid_LostFocus);
            }

            void FilterGrid_LostFocus(object sender, EventArgs e)
            {
            }

            /// <summary>
            /// Catches Enter on the dialog-key path; masking with Keys.KeyCode means Enter with
            /// modifiers also notifies. The base call still runs, so the grid keeps its normal
            /// Enter handling.
            /// </summary>
            protected override bool ProcessDialogKey(Keys keyData)
            {
                if ((keyData & Keys.KeyCode) == Keys.Return && NotifyEvent != null)
                {
                    NotifyEvent();
                }
                return base.ProcessDialogKey(keyData);
            }

            /// <summary>
            /// Covers Enter on the grid's own key path; KeyCode already excludes modifiers, and the
            /// base handling still runs afterwards.
            /// </summary>
            protected override bool ProcessDataGridViewKey(KeyEventArgs e)
            {
                if (e.KeyCode == Keys.Return && NotifyEvent != null)
                {
                    NotifyEvent();
                }
                return base.ProcessDataGridViewKey(e);
            }

            public void SetNotify(Util.CallbackRetI notifyEvent)
            {
                NotifyEvent = notifyEvent;
            }

            /// <summary>
            /// Returns a copy, so changes made by the caller do not reach m_fields.
            /// </summary>
            public List<String> GetFields()
            {
                return new List<string>(m_fields);
            }

            /// <summary>
            /// Columns are found by header text, which Init assigns; the Field column is cast to
            /// DataGridViewComboBoxColumn and its items are replaced in the given order.
            /// </summary>
            public void SetFields(List<String> fields)
            {
                m_fields = new List<string>(fields);
                // Mono re-syncs an open combo editor whenever a combo column's items change and
                // throws when nothing is selected in it (as after Init), so the edit is ended first.
                EndEdit();

                for (int ci = 0; ci < Columns.Count; ci++)
                {
                    DataGridViewColumn column = Columns[ci];
                    if (column.HeaderText == "Field")
                    {
                        ((DataGridViewComboBoxColumn)column).Items.Clear();
                        foreach (string field in fields)
                        {
                            ((DataGridViewComboBoxColumn)column).Items.Add(field);
                        }
                    }
                }
            }

            public void SetFieldValuesDelegate(FieldValuesDelegate fieldValuesDelegate)
            {
                m_fieldValuesDelegate = fieldValuesDelegate;
            }

            /// <summary>
            /// Keeps termList by reference and redraws every row from it. Returns 0, or the
            /// ERR.RErr result when a term's field matches no Field item; in that case the rows
            /// from that term onward are left incomplete or absent.
            /// </summary>
            public int SetFilterTermList(List<FilterTerm> termList)
            {
                //parse filter criteria and set in grid.
                m_filterTermList = termList;
                return UpdateFilterTermList(true);
            }

            /// <summary>
            /// Re-reads the rows first and returns the internal list itself, which later grid edits
            /// rebuild in place.
            /// </summary>
            public List<FilterTerm> GetFilterTermList()
            {
                UpdateFilterTermList(false);
                return m_filterTermList;
            }

            /// <summary>
            /// Needs exactly four columns with a combo cell in column 0: headers come from hdr by
            /// index, InsertFilterRow casts cell 0, and this[3, 0] is selected at the end.
            /// </summary>
            public void Init(String fontName)
            {
                RowTemplate.Height = 20;
                VirtualMode = false;

                // Added before the headers are named, so every filter starts with one IF row.
                InsertFilterRow(0, true);

                DataError += new DataGridViewDataErrorEventHandler(FilterGrid_DataError);
                CellValidating += new DataGridViewCellValidatingEventHandler(FilterGrid_CellValidating);

                this.ForeColor = Color.Black;
                BackgroundColor = Clr.TabBgClr;
                CellBorderStyle = DataGridViewCellBorderStyle.Single;
                ScrollBars = ScrollBars.Vertical;

                this.SelectionMode = DataGridViewSelectionMode.CellSelect;
                MultiSelect = false;
                AutoSizeColumnsMode = DataGridViewAutoSizeColumnsMode.None;
                AutoSizeRowsMode = DataGridViewAutoSizeRowsMode.None;
                AllowUserToAddRows = false;
                AllowUserToDeleteRows = false;
                AllowUserToResizeRows = false;
                AllowUserToOrderColumns = false;
                AllowUserToResizeColumns = true;
                ShowCellToolTips = false;

                DefaultCellStyle.Font = new Font(fontName, 14F, FontStyle.Regular, GraphicsUnit.Pixel, 0);
                DefaultCellStyle.Alignment = DataGridViewContentAlignment.MiddleLeft;
                RowHeadersWidthSizeMode = DataGridViewRowHeadersWidthSizeMode.DisableResizing;
                RowHeadersVisible = false;
                RowHeadersDefaultCellStyle.BackColor = Clr.GridHdrBgClr;
                RowHeadersDefaultCellStyle.ForeColor = Clr.GridHdrFgClr;
                ColumnHeadersHeightSizeMode = DataGridViewColumnHeadersHeightSizeMode.AutoSize;
                ColumnHeadersBorderStyle = DataGridViewHeaderBorderStyle.Single;
                ColumnHeadersDefaultCellStyle.BackColor = Clr.GridHdrBgClr;
                ColumnHeadersDefaultCellStyle.ForeColor = Clr.GridHdrFgClr;
                ColumnHeadersDefaultCellStyle.SelectionBackColor = Clr.GridHdrBgClr;
                ColumnHeadersDefaultCellStyle.SelectionForeColor = Clr.GridHdrFgClr;
                ColumnHeadersDefaultCellStyle.Alignment = DataGridViewContentAlignment.MiddleCenter;
                ColumnHeadersDefaultCellStyle.Font = new Font(fontName, 14F, FontStyle.Regular, GraphicsUnit.Pixel, 0);

                // Every column gets a fixed width, so the grid is sized to their sum: 80 + 110 +
                // 80 + 250 = 520 pixels.
                int totalWidth = 0;

                String[] hdr = new String[4] { "Op", "Field", "Comp", "Value" };

                for (int colIndex = 0; colIndex < Columns.Count; colIndex++)
                {
                    DataGridViewColumn column = Columns[colIndex];
                    column.SortMode = DataGridViewColumnSortMode.NotSortable;
                    column.HeaderText = hdr[colIndex];
                    if (column.HeaderText == "Op")
                    {
                        column.AutoSizeMode = DataGridViewAutoSizeColumnMode.None;
                        column.Width = 80;
                    }
                    else if (column.HeaderText == "Value")
                    {
                        column.AutoSizeMode = DataGridViewAutoSizeColumnMode.None;
                        column.Width = 250;
                    }
                    if (column.HeaderText == "Field")
                    {
                        column.AutoSizeMode = DataGridViewAutoSizeColumnMode.None;
                        column.Width = 110;
                    }
                    else if (column.HeaderText == "Comp")
                    {
                        column.AutoSizeMode = DataGridViewAutoSizeColumnMode.None;
                        column.Width = 80;
                    }
                    column.DefaultCellStyle.WrapMode = DataGridViewTriState.False;
                    column.Frozen = false;
                    column.DefaultCellStyle.BackColor = Clr.GridBg1Clr;
                    column.DefaultCellStyle.ForeColor = Clr.GridFgClr;
                    column.DefaultCellStyle.SelectionBackColor = Clr.GridHiliteClr;
                    column.DefaultCellStyle.SelectionForeColor = Color.Black;
                    totalWidth += column.Width;
                }

                Width = totalWidth;

                Refresh();
                Focus();
                // Puts the caret in the first row's Value cell; BeginEdit(true) selects its text.
                CurrentCell = this[3, 0];
                BeginEdit(true);
            }

            /// <summary>
            /// Lets combo cells accept typed text: a formatted value not yet among the cell's items
            /// is added and set as the value, because a combo cell's value must be one of its
            /// items.
            /// </summary>
            void FilterGrid_CellValidating(object sender, DataGridViewCellValidatingEventArgs e)
            {
                DataGridViewComboBoxCell cell = Rows[e.RowIndex].Cells[e.ColumnIndex] as DataGridViewComboBoxCell;

                if ((cell != null) && (!cell.Items.Contains(e.FormattedValue)))
                {
                    cell.Items.Add(e.FormattedValue);
                    cell.Value = e.FormattedValue;
                }
            }

            /// <summary>
            /// The grid reuses its combo editing control across cells, so the handler is removed
            /// before it is added, which keeps a single subscription. The items are then rebuilt
            /// for the cell being edited.
            /// </summary>
            void FilterGrid_EditingControlShowing(object sender, DataGridViewEditingControlShowingEventArgs e)
            {
                ComboBox cb = e.Control as ComboBox;
                Application.UseWaitCursor = false;
                if (cb != null)
                {
                    cb.SelectedIndexChanged -= new EventHandler(SelectedIndexChanged);
                    cb.SelectedIndexChanged += new EventHandler(SelectedIndexChanged);
                    InitComboBox(CurrentCell.RowIndex, CurrentCell.ColumnIndex, cb);
                }
            }

            /// <summary>
            /// Swallows formatting and commit errors, such as a combo value missing from its items,
            /// instead of letting the grid throw them.
            /// </summary>
            void FilterGrid_DataError(object sender, DataGridViewDataErrorEventArgs e)
            {
                e.ThrowException = false;
            }

            /// <summary>
            /// Builds the editor's items for the cell at rowInx and colInx; columns 1 and 2 keep
            /// the items the grid already has.
            /// </summary>
            void InitComboBox(int rowInx, int colInx, ComboBox cb)
            {
                //Filter grid columns:
                //0 = (Filter term list) op type: OR/AND/<insert or>/<insert and>/<delete or>/<delete and>.
                //1 = (Filter term list) field.
                //2 = (Filter term list) comp.
                //3 = (Filter term list) value.
                if (colInx == 0)
                {
                    if (rowInx == 0)
                    {
                        cb.Items.Clear();
                        cb.Items.Add("IF");
                        cb.Items.Add("< Insert OR Term >");
                        cb.Items.Add("< Insert AND Term >");
                        cb.Items.Add("< Delete OR Term >");

                        // Delete AND on a start row is offered only when the next term is an AND
                        // row of the same group; DeleteFilterRow then promotes that row to start
                        // the group.
                        if ((m_filterTermList.Count > (rowInx + 1)) && (m_filterTermList[rowInx + 1].startTerm == false))
                        {
                            cb.Items.Add("< Delete AND Term >");
                        }
                    }
                    else
                    {
                        cb.Items.Clear();
                        if (m_filterTermList[rowInx].startTerm == true)
                        {
                            cb.Items.Add("OR");
                            cb.Items.Add("< Insert OR Term >");
                            cb.Items.Add("< Insert AND Term >");
                            cb.Items.Add("< Delete OR Term >");

                            if (((m_filterTermList.Count > (rowInx + 1)) && (m_filterTermList[rowInx + 1].startTerm == false)))
                            {
                                cb.Items.Add("< Delete AND Term >");
                            }
                        }
                        else
                        {
                            // AND rows can only add or remove AND rows; the leading spaces match
                            // the label InsertFilterRow writes, so the cell value is among the
                            // items.
                            cb.Items.Add("  AND");
                            cb.Items.Add("< Insert AND Term >");
                            cb.Items.Add("< Delete AND Term >");
                        }
                    }
                    // Item 0 is always the row's own label; selecting it under the flag shows the
                    // label without running it as a command.
                    m_settingFilterIndex = true;
                    cb.SelectedIndex = 0;
                    m_settingFilterIndex = false;
                }
                else if (colInx == 3)
                {
                    // DropDown style lets the user type a value that is not in the list, and
                    // CellValidating then adds it to the cell's items.
                    cb.DropDownStyle = ComboBoxStyle.DropDown;
                    cb.AutoCompleteMode = AutoCompleteMode.None;
                    cb.DropDownHeight = 800;
                    cb.Items.Clear();
                    if (m_fieldValuesDelegate != null)
                    {
                        // Each entry whose arg1 equals the row's current Field value appends its
                        // arg2 strings, so several matching entries are joined in order.
                        MyTupleList<string, string[]> termValues = m_fieldValuesDelegate();
                        string field = (string)Rows[rowInx].Cells[1].Value;
                        for (int ri = 0; ri < termValues.Count; ri++)
                        {
                            if (termValues.m_list[ri].arg1 == field)
                            {
                                foreach (string termValue in termValues.m_list[ri].arg2)
                                {
                                    cb.Items.Add(termValue);
                                }
                            }
                        }
                    }
                }
            }

            /// <summary>
            /// Runs one Op-column command against rowInx; colInx is not used.
            /// </summary>
            void ProcessSelection(int rowInx, int colInx, String selection)
            {
                if (selection == "< Insert OR Term >")
                {
                    // Scans to the next group start, or to the end, and inserts a new start row
                    // there, after the current group. Example: starts [T, F, F, T] with rowInx 0
                    // give i = 3, so the new OR row lands after the group's last AND row.
                    int i = rowInx+1;
                    for (; i < m_filterTermList.Count; i++)
                    {
                        if (m_filterTermList[i].startTerm == true)
                        {
                            break;
                        }
                    }
                    InsertFilterRow(i, true);
                }
                else if (selection == "< Insert AND Term >")
                {
                    // The new AND row goes directly beneath the current row, inside its group.
                    InsertFilterRow(rowInx+1, false);
                }
                else if (selection == "< Delete OR Term >")
                {
                    // Finds the group's end as above, then deletes from its last row back to
                    // rowInx, so lower indices stay valid. With starts [T, F, F] and rowInx 0, i =
                    // 3 and rows 2, 1 and 0 are deleted; the final call sees one row left and only
                    // blanks it.
                    int i = rowInx+1;
                    for (; i < m_filterTermList.Count; i++)
                    {
                        if (m_filterTermList[i].startTerm == true)
                        {
                            break;
                        }
                    }

                    // The start row is removed last, after its AND rows are gone, so
                    // DeleteFilterRow promotes nothing.
                    do
                    {
                        i--;
                        DeleteFilterRow(i);
                    }
                    while (i != rowInx);
                }
                else if (selection == "< Delete AND Term >")
                {
                    DeleteFilterRow(rowInx);
                }
            }

            /// <summary>
            /// Runs the insert commands without the combo; it requires a current cell and notifies
            /// afterwards.
            /// </summary>
            public void InsertTermFromCurrentRow(bool insertOR)
            {
                String selection = insertOR ? "< Insert OR Term >" : "< Insert AND Term >";
                ProcessSelection(CurrentCell.RowIndex, 0, selection);
                if (NotifyEvent != null)
                {
                    NotifyEvent();
                }
            }

            /// <summary>
            /// Fires for user picks and for programmatic ones; the flag screens out the
            /// programmatic ones.
            /// </summary>
            void SelectedIndexChanged(object sender, EventArgs e)
            {
                if (m_settingFilterIndex)
                    return;

                int rowInx = CurrentCell.RowIndex;
                int colInx = CurrentCell.ColumnIndex;
                String selection = ((ComboBox)sender).SelectedItem.ToString();

                // The command text is captured before column 0's combo is reset to item 0, so the
                // cell goes back to showing its label while the command still runs.
                if (colInx == 0)
                {
                    ComboBox cb = sender as ComboBox;
                    if (cb != null)
                    {
                        m_settingFilterIndex = true;
                        cb.SelectedIndex = 0;
                        m_settingFilterIndex = false;
                        ProcessSelection(rowInx, colInx, selection);
                    }
                }

                // Notifies for every column, including picks in Field, Comp and Value.
                if (NotifyEvent != null)
                {
                    NotifyEvent();
                }
            }

            /// <summary>
            /// Removes one row while keeping at least one row and keeping each group headed by a
            /// start row.
            /// </summary>
            void DeleteFilterRow(int rowInx)
            {
                bool nextRowIsFirstInAGroup = false;

                // Out-of-range indices are ignored.
                if (rowInx >= Rows.Count)
                {
                    return;
                }

                //if this is the only row left, just delete the contents
                //since we cant have an empty filter.
                if ((rowInx == 0) && (Rows.Count == 1))
                {
                    // The last row is blanked rather than removed; the redraw below then finds an
                    // empty field, which UpdateFilterTermList does not treat as an error.
                    m_filterTermList[rowInx].field = "";
                    m_filterTermList[rowInx].comp = "";
                    m_filterTermList[rowInx].value = "";
                }
                else
                {
                    // When a start row followed by an AND row is removed, that AND row moves to
                    // rowInx and is made the new start, so the group survives. Example: [T, F],
                    // deleting row 0, leaves one row promoted to T and redrawn as IF.
                    if ((m_filterTermList.Count > (rowInx + 1)) && (m_filterTermList[rowInx].startTerm == true) && (m_filterTermList[rowInx + 1].startTerm == false))
                    {
                        nextRowIsFirstInAGroup = true;
                    }

                    //this is not the only row left. Go ahead with deleting.
                    Rows.RemoveAt(rowInx);
                    // Reads the remaining rows back so list indices match the rows before the
                    // promotion is applied.
                    UpdateFilterTermList(false);

                    if (nextRowIsFirstInAGroup == true)
                    {
                        m_filterTermList[rowInx].startTerm = true;
                    }
                }

                // Redraws every row from the list, which refreshes Tags and Op labels after rows
                // shift or are promoted.
                UpdateFilterTermList(true);

                // If the last row was deleted, focus moves up to the new last row's Value cell;
                // otherwise it stays at the same index, which now holds the following row.
                if (rowInx == Rows.Count)
                {
                    CurrentCell = this[3, rowInx - 1];
                }
                else
                {
                    CurrentCell = this[3, rowInx];
                }

                ClearSelection();
            }

            /// <summary>
            /// Returns null when rowInx is past the end; rowInx equal to Rows.Count appends a row.
            /// </summary>
            DataGridViewRow InsertFilterRow(int rowInx, bool startTerm)
            {
                String opVal;

                if (rowInx > Rows.Count)
                {
                    return null;
                }

                Rows.Insert(rowInx, 1);
                DataGridViewRow row = Rows[rowInx];
                // The Tag carries startTerm, and grid-to-list syncs read it back from here.
                row.Tag = startTerm;
                DataGridViewComboBoxCell cell = (DataGridViewComboBoxCell)row.Cells[0];

                // Row 0 is labelled IF whatever startTerm says; other rows get OR for a group
                // start and the indented AND otherwise.
                if (rowInx == 0)
                {
                    opVal = "IF";
                }
                else
                {
                    if (startTerm == true)
                    {
                        opVal = "OR";
                    }
                    else
                    {
                        opVal = "  AND";
                    }
                }

                cell.Value = opVal;

                cell.DropDownWidth = 180;

                // Reading the list back and then redrawing relabels rows shifted by the insertion;
                // for example, inserting at 0 turns the old IF row into OR. During a redraw
                // already in progress, both calls return at once through the guard.
                UpdateFilterTermList(false);
                UpdateFilterTermList(true);
                CurrentCell = this[3, rowInx];
                ClearSelection();
                return row;
            }

            /// <summary>
            /// With toGrid true, clears all rows and re-inserts one per term; otherwise replaces
            /// the list's contents with terms read from the rows.
            /// </summary>
            int UpdateFilterTermList(bool toGrid)
            {
                if (m_updatingFilterTermList)
                {
                    return 0;
                }
                m_updatingFilterTermList = true;
                if (toGrid == true)
                {
                    Rows.Clear();
                    DataGridViewComboBoxCell cell;
                    for (int i = 0; i < m_filterTermList.Count; i++)
                    {
                        FilterTerm term = m_filterTermList[i];
                        // Nested UpdateFilterTermList calls inside InsertFilterRow return 0 here
                        // because of the guard.
                        DataGridViewRow row = InsertFilterRow(i, term.startTerm);
                        cell = (DataGridViewComboBoxCell)row.Cells[1];
                        
                        // A null field leaves the Field, Comp and Value cells of that row unset.
                        if (term.field != null)
                        {
                            String val = null;
                            // Fields match case-insensitively and the cell takes the item's own
                            // spelling: a term field "price" becomes the item "Price" if that item
                            // is listed.
                            String fieldUpper = term.field.ToUpper();
                            foreach (string item in cell.Items)
                            {
                                if (item.ToUpper() == fieldUpper)
                                {
                                    val = item;
                                    break;
                                }
                            }
                            // A blank field (a term just inserted) matches no item but is no
                            // error; returning here would drop every row after it.
                            if (val == null && term.field != "")
                            {
                                // The guard is cleared before the early return, so later syncs
                                // still run.
                                m_updatingFilterTermList = false;
                                return ERR.RErr(-108, "Unknown (uppercased) string value for field: " + term.field);
                            }
                            cell.Value = val;
                            cell = (DataGridViewComboBoxCell)row.Cells[2];

                            cell.Value = term.comp;

                            cell = (DataGridViewComboBoxCell)row.Cells[3];
                            // The value is added to this cell's items first so the combo cell
                            // accepts it.
                            if (!cell.Items.Contains(term.value))
                            {
                                cell.Items.Add(term.value);
                            }
                            
                            cell.Value = term.value;
                        }
                    }
                }
                else
                {
                    // Clears in place, which also empties a list the caller passed to
                    // SetFilterTermList.
                    m_filterTermList.Clear();
                    for (int i = 0; i < Rows.Count; i++)
                    {
                        DataGridViewRow row = Rows[i];
                        // Only startTerm, field, comp and value are read, so rowInx stays 0 and
                        // fieldType stays Int64; empty cells become "", "==" and "".
                        FilterTerm term = new FilterTerm();
                        term.startTerm = (bool)row.Tag;
                        term.field = (string)row.Cells[1].Value;
                        if (term.field == null)
                            term.field = "";
                        term.comp = (string)row.Cells[2].Value;
                        if (term.comp == null)
                            term.comp = "==";
                        term.value = (string)row.Cells[3].Value;
                        if (term.value == null)
                            term.value = "";
                        m_filterTermList.Add(term);
                    }
                }
                m_updatingFilterTermList = false;
                return 0;
            }

            /// <summary>
            /// A click on a cell other than the last one clicked starts editing and sends F4, which
            /// opens a combo cell's drop-down; a repeat click on the same cell is left to the
            /// grid's default handling.
            /// </summary>
            void FilterGrid_CellClick(object sender, DataGridViewCellEventArgs e)
            {
                //one click clicks on the cell.
                //the second click brings up the text editor (if text), or the drop down (if combo) in the cell.
                if ((e.ColumnIndex == m_prevCellColIndex) && (e.RowIndex == m_prevCellRowIndex))
                {
                    return;
                }

                m_prevCellColIndex = e.ColumnIndex;
                m_prevCellRowIndex = e.RowIndex;

                if (IsCurrentCellInEditMode == false)
                {
                    BeginEdit(true);
                    SendKeys.Send("{F4}");
                }
            }

            /// <summary>
            /// Commits a pending edit before notifying, so the callback sees the new cell value,
            /// for example through GetFilterTermList.
            /// </summary>
            void FilterGrid_CellLeave(object sender, DataGridViewCellEventArgs e)
            {
                if (IsCurrentCellDirty == true)
                {
                    CommitEdit(DataGridViewDataErrorContexts.Commit);
                }

                if (NotifyEvent != null)
                {
                    NotifyEvent();
                }
            }
        }
}
