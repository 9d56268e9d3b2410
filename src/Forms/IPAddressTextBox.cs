using System.Windows.Forms;
using System;
using System.Linq;
using System.Net;
using System.ComponentModel;

namespace PelroLia.Forms
{
#pragma warning disable CA1416 // Validate platform compatibility
    /// <summary>
    /// Text box that only keeps text which parses as an IP address; the last valid address is held
    /// separately and restored on leaving.
    /// </summary>
    public class IPAddressTextBox : TextBox
    {
        /// <summary>
        /// The windows value for paste messages.
        /// </summary>
        private const int WM_PASTE = 0x0302;

        /// <summary>
        /// Indicates when there are updates happening to the text of the edit box so that OnTextChanged can be handled.
        /// </summary>
        private bool _updating;

        /// <summary>
        /// The internal variable for the IP address.
        /// </summary>
        private IPAddress? _address;

        /// <summary>
        /// Gets or sets the ip address value that is currently in the control.
        /// </summary>
        [Browsable(false)]
        [DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
        public IPAddress? IPAddress
        {
            get => _address;
            set
            {
                if (value == null)
                    throw new ArgumentNullException(nameof(IPAddress));

                // value is already known to be non-null here.
                _address = value ?? System.Net.IPAddress.Any;
                UpdateText();
            }
        }

        /// <summary>
        /// Gets or sets the textbox's displayed string, which has to be a valid IP address format "n.n.n.n"
        /// Where n is a value from 0-255.  Invalid values will not be parsed.
        /// </summary>
        [DefaultValue("0.0.0.0")]
        public override string Text
        {
            get => base.Text;
            set => base.Text = value;
        }

        public IPAddressTextBox() => _address = System.Net.IPAddress.Any;

        /// <summary>
        /// Parses the text for a valid an IP address and assigns it to the address property.
        /// </summary>
        /// <param name="e">The event data</param>
        protected override void OnTextChanged(EventArgs e)
        {
            // Skipped while UpdateText writes the text, so rewriting it from the address does not
            // parse it back.
            if (!_updating) UpdateAddress(Text);
            base.OnTextChanged(e);
        }

        /// <summary>
        /// Handles the KeyPress event for the textbox, which is limited to just 0-9, '.' and backspace.
        /// </summary>
        /// <param name="e">The KeyPressEventArgs</param>
        protected override void OnKeyPress(KeyPressEventArgs e)
        {
            base.OnKeyPress(e);
            // Ctrl combinations pass through so shortcuts such as copy and select-all keep
            // working.
            if ((ModifierKeys & Keys.Control) != 0) return;

            const string allowed = "\b0123456789.";
            // A fourth dot is refused because a dotted address has at most three.
            e.Handled |= e.KeyChar == '.' && Text.Count(x => x == '.') >= 3;
            e.Handled |= allowed.IndexOf(e.KeyChar) == -1;
        }

        /// <summary>
        /// Restores the text to the stored IP address when the control loses focus.
        /// </summary>
        /// <param name="e">The event data</param>
        protected override void OnLeave(EventArgs e)
        {
            UpdateText();
            base.OnLeave(e);
        }

        /// <summary>
        /// Handles the window paste commmand.
        /// </summary>
        /// <param name="m">The Windows Message</param>
        protected override void WndProc(ref Message m)
        {
            // Every message except paste goes to the normal handler; paste is handled here in
            // place of the default.
            if (m.Msg != WM_PASTE)
            {
                base.WndProc(ref m);
                return;
            }

            // Handle text pasted into the window.
            if (Clipboard.ContainsText()) PasteText(Clipboard.GetText(TextDataFormat.Text));
        }

        /// <summary>
        /// Handles the WM_PASTE event by inserting ip addresses into the current contents of the IP address text box.
        /// </summary>
        /// <param name="text">The text that should be pasted.</param>
        private void PasteText(string text)
        {
            // With text selected the caret is placed after the pasted text; with no selection 0
            // makes it fall back to the end of the text.
            var select = SelectionLength > 0 ? SelectionStart + text.Length : 0;
            var newText = Text.Substring(0, SelectionStart) + text + Text.Substring(SelectionStart + SelectionLength);
            var validAddress = UpdateAddress(newText);
            UpdateText();
            // If the combined text did not parse, the old address is shown again and the caret
            // goes to the end.
            Select(validAddress && select > 0 ? select : Text.Length, 0);
        }

        /// <summary>
        /// Parses the IP address from the given string.  If the string coresponds to a valid IP addres then
        /// the internal variable is updated, otherwise nothing happens.
        /// </summary>
        /// <param name="text">String containing the new IP address.</param>
        private bool UpdateAddress(string text)
        {
            // A trailing dot is padded with 0 so typing "192.168." still parses while partly
            // typed, as "192.168.0".
            if (text.Length > 0 && text[text.Length - 1] == '.')
                text += "0";

            // Invalid text leaves the stored address unchanged; the box then shows the old address
            // on leaving.
            var isValid = System.Net.IPAddress.TryParse(text, out var address);
            if (isValid) _address = address;
            return isValid;
        }

        /// <summary>
        /// Updates the text in the textbox to match the IP address that is stored internally.
        /// </summary>
        private void UpdateText()
        {
            _updating = true;
            Text = _address!.ToString();
            _updating = false;
        }
    }
#pragma warning restore CA1416 // Validate platform compatibility
}
