/*
 * Shows a tree bound to a list. Setting DataSource subscribes to IBindingList.ListChanged, and
 * each change is either patched into Nodes through the collection extensions or triggers a full
 * rebuild. Every node is owner-drawn: nodes implementing ITreeNodeDrawing draw themselves using a
 * shared list of sizes that EndUpdate recomputes across all nodes, while other nodes get plain
 * text with an ellipsis. Expand, collapse, check, select, click and key events are forwarded to
 * nodes that implement the matching interfaces, and a node pressed with the mouse keeps receiving
 * mouse up and leave calls until the button is released.
 */
using System.Collections;
using System.Collections.Generic;
using System.ComponentModel;
using System.Drawing;
using System.Windows.Forms;
using PelroLia.Devices.Base;
using RenraZo.Usb;
// ReSharper disable CheckNamespace

namespace PelroLia.Forms
{
    public class DataTreeView : TreeView
    {
        #region Constants
        /// <summary>
        /// Native tree-view message and style values used with SendMessage and GetWindowLong;
        /// 0x1100 is the tree-view message base.
        /// </summary>
        private const int TVM_SETEXTENDEDSTYLE = 0x1100 + 44;
        private const int TVM_GETEXTENDEDSTYLE = 0x1100 + 45;
        private const int TVS_EX_DOUBLEBUFFER = 0x0004;
        private const int GWL_STYLE = -16;
        private const int WS_VSCROLL = 0x00200000;
        #endregion

        #region Fields
        private object _dataSource;
        private DataTreeNodeFactory _nodeFactory;
        private ITreeNodeMouseEvents _mouseEventsNode;

        private bool _checkBoxEnabled = true;
        private bool _checkBoxVisible = true;
        private bool _stateVisible = true;
        private bool _canEditState = true;

        /// <summary>
        /// Sizes shared with ITreeNodeDrawing nodes. CheckSizes resets it with Memset and passes it
        /// to each drawing node, and Draw receives the same list.
        /// </summary>
        private readonly List<int> _sizes;
        #endregion

        #region Properties

        public DataTreeNodeFactory NodeFactory
        {
            // Falls back to the shared default factory; assigning a different factory rebuilds all
            // nodes.
            get => _nodeFactory ?? DataTreeNodeFactory.Default;
            set
            {
                if (_nodeFactory != value)
                {
                    _nodeFactory = value;
                    UpdateNodes();
                }
            }
        }

        /// <summary>
        /// These flags are only stored here and trigger a repaint; this class does not read them
        /// while drawing, but nodes receive the tree in Draw and CheckSizes and can read them
        /// there.
        /// </summary>
        [Bindable(true)]
        public bool CheckboxEnabled
        {
            get => _checkBoxEnabled;
            set
            {
                if (_checkBoxEnabled != value)
                {
                    _checkBoxEnabled = value;
                    Invalidate();
                }
            }
        }

        [Bindable(true)]
        public bool CheckboxVisible
        {
            get => _checkBoxVisible;
            set
            {
                if (_checkBoxVisible != value)
                {
                    _checkBoxVisible = value;
                    Invalidate();
                }
            }
        }

        [Bindable(true)]
        public bool StateVisible
        {
            get => _stateVisible;
            set
            {
                if (_stateVisible != value)
                {
                    _stateVisible = value;
                    Invalidate();
                }
            }
        }

        public bool CanEditState
        {
            get => _canEditState;
            set
            {
                if (_canEditState != value)
                {
                    _canEditState = value;
                    Invalidate();
                }
            }
        }

        [RefreshProperties(RefreshProperties.Repaint)]
        [DefaultValue(null)]
        [AttributeProvider(typeof(IListSource))]
        public object DataSource
        {
            get => _dataSource;
            set
            {
                // Accepts null, IList or IListSource, otherwise throws ArgumentException. Only an
                // IList value produces nodes, because UpdateNodes casts with as IList.
                if (value != null && !(value is IList) && !(value is IListSource))
                {
                    throw new System.ArgumentException(nameof(DataSource));
                }

                if (_dataSource != value)
                {
                    // The old list is unhooked before the switch so it stops patching this tree; a
                    // list that is only IList gets a one-time rebuild and no change tracking.
                    if (_dataSource is IBindingList bindingList)
                    {
                        bindingList.ListChanged -= UpdateNodes;
                    }

                    _dataSource = value;

                    if (_dataSource is IBindingList newBindingList)
                    {
                        newBindingList.ListChanged += UpdateNodes;
                    }

                    UpdateNodes();
                }
            }
        }
        #endregion

        #region ctor

        public DataTreeView()
        {
            _sizes = new List<int>();
            // OwnerDrawAll routes all painting through OnDrawNode, and ResizeRedraw repaints on
            // resize because the drawn widths depend on Width.
            DrawMode = TreeViewDrawMode.OwnerDrawAll;
            SetStyle(ControlStyles.ResizeRedraw, true);
        }
        #endregion

        #region Methods
        /// <summary>
        /// Hides TreeView.EndUpdate, so sizes are recomputed only when it is called through a
        /// DataTreeView reference; InvokeEndUpdate checks the type for this reason.
        /// </summary>
        public new void EndUpdate()
        {
            CheckSizes();
            base.EndUpdate();
        }

        private void CheckSizes()
        {
            _sizes.Memset(0, _sizes.Count);

            foreach (var treeNode in GetAllNodes())
            {
                if (treeNode is ITreeNodeDrawing n)
                {
                    n.CheckSizes(this, _sizes);
                }
            }
        }

        protected override void OnAfterExpand(TreeViewEventArgs e)
        {
            base.OnAfterExpand(e);

            if (e.Node is ITreeNodeExpanded node)
            {
                node.OnExpanded(e);
            }
        }

        protected override void OnAfterCollapse(TreeViewEventArgs e)
        {
            base.OnAfterCollapse(e);

            if (e.Node is ITreeNodeExpanded node)
            {
                node.OnCollapsed(e);
            }
        }

        protected override void OnAfterCheck(TreeViewEventArgs e)
        {
            base.OnAfterCheck(e);

            if (e.Node is ITreeNodeChecked node)
            {
                node.OnChecked(e);
            }
        }

        protected override void OnDrawNode(DrawTreeNodeEventArgs e)
        {
            // Nodes with empty bounds are skipped.
            if (e.Node.Bounds.IsEmpty)
            {
                return;
            }

            var node = e.Node;
            var graphics = e.Graphics;

            var r = node.Bounds;

            var sbars = SystemInformation.VerticalScrollBarWidth;
            var scheckWidth = 16;

            var selected = e.Node.IsSelected;

            var x = e.Bounds.X;
            var y = e.Bounds.Y;
            // The width runs from the node's left edge to the control's right edge, minus one
            // pixel and a scroll-bar width that is reserved whether or not the bar is shown. For
            // example, Width 300, X 40 and a 17-pixel bar give 242, and after the 16 subtracted
            // below the content gets 226.
            int width = Width - e.Bounds.X - 1 - sbars;
            int height = e.Bounds.Height;

            if (selected)
            {
                // The highlight starts one pixel right of the node and spans the width before the
                // 16-pixel reduction.
                r = new Rectangle(x + 1, y, width, height);
                e.Graphics.FillRectangle(SystemBrushes.Highlight, r);
            }

            width -= scheckWidth;
            r = new Rectangle(x, y, width, height);

            if (node is ITreeNodeDrawing ownerDrawNode)
            {
                ownerDrawNode.Draw(this, e, r, _sizes);
            }
            else
            {
                var size = TextRenderer.MeasureText(node.Text, Font);
                var location = new Point(r.X - 1, r.Y + 1);
                // Text width is clamped to at least 60 and at most the available width plus one: a
                // measured 120 with 80 available gives 81, and a measured 30 gives 60.
                var w = System.Math.Max(60, System.Math.Min((int) size.Width, r.Width + 1));
                r = new Rectangle(location, new Size(w, r.Height));

                TextRenderer.DrawText(
                    graphics,
                    node.Text,
                    Font,
                    r,
                    node.ForeColor,
                    TextFormatFlags.EndEllipsis);
            }

            // Turns off default drawing so the system does not paint over this output.
            e.DrawDefault = false;
        }

        protected override void OnHandleCreated(System.EventArgs e)
        {
            // Enables the native double-buffer extended style, with wParam as the mask and lParam
            // as the value.
            NativeMethods.SendMessage(Handle, TVM_SETEXTENDEDSTYLE, (System.IntPtr)TVS_EX_DOUBLEBUFFER,  (System.IntPtr)TVS_EX_DOUBLEBUFFER);
            base.OnHandleCreated(e);
        }

        public bool IsVerticalScrollBarVisible()
        {
            // Without a handle there is no window style to read.
            if (!IsHandleCreated)
            {
                return false;
            }

            return (NativeMethods.GetWindowLong(Handle, GWL_STYLE) & WS_VSCROLL) != 0;
        }

        protected override void OnAfterSelect(TreeViewEventArgs e)
        {
            if (SelectedNode != null)
            {
                // Selected text switches to HighlightText to contrast with the fill drawn in
                // OnDrawNode; OnBeforeSelect restores the color before selection moves.
                SelectedNode.ForeColor = SystemColors.HighlightText;

                if (SelectedNode is ITreeNodeSelect node)
                {
                    node.OnAfterSelect(e);
                }
            }

            base.OnAfterSelect(e);
        }

        protected override void OnBeforeSelect(TreeViewCancelEventArgs e)
        {
            if (SelectedNode != null)
            {
                // SelectedNode is still the node losing selection here. DataTreeNodeBase nodes
                // return to their captured color, and other nodes take the tree's ForeColor.
                if (SelectedNode is DataTreeNodeBase backBorderNode)
                {
                    backBorderNode.ResetForeColor();
                }
                else
                {
                    SelectedNode.ForeColor = ForeColor;
                }

                if (SelectedNode is ITreeNodeSelect node)
                {
                    node.OnBeforeSelected(e);
                }
            }

            base.OnBeforeSelect(e);
        }

        protected override void OnNodeMouseClick(TreeNodeMouseClickEventArgs e)
        {
            base.OnNodeMouseClick(e);

            if (e.Node is ITreeNodeMouseEvents node)
            {
                node.OnClick(e);
            }
        }

        protected override void OnNodeMouseDoubleClick(TreeNodeMouseClickEventArgs e)
        {
            base.OnNodeMouseDoubleClick(e);

            if (e.Node is ITreeNodeMouseEvents node)
            {
                node.OnDoubleClick(e);
            }
        }

        protected override void OnMouseDown(MouseEventArgs e)
        {
            // Ends any earlier tracking with a leave, selects the node under the pointer for any
            // button, and remembers an ITreeNodeMouseEvents node so that OnMouseUp reaches it
            // wherever the button is released.
            base.OnMouseDown(e);
            _mouseEventsNode?.OnMouseLeave(e);
            _mouseEventsNode = null;

            var node = GetNodeAt(e.X, e.Y);

            if (node != null)
            {
                SelectedNode = node;
            }

            if (node is ITreeNodeMouseEvents eventedNode)
            {
                eventedNode.OnMouseDown(e);
                _mouseEventsNode = eventedNode;
            }
        }

        protected override void OnMouseUp(MouseEventArgs e)
        {
            base.OnMouseUp(e);

            _mouseEventsNode?.OnMouseUp(e);
            _mouseEventsNode = null;
        }

        protected override void OnMouseLeave(System.EventArgs e)
        {
            base.OnMouseLeave(e);
            // Leave does not clear the tracked node, so a later mouse up still reaches it.
            _mouseEventsNode?.OnMouseLeave(e);
        }

        protected override void OnKeyPress(KeyPressEventArgs e)
        {
            base.OnKeyPress(e);

            if (SelectedNode is ITreeNodeKeyboardEvents node)
            {
                node.OnKeyPress(e);
            }
        }

        protected override void Dispose(bool disposing)
        {
            // A list that outlives the tree no longer rebuilds it.
            if (disposing && _dataSource is IBindingList bindingList)
            {
                bindingList.ListChanged -= UpdateNodes;
            }
            base.Dispose(disposing);
        }

        private void UpdateNodes(object sender, ListChangedEventArgs e)
        {
            // Incremental path for ListChanged; the sender is ignored and the stored data source
            // is read instead.
            Nodes.Update(this, _dataSource as IList, NodeFactory, e);
        }

        private void UpdateNodes()
        {
            Nodes.Update(this, _dataSource as IList, NodeFactory);
        }

        public IEnumerable<TreeNode> GetAllNodes()
        {
            return GetAllNodes(Nodes);
        }

        /// <summary>
        /// Lazy pre-order walk in which each node comes before its descendants; recursion depth
        /// equals tree depth.
        /// </summary>
        private IEnumerable<TreeNode> GetAllNodes(TreeNodeCollection nodes)
        {
            foreach (TreeNode node in nodes)
            {
                yield return node;

                foreach (var childNode in GetAllNodes(node.Nodes))
                {
                    yield return childNode;
                }
            }
        }
        #endregion
    }
}
