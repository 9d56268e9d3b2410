/*
 * A panel placed in a TableLayoutPanel cell that, while the mouse is held on it, resizes the
 * column to its left or the row above it. Mouse down records the start cursor position and the
 * neighbouring column or row styles, and switches the one to be resized to absolute sizing. Each
 * mouse move while the button is held sets its width or height to the start size plus the cursor
 * shift, clamped by GetNewSize. Mouse up ends the drag.
 */
using System.Windows.Forms;
using PelroLia.Interfaces;

namespace PelroLia.Discovery
{
    /// <summary>
    /// Splitter для TableLayoutPanel, может работать независимо
    /// </summary>
    public class TableSplitter : Panel
    {
        /// <summary>
        /// Set only in SetChangeValues and cleared only in OnMouseUp; mouse moves resize nothing
        /// while it is false.
        /// </summary>
        private bool _mouseDown;
        /// <summary>
        /// Screen X for vertical splits and screen Y for horizontal ones, taken from
        /// Cursor.Position.
        /// </summary>
        private int _startPos;
        private int _currentColumn;
        private int _currentRow;
        private ColumnStyle _leftColumn;
        private ColumnStyle _rightColumn;
        private RowStyle _topRow;
        private RowStyle _bottomRow;
        private float _leftStartWidth;
        private float _topStartHeight;

        public bool IsHorizontalSplit { get { return !IsVerticalSplit; } }

        /// <summary>
        /// Limits in pixels for the column or row before the splitter; a MaxBeforeSize of zero or
        /// less means no upper limit.
        /// </summary>
        public int MinBeforeSize { get; set; }
        public int MaxBeforeSize { get; set; }

        /// <summary>
        /// Iскуственный Splitter, который может разделить TableLayoutPanel
        /// Должен находиться внутри TableLayoutPanel
        /// </summary>
        public TableSplitter()
        {
            Margin = new Padding(0);
        }

        /// <summary>
        /// Является ли разделитель вертикальным?
        /// </summary>
        public bool IsVerticalSplit { get; set; } = true;

        /// <summary>
        /// MouseUp
        /// </summary>
        protected override void OnMouseUp(MouseEventArgs e)
        {
            _mouseDown = false;
            base.OnMouseUp(e);
        }

        protected override void OnMouseMove(MouseEventArgs e)
        {
            // IsHorizontalSplit is the negation of IsVerticalSplit, so only one of the two blocks
            // runs on a move.
            if (_mouseDown && Parent is TableLayoutPanel tableLayout && IsVerticalSplit)
            {
                // Both readings come from the screen cursor rather than e.Location, so the shift
                // stays right while the splitter itself moves with the resized column.
                var shift = Cursor.Position.X - _startPos;
                Parent.SuspendDrawing();
                if (_leftColumn != null)
                {
                    _leftColumn.Width = GetNewSize(_leftStartWidth, shift, MinBeforeSize, MaxBeforeSize);
                }
                Parent.ResumeDrawing();
            }
            if (_mouseDown && Parent is TableLayoutPanel layoutPanel && IsHorizontalSplit)
            {
                Parent.SuspendDrawing();
                var shift = Cursor.Position.Y - _startPos;
                if (_topRow != null)
                {
                    _topRow.Height = GetNewSize(_topStartHeight, shift, MinBeforeSize, MaxBeforeSize);
                }
                Parent.ResumeDrawing();
            }
            base.OnMouseMove(e);
        }

        protected override void OnMouseClick(MouseEventArgs e)
        {
            base.OnMouseClick(e);
        }

        /// <summary>
        /// MouseDown
        /// </summary>
        protected override void OnMouseDown(MouseEventArgs e)
        {
            SetChangeValues(e);
            base.OnMouseDown(e);
        }

        private void SetChangeValues(MouseEventArgs e)
        {
            _mouseDown = true;
            if (Parent is TableLayoutPanel parentTable && IsVerticalSplit)
            {
                _startPos = Cursor.Position.X;
                _currentColumn = parentTable.GetColumn(this);
                var leftIndex = _currentColumn - 1;
                var rightIndex = _currentColumn + 1;
                // Out-of-range neighbours become null, so a splitter in the first column has
                // nothing to resize and a drag changes nothing.
                _leftColumn = leftIndex >= 0 && leftIndex < parentTable.ColumnCount
                    ? parentTable.ColumnStyles[leftIndex]
                    : null;
                _rightColumn = rightIndex >= 0 && rightIndex < parentTable.ColumnCount
                    ? parentTable.ColumnStyles[rightIndex]
                    : null;
                if (_leftColumn != null)
                {
                    // Absolute makes the later Width assignments count as pixels.
                    _leftColumn.SizeType = SizeType.Absolute;
                }
                _leftStartWidth = _leftColumn?.Width ?? 0;
            }
            if (Parent is TableLayoutPanel panel && IsHorizontalSplit)
            {
                _startPos = Cursor.Position.Y;
                _currentRow = panel.GetRow(this);
                var topIndex = _currentRow - 1;
                var bottomIndex = _currentRow + 1;
                _topRow = topIndex >= 0 && topIndex < panel.RowCount ? panel.RowStyles[topIndex] : null;
                _bottomRow = bottomIndex >= 0 && bottomIndex < panel.RowCount ? panel.RowStyles[bottomIndex] : null;
                if (_topRow != null)
                {
                    _topRow.SizeType = SizeType.Absolute;
                }
                _topStartHeight = _topRow?.Height ?? 0;
            }
        }

        /// <summary>
        /// ограничитель перетаскивания границ (resizing!) ячеек
        /// </summary>
        /// <param name="start">начальная позиция указателя</param>
        /// <param name="shift">смещение указателя, отрицательное смещение уменьшает ячейку</param>
        /// <param name="min">минимальный размер ячейки</param>
        /// <param name="max">максимальный размер ячейки</param>
        private float GetNewSize(float start, float shift, float min, float max)
        {
            // Example: start 120 with shift -50 gives 70, which is raised to 100 if MinBeforeSize
            // is 100; with MaxBeforeSize 150, a shift of +80 gives 200, which is cut to 150.
            var size = start + shift;
            // A negative sum returns 0 at once, before the minimum is applied: start 120 with
            // shift -150 gives 0 even when MinBeforeSize is 100.
            if (size < 0)
            {
                return 0;
            }

            if (size < min)
            {
                size = min;
            }

            if (max > 0 && size > max)
            {
                size = max;
            }

            return size;
        }
    }
}
