/*
 * Adds enabled and visible flags, both true at start. Each notifies only on a real change and then
 * calls an overridable hook for subclasses.
 */
using System.ComponentModel;

namespace PelroLia.ViewModels
{
    public class IsEnabledViewModelBase : ViewModelBase
    {
        private bool _isEnabled;
        private bool _isVisible;

        public bool IsEnabled
        {
            get => _isEnabled;
            set
            {
                if (_isEnabled != value)
                {
                    _isEnabled = value;
                    // When set off the UI thread, IsEnabled is posted without waiting, while
                    // IsVisible below waits for its handlers to run.
                    OnPropertyChanged(nameof(IsEnabled), true);
                    OnIsEnabledChanged();
                }
            }
        }
        public bool IsVisible
        {
            get => _isVisible;
            set
            {
                if (_isVisible != value)
                {
                    _isVisible = value;
                    OnPropertyChanged(nameof(IsVisible), false);
                    OnIsVisibleChanged();
                }
            }
        }

        public IsEnabledViewModelBase(ISynchronizeInvoke sync) : base(sync)
        {
            // Backing fields are set directly, so construction raises no change notices.
            _isEnabled = true;
            _isVisible = true;
        }

        protected virtual void OnIsVisibleChanged()
        {
        }

        protected virtual void OnIsEnabledChanged()
        {
        }
    }
}
