/*
 * A password field made of a borderless text box and a flat toggle button in a two-column panel,
 * with the text masked by default. The button's checked state drives the mask. Pressing the mouse,
 * Space or Return checks it and shows the text. Mouse up, any key up or leaving the button
 * unchecks it and hides the text again. Text, MaxLength and the selection methods forward to the
 * inner text box, whose TextChanged is re-raised as this control's.
 */
using System;
using System.Windows.Forms;
using System.ComponentModel;
using System.Drawing;

namespace PelroLia.Forms
{
    public class PasswordTextBox : UserControl
    {
        public PasswordTextBox()
        {
            InitializeComponent();
            if (!DesignMode) {
                // The eye image is loaded only outside the designer.
                revealButton.Image = SolvoZa.Forms.Dpi.GetImage(PelroLia.Properties.Resources.eye, PelroLia.Properties.Resources.eye_large);
            }
            revealButton.SizeChanged += (s, e) => FixHighDpiButtonSize();
            textBox.TextChanged += (s, e) => OnTextChanged(e);
            revealButton.CheckedChanged += OnRevealButtonCheckedChanged;
            revealButton.MouseDown += RevealButtonPress;
            revealButton.MouseUp += RevealButtonRelease;
            revealButton.KeyDown += RevealButtonKeyDown;
            revealButton.KeyUp += RevealButtonRelease;
            revealButton.Leave += RevealButtonRelease;
        }

        private void FixHighDpiButtonSize()
        {
            // At a DPI scale of 1 the designer size is kept. The flag stops re-entry, since
            // setting Height raises SizeChanged again. For example, a text box 13 pixels high
            // gives a 20-pixel button.
            if (SolvoZa.Forms.Dpi.DipSize == 1 || _fixingHighDpiButtonSize) {
                return;
            }
            _fixingHighDpiButtonSize = true;
            revealButton.Height = textBox.Height + 7;
            _fixingHighDpiButtonSize = false;
        }

        /// <summary>
        /// These defaults equal the margin and size set in InitializeComponent.
        /// </summary>
        protected override Padding DefaultMargin { get { return new Padding(3, 0, 3, 0); } }
        protected override Size DefaultMinimumSize { get { return new Size(278, 23); } }
        [DefaultValue(32)]
        public int MaxLength {
            get {
                return textBox.MaxLength;
            }
            set {
                textBox.MaxLength = value;
            }
        }
        [Bindable(true)]
        public override string Text {
            get {
                return textBox.Text;
            }
            set {
                textBox.Text = value;
            }
        }
        public void Select(int start, int length)
        {
            textBox.Select(start, length);
        }
        public void SelectAll()
        {
            textBox.SelectAll();
        }
        private void RevealButtonKeyDown(object sender, KeyEventArgs e)
        {
            if (e.KeyCode == Keys.Space || e.KeyCode == Keys.Return) {
                revealButton.Checked = true;
            }
        }
        private void RevealButtonPress(object sender, EventArgs e)
        {
            this.SuspendDrawing();
            revealButton.Checked = true;
            this.ResumeDrawing();
        }
        private void RevealButtonRelease(object sender, EventArgs e)
        {
            this.SuspendDrawing();
            revealButton.Checked = false;
            this.ResumeDrawing();
        }
        /// <summary>
        /// Checked means revealed, so the system password character is turned off while the button
        /// is held.
        /// </summary>
        private void OnRevealButtonCheckedChanged(object sender, EventArgs e)
        {
            textBox.UseSystemPasswordChar = !revealButton.Checked;
        }

        private void InitializeComponent()
        {
            this.passwordBoxPanel = new System.Windows.Forms.TableLayoutPanel();
            this.textBox = new System.Windows.Forms.TextBox();
            this.revealButton = new System.Windows.Forms.RadioButton();
            this.passwordBoxPanel.SuspendLayout();
            this.SuspendLayout();
            // 
            // passwordBoxPanel
            // 
            this.passwordBoxPanel.BackColor = System.Drawing.SystemColors.Window;
            this.passwordBoxPanel.BorderStyle = System.Windows.Forms.BorderStyle.FixedSingle;
            this.passwordBoxPanel.ColumnCount = 2;
            this.passwordBoxPanel.ColumnStyles.Add(new System.Windows.Forms.ColumnStyle(System.Windows.Forms.SizeType.Percent, 100F));
            this.passwordBoxPanel.ColumnStyles.Add(new System.Windows.Forms.ColumnStyle(System.Windows.Forms.SizeType.Absolute, 23F));
            this.passwordBoxPanel.Controls.Add(this.textBox, 0, 0);
            this.passwordBoxPanel.Controls.Add(this.revealButton, 1, 0);
            this.passwordBoxPanel.Dock = System.Windows.Forms.DockStyle.Fill;
            this.passwordBoxPanel.Location = new System.Drawing.Point(0, 0);
            this.passwordBoxPanel.Name = "passwordBoxPanel";
            this.passwordBoxPanel.RowCount = 1;
            this.passwordBoxPanel.RowStyles.Add(new System.Windows.Forms.RowStyle(System.Windows.Forms.SizeType.Percent, 100F));
            this.passwordBoxPanel.RowStyles.Add(new System.Windows.Forms.RowStyle(System.Windows.Forms.SizeType.Absolute, 21F));
            this.passwordBoxPanel.Size = new System.Drawing.Size(278, 23);
            this.passwordBoxPanel.TabIndex = 1;
            // 
            // textBox
            // 
            this.textBox.Anchor = ((System.Windows.Forms.AnchorStyles)((System.Windows.Forms.AnchorStyles.Left | System.Windows.Forms.AnchorStyles.Right)));
            this.textBox.BorderStyle = System.Windows.Forms.BorderStyle.None;
            this.textBox.Location = new System.Drawing.Point(2, 4);
            this.textBox.Margin = new System.Windows.Forms.Padding(2, 1, 2, 1);
            this.textBox.MaxLength = 32;
            this.textBox.Name = "textBox";
            this.textBox.Size = new System.Drawing.Size(249, 13);
            this.textBox.TabIndex = 0;
            this.textBox.UseSystemPasswordChar = true;
            // 
            // revealButton
            // 
            this.revealButton.Anchor = ((System.Windows.Forms.AnchorStyles)((((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Bottom) 
            | System.Windows.Forms.AnchorStyles.Left) 
            | System.Windows.Forms.AnchorStyles.Right)));
            this.revealButton.Appearance = System.Windows.Forms.Appearance.Button;
            this.revealButton.BackColor = System.Drawing.SystemColors.Window;
            this.revealButton.FlatAppearance.BorderSize = 0;
            this.revealButton.FlatStyle = System.Windows.Forms.FlatStyle.Flat;
            this.revealButton.ForeColor = System.Drawing.SystemColors.Window;
            this.revealButton.ImeMode = System.Windows.Forms.ImeMode.NoControl;
            this.revealButton.Location = new System.Drawing.Point(253, 0);
            this.revealButton.Margin = new System.Windows.Forms.Padding(0);
            this.revealButton.Name = "revealButton";
            this.revealButton.Size = new System.Drawing.Size(23, 21);
            this.revealButton.TabIndex = 0;
            this.revealButton.UseVisualStyleBackColor = false;
            // 
            // PasswordTextBox
            // 
            this.Controls.Add(this.passwordBoxPanel);
            this.Margin = new System.Windows.Forms.Padding(3, 0, 3, 0);
            this.Name = "PasswordTextBox";
            this.Size = new System.Drawing.Size(278, 23);
            this.passwordBoxPanel.ResumeLayout(false);
            this.passwordBoxPanel.PerformLayout();
            this.ResumeLayout(false);

        }

        private TableLayoutPanel passwordBoxPanel;
        private TextBox textBox;
        private RadioButton revealButton;
        private bool _fixingHighDpiButtonSize;
    }
}
