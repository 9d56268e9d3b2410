using PelroLia.Forms;
using PelroLia.Properties;
using System.Drawing;
using System.Windows.Forms;

namespace PelroLia.Discovery
{
    partial class DiscoveryPanelView
    {
        /// <summary> 
        /// Требуется переменная конструктора.
        /// </summary>
        private System.ComponentModel.IContainer components = null;

        /// <summary> 
        /// Освободить все используемые ресурсы.
        /// </summary>
        /// <param name="disposing">истинно, если управляемый ресурс должен быть удален; иначе ложно.</param>
        protected override void Dispose(bool disposing)
        {
            if (disposing && (components != null))
            {
                components.Dispose();
            }
            base.Dispose(disposing);
        }

        #region Код, автоматически созданный конструктором компонентов

        /// <summary> 
        /// Обязательный метод для поддержки конструктора - не изменяйте 
        /// содержимое этого метода с помощью редактора кода.
        /// </summary>
        private void InitializeComponent()
        {
            var defaultFactory1 = new DataTreeNodeFactory.DefaultFactory();
            this.basePanel = new TableLayoutPanel();
            this.splitPanel = new SplitContainer();
            this.discoveryTreeView = new DataTreeView();
            this.filterPanel = new TableLayoutPanel();
            this.showPasswordCheckBox = new CheckBox();
            this.filterTextBox = new TextBox();
            this.supportedOnlyCheckBox = new CheckBox();
            this.programView = new DiscoveryDevicesProgramView();
            this.deviceView = new DiscoveryDeviceView();
            this.interfaceView = new DiscoveryInterfaceView();
            this.commandsPanel = new TableLayoutPanel();
            this.pingButton = new Button();
            this.cancelButton = new Button();
            this.applyButton = new Button();
            this.selectButton = new Button();
            this.updateButton = new Button();
            this.basePanel.SuspendLayout();
            ((System.ComponentModel.ISupportInitialize)(this.splitPanel)).BeginInit();
            this.splitPanel.Panel1.SuspendLayout();
            this.splitPanel.Panel2.SuspendLayout();
            this.splitPanel.SuspendLayout();
            this.filterPanel.SuspendLayout();
            this.commandsPanel.SuspendLayout();
            this.SuspendLayout();
            // 
            // basePanel
            // 
            this.basePanel.ColumnCount = 3;
            this.basePanel.ColumnStyles.Add(new ColumnStyle(SizeType.Absolute, 8F));
            this.basePanel.ColumnStyles.Add(new ColumnStyle(SizeType.Percent, 100F));
            this.basePanel.ColumnStyles.Add(new ColumnStyle(SizeType.Absolute, 15F));
            this.basePanel.Controls.Add(this.splitPanel, 1, 1);
            this.basePanel.Controls.Add(this.commandsPanel, 1, 0);
            this.basePanel.Dock = DockStyle.Fill;
            this.basePanel.Location = new Point(0, 0);
            this.basePanel.Name = "basePanel";
            this.basePanel.RowCount = 2;
            this.basePanel.RowStyles.Add(new RowStyle(SizeType.Absolute, 32F));
            this.basePanel.RowStyles.Add(new RowStyle(SizeType.Percent, 100F));
            this.basePanel.Size = new Size(939, 643);
            this.basePanel.TabIndex = 0;
            // 
            // splitPanel
            // 
            this.splitPanel.Dock = DockStyle.Fill;
            this.splitPanel.FixedPanel = FixedPanel.Panel2;
            this.splitPanel.Location = new Point(11, 35);
            this.splitPanel.Name = "splitPanel";
            // 
            // splitPanel.Panel1
            // 
            this.splitPanel.Panel1.Controls.Add(this.discoveryTreeView);
            this.splitPanel.Panel1.Controls.Add(this.filterPanel);
            this.splitPanel.Panel1MinSize = 0;
            // 
            // splitPanel.Panel2
            // 
            this.splitPanel.Panel2.AutoScroll = true;
            this.splitPanel.Panel2.Controls.Add(this.programView);
            this.splitPanel.Panel2.Controls.Add(this.deviceView);
            this.splitPanel.Panel2.Controls.Add(this.interfaceView);
            this.splitPanel.Panel2MinSize = 0;
            this.splitPanel.Size = new Size(910, 605);
            this.splitPanel.SplitterDistance = 300;
            this.splitPanel.TabIndex = 0;
            // 
            // discoveryTreeView
            // 
            this.discoveryTreeView.BorderStyle = BorderStyle.FixedSingle;
            this.discoveryTreeView.CanEditState = true;
            this.discoveryTreeView.CheckboxEnabled = true;
            this.discoveryTreeView.CheckboxVisible = true;
            this.discoveryTreeView.Dock = DockStyle.Fill;
            this.discoveryTreeView.DrawMode = TreeViewDrawMode.OwnerDrawText;
            this.discoveryTreeView.Location = new Point(0, 0);
            this.discoveryTreeView.Name = "discoveryTreeView";
            this.discoveryTreeView.NodeFactory = defaultFactory1;
            this.discoveryTreeView.Size = new Size(300, 579);
            this.discoveryTreeView.StateVisible = true;
            this.discoveryTreeView.TabIndex = 6;
            // 
            // filterPanel
            // 
            this.filterPanel.AutoSize = true;
            this.filterPanel.AutoSizeMode = AutoSizeMode.GrowAndShrink;
            this.filterPanel.ColumnCount = 4;
            this.filterPanel.ColumnStyles.Add(new ColumnStyle(SizeType.Percent, 100F));
            this.filterPanel.ColumnStyles.Add(new ColumnStyle(SizeType.Absolute, 5F));
            this.filterPanel.ColumnStyles.Add(new ColumnStyle());
            this.filterPanel.ColumnStyles.Add(new ColumnStyle());
            this.filterPanel.Controls.Add(this.showPasswordCheckBox, 3, 0);
            this.filterPanel.Controls.Add(this.filterTextBox, 0, 0);
            this.filterPanel.Controls.Add(this.supportedOnlyCheckBox, 2, 0);
            this.filterPanel.Dock = DockStyle.Bottom;
            this.filterPanel.Location = new Point(0, 579);
            this.filterPanel.Margin = new Padding(0, 0, 0, 0);
            this.filterPanel.Name = "filterPanel";
            this.filterPanel.RowCount = 1;
            this.filterPanel.RowStyles.Add(new RowStyle());
            this.filterPanel.Size = new Size(300, 26);
            this.filterPanel.TabIndex = 5;
            // 
            // showPasswordCheckBox
            // 
            this.showPasswordCheckBox.Anchor = AnchorStyles.Left;
            this.showPasswordCheckBox.AutoSize = true;
            this.showPasswordCheckBox.ImeMode = ImeMode.NoControl;
            this.showPasswordCheckBox.Location = new Point(183, 5);
            this.showPasswordCheckBox.Margin = new Padding(3, 4, 3, 3);
            this.showPasswordCheckBox.Name = "showPasswordCheckBox";
            this.showPasswordCheckBox.Size = new Size(114, 17);
            this.showPasswordCheckBox.TabIndex = 2;
            this.showPasswordCheckBox.Text = "Показать пароль";
            this.showPasswordCheckBox.UseVisualStyleBackColor = true;
            // 
            // filterTextBox
            // 
            this.filterTextBox.Anchor = AnchorStyles.Left | AnchorStyles.Right;
            this.filterTextBox.BorderStyle = BorderStyle.FixedSingle;
            this.filterTextBox.Location = new Point(0, 3);
            this.filterTextBox.Margin = new Padding(0, 3, 0, 3);
            this.filterTextBox.Name = "filterTextBox";
            this.filterTextBox.Size = new Size(13, 20);
            this.filterTextBox.TabIndex = 0;
            // 
            // supportedOnlyCheckBox
            // 
            this.supportedOnlyCheckBox.Anchor = AnchorStyles.Left;
            this.supportedOnlyCheckBox.AutoSize = true;
            this.supportedOnlyCheckBox.ImeMode = ImeMode.NoControl;
            this.supportedOnlyCheckBox.Location = new Point(21, 5);
            this.supportedOnlyCheckBox.Margin = new Padding(3, 4, 3, 3);
            this.supportedOnlyCheckBox.Name = "supportedOnlyCheckBox";
            this.supportedOnlyCheckBox.Size = new Size(156, 17);
            this.supportedOnlyCheckBox.TabIndex = 1;
            this.supportedOnlyCheckBox.Text = "Только поддерживаемые";
            this.supportedOnlyCheckBox.UseVisualStyleBackColor = true;
            // 
            // programView
            // 
            this.programView.AutoScroll = true;
            this.programView.ColumnCount = 1;
            this.programView.ColumnStyles.Add(new ColumnStyle());
            this.programView.ColumnStyles.Add(new ColumnStyle());
            this.programView.ColumnStyles.Add(new ColumnStyle());
            this.programView.ColumnStyles.Add(new ColumnStyle());
            this.programView.ColumnStyles.Add(new ColumnStyle());
            this.programView.ColumnStyles.Add(new ColumnStyle());
            this.programView.ColumnStyles.Add(new ColumnStyle(SizeType.Percent, 100F));
            this.programView.ColumnStyles.Add(new ColumnStyle(SizeType.Absolute, 20F));
            this.programView.DataSource = null;
            this.programView.Dock = DockStyle.Fill;
            this.programView.Location = new Point(0, 0);
            this.programView.Name = "programView";
            this.programView.RowCount = 2;
            this.programView.RowStyles.Add(new RowStyle(SizeType.Percent, 50F));
            this.programView.RowStyles.Add(new RowStyle(SizeType.Percent, 50F));
            this.programView.Size = new Size(606, 605);
            this.programView.TabIndex = 2;
            // 
            // deviceView
            // 
            this.deviceView.AutoSize = true;
            this.deviceView.Dock = DockStyle.Fill;
            this.deviceView.Location = new Point(0, 0);
            this.deviceView.Name = "deviceView";
            this.deviceView.Size = new Size(606, 605);
            this.deviceView.TabIndex = 1;
            // 
            // interfaceView
            // 
            this.interfaceView.AutoSize = true;
            this.interfaceView.Dock = DockStyle.Fill;
            this.interfaceView.Location = new Point(0, 0);
            this.interfaceView.Name = "interfaceView";
            this.interfaceView.Size = new Size(606, 605);
            this.interfaceView.TabIndex = 0;
            // 
            // commandsPanel
            // 
            this.commandsPanel.AutoSize = true;
            this.commandsPanel.ColumnCount = 6;
            this.commandsPanel.ColumnStyles.Add(new ColumnStyle());
            this.commandsPanel.ColumnStyles.Add(new ColumnStyle());
            this.commandsPanel.ColumnStyles.Add(new ColumnStyle());
            this.commandsPanel.ColumnStyles.Add(new ColumnStyle());
            this.commandsPanel.ColumnStyles.Add(new ColumnStyle());
            this.commandsPanel.ColumnStyles.Add(new ColumnStyle());
            this.commandsPanel.Controls.Add(this.pingButton, 4, 0);
            this.commandsPanel.Controls.Add(this.cancelButton, 3, 0);
            this.commandsPanel.Controls.Add(this.applyButton, 2, 0);
            this.commandsPanel.Controls.Add(this.selectButton, 1, 0);
            this.commandsPanel.Controls.Add(this.updateButton, 0, 0);
            this.commandsPanel.Dock = DockStyle.Top;
            this.commandsPanel.Location = new Point(8, 0);
            this.commandsPanel.Margin = new Padding(0, 0, 0, 0);
            this.commandsPanel.Name = "commandsPanel";
            this.commandsPanel.RowCount = 1;
            this.commandsPanel.RowStyles.Add(new RowStyle());
            this.commandsPanel.Size = new Size(916, 30);
            this.commandsPanel.TabIndex = 1;
            // 
            // pingButton
            // 
            this.pingButton.Anchor = AnchorStyles.Top | AnchorStyles.Left | AnchorStyles.Right;
            this.pingButton.Location = new Point(371, 3);
            this.pingButton.Margin = new Padding(2, 3, 3, 3);
            this.pingButton.MinimumSize = new Size(87, 0);
            this.pingButton.Name = "pingButton";
            this.pingButton.Size = new Size(87, 24);
            this.pingButton.TabIndex = 7;
            this.pingButton.Text = "Ping";
            this.pingButton.UseVisualStyleBackColor = true;
            // 
            // cancelButton
            // 
            this.cancelButton.Anchor = AnchorStyles.Top | AnchorStyles.Left | AnchorStyles.Right;
            this.cancelButton.Location = new Point(279, 3);
            this.cancelButton.Margin = new Padding(2, 3, 3, 3);
            this.cancelButton.MinimumSize = new Size(87, 0);
            this.cancelButton.Name = "cancelButton";
            this.cancelButton.Size = new Size(87, 24);
            this.cancelButton.TabIndex = 6;
            this.cancelButton.Text = "Cancel";
            this.cancelButton.UseVisualStyleBackColor = true;
            // 
            // applyButton
            // 
            this.applyButton.Anchor = AnchorStyles.Top | AnchorStyles.Left | AnchorStyles.Right;
            this.applyButton.Location = new Point(187, 3);
            this.applyButton.Margin = new Padding(2, 3, 3, 3);
            this.applyButton.MinimumSize = new Size(87, 0);
            this.applyButton.Name = "applyButton";
            this.applyButton.Size = new Size(87, 24);
            this.applyButton.TabIndex = 5;
            this.applyButton.Text = "Apply";
            this.applyButton.UseVisualStyleBackColor = true;
            // 
            // selectButton
            // 
            this.selectButton.Anchor = AnchorStyles.Top | AnchorStyles.Left | AnchorStyles.Right;
            this.selectButton.Location = new Point(95, 3);
            this.selectButton.Margin = new Padding(2, 3, 3, 3);
            this.selectButton.MinimumSize = new Size(87, 0);
            this.selectButton.Name = "selectButton";
            this.selectButton.Size = new Size(87, 24);
            this.selectButton.TabIndex = 4;
            this.selectButton.Text = "Select";
            this.selectButton.UseVisualStyleBackColor = true;
            // 
            // updateButton
            // 
            this.updateButton.Anchor = AnchorStyles.Top | AnchorStyles.Left | AnchorStyles.Right;
            this.updateButton.Image = Resources.sync_alt;
            this.updateButton.Location = new Point(3, 3);
            this.updateButton.MinimumSize = new Size(87, 0);
            this.updateButton.Name = "updateButton";
            this.updateButton.Size = new Size(87, 24);
            this.updateButton.TabIndex = 3;
            this.updateButton.Text = "Discovery";
            this.updateButton.TextImageRelation = TextImageRelation.ImageBeforeText;
            this.updateButton.UseVisualStyleBackColor = true;
            // 
            // DiscoveryPanelView
            // 
            this.AutoScaleDimensions = new SizeF(6F, 13F);
            this.AutoScaleMode = AutoScaleMode.Font;
            this.Controls.Add(this.basePanel);
            this.Name = "DiscoveryPanelView";
            this.Size = new Size(939, 643);
            this.basePanel.ResumeLayout(false);
            this.basePanel.PerformLayout();
            this.splitPanel.Panel1.ResumeLayout(false);
            this.splitPanel.Panel1.PerformLayout();
            this.splitPanel.Panel2.ResumeLayout(false);
            this.splitPanel.Panel2.PerformLayout();
            ((System.ComponentModel.ISupportInitialize)(this.splitPanel)).EndInit();
            this.splitPanel.ResumeLayout(false);
            this.filterPanel.ResumeLayout(false);
            this.filterPanel.PerformLayout();
            this.commandsPanel.ResumeLayout(false);
            this.ResumeLayout(false);
        }

        #endregion

        private TableLayoutPanel basePanel;
        private SplitContainer splitPanel;
        private TableLayoutPanel commandsPanel;
        private Button updateButton;
        private Button selectButton;
        private Button applyButton;
        private Button cancelButton;
        private Button pingButton;
        private DataTreeView discoveryTreeView;
        private TableLayoutPanel filterPanel;
        private TextBox filterTextBox;
        private CheckBox supportedOnlyCheckBox;
        private DiscoveryDeviceView deviceView;
        private DiscoveryInterfaceView interfaceView;
        private DiscoveryDevicesProgramView programView;
        private CheckBox showPasswordCheckBox;
    }
}
