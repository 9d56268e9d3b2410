/*
 * Keeps a TreeNodeCollection in step with a list, either by a full rebuild that disposes old nodes
 * and creates new ones through a node factory, or by an incremental path that applies a single
 * ListChangedEventArgs change. All work that touches the control goes through a private Invoke
 * helper, which runs inline on the UI thread or marshals through ISynchronizeInvoke, synchronously
 * or asynchronously. Updates are wrapped between InvokeBeginUpdate and InvokeEndUpdate, and for a
 * DataTreeView the end step also reruns its size check.
 */
using System;
using System.Collections;
using System.ComponentModel;
using System.Windows.Forms;

// ReSharper disable CheckNamespace

namespace PelroLia.Forms
{
    public static class DataTreeNodeCollectionExtensions
    {
        /// <summary>
        /// Depth-first search that checks a node before its descendants and returns the first node
        /// whose Equals matches item, or null. A plain TreeNode uses reference equality, so it only
        /// matches itself.
        /// </summary>
        public static TreeNode GetNode(this TreeNodeCollection collection, object item)
        {
            foreach (TreeNode node in collection)
            {
                if (node.Equals(item))
                {
                    return node;
                }

                var n = node.Nodes.GetNode(item);

                if (n != null)
                {
                    return n;
                }
            }

            return null;
        }

        /// <summary>
        /// Full rebuild: disposes every disposable top-level node, clears the collection, then adds
        /// one node per list item. A null list leaves the collection empty.
        /// </summary>
        public static void Update(this TreeNodeCollection collection, TreeView treeView, IList items, DataTreeNodeFactory factory)
        {
            treeView?.InvokeBeginUpdate();

            foreach (var node in collection)
            {
                if (node is IDisposable disposable)
                {
                    disposable.Dispose();
                }
            }

            // Clearing and re-creation run synchronously, so the collection is filled before
            // EndUpdate runs.
            Invoke(treeView, collection.Clear, false);

            Invoke(treeView, () =>
            {
                CreateItems(collection, items, factory);
            }, false);

            treeView?.InvokeEndUpdate();
        }

        private static void CreateItems(TreeNodeCollection collection, IList items, DataTreeNodeFactory factory)
        {
            if (items == null)
            {
                return;
            }
            
            foreach (var item in items)
            {
                // The default factory is used when no factory is given, and also when the given
                // factory returns null.
                collection.Add(factory?.CreateNode(item) ?? DataTreeNodeFactory.Default.CreateNode(item));
            }
        }

        /// <summary>
        /// Indexes the collection by e.NewIndex and e.OldIndex, so node positions must mirror list
        /// positions one to one. Change types that are not handled below fall through to a full
        /// rebuild.
        /// </summary>
        public static void Update(this TreeNodeCollection nodes, TreeView treeView, IList items, DataTreeNodeFactory factory, ListChangedEventArgs e)
        {
            // With no list there is nothing to patch, so the full rebuild clears the tree.
            if (items == null)
            {
                nodes.Update(treeView, items, factory);
                return;
            }

            treeView?.InvokeBeginUpdate();

            switch (e.ListChangedType)
            {
                case ListChangedType.ItemDeleted:
                {
                    // Neighbours are captured before removal so selection can move to the previous
                    // visible node, or to the next one when there is no previous node.
                    var removeNode = nodes[e.NewIndex];
                    var prevNode = removeNode.PrevVisibleNode;
                    var nextNode = removeNode.NextVisibleNode;

                    // Off the UI thread the removal is queued with BeginInvoke rather than
                    // awaited.
                    Invoke(treeView, nodes[e.NewIndex].Remove, true);

                    treeView?.Select(prevNode ?? nextNode);

                    if (removeNode is IDisposable disposable)
                    {
                        disposable.Dispose();
                    }
                    break;
                }

                case ListChangedType.ItemAdded:
                    // The node goes to the item's index, so tree order matches the list.
                    var addedNode = factory?.CreateNode(items[e.NewIndex]) ?? DataTreeNodeFactory.Default.CreateNode(items[e.NewIndex]);
                    // The node is created on the calling thread, and the insert may be queued when
                    // called off the UI thread.
                    Invoke(treeView, () =>
                    {
                        nodes.Insert(e.NewIndex, addedNode);
                    }, true);
                    break;

                case ListChangedType.ItemChanged:
                {
                    // Only the node's bounds are repainted; the node is not recreated from the
                    // changed item.
                    if (nodes.Count > e.NewIndex)
                    {
                        treeView?.Invalidate(nodes[e.NewIndex].Bounds);
                    }

                    break;
                }

                case ListChangedType.ItemMoved:
                {
                    // Example: moving index 1 to 3 in A,B,C,D gives A,C,D after RemoveAt(1), then
                    // A,C,D,B after Insert(3, B).
                    var mNode = nodes[e.OldIndex];

                    var selected = treeView?.SelectedNode;

                    // Moves the node as the list moved the item, shifting the nodes between, then
                    // restores the previous selection.
                    Invoke(treeView, () =>
                    {
                        nodes.RemoveAt(e.OldIndex);
                        nodes.Insert(e.NewIndex, mNode);
                    }, false);

                    treeView?.Select(selected);
                }
                    break;

                default:
                    // Reset and any other change type rebuild the whole tree.
                    nodes.Update(treeView, items, factory);
                    break;
            }

            treeView?.InvokeEndUpdate();
        }

        public static  void Select(this TreeView treeView, TreeNode node)
        {
            if (treeView != null)
            {
                Invoke(treeView, () =>
                {
                    treeView.SelectedNode = node;
                }, false);
            }
        }

        /// <summary>
        /// Null-tolerant, so callers can pass a missing tree view.
        /// </summary>
        public static void InvokeBeginUpdate(this TreeView treeView)
        {
            if (treeView == null)
            {
                return;
            }

            Invoke(treeView, treeView.BeginUpdate, false);
        }

        public static void InvokeEndUpdate(this TreeView treeView)
        {
            if (treeView == null)
            {
                return;
            }

            // The DataTreeView case is needed because its EndUpdate hides TreeView.EndUpdate with
            // new; calling it through the TreeView type would skip CheckSizes.
            switch (treeView)
            {
                case DataTreeView dataTreeView:
                    Invoke(treeView, dataTreeView.EndUpdate, false);
                    break;

                default:
                    Invoke(treeView, treeView.EndUpdate, false);
                    break;
            }
        }

        /// <summary>
        /// Runs the action inline when there is no sync object or the caller is already on its
        /// thread; otherwise it marshals the action, waiting for completion unless async is true.
        /// </summary>
        private static void Invoke(this ISynchronizeInvoke sync, Action action, bool async)
        {
            if (sync == null || !sync.InvokeRequired)
            {
                action.Invoke();
            }
            else if (async)
            {
                sync.BeginInvoke(action, null);
            }
            else
            {
                sync.Invoke(action, null);
            }
        }
    }
}
