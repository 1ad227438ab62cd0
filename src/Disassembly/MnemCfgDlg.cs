/*
 * Lets the user pick which fields of each packet type appear in its mnemonic, plus a shared set
 * that applies to all types under the "All RecTypes" entry. The checks live in the mnemFields
 * lists of the descriptors held by DPhyMgr, and the dialog edits those lists in place. The
 * constructor snapshots the descriptor list, and Cancel restores that snapshot. The list box shows
 * whichever type is selected in the combo. Before the list is refilled, UpdatePktMnemFields writes
 * the checks back to the type that was shown, and OK does the same before closing.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Drawing;
using System.Windows.Forms;
using BelriTia;

namespace Disassembly
{
    /// <summary>
    /// Summary description for MnemCfgDlg.
    /// </summary>
    public class MnemCfgDlg : System.Windows.Forms.Form
    {        
        private System.ComponentModel.IContainer components;
        private System.Windows.Forms.Label label1;
        private System.Windows.Forms.Button OKButton;
        private CustomControls.DisableListBox columnListBox;
        private System.Windows.Forms.ComboBox pktTypeCombo;
        private System.Windows.Forms.Label label2;
        private System.Windows.Forms.Button ClearAllButton;
        private System.Windows.Forms.Button SetAllButton;
        private DPhyMgr m_dphyMgr;
        private List<string> m_selected = new List<string>();
        /// <summary>
        /// Names the type whose fields the list box is showing. UpdatePktMnemFields saves the
        /// checks to this type, not to the combo's current selection.
        /// </summary>
        private string m_curPktType = "";
        private System.Windows.Forms.Button CnclButton;
        private System.Windows.Forms.Button ResetAllButton;

        public MnemCfgDlg(DPhyMgr dphyMgr)
        {
            InitializeComponent();
            this.StartPosition = FormStartPosition.CenterParent;
            m_dphyMgr = dphyMgr;
            ColorMgr.UpdateColors(this);

            columnListBox.CheckOnClick = true;
            columnListBox.MultiColumn = true;
            m_selected.Clear();
            
            FillComboBox();
            FillListBox(false, false);

            // The snapshot is taken after the initial fill, so any later edit to mnemFields,
            // including Reset All, can be undone by RestorePktDescList on Cancel.
            m_dphyMgr.SavePktDescList();
        }

        private void FillComboBox()
        {
            List<PktDesc> pktList = m_dphyMgr.GetPktList(-1, -1);
             
            pktTypeCombo.Sorted = false;
            pktTypeCombo.Items.Clear();
            // This entry is always at index 0, and FillListBox and UpdatePktMnemFields compare
            // against this exact string to pick m_allPktDesc.
            pktTypeCombo.Items.Add("All RecTypes");
            foreach (PktDesc pktDesc in pktList)
                pktTypeCombo.Items.Add(pktDesc.name);

            m_curPktType = "";

            if (pktTypeCombo.Items.Count > 0)
            {
                // Changing the index from -1 to 0 raises SelectedIndexChanged, because the handler
                // is already wired by InitializeComponent.
                pktTypeCombo.SelectedIndex = 0;
                m_curPktType = (string)pktTypeCombo.SelectedItem;
            }
        }
        	
        private void FillListBox(bool clearAll, bool setAll)
        {
            bool isAll = false;
            string fld;
            PktDesc pktDesc = null;

            columnListBox.ClearItems();
                        
            string pktType = (string)pktTypeCombo.SelectedItem;
            
            // isAll is false for the shared entry and true for a specific type. When true, fields
            // already chosen in the shared set are forced on.
            if (pktType == "All RecTypes")
            {
                pktDesc = m_dphyMgr.m_allPktDesc;
                isAll = false;
            }
            else
            {
                pktDesc = m_dphyMgr.FindPktDesc(pktType);
                isAll = true;
            }
           
            if (pktDesc != null)
            {
                for (int y = 0; y < pktDesc.fields.Count; y++)
                {
                    fld = pktDesc.fields[y];
                    if (fld == "Mnem") continue;

                    // Suppose the fields are Mnem, Addr and Len, the shared set holds Addr, and a
                    // specific type is selected. Mnem is skipped, Addr is added with a false flag,
                    // and Len is added with true.
                    if ((isAll && m_dphyMgr.m_allPktDesc.mnemFields.Contains(fld)) == false)
                    {
                        columnListBox.AddItem(fld, true);
                    }
                    else
                    {
                        columnListBox.AddItem(fld, false);
                    }
                }

                for (int y = 0; y < columnListBox.Items.Count; y++)
                {
                    fld = (string)columnListBox.Items[y];
                    // Shared fields stay checked even when clearAll is set, so Clear All only
                    // clears the type's own choices.
                    if (isAll && m_dphyMgr.m_allPktDesc.mnemFields.Contains(fld))
                    {
                        columnListBox.SetItemChecked(y, true);                        
                    }
                    else if ((setAll) || (!clearAll && pktDesc.mnemFields.Contains(fld)))
                    {
                        columnListBox.SetItemChecked(y, true);  
                    }
                }
            }
        }

        private void ResetAllFields()
        {
            List<PktDesc> pktDescList = m_dphyMgr.GetPktList(-1, -1);
            // Clears the stored lists immediately, with no list-box step in between, so only
            // Cancel's restore can bring them back.
            m_dphyMgr.m_allPktDesc.mnemFields.Clear();
            
            foreach (PktDesc pktDesc in pktDescList)
            {
                pktDesc.mnemFields.Clear();
            }
        }

        private void UpdatePktMnemFields()
        {
            PktDesc pktDesc = null;

            if (m_curPktType == "All RecTypes")
            {
                pktDesc = m_dphyMgr.m_allPktDesc;
            }
            else
            {
                pktDesc = m_dphyMgr.FindPktDesc(m_curPktType);
            }

            // Get the list of fields
            if (pktDesc != null)
            {   
                pktDesc.mnemFields.Clear();

                for (int y = 0; y < columnListBox.Items.Count; y++)
                {
                    // Disabled items are the shared fields forced on for a specific type, so they
                    // are not copied into that type's own list.
                    if (columnListBox.GetItemEnable(y) == true && columnListBox.GetItemChecked(y) == true)
                    {
                        pktDesc.mnemFields.Add((string)columnListBox.Items[y]);
                    }
                }
            }

            if (pktTypeCombo.Items.Count > 0)
            {
                m_curPktType = (string)pktTypeCombo.SelectedItem;
            }			
        }

        private void CancelButton_Click(object sender, System.EventArgs e)
        {
            // Rolls back every in-place edit made since the constructor's snapshot, including
            // edits saved on type switches.
            m_dphyMgr.RestorePktDescList() ;
            this.Close();
        }

        private void OKButton_Click(object sender, System.EventArgs e)
        {
            UpdatePktMnemFields();
            this.Close();
        }

       private void pktTypeCombo_SelectedIndexChanged(object sender, System.EventArgs e)
        {
            // The save has to run before the refill, because FillListBox clears the items that
            // hold the previous type's checks.
            UpdatePktMnemFields();
            FillListBox(false, false);
        }

        private void clearButton_Click(object sender, System.EventArgs e)
        {
            // Changes only the check marks. The stored lists change when UpdatePktMnemFields runs
            // on OK or on a type switch.
            FillListBox(true, false);
        }

        private void SetAllButton_Click(object sender, System.EventArgs e)
        {
            FillListBox(false, true);
        }

        private void ResetAllButton_Click(object sender, System.EventArgs e)
        {
            // If the user answers No, the dialog returns before anything is cleared.
            if (MsgBox.YesNo("Please confirm resetting fields of all packet types...", "Confirm?", MsgBox.btn.btnNO) == false)
            {
                return;
            }

            ResetAllFields();
            FillListBox(false, false);
        }

        /// <summary>
        /// Clean up any resources being used.
        /// </summary>
        protected override void Dispose(bool disposing)
        {
            if (disposing)
            {
                if (components != null) 
                {
                    components.Dispose();
                }
            }
            base.Dispose(disposing);
        }
       
        #region Windows Form Designer generated code
        /// <summary>
        /// Required method for Designer support - do not modify
        /// the contents of this method with the code editor.
        /// </summary>
        private void InitializeComponent()
        {
            this.label1 = new System.Windows.Forms.Label();
            this.OKButton = new System.Windows.Forms.Button();
            this.columnListBox = new CustomControls.DisableListBox();
            this.pktTypeCombo = new System.Windows.Forms.ComboBox();
            this.label2 = new System.Windows.Forms.Label();
            this.ClearAllButton = new System.Windows.Forms.Button();
            this.SetAllButton = new System.Windows.Forms.Button();
            this.CnclButton = new System.Windows.Forms.Button();
            this.ResetAllButton = new System.Windows.Forms.Button();
            this.SuspendLayout();
            // 
            // label1
            // 
            this.label1.AutoSize = true;
            this.label1.Font = new System.Drawing.Font("Microsoft Sans Serif", 12F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Pixel, ((byte)(0)));
            this.label1.Location = new System.Drawing.Point(12, 30);
            this.label1.Name = "label1";
            this.label1.Size = new System.Drawing.Size(205, 15);
            this.label1.TabIndex = 3;
            this.label1.Text = "Check fields to display in mnemonic:";
            // 
            // OKButton
            // 
            this.OKButton.Location = new System.Drawing.Point(530, 239);
            this.OKButton.Name = "OKButton";
            this.OKButton.Size = new System.Drawing.Size(76, 43);
            this.OKButton.TabIndex = 0;
            this.OKButton.Text = "OK";
            this.OKButton.UseVisualStyleBackColor = true;
            this.OKButton.Click += new System.EventHandler(this.OKButton_Click);
            // 
            // columnListBox
            // 
            this.columnListBox.FormattingEnabled = true;
            this.columnListBox.ItemHighlightBgColor = System.Drawing.SystemColors.Highlight;
            this.columnListBox.Location = new System.Drawing.Point(12, 55);
            this.columnListBox.Name = "columnListBox";
            this.columnListBox.Size = new System.Drawing.Size(505, 260);
            this.columnListBox.TabIndex = 4;
            // 
            // pktTypeCombo
            // 
            this.pktTypeCombo.DropDownHeight = 300;
            this.pktTypeCombo.FormattingEnabled = true;
            this.pktTypeCombo.IntegralHeight = false;
            this.pktTypeCombo.Location = new System.Drawing.Point(311, 26);
            this.pktTypeCombo.Name = "pktTypeCombo";
            this.pktTypeCombo.Size = new System.Drawing.Size(210, 23);
            this.pktTypeCombo.TabIndex = 5;
            this.pktTypeCombo.SelectedIndexChanged += new System.EventHandler(this.pktTypeCombo_SelectedIndexChanged);
            // 
            // label2
            // 
            this.label2.AutoSize = true;
            this.label2.Location = new System.Drawing.Point(235, 29);
            this.label2.Name = "label2";
            this.label2.Size = new System.Drawing.Size(75, 15);
            this.label2.TabIndex = 6;
            this.label2.Text = "Mnem Type:";
            // 
            // ClearAllButton
            // 
            this.ClearAllButton.Location = new System.Drawing.Point(530, 107);
            this.ClearAllButton.Name = "ClearAllButton";
            this.ClearAllButton.Size = new System.Drawing.Size(76, 43);
            this.ClearAllButton.TabIndex = 9;
            this.ClearAllButton.Text = "Clear All Fields";
            this.ClearAllButton.UseVisualStyleBackColor = true;
            this.ClearAllButton.Click += new System.EventHandler(this.clearButton_Click);
            // 
            // SetAllButton
            // 
            this.SetAllButton.Location = new System.Drawing.Point(530, 156);
            this.SetAllButton.Name = "SetAllButton";
            this.SetAllButton.Size = new System.Drawing.Size(76, 43);
            this.SetAllButton.TabIndex = 10;
            this.SetAllButton.Text = "Set All Fields";
            this.SetAllButton.UseVisualStyleBackColor = true;
            this.SetAllButton.Click += new System.EventHandler(this.SetAllButton_Click);
            // 
            // CnclButton
            // 
            this.CnclButton.AllowDrop = true;
            this.CnclButton.DialogResult = System.Windows.Forms.DialogResult.Cancel;
            this.CnclButton.Location = new System.Drawing.Point(530, 289);
            this.CnclButton.Name = "CnclButton";
            this.CnclButton.Size = new System.Drawing.Size(76, 43);
            this.CnclButton.TabIndex = 11;
            this.CnclButton.Text = "Cancel";
            this.CnclButton.UseVisualStyleBackColor = true;
            this.CnclButton.Click += new System.EventHandler(this.CancelButton_Click);
            // 
            // ResetAllButton
            // 
            this.ResetAllButton.Location = new System.Drawing.Point(530, 27);
            this.ResetAllButton.Name = "ResetAllButton";
            this.ResetAllButton.Size = new System.Drawing.Size(76, 43);
            this.ResetAllButton.TabIndex = 12;
            this.ResetAllButton.Text = "Reset All Recs";
            this.ResetAllButton.UseVisualStyleBackColor = true;
            this.ResetAllButton.Click += new System.EventHandler(this.ResetAllButton_Click);
            // 
            // MnemCfgDlg
            // 
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.None;
            this.BackColor = System.Drawing.SystemColors.Control;
            this.CancelButton = this.CnclButton;
            this.ClientSize = new System.Drawing.Size(628, 352);
            this.ControlBox = false;
            this.Controls.Add(this.ResetAllButton);
            this.Controls.Add(this.CnclButton);
            this.Controls.Add(this.SetAllButton);
            this.Controls.Add(this.ClearAllButton);
            this.Controls.Add(this.label2);
            this.Controls.Add(this.pktTypeCombo);
            this.Controls.Add(this.columnListBox);
            this.Controls.Add(this.label1);
            this.Controls.Add(this.OKButton);
            this.Font = new System.Drawing.Font("Microsoft Sans Serif", 12F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Pixel, ((byte)(0)));
            this.MinimizeBox = false;
            this.Name = "MnemCfgDlg";
            this.ShowIcon = false;
            this.ShowInTaskbar = false;
            this.SizeGripStyle = System.Windows.Forms.SizeGripStyle.Hide;
            this.Text = "Mnem Config";
            this.ResumeLayout(false);
            this.PerformLayout();

        }
        #endregion

    }
}
