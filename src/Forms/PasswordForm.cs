/*
 * A modal password prompt with a message line, a password box and a row of dialog buttons whose
 * DialogResult values close the form. The text constructors chain to the default one and set the
 * caption and the initial password. The longest one also sets the message, turning null into an
 * empty string. Buttons chooses between a Yes/No/Cancel set and an OK/Cancel set and assigns the
 * matching Enter-key button. Until Buttons is set, all four buttons are visible.
 */
namespace PelroLia.Forms
{
    public class PasswordForm : System.Windows.Forms.Form
    {
        public PasswordForm()
        {
            InitializeComponent();
        }
        public PasswordForm(string text, string password) : this()
        {
            this.Text = text;
            this.Password = password;
        }
        public PasswordForm(string text, string password, string message) : this(text, password)
        {
            this.Message = message ?? "";
        }

        protected override void OnLoad(System.EventArgs e)
        {
            // Selecting the whole prefilled password on load lets the first keystroke replace it.
            base.OnLoad(e);
            passwordBox.SelectAll();
        }

        /// <summary>
        /// Clean up any resources being used.
        /// </summary>
        protected override void Dispose(bool disposing)
        {
            if (disposing && (components != null)) {
                components.Dispose();
            }
            base.Dispose(disposing);
        }

        /// <summary>
        /// Required method for Designer support - do not modify
        /// the contents of this method with the code editor.
        /// </summary>
        private void InitializeComponent()
        {
            this.buttonsPanel = new System.Windows.Forms.TableLayoutPanel();
            this.yesButton = new System.Windows.Forms.Button();
            this.cancelButton = new System.Windows.Forms.Button();
            this.noButton = new System.Windows.Forms.Button();
            this.okButton = new System.Windows.Forms.Button();
            this.inputPanel = new System.Windows.Forms.TableLayoutPanel();
            this.messageLabel = new System.Windows.Forms.Label();
            this.passwordLabel = new System.Windows.Forms.Label();
            this.passwordBox = new PelroLia.Forms.PasswordTextBox();
            this.buttonsPanel.SuspendLayout();
            this.inputPanel.SuspendLayout();
            this.SuspendLayout();
            // 
            // buttonsPanel
            // 
            this.buttonsPanel.AutoSize = true;
            this.buttonsPanel.AutoSizeMode = System.Windows.Forms.AutoSizeMode.GrowAndShrink;
            this.buttonsPanel.ColumnCount = 6;
            this.buttonsPanel.ColumnStyles.Add(new System.Windows.Forms.ColumnStyle(System.Windows.Forms.SizeType.Percent, 50F));
            this.buttonsPanel.ColumnStyles.Add(new System.Windows.Forms.ColumnStyle());
            this.buttonsPanel.ColumnStyles.Add(new System.Windows.Forms.ColumnStyle());
            this.buttonsPanel.ColumnStyles.Add(new System.Windows.Forms.ColumnStyle());
            this.buttonsPanel.ColumnStyles.Add(new System.Windows.Forms.ColumnStyle());
            this.buttonsPanel.ColumnStyles.Add(new System.Windows.Forms.ColumnStyle(System.Windows.Forms.SizeType.Percent, 50F));
            this.buttonsPanel.Controls.Add(this.yesButton, 2, 0);
            this.buttonsPanel.Controls.Add(this.cancelButton, 4, 0);
            this.buttonsPanel.Controls.Add(this.noButton, 3, 0);
            this.buttonsPanel.Controls.Add(this.okButton, 1, 0);
            this.buttonsPanel.Dock = System.Windows.Forms.DockStyle.Bottom;
            this.buttonsPanel.Location = new System.Drawing.Point(0, 72);
            this.buttonsPanel.Name = "buttonsPanel";
            this.buttonsPanel.RowCount = 2;
            this.buttonsPanel.RowStyles.Add(new System.Windows.Forms.RowStyle());
            this.buttonsPanel.RowStyles.Add(new System.Windows.Forms.RowStyle(System.Windows.Forms.SizeType.Absolute, 7F));
            this.buttonsPanel.Size = new System.Drawing.Size(529, 37);
            this.buttonsPanel.TabIndex = 1;
            // 
            // yesButton
            // 
            this.yesButton.Anchor = System.Windows.Forms.AnchorStyles.Right;
            this.yesButton.DialogResult = System.Windows.Forms.DialogResult.Yes;
            this.yesButton.ImeMode = System.Windows.Forms.ImeMode.NoControl;
            this.yesButton.Location = new System.Drawing.Point(171, 3);
            this.yesButton.Name = "yesButton";
            this.yesButton.Size = new System.Drawing.Size(90, 24);
            this.yesButton.TabIndex = 1;
            this.yesButton.Text = "Да";
            this.yesButton.UseVisualStyleBackColor = true;
            // 
            // cancelButton
            // 
            this.cancelButton.Anchor = System.Windows.Forms.AnchorStyles.Left;
            this.cancelButton.DialogResult = System.Windows.Forms.DialogResult.Cancel;
            this.cancelButton.ImeMode = System.Windows.Forms.ImeMode.NoControl;
            this.cancelButton.Location = new System.Drawing.Point(363, 3);
            this.cancelButton.Name = "cancelButton";
            this.cancelButton.Size = new System.Drawing.Size(90, 24);
            this.cancelButton.TabIndex = 3;
            this.cancelButton.Text = "Отмена";
            this.cancelButton.UseVisualStyleBackColor = true;
            // 
            // noButton
            // 
            this.noButton.Anchor = System.Windows.Forms.AnchorStyles.Left;
            this.noButton.DialogResult = System.Windows.Forms.DialogResult.No;
            this.noButton.ImeMode = System.Windows.Forms.ImeMode.NoControl;
            this.noButton.Location = new System.Drawing.Point(267, 3);
            this.noButton.Name = "noButton";
            this.noButton.Size = new System.Drawing.Size(90, 24);
            this.noButton.TabIndex = 2;
            this.noButton.Text = "Нет";
            this.noButton.UseVisualStyleBackColor = true;
            // 
            // okButton
            // 
            this.okButton.Anchor = System.Windows.Forms.AnchorStyles.Right;
            this.okButton.DialogResult = System.Windows.Forms.DialogResult.OK;
            this.okButton.ImeMode = System.Windows.Forms.ImeMode.NoControl;
            this.okButton.Location = new System.Drawing.Point(75, 3);
            this.okButton.Name = "okButton";
            this.okButton.Size = new System.Drawing.Size(90, 24);
            this.okButton.TabIndex = 0;
            this.okButton.Text = "OK";
            this.okButton.UseVisualStyleBackColor = true;
            // 
            // inputPanel
            // 
            this.inputPanel.ColumnCount = 4;
            this.inputPanel.ColumnStyles.Add(new System.Windows.Forms.ColumnStyle(System.Windows.Forms.SizeType.Absolute, 9F));
            this.inputPanel.ColumnStyles.Add(new System.Windows.Forms.ColumnStyle(System.Windows.Forms.SizeType.Absolute, 75F));
            this.inputPanel.ColumnStyles.Add(new System.Windows.Forms.ColumnStyle(System.Windows.Forms.SizeType.Percent, 100F));
            this.inputPanel.ColumnStyles.Add(new System.Windows.Forms.ColumnStyle(System.Windows.Forms.SizeType.Absolute, 9F));
            this.inputPanel.Controls.Add(this.messageLabel, 1, 1);
            this.inputPanel.Controls.Add(this.passwordLabel, 1, 3);
            this.inputPanel.Controls.Add(this.passwordBox, 2, 3);
            this.inputPanel.Dock = System.Windows.Forms.DockStyle.Fill;
            this.inputPanel.Location = new System.Drawing.Point(0, 0);
            this.inputPanel.Name = "inputPanel";
            this.inputPanel.RowCount = 5;
            this.inputPanel.RowStyles.Add(new System.Windows.Forms.RowStyle(System.Windows.Forms.SizeType.Percent, 50F));
            this.inputPanel.RowStyles.Add(new System.Windows.Forms.RowStyle());
            this.inputPanel.RowStyles.Add(new System.Windows.Forms.RowStyle(System.Windows.Forms.SizeType.Absolute, 5F));
            this.inputPanel.RowStyles.Add(new System.Windows.Forms.RowStyle(System.Windows.Forms.SizeType.Absolute, 24F));
            this.inputPanel.RowStyles.Add(new System.Windows.Forms.RowStyle(System.Windows.Forms.SizeType.Percent, 50F));
            this.inputPanel.Size = new System.Drawing.Size(529, 72);
            this.inputPanel.TabIndex = 2;
            // 
            // messageLabel
            // 
            this.messageLabel.Anchor = System.Windows.Forms.AnchorStyles.Left;
            this.messageLabel.AutoSize = true;
            this.inputPanel.SetColumnSpan(this.messageLabel, 2);
            this.messageLabel.ImeMode = System.Windows.Forms.ImeMode.NoControl;
            this.messageLabel.Location = new System.Drawing.Point(12, 15);
            this.messageLabel.Name = "messageLabel";
            this.messageLabel.Size = new System.Drawing.Size(199, 13);
            this.messageLabel.TabIndex = 2;
            this.messageLabel.Text = "Подтвердите изменение параметров:";
            // 
            // passwordLabel
            // 
            this.passwordLabel.Anchor = System.Windows.Forms.AnchorStyles.Left;
            this.passwordLabel.AutoSize = true;
            this.passwordLabel.ImeMode = System.Windows.Forms.ImeMode.NoControl;
            this.passwordLabel.Location = new System.Drawing.Point(21, 38);
            this.passwordLabel.Margin = new System.Windows.Forms.Padding(12, 0, 3, 0);
            this.passwordLabel.Name = "passwordLabel";
            this.passwordLabel.Size = new System.Drawing.Size(45, 13);
            this.passwordLabel.TabIndex = 2;
            this.passwordLabel.Text = "Пароль";
            // 
            // passwordBox
            // 
            this.passwordBox.Anchor = ((System.Windows.Forms.AnchorStyles)((System.Windows.Forms.AnchorStyles.Left | System.Windows.Forms.AnchorStyles.Right)));
            this.passwordBox.Location = new System.Drawing.Point(87, 33);
            this.passwordBox.MaxLength = 32;
            this.passwordBox.Name = "passwordBox";
            this.passwordBox.Size = new System.Drawing.Size(430, 23);
            this.passwordBox.TabIndex = 3;
            // 
            // PasswordForm
            // 
            this.AutoScaleDimensions = new System.Drawing.SizeF(6F, 13F);
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
            this.ClientSize = new System.Drawing.Size(529, 109);
            this.Controls.Add(this.inputPanel);
            this.Controls.Add(this.buttonsPanel);
            this.FormBorderStyle = System.Windows.Forms.FormBorderStyle.FixedSingle;
            this.MaximizeBox = false;
            this.MinimizeBox = false;
            this.Name = "PasswordForm";
            this.ShowIcon = false;
            this.ShowInTaskbar = false;
            this.StartPosition = System.Windows.Forms.FormStartPosition.CenterParent;
            this.Text = "PelroLia";
            this.buttonsPanel.ResumeLayout(false);
            this.inputPanel.ResumeLayout(false);
            this.inputPanel.PerformLayout();
            this.ResumeLayout(false);
            this.PerformLayout();
        }
        /// <summary>
        /// Forwards to the password box text; the box limits input to 32 characters.
        /// </summary>
        public string Password {
            get { return passwordBox.Text; }
            set { passwordBox.Text = value; }
        }
        /// <summary>
        /// Write-only; it replaces the designer's default prompt text.
        /// </summary>
        public string Message {
            set { messageLabel.Text = value; }
        }

        public System.Windows.Forms.MessageBoxButtons Buttons {
            set {
                // Any value other than YesNoCancel, including YesNo or RetryCancel, falls back to
                // OK plus Cancel.
                switch (value) {
                case System.Windows.Forms.MessageBoxButtons.YesNoCancel:
                    yesButton.Visible = true;
                    noButton.Visible = true;
                    okButton.Visible = false;
                    cancelButton.Visible = true;
                    AcceptButton = yesButton;
                    break;
                default:
                    yesButton.Visible = false;
                    noButton.Visible = false;
                    okButton.Visible = true;
                    cancelButton.Visible = true;
                    AcceptButton = okButton;
                    break;
                }
            }
        }
        private System.ComponentModel.IContainer components;
        private System.Windows.Forms.TableLayoutPanel buttonsPanel;
        private System.Windows.Forms.Button yesButton;
        private System.Windows.Forms.Button cancelButton;
        private System.Windows.Forms.Button noButton;
        private System.Windows.Forms.Button okButton;
        private System.Windows.Forms.TableLayoutPanel inputPanel;
        private System.Windows.Forms.Label messageLabel;
        private System.Windows.Forms.Label passwordLabel;
        private PasswordTextBox passwordBox;
    }
}
