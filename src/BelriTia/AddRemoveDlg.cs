/*
 * The caller builds the dialog from a title, the current subset and the full superset, shows it
 * modally, then reads m_cancel and m_includeList. Each change goes into m_includeList first, and
 * FillLists then rebuilds both list boxes from it and the superset copy, so the boxes hold no
 * state of their own. Double-clicking an item does the same as the Add or Remove button.
 */
using System;
using System.Collections.Generic;
using System.Drawing;
using System.Windows.Forms;

namespace BelriTia
{
    /// <summary>
    /// Chooses which items of a superset to include: the included list starts as the subset (in
    /// its order), Add moves the selected available items to its end and Remove takes the
    /// selected ones out. On OK m_includeList holds the included items in order and m_cancel is
    /// false; Cancel or closing the window leaves m_cancel true.
    /// </summary>
    public class AddRemoveDlg : Form
    {
        /// <summary>
        /// Starts true so that any way of closing other than OK counts as cancelled.
        /// </summary>
        public bool m_cancel = true;
        public List<string> m_includeList;
        private List<string> m_superset;

        private System.ComponentModel.IContainer components = null;
        private Label AvailableLabel;
        private Label IncludedLabel;
        private ListBox AvailableListBox;
        private ListBox IncludedListBox;
        private Button AddButton;
        private Button RemoveButton;
        private Button OKButton;
        private Button CnclButton;

        public AddRemoveDlg(string title, List<string> subset, List<string> superset)
        {
            InitializeComponent();
            StartPosition = FormStartPosition.CenterParent;
            Text = title;
            m_superset = new List<string>(superset);
            m_includeList = new List<string>();
            foreach (string s in subset)
            {
                // Subset entries missing from the superset are dropped and repeats are kept once:
                // subset {B, X, B} with superset {A, B} gives the included list {B}.
                if (m_superset.Contains(s) && !m_includeList.Contains(s))
                    m_includeList.Add(s);
            }
            FillLists();
            ColorMgr.UpdateColors(this);
        }

        /// <summary>
        /// Available items are shown in superset order.
        /// </summary>
        private void FillLists()
        {
            AvailableListBox.BeginUpdate();
            IncludedListBox.BeginUpdate();
            AvailableListBox.Items.Clear();
            IncludedListBox.Items.Clear();
            foreach (string s in m_superset)
            {
                // The available list is recomputed as the superset minus the included items, so no
                // separate available list has to be kept in step.
                if (!m_includeList.Contains(s))
                    AvailableListBox.Items.Add(s);
            }
            foreach (string s in m_includeList)
                IncludedListBox.Items.Add(s);
            AvailableListBox.EndUpdate();
            IncludedListBox.EndUpdate();
        }

        private void AddButton_Click(object sender, EventArgs e)
        {
            // Selected items are appended in list-box order, after whatever was already included.
            foreach (object item in AvailableListBox.SelectedItems)
                m_includeList.Add((string)item);
            FillLists();
        }

        private void RemoveButton_Click(object sender, EventArgs e)
        {
            foreach (object item in IncludedListBox.SelectedItems)
                m_includeList.Remove((string)item);
            // Rebuilding the boxes clears their selections.
            FillLists();
        }

        private void OKButton_Click(object sender, EventArgs e)
        {
            // Only OK marks the result as accepted. m_includeList changes as the user works, so
            // callers must check m_cancel before using it.
            m_cancel = false;
            Close();
        }

        private void CancelButton_Click(object sender, EventArgs e)
        {
            Close();
        }

        /// <summary> 
        /// Clean up any resources being used.
        /// </summary>
        /// <param name="disposing">true if managed resources should be disposed; otherwise, false.</param>
        protected override void Dispose(bool disposing)
        {
            if (disposing && (components != null))
            {
                components.Dispose();
            }
            base.Dispose(disposing);
        }

        private void InitializeComponent()
        {
            AvailableLabel = new Label();
            IncludedLabel = new Label();
            AvailableListBox = new ListBox();
            IncludedListBox = new ListBox();
            AddButton = new Button();
            RemoveButton = new Button();
            OKButton = new Button();
            CnclButton = new Button();
            SuspendLayout();
            // 
            // AvailableLabel
            // 
            AvailableLabel.AutoSize = true;
            AvailableLabel.Location = new Point(12, 10);
            AvailableLabel.Name = "AvailableLabel";
            AvailableLabel.Text = "Available:";
            // 
            // IncludedLabel
            // 
            IncludedLabel.AutoSize = true;
            IncludedLabel.Location = new Point(306, 10);
            IncludedLabel.Name = "IncludedLabel";
            IncludedLabel.Text = "Included:";
            // 
            // AvailableListBox
            // 
            AvailableListBox.IntegralHeight = false;
            AvailableListBox.Location = new Point(12, 32);
            AvailableListBox.Name = "AvailableListBox";
            AvailableListBox.SelectionMode = SelectionMode.MultiExtended;
            AvailableListBox.Size = new Size(190, 300);
            AvailableListBox.TabIndex = 0;
            AvailableListBox.DoubleClick += new EventHandler(AddButton_Click);
            // 
            // IncludedListBox
            // 
            IncludedListBox.IntegralHeight = false;
            IncludedListBox.Location = new Point(306, 32);
            IncludedListBox.Name = "IncludedListBox";
            IncludedListBox.SelectionMode = SelectionMode.MultiExtended;
            IncludedListBox.Size = new Size(190, 300);
            IncludedListBox.TabIndex = 3;
            IncludedListBox.DoubleClick += new EventHandler(RemoveButton_Click);
            // 
            // AddButton
            // 
            AddButton.Location = new Point(214, 130);
            AddButton.Name = "AddButton";
            AddButton.Size = new Size(80, 30);
            AddButton.TabIndex = 1;
            AddButton.Text = "Add >";
            AddButton.Click += new EventHandler(AddButton_Click);
            // 
            // RemoveButton
            // 
            RemoveButton.Location = new Point(214, 170);
            RemoveButton.Name = "RemoveButton";
            RemoveButton.Size = new Size(80, 30);
            RemoveButton.TabIndex = 2;
            RemoveButton.Text = "< Remove";
            RemoveButton.Click += new EventHandler(RemoveButton_Click);
            // 
            // OKButton
            // 
            OKButton.Location = new Point(334, 344);
            OKButton.Name = "OKButton";
            OKButton.Size = new Size(76, 30);
            OKButton.TabIndex = 4;
            OKButton.Text = "OK";
            OKButton.Click += new EventHandler(OKButton_Click);
            // 
            // CnclButton
            // 
            CnclButton.Location = new Point(420, 344);
            CnclButton.Name = "CnclButton";
            CnclButton.Size = new Size(76, 30);
            CnclButton.TabIndex = 5;
            CnclButton.Text = "Cancel";
            CnclButton.Click += new EventHandler(CancelButton_Click);
            // 
            // AddRemoveDlg
            // 
            AcceptButton = OKButton;
            AutoScaleMode = AutoScaleMode.None;
            CancelButton = CnclButton;
            ClientSize = new Size(510, 388);
            Controls.Add(AvailableLabel);
            Controls.Add(IncludedLabel);
            Controls.Add(AvailableListBox);
            Controls.Add(IncludedListBox);
            Controls.Add(AddButton);
            Controls.Add(RemoveButton);
            Controls.Add(OKButton);
            Controls.Add(CnclButton);
            Font = new Font("Microsoft Sans Serif", 13F, FontStyle.Regular, GraphicsUnit.Pixel, 0);
            FormBorderStyle = FormBorderStyle.FixedDialog;
            MaximizeBox = false;
            MinimizeBox = false;
            Name = "AddRemoveDlg";
            ShowIcon = false;
            ShowInTaskbar = false;
            ResumeLayout(false);
            PerformLayout();
        }
    }
}
