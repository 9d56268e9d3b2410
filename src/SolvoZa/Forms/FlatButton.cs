/*
 * Button that paints itself when FlatStyle is Flat; every other style uses the base painting. The
 * flat path fills the background, or draws the parent for a transparent button. It draws hot or
 * pressed chrome from state kept by the mouse and key overrides, then a focus rectangle, an image
 * placed by ImageAlign inside Padding, and text aligned by TextAlign. Because that path never
 * calls base.OnPaint, Paint subscribers are kept in a private delegate as well and invoked after
 * the custom drawing.
 */
using System;
using System.ComponentModel;
using System.Drawing;
using System.Drawing.Drawing2D;
using System.Windows.Forms;
using System.Windows.Forms.VisualStyles;
using ContentAlignment = System.Drawing.ContentAlignment;

namespace SolvoZa.Forms
{
    public class FlatButton : Button
    {
        /// <summary>
        /// Set by the input overrides below and read only in OnPaint.
        /// </summary>
        private Boolean mouseInside;
        private Boolean pressed;

        [DefaultValue(true)]
        public Boolean DrawFocusRectangle { get; set; } = true;

        private PaintEventHandler paint;

        /// <summary>
        /// Kept here as well, since the flat path raises Paint itself: the base event's key is
        /// private to Control.
        /// </summary>
        public new event PaintEventHandler Paint
        {
            // Each handler goes to both lists. The base list fires only through base.OnPaint, on
            // the non-flat path, and the private one fires only in the flat path, so each handler
            // runs once per paint.
            add { base.Paint += value; paint += value; }
            remove { base.Paint -= value; paint -= value; }
        }

        public FlatButton()
        {
            // UserPaint makes the control route its drawing through OnPaint.
            this.SetStyle(ControlStyles.UserPaint, true);
        }

        /// <summary>
        /// Maps a ContentAlignment to TextRenderer flags, where Default means top-left. For
        /// example, MiddleRight gives Right|VerticalCenter, and any unlisted value stays Default.
        /// </summary>
        private static TextFormatFlags GetTextFormatFlags(ContentAlignment align)
        {
            TextFormatFlags flags = TextFormatFlags.Default;

            switch (align)
            {
                case ContentAlignment.TopLeft:
                    flags = TextFormatFlags.Default;
                    break;

                case ContentAlignment.TopCenter:
                    flags = TextFormatFlags.HorizontalCenter;
                    break;

                case ContentAlignment.TopRight:
                    flags = TextFormatFlags.Right;
                    break;

                case ContentAlignment.MiddleLeft:
                    flags = TextFormatFlags.VerticalCenter;
                    break;

                case ContentAlignment.MiddleCenter:
                    flags = TextFormatFlags.HorizontalCenter | TextFormatFlags.VerticalCenter;
                    break;

                case ContentAlignment.MiddleRight:
                    flags = TextFormatFlags.Right | TextFormatFlags.VerticalCenter;
                    break;

                case ContentAlignment.BottomLeft:
                    flags = TextFormatFlags.Bottom;
                    break;

                case ContentAlignment.BottomCenter:
                    flags = TextFormatFlags.Bottom | TextFormatFlags.HorizontalCenter;
                    break;

                case ContentAlignment.BottomRight:
                    flags = TextFormatFlags.Bottom | TextFormatFlags.Right;
                    break;
            }

            return flags;
        }

        /// <summary>
        /// Positions the image inside the padding using the full control Size. For example, with a
        /// 100x30 button, padding 2 and a 16x16 image, MiddleCenter gives x = 2+(100-4-16)/2 = 42
        /// and y = 2+(30-4-16)/2 = 7. Returns Point.Empty when there is no image.
        /// </summary>
        private Point GetImageLocation()
        {
            if (Image == null)
            {
                return Point.Empty;
            }

            var x = 0;
            var y = 0;

            switch (ImageAlign)
            {
                case ContentAlignment.TopLeft:
                case ContentAlignment.MiddleLeft:
                case ContentAlignment.BottomLeft:
                    x = Padding.Left;
                    break;

                case ContentAlignment.TopCenter:
                case ContentAlignment.MiddleCenter:
                case ContentAlignment.BottomCenter:
                    // Centred in the space between the left and right padding.
                    x = Padding.Left + (Size.Width - Padding.Horizontal - Image.Width) / 2;
                    break;

                case ContentAlignment.TopRight:
                case ContentAlignment.MiddleRight:
                case ContentAlignment.BottomRight:
                    x = Size.Width - Padding.Right - Image.Width;
                    break;
            }

            switch (ImageAlign)
            {
                case ContentAlignment.TopLeft:
                case ContentAlignment.TopCenter:
                case ContentAlignment.TopRight:
                    y = Padding.Top;
                    break;

                case ContentAlignment.MiddleLeft:
                case ContentAlignment.MiddleCenter:
                case ContentAlignment.MiddleRight:
                    y = Padding.Top + (Size.Height - Padding.Vertical - Image.Height) / 2;
                    break;

                case ContentAlignment.BottomLeft:
                case ContentAlignment.BottomCenter:
                case ContentAlignment.BottomRight:
                    y = Size.Height - Padding.Bottom - Image.Height;
                    break;
            }

            return new Point(x, y);
        }

        protected override void OnKeyDown(KeyEventArgs e)
        {
            // Only the space key marks the button pressed, while any key release clears it. Losing
            // focus also clears it.
            if (e.KeyCode == Keys.Space)
            {
                pressed = true;
            }

            base.OnKeyDown(e);
        }

        protected override void OnKeyUp(KeyEventArgs kevent)
        {
            pressed = false;
            base.OnKeyUp(kevent);
        }

        protected override void OnLeave(EventArgs e)
        {
            pressed = false;
            base.OnLeave(e);
        }

        protected override void OnMouseDown(MouseEventArgs mevent)
        {
            // Any mouse button marks the button pressed until it is released.
            pressed = true;
            base.OnMouseDown(mevent);
        }

        protected override void OnMouseEnter(EventArgs e)
        {
            mouseInside = true;
            base.OnMouseEnter(e);
        }

        protected override void OnMouseLeave(EventArgs e)
        {
            mouseInside = false;
            base.OnMouseLeave(e);
        }

        protected override void OnMouseUp(MouseEventArgs mevent)
        {
            pressed = false;
            base.OnMouseUp(mevent);
        }

        protected override void OnPaint(PaintEventArgs e)
        {
            if (this.FlatStyle == FlatStyle.Flat)
            {
                Rectangle r = this.ClientRectangle;
                // Trims the full horizontal and vertical padding from each side. With padding 2
                // all round, a 100x30 client area becomes 92x22 at (4,4).
                r.Inflate(-this.Padding.Horizontal, -this.Padding.Vertical);
                Rectangle content = r;

                // The text area shrinks by another 3 px per side when visual styles draw the
                // client area, and by the 3D border size otherwise.
                switch (Application.VisualStyleState)
                {
                    case VisualStyleState.ClientAndNonClientAreasEnabled:
                    case VisualStyleState.ClientAreaEnabled:
                        content.Inflate(-3, -3);
                        break;

                    case VisualStyleState.NoneEnabled:
                    case VisualStyleState.NonClientAreaEnabled:
                    default:
                        content.Inflate(-SystemInformation.Border3DSize.Width, -SystemInformation.Border3DSize.Height);
                        break;
                }

                // For a transparent button, the parent's background and content are painted into
                // this button's Graphics, shifted by the button's location so parent coordinates
                // line up. The container then restores the transform. A transparent button without
                // a parent falls through to the solid fill.
                if (this.BackColor == Color.Transparent && this.Parent != null)
                {
                    GraphicsContainer state = e.Graphics.BeginContainer();
                    Rectangle rect = e.ClipRectangle;
                    e.Graphics.TranslateTransform(-this.Left, -this.Top);
                    rect.Offset(this.Left, this.Top);
                    PaintEventArgs pe = new PaintEventArgs(e.Graphics, rect);
                    InvokePaintBackground(this.Parent, pe);
                    InvokePaint(this.Parent, pe);
                    e.Graphics.EndContainer(state);
                }
                else
                {
                    using (Brush brush = new SolidBrush(this.BackColor))
                    {
                        e.Graphics.FillRectangle(brush, this.ClientRectangle);
                    }
                }

                // Set the push-state button glyph
                if ((Enabled && mouseInside) || pressed)
                {
                    PushButtonState st = PushButtonState.Hot;

                    if (pressed)
                    {
                        st = PushButtonState.Pressed;
                    }

                    ButtonRenderer.DrawButton(e.Graphics, this.ClientRectangle, DrawFocusRectangle && this.Focused, st);
                }
                else if (DrawFocusRectangle && this.Focused)
                {
                    ControlPaint.DrawFocusRectangle(e.Graphics, content, this.ForeColor, this.BackColor);
                }

                if (this.Image != null)
                {
                    Point imageLocation = GetImageLocation();
                    if (this.Enabled)
                    {
                        // Drawn at the image's own size, so an image larger than the padded area
                        // is not clipped to it.
                        e.Graphics.DrawImageUnscaled(this.Image, imageLocation);
                    }
                    else
                    {
                        ControlPaint.DrawImageDisabled(e.Graphics, this.Image, imageLocation.X, imageLocation.Y, Color.Transparent);
                    }
                }

                TextFormatFlags format = GetTextFormatFlags(this.TextAlign);
                // Text is limited to the content rectangle and drawn in a lightened ForeColor when
                // the button is disabled.
                TextRenderer.DrawText(e.Graphics, this.Text, this.Font, content,
                                this.Enabled ? this.ForeColor : ControlPaint.LightLight(this.ForeColor), format);
                // Subscribers run last, so anything they draw appears on top of the button.
                paint?.Invoke(this, e);
            }
            else
            {
                base.OnPaint(e);
            }
        }
    }
}
