namespace PelroLia.Discovery
{
    partial class DiscoveryInterfaceView
    {
        /// <summary>
        /// Required designer variable.
        /// </summary>
        private System.ComponentModel.IContainer components = null;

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

        #region Component Designer generated code

        /// <summary> 
        /// Required method for Designer support - do not modify 
        /// the contents of this method with the code editor.
        /// </summary>
        private void InitializeComponent()
        {
            System.Windows.Forms.DataGridViewCellStyle dataGridViewCellStyle1 = new System.Windows.Forms.DataGridViewCellStyle();
            this.descriptionsDataGrid = new System.Windows.Forms.DataGridView();
            ((System.ComponentModel.ISupportInitialize)(this.descriptionsDataGrid)).BeginInit();
            this.SuspendLayout();
            // 
            // descriptionsDataGrid
            // 
            this.descriptionsDataGrid.AllowUserToAddRows = false;
            this.descriptionsDataGrid.AllowUserToDeleteRows = false;
            this.descriptionsDataGrid.AllowUserToResizeColumns = false;
            this.descriptionsDataGrid.AllowUserToResizeRows = false;
            this.descriptionsDataGrid.BackgroundColor = System.Drawing.SystemColors.ButtonFace;
            this.descriptionsDataGrid.BorderStyle = System.Windows.Forms.BorderStyle.None;
            this.descriptionsDataGrid.CausesValidation = false;
            this.descriptionsDataGrid.CellBorderStyle = System.Windows.Forms.DataGridViewCellBorderStyle.None;
            this.descriptionsDataGrid.ColumnHeadersHeightSizeMode = System.Windows.Forms.DataGridViewColumnHeadersHeightSizeMode.DisableResizing;
            this.descriptionsDataGrid.ColumnHeadersVisible = false;
            dataGridViewCellStyle1.Alignment = System.Windows.Forms.DataGridViewContentAlignment.MiddleLeft;
            dataGridViewCellStyle1.BackColor = System.Drawing.SystemColors.ButtonFace;
            dataGridViewCellStyle1.Font = new System.Drawing.Font("Microsoft Sans Serif", 8.25F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((byte)(204)));
            dataGridViewCellStyle1.ForeColor = System.Drawing.SystemColors.ControlText;
            dataGridViewCellStyle1.SelectionBackColor = System.Drawing.SystemColors.ButtonFace;
            dataGridViewCellStyle1.SelectionForeColor = System.Drawing.SystemColors.ControlText;
            dataGridViewCellStyle1.WrapMode = System.Windows.Forms.DataGridViewTriState.False;
            this.descriptionsDataGrid.DefaultCellStyle = dataGridViewCellStyle1;
            this.descriptionsDataGrid.Dock = System.Windows.Forms.DockStyle.Fill;
            this.descriptionsDataGrid.EditMode = System.Windows.Forms.DataGridViewEditMode.EditProgrammatically;
            this.descriptionsDataGrid.Location = new System.Drawing.Point(0, 0);
            this.descriptionsDataGrid.Margin = new System.Windows.Forms.Padding(6, 3, 3, 3);
            this.descriptionsDataGrid.Name = "descriptionsDataGrid";
            this.descriptionsDataGrid.ReadOnly = true;
            this.descriptionsDataGrid.RowHeadersBorderStyle = System.Windows.Forms.DataGridViewHeaderBorderStyle.None;
            this.descriptionsDataGrid.RowHeadersVisible = false;
            this.descriptionsDataGrid.SelectionMode = System.Windows.Forms.DataGridViewSelectionMode.FullRowSelect;
            this.descriptionsDataGrid.Size = new System.Drawing.Size(338, 295);
            this.descriptionsDataGrid.TabIndex = 0;
            // 
            // DiscoveryInterfaceView
            // 
            this.AutoScaleDimensions = new System.Drawing.SizeF(6F, 13F);
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
            this.Controls.Add(this.descriptionsDataGrid);
            this.Name = "DiscoveryInterfaceView";
            this.Size = new System.Drawing.Size(338, 295);
            ((System.ComponentModel.ISupportInitialize)(this.descriptionsDataGrid)).EndInit();
            this.ResumeLayout(false);

        }

        #endregion

        private System.Windows.Forms.DataGridView descriptionsDataGrid;
    }
}
