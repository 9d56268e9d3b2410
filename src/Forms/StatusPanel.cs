/*
 * Hosts a status line, an error banner and a progress bar in a container docked to the bottom,
 * with the labels driven by a StatusViewModel that the panel creates for itself.
 */
using System.Windows.Forms;
using System.Drawing;
using PelroLia.ViewModels;

namespace PelroLia.Forms
{
    public class StatusPanel: UserControl
    {
        #region Private fields

        private System.ComponentModel.IContainer? components;

        private Panel container;

        private Label exceptionLabel;

        private ProgressBar progressBar;

        private Label statusLabel;

        #endregion

        #region Public properties

        public StatusViewModel ViewModel { get; }

        #endregion

        #region Constructors

        public StatusPanel()
        {
            InitializeComponent();
            // Built after InitializeComponent because the bindings below need the labels to exist;
            // the error banner shows only while ErrorMessageVisible is true.
            ViewModel = new StatusViewModel(this);
            statusLabel.AddBinding(ViewModel.CreateTextBinding(nameof(ViewModel.Message)));
            exceptionLabel.AddBinding(ViewModel.CreateTextBinding(nameof(ViewModel.ErrorMessage)));
            exceptionLabel.AddBinding(ViewModel.CreateBinding(nameof(exceptionLabel.Visible), nameof(ViewModel.ErrorMessageVisible)));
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
            container = new Panel();
            exceptionLabel = new Label();
            progressBar = new ProgressBar();
            statusLabel = new Label();
            container.SuspendLayout();
            SuspendLayout();

            container.Controls.Add(exceptionLabel);
            container.Controls.Add(progressBar);
            container.Controls.Add(statusLabel);
            container.Dock = DockStyle.Bottom;
            container.Location = new Point(0, 0);
            container.Margin = new Padding(0);
            container.Name = "container";
            container.Size = new Size(645, 32);
            container.TabIndex = 8;

            exceptionLabel.AutoSize = true;
            exceptionLabel.BackColor = SystemColors.Highlight;
            exceptionLabel.Dock = DockStyle.Bottom;
            exceptionLabel.ForeColor = SystemColors.Window;
            exceptionLabel.ImeMode = ImeMode.NoControl;
            exceptionLabel.Location = new Point(0, 5);
            exceptionLabel.MinimumSize = new Size(350, 27);
            exceptionLabel.Name = "exceptionLabel";
            exceptionLabel.Padding = new Padding(3);
            exceptionLabel.Size = new Size(350, 27);
            exceptionLabel.TabIndex = 0;
            exceptionLabel.Text = "ExceptionMessageLabel";
            exceptionLabel.Visible = false;

            progressBar.Anchor = AnchorStyles.Left;
            progressBar.ImeMode = ImeMode.NoControl;
            progressBar.Location = new Point(416, 7);
            progressBar.Name = "progressBar";
            progressBar.Size = new Size(180, 20);
            progressBar.TabIndex = 1;

            statusLabel.AutoSize = true;
            statusLabel.ImeMode = ImeMode.NoControl;
            statusLabel.Location = new Point(3, 8);
            statusLabel.Name = "statusLabel";
            statusLabel.Size = new Size(63, 13);
            statusLabel.TabIndex = 0;
            statusLabel.Text = "StatusLabel";
            statusLabel.TextAlign = ContentAlignment.MiddleLeft;

            AutoScaleDimensions = new SizeF(6F, 13F);
            AutoScaleMode = AutoScaleMode.Font;
            AutoSize = true;
            Controls.Add(container);
            Margin = new Padding(0);
            Name = "StatusPanel";
            Size = new Size(645, 32);

            container.ResumeLayout(false);
            container.PerformLayout();
            ResumeLayout(false);
        }

        #endregion
    }
}
