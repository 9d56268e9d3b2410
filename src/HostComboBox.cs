/*
 * Combo box that draws NetworkDevice items with their serial number in a right-hand column. On
 * each drop-down, OnDropDown measures the widest serial and stores it. OnDrawItem uses that width
 * to split each item's bounds into a text area and a serial area. Other items are drawn across the
 * full bounds. OnDrawItem is called only when DrawMode is an owner-draw mode.
 */
using System;
using System.Drawing;
using System.Windows.Forms;

namespace PelroLia
{
    public class HostComboBox : ComboBox
    {
        /// <summary>
        /// Pixel width of the widest serial; it is 0 until the first drop-down and is recomputed on
        /// each one.
        /// </summary>
        private int _descriptionWidth;

        protected override void OnDropDown(EventArgs e)
        {
            _descriptionWidth = 0;
            for (int i = 0; i < Items.Count; i++)
            {
                var dev = Items[i] as Interfaces.NetworkDevice;
                if (dev != null)
                {
                    var sn = dev.SerialNumber;
                    // A serial of uint.MaxValue is left out of the width measurement but is still
                    // drawn by OnDrawItem.
                    if (sn != uint.MaxValue)
                    {
                        int iItemWidth = TextRenderer.MeasureText(sn.ToString(), Font).Width;
                        if (_descriptionWidth < iItemWidth)
                        {
                            _descriptionWidth = iItemWidth;
                        }
                    }
                }
            }
            base.OnDropDown(e);
        }

        protected override void OnDrawItem(DrawItemEventArgs e)
        {
            if (e.Index < 0 || e.Index >= Items.Count)
            {
                base.OnDrawItem(e);
                return;
            }

            // Tips: we can use GDI or GDI+ as in the code project
            // However it is not going to work as expected while the
            // graphics object with Windows XP styles on.
            object item = Items[e.Index];
            var text = item.ToString();
            var dev = item as Interfaces.NetworkDevice;
            var description = dev?.SerialNumber.ToString();
            // The serial uses the item colour only when selected and grey otherwise; the item text
            // always uses e.ForeColor.
            var foreColor = e.State.HasFlag(DrawItemState.Selected) ? e.ForeColor : Color.Gray;

            int gap = 5;
            // With bounds width 200, _descriptionWidth 60 and gap 5, the text gets 200-60-10 = 130
            // pixels. The serial area starts 135 pixels in and is 200-130-5 = 65 pixels wide.
            var textRectangle = new Rectangle(e.Bounds.X, e.Bounds.Y, e.Bounds.Width - _descriptionWidth - gap * 2, e.Bounds.Height);
            var descriptionRectangle = new Rectangle(textRectangle.Right + gap, textRectangle.Y, e.Bounds.Width - textRectangle.Width - gap, textRectangle.Height);

            e.DrawBackground();

            // description is null only when the item is not a NetworkDevice.
            if (description == null)
            {
                TextRenderer.DrawText(e.Graphics,
                    text,
                    Font,
                    e.Bounds,
                    e.ForeColor,
                    TextFormatFlags.VerticalCenter);
            }
            else
            {
                TextRenderer.DrawText(e.Graphics,
                    text,
                    Font,
                    textRectangle,
                    e.ForeColor,
                    TextFormatFlags.VerticalCenter);
                TextRenderer.DrawText(e.Graphics,
                    description,
                    Font,
                    descriptionRectangle,
                    foreColor,
                    TextFormatFlags.VerticalCenter);
            }

            e.DrawFocusRectangle();
        }
    }
}
