/*
 * Raises property change notices, optionally on the thread of a given ISynchronizeInvoke so bound
 * controls are updated there. It also runs actions on that thread.
 */
using System;
using System.ComponentModel;

namespace PelroLia.ViewModels
{
    public class ViewModelBase : INotifyPropertyChanged
    {
        public event PropertyChangedEventHandler PropertyChanged;

        protected void OnPropertyChanged(string propertyName)
        {
            OnPropertyChanged(new PropertyChangedEventArgs(propertyName));
        }

        protected virtual void OnPropertyChanged(PropertyChangedEventArgs e)
        {
            PropertyChanged?.Invoke(this, e);
        }

        /// <summary>
        /// Without a synchronizer, the two-argument OnPropertyChanged and both Invoke helpers
        /// cannot be used.
        /// </summary>
        public ViewModelBase()
        {
        }

        public ViewModelBase(ISynchronizeInvoke sync)
        {
            InvokeSynchronizer = sync;
        }

        protected void OnPropertyChanged(string propertyName, bool async)
        {
            // This form needs a synchronizer even when no thread switch turns out to be required.
            if (InvokeSynchronizer == null)
            {
                throw new InvalidOperationException("InvokeSynchronizer is not set, cannot call PropertyChanged asynchronously");
            }

            // Already on the synchronizer's thread, the notice is raised directly whatever async
            // says.
            if (!InvokeSynchronizer.InvokeRequired)
            {
                OnPropertyChanged(propertyName);
                return;
            }

            if (async)
            {
                // With async true the notice is posted without waiting; with false the caller
                // blocks until handlers have run on the target thread.
                InvokeSynchronizer.BeginInvoke(new Action<string>(OnPropertyChanged), new object[] { propertyName });
            }
            else
            {
                InvokeSynchronizer.Invoke(new Action<string>(OnPropertyChanged), new object[] { propertyName });
            }
        }

        [Browsable(false)]
        public virtual ISynchronizeInvoke InvokeSynchronizer { get; set; }

        protected void Invoke(Action action)
        {
            if (InvokeSynchronizer.InvokeRequired)
            {
                // Blocks until the action has run on the synchronizer's thread.
                InvokeSynchronizer.Invoke(action, null);
            }
            else
            {
                action();
            }
        }

        protected object Invoke(Delegate method)
        {
            // Always marshals through Invoke without checking InvokeRequired, and returns the
            // delegate's result.
            return InvokeSynchronizer.Invoke(method, null);
        }
    }
}
