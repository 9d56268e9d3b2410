/*
 * NumericUpDown that reverts a margin change when every side of the new margin equals the previous
 * side scaled by DipSize, which keeps margins from being scaled twice at high DPI. In design mode,
 * at scale 1.0, or when the margin did not change, it behaves as the base control.
 */
using System;
using System.Windows.Forms;

namespace SolvoZa.Forms
{
    public class NumericUpDown : System.Windows.Forms.NumericUpDown
    {
        private Padding _previousMargin;

        protected override void OnMarginChanged(EventArgs e)
        {
            if (this.DesignMode || Dpi.DipSize == 1.0 || this.Margin.Equals(_previousMargin))
            {
                base.OnMarginChanged(e);
            }
            else
            {
                // For example, at DipSize 1.5 a previous margin of 3 on every side and a new
                // margin of 5 (ceil 4.5) is reverted to 3, while a new margin of 4 on any side is
                // accepted. The revert re-enters this method with an unchanged margin and takes
                // the base path.
                if (DoubleScaled(this.Margin, _previousMargin))
                {
                    this.Margin = _previousMargin;
                }
                else
                {
                    base.OnMarginChanged(e);
                }
            }
            // Recorded after every change, so the next comparison uses the margin now in effect.
            _previousMargin = this.Margin;
        }

        private Boolean DoubleScaled(Padding margin, Padding previousMargin)
        {
            return margin.Left == ScaleToDpi(previousMargin.Left) && margin.Top == ScaleToDpi(previousMargin.Top) &&
                   margin.Right == ScaleToDpi(previousMargin.Right) && margin.Bottom == ScaleToDpi(previousMargin.Bottom);
        }

        private Int32 ScaleToDpi(Int32 value)
        {
            return (Int32)Math.Ceiling(value * Dpi.DipSize);
        }
    }
}
