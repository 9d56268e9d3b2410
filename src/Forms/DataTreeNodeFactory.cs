/*
 * Defines how list items become tree nodes: subclasses supply CreateNode, a shared default
 * produces a plain TreeNode labelled with the item's text, and the generic variant casts the item
 * to T.
 */
using System.Windows.Forms;

// ReSharper disable CheckNamespace

namespace PelroLia.Forms
{
    public abstract class DataTreeNodeFactory
    {
        internal class DefaultFactory : DataTreeNodeFactory
        {
            public override TreeNode CreateNode(object item)
            {
                // A null item gets the label "-".
                return new TreeNode(item?.ToString() ?? "-");
            }
        }

        public abstract TreeNode CreateNode(object item);

        public virtual bool EqualNode(object item, TreeNode node)
        {
            if (node == null)
            {
                return false;
            }

            // A null item is compared against a fresh object, which no node equals under reference
            // equality.
            return node.Equals(item ?? new object());
        }

        public static DataTreeNodeFactory Default { get; } = new DefaultFactory();
    }

    public abstract class DataTreeNodeFactory<T> : DataTreeNodeFactory
    {
        #region Methods
        public abstract TreeNode CreateNode(T item);

        public override TreeNode CreateNode(object item)
        {
            // Throws InvalidCastException when the item is not a T.
            return CreateNode((T)item);
        }
        #endregion
    }
}
