/*
 * Provides the shared logic for view models that show a list together with an index into it. The
 * constructor creates the list through CreateItems and fills it through Update, so a subclass's
 * InitItems and FillItems run before that subclass's constructor body and cannot rely on fields it
 * sets. Update clears and refills the list on the calling thread, one update at a time, with
 * IsEnabled false meanwhile and events raised before and after. The generic layer backs the list
 * with a BindingList<T> and exposes it typed.
 */
using System;
using System.Collections;
using System.ComponentModel;
using System.Linq;
using System.Threading;
using System.Threading.Tasks;

namespace PelroLia.ViewModels
{
    /// <summary>
    /// Items and List are the same BindingList&lt;T&gt;, so filling List fills Items.
    /// </summary>
    public abstract class ListSelectorViewModelBase<T> : ListSelectorViewModelBase
    {
        public BindingList<T> List { get; private set; }
        /// <summary>
        /// Gives default(T) when the index is -1 or past the end.
        /// </summary>
        public T SelectedItem => List.ElementAtOrDefault(SelectedIndex);

        public ListSelectorViewModelBase(ISynchronizeInvoke sync) : base(sync)
        {
        }

        protected virtual BindingList<T> CreateList()
        {
            return new BindingList<T>();
        }

        protected override void InitItems()
        {
            base.InitItems();

            // List is set only after base.InitItems has created Items, and the cast relies on
            // CreateItems returning CreateList's list.
            List = (BindingList<T>)Items;
        }

        protected override IList CreateItems()
        {
            return CreateList();
        }
    }

    public abstract class ListSelectorViewModelBase : IsEnabledViewModelBase, IListSelector
    {
        protected abstract void FillItems();
        protected abstract IList CreateItems();

        public event EventHandler SelectedIndexChanged;
        public event EventHandler ItemsUpdated;
        public event EventHandler StartUpdate;
        public event EventHandler EndUpdate;

        private int _selectedIndex = 0;
        private bool _oneItemsCountHide;
        private bool _canUpdate;
        private string _displayName;

        public int SelectedIndex
        {
            get
            {
                // An index beyond the current count reads as -1 while the stored value is kept.
                // For example, stored 3 with Count 2 reads -1, and reads 3 again once the list
                // regrows.
                if (_selectedIndex >= Count)
                {
                    return -1;
                }

                return _selectedIndex;
            }

            set
            {
                // The hooks and SelectedIndexChanged run on every assignment, even an unchanged
                // one, so setting the same index still re-triggers listeners.
                OnBeforeSelectedIndexChanged();

                if (_selectedIndex != value)
                {
                    _selectedIndex = value;
                    OnPropertyChanged(nameof(SelectedIndex), true);
                }
                OnSelectedIndexChanged();

                OnAfterSelectedIndexChanged();
            }
        }
        public bool OneItemsCountHide
        {
            get => _oneItemsCountHide;
            protected set
            {
                if (_oneItemsCountHide != value)
                {
                    _oneItemsCountHide = value;
                    OnPropertyChanged(nameof(OneItemsCountHide));
                    // Turning the option on hides the list at once when it holds one item or none.
                    CheckVisible();
                }
            }
        }
        public string DisplayName
        {
            get => _displayName;
            protected set
            {
                if (_displayName != value)
                {
                    _displayName = value;
                    OnPropertyChanged(nameof(DisplayName), true);
                }
            }
        }
        public bool CanUpdate
        {
            get => _canUpdate;
            set
            {
                if (_canUpdate != value)
                {
                    _canUpdate = value;
                    OnPropertyChanged(nameof(CanUpdate), true);
                }
            }
        }
        public IList Items { get; private set; }
        public int Count => Items.Count;

        /// <summary>
        /// Starts signalled so the first update runs at once; it serialises overlapping updates,
        /// since a wait that passes resets it at once.
        /// </summary>
        private readonly AutoResetEvent _updateHandler = new AutoResetEvent(true);

        public ListSelectorViewModelBase(ISynchronizeInvoke sync) : base(sync)
        {
            InitItems();
            Update();
        }

        protected virtual void InitItems()
        {
            Items = CreateItems();
        }

        protected virtual void OnSelectedIndexChanged()
        {
            // Raised on the UI thread when called from another thread, with the same arguments
            // as the direct call.
            if (InvokeSynchronizer.InvokeRequired && SelectedIndexChanged != null)
            {
                InvokeSynchronizer.Invoke(SelectedIndexChanged, new object[] { this, EventArgs.Empty });
            }
            else
            {
                SelectedIndexChanged?.Invoke(this, EventArgs.Empty);
            }
        }

        protected virtual void OnBeforeSelectedIndexChanged()
        {
        }

        protected virtual void OnAfterSelectedIndexChanged()
        {
        }

        private void CheckVisible()
        {
            if (_oneItemsCountHide)
            {
                // This has no effect unless OneItemsCountHide is on; turning that option off later
                // leaves IsVisible as it was.
                IsVisible = Items.Count > 1;
            }
        }

        public virtual void BeginUpdate()
        {
            // Update runs on a thread-pool task, so its events and property changes then come from
            // that thread.
            var task = new Task(Update);
            task.Start();
        }

        public virtual void Update()
        {
            // StartUpdate fires before the wait, so it can be raised while another update still
            // holds the handle.
            OnStartUpdate();
            // Blocks until a running update finishes; passing the wait claims the handle for this
            // one.
            _updateHandler.WaitOne();
            IsEnabled = false;

            try
            {
                // Subclasses can skip the refill by overriding CheckUpdate to return false.
                if (CheckUpdate())
                {
                    Items.Clear();
                    FillItems();

                    CheckVisible();
                    OnItemsUpdated();
                }
            }
            finally
            {
                // Set back to enabled even when CheckUpdate skipped the refresh or FillItems
                // threw, so later updates are not blocked.
                IsEnabled = true;
                _updateHandler.Set();
            }
            // EndUpdate is not raised if FillItems throws, because the exception leaves Update
            // after the finally block.
            OnEndUpdate();
        }

        protected virtual bool CheckUpdate()
        {
            return true;
        }

        protected virtual void OnEndUpdate()
        {
            EndUpdate?.Invoke(this, EventArgs.Empty);
        }

        protected virtual void OnStartUpdate()
        {
            StartUpdate?.Invoke(this, EventArgs.Empty);
        }

        protected virtual void OnItemsUpdated()
        {
            ItemsUpdated?.Invoke(this, EventArgs.Empty);
        }

        public virtual object GetCurrentItem()
        {
            // This reads the stored index rather than SelectedIndex and returns null outside the
            // list.
            if (_selectedIndex < 0 || _selectedIndex >= Items.Count)
            {
                return null;
            }

            return Items[_selectedIndex];
        }

        public virtual void SetCurrentItem(object item)
        {
            int index = Items.IndexOf(item);
            // An unknown item selects the first entry; with an empty list the index becomes -1.
            if (index < 0 && Items.Count > 0)
            {
                index = 0;
            }

            SelectedIndex = index;
        }
    }
}
