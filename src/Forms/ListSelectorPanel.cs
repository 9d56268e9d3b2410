/*
 * Lays out a caption, a drop-down and an optional refresh button that are bound to a list
 * selector. SetSelector always wires the caption and the button's enabled state. For view-model
 * selectors it also wires the list items and selected index, and, where the selector supports it,
 * the panel's visibility and enabled state.
 */
using System.Windows.Forms;
using System.Drawing;
using SolvoZa.Forms;
using PelroLia.ViewModels;
using PelroLia.Properties;

namespace PelroLia.Forms
{
    public class ListSelectorPanel:UserControl, INotifyKeyDown
    {
        #region Private fields

        private IListSelector? _selector;

        private System.ComponentModel.IContainer? components;

        private TableLayoutPanel tableLayoutPanel1;

        private Label displayNameLabel;

        private ComboBox itemsComboBox;

        private FlatButton updateListButton;

        #endregion

        #region Public properties

        [System.ComponentModel.DefaultValue(false)]
        public bool ShowUpdateListButton
        {
            // The button starts hidden, matching the false default; in WinForms this getter also
            // reads false while the panel itself is not shown.
            get => updateListButton.Visible;
            set => updateListButton.Visible = value;
        }

        #endregion

        #region Events

        event KeyEventHandler INotifyKeyDown.KeyDown
        {
            // Handlers added through the interface event attach to the control's own KeyDown,
            // which the constructor also raises for keys pressed in the combo box.
            add => KeyDown += value;
            remove => KeyDown -= value;
        }

        #endregion

        #region Constructors

        public ListSelectorPanel()
        {
            InitializeComponent();
            if (!DesignMode)
                updateListButton.Image = Dpi.GetImage(Resources.sync_alt, Resources.sync_alt_large);
            // Before SetSelector is called the click does nothing, because _selector is still
            // null.
            updateListButton.Click += (s, e) => _selector?.Update();
            itemsComboBox.KeyDown += (s, e) => OnKeyDown(e);
        }
        #endregion

        #region Public methods

        public void SetSelector(IListSelector selector)
        {
            _selector = selector;
            displayNameLabel.Text = _selector.DisplayName;
            updateListButton.AddBinding(new Binding(nameof(updateListButton.Enabled), _selector, nameof(_selector.CanUpdate)));
            // A selector that is not a ListSelectorViewModelBase gets only the caption and the
            // button binding.
            if (selector is not ListSelectorViewModelBase viewModelSelector)
                return;
            itemsComboBox!.AddBinding(viewModelSelector.CreateBinding(nameof(itemsComboBox.DataSource), nameof(viewModelSelector.Items)));
            itemsComboBox.AddBinding(viewModelSelector.CreateBinding(nameof(itemsComboBox.SelectedIndex), nameof(viewModelSelector.SelectedIndex), false));
            if (selector is IsEnabledViewModelBase enabledSelector)
            {
                this.AddBinding(enabledSelector.CreateVisibleBinding());
                this.AddBinding(enabledSelector.CreateEnabledBinding());
            }
        }

        #endregion

        #region Generated Code

        protected override void Dispose(bool disposing)
        {
            if (disposing && components != null)
            {
                components.Dispose();
            }
            base.Dispose(disposing);
        }

        private void InitializeComponent()
        {
            tableLayoutPanel1 = new TableLayoutPanel();
            displayNameLabel = new Label();
            itemsComboBox = new ComboBox();
            updateListButton = new FlatButton();
            tableLayoutPanel1.SuspendLayout();
            SuspendLayout();

            tableLayoutPanel1.ColumnCount = 4;
            tableLayoutPanel1.ColumnStyles.Add(new ColumnStyle(SizeType.Absolute, 146F));
            tableLayoutPanel1.ColumnStyles.Add(new ColumnStyle(SizeType.Absolute, 181F));
            tableLayoutPanel1.ColumnStyles.Add(new ColumnStyle());
            tableLayoutPanel1.ColumnStyles.Add(new ColumnStyle(SizeType.Percent, 100F));
            tableLayoutPanel1.Controls.Add(displayNameLabel, 0, 0);
            tableLayoutPanel1.Controls.Add(itemsComboBox, 1, 0);
            tableLayoutPanel1.Controls.Add(updateListButton, 2, 0);
            tableLayoutPanel1.Dock = DockStyle.Top;
            tableLayoutPanel1.Location = new Point(0, 0);
            tableLayoutPanel1.MinimumSize = new Size(350, 25);
            tableLayoutPanel1.Name = "tableLayoutPanel1";
            tableLayoutPanel1.RowCount = 1;
            tableLayoutPanel1.RowStyles.Add(new RowStyle(SizeType.Percent, 50F));
            tableLayoutPanel1.Size = new Size(450, 25);
            tableLayoutPanel1.TabIndex = 2;

            displayNameLabel.Anchor = AnchorStyles.Left;
            displayNameLabel.AutoSize = true;
            displayNameLabel.Location = new Point(12, 6);
            displayNameLabel.Margin = new Padding(12, 0, 3, 0);
            displayNameLabel.Name = "displayNameLabel";
            displayNameLabel.Size = new Size(69, 13);
            displayNameLabel.TabIndex = 0;
            displayNameLabel.Text = "DisplayName";

            itemsComboBox.Anchor = AnchorStyles.Left | AnchorStyles.Right;
            itemsComboBox.CausesValidation = false;
            itemsComboBox.DropDownStyle = ComboBoxStyle.DropDownList;
            itemsComboBox.FormattingEnabled = true;
            itemsComboBox.Location = new Point(149, 3);
            itemsComboBox.Margin = new Padding(3, 2, 3, 0);
            itemsComboBox.Name = "itemsComboBox";
            itemsComboBox.Size = new Size(175, 21);
            itemsComboBox.TabIndex = 1;

            updateListButton.Anchor = AnchorStyles.None;
            updateListButton.FlatStyle = FlatStyle.Flat;
            updateListButton.Image = Resources.sync_alt;
            updateListButton.Location = new Point(327, 1);
            updateListButton.Margin = new Padding(0);
            updateListButton.Name = "updateListButton";
            updateListButton.Size = new Size(24, 23);
            updateListButton.TabIndex = 2;
            updateListButton.UseVisualStyleBackColor = true;
            updateListButton.Visible = false;

            AutoScaleDimensions = new SizeF(6F, 13F);
            AutoScaleMode = AutoScaleMode.Font;
            AutoSizeMode = AutoSizeMode.GrowAndShrink;
            Controls.Add(tableLayoutPanel1);
            Name = "ListSelectorPanel";
            Size = new Size(450, 25);

            tableLayoutPanel1.ResumeLayout(false);
            tableLayoutPanel1.PerformLayout();
            ResumeLayout(false);
        }

        #endregion
    }
}
