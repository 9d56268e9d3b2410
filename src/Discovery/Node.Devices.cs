/*
 * Draws one discovered device as a tree row of columns: checkbox, name, serial number, IP address
 * and, if enabled, password, status message and progress bar. It maps key and mouse input to the
 * check state and to password editing. CheckSizes collects the widest value of each column across
 * nodes into a shared list, and Draw reads that list so the columns line up. Draw also stores the
 * checkbox, password and row rectangles that the click handlers and repaint use, so input handling
 * depends on an earlier Draw. Checked and the view model's ReadyForUpdate are kept in sync both
 * ways through OnChecked and ItemPropertyChanged.
 */
namespace PelroLia.Discovery
{
    using System;
    using System.Collections.Generic;
    using System.ComponentModel;
    using System.Diagnostics;
    using System.Drawing;
    using System.Linq;
    using System.Windows.Forms;
    using System.Windows.Forms.VisualStyles;
    using PelroLia.Devices;
    using PelroLia.Forms;

    /// <summary>
    /// Node, that represents a device.
    /// </summary>
    class DiscoveryDeviceNode : DiscoveryNodeBase, ITreeNodeDrawing, ITreeNodeKeyboardEvents, ITreeNodeMouseEvents, ITreeNodeChecked, ITreeNodeSelect
    {
        /// <summary>
        /// Indexes into the shared column-width list that CheckSizes fills and Draw reads.
        /// </summary>
        private const int SerialNumberSizeId = 0;
        private const int IPAddressSizeId = 1;
        private const int TextSizeId = 2;
        private static readonly Color _ipConflictColor = Color.Goldenrod;

        private Rectangle _bounds;
        private Rectangle _passwordBounds;
        private Size _checkSize;
        private Point _checkPosition;
        private bool _checkEnabled;
        private bool _checkVisible;
        private bool _passwodVisible;

        public DiscoveryDeviceViewModel Item { get; }

        public DiscoveryDeviceNode(DiscoveryDeviceViewModel vm)
            : base(vm)
        {
            Item = vm;
            Text = Item.Text;
            // Unsupported devices are greyed, and Draw also disables their checkbox.
            DefaultForeColor = vm.Value.SupportedDevice 
                ? SystemColors.WindowText
                : SystemColors.GrayText;
            ResetForeColor();
            Checked = vm.ReadyForUpdate;
            Item.PropertyChanged += ItemPropertyChanged;
            Item.Progress.PropertyChanged += ProgressPropertyChanged;
        }

        public void Draw(DataTreeView treeView, DrawTreeNodeEventArgs e, Rectangle bounds, IList<int> sizes)
        {
            _bounds = bounds;
            var g = e.Graphics;
            var isSupported = Item.Value.SupportedDevice;
            _checkVisible = treeView.CheckboxVisible;
            _checkEnabled = treeView.CheckboxEnabled && isSupported;
            var stateVisible = treeView.StateVisible;

            var isChecked = Item.ReadyForUpdate;
            var isSelected = IsSelected;

            var fg = ForeColor;
            // Serial and IP text use the highlight color when selected, otherwise goldenrod on an
            // IP address conflict and grey in all other cases.
            var textColor = isSelected ? SystemColors.HighlightText : (Item.Value.IPAddressConflict ? _ipConflictColor : SystemColors.GrayText);
            var font = treeView.Font;
            var text = Text;
            var ipAdress = Item.IPAddress.ToString();
            var serialNumber = Item.SerialNumber ?? "";

            // Text is measured only when sizes is null; a non-null list shorter than three gives
            // ElementAtOrDefault's 0 instead.
            var textW = sizes?.ElementAtOrDefault(TextSizeId) ?? TextRenderer.MeasureText(text, font).Width;
            var serialW = sizes?.ElementAtOrDefault(SerialNumberSizeId) ?? TextRenderer.MeasureText(serialNumber, font).Width;
            var ipW = sizes?.ElementAtOrDefault(IPAddressSizeId) ?? TextRenderer.MeasureText(ipAdress, font).Width;


            //Draw checkbox
            if (_checkVisible)
            {
                _checkSize = CheckBoxRenderer.GetGlyphSize(g, CheckBoxState.CheckedNormal);
                var checkState = _checkEnabled
                    ? isChecked ? CheckBoxState.CheckedNormal : CheckBoxState.UncheckedNormal
                    : isChecked ? CheckBoxState.CheckedDisabled : CheckBoxState.UncheckedDisabled;
                var checkX = bounds.X + 3;
                // Centres the glyph using the event's row height, with a 3 px left margin.
                var checkY = bounds.Y + e.Bounds.Height / 2 - _checkSize.Height / 2;
                _checkPosition = new Point(checkX, checkY);
                if (isSelected)
                {
                    using (var brush = new SolidBrush(treeView.BackColor))
                    {
                        // Paints the tree background over the checkbox strip (glyph width plus 3 +
                        // 3 px) so the selection highlight does not show behind the checkbox.
                        g.FillRectangle(brush, new Rectangle(_bounds.X, _bounds.Y, _checkSize.Width + 3 + 3, _bounds.Height));
                    }
                }
                CheckBoxRenderer.DrawCheckBox(g, _checkPosition, checkState);
                // The remaining area starts 3 px right of the glyph.
                bounds = new Rectangle(_checkPosition.X + _checkSize.Width + 3, bounds.Y, bounds.Right - _checkPosition.X - _checkSize.Width - 3, bounds.Height);
            }

            // Each column gap is 3 + 3 px. Example: text 200, serial 80, IP 90 needs 382 px; with
            // 300 px available the text gets 300 - 90 - 6 - 80 - 6 = 118, and with 200 px it would
            // get 18, so it is raised to 60 and the row overflows.
            var mustBeW = textW + 3 + 3 + serialW + 3 + 3 + ipW;
            if (bounds.Width < mustBeW)
            {
                textW = bounds.Width - ipW - 3 - 3 - serialW - 3 - 3;
                textW = Math.Max(60, textW);
            }

            //Draw names
            var namesP = new Point(bounds.X - 1, bounds.Y + 1);
            // Each column is 3 px wider than its measured width and starts 3 px after the previous
            // one's right edge.
            bounds = new Rectangle(namesP, new Size(textW + 3, bounds.Height));
            TextRenderer.DrawText(g, text, font, bounds, fg, TextFormatFlags.EndEllipsis | TextFormatFlags.VerticalCenter);
            bounds = new Rectangle(bounds.Right + 3, bounds.Y, serialW + 3, bounds.Height);
            TextRenderer.DrawText(g, serialNumber, font, bounds, textColor, TextFormatFlags.VerticalCenter);
            bounds = new Rectangle(bounds.Right + 3, bounds.Y, ipW + 3, bounds.Height);
            // The IP column's space is always reserved, but its text is drawn only for Ethernet
            // devices, so columns stay aligned.
            if (Item.IsEth)
            {
                TextRenderer.DrawText(g, ipAdress, font, bounds, textColor, TextFormatFlags.VerticalCenter);
            }

            if (stateVisible)
            {
                _passwodVisible = isSupported && Item.PasswordColumnVisible;
                //Draw password
                if (_passwodVisible)
                {
                    // An edited password takes precedence over the device's default one, and it is
                    // masked with one bullet per character.
                    var password = string.IsNullOrEmpty(Item.Password) ? Item.Value.Device.Password : Item.Password;
                    if (!Item.ShowPassword)
                    {
                        password = string.Join("", Enumerable.Repeat('•', password.Length));
                    }
                    var passwordX = bounds.Right + 3;
                    // The password column is at most 60 px wide and is narrower when less room
                    // remains up to the row's right edge.
                    var passwordW = Math.Min(60, _bounds.Right - passwordX);
                    bounds = new Rectangle(passwordX, bounds.Y, passwordW, bounds.Height);
                    TextRenderer.DrawText(g, password, font, bounds, fg, TextFormatFlags.EndEllipsis | TextFormatFlags.VerticalCenter);
                    _passwordBounds = bounds;
                }

                //Draw message/error + progress
                var messageColor = fg;
                var message = Item.Message;
                // With no status message, the error message is shown in red, except on a selected
                // row where the highlight text color is kept.
                if (string.IsNullOrEmpty(message))
                {
                    message = Item.ErrorMessage;
                    if (!isSelected)
                    {
                        messageColor = Color.Red;
                    }
                }
                var messageX = bounds.Right + 3;

                // Example: row right edge 800, messageX 500, progress visible gives a first
                // progressX of 740, so messageW = 240, progressX = 746 and progressW = 54. With
                // messageX 760, messageW is raised to 60, progressW becomes -26, and the bar is
                // skipped by the check below.
                var progressW = Item.Progress.IsVisible ? 60 : 0;
                var progressX = _bounds.Right - progressW;
                var messageW = Math.Max(60, progressX - messageX);
                progressX = messageX + messageW + 3 + 3;
                progressW = _bounds.Right - progressX;

                bounds = new Rectangle(messageX, bounds.Y, messageW, bounds.Height);
                TextRenderer.DrawText(g, message, font, bounds, messageColor, TextFormatFlags.EndEllipsis | TextFormatFlags.VerticalCenter);
                if (progressW > 15 && Item.Progress.IsVisible)
                {
                    bounds = new Rectangle(progressX, bounds.Y + 1, progressW, bounds.Height - 4);
                    ProgressBarRenderer.DrawHorizontalBar(g, bounds);
                    // The fill is proportional to ProgressValue on a 0 to 100 scale; for example,
                    // progressW 54 at 50 gives (54 - 2) / 100 * 50 = 26 px.
                    var progressItemW = (progressW - 2) / 100.0 * Item.Progress.ProgressValue;
                    bounds = new Rectangle(progressX + 1, bounds.Y + 1, (int)progressItemW, bounds.Height - 2);
                    ProgressBarRenderer.DrawHorizontalChunks(g, bounds);
                }
            }


            // Keeps the row rectangle only up to the last drawn column, which is the area
            // InvalidateHostTree repaints.
            _bounds = new Rectangle(_bounds.X, _bounds.Y, bounds.Right - _bounds.Left, _bounds.Height);
        }


        /// <summary>
        /// Calls are removed by the compiler unless DEBUG is defined, and the body is empty.
        /// </summary>
        [Conditional("DEBUG")]
        private static void DrawBounds(Graphics g, Pen pen, Rectangle bounds)
        {
        }

        public void CheckSizes(DataTreeView treeView, IList<int> sizes)
        {
            // Name width has a 60 px minimum, the same floor Draw uses when it shrinks the name
            // column.
            var textW = Math.Max(60, TextRenderer.MeasureText(Text, treeView.Font).Width);
            var serialW = TextRenderer.MeasureText(Item.SerialNumber, treeView.Font).Width;
            var ipW = TextRenderer.MeasureText(Item.IPAddress.ToString(), treeView.Font).Width;

            // Pads the shared list to three entries so the indexed writes below cannot go out of
            // range.
            while (sizes.Count < 3)
            {
                sizes.Add(0);
            }

            sizes[TextSizeId] = Math.Max(sizes[TextSizeId], textW);
            sizes[SerialNumberSizeId] = Math.Max(sizes[SerialNumberSizeId], serialW);
            sizes[IPAddressSizeId] = Math.Max(sizes[IPAddressSizeId], ipW);
        }

        private void ItemPropertyChanged(object sender, PropertyChangedEventArgs e)
        {
            // Mirrors the model's flag into the node's check state; the row is not repainted while
            // EthSettingsChanged is set.
            if (e.PropertyName == nameof(DiscoveryDeviceViewModel.ReadyForUpdate))
            {
                Checked = Item.ReadyForUpdate;
            }
            if (Item.EthSettingsChanged)
                return;
            InvalidateHostTree();
        }

        private void ProgressPropertyChanged(object sender, PropertyChangedEventArgs e)
        {
            InvalidateHostTree();
        }

        private void InvalidateHostTree()
        {
            // Invalidating before the tree's window handle exists is skipped.
            if (TreeView != null && TreeView.IsHandleCreated)
            {
                TreeView.Invalidate(_bounds);
            }
        }

        public void OnChecked(TreeViewEventArgs e)
        {
            // Writing the model raises its PropertyChanged, which sets Checked back to the same
            // value.
            Item.ReadyForUpdate = Checked;
        }

        public override void Dispose()
        {
            // Detaches the handlers added in the constructor so the view model's events no longer
            // reference this node.
            Item.PropertyChanged -= ItemPropertyChanged;
            Item.Progress.PropertyChanged -= ProgressPropertyChanged;
            base.Dispose();
        }

        public void OnBeforeSelected(TreeViewCancelEventArgs e)
        {
            // Pending Ethernet settings are applied before the selection moves away; if the item
            // then has UpdateEnabled false the selection change is cancelled, otherwise the item
            // is refreshed.
            if (Item.EthSettingsChanged)
            {
                Item.Apply(DiscoveryManager.Current);
                if (!Item.UpdateEnabled)
                {
                    e.Cancel = true;
                    return;
                }
                Item.Refresh();
            }
        }

        public void OnAfterSelect(TreeViewEventArgs e)
        {
        }

        public void OnKeyPress(KeyPressEventArgs e)
        {
            // The space key toggles only when the checkbox is both shown and enabled, the same
            // rule as the mouse handlers.
            if (_checkVisible && _checkEnabled && e.KeyChar == ' ')
            {
                Checked = !Checked;
            }
        }

        public void OnClick(TreeNodeMouseClickEventArgs e)
        {
            if (_checkVisible && _checkEnabled)
            {
                // Hit-tests against the glyph position and size recorded by the last Draw.
                var checkRect = new Rectangle(_checkPosition, _checkSize);
                if (checkRect.Contains(e.Location))
                {
                    Checked = !Checked;
                }
            }
        }

        public void OnDoubleClick(TreeNodeMouseClickEventArgs e)
        {
            if (_checkVisible && _checkEnabled)
            {
                // A double-click on the password column opens a dialog titled with the path,
                // serial number and, for Ethernet devices, the IP address, and stores the new
                // password only on OK; a double-click anywhere else toggles the check.
                if (_passwodVisible && _passwordBounds.Contains(e.Location))
                {
                    var name = $"{FullPath} {Item.SerialNumber}";
                    if (Item.IsEth)
                    {
                        name += $" {Item.IPAddress}";
                    }
                    using (var dlg = new PasswordForm(name, Item.Password, string.Empty) { Buttons = MessageBoxButtons.OKCancel })
                    {
                        if (dlg.ShowDialog() != DialogResult.OK)
                        {
                            return;
                        }
                        Item.Password = dlg.Password;
                    }
                }
                else
                {
                    Checked = !Checked;
                }
            }
        }

        public void OnMouseDown(MouseEventArgs e)
        {
        }

        public void OnMouseUp(MouseEventArgs e)
        {
        }

        public void OnMouseLeave(EventArgs e)
        {
        }

    }
}
