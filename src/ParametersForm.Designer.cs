namespace PelroLia
{
    partial class ParametersForm
    {
        /// <summary>
        ///  Required designer variable.
        /// </summary>
        private System.ComponentModel.IContainer components = null;

        /// <summary>
        ///  Clean up any resources being used.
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

        #region Windows Form Designer generated code

        /// <summary>
        ///  Required method for Designer support - do not modify
        ///  the contents of this method with the code editor.
        /// </summary>
        private void InitializeComponent()
        {
            this.mainParametersPanel = new System.Windows.Forms.TableLayoutPanel();
            this.restartRuLabel = new System.Windows.Forms.Label();
            this.disableActivationWarnings = new System.Windows.Forms.CheckBox();
            this.restartEnLabel = new System.Windows.Forms.Label();
            this.linkMhx = new System.Windows.Forms.CheckBox();
            this.language = new System.Windows.Forms.ComboBox();
            this.languageLabel = new System.Windows.Forms.Label();
            this.savePasswords = new System.Windows.Forms.CheckBox();
            this.skipVerify = new System.Windows.Forms.CheckBox();
            this.displayEnmi4meCheckBox = new System.Windows.Forms.CheckBox();
            this.updateFirmwareProperitesPanel = new System.Windows.Forms.TableLayoutPanel();
            this.firmwaresServerComboBox = new System.Windows.Forms.ComboBox();
            this.downloadFirmwareBeforeAuto = new System.Windows.Forms.CheckBox();
            this.downloadToLabel = new System.Windows.Forms.Label();
            this.firmwaresDirectory = new System.Windows.Forms.TextBox();
            this.dataGrid = new System.Windows.Forms.DataGridView();
            this.autoColumn = new System.Windows.Forms.DataGridViewCheckBoxColumn();
            this.enableCheckFirmwareWarningColumn = new System.Windows.Forms.DataGridViewCheckBoxColumn();
            this.deviceColumn = new System.Windows.Forms.DataGridViewTextBoxColumn();
            this.linkColumn = new System.Windows.Forms.DataGridViewTextBoxColumn();
            this.updateFirmwarePropertiesLabel = new System.Windows.Forms.Label();
            this.downloadAlways = new System.Windows.Forms.CheckBox();
            this.firmwaresServerLabel = new System.Windows.Forms.Label();
            this.checkFirmwareBeforeAuto = new System.Windows.Forms.CheckBox();
            this.changeDirectoryButton = new SolvoZa.Forms.FlatButton();
            this.okCancelPanel = new System.Windows.Forms.TableLayoutPanel();
            this.cancelButton = new System.Windows.Forms.Button();
            this.okButton = new System.Windows.Forms.Button();
            this.mainPanel = new System.Windows.Forms.TableLayoutPanel();
            this.mainParametersPanel.SuspendLayout();
            this.updateFirmwareProperitesPanel.SuspendLayout();
            ((System.ComponentModel.ISupportInitialize)(this.dataGrid)).BeginInit();
            this.okCancelPanel.SuspendLayout();
            this.mainPanel.SuspendLayout();
            this.SuspendLayout();
            // 
            // mainParametersPanel
            // 
            this.mainParametersPanel.AutoSize = true;
            this.mainParametersPanel.AutoSizeMode = System.Windows.Forms.AutoSizeMode.GrowAndShrink;
            this.mainParametersPanel.ColumnCount = 3;
            this.mainParametersPanel.ColumnStyles.Add(new System.Windows.Forms.ColumnStyle(System.Windows.Forms.SizeType.Absolute, 10F));
            this.mainParametersPanel.ColumnStyles.Add(new System.Windows.Forms.ColumnStyle(System.Windows.Forms.SizeType.Absolute, 117F));
            this.mainParametersPanel.ColumnStyles.Add(new System.Windows.Forms.ColumnStyle(System.Windows.Forms.SizeType.Percent, 100F));
            this.mainParametersPanel.Controls.Add(this.restartRuLabel, 1, 2);
            this.mainParametersPanel.Controls.Add(this.disableActivationWarnings, 1, 4);
            this.mainParametersPanel.Controls.Add(this.restartEnLabel, 1, 1);
            this.mainParametersPanel.Controls.Add(this.linkMhx, 1, 5);
            this.mainParametersPanel.Controls.Add(this.language, 2, 0);
            this.mainParametersPanel.Controls.Add(this.languageLabel, 1, 0);
            this.mainParametersPanel.Controls.Add(this.savePasswords, 1, 6);
            this.mainParametersPanel.Controls.Add(this.skipVerify, 1, 7);
            this.mainParametersPanel.Controls.Add(this.displayEnmi4meCheckBox, 1, 8);
            this.mainParametersPanel.Dock = System.Windows.Forms.DockStyle.Fill;
            this.mainParametersPanel.Location = new System.Drawing.Point(0, 0);
            this.mainParametersPanel.Margin = new System.Windows.Forms.Padding(0);
            this.mainParametersPanel.Name = "mainParametersPanel";
            this.mainParametersPanel.RowCount = 9;
            this.mainParametersPanel.RowStyles.Add(new System.Windows.Forms.RowStyle());
            this.mainParametersPanel.RowStyles.Add(new System.Windows.Forms.RowStyle());
            this.mainParametersPanel.RowStyles.Add(new System.Windows.Forms.RowStyle());
            this.mainParametersPanel.RowStyles.Add(new System.Windows.Forms.RowStyle(System.Windows.Forms.SizeType.Absolute, 10F));
            this.mainParametersPanel.RowStyles.Add(new System.Windows.Forms.RowStyle());
            this.mainParametersPanel.RowStyles.Add(new System.Windows.Forms.RowStyle());
            this.mainParametersPanel.RowStyles.Add(new System.Windows.Forms.RowStyle());
            this.mainParametersPanel.RowStyles.Add(new System.Windows.Forms.RowStyle());
            this.mainParametersPanel.RowStyles.Add(new System.Windows.Forms.RowStyle());
            this.mainParametersPanel.RowStyles.Add(new System.Windows.Forms.RowStyle(System.Windows.Forms.SizeType.Absolute, 20F));
            this.mainParametersPanel.Size = new System.Drawing.Size(565, 194);
            this.mainParametersPanel.TabIndex = 0;
            // 
            // restartRuLabel
            // 
            this.restartRuLabel.Anchor = System.Windows.Forms.AnchorStyles.Left;
            this.restartRuLabel.AutoSize = true;
            this.mainParametersPanel.SetColumnSpan(this.restartRuLabel, 2);
            this.restartRuLabel.ForeColor = System.Drawing.SystemColors.ControlDark;
            this.restartRuLabel.Location = new System.Drawing.Point(25, 44);
            this.restartRuLabel.Margin = new System.Windows.Forms.Padding(15, 0, 4, 0);
            this.restartRuLabel.Name = "restartRuLabel";
            this.restartRuLabel.Size = new System.Drawing.Size(54, 15);
            this.restartRuLabel.TabIndex = 3;
            this.restartRuLabel.Text = "restart ru";
            // 
            // disableActivationWarnings
            // 
            this.disableActivationWarnings.Anchor = System.Windows.Forms.AnchorStyles.Left;
            this.disableActivationWarnings.AutoSize = true;
            this.mainParametersPanel.SetColumnSpan(this.disableActivationWarnings, 2);
            this.disableActivationWarnings.Location = new System.Drawing.Point(17, 72);
            this.disableActivationWarnings.Margin = new System.Windows.Forms.Padding(7, 3, 4, 3);
            this.disableActivationWarnings.Name = "disableActivationWarnings";
            this.disableActivationWarnings.Size = new System.Drawing.Size(170, 19);
            this.disableActivationWarnings.TabIndex = 0;
            this.disableActivationWarnings.Text = "Disable activation warnings";
            this.disableActivationWarnings.UseVisualStyleBackColor = true;
            this.disableActivationWarnings.Visible = false;
            // 
            // restartEnLabel
            // 
            this.restartEnLabel.Anchor = System.Windows.Forms.AnchorStyles.Left;
            this.restartEnLabel.AutoSize = true;
            this.mainParametersPanel.SetColumnSpan(this.restartEnLabel, 2);
            this.restartEnLabel.ForeColor = System.Drawing.SystemColors.ControlDark;
            this.restartEnLabel.Location = new System.Drawing.Point(25, 29);
            this.restartEnLabel.Margin = new System.Windows.Forms.Padding(15, 0, 4, 0);
            this.restartEnLabel.Name = "restartEnLabel";
            this.restartEnLabel.Size = new System.Drawing.Size(56, 15);
            this.restartEnLabel.TabIndex = 2;
            this.restartEnLabel.Text = "restart en";
            // 
            // linkMhx
            // 
            this.linkMhx.Anchor = System.Windows.Forms.AnchorStyles.Left;
            this.linkMhx.AutoSize = true;
            this.mainParametersPanel.SetColumnSpan(this.linkMhx, 2);
            this.linkMhx.Location = new System.Drawing.Point(17, 97);
            this.linkMhx.Margin = new System.Windows.Forms.Padding(7, 3, 4, 3);
            this.linkMhx.Name = "linkMhx";
            this.linkMhx.Size = new System.Drawing.Size(78, 19);
            this.linkMhx.TabIndex = 1;
            this.linkMhx.Text = "Link .mhx";
            this.linkMhx.UseVisualStyleBackColor = true;
            // 
            // language
            // 
            this.language.Anchor = System.Windows.Forms.AnchorStyles.Left;
            this.language.DropDownStyle = System.Windows.Forms.ComboBoxStyle.DropDownList;
            this.language.FormattingEnabled = true;
            this.language.Location = new System.Drawing.Point(131, 3);
            this.language.Margin = new System.Windows.Forms.Padding(4, 3, 4, 3);
            this.language.Name = "language";
            this.language.Size = new System.Drawing.Size(204, 23);
            this.language.TabIndex = 1;
            // 
            // languageLabel
            // 
            this.languageLabel.Anchor = System.Windows.Forms.AnchorStyles.Left;
            this.languageLabel.AutoSize = true;
            this.languageLabel.Location = new System.Drawing.Point(14, 7);
            this.languageLabel.Margin = new System.Windows.Forms.Padding(4, 0, 4, 0);
            this.languageLabel.Name = "languageLabel";
            this.languageLabel.Size = new System.Drawing.Size(59, 15);
            this.languageLabel.TabIndex = 0;
            this.languageLabel.Text = "Language";
            // 
            // savePasswords
            // 
            this.savePasswords.Anchor = System.Windows.Forms.AnchorStyles.Left;
            this.savePasswords.AutoSize = true;
            this.mainParametersPanel.SetColumnSpan(this.savePasswords, 2);
            this.savePasswords.Location = new System.Drawing.Point(17, 122);
            this.savePasswords.Margin = new System.Windows.Forms.Padding(7, 3, 4, 3);
            this.savePasswords.Name = "savePasswords";
            this.savePasswords.Size = new System.Drawing.Size(108, 19);
            this.savePasswords.TabIndex = 2;
            this.savePasswords.Text = "Save passwords";
            this.savePasswords.UseVisualStyleBackColor = true;
            // 
            // skipVerify
            // 
            this.skipVerify.Anchor = System.Windows.Forms.AnchorStyles.Left;
            this.skipVerify.AutoSize = true;
            this.mainParametersPanel.SetColumnSpan(this.skipVerify, 2);
            this.skipVerify.Location = new System.Drawing.Point(17, 147);
            this.skipVerify.Margin = new System.Windows.Forms.Padding(7, 3, 4, 3);
            this.skipVerify.Name = "skipVerify";
            this.skipVerify.Size = new System.Drawing.Size(80, 19);
            this.skipVerify.TabIndex = 3;
            this.skipVerify.Text = "Skip verify";
            this.skipVerify.UseVisualStyleBackColor = true;
            // 
            // displayEnmi4meCheckBox
            // 
            this.displayEnmi4meCheckBox.Anchor = System.Windows.Forms.AnchorStyles.Left;
            this.displayEnmi4meCheckBox.AutoSize = true;
            this.mainParametersPanel.SetColumnSpan(this.displayEnmi4meCheckBox, 2);
            this.displayEnmi4meCheckBox.Location = new System.Drawing.Point(17, 172);
            this.displayEnmi4meCheckBox.Margin = new System.Windows.Forms.Padding(7, 3, 4, 3);
            this.displayEnmi4meCheckBox.Name = "displayEnmi4meCheckBox";
            this.displayEnmi4meCheckBox.Size = new System.Drawing.Size(311, 19);
            this.displayEnmi4meCheckBox.TabIndex = 3;
            this.displayEnmi4meCheckBox.Text = "Turn off the display during operations for ENMI-4m(e)\r\n";
            this.displayEnmi4meCheckBox.UseVisualStyleBackColor = true;
            // 
            // updateFirmwareProperitesPanel
            // 
            this.updateFirmwareProperitesPanel.ColumnCount = 6;
            this.updateFirmwareProperitesPanel.ColumnStyles.Add(new System.Windows.Forms.ColumnStyle(System.Windows.Forms.SizeType.Absolute, 10F));
            this.updateFirmwareProperitesPanel.ColumnStyles.Add(new System.Windows.Forms.ColumnStyle(System.Windows.Forms.SizeType.Absolute, 117F));
            this.updateFirmwareProperitesPanel.ColumnStyles.Add(new System.Windows.Forms.ColumnStyle(System.Windows.Forms.SizeType.Percent, 100F));
            this.updateFirmwareProperitesPanel.ColumnStyles.Add(new System.Windows.Forms.ColumnStyle());
            this.updateFirmwareProperitesPanel.ColumnStyles.Add(new System.Windows.Forms.ColumnStyle());
            this.updateFirmwareProperitesPanel.ColumnStyles.Add(new System.Windows.Forms.ColumnStyle(System.Windows.Forms.SizeType.Absolute, 10F));
            this.updateFirmwareProperitesPanel.Controls.Add(this.firmwaresServerComboBox, 2, 1);
            this.updateFirmwareProperitesPanel.Controls.Add(this.downloadFirmwareBeforeAuto, 1, 6);
            this.updateFirmwareProperitesPanel.Controls.Add(this.downloadToLabel, 1, 2);
            this.updateFirmwareProperitesPanel.Controls.Add(this.firmwaresDirectory, 2, 2);
            this.updateFirmwareProperitesPanel.Controls.Add(this.dataGrid, 1, 3);
            this.updateFirmwareProperitesPanel.Controls.Add(this.updateFirmwarePropertiesLabel, 1, 0);
            this.updateFirmwareProperitesPanel.Controls.Add(this.downloadAlways, 1, 4);
            this.updateFirmwareProperitesPanel.Controls.Add(this.firmwaresServerLabel, 1, 1);
            this.updateFirmwareProperitesPanel.Controls.Add(this.checkFirmwareBeforeAuto, 1, 5);
            this.updateFirmwareProperitesPanel.Controls.Add(this.changeDirectoryButton, 3, 2);
            this.updateFirmwareProperitesPanel.Dock = System.Windows.Forms.DockStyle.Fill;
            this.updateFirmwareProperitesPanel.Location = new System.Drawing.Point(0, 208);
            this.updateFirmwareProperitesPanel.Margin = new System.Windows.Forms.Padding(0);
            this.updateFirmwareProperitesPanel.Name = "updateFirmwareProperitesPanel";
            this.updateFirmwareProperitesPanel.RowCount = 7;
            this.updateFirmwareProperitesPanel.RowStyles.Add(new System.Windows.Forms.RowStyle());
            this.updateFirmwareProperitesPanel.RowStyles.Add(new System.Windows.Forms.RowStyle());
            this.updateFirmwareProperitesPanel.RowStyles.Add(new System.Windows.Forms.RowStyle());
            this.updateFirmwareProperitesPanel.RowStyles.Add(new System.Windows.Forms.RowStyle(System.Windows.Forms.SizeType.Percent, 100F));
            this.updateFirmwareProperitesPanel.RowStyles.Add(new System.Windows.Forms.RowStyle());
            this.updateFirmwareProperitesPanel.RowStyles.Add(new System.Windows.Forms.RowStyle());
            this.updateFirmwareProperitesPanel.RowStyles.Add(new System.Windows.Forms.RowStyle());
            this.updateFirmwareProperitesPanel.RowStyles.Add(new System.Windows.Forms.RowStyle(System.Windows.Forms.SizeType.Absolute, 20F));
            this.updateFirmwareProperitesPanel.Size = new System.Drawing.Size(565, 323);
            this.updateFirmwareProperitesPanel.TabIndex = 0;
            // 
            // firmwaresServerComboBox
            // 
            this.firmwaresServerComboBox.Anchor = System.Windows.Forms.AnchorStyles.Left;
            this.firmwaresServerComboBox.DropDownStyle = System.Windows.Forms.ComboBoxStyle.DropDownList;
            this.firmwaresServerComboBox.FormattingEnabled = true;
            this.firmwaresServerComboBox.Location = new System.Drawing.Point(131, 18);
            this.firmwaresServerComboBox.Margin = new System.Windows.Forms.Padding(4, 3, 4, 2);
            this.firmwaresServerComboBox.Name = "firmwaresServerComboBox";
            this.firmwaresServerComboBox.Size = new System.Drawing.Size(200, 23);
            this.firmwaresServerComboBox.TabIndex = 0;
            this.firmwaresServerComboBox.Visible = false;
            // 
            // downloadFirmwareBeforeAuto
            // 
            this.downloadFirmwareBeforeAuto.Anchor = System.Windows.Forms.AnchorStyles.Left;
            this.downloadFirmwareBeforeAuto.AutoSize = true;
            this.updateFirmwareProperitesPanel.SetColumnSpan(this.downloadFirmwareBeforeAuto, 4);
            this.downloadFirmwareBeforeAuto.Location = new System.Drawing.Point(29, 301);
            this.downloadFirmwareBeforeAuto.Margin = new System.Windows.Forms.Padding(19, 3, 4, 3);
            this.downloadFirmwareBeforeAuto.Name = "downloadFirmwareBeforeAuto";
            this.downloadFirmwareBeforeAuto.Size = new System.Drawing.Size(271, 19);
            this.downloadFirmwareBeforeAuto.TabIndex = 13;
            this.downloadFirmwareBeforeAuto.Text = "Download firmware always before start update";
            this.downloadFirmwareBeforeAuto.UseVisualStyleBackColor = true;
            // 
            // downloadToLabel
            // 
            this.downloadToLabel.Anchor = System.Windows.Forms.AnchorStyles.Left;
            this.downloadToLabel.AutoSize = true;
            this.downloadToLabel.Location = new System.Drawing.Point(25, 50);
            this.downloadToLabel.Margin = new System.Windows.Forms.Padding(15, 0, 4, 0);
            this.downloadToLabel.Name = "downloadToLabel";
            this.downloadToLabel.Size = new System.Drawing.Size(31, 15);
            this.downloadToLabel.TabIndex = 0;
            this.downloadToLabel.Text = "Path";
            // 
            // firmwaresDirectory
            // 
            this.firmwaresDirectory.BorderStyle = System.Windows.Forms.BorderStyle.FixedSingle;
            this.firmwaresDirectory.Dock = System.Windows.Forms.DockStyle.Fill;
            this.firmwaresDirectory.Location = new System.Drawing.Point(131, 46);
            this.firmwaresDirectory.Margin = new System.Windows.Forms.Padding(4, 3, 4, 3);
            this.firmwaresDirectory.Name = "firmwaresDirectory";
            this.firmwaresDirectory.Size = new System.Drawing.Size(392, 23);
            this.firmwaresDirectory.TabIndex = 1;
            // 
            // dataGrid
            // 
            this.dataGrid.AllowUserToAddRows = false;
            this.dataGrid.AllowUserToDeleteRows = false;
            this.dataGrid.AllowUserToResizeRows = false;
            this.dataGrid.BackgroundColor = System.Drawing.Color.White;
            this.dataGrid.BorderStyle = System.Windows.Forms.BorderStyle.Fixed3D;
            this.dataGrid.CellBorderStyle = System.Windows.Forms.DataGridViewCellBorderStyle.None;
            this.dataGrid.ColumnHeadersBorderStyle = System.Windows.Forms.DataGridViewHeaderBorderStyle.None;
            this.dataGrid.ColumnHeadersHeightSizeMode = System.Windows.Forms.DataGridViewColumnHeadersHeightSizeMode.AutoSize;
            this.dataGrid.Columns.AddRange(new System.Windows.Forms.DataGridViewColumn[] {
            this.autoColumn,
            this.enableCheckFirmwareWarningColumn,
            this.deviceColumn,
            this.linkColumn});
            this.updateFirmwareProperitesPanel.SetColumnSpan(this.dataGrid, 4);
            this.dataGrid.Dock = System.Windows.Forms.DockStyle.Fill;
            this.dataGrid.GridColor = System.Drawing.Color.White;
            this.dataGrid.Location = new System.Drawing.Point(25, 75);
            this.dataGrid.Margin = new System.Windows.Forms.Padding(15, 3, 4, 3);
            this.dataGrid.Name = "dataGrid";
            this.dataGrid.RowHeadersVisible = false;
            this.dataGrid.Size = new System.Drawing.Size(526, 170);
            this.dataGrid.TabIndex = 7;
            // 
            // autoColumn
            // 
            this.autoColumn.AutoSizeMode = System.Windows.Forms.DataGridViewAutoSizeColumnMode.AllCells;
            this.autoColumn.DataPropertyName = "UpdateEnabled";
            this.autoColumn.HeaderText = "Auto";
            this.autoColumn.Name = "autoColumn";
            this.autoColumn.Resizable = System.Windows.Forms.DataGridViewTriState.False;
            this.autoColumn.Width = 39;
            // 
            // enableCheckFirmwareWarningColumn
            // 
            this.enableCheckFirmwareWarningColumn.DataPropertyName = "EnableCheckFirmwareWarning";
            this.enableCheckFirmwareWarningColumn.HeaderText = "EnableCheckFirmwareWarning";
            this.enableCheckFirmwareWarningColumn.Name = "enableCheckFirmwareWarningColumn";
            this.enableCheckFirmwareWarningColumn.Width = 110;
            // 
            // deviceColumn
            // 
            this.deviceColumn.AutoSizeMode = System.Windows.Forms.DataGridViewAutoSizeColumnMode.Fill;
            this.deviceColumn.DataPropertyName = "DeviceName";
            this.deviceColumn.HeaderText = "Device";
            this.deviceColumn.Name = "deviceColumn";
            this.deviceColumn.ReadOnly = true;
            this.deviceColumn.SortMode = System.Windows.Forms.DataGridViewColumnSortMode.NotSortable;
            // 
            // linkColumn
            // 
            this.linkColumn.AutoSizeMode = System.Windows.Forms.DataGridViewAutoSizeColumnMode.AllCells;
            this.linkColumn.DataPropertyName = "FirmwareLink";
            this.linkColumn.HeaderText = "Link";
            this.linkColumn.Name = "linkColumn";
            this.linkColumn.ReadOnly = true;
            this.linkColumn.SortMode = System.Windows.Forms.DataGridViewColumnSortMode.NotSortable;
            this.linkColumn.Visible = false;
            // 
            // updateFirmwarePropertiesLabel
            // 
            this.updateFirmwarePropertiesLabel.Anchor = System.Windows.Forms.AnchorStyles.Left;
            this.updateFirmwarePropertiesLabel.AutoSize = true;
            this.updateFirmwareProperitesPanel.SetColumnSpan(this.updateFirmwarePropertiesLabel, 4);
            this.updateFirmwarePropertiesLabel.Location = new System.Drawing.Point(14, 0);
            this.updateFirmwarePropertiesLabel.Margin = new System.Windows.Forms.Padding(4, 0, 4, 0);
            this.updateFirmwarePropertiesLabel.Name = "updateFirmwarePropertiesLabel";
            this.updateFirmwarePropertiesLabel.Size = new System.Drawing.Size(151, 15);
            this.updateFirmwarePropertiesLabel.TabIndex = 8;
            this.updateFirmwarePropertiesLabel.Text = "Update firmware properties";
            // 
            // downloadAlways
            // 
            this.downloadAlways.Anchor = System.Windows.Forms.AnchorStyles.Left;
            this.downloadAlways.AutoSize = true;
            this.updateFirmwareProperitesPanel.SetColumnSpan(this.downloadAlways, 4);
            this.downloadAlways.Location = new System.Drawing.Point(29, 251);
            this.downloadAlways.Margin = new System.Windows.Forms.Padding(19, 3, 4, 3);
            this.downloadAlways.Name = "downloadAlways";
            this.downloadAlways.Size = new System.Drawing.Size(118, 19);
            this.downloadAlways.TabIndex = 9;
            this.downloadAlways.Text = "Download always";
            this.downloadAlways.UseVisualStyleBackColor = true;
            // 
            // firmwaresServerLabel
            // 
            this.firmwaresServerLabel.Anchor = System.Windows.Forms.AnchorStyles.Left;
            this.firmwaresServerLabel.AutoSize = true;
            this.firmwaresServerLabel.Location = new System.Drawing.Point(25, 21);
            this.firmwaresServerLabel.Margin = new System.Windows.Forms.Padding(15, 0, 4, 0);
            this.firmwaresServerLabel.Name = "firmwaresServerLabel";
            this.firmwaresServerLabel.Size = new System.Drawing.Size(39, 15);
            this.firmwaresServerLabel.TabIndex = 10;
            this.firmwaresServerLabel.Text = "Server";
            this.firmwaresServerLabel.Visible = false;
            // 
            // checkFirmwareBeforeAuto
            // 
            this.checkFirmwareBeforeAuto.Anchor = System.Windows.Forms.AnchorStyles.Left;
            this.checkFirmwareBeforeAuto.AutoSize = true;
            this.updateFirmwareProperitesPanel.SetColumnSpan(this.checkFirmwareBeforeAuto, 4);
            this.checkFirmwareBeforeAuto.Location = new System.Drawing.Point(29, 276);
            this.checkFirmwareBeforeAuto.Margin = new System.Windows.Forms.Padding(19, 3, 4, 3);
            this.checkFirmwareBeforeAuto.Name = "checkFirmwareBeforeAuto";
            this.checkFirmwareBeforeAuto.Size = new System.Drawing.Size(212, 19);
            this.checkFirmwareBeforeAuto.TabIndex = 12;
            this.checkFirmwareBeforeAuto.Text = "Check firmware before start update";
            this.checkFirmwareBeforeAuto.UseVisualStyleBackColor = true;
            // 
            // changeDirectoryButton
            // 
            this.changeDirectoryButton.Anchor = System.Windows.Forms.AnchorStyles.Left;
            this.changeDirectoryButton.BackgroundImageLayout = System.Windows.Forms.ImageLayout.Zoom;
            this.changeDirectoryButton.FlatStyle = System.Windows.Forms.FlatStyle.Flat;
            this.changeDirectoryButton.ForeColor = System.Drawing.SystemColors.Control;
            this.changeDirectoryButton.Image = global::PelroLia.Properties.Resources.folder_open;
            this.changeDirectoryButton.ImeMode = System.Windows.Forms.ImeMode.NoControl;
            this.changeDirectoryButton.Location = new System.Drawing.Point(527, 45);
            this.changeDirectoryButton.Margin = new System.Windows.Forms.Padding(0);
            this.changeDirectoryButton.Name = "changeDirectoryButton";
            this.changeDirectoryButton.Size = new System.Drawing.Size(28, 25);
            this.changeDirectoryButton.TabIndex = 6;
            this.changeDirectoryButton.UseVisualStyleBackColor = true;
            // 
            // okCancelPanel
            // 
            this.okCancelPanel.AutoSize = true;
            this.okCancelPanel.ColumnCount = 2;
            this.okCancelPanel.ColumnStyles.Add(new System.Windows.Forms.ColumnStyle(System.Windows.Forms.SizeType.Percent, 50F));
            this.okCancelPanel.ColumnStyles.Add(new System.Windows.Forms.ColumnStyle(System.Windows.Forms.SizeType.Percent, 50F));
            this.okCancelPanel.Controls.Add(this.cancelButton, 1, 0);
            this.okCancelPanel.Controls.Add(this.okButton, 0, 0);
            this.okCancelPanel.Dock = System.Windows.Forms.DockStyle.Fill;
            this.okCancelPanel.Location = new System.Drawing.Point(0, 541);
            this.okCancelPanel.Margin = new System.Windows.Forms.Padding(0);
            this.okCancelPanel.Name = "okCancelPanel";
            this.okCancelPanel.RowCount = 1;
            this.okCancelPanel.RowStyles.Add(new System.Windows.Forms.RowStyle());
            this.okCancelPanel.RowStyles.Add(new System.Windows.Forms.RowStyle(System.Windows.Forms.SizeType.Absolute, 34F));
            this.okCancelPanel.Size = new System.Drawing.Size(565, 34);
            this.okCancelPanel.TabIndex = 4;
            // 
            // cancelButton
            // 
            this.cancelButton.Anchor = System.Windows.Forms.AnchorStyles.Left;
            this.cancelButton.AutoSize = true;
            this.cancelButton.DialogResult = System.Windows.Forms.DialogResult.Cancel;
            this.cancelButton.Location = new System.Drawing.Point(285, 3);
            this.cancelButton.Name = "cancelButton";
            this.cancelButton.Size = new System.Drawing.Size(111, 28);
            this.cancelButton.TabIndex = 1;
            this.cancelButton.Text = "Cancel";
            this.cancelButton.UseVisualStyleBackColor = true;
            // 
            // okButton
            // 
            this.okButton.Anchor = System.Windows.Forms.AnchorStyles.Right;
            this.okButton.AutoSize = true;
            this.okButton.DialogResult = System.Windows.Forms.DialogResult.OK;
            this.okButton.Location = new System.Drawing.Point(168, 3);
            this.okButton.Name = "okButton";
            this.okButton.Size = new System.Drawing.Size(111, 28);
            this.okButton.TabIndex = 0;
            this.okButton.Text = "OK";
            this.okButton.UseVisualStyleBackColor = true;
            // 
            // mainPanel
            // 
            this.mainPanel.ColumnCount = 1;
            this.mainPanel.ColumnStyles.Add(new System.Windows.Forms.ColumnStyle(System.Windows.Forms.SizeType.Percent, 100F));
            this.mainPanel.Controls.Add(this.updateFirmwareProperitesPanel, 0, 2);
            this.mainPanel.Controls.Add(this.mainParametersPanel, 0, 0);
            this.mainPanel.Controls.Add(this.okCancelPanel, 0, 4);
            this.mainPanel.Dock = System.Windows.Forms.DockStyle.Fill;
            this.mainPanel.Location = new System.Drawing.Point(0, 0);
            this.mainPanel.Name = "mainPanel";
            this.mainPanel.RowCount = 6;
            this.mainPanel.RowStyles.Add(new System.Windows.Forms.RowStyle());
            this.mainPanel.RowStyles.Add(new System.Windows.Forms.RowStyle(System.Windows.Forms.SizeType.Absolute, 14F));
            this.mainPanel.RowStyles.Add(new System.Windows.Forms.RowStyle(System.Windows.Forms.SizeType.Percent, 100F));
            this.mainPanel.RowStyles.Add(new System.Windows.Forms.RowStyle(System.Windows.Forms.SizeType.Absolute, 10F));
            this.mainPanel.RowStyles.Add(new System.Windows.Forms.RowStyle());
            this.mainPanel.RowStyles.Add(new System.Windows.Forms.RowStyle(System.Windows.Forms.SizeType.Absolute, 15F));
            this.mainPanel.Size = new System.Drawing.Size(565, 590);
            this.mainPanel.TabIndex = 5;
            // 
            // ParametersForm
            // 
            this.AutoScaleDimensions = new System.Drawing.SizeF(7F, 15F);
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
            this.ClientSize = new System.Drawing.Size(565, 590);
            this.Controls.Add(this.mainPanel);
            this.Margin = new System.Windows.Forms.Padding(4, 3, 4, 3);
            this.MaximizeBox = false;
            this.MinimizeBox = false;
            this.MinimumSize = new System.Drawing.Size(581, 629);
            this.Name = "ParametersForm";
            this.ShowIcon = false;
            this.StartPosition = System.Windows.Forms.FormStartPosition.CenterScreen;
            this.Text = "ParametersForm";
            this.mainParametersPanel.ResumeLayout(false);
            this.mainParametersPanel.PerformLayout();
            this.updateFirmwareProperitesPanel.ResumeLayout(false);
            this.updateFirmwareProperitesPanel.PerformLayout();
            ((System.ComponentModel.ISupportInitialize)(this.dataGrid)).EndInit();
            this.okCancelPanel.ResumeLayout(false);
            this.okCancelPanel.PerformLayout();
            this.mainPanel.ResumeLayout(false);
            this.mainPanel.PerformLayout();
            this.ResumeLayout(false);

        }
        #endregion

        private System.Windows.Forms.TableLayoutPanel mainParametersPanel;
        private System.Windows.Forms.CheckBox disableActivationWarnings;
        private System.Windows.Forms.CheckBox linkMhx;
        private System.Windows.Forms.CheckBox savePasswords;
        private System.Windows.Forms.CheckBox skipVerify;
        private System.Windows.Forms.TableLayoutPanel okCancelPanel;
        private System.Windows.Forms.Button cancelButton;
        private System.Windows.Forms.Button okButton;
        private System.Windows.Forms.TableLayoutPanel updateFirmwareProperitesPanel;
        private System.Windows.Forms.Label downloadToLabel;
        private System.Windows.Forms.TextBox firmwaresDirectory;
        private SolvoZa.Forms.FlatButton changeDirectoryButton;
        private System.Windows.Forms.DataGridView dataGrid;
        private System.Windows.Forms.ComboBox language;
        private System.Windows.Forms.Label languageLabel;
        private System.Windows.Forms.Label updateFirmwarePropertiesLabel;
        private System.Windows.Forms.CheckBox downloadAlways;
        private System.Windows.Forms.Label firmwaresServerLabel;
        private System.Windows.Forms.ComboBox firmwaresServerComboBox;
        private System.Windows.Forms.CheckBox downloadFirmwareBeforeAuto;
        private System.Windows.Forms.CheckBox checkFirmwareBeforeAuto;
        private System.Windows.Forms.Label restartEnLabel;
        private System.Windows.Forms.Label restartRuLabel;
        private System.Windows.Forms.CheckBox displayEnmi4meCheckBox;
        private System.Windows.Forms.DataGridViewCheckBoxColumn autoColumn;
        private System.Windows.Forms.DataGridViewCheckBoxColumn enableCheckFirmwareWarningColumn;
        private System.Windows.Forms.DataGridViewTextBoxColumn deviceColumn;
        private System.Windows.Forms.DataGridViewTextBoxColumn linkColumn;
        private System.Windows.Forms.TableLayoutPanel mainPanel;
    }
}
