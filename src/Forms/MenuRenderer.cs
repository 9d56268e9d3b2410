/*
 * Paints menu check marks with a custom layout: the check image is centered in the image area,
 * shifted so its offset is measured from the item's own left edge, and optionally drawn over a
 * filled, outlined box. Disabled items get a greyed copy of the image.
 */
using System.Drawing;
using System.Windows.Forms;

namespace PelroLia.Forms
{
    internal class MenuRenderer : ToolStripProfessionalRenderer
    {
        #region Properties
        public bool RenderCheckBackground { get; set; }
        #endregion

        protected override void OnRenderItemCheck(ToolStripItemImageRenderEventArgs e)
        {
            var image = e.Image;
            var imageRectangle = e.ImageRectangle;
            var imageSize = image.Size;
            // Centers the image in the image rectangle and places it one pixel lower.
            var imageX = imageRectangle.X + imageRectangle.Width / 2 - imageSize.Width / 2;
            var imageY = imageRectangle.Y + imageRectangle.Height / 2 - imageSize.Height / 2 + 1;
 
            // Delta is the image area's indent from the item. For example, area X 4, width 20, a
            // 16-pixel image and item X 0 give centered X 6, delta 4, and final X 3.
            var delta = imageRectangle.X - e.Item.Bounds.X;
            imageX -= delta - 1;
 
            imageRectangle = new Rectangle(
                imageRectangle.X - delta + 4,
                imageRectangle.Y + 3,
                imageRectangle.Width - 5,
                imageRectangle.Height - 5);

            if (!e.Item.Enabled)
            {
                image = CreateDisabledImage(image);
            }

            var g = e.Graphics;

            if (RenderCheckBackground)
            {
                if (e.Item.Pressed)
                {
                    using (var brush = new SolidBrush(ColorTable.ButtonPressedHighlight))
                    {
                        g.FillRectangle(brush, imageRectangle);
                    }
                }
                else
                {
                    using (var brush = new SolidBrush(ColorTable.ButtonSelectedHighlight))
                    {
                        g.FillRectangle(brush, imageRectangle);
                    }
                }

                // Shrinks by one because DrawRectangle covers width plus one pixels, which keeps
                // the outline on the filled box.
                imageRectangle = new Rectangle(imageRectangle.X, imageRectangle.Y, imageRectangle.Width - 1, imageRectangle.Height - 1);
                g.DrawRectangle(SystemPens.Highlight, imageRectangle.X, imageRectangle.Y, imageRectangle.Width, imageRectangle.Height);
            }

            g.DrawImage(image, imageX, imageY);
            // The disabled copy is made for this paint only.
            if (!e.Item.Enabled)
                image.Dispose();
        }
    }
}
