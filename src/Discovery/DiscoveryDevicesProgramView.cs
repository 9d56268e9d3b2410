/*
 * Shows the items of a bound list as a single-column table, one auto-sized row per item. Setting
 * DataSource moves the ListChanged subscription to the new binding list and rebuilds all rows.
 * Later add, delete and move notifications patch rows in place, while reset and unrecognised
 * changes rebuild everything. A DiscoveryDevicesProgramItemViewModel gets a
 * DiscoveryDeviceProgramItemView, and any other item gets a Label. Control changes go through a
 * helper that runs inline on the control's thread and otherwise blocks on Invoke.
 */
using System;
using System.Collections;
using System.ComponentModel;
using System.Windows.Forms;

namespace PelroLia.Discovery
{
    public class DiscoveryDevicesProgramView : TableLayoutPanel
    {
        public DiscoveryDevicesProgramView()
        {
            RowStyles.Clear();
            ColumnStyles.Clear();
            ColumnStyles.Add(new ColumnStyle(SizeType.AutoSize));
        }

        private object _dataSource;

        /// <summary>
        /// A source that is not an IBindingList is drawn once but not tracked afterwards. A null
        /// source gives an empty table.
        /// </summary>
        public object DataSource{
            get {
                return _dataSource;
            }
            set {
                if (_dataSource != value) {
                    if (_dataSource is IBindingList oldSource) {
                        oldSource.ListChanged -= UpdateItems;
                    }
                    _dataSource = value;
                    if (_dataSource is IBindingList newSource) {
                        newSource.ListChanged += UpdateItems;

                    }
                    UpdateItems();
                }
            }
        }

        private void UpdateItems(object sender, ListChangedEventArgs e)
        {
            SuspendLayout();
            var source = (IList)sender;
            switch (e.ListChangedType) {
                case ListChangedType.Reset: {
                        UpdateItems();
                        break;
                    }
                case ListChangedType.ItemAdded: {
                        Invoke(this, () => AddItem(source[e.NewIndex]), false);
                        break;
                    }
                // Controls after the removed one shift up by one row, then the last row style is
                // dropped so there is one style per control. Done on the control's thread, as
                // adding is.
                case ListChangedType.ItemDeleted: {
                        Invoke(this, () => {
                            var oldControl = Controls[e.NewIndex];
                            Controls.Remove(oldControl);
                            for (var i = e.NewIndex; i < Controls.Count; i++) {
                                SetRow(Controls[i], i);
                            }

                            // For example, removing one of three controls leaves two, so the row
                            // style at index 2 is removed.
                            RowStyles.RemoveAt(Controls.Count);
                        }, false);
                        break;
                    }
                case ListChangedType.ItemMoved: {
                        // The two affected controls swap rows, and no control is added or removed.
                        SetRow(Controls[e.NewIndex], e.OldIndex);
                        SetRow(Controls[e.OldIndex], e.NewIndex);
                        break;
                    }
                // A changed item keeps its control and row, so nothing is rebuilt.
                case ListChangedType.ItemChanged: {
                        break;
                    }
                default: {
                        UpdateItems();
                        break;
                    }
            }

            ResumeLayout();
            Invalidate();
        }

        private void UpdateItems()
        {
            SuspendLayout();
            // A copy is enumerated, since each Dispose removes the control from Controls.
            foreach (var e in new ArrayList(Controls)) {
                if (e is IDisposable dis) {
                    base.Invoke(new Action(dis.Dispose));
                }
            }
            // Once the old controls are disposed, the table is reset to one column and one
            // auto-sized row. The items are then re-added in list order.
            Invoke(this, ClearControls, false);

            var source = _dataSource as IList ?? new object[] { };
            foreach (var item in source) {
                Invoke(this, () => AddItem(item), false);
            }
            ResumeLayout();
            Invalidate();
        }

        private void ClearControls()
        {
            Controls.Clear();
            RowStyles.Clear();
            RowStyles.Add(new RowStyle(SizeType.AutoSize));
            RowCount = 1;
            ColumnStyles.Clear();
            ColumnStyles.Add(new ColumnStyle(SizeType.AutoSize));
            ColumnCount = 1;
        }

        private void AddItem(object item)
        {
            var control = CreateControl(item);
            control.Dock = DockStyle.Fill;
            var row = new RowStyle(SizeType.AutoSize);
            RowStyles.Add(row);
            Controls.Add(control);
            // The new control takes the last index as its row. After ClearControls, the first item
            // lands in row 0 and RowCount goes from 1 to 2.
            SetRow(control, Controls.Count - 1);
            RowCount++;
        }

        private Control CreateControl(object item)
        {
            if (item is DiscoveryDevicesProgramItemViewModel vm) {
                return new DiscoveryDeviceProgramItemView() {
                    DataSource = vm
                };
            }
            // Fallback for any other item: the text is the item's ToString, or a dash for null,
            // and Tag keeps the item.
            return new Label {
                Text = item?.ToString() ?? "-",
                Tag = item
            };
        }

        /// <summary>
        /// These hide the base methods rather than override them. Only calls made through this type
        /// are marshalled; calls through a Control reference reach the base versions directly.
        /// </summary>
        public new void SuspendLayout()
            => Invoke(this, base.SuspendLayout, false);

        public new void ResumeLayout()
            => Invoke(this, base.ResumeLayout, false);

        /// <summary>
        /// With a null sync, or when already on the owning thread, the action runs inline.
        /// Otherwise async posts it with BeginInvoke and returns, while false blocks until it has
        /// run. Every call in this class passes false.
        /// </summary>
        private static void Invoke(ISynchronizeInvoke sync, Action action, bool async)
        {
            if (sync is null || !sync.InvokeRequired) {
                action.Invoke();
            }
            else if (async) {
                sync.BeginInvoke(action, null);
            }
            else {
                sync.Invoke(action, null);
            }
        }
    }
}
