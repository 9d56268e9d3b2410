/*
 * Provides a tree node that remembers its starting text color and disposes its disposable child
 * nodes when it is removed.
 */
using System;
using System.Drawing;
using System.Windows.Forms;

// ReSharper disable CheckNamespace

namespace PelroLia.Forms
{
    public class DataTreeNodeBase : TreeNode, IDisposable
    {
        #region Properties
        public Color DefaultForeColor { get; protected set; }
        #endregion

        #region ctor

        public DataTreeNodeBase()
        {
            // Captures ForeColor at construction, and derived classes can replace it through the
            // protected setter; ResetForeColor restores it when DataTreeView moves selection away.
            DefaultForeColor = ForeColor;
        }
        #endregion

        #region Methods

        public void ResetForeColor()
        {
            ForeColor = DefaultForeColor;
        }

        public new void Remove()
        {
            // Children are disposed before the node leaves its collection.
            Dispose();
            base.Remove();
        }

        /// <summary>
        /// Only direct children are visited here; deeper levels are reached only through each
        /// child's own Dispose.
        /// </summary>
        public virtual void Dispose()
        {
            foreach (TreeNode node in Nodes)
            {
                if (node is IDisposable disposable)
                {
                    disposable.Dispose();
                }
            }
        }
#endregion
    }
}
